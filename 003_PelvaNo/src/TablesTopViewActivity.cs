/*
 * Shows the tables of one room as a floor plan and lets the user act on each table.
 * `RefreshTables` fetches the room's tables from the web API into `mItems`, and `RefreshLayout`
 * turns that list into absolutely positioned views. Later actions change `mItems` in place and
 * call `RefreshLayout` again. Examples are a payment, a print, or a rotation. A tap opens an order
 * screen for the table. A long press opens a popup with the table's total and print and payment
 * actions. Leaving the screen cancels the shared token, and `OnDestroy` releases the views and the
 * wake and Wi-Fi locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Text;
using AndroidX.SwipeRefreshLayout.Widget;
using FFImageLoading;
using FFImageLoading.Svg.Platform;
using Google.Android.Material.Snackbar;
using System.Threading;
using System.Threading.Tasks;
using PelvaNo.Classes;
using PelvaNo.Enums;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.WebApiHelpers;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

namespace PelvaNo.Activities
{
    /// <summary>
    /// Rotation and screen-size changes are declared as handled here, so the activity is not
    /// recreated when the device turns. `OnConfigurationChanged` redraws the plan from the list
    /// already loaded instead.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class TablesTopViewActivity : Activities_Optimized.Connection
    {
        /// <summary>
        /// Room whose tables are loaded; `OnCreate` replaces the initial 1 with `DefaultRoomID`,
        /// and room menu items replace it later.
        /// </summary>
        private int RoomID = 1;
        /// <summary>
        /// Tables of the current room as returned by the API; may become null if the API result is
        /// null, which `RefreshLayout` and the long-press handler check for.
        /// </summary>
        private List<TablesMobileModel> mItems;
        /// <summary>
        /// Table artwork read once from the local database in `OnCreate`; `ImageNumber` of each
        /// table is used as a zero-based index into this list.
        /// </summary>
        private List<PdaTableImagesModel> pdaTableImagesModel;
        private FrameLayout mainLayout;
        private SwipeRefreshLayout refreshLayout;
        /// <summary>
        /// Shared by every table load; cancelled, disposed and set to null by `CancelTask` when the
        /// screen is left.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Belongs to the most recent long-press total request only; each new long press cancels
        /// the previous one.
        /// </summary>
        private CancellationTokenSource ctstableAmount;
        private AppCompatButton btnRefreshTable;
        private PowerManager.WakeLock wakeLock;
        private WifiManager.WifiLock wifiLock;
        /// <summary>
        /// Guard that lets only one table load run at a time; further refresh requests are ignored
        /// until it is set back to true.
        /// </summary>
        private bool refreshIsComplete = true;
        View scrim;
        Google.Android.Material.FloatingActionButton.FloatingActionButton btnMoreOptions, btnBills, btnPrintReceipts;
        Android.Views.Animations.Animation rotate_close_anim;
        Android.Views.Animations.Animation rotate_open_anim;
        Android.Views.Animations.Animation from_bottom_anim;
        Android.Views.Animations.Animation to_bottom_anim;
        AndroidX.CardView.Widget.CardView cardBills;
        AndroidX.CardView.Widget.CardView cardPrintReceipts;
        /// <summary>
        /// True while the floating action menu is expanded; toggled only at the end of
        /// `FabButtonClickEvent`.
        /// </summary>
        bool isOpen = false;

        /// <summary>
        /// Cancels pending requests before releasing the views, so an awaited load that finishes
        /// afterwards sees null fields and leaves the UI alone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // With `cts` set to null here, the catch in `GetTablesAsync` skips its toast and view
            // updates for loads cut short by leaving.
            CancelTask();

            if (btnRefreshTable != null)
            {
                btnRefreshTable.Dispose();
                btnRefreshTable = null;
            }

            if (refreshLayout != null)
            {
                refreshLayout.Dispose();
                refreshLayout = null;
            }

            if (mainLayout != null)
            {
                mainLayout.Dispose();
                mainLayout = null;
            }

            if (wakeLock != null)
            {
                // The locks were acquired once in `OnCreate`, so each is released once here and
                // then set to null.
                wakeLock.Release();
                wakeLock.Dispose();
                wakeLock = null;
            }

            if (wifiLock != null)
            {
                wifiLock.Release();
                wifiLock.Dispose();
                wifiLock = null;
            }

            mItems = null;
        }

        /// <summary>
        /// Only records memory use under the activity's class name; nothing is freed here.
        /// </summary>
        public override void OnLowMemory()
        {
            base.OnLowMemory();

            CatchException.UsedMemory(Class.SimpleName);
        }

        /// <summary>
        /// Any OK result is handled, whatever the request code. `StartActivityForResult` in
        /// `SaveTableName` uses code 1.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                if (data.HasExtra("mChange"))
                {
                    // The change arrives as a double and is converted to decimal for currency
                    // formatting. For example, 2.5 shows the change text followed by the value
                    // with two decimals in the current culture.
                    var mChange = Convert.ToDecimal(data.GetDoubleExtra("mChange", 0));

                    if (mChange > 0)
                    {
                        Snackbar.Make(FindViewById(Android.Resource.Id.Content), GetString(Resource.String.ChangeToGive) + " " + string.Format("{0:c2}", mChange), Snackbar.LengthLong).Show();
                    }
                }

                // Reloads the room after any successful return, so the plan reflects what happened
                // on the table screen.
                RefreshTables();
            }
        }
        /// <summary>
        /// Wires up views, animations, locks and handlers, then starts the first load. Any
        /// exception during setup is logged and reported with a toast instead of crashing.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                Title = GetString(Resource.String.Tables);

                SetContentView(Resource.Layout.TablesTopViewLayout);

                btnRefreshTable = FindViewById<AppCompatButton>(Resource.Id.btnRefreshTable);
                mainLayout = FindViewById<FrameLayout>(Resource.Id.mainLayout);
                refreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.refreshLayout);
                btnMoreOptions = FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.btnMoreOptions);
                btnBills = FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.btnBills);
                btnPrintReceipts = FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.btnPrintReceipts);
                cardBills = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cardBills);
                cardPrintReceipts = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cardPrintReceipts);
                scrim = FindViewById<View>(Resource.Id.scrim);
                rotate_close_anim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.rotate_close_anim);
                rotate_open_anim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.rotate_open_anim);
                from_bottom_anim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.from_bottom_anim);
                to_bottom_anim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.to_bottom_anim);


                // Starts with an empty list so the catch in `GetTablesAsync` can clear it even if
                // the first load fails.
                mItems = new List<TablesMobileModel>();

                cts = new CancellationTokenSource();

                // Loaded before any load starts, because `RefreshLayout` indexes this list for
                // every table it draws.
                pdaTableImagesModel = DatabaseHelper.db().Table<PdaTableImagesModel>().ToList();

                // A partial wake lock keeps the CPU running and the Wi-Fi lock keeps the radio at
                // full performance while the screen exists. Both are released in `OnDestroy`.
                var pm = (PowerManager)GetSystemService(PowerService);
                wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "MyWakeLock");
                wakeLock.Acquire();

                var wifi = (WifiManager)GetSystemService(WifiService);
                wifiLock = wifi.CreateWifiLock(Android.Net.WifiMode.FullHighPerf, "MyWifiLock");
                wifiLock.Acquire();

                btnRefreshTable.Click += BtnRefreshTable_ClickAsync;
                refreshLayout.Refresh += RefreshLayout_Refresh;
                // The bills button does nothing but toggle the floating menu, as do the main
                // button and a tap on the dimmed scrim.
                btnBills.Click += delegate { FabButtonClickEvent(); };
                btnPrintReceipts.Click += BtnPrintReceipts_Click;
                btnMoreOptions.Click += delegate { FabButtonClickEvent(); };
                scrim.Click += delegate { FabButtonClickEvent(); };

                // When tables are the always-visible start screen there is no parent to return to,
                // so the up arrow is shown only otherwise.
                if (!TablesAlwaysVisibile)
                {
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }

                RoomID = DefaultRoomID;

                // Sets the scrim fully transparent at once, so the first open fades it from 0 to
                // 0.5.
                scrim.Animate().Alpha(0).SetDuration(0);

                // The first load runs only after `RoomID` is set from `DefaultRoomID`, so the
                // default room is fetched, not room 1.
                RefreshTables();
            }
            catch (Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                ToastHelper.Show(this, GetString(Resource.String.ProblemOccurred), "");
            }
        }

        private void RefreshLayout_Refresh(object sender, EventArgs e)
        {
            RefreshTables();
        }

        /// <summary>
        /// Back first collapses an open floating menu. On the start screen it asks before
        /// `FinishAffinity` closes the whole task. Otherwise it cancels requests and closes with
        /// the card-out transition.
        /// </summary>
        public override void OnBackPressed()
        {
            if (isOpen)
            {
                FabButtonClickEvent();
            }
            else
            {
                if (TablesAlwaysVisibile)
                {
                    EventHandler<Android.Content.DialogClickEventArgs> yesDel = (s, e) =>
                    {
                        FinishAffinity();
                    };

                    QuestionDialogHelper.Show(this, GetString(Resource.String.attention), GetString(Resource.String.exitapp), GetString(Resource.String.yes), GetString(Resource.String.no), null, yesDel, null, null, DialogFlag.Empty, 0, null, true);
                }
                else
                {
                    CancelTask();
                    base.OnBackPressed();
                    OverridePendingTransition(Resource.Animation.land_card_pause, Resource.Animation.land_card_out);
                }
            }
        }

        /// <summary>
        /// Builds one always-visible menu item per room from the `|`-separated `RoomTables`
        /// setting. The item id becomes the room id used by `OnOptionsItemSelected`.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var roomTbl = RoomTables.Split("|");

            // In this mode the string is read as id/name pairs. For example, "2|Terrace|5|Bar"
            // gives item id 2 titled Terrace and item id 5 titled Bar.
            if (TablesNewMode)
            {
                for (var i = 0; i < roomTbl.Length; i += 2)
                {
                    menu.Add(0, Convert.ToInt32(roomTbl[i]), Convert.ToInt32(roomTbl[i]), roomTbl[i + 1]).SetShowAsAction(ShowAsAction.Always);
                }
            }
            else
            {
                // Otherwise every entry is a room name, numbered from 1 in order. For example,
                // "Hall|Bar" gives ids 1 and 2.
                var menuItem = 1;

                foreach (var item in roomTbl)
                {
                    menu.Add(0, menuItem, menuItem, item).SetShowAsAction(ShowAsAction.Always);
                    menuItem++;
                }
            }

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home acts like back without the exit dialog. Any other item is a room from
        /// `OnCreateOptionsMenu`, whose id becomes the new `RoomID`.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (isOpen)
                {
                    FabButtonClickEvent();
                }
                else
                {
                    CancelTask();
                    base.OnBackPressed();
                    OverridePendingTransition(Resource.Animation.land_card_pause, Resource.Animation.land_card_out);
                }

                return true;
            }
            else
            {
                // If a load is already running, `RefreshTables` ignores this call. `RoomID` still
                // changes, and the chosen room is shown on the next refresh.
                RoomID = item.ItemId;
                RefreshTables();
            }

            return base.OnOptionsItemSelected(item);
        }

        void BtnRefreshTable_ClickAsync(object sender, EventArgs e)
        {
            RefreshTables();
        }

        /// <summary>
        /// Runs one load at a time behind `refreshIsComplete`. It shows the swipe spinner while
        /// loading and hides the retry button, which appears again only when a load fails.
        /// </summary>
        async void RefreshTables()
        {
            if (refreshIsComplete)
            {
                refreshIsComplete = false;

                btnRefreshTable.Visibility = ViewStates.Invisible;

                refreshLayout.Refreshing = true;

                await GetTablesAsync(RoomID);

                // The screen may have been closed (and its views released) while loading.
                if (refreshLayout != null)
                {
                    refreshLayout.Refreshing = false;
                }

                // Set back whether the load succeeded or failed, because `GetTablesAsync` catches
                // its own exceptions.
                refreshIsComplete = true;

                // Persists the current room so a later `OnCreate` starts from it through
                // `DefaultRoomID`.
                if (KeepRoomID)
                {
                    SharedPreferencesHelper.SetInt("DefaultRoomID", RoomID);
                }
            }
        }

        /// <summary>
        /// Requests the "Tables" endpoint with the path room id + "/1". For example, room 3
        /// requests "3/1". The result replaces `mItems` and the plan is redrawn.
        /// </summary>
        async Task GetTablesAsync(int newRoomID)
        {
            try
            {
                // Uses the shared token, which is cancelled only when the screen is left; ApiHelper
                // adds its own 20-second timeout.
                mItems = (await ApiHelper.Get<List<TablesMobileModel>, object>(this, "Tables", null, newRoomID + "/1", true, cts.Token)).Result;

                RefreshLayout();
            }
            catch (Exception ex)
            {
                // A null `cts` means the screen was left, so the failure is dropped silently.
                // Otherwise the plan is emptied, the error is logged and the retry button slides
                // in.
                if (cts != null)
                {
                    mItems.Clear();

                    mainLayout.RemoveAllViews();

                    ToastHelper.Show(this, GetString(Resource.String.ProblemOccurred), "");

                    CatchException.LogFile(Class.SimpleName, ex);

                    btnRefreshAnimation();
                }
            }
        }

        /// <summary>
        /// Rebuilds every child of `mainLayout` from `mItems`. The portrait and landscape branches
        /// differ only in using the Vert or Horz geometry of each table. Any other orientation
        /// leaves the layout empty.
        /// </summary>
        private void RefreshLayout()
        {
            if (mItems == null)
            {
                return;
            }

            mainLayout.RemoveAllViews();

            if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                foreach (var item in mItems)
                {
                    // The same params are shared by the table image, its name and both badges, so
                    // all four views are stacked over the same rectangle at (X, Y).
                    var layoutParams = new FrameLayout.LayoutParams(item.Mobile_Vert_Width, item.Mobile_Vert_Height)
                    {
                        LeftMargin = item.Mobile_Vert_X,
                        TopMargin = item.Mobile_Vert_Y
                    };

                    AppCompatImageView table = new AppCompatImageView(this);

                    table.SetScaleType(ImageView.ScaleType.FitXy);

                    // The tag carries the table name so the click handlers can find the table
                    // again.
                    table.Tag = item.TableName;

                    // Recolours the table's SVG by state and decodes it at half the view size,
                    // which `FitXy` then stretches to fill. For example, a 200×120 table is
                    // decoded at 100×60.
                    ImageService.Instance.LoadString(GetTableState(pdaTableImagesModel[item.ImageNumber].TableImage, item.Situation)).WithCustomDataResolver(new SvgDataResolver(item.Mobile_Vert_Width / 2, item.Mobile_Vert_Height / 2)).Into(table);
                    table.SetBackgroundResource(Resource.Drawable.Btn_tables);
                    table.Click += ImageView_Click;
                    table.LongClick += ImageView_LongClick;

                    mainLayout.AddView(table, layoutParams);

                    AppCompatTextView tableName = new AppCompatTextView(this);

                    tableName.SetTextColor(Android.Graphics.Color.Black);
                    tableName.Text = item.TableName;
                    tableName.Gravity = GravityFlags.Center;
                    tableName.TextSize = 16;

                    // The name is centred over the image because it uses the same rectangle.
                    mainLayout.AddView(tableName, layoutParams);

                    // The kitchen badge is drawn only when the setting is on and the quantity is
                    // positive. It is a 50×50 circle in the top end corner.
                    if (KitchenQntNotification && item.KitchenQuantity > 0)
                    {
                        FrameLayout kitchenQuantityLayout = new FrameLayout(this);

                        FrameLayout.LayoutParams kitchenQuantityLayoutParams = new FrameLayout.LayoutParams(50, 50, GravityFlags.End);

                        AppCompatTextView kitchenQuantity = new AppCompatTextView(this);

                        kitchenQuantity.SetBackgroundResource(Resource.Drawable.circle);
                        kitchenQuantity.Gravity = GravityFlags.Center;
                        kitchenQuantity.SetTextColor(Android.Graphics.Color.White);
                        kitchenQuantity.TextSize = 12;
                        // The "0.##" format drops trailing zeros. For example, 2.50 shows "2.5"
                        // and 3 shows "3".
                        kitchenQuantity.Text = $"{item.KitchenQuantity:0.##}";

                        kitchenQuantityLayout.AddView(kitchenQuantity, kitchenQuantityLayoutParams);
                        mainLayout.AddView(kitchenQuantityLayout, layoutParams);
                    }

                    // The bill badge sits in the top start corner. A value of 1 shows the printed
                    // icon, and any other positive value shows the error icon.
                    if (item.Bill > 0)
                    {
                        FrameLayout billStateLayout = new FrameLayout(this);

                        FrameLayout.LayoutParams billStateLayoutParams = new FrameLayout.LayoutParams(50, 50, GravityFlags.Start);

                        AppCompatTextView billState = new AppCompatTextView(this);

                        billState.SetBackgroundResource(item.Bill == 1 ? Resource.Drawable.printed : Resource.Drawable.error_print);
                        billState.Gravity = GravityFlags.Center;


                        billStateLayout.AddView(billState, billStateLayoutParams);
                        mainLayout.AddView(billStateLayout, layoutParams);
                    }
                }
            }
            else if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                // Same construction as the portrait branch, using the landscape Horz geometry.
                foreach (var item in mItems)
                {
                    var layoutParams = new FrameLayout.LayoutParams(item.Mobile_Horz_Width, item.Mobile_Horz_Height)
                    {
                        LeftMargin = item.Mobile_Horz_X,
                        TopMargin = item.Mobile_Horz_Y
                    };

                    AppCompatImageView table = new AppCompatImageView(this);

                    table.SetScaleType(ImageView.ScaleType.FitXy);

                    table.Tag = item.TableName;

                    ImageService.Instance.LoadString(GetTableState(pdaTableImagesModel[item.ImageNumber].TableImage, item.Situation)).WithCustomDataResolver(new SvgDataResolver(item.Mobile_Horz_Width / 2, item.Mobile_Horz_Height / 2)).Into(table);
                    table.SetBackgroundResource(Resource.Drawable.Btn_tables);
                    table.Click += ImageView_Click;
                    table.LongClick += ImageView_LongClick;

                    mainLayout.AddView(table, layoutParams);

                    AppCompatTextView tableName = new AppCompatTextView(this);

                    tableName.SetTextColor(Android.Graphics.Color.Black);
                    tableName.Text = item.TableName;
                    tableName.Gravity = GravityFlags.Center;
                    tableName.TextSize = 16;

                    mainLayout.AddView(tableName, layoutParams);

                    if (KitchenQntNotification && item.KitchenQuantity > 0)
                    {
                        FrameLayout kitchenQuantityLayout = new FrameLayout(this);

                        FrameLayout.LayoutParams kitchenQuantityLayoutParams = new FrameLayout.LayoutParams(50, 50, GravityFlags.End);

                        AppCompatTextView kitchenQuantity = new AppCompatTextView(this);

                        kitchenQuantity.SetBackgroundResource(Resource.Drawable.circle);
                        kitchenQuantity.Gravity = GravityFlags.Center;
                        kitchenQuantity.SetTextColor(Android.Graphics.Color.White);
                        kitchenQuantity.TextSize = 12;
                        kitchenQuantity.Text = $"{item.KitchenQuantity:0.##}";

                        kitchenQuantityLayout.AddView(kitchenQuantity, kitchenQuantityLayoutParams);
                        mainLayout.AddView(kitchenQuantityLayout, layoutParams);
                    }

                    if (item.Bill > 0)
                    {
                        FrameLayout billStateLayout = new FrameLayout(this);

                        FrameLayout.LayoutParams billStateLayoutParams = new FrameLayout.LayoutParams(50, 50, GravityFlags.Start);

                        AppCompatTextView billState = new AppCompatTextView(this);

                        billState.SetBackgroundResource(item.Bill == 1 ? Resource.Drawable.printed : Resource.Drawable.error_print);
                        billState.Gravity = GravityFlags.Center;


                        billStateLayout.AddView(billState, billStateLayoutParams);
                        mainLayout.AddView(billStateLayout, layoutParams);
                    }
                }
            }
        }

        /// <summary>
        /// A tap opens the table. The table name comes from the view's tag, and empty tags are
        /// ignored.
        /// </summary>
        private void ImageView_Click(object sender, EventArgs e)
        {
            var tableImage = sender as AppCompatImageView;

            if (tableImage == null || string.IsNullOrWhiteSpace(Convert.ToString(tableImage.Tag)))
            {
                return;
            }

            // Only the part before the first '|' is used, trimmed. For example, a tag "T5 | x"
            // gives "T5".
            var tableName = Convert.ToString(tableImage.Tag).Split('|').FirstOrDefault().Trim();

            SaveTableName(tableName);
        }
        /// <summary>
        /// Shows the action popup at once with a placeholder total. It then fetches the total and
        /// updates the first item's title in place. Tables whose Situation is 0, and names missing
        /// from `mItems`, get no popup.
        /// </summary>
        private async void ImageView_LongClick(object sender, View.LongClickEventArgs e)
        {
            var tableImage = sender as AppCompatImageView;

            if (tableImage == null || string.IsNullOrWhiteSpace(Convert.ToString(tableImage.Tag)))
            {
                return;
            }

            var tableName = Convert.ToString(tableImage.Tag).Split('|').FirstOrDefault().Trim();

            if (mItems == null || mItems.Count == 0)
            {
                return;
            }

            var table = mItems.Where(x => x.TableName == tableName).FirstOrDefault();

            if (table == null || table.Situation == 0)
            {
                return;
            }

            VibrationHelper.Vibrate();

            // The handler captures `tableName`, so each popup acts on the table it was opened
            // from.
            var popup = new AndroidX.AppCompat.Widget.PopupMenu(this, tableImage);
            popup.MenuItemClick += (s, arg) => Popup_MenuItemClick(s, arg, tableName);
            popup.MenuInflater.Inflate(Resource.Menu.menu, popup.Menu);
            popup.SetForceShowIcon(true);
            popup.Menu.GetItem(0).SetTitle(HtmlCompat.FromHtml("<b>" + GetString(Resource.String.TableAmount) + "</b>", HtmlCompat.FromHtmlModeLegacy));
            popup.Show();

            // Cancels any total request still pending from an earlier long press, so only the
            // newest one can update a popup.
            if (ctstableAmount != null)
            {
                ctstableAmount.Cancel();
                ctstableAmount.Dispose();
                ctstableAmount = null;
            }

            // The total request gets its own 5-second timeout, independent of the shared load
            // token.
            ctstableAmount = new CancellationTokenSource(TimeSpan.FromSeconds(5));

            var response = (await ApiHelper.Get<List<TableTotalModel>, object>(this, "Table/Total", new { mNumber = tableName }, null, false, ctstableAmount.Token)).Result;

            if (response != null && response.Count > 0)
            {
                // Every "-" in the TableAmount text is replaced by the first result's total in
                // currency format. The bold markup is applied again because `SetTitle` replaces
                // the whole title.
                var newTitle = GetString(Resource.String.TableAmount).Replace("-", $"{response[0].Total:c2}");
                popup.Menu.GetItem(0).SetTitle(HtmlCompat.FromHtml("<b>" + newTitle + "</b>", HtmlCompat.FromHtmlModeLegacy));


            }
        }

        /// <summary>
        /// Runs the popup's actions for one table. Successful print and payment actions update
        /// `mItems` locally and redraw, without reloading from the server.
        /// </summary>
        private async void Popup_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e, string tableName)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.reprint:

                    await ApiHelper.Post(this, "Table/Reprint", new List<TableEventsModel>(), new { mNumber = tableName });

                    break;
                case Resource.Id.print:

                    // The fiscal print is sent only after the user confirms. On success the
                    // table's Situation becomes 3, which `GetTableState` draws in the green tint.
                    EventHandler<Android.Content.DialogClickEventArgs> yesDel = async (s, e) =>
                    {
                        if ((await ApiHelper.Post(this, "Table/Fiscal", new List<TableEventsModel>(), new { tableName, roomID = RoomID })).IsSuccess)
                        {
                            // `ToList` forces the lazy `Select` to run. Without it, the
                            // assignments inside the lambda would never execute.
                            mItems.Where(x => x.TableName == tableName).Select(c =>
                            {
                                c.Situation = 3;
                                return c;
                            }).ToList();

                            RefreshLayout();
                        }
                    };

                    QuestionDialogHelper.Show(this, GetString(Resource.String.attention), GetString(Resource.String.doyouwanttoprintbill), GetString(Resource.String.yes), GetString(Resource.String.no), null, yesDel, null, null, DialogFlag.Empty, 0, null, true);

                    break;
                case Resource.Id.cash:

                    // On a successful cash payment the table is reset locally. Situation, kitchen
                    // quantity and bill all go to 0, so it redraws in its base colour with no
                    // badges.
                    if (await ApiHelper.PaymentAsync(this, tableName, MyUserID, MyUserName, (int)PaymentMethodEnum.Cash, EftPosID))
                    {
                        mItems.Where(x => x.TableName == tableName).Select(c =>
                        {
                            c.Situation = 0;
                            c.KitchenQuantity = 0;
                            c.Bill = 0;
                            return c;
                        }).ToList();

                        RefreshLayout();

                        ToastHelper.Show(this, GetString(Resource.String.tableisclear), "");
                    }

                    break;
                case Resource.Id.card:

                    // Same as the cash case, but with the card payment method.
                    if (await ApiHelper.PaymentAsync(this, tableName, MyUserID, MyUserName, (int)PaymentMethodEnum.Card, EftPosID))
                    {
                        mItems.Where(x => x.TableName == tableName).Select(c =>
                        {
                            c.Situation = 0;
                            c.KitchenQuantity = 0;
                            c.Bill = 0;
                            return c;
                        }).ToList();

                        RefreshLayout();

                        ToastHelper.Show(this, GetString(Resource.String.tableisclear), "");
                    }
                    break;
            }
        }

        /// <summary>
        /// Recolours the SVG by replacing every exact, case-sensitive "#E6E6E6" with a state
        /// colour. States 1, 2 and 3 get their own colour. State 0 and any unknown state keep the
        /// artwork unchanged.
        /// </summary>
        private string GetTableState(string svgImage, int state)
        {
            switch (state)
            {
                case 0:
                    return svgImage;
                case 1:
                    return svgImage.Replace("#E6E6E6", "#f08080");
                case 2:
                    return svgImage.Replace("#E6E6E6", "#a4bcd8");
                case 3:
                    return svgImage.Replace("#E6E6E6", "#8fbc8f");
                default:
                    return svgImage;
            }
        }

        /// <summary>
        /// Maps 0–8 to the drawables im1–im9. Any other number falls back to im1.
        /// </summary>
        int GetImage(int imageNumber)
        {
            switch (imageNumber)
            {
                case 0:
                    return Resource.Drawable.im1;
                case 1:
                    return Resource.Drawable.im2;
                case 2:
                    return Resource.Drawable.im3;
                case 3:
                    return Resource.Drawable.im4;
                case 4:
                    return Resource.Drawable.im5;
                case 5:
                    return Resource.Drawable.im6;
                case 6:
                    return Resource.Drawable.im7;
                case 7:
                    return Resource.Drawable.im8;
                case 8:
                    return Resource.Drawable.im9;
                default:
                    return Resource.Drawable.im1;
            }
        }

        /// <summary>
        /// Because rotation does not recreate the activity, the plan is redrawn here from the
        /// current `mItems` with the other orientation's geometry. No network call is made.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape || newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                RefreshLayout();
            }
        }

        /// <summary>
        /// Shows the retry button and bounces it into place. It starts 50 px below its current Y
        /// and settles back over 2.5 s with an overshoot tension of 5.
        /// </summary>
        private async void btnRefreshAnimation()
        {
            // The short delay comes before `GetY` is read, so the start position is taken after
            // the layout pass that follows the failure.
            await Task.Delay(50);

            float beforePos = btnRefreshTable.GetY();

            btnRefreshTable.Visibility = ViewStates.Visible;

            using (ObjectAnimator animY = ObjectAnimator.OfFloat(btnRefreshTable, "y", beforePos + 50, beforePos))
            {
                animY.SetAutoCancel(true);
                animY.SetDuration(2500);
                animY.SetInterpolator(new Android.Views.Animations.OvershootInterpolator(5));
                animY.Start();
            }
        }

        /// <summary>
        /// Cancels, disposes and clears both token sources. The null checks make a repeated call
        /// harmless, for example back followed by `OnDestroy`.
        /// </summary>
        private void CancelTask()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }

            if (ctstableAmount != null)
            {
                ctstableAmount.Cancel();
                ctstableAmount.Dispose();
                ctstableAmount = null;
            }
        }

        /// <summary>
        /// Stores the chosen table under "TableNumber" in shared preferences and opens the next
        /// screen. Any exception, including a name not found in `mItems`, is logged and reported
        /// with a toast.
        /// </summary>
        private void SaveTableName(string tableName)
        {
            try
            {
                SharedPreferencesHelper.SetString("TableNumber", tableName);

                var table = mItems.Where(x => x.TableName == tableName).FirstOrDefault();

                // A table with Situation 0, or any table in training mode, starts a new order.
                // Other tables open the table screen, whose OK result reloads this plan through
                // `OnActivityResult`.
                if (table.Situation == 0 || TrainingMode)
                {
                    // Sets `KitchenQuantity` to 0 on every locally stored item before a new order
                    // begins.
                    DatabaseHelper.db().Query<PdaItemsModel>($"Update PdaItemsModel set KitchenQuantity=0");

                    if (CategoryForm)
                    {
                        StartActivity(typeof(Activities.CategoryActivity));
                    }
                    else
                    {
                        StartActivity(typeof(Activities.InventoryActivity));
                    }
                }
                else
                {
                    // Request code 1 is not checked in `OnActivityResult`; only the OK result
                    // matters there.
                    StartActivityForResult(typeof(Activities_Optimized.TableActivity), 1);
                }

                OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.hold);
            }
            catch (Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                ToastHelper.Show(this, GetString(Resource.String.ProblemOccurred), "");
            }
        }

        /// <summary>
        /// Toggles the floating menu. Opening shows the dimmed scrim and both option cards and
        /// plays the open animations. Closing hides them and plays the reverse animations.
        /// </summary>
        private void FabButtonClickEvent()
        {
            if (isOpen)
            {
                scrim.Visibility = ViewStates.Gone;
                scrim.Animate().Alpha(0).SetDuration(0);

                cardBills.Visibility = ViewStates.Invisible;
                cardPrintReceipts.Visibility = ViewStates.Invisible;

                btnMoreOptions.StartAnimation(rotate_close_anim);
                btnBills.StartAnimation(to_bottom_anim);
                btnPrintReceipts.StartAnimation(to_bottom_anim);
            }
            else
            {
                scrim.Visibility = ViewStates.Visible;
                scrim.Animate().Alpha(0.5f).SetDuration(50);

                btnBills.Visibility = ViewStates.Visible;
                btnPrintReceipts.Visibility = ViewStates.Visible;

                cardBills.Visibility = ViewStates.Visible;
                cardPrintReceipts.Visibility = ViewStates.Visible;

                btnMoreOptions.StartAnimation(rotate_open_anim);
                btnBills.StartAnimation(from_bottom_anim);
                btnPrintReceipts.StartAnimation(from_bottom_anim);
            }

            // Flipped only after the animations start, so the branch above always acts on the
            // state before this call.
            isOpen = !isOpen;
        }

        /// <summary>
        /// Collapses the menu first. For user names containing '*' it stops there, without offering
        /// to print.
        /// </summary>
        private void BtnPrintReceipts_Click(object sender, EventArgs e)
        {
            FabButtonClickEvent();

            if (MyUserName.Contains("*"))
            {
                return;
            }

            EventHandler<Android.Content.DialogClickEventArgs> yesDel = async (s, e) =>
            {
                // The table name "@@@" prints for every table; on success all occupied tables are
                // marked with state 3 locally.
                if ((await ApiHelper.Post(this, "Table/Fiscal", new List<TableEventsModel>(), new { mNumber = "@@@" })).IsSuccess)
                {
                    // After a successful print for every table, each table whose Situation is not
                    // 0 is set to 3 and redrawn. `ToList` forces the lazy `Select` to apply these
                    // changes.
                    mItems.Where(x => x.Situation != 0).Select(c =>
                    {
                        c.Situation = 3;
                        return c;
                    }).ToList();

                    RefreshLayout();
                }
            };

            QuestionDialogHelper.Show(this, GetString(Resource.String.attention), GetString(Resource.String.doyouwanttoprintbill), GetString(Resource.String.yes), GetString(Resource.String.no), null, yesDel, null, null, DialogFlag.Empty, 0, null, true);
        }
    }
}

/*
 * Shows one room's tables as SVG images placed at server-supplied coordinates, and lets the user
 * open a table, reprint bills, print receipts or take payment from a long-press menu.
 * RefreshTables is the single entry point for loading: it guards against overlapping reloads,
 * loads the table-image cache once, then GetTablesAsync fetches the room's tables into _mItems and
 * RefreshLayout rebuilds every view from that list. Many actions (payment, bill, fiscal print,
 * activity results) change the matching _mItems entries in place and call RefreshLayout without a
 * server round-trip. _cts and _ctstableAmount hold the pending request tokens, and CancelTask ends
 * both before leaving the screen or opening a table.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Text;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using AndroidX.SlidingPaneLayout.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using FFImageLoading;
using FFImageLoading.Svg.Platform;
using FFImageLoading.Work;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using Java.Lang;

using PelvaNo.Activities;
using PelvaNo.Activities_Optimized;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Enums;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Services;
using EftPosDataAccess.General;

namespace PelvaNo.Activities_Optimized
{
    /// <summary>
    /// Orientation is listed in ConfigurationChanges, so rotating the device does not recreate the
    /// activity; OnConfigurationChanged rebuilds the table views instead, and _mItems and the image
    /// cache survive the rotation.
    /// </summary>
    [Activity(Label = "TablesTopViewActivity", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class TablesTopViewActivity : Connection
    {
        /// <summary>
        /// Tables of the current room as last returned by the server; replaced on each successful
        /// load, edited in place by local status changes, and set to null in OnDestroy.
        /// </summary>
        List<TablesMobileModel> _mItems = [];
        public adpTablesClosed _adpTablesClosed;
        /// <summary>
        /// Cache of table SVG templates from the local database; loaded once, when empty, and
        /// indexed by each table's ImageNumber as a list position.
        /// </summary>
        List<PdaTableImagesModel> _pdaTableImagesModel = [];
        int _roomID = 1;
        /// <summary>
        /// Stays false while a table load is running so that further refresh requests return at
        /// once; the catch in RefreshTables resets it so a failure cannot block later loads.
        /// </summary>
        bool _refreshIsComplete = true;
        /// <summary>
        /// _cts belongs to the table list request and _ctstableAmount to the long-press total
        /// lookup; each is cancelled and replaced before a new request of its kind.
        /// </summary>
        CancellationTokenSource _cts, _ctstableAmount;
        FrameLayout _mainLayout;
        SwipeRefreshLayout _refreshLayout;
        AppCompatButton _btnRefreshTable;
        SlidingPaneLayout _slidingPaneLayout;
        /// <summary>
        /// Situation the last opened table had when it was tapped, read from settings; -1 means
        /// there is nothing to apply on the next load.
        /// </summary>
        int _lastTableSituation;
        /// <summary>
        /// _isOpen tracks whether the floating options menu is expanded; back and home close it
        /// before doing anything else.
        /// </summary>
        bool _isOpen, _kitchenQntNotification;
        View _scrim;
        FloatingActionButton _btnMoreOptions, _btnTablesClosed, _btnPrintReceipts, _btnTakeAway;
        Animation _rotate_close_anim, _rotate_open_anim, _from_bottom_anim, _to_bottom_anim, _from_right_anim, _to_right_anim;
        AndroidX.CardView.Widget.CardView _cardBills, _cardPrintReceipts, _cardTakeAway;
        /// <summary>
        /// Room list for the options menu, stored as alternating id and name values joined by '|'.
        /// </summary>
        string _roomTables;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.TablesActivity);

                Title = GetString(Resource.String.activityTablesTitle);

                _btnRefreshTable = FindViewById<AppCompatButton>(Resource.Id.btnRefreshTable);
                _mainLayout = FindViewById<FrameLayout>(Resource.Id.mainlayoutTables);
                _refreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.refreshLayoutTables);
                _slidingPaneLayout = FindViewById<SlidingPaneLayout>(Resource.Id.sliding_pane_layout);
                _btnMoreOptions = FindViewById<FloatingActionButton>(Resource.Id.fabMoreOptions);
                _btnTablesClosed = FindViewById<FloatingActionButton>(Resource.Id.fabTablesClosed);
                _btnPrintReceipts = FindViewById<FloatingActionButton>(Resource.Id.fabPrintReceipts);
                _btnTakeAway = FindViewById<FloatingActionButton>(Resource.Id.fabTakeAway);
                _cardBills = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cardBills);
                _cardPrintReceipts = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cardReceipts);
                _cardTakeAway = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cardTakeAway);
                _scrim = FindViewById<View>(Resource.Id.scrim_overlay);

                // Settings are read once here, so changes made elsewhere while this screen is
                // alive take effect only when it is created again.
                _kitchenQntNotification = SettingsManager.Get<bool>("KitchenQntNotification", false);
                _lastTableSituation = SettingsManager.Get<int>("LastTableSituation", -1);

                _rotate_close_anim = AnimationUtils.LoadAnimation(this, Resource.Animation.rotate_close_anim);
                _rotate_open_anim = AnimationUtils.LoadAnimation(this, Resource.Animation.rotate_open_anim);
                _from_bottom_anim = AnimationUtils.LoadAnimation(this, Resource.Animation.from_bottom_anim);
                _to_bottom_anim = AnimationUtils.LoadAnimation(this, Resource.Animation.to_bottom_anim);
                _from_right_anim = AnimationUtils.LoadAnimation(this, Resource.Animation.from_right_anim);
                _to_right_anim = AnimationUtils.LoadAnimation(this, Resource.Animation.to_right_anim);

                _roomTables = SettingsManager.Get<string>("RoomTables", "");

                // The closed-tables list must be set up before BtnTablesClosed_Click can fill its
                // adapter.
                InitTablesClosed();

                _btnRefreshTable.Click += BtnRefreshTable_ClickAsync;
                _refreshLayout.Refresh += RefreshLayout_Refresh;
                _btnTablesClosed.Click += BtnTablesClosed_Click;
                _btnPrintReceipts.Click += BtnPrintReceipts_Click;
                _btnMoreOptions.Click += delegate { FabButtonClickEvent(); };
                _scrim.Click += delegate { FabButtonClickEvent(); };

                // The up arrow appears only when the table screen is not the permanent home
                // screen; in that mode OnBackPressed asks to close the app instead.
                if (!TablesAlwaysVisibile)
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                // Replaces the field's initial value of 1 with the configured default room before
                // the first load.
                _roomID = DefaultRoomID;
                // Starts the scrim fully transparent so the first menu opening can fade it in to
                // half opacity.
                _scrim.Animate().Alpha(0).SetDuration(0);

                try
                {
                    // Loading the native graphics library is attempted, and any failure is
                    // swallowed so the screen still opens.
                    JavaSystem.LoadLibrary("jnigraphics");
                }
                catch
                {
                }

                // First load of the room's tables; it runs asynchronously, so OnCreate returns
                // before the tables appear.
                RefreshTables();
            }
            catch (System.Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                ToastHelper.Show(this, GetString(Resource.String.toastUnexpectedError), "");
            }
        }

        public override void Finish()
        {
            try
            {
                base.Finish();
                // Applied right after finishing so leaving this screen uses the backward slide
                // transition.
                OverridePendingTransition(Resource.Animation.back_in, Resource.Animation.back_out);
            }
            catch
            {
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Pending requests are cancelled before the views are released, so a late response is
            // less likely to touch disposed views.
            CancelTask();
            _btnRefreshTable?.Dispose();
            _btnRefreshTable = null;
            _refreshLayout?.Dispose();
            _refreshLayout = null;
            _mainLayout?.Dispose();
            _mainLayout = null;
            _mItems = null;
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            CatchException.UsedMemory(Class.SimpleName);
        }

        /// <summary>
        /// Handles results from screens started here, such as TableActivity started by
        /// SaveTableName with request code 1; nothing is done unless the result is Ok.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                if (data.HasExtra("mChange"))
                {
                    // The change arrives as a double and is converted to decimal for currency
                    // formatting; zero or a negative amount shows no snackbar.
                    decimal mChange = System.Convert.ToDecimal(data.GetDoubleExtra("mChange", 0));

                    if (mChange > 0)
                    {
                        Google.Android.Material.Snackbar.Snackbar.Make(FindViewById(Android.Resource.Id.Content), GetString(Resource.String.changeText) + " " + mChange.ToString("c2"), Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
                    }
                }

                if (data.HasExtra("mPaymentUid"))
                {
                    // A payment id triggers a full reload that first looks up that payment on the
                    // given terminal.
                    string mPaymentUid = data.GetStringExtra("mPaymentUid");
                    int mEftPosID = data.GetIntExtra("mEftPosID", 0);

                    RefreshTables(mPaymentUid, mEftPosID);
                }
                else if (data.HasExtra("mReceipt") || data.HasExtra("mBill"))
                {
                    // The table affected is the one SaveTableName stored under TableNumber when it
                    // was tapped.
                    string tableName = SettingsManager.Get<string>("TableNumber", "");
                    bool mReceipt = data.GetBooleanExtra("mReceipt", false);
                    bool mBill = data.GetBooleanExtra("mBill", false);

                    if (mReceipt)
                    {
                        // Select mutates each matching item and ToList forces the lazy query to
                        // run; without ToList no item would change. Situation 3 is the state
                        // RefreshLayout colors through GetTableState case 3.
                        _mItems?.Where(x => x.TableName == tableName).Select(c => { c.Situation = 3; return c; })?.ToList();
                    }

                    if (mBill)
                    {
                        _mItems?.Where(x => x.TableName == tableName).Select(c => { c.Bill = 1; return c; })?.ToList();
                    }

                    // Only the views are rebuilt from the edited list; the server is not asked
                    // again.
                    RefreshLayout();
                }
                else
                    RefreshTables();
            }
        }

        private void RefreshLayout_Refresh(object sender, System.EventArgs e)
        {
            RefreshTables();
        }

        /// <summary>
        /// Back is handled in order: close the closed-tables pane, then collapse the options menu,
        /// then either confirm leaving the app or go back normally.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_slidingPaneLayout.IsOpen)
            {
                _slidingPaneLayout.Close();
            }
            else if (_isOpen)
            {
                FabButtonClickEvent();
            }
            else if (TablesAlwaysVisibile)
            {
                QuestionDialogHelper.Show(this, GetString(Resource.String.closeApp),
                                                GetString(Resource.String.tableOpenInformation),
                                                GetString(Resource.String.okText),
                                                GetString(Resource.String.noText),
                                                null,
                                                (s, e) =>
                                                {
                                                    // Confirming stops the background polling service
                                                    // and closes every activity of this task.
                                                    StopService(new Intent(this, typeof(PollingService)));
                                                    FinishAffinity();
                                                });
            }
            else
            {
                CancelTask();
                base.OnBackPressed();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Example: "1|Hall|2|Garden" splits into four parts and adds item id 1 titled Hall and
            // item id 2 titled Garden, each ordered by its id. An empty setting gives no room
            // items.
            string[] mRooms = string.IsNullOrWhiteSpace(_roomTables) ? [] : _roomTables.Split("|");

            // The i + 1 bound skips a trailing id that has no name; an id that is not a number
            // makes Convert.ToInt32 throw.
            for (int i = 0; i + 1 < mRooms.Length; i += 2)
            {
                menu.Add(0, System.Convert.ToInt32(mRooms[i]), System.Convert.ToInt32(mRooms[i]), mRooms[i + 1]).SetShowAsAction(ShowAsAction.IfRoom);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home arrow follows the same order as OnBackPressed but never shows the exit
            // question.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (_slidingPaneLayout.IsOpen)
                {
                    _slidingPaneLayout.Close();
                    return true;
                }
                else if (_isOpen)
                {
                    FabButtonClickEvent();
                    return true;
                }
                else
                {
                    CancelTask();
                    base.OnBackPressed();
                    return true;
                }
            }

            // Any other menu item is a room added by OnCreateOptionsMenu, whose item id is the
            // room id, so selecting it switches rooms and reloads.
            _roomID = item.ItemId;
            RefreshTables();
            return base.OnOptionsItemSelected(item);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape ||
                newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
                RefreshLayout();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AppActivityTracker.SetCurrentActivity(this);
        }

        /// <summary>
        /// Reloads the current room; paymentUid and eftPosID are set only by OnActivityResult after
        /// a payment.
        /// </summary>
        private async void RefreshTables(string paymentUid = "", int eftPosID = 0)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(paymentUid))
                {
                    // The payment lookup runs before the overlap guard, so it happens even if a
                    // load is already in progress.
                    await EftPosSaleHelper.GetPaymentUid(this, paymentUid, eftPosID);
                }

                if (!_refreshIsComplete) return;

                _refreshIsComplete = false;
                // The retry button is hidden while loading; btnRefreshAnimation shows it again
                // only after a failed load.
                _btnRefreshTable.Visibility = ViewStates.Invisible;
                _refreshLayout.Refreshing = true;

                // The image templates are fetched once and reused for every room and every
                // rebuild.
                if (_pdaTableImagesModel.Count == 0)
                {
                    _pdaTableImagesModel = await DatabaseHelper.dbAsync().Table<PdaTableImagesModel>().ToListAsync();
                }

                await GetTablesAsync(_roomID);
                // The screen may have been closed (and its views released) while loading.
                _refreshLayout?.Refreshing = false;
                _refreshIsComplete = true;

                // With KeepRoomID set, the room just shown becomes the default the next time this
                // screen is created.
                if (SettingsManager.Get<bool>("KeepRoomID", false))
                {
                    SettingsManager.Set("DefaultRoomID", _roomID);
                }
            }
            catch (System.Exception ex)
            {
                // A failed reload ends too, so the next refresh runs.
                _refreshIsComplete = true;
                _refreshLayout?.Refreshing = false;
                ToastHelper.Show(this, ex.Message, "");
                CatchException.LogFile(Class.SimpleName, ex);
            }
        }

        /// <summary>
        /// Cancels any earlier table request and gives this one a 20 second limit. For room 2 the
        /// request path is "Tables" with "2/1".
        /// </summary>
        private async Task GetTablesAsync(int newRoomID)
        {
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));

            var response = await ApiHelper.Get<List<TablesMobileModel>, object>(this, "Tables", null, newRoomID + "/1", true, _cts.Token);

            if (response.IsSuccess)
            {
                // The server list replaces the local one outright, discarding any local status
                // edits.
                _mItems = response.Result;

                // The situation saved when a table was tapped overrides the server value for that
                // table once, then the setting is cleared so later loads use the server value.
                if (_lastTableSituation != -1)
                {
                    string tableName = SettingsManager.Get<string>("TableNumber", "");

                    if (!string.IsNullOrWhiteSpace(tableName))
                    {
                        _mItems?.Where(x => x.TableName == tableName).Select(c => { c.Situation = _lastTableSituation; return c; })?.ToList();
                    }

                    SettingsManager.Set<int>("LastTableSituation", -1);
                    _lastTableSituation = -1;
                }

                RefreshLayout();
            }
            else if (response.StatusCode != -1)
            {
                _mItems.Clear();
                _mainLayout.RemoveAllViews();
                btnRefreshAnimation();
            }

            return;
        }

        /// <summary>
        /// Rebuilds every table view from _mItems; views are removed first so repeated calls do not
        /// stack duplicates. Only portrait and landscape are drawn, so any other orientation value
        /// leaves the board empty.
        /// </summary>
        private void RefreshLayout()
        {
            if (_mItems is null) return;
            _mainLayout.RemoveAllViews();

            Android.Content.Res.Orientation currentOrientation = Resources.Configuration.Orientation;

            if (currentOrientation == Android.Content.Res.Orientation.Portrait)
            {
                foreach (TablesMobileModel item in _mItems)
                {
                    // Portrait uses the Vert size and position values; all views of one table
                    // share these params, so they overlap at the same spot and draw in the order
                    // they are added.
                    FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(item.Mobile_Vert_Width, item.Mobile_Vert_Height)
                    {
                        LeftMargin = item.Mobile_Vert_X,
                        TopMargin = item.Mobile_Vert_Y
                    };

                    // The tag carries the table name, which the click handlers use to find the
                    // item in _mItems.
                    AppCompatImageView tableImage = new AppCompatImageView(this)
                    {
                        Tag = item.TableName
                    };

                    tableImage.SetScaleType(ImageView.ScaleType.FitXy);

                    // ImageNumber is a position in the template list, not an id. The SVG is
                    // rendered at half the box size, e.g. 100x80 for a 200x160 table, and FitXy
                    // stretches it to fill the view.
                    ImageService.Instance.LoadString(GetTableState(_pdaTableImagesModel[item.ImageNumber].TableImage, item.Situation), DataEncodingType.Raw)
                    .WithCustomDataResolver(new SvgDataResolver(item.Mobile_Vert_Width / 2, item.Mobile_Vert_Height / 2)).IntoAsync(tableImage);

                    // The selector background gives the tap feedback behind the table image.
                    tableImage.SetBackgroundResource(Resource.Drawable.table_selector);
                    tableImage.Click += ImageView_Click;
                    tableImage.LongClick += ImageView_LongClick;
                    _mainLayout.AddView(tableImage, layoutParams);

                    AppCompatTextView tv = new AppCompatTextView(this)
                    {
                        Text = item.TableName
                    };

                    tv.SetTextColor(Color.Black);
                    tv.Gravity = GravityFlags.Center;
                    tv.TextSize = 16;
                    // The name label is added after the image so it draws on top of it.
                    _mainLayout.AddView(tv, layoutParams);

                    // Badge for kitchen quantity, shown only when the setting is on and the
                    // quantity is positive; "0.##" shows 3 as "3" and 2.5 as "2.5".
                    if (_kitchenQntNotification && item.KitchenQuantity > 0)
                    {
                        FrameLayout frame = new FrameLayout(this);
                        // A 50 by 50 pixel badge pinned to the end edge of the table's area.
                        FrameLayout.LayoutParams kitchenQnt = new FrameLayout.LayoutParams(50, 50, GravityFlags.End);
                        AppCompatTextView tvQnt = new AppCompatTextView(this);
                        tvQnt.SetBackgroundResource(Resource.Drawable.circle);
                        tvQnt.Gravity = GravityFlags.Center;
                        tvQnt.SetTextColor(Color.White);
                        tvQnt.TextSize = 12;
                        tvQnt.Text = item.KitchenQuantity.ToString("0.##");
                        frame.AddView(tvQnt, kitchenQnt);

                        _mainLayout.AddView(frame, layoutParams);
                    }

                    // Bill flag on the start edge: a value of 1 shows the green flag and any
                    // larger value the red one; 0 or less shows none.
                    if (item.Bill > 0)
                    {
                        FrameLayout frame = new FrameLayout(this);
                        FrameLayout.LayoutParams kitchenBill = new FrameLayout.LayoutParams(50, 50, GravityFlags.Start);
                        AppCompatTextView tvBill = new AppCompatTextView(this);
                        tvBill.SetBackgroundResource(item.Bill == 1 ? Resource.Drawable.green_flag : Resource.Drawable.red_flag);
                        tvBill.Gravity = GravityFlags.Center;
                        frame.AddView(tvBill, kitchenBill);

                        _mainLayout.AddView(frame, layoutParams);
                    }
                }
            }
            else if (currentOrientation == Android.Content.Res.Orientation.Landscape)
            {
                foreach (TablesMobileModel item in _mItems)
                {
                    // Landscape repeats the portrait build using the Horz size and position
                    // values, so both layouts must be changed together.
                    FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(item.Mobile_Horz_Width, item.Mobile_Horz_Height)
                    {
                        LeftMargin = item.Mobile_Horz_X,
                        TopMargin = item.Mobile_Horz_Y
                    };

                    AppCompatImageView tableImage = new AppCompatImageView(this)
                    {
                        Tag = item.TableName
                    };

                    tableImage.SetScaleType(ImageView.ScaleType.FitXy);

                    ImageService.Instance.LoadString(GetTableState(_pdaTableImagesModel[item.ImageNumber].TableImage, item.Situation), DataEncodingType.Raw)
                    .WithCustomDataResolver(new SvgDataResolver(item.Mobile_Horz_Width / 2, item.Mobile_Horz_Height / 2)).IntoAsync(tableImage);

                    tableImage.SetBackgroundResource(Resource.Drawable.table_selector);
                    tableImage.Click += ImageView_Click;
                    tableImage.LongClick += ImageView_LongClick;
                    _mainLayout.AddView(tableImage, layoutParams);

                    AppCompatTextView tv = new AppCompatTextView(this)
                    {
                        Text = item.TableName
                    };

                    tv.SetTextColor(Color.Black);
                    tv.Gravity = GravityFlags.Center;
                    tv.TextSize = 16;
                    _mainLayout.AddView(tv, layoutParams);

                    if (_kitchenQntNotification && item.KitchenQuantity > 0)
                    {
                        FrameLayout frame = new FrameLayout(this);
                        FrameLayout.LayoutParams kitchenQnt = new FrameLayout.LayoutParams(50, 50, GravityFlags.End);
                        AppCompatTextView tvQnt = new AppCompatTextView(this);
                        tvQnt.SetBackgroundResource(Resource.Drawable.circle);
                        tvQnt.Gravity = GravityFlags.Center;
                        tvQnt.SetTextColor(Color.White);
                        tvQnt.TextSize = 12;
                        tvQnt.Text = item.KitchenQuantity.ToString("0.##");
                        frame.AddView(tvQnt, kitchenQnt);

                        _mainLayout.AddView(frame, layoutParams);
                    }

                    if (item.Bill > 0)
                    {
                        FrameLayout frame = new FrameLayout(this);
                        FrameLayout.LayoutParams kitchenBill = new FrameLayout.LayoutParams(50, 50, GravityFlags.Start);
                        AppCompatTextView tvBill = new AppCompatTextView(this);
                        tvBill.SetBackgroundResource(item.Bill == 1 ? Resource.Drawable.green_flag : Resource.Drawable.red_flag);
                        tvBill.Gravity = GravityFlags.Center;
                        frame.AddView(tvBill, kitchenBill);

                        _mainLayout.AddView(frame, layoutParams);
                    }
                }
            }
        }

        /// <summary>
        /// Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void ImageView_Click(object sender, EventArgs e)
        {
            // Taps on views without a table name are ignored.
            if (sender is not AppCompatImageView view || string.IsNullOrWhiteSpace(System.Convert.ToString(view.Tag))) return;

            // The tag is the table name as the server lists it, matched against the list as is.
            string tableName = System.Convert.ToString(view.Tag);
            TablesMobileModel item = _mItems?.Where(x => x.TableName == tableName)?.FirstOrDefault();

            // Selecting a table stores its name, ECR name, room and current situation, then opens
            // the next screen.
            SaveTableName(tableName, item.EcrTableName ?? "", _roomID, item.Situation);
        }

        /// <summary>
        /// Long Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private async void ImageView_LongClick(object sender, View.LongClickEventArgs e)
        {
            if (sender is not AppCompatImageView view || string.IsNullOrWhiteSpace(System.Convert.ToString(view.Tag))) return;

            string tableName = System.Convert.ToString(view.Tag);

            if (_mItems is null || _mItems.Count == 0) return;
            TablesMobileModel item = _mItems?.Where(x => x.TableName == tableName)?.FirstOrDefault();

            if (item is null || item.Situation == 0) return;

            VibrationHelper.Vibrate(); // Vibration

            // These locals start at zero and are filled once the total arrives; the menu handler
            // lambda captures the variables themselves, so it reads whatever values they hold when
            // an item is picked, which is still zero if the user picks before the response.
            decimal amount = 0, tableAmount = 0, netValue = 0;
            string ecrTableName = _mItems?.Where(x => x.TableName == tableName).Select(x => x.EcrTableName)?.FirstOrDefault() ?? "";

            AndroidX.AppCompat.Widget.PopupMenu popup = new(this, view);
            popup.MenuItemClick += (s, e) => Popup_MenuItemClick(e, tableName, amount, ecrTableName, tableAmount, netValue);
            popup.MenuInflater.Inflate(Resource.Menu.QuickTableActionsShow, popup.Menu);
            popup.SetForceShowIcon(true);

            // Item positions are fixed by the menu resource: position 3 holds the payment item,
            // shown only when payments are enabled, and position 0 holds the total title.
            popup.Menu.GetItem(3).SetVisible(SettingsManager.Get<bool>("EnablePayment", false));
            popup.Menu.GetItem(0).SetTitle(HtmlCompat.FromHtml($"<b>{GetString(Resource.String.totalAmount)}</b>", HtmlCompat.FromHtmlModeLegacy)); // Default Title

            // The menu is shown at once and its title is updated when the total request completes.
            popup.Show();

            // Total Table Amount
            _ctstableAmount?.Cancel();
            _ctstableAmount?.Dispose();
            // The total lookup has a 5 second limit and replaces any earlier lookup still running.
            _ctstableAmount = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var response = await ApiHelper.Get<List<TableTotalModel>, object>(this, "Table/Total", new { mNumber = tableName }, null, false, _ctstableAmount.Token);

            if (response.IsSuccess && (response.Result?.Count > 0))
            {
                // The "-" in the resource text is replaced by the first result's total in the
                // current culture's currency format; an empty or failed result leaves the plain
                // title.
                string mText = GetString(Resource.String.totalAmount).Replace("-", response.Result[0].Total.ToString("c2"));
                popup.Menu.GetItem(0).SetTitle(HtmlCompat.FromHtml($"<b>{mText}</b>", HtmlCompat.FromHtmlModeLegacy));

                amount = response.Result[0].Total;
                tableAmount = response.Result[0].TableAmount;
                netValue = response.Result[0].NetValue;
            }
        }

        /// <summary>
        /// Runs the picked quick action with the amounts the long press collected for that table.
        /// </summary>
        private async void Popup_MenuItemClick(AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e, string tableName, decimal amount, string ecrTableName, decimal tableAmount, decimal netValue)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.menuBill:

                    LoadingDialogHelper.Show(this);
                    // Reprints the bill; on success the table is flagged with Bill 1, the green
                    // flag, without reloading.
                    var response = await ApiHelper.Post(this, "Table/Reprint", new List<TableItemsMobileModel>(), new { mNumber = tableName });
                    LoadingDialogHelper.Hide();

                    if (response.IsSuccess)
                    {
                        _mItems?.Where(x => x.TableName == tableName).Select(c => { c.Bill = 1; return c; })?.ToList();
                        RefreshLayout();
                    }

                    break;

                case Resource.Id.menuFiscal:

                    // Fiscal printing needs a confirmation; on success the table is set to
                    // situation 3 locally.
                    QuestionDialogHelper.Show(this, GetString(Resource.String.closeApp),
                                                GetString(Resource.String.reminderFiscal),
                                                GetString(Resource.String.okText),
                                                GetString(Resource.String.noText),
                                                null,
                                                async (s, e) =>
                                                {
                                                    LoadingDialogHelper.Show(this);
                                                    var response = await ApiHelper.Post(this, "Table/Fiscal", new List<TableItemsMobileModel>(), new { tableName = tableName, roomID = _roomID });
                                                    LoadingDialogHelper.Hide();

                                                    if (response.IsSuccess)
                                                    {
                                                        _mItems?.Where(x => x.TableName == tableName).Select(c => { c.Situation = 3; return c; })?.ToList();
                                                        RefreshLayout();
                                                    }
                                                });

                    break;

                case Resource.Id.menuCash:

                    // Cash
                    await TotalPaymentAsync((int)PaymentMethodEnum.Cash, amount, tableName);
                    break;

                case Resource.Id.menuCard:

                    // Card
                    if (EftPosID == 0)
                    {
                        await EftPosSelection(amount, tableName, ecrTableName, tableAmount, "", netValue); // with EcrTableName
                    }
                    else
                    {
                        await TotalPaymentAsync((int)PaymentMethodEnum.Card, amount, tableName, 0, ecrTableName, tableAmount, "", netValue); // with EcrTableName
                    }

                    break;
            }
        }

        /// <summary>
        /// Every State Is Colored Custom
        /// </summary>
        /// <param name="svgImage"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        private string GetTableState(string svgImage, int state)
        {
            return state switch
            {
                0 => svgImage,
                1 => svgImage.Replace("#E6E6E6", "#f08080"),
                2 => svgImage.Replace("#E6E6E6", "#a4bcd8"),
                3 => svgImage.Replace("#E6E6E6", "#8fbc8f"),
                _ => svgImage,
            };
        }

        private void BtnRefreshTable_ClickAsync(object sender, EventArgs e) => RefreshTables();

        /// <summary>
        /// Shows the retry button and slides it up from 50 pixels below its position with an
        /// overshoot over 2.5 seconds; the short delay comes first so that the board clearing in
        /// GetTablesAsync completes before the button's position is read.
        /// </summary>
        private async void btnRefreshAnimation()
        {
            await Task.Delay(50);

            float yPos = _btnRefreshTable.GetY();
            _btnRefreshTable.Visibility = ViewStates.Visible;
            using (ObjectAnimator mAnimation = ObjectAnimator.OfFloat(_btnRefreshTable, "y", yPos + 50, yPos))
            {
                mAnimation.SetAutoCancel(true);
                mAnimation.SetDuration(2500);
                mAnimation.SetInterpolator(new OvershootInterpolator(5));
                mAnimation.Start();
            }
        }

        /// <summary>
        /// Cancels both pending requests and clears the fields, so later null-conditional calls
        /// skip them instead of reaching disposed sources.
        /// </summary>
        private void CancelTask()
        {
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;

            _ctstableAmount?.Cancel();
            _ctstableAmount?.Dispose();
            _ctstableAmount = null;
        }

        /// <summary>
        /// Stores the selected table in settings for the next screens and opens either the ordering
        /// screen or the table's open order.
        /// </summary>
        private async void SaveTableName(string tableName, string ecrTableName, int roomID, int situation)
        {
            try
            {
                // Pending loads and total lookups are cancelled before leaving this screen.
                CancelTask();
                SettingsManager.Set<string>("TableNumber", tableName);
                SettingsManager.Set<string>("EcrTableName", ecrTableName);
                SettingsManager.Set<int>("RoomID", roomID);
                SettingsManager.Set<int>("LastTableSituation", situation);

                // A free table, situation 0, starts a new order: local item state may be reset
                // first depending on settings, then the category or inventory screen opens. An
                // occupied table opens TableActivity for a result.
                if (_mItems.Where(x => x.TableName == tableName).FirstOrDefault().Situation == 0)
                {
                    if (SettingsManager.Get<bool>("CheckItemsStatus", false))
                    {
                        await DatabaseHelper.dbAsync().DeleteAllAsync<ItemsStatusModel>();
                    }

                    if (SettingsManager.Get<bool>("CheckPendingItems", false))
                    {
                        await DatabaseHelper.dbAsync().QueryAsync<PdaItemsModel>("Update PdaItemsModel set KitchenQuantity=0");
                    }

                    if (SettingsManager.Get<bool>("CategoryForm", false))
                        StartActivity(typeof(CategoryActivity));
                    else
                        StartActivity(typeof(InventoryActivity));
                }
                else
                    StartActivityForResult(typeof(TableActivity), 1);

                OverridePendingTransition(Resource.Animation.forward_in, Resource.Animation.forward_out);
            }
            catch (System.Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                ToastHelper.Show(this, GetString(Resource.String.toastUnexpectedError), "");
            }
        }

        /// <summary>
        /// Table Closed
        /// </summary>

        private void InitTablesClosed()
        {
            // The closed-tables list starts empty; BtnTablesClosed_Click fills it when the pane is
            // opened.
            RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerViewTablesClosed);

            DividerItemDecoration itemDecorator = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            itemDecorator.Drawable = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.divider);

            recyclerView.AddItemDecoration(itemDecorator);
            recyclerView.HasFixedSize = true;

            LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(layoutManager);

            _adpTablesClosed = new adpTablesClosed(new List<TablesClosedModel>(), this);
            recyclerView.SetAdapter(_adpTablesClosed);
            _adpTablesClosed.ItemClick += _adpTablesClosed_ItemClick;
        }

        private void _adpTablesClosed_ItemClick(object sender, adpTablesClosedClickEventArgs e)
        {
            var item = e.Item;

            // Asks for confirmation before reprinting the chosen closed table; the reprint result
            // is not checked.
            QuestionDialogHelper.Show(this, GetString(Resource.String.closeApp),
                                            GetString(Resource.String.tableReprintConfirmation),
                                            null,
                                            null,
                                            GetString(Resource.String.okText),
                                            null,
                                            null,
                                            async (s, c) =>
                                            {
                                                LoadingDialogHelper.Show(this);
                                                await ApiHelper.Post(this, "Table/Reprint", new List<TableItemsMobileModel>(), new { mNumber = item.TableName });
                                                LoadingDialogHelper.Hide();
                                            });
        }

        /// <summary>
        /// Lets the user pick a payment terminal from the local database before a card payment;
        /// with no terminals stored it only shows a message.
        /// </summary>
        private async Task EftPosSelection(decimal amount, string tableName, string ecrTableName = "", decimal tableAmount = 0, string providerUid = "", decimal netValue = 0)
        {
            List<PdaEftPosModel> eftPos = await DatabaseHelper.dbAsync().Table<PdaEftPosModel>().ToListAsync();

            if (eftPos.Count == 0)
            {
                ToastHelper.Show(this, GetString(Resource.String.toastEftPosEmptyList), "");
                return;
            }

            QuestionDialogHelper.Show(this, GetString(Resource.String.toastEftPosSelection),
                                            "",
                                            GetString(Resource.String.yesText),
                                            GetString(Resource.String.noText),
                                            null,
                                            async (s, e) =>
                                            {
                                                // The dialog's selected index is a position in
                                                // eftPos, which follows the order the table
                                                // returned; the initial selection is 0, the first
                                                // terminal.
                                                int index = System.Convert.ToInt32(QuestionDialogHelper.MainValue);
                                                int eftPosID = eftPos[index].EftPosID;

                                                await TotalPaymentAsync((int)PaymentMethodEnum.Card, amount, tableName, eftPosID, ecrTableName, tableAmount, providerUid, netValue);
                                            },
                                            null,
                                            null,
                                            DialogFlag.SelectSituation,
                                            0,
                                            eftPos.Select(x => x.Description).ToArray());
        }

        /// <summary>
        /// Runs a sale on the terminal and then records the payment. Every call creates a fresh
        /// payment id, and eftPosID 0 falls back to the activity's preset terminal.
        /// </summary>
        private async Task TotalPaymentAsync(int paymentMethod, decimal amount, string tableName, int eftPosID = 0, string ecrTableName = "", decimal tableAmount = 0, string providerUid = "", decimal netValue = 0)
        {
            string paymentUid = Guid.NewGuid().ToString();
            eftPosID = eftPosID == 0 ? EftPosID : eftPosID;

            bool isProvider = SettingsManager.Get<bool>("IsProvider", false);
            // Provider mode changes the document code and sends the table name itself rather than
            // its ECR name.
            string documentCode = isProvider ? "11.1" : "231";
            string saleTableName = isProvider ? tableName : ecrTableName;

            string trnSeries = SettingsManager.Get<string>("TrnSeries", "");
            EftPosDataAccess.General.EftPosResponseModel response = await EftPosSaleHelper.Execute(this, paymentMethod, eftPosID, amount, documentCode, tableAmount, saleTableName, providerUid, true, trnSeries, netValue);

            // A failed or cancelled terminal sale stops here with nothing recorded.
            if (!response.Status) return;

            if (!string.IsNullOrWhiteSpace(providerUid)) // Provider payment is made through the EFT POS
            {
                // With a provider id, the terminal result is posted to the provider payment
                // endpoint instead of the table payment call.
                ProviderPaymentModel model = new(2, providerUid, response.EftPosUid, response.EftPosResult, 0, response.ProviderSignature);
                LoadingDialogHelper.Show(this);
                await ApiHelper.Post<ProviderPaymentModel, object>(this, "Ecr/PaymentMethod", model, null);
                LoadingDialogHelper.Hide();
            }
            else
            {
                bool mPayment = await ApiHelper.PaymentAsync(this,
                                                            tableName,
                                                            MyUserID,
                                                            MyUserName,
                                                            paymentMethod,
                                                            eftPosID,
                                                            response.EftPosUid,
                                                            response.EftPosResult,
                                                            "",
                                                            paymentUid,
                                                            response.ProviderFlag,
                                                            _roomID,
                                                            response.ProviderSignature);

                if (mPayment)
                {
                    // After a recorded payment the table is shown as free locally: situation,
                    // kitchen quantity and bill flag all return to 0.
                    _mItems?.Where(x => x.TableName == tableName).Select(c => { c.Situation = 0; c.KitchenQuantity = 0; c.Bill = 0; return c; })?.ToList();

                    RefreshLayout();
                    ToastHelper.Show(this, GetString(Resource.String.toastPaymentComplete), "");

                    if (response.ProviderFlag)
                    {
                        // With the provider flag set, the payment is looked up again by the id
                        // created above.
                        await EftPosSaleHelper.GetPaymentUid(this, paymentUid, eftPosID);
                    }
                }
            }
        }

        /// <summary>
        /// Fab Dropdown
        /// </summary>
        private void FabButtonClickEvent()
        {
            if (_isOpen)
            {
                _scrim.Visibility = ViewStates.Gone;
                _scrim.Animate().Alpha(0).SetDuration(0);

                _cardBills.Visibility = _cardPrintReceipts.Visibility = _cardTakeAway.Visibility = ViewStates.Invisible;
                _btnMoreOptions.StartAnimation(_rotate_close_anim);

                _btnTablesClosed.StartAnimation(_to_bottom_anim);
                _btnPrintReceipts.StartAnimation(_to_bottom_anim);
                _btnTakeAway.StartAnimation(_to_right_anim);
            }
            else
            {
                _scrim.Visibility = ViewStates.Visible;
                _scrim.Animate().Alpha(0.5f).SetDuration(50);

                _cardBills.Visibility = _cardPrintReceipts.Visibility = _cardTakeAway.Visibility = ViewStates.Visible;
                _btnMoreOptions.StartAnimation(_rotate_open_anim);

                _btnTablesClosed.StartAnimation(_from_bottom_anim);
                _btnPrintReceipts.StartAnimation(_from_bottom_anim);
                _btnTakeAway.StartAnimation(_from_right_anim);
            }

            _isOpen = !_isOpen;
        }

        private void BtnPrintReceipts_Click(object sender, EventArgs e)
        {
            FabButtonClickEvent();

            // The menu closes first; a user name containing '*' then stops here without asking.
            if (MyUserName.Contains('*')) return;

            QuestionDialogHelper.Show(this, GetString(Resource.String.closeApp),
                                            GetString(Resource.String.reminderFiscal),
                                            GetString(Resource.String.okText),
                                            GetString(Resource.String.noText),
                                            null,
                                            async (s, e) =>
                                            {
                                                LoadingDialogHelper.Show(this);
                                                // Sends "@@@" as the table number instead of a
                                                // single table; on success every non-free table is
                                                // set to situation 3 locally.
                                                var response = await ApiHelper.Post(this, "Table/Fiscal", new List<TableItemsMobileModel>(), new { mNumber = "@@@" });
                                                LoadingDialogHelper.Hide();

                                                if (response.IsSuccess)
                                                {
                                                    _mItems?.Where(x => x.Situation != 0).Select(c => { c.Situation = 3; return c; })?.ToList();
                                                    RefreshLayout();
                                                }
                                            });
        }

        /// <summary>
        /// Closes the options menu, loads the closed tables and opens the side pane only when the
        /// request succeeds; back or home closes the pane again.
        /// </summary>
        private async void BtnTablesClosed_Click(object sender, EventArgs e)
        {
            FabButtonClickEvent();

            LoadingDialogHelper.Show(this);
            var response = await ApiHelper.Get<List<TablesClosedModel>, object>(this, "Tables/Closed", null);
            LoadingDialogHelper.Hide();

            if (response.IsSuccess)
            {
                _adpTablesClosed.updateOrderItems(response.Result);
                _slidingPaneLayout.OpenPane();
            }
        }
    }
}

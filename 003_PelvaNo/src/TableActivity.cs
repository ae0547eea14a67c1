/*
 * Shows one table's order lines from the server and lets the user select quantities on them, then
 * cancel, treat, discount, pay, transfer, close or print the table. Most actions go through
 * RefreshTableAsync. It sends a TableSituation code and the chosen lines to
 * ApiHelper.TableItemsMainAsync, and on a 200 reply it replaces mItems and reloads both adapters
 * from the returned list. The selection is held in each line's SelectedQuantity, so dialog
 * handlers read mItems at the moment the user confirms. Card payments run either through
 * EftPosSaleHelper or through an external payment app started by NfcRequest, whose answer returns
 * in OnNewIntent. The shared CancellationTokenSource cts is set to null by CancelTask when the
 * screen is left, and RefreshTableAsync uses that to tell a cancelled request from a failed one.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using FFImageLoading;
using Java.Text;
using Java.Util;
using SOThree.SlidingUpPanelLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PelvaNo.Activities;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.WebApiHelpers;
using PelvaNo.Enums;
using PelvaNo.Models;
using EftPosDataAccess.General;

namespace PelvaNo.Activities_Optimized
{
    /// <summary>
    /// The intent filter for scheme mycallbackscheme and host result is the callback address that
    /// NfcRequest hands to the payment app. With SingleTask launch mode that callback reaches the
    /// running instance through OnNewIntent, so nfcTransactionId and partialPayment are still set
    /// when it arrives.
    /// </summary>
    [Activity(Name = "gr.torvevan.TableActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Exported = true), IntentFilter(new string[] { Intent.ActionView, "gr.torvevan.TableActivity" }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "mycallbackscheme", DataHost = "result")]
    public class TableActivity : Connection
    {
        // These values are sent to the server as ints and compared with each line's Situation, so
        // each value's position is its wire number (Sale = 0, Cancellation = 1, PartialPayment =
        // 2, and so on); reordering or inserting entries changes what is sent. Only Sale and
        // PartialDiscount lines can be selected on this screen.
        public enum TableSituation
        {
            Sale,
            Cancellation,
            PartialPayment,
            Treat,
            PartialDiscount,
            FullDiscount,
            MarkTableAsClosed,
            UpdateQuantity,
            Epanapostoli,
            PartialTransfer,
            FullTransfer,
            UpdatePrice,
            TreatCancellation
        }

        // Replaced, not mutated, on every successful refresh, so anything holding an older
        // reference keeps the old lines; the adapters receive each new list through their update
        // methods.
        List<TableItemsMobileModel> mItems;
        SwipeRefreshLayout refreshLayout;
        AndroidX.AppCompat.Widget.AppCompatTextView Total;
        AndroidX.AppCompat.Widget.AppCompatCheckBox chkCheckAll;
        LinearLayout headerLayout;
        // Passed to every table request; CancelTask sets it to null, and RefreshTableAsync and
        // BtnTransfer_Click treat null as "the screen was left" and skip the usual error handling.
        CancellationTokenSource cts;
        AndroidX.AppCompat.Widget.AppCompatButton btnRefreshTable;
        adpTableItems adapter;
        adpKitchen kitchenAdapter;
        SlidingUpPanelLayout slidingUpPanel;
        // Set just before a card payment starts, so that OnNewIntent can choose between the
        // partial and the whole-table card path when the payment app answers.
        bool partialPayment = false;
        // Id of the sale sent to the payment app; only a callback that carries this same id
        // records a payment.
        string nfcTransactionId;
        // Read from settings on every access, with 0 when the key is absent.
        int RoomID => SettingsManager.Get("RoomID", 0);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cancels requests still in flight before the adapters and the refresh layout are
            // released.
            CancelTask();
            mItems = null;
            if (adapter != null)
            {
                adapter.Dispose();
                adapter = null;
            }
            if (kitchenAdapter != null)
            {
                kitchenAdapter.Dispose();
                kitchenAdapter = null;
            }
            if (refreshLayout != null)
            {
                refreshLayout.Dispose();
                refreshLayout = null;
            }
        }
        public override void OnLowMemory()
        {
            base.OnLowMemory();
            CatchException.UsedMemory(Class.SimpleName);
        }
        public override void OnBackPressed()
        {
            // The first back press only collapses an expanded kitchen panel; the screen is left on
            // the next press.
            if (slidingUpPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Expanded)
            {
                slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
            }
            else
            {
                CancelTask();
                // Returns Ok so the calling screen knows to reload.
                SetResult(Result.Ok, new Intent());
                base.OnBackPressed();
                OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // CancelTask nulls cts when this screen opens another one (BtnOrder_Click), so a new
            // source is made on return before any request uses it.
            if (cts == null)
            {
                cts = new CancellationTokenSource();
            }
        }
        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            var uri = intent.Data;
            string status = uri.GetQueryParameter("status");
            string message = uri.GetQueryParameter("message");
            // Only the answer to the sale this screen sent to the payment app, once, records a payment.
            if (status == "success" && nfcTransactionId != null && uri.GetQueryParameter("clientTransactionId") == nfcTransactionId)
            {
                // Cleared before the payment is recorded, so a repeated callback with the same id
                // does not record the payment a second time.
                nfcTransactionId = null;
                if (partialPayment)
                {
                    await PartialCardPaymentAsync();
                }
                else
                {
                    await TotalCardPaymentAsync();
                }
            }
            else
            {
                // A failed, cancelled or unmatched callback only shows the message the payment app
                // returned; nothing is sent to the server.
                EventHandler<DialogClickEventArgs> mHandler = (s, e) =>
                {
                };
                QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), message, GetString(Resource.String.textOK), null, null, mHandler);
            }
        }
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // MyTableName is used by almost every request below, so the title shows which
                // table those requests act on.
                Title = GetString(Resource.String.settingsTable) + " " + MyTableName;
                SetContentView(Resource.Layout.activity_table_splitted);

                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                AndroidX.AppCompat.Widget.AppCompatButton btnCancel = FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.btnCancel);
                AndroidX.AppCompat.Widget.AppCompatButton btnDelete = FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.btnDelete);
                AndroidX.AppCompat.Widget.AppCompatButton btnTransfer = FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.btnTransfer);
                AndroidX.AppCompat.Widget.AppCompatButton btnFiscal = FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.btnFiscal);
                AndroidX.AppCompat.Widget.AppCompatButton btnTreat = FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.btnTreat);
                AndroidX.RecyclerView.Widget.RecyclerView recyclerView = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.mRecyclerView);
                AndroidX.RecyclerView.Widget.RecyclerView recycleviewKitchenItems = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.mConcatenateRecyclerView);
                AndroidX.AppCompat.Widget.AppCompatTextView btnDiscount = FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.btnDiscount);
                headerLayout = FindViewById<LinearLayout>(Resource.Id.headerLayout);
                chkCheckAll = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkCheckAll);
                refreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.refreshallcategs);
                slidingUpPanel = FindViewById<SlidingUpPanelLayout>(Resource.Id.panelBottom);
                btnRefreshTable = FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.btnRefreshTable);
                Total = FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.txtTotal);

                mItems = new List<TableItemsMobileModel>();
                // Created before RefreshTableAsync, which passes cts to the first request.
                cts = new CancellationTokenSource();

                btnFiscal.Click += new EventHandler(BtnFiscal_Click);
                btnFiscal.LongClick += new EventHandler<View.LongClickEventArgs>(BtnFiscal_LongClick);
                btnTransfer.Click += new EventHandler(BtnTransfer_Click);
                btnCancel.Click += new EventHandler(BtnOrder_Click);
                btnDelete.Click += new EventHandler(BtnDelete_Click);
                btnTreat.Click += new EventHandler(BtnTreat_Click);
                btnRefreshTable.Click += new EventHandler(BtnRefreshTable_ClickAsync);
                refreshLayout.Refresh += new EventHandler(RefreshLayout_Refresh);
                chkCheckAll.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(ChkCheckAll_CheckedChange);
                btnDiscount.Click += (sender, e) =>
                {
                    // Toggles select-all only when the header has slid in far enough to show the
                    // checkbox. Example with a 60 px checkbox: when hidden at -60, -60 + 50 = -10
                    // is not above 0, so nothing happens; when shown at -10, -10 + 50 = 40, so the
                    // box toggles.
                    if (headerLayout.TranslationX + (chkCheckAll.Width - 10) > 0)
                    {
                        chkCheckAll.Checked = !chkCheckAll.Checked;
                    }
                };

                // The listener computes totals from the activity's current mItems, so refreshes
                // that replace the list are reflected when the panel collapses.
                slidingUpPanel.AddPanelSlideListener(new addPanelSlideListener(this, Total, mItems, MyTableName));

                // Placeholder total until the first refresh returns lines.
                Total.Text = GetString(Resource.String.totalTable) + " - ";

                DividerItemDecoration itemDecor = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
                itemDecor.SetDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.recycleview_divider));
                recyclerView.AddItemDecoration(itemDecor);
                recyclerView.HasFixedSize = true;

                AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
                recyclerView.SetLayoutManager(layoutManager);

                adapter = new adpTableItems(mItems, this);
                recyclerView.SetAdapter(adapter);
                // The item animator is turned off because updates replace the whole list.
                recyclerView.SetItemAnimator(null);
                adapter.ItemClick += Adapter_ItemClick;
                adapter.ItemLongClick += new EventHandler<adpTableItemsClickEventArgs>(Adapter_ItemLongClick);

                recycleviewKitchenItems.AddItemDecoration(itemDecor);
                recycleviewKitchenItems.HasFixedSize = true;

                AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManagerKitchen = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
                recycleviewKitchenItems.SetLayoutManager(layoutManagerKitchen);

                // The kitchen adapter gets its own copy; RefreshTableAsync later passes it only
                // the lines whose KitchenQuantity is above 0.
                kitchenAdapter = new adpKitchen(new List<TableItemsMobileModel>(mItems), this);
                recycleviewKitchenItems.SetAdapter(kitchenAdapter);
                kitchenAdapter.ItemClick += new EventHandler<adpKitchenPreviewClickEventArgs>(KitchenAdapter_ItemClick);

                await RefreshTableAsync();
                // Runs after the first load and hides the select-all checkbox by moving the header
                // left by the checkbox width; ShowHideAnimation later moves it in and out by width
                // minus 10.
                headerLayout.TranslationX = headerLayout.TranslationX - chkCheckAll.Width;
            }
            catch (Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                ToastHelper.Show(this, GetString(Resource.String.exceptionError), "");
            }
        }
        private void ChkCheckAll_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // When checked, every Sale or PartialDiscount line gets its full Quantity selected;
            // when unchecked, every line is cleared. Select with ToList is used only to run the
            // assignment on each element.
            AndroidX.AppCompat.Widget.AppCompatCheckBox checkbox = sender as AndroidX.AppCompat.Widget.AppCompatCheckBox;
            if (checkbox.Checked)
            {
                mItems.Where(x => x.Situation == (int)TableSituation.Sale || x.Situation == (int)TableSituation.PartialDiscount).Select(c => { c.SelectedQuantity = c.Quantity; return c; }).ToList();
            }
            else
            {
                mItems.Select(c => { c.SelectedQuantity = 0; return c; }).ToList();
            }

            adapter.updateTableItems(mItems);
        }
        private async void RefreshLayout_Refresh(object sender, EventArgs e)
        {
            await RefreshTableAsync();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.options_menu_tables, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        private async void BtnRefreshTable_ClickAsync(object sender, System.EventArgs e)
        {
            await RefreshTableAsync();
        }
        private void BtnOrder_Click(Object sender, EventArgs e)
        {
            // The pending table requests are cancelled before another screen is opened; OnResume
            // creates a new source on return.
            CancelTask();

            if (CheckPendingItems)
            {
                if (mItems != null && mItems.Count > 0)
                {
                    StringBuilder Update = new StringBuilder();
                    foreach (var value in mItems)
                    {
                        Update.Append(" when InventoryItemID=" + value.InventoryItemID.ToString() + " then " + value.KitchenQuantity.ToString().Replace(",", "."));
                    }
                    if (!string.IsNullOrWhiteSpace(Update.ToString()))
                    {
                        Update.Insert(0, "Update PdaItemsModel set KitchenQuantity=case");
                        Update.Append(" else 0 end");
                        DatabaseHelper.db().Query<PdaItemsModel>(Update.ToString());
                    }
                }
                else
                {
                    // An empty table resets KitchenQuantity on every local item.
                    DatabaseHelper.db().Query<PdaItemsModel>("Update PdaItemsModel set KitchenQuantity=0");
                }
            }

            // Selected lines are copied into the local order table as new OrderContentModel rows,
            // so the ordering screen opens with them. Group, VAT, fiscal group and Post come from
            // the local inventory row, and a line whose item is not in the local inventory is
            // skipped.
            if (mItems.Any(x => x.SelectedQuantity > 0))
            {
                List<OrderContentModel> mTableItems = new List<OrderContentModel>();
                var lines = mItems.Where(x => x.SelectedQuantity > 0).ToList();

                List<int> ids = lines.Select(x => x.InventoryItemID).ToList();
                List<PdaItemsModel> inventory = DatabaseHelper.db().Table<PdaItemsModel>().Where(x => ids.Contains(x.InventoryItemID)).ToList();
                foreach (var item in lines)
                {
                    var inventoryItem = inventory.Where(x => x.InventoryItemID == item.InventoryItemID).FirstOrDefault();
                    if (inventoryItem != null)
                    {
                        // The selected quantity becomes the order quantity. DiscountPrice is set
                        // to the line Price with a zero discount, and Situation 0 is Sale.
                        mTableItems.Add(new OrderContentModel
                        {
                            InventoryItemID = item.InventoryItemID,
                            Code = "",
                            Name = item.Name,
                            Extras = item.Extras,
                            MainGroupItemID = inventoryItem.MainGroupItemID,
                            MainGroupItemCode = "",
                            MainGroupItemName = inventoryItem.MainGroupItemName,
                            Quantity = item.SelectedQuantity,
                            Price = item.Price,
                            ExtrasPrice = item.ExtrasPrice,
                            RealPrice = item.RealPrice,
                            DiscountPrice = item.Price,
                            DiscountValue = Decimal.Zero,
                            VatValue = inventoryItem.VatValue,
                            VatCodeID = inventoryItem.VatCodeID,
                            Comments = item.Comments,
                            FiscalMainGroupItemID = inventoryItem.FiscalMainGroupItemID,
                            FiscalMainGroupItemCode = inventoryItem.FiscalMainGroupItemCode,
                            TableName = MyTableName,
                            ExtraItemsNames = item.ExtraItemsNames,
                            Post = inventoryItem.Post,
                            LotNumber = "",
                            IsPaid = false,
                            Situation = 0,
                            CatalogID = item.CatalogID,
                        });
                    }
                }
                if (mTableItems.Count > 0)
                {
                    DatabaseHelper.db().InsertAll(mTableItems, true);
                }
            }

            // CategoryForm decides which ordering screen opens.
            if (CategoryForm)
            {
                this.StartActivity(typeof(CategoryActivity));
            }
            else
            {
                this.StartActivity(typeof(InventoryActivity));
            }
            OverridePendingTransition(Resource.Animation.anim_enter, Resource.Animation.anim_out);
        }
        private async void BtnTransfer_Click(Object sender, EventArgs e)
        {
            // Tables whose name contains "*" are read-only here, like in the delete, treat,
            // payment and discount actions.
            if (!EnableTransfer || MyTableName.Contains("*")) { return; }

            if (mItems.Count > 0)
            {
                try
                {
                    LoadingDialogHelper.Show(this);
                    // Loads every table and the locally stored table images for the transfer
                    // dialog; the loading dialog is hidden in finally even when a call throws.
                    var mAllTables = (await ApiHelper.Get<List<TablesMobileModel>, object>(this, "Tables", null)).Result;
                    TransferTableDialog transferDialog = new TransferTableDialog(this, mAllTables, await DatabaseHelper.dbAsync().Table<PdaTableImagesModel>().ToListAsync(), RoomTables);
                    FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                    transferDialog.Show(ft, null);
                }
                catch (Exception ex)
                {
                    // With cts null the screen is being left, so the error is neither shown nor
                    // logged.
                    if (cts != null)
                    {
                        ToastHelper.Show(this, GetString(Resource.String.exceptionError), "");
                        CatchException.LogFile(Class.SimpleName, ex);
                    }
                }
                finally
                {
                    LoadingDialogHelper.Hide();
                }
            }
        }
        private void BtnDelete_Click(Object sender, EventArgs e)
        {
            if (!EnableCancel || MyTableName.Contains("*")) { return; }

            int count = mItems.Where(x => x.SelectedQuantity > 0).Count();
            // Unselected lines add 0 to the sum. Example: 2 selected at 3.50 plus 0 selected at
            // 5.00 gives 7.00, shown in currency format.
            var amount = mItems.Sum(item => item.SelectedQuantity * item.DiscountPrice);
            if (count > 0)
            {
                // The lines are read again when the user confirms, so the selection at that moment
                // is what gets cancelled.
                EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                {
                    await RefreshTableAsync((int)TableSituation.Cancellation, mItems.Where(x => x.SelectedQuantity > 0).ToList());
                };
                QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.toTableCancel) + " " + amount.ToString("c2"), GetString(Resource.String.deleteCaption), GetString(Resource.String.textCancel), null, mHandler);
            }
        }
        private void BtnTreat_Click(Object sender, EventArgs e)
        {
            if (!EnableTreat || MyTableName.Contains("*")) { return; }

            int count = mItems.Where(x => x.SelectedQuantity > 0).Count();
            // Worked out the same way as the cancellation amount: selected quantity times
            // DiscountPrice over every line.
            var amount = mItems.Sum(item => item.SelectedQuantity * item.DiscountPrice);
            if (count > 0)
            {
                // Sends the lines selected at confirm time as a Treat.
                EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                {
                    await RefreshTableAsync((int)TableSituation.Treat, mItems.Where(x => x.SelectedQuantity > 0).ToList());
                };
                QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.toTableTreat) + " " + amount.ToString("c2"), GetString(Resource.String.deleteCaption), GetString(Resource.String.textCancel), null, mHandler);
            }
        }
        private void BtnFiscal_Click(Object sender, EventArgs e)
        {
            if (!EnablePayment || MyTableName.Contains("*")) { return; }

            if (mItems.Count > 0)
            {
                // No selection means the whole unpaid table is paid; any selection means only the
                // selected quantities are paid.
                int count = mItems.Where(x => x.SelectedQuantity > 0).Count();
                var selectedAmount = mItems.Sum(item => item.SelectedQuantity * item.DiscountPrice);
                if (count == 0)
                {
                    // Cash for the whole table. With the Change setting on, a second dialog asks
                    // for the amount tendered, starting from the unpaid total, and that value is
                    // passed on so the caller receives it as mChange.
                    EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                    {
                        //Cash Payment 
                        if (Change)
                        {
                            EventHandler<DialogClickEventArgs> mHandler2 = async (ss, ee) =>
                            {
                                decimal mValue = Convert.ToDecimal(QuestionDialogHelper.MainValue);
                                await TotalCashPaymentAsync(true, (double)mValue);
                            };
                            QuestionDialogHelper.Show(this, GetString(Resource.String.savingPayment), "", GetString(Resource.String.saveCaption), GetString(Resource.String.cancelCaption), null, mHandler2, null, null, DialogFlag.Change, mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.DiscountPrice));
                        }
                        else
                        {
                            await TotalCashPaymentAsync();
                        }
                    };

                    // Card for the whole table. The unpaid total is sum of Quantity times
                    // DiscountPrice over lines not yet paid, for example 2 at 4.00 unpaid plus 1
                    // at 3.00 paid gives 8.00.
                    EventHandler<DialogClickEventArgs> mHandler2 = async (s, e) =>
                    {
                        // Must be set before NfcRequest, since OnNewIntent reads it later to
                        // choose the whole-table path.
                        partialPayment = false;
                        if (NfcPayment)
                        {
                            decimal totalAmount = mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.DiscountPrice);
                            NfcRequest(totalAmount);
                        }
                        else
                            await TotalCardPaymentAsync();
                    };
                    // The third button (room charge) appears only when the EnablePms setting is
                    // on.
                    QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.toSeperatePayment), GetString(Resource.String.cashCaption), GetString(Resource.String.cardCaption), SettingsManager.Get<bool>(SettingsManager.EnablePms) ? GetString(Resource.String.id_151) : null, mHandler, mHandler2, RoomCharge_Click);
                }
                else
                {
                    EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                    {
                        await PartialCashPaymentAsync();
                    };

                    EventHandler<DialogClickEventArgs> mHandler2 = async (s, e) =>
                    {
                        // Marks the pending card payment as partial for OnNewIntent.
                        partialPayment = true;
                        if (NfcPayment)
                        {
                            // The selected amount was worked out when the payment button was
                            // pressed.
                            NfcRequest(selectedAmount);
                        }
                        else
                            await PartialCardPaymentAsync();
                    };
                    QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.printFiscalOn) + " " + selectedAmount.ToString("c2"), GetString(Resource.String.cashCaption), GetString(Resource.String.cardCaption), null, mHandler, mHandler2);
                }
            }
        }
        private void BtnFiscal_LongClick(Object sender, View.LongClickEventArgs e)
        {
            if (!EnablePayment || MyTableName.Contains("*")) { return; }

            if (mItems.Count > 0)
            {
                EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                {
                    // The server acts on the whole table, so a single empty line is sent only as a
                    // placeholder list.
                    await RefreshTableAsync((int)TableSituation.MarkTableAsClosed, new List<TableItemsMobileModel> { new TableItemsMobileModel() });
                };
                QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.markAsClosed), GetString(Resource.String.deleteCaption), GetString(Resource.String.textCancel), null, mHandler);
            }
        }
        public void TransferToTableEvent(string tablename, int roomIDTo)
        {
            EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
            {
                // Any selection makes it a partial transfer of the selected lines; no selection
                // makes it a full transfer with a placeholder line.
                List<TableItemsMobileModel> mTableItems = mItems.Where(x => x.SelectedQuantity > 0).ToList();
                int serverResult = (await ApiHelper.TableItemsMainAsync<List<TableItemsMobileModel>>(this, cts, MyTableName, PhoneID, MyUserID, MyUserName, PrintOnCancel, LockTables, mTableItems.Count > 0 ? (int)TableSituation.PartialTransfer : (int)TableSituation.FullTransfer,
                    0, 0, 0, 0, 0, tablename, EftPosID, mTableItems.Count > 0 ? mTableItems : new List<TableItemsMobileModel> { new TableItemsMobileModel() }, roomID: RoomID, roomIDTo: roomIDTo)).StatusCode;

                // 405 means the table is locked and 406 means there are no items; 200 and 204 both
                // count as success and close this screen.
                if (serverResult == 405)
                {
                    ToastHelper.Show(this, GetString(Resource.String.tableLocked), "");
                }
                else if (serverResult == 406)
                {
                    ToastHelper.Show(this, GetString(Resource.String.noInventoryItems), "");
                }
                else if (serverResult == 200 || serverResult == 204)
                {
                    SetResult(Result.Ok, new Intent());
                    base.OnBackPressed();
                    OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
                    ToastHelper.Show(this, GetString(Resource.String.fully_transfered) + " " + tablename, "");
                }
            };
            QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitleTransferTable), GetString(Resource.String.toTransferTo) + " " + tablename + "?", GetString(Resource.String.saveCaption), GetString(Resource.String.cancelCaption), null, mHandler);
        }
        private async void RoomCharge_Click(object sender, DialogClickEventArgs e)
        {
            // Fetches the room list and opens the room charge dialog only if the call succeeds.
            var rooms = await ApiHelper.Get<List<PmsRoomsModel>, object>(this, "Pms/Rooms", null);
            if (rooms.IsSuccess)
            {
                new RoomChargeDialog(this, rooms.Result).Show(SupportFragmentManager.BeginTransaction(), null);
            }
        }
        public async void RoomChargeEvent(string roomID)
        {
            // The whole table is charged to the chosen room as a Credit payment, with a new
            // payment uid on each call; on success the screen closes.
            if (await ApiHelper.PaymentAsync(this, MyTableName, MyUserID, MyUserName, (int)PaymentMethodEnum.Credit, EftPosID, pmsRoomID: roomID, paymentUid: Guid.NewGuid().ToString(), roomID: RoomID))
            {
                SetResult(Result.Ok, new Intent());
                base.OnBackPressed();
                OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
                ToastHelper.Show(this, GetString(Resource.String.printed), "");
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.discount:
                    // Returning true marks the menu item as handled even when discount is not
                    // allowed.
                    if (!EnableDiscount || MyTableName.Contains("*")) { return true; }

                    if (mItems.Count > 0)
                    {
                        decimal discountvalue;
                        // The starting value uses Price, not DiscountPrice: with no selection it
                        // is the unpaid total, otherwise the selected quantity times Price.
                        // Example: 3 selected at 2.00 gives 6.00 as the dialog's initial value.
                        if (mItems.Where(x => x.SelectedQuantity > 0).Count() == 0)
                        {
                            discountvalue = mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.Price);
                        }
                        else
                        {
                            discountvalue = mItems.Sum(x => x.SelectedQuantity * x.Price);
                        }

                        EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                        {
                            if (mItems.Count > 0)
                            {
                                // The value typed into the dialog is read through
                                // QuestionDialogHelper.MainValue when the user confirms.
                                decimal mValue = Convert.ToDecimal(QuestionDialogHelper.MainValue);
                                // The selection is checked again at confirm time; none selected
                                // gives a full discount with a placeholder line, otherwise a
                                // partial discount on the selected lines.
                                if (mItems.Where(x => x.SelectedQuantity > 0).Count() == 0)
                                {
                                    await RefreshTableAsync((int)TableSituation.FullDiscount, new List<TableItemsMobileModel> { new TableItemsMobileModel() }, discountvalue: mValue);
                                }
                                else
                                {
                                    await RefreshTableAsync((int)TableSituation.PartialDiscount, mItems.Where(x => x.SelectedQuantity > 0).ToList(), discountvalue: mValue);
                                }
                            }
                        };
                        QuestionDialogHelper.Show(this, GetString(Resource.String.discount), "", GetString(Resource.String.saveCaption), GetString(Resource.String.cancelCaption), null, mHandler, null, null, DialogFlag.Discount, discountvalue);
                    }
                    return true;
                case Resource.Id.printfiscal:
                    if (mItems.Count > 0)
                    {
                        EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                        {
                            // Only the selected lines are posted, so the list may be empty. On
                            // success the caller gets the mReceipt extra.
                            List<TableItemsMobileModel> mTableItems = mItems.Where(x => x.SelectedQuantity > 0).ToList();
                            if ((await ApiHelper.Post(this, "Table/Fiscal", mTableItems, new { tableName = MyTableName, roomID = RoomID })).IsSuccess)
                            {
                                Intent intent = new Intent();
                                intent.PutExtra("mReceipt", true);
                                SetResult(Result.Ok, intent);
                                base.OnBackPressed();
                            }
                        };
                        QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.textPrintFiscalFull), GetString(Resource.String.deleteCaption), GetString(Resource.String.textCancel), null, mHandler);
                    }
                    return true;

                case Resource.Id.reprintfiscal:
                    if (mItems.Count > 0)
                    {
                        EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
                        {
                            List<TableItemsMobileModel> mTableItems = mItems.Where(x => x.SelectedQuantity > 0).ToList();
                            // A successful reprint returns the mBill extra to the caller.
                            if ((await ApiHelper.Post(this, "Table/Reprint", mTableItems, new { mNumber = MyTableName })).IsSuccess)
                            {
                                Intent intent = new Intent();
                                intent.PutExtra("mBill", true);
                                SetResult(Result.Ok, intent);
                                base.OnBackPressed();
                            }
                        };
                        QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.textReprintFiscal), GetString(Resource.String.deleteCaption), GetString(Resource.String.textCancel), null, mHandler);
                    }
                    return true;
                case Android.Resource.Id.Home:
                    // The action bar's home button behaves like OnBackPressed.
                    if (slidingUpPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Expanded)
                    {
                        slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
                    }
                    else
                    {
                        CancelTask();
                        SetResult(Result.Ok, new Intent());
                        base.OnBackPressed();
                        OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
                    }
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        public async void UpdateQuantity(int inventoryTransTempID, decimal quantity)
        {
            // Sends the new quantity for a single line, identified by its InventoryTransTempID;
            // the placeholder line only fills the list argument.
            await RefreshTableAsync((int)TableSituation.UpdateQuantity, new List<TableItemsMobileModel> { new TableItemsMobileModel() }, inventorytranstempid: inventoryTransTempID, quantity: quantity);
        }
        public void PassFromAdapter(int paymentMethod, int inventoryTransTempID, decimal quantity, int inventoryitemid)
        {
            EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
            {
                // Sends an empty order for this table with the given payment method and reloads
                // the lines from the reply. The reply is a tuple of status code and body text.
                var tableResult = await WebApiHelper.OrderAsync(MyIp, this, new List<OrderContentModel>(), PhoneID, MyUserID, MyUserName, MyTableName, paymentMethod, CheckItemsStatus, false, RoomID);
                if (tableResult.Item1 == 401)
                {
                    ToastHelper.Show(this, GetString(Resource.String.WrongWifi), "");
                    return;
                }
                if (tableResult.Item1 == 403)
                {
                    // The server message uses "|" as a line break and may be wrapped in JSON
                    // quotes. Example: "\"A|B\"" is shown as A and B on two lines.
                    string dialogMessage = tableResult.Item2.Replace("|", "\r\n");
                    if (dialogMessage.Length >= 2 && dialogMessage.StartsWith("\"") && dialogMessage.EndsWith("\""))
                    {
                        dialogMessage = dialogMessage.Substring(1, dialogMessage.Length - 2);
                    }
                    QuestionDialogHelper.Show(this, GetString(Resource.String.serverTitle), dialogMessage, GetString(Resource.String.textOK));
                    return;
                }

                if (tableResult.Item1 == 200)
                {
                    // Same update as a 200 in RefreshTableAsync, but deserialized here from the
                    // raw body text.
                    mItems = JsonSerializer.Deserialize<List<TableItemsMobileModel>>(tableResult.Item2);
                    if (mItems != null && mItems.Count > 0)
                    {
                        Total.Text = GetString(Resource.String.totalTable) + " " + mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.DiscountPrice).ToString("c2");
                    }
                    adapter.updateTableItems(mItems);
                    kitchenAdapter.updateKitchenItems(mItems.Where(x => x.KitchenQuantity > 0).ToList());
                    return;
                }
                else
                {
                    ToastHelper.Show(this, GetString(Resource.String.exceptionError), "");
                    return;
                }
            };
            QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.textOrder), GetString(Resource.String.deleteCaption), GetString(Resource.String.textCancel), null, mHandler);
        }
        private void NfcRequest(decimal amount)
        {
            // Formatted with two decimals and group commas removed. Example, under a culture that
            // groups with commas: 1234.5 becomes 1,234.50 and then 1234.50.
            string mAmount = amount.ToString("n2").Replace(",", "");
            // A new id is made for each request, so only the reply to this sale matches in
            // OnNewIntent.
            nfcTransactionId = Guid.NewGuid().ToString();
            // The callback address matches this activity's intent filter, so the result returns
            // through OnNewIntent.
            Intent appIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("vivapayclient://pay/v1?appId=gr.torvevan.lanrinix2&action=sale&clientTransactionId=" + nfcTransactionId + "&amount=" + mAmount + "&tipAmount=0&show_receipt=true&show_transaction_result=true&show_rating=true&callback=mycallbackscheme://result"));
            appIntent.SetFlags(ActivityFlags.NewTask);
            appIntent.AddFlags(ActivityFlags.ExcludeFromRecents);
            StartActivity(appIntent);
        }
        private async Task PartialCashPaymentAsync()
        {
            // The payment method is passed to the server through the printed argument.
            await RefreshTableAsync((int)TableSituation.PartialPayment, mItems.Where(x => x.SelectedQuantity > 0).ToList(), printed: (int)PaymentMethodEnum.Cash);
        }
        private async Task PartialCardPaymentAsync()
        {
            // With NfcPayment the card was charged in the Viva app already
            var eftPos = NfcPayment ? new EftPosResponseModel() : await EftPosSaleHelper.Execute(this, (int)PaymentMethodEnum.Card, EftPosID, mItems.Sum(x => x.SelectedQuantity * x.DiscountPrice), "231", 0, "@");
            // A sale declined or cancelled on the terminal stops here and nothing is sent to the
            // server.
            if (!eftPos.Status) return;
            // Because eftPos is not null, RefreshTableAsync attaches the terminal uid and result
            // and creates a new payment uid.
            await RefreshTableAsync((int)TableSituation.PartialPayment, mItems.Where(x => x.SelectedQuantity > 0).ToList(), printed: (int)PaymentMethodEnum.Card, eftPos: eftPos);
        }
        private async Task TotalCashPaymentAsync(bool change = false, double value = 0)
        {
            // Each attempt gets a new payment uid. Nothing changes on the screen if the server
            // does not accept the payment.
            var paid = await ApiHelper.PaymentAsync(this, MyTableName, MyUserID, MyUserName, (int)PaymentMethodEnum.Cash, EftPosID, paymentUid: Guid.NewGuid().ToString(), roomID: RoomID);
            if (paid)
            {
                if (change)
                {
                    Intent intent = new Intent();
                    // The tendered amount is handed back to the calling screen.
                    intent.PutExtra("mChange", value);
                    SetResult(Result.Ok, intent);
                }
                else
                {
                    SetResult(Result.Ok, new Intent());
                }
                base.OnBackPressed();
                OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
                ToastHelper.Show(this, GetString(Resource.String.printed), "");
            }
        }
        private async Task TotalCardPaymentAsync()
        {
            string paymentUid = Guid.NewGuid().ToString();
            // Unpaid total, Quantity times DiscountPrice over lines not yet paid; the terminal
            // receives this amount.
            decimal amount = mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.DiscountPrice);
            var eftPos = NfcPayment ? new EftPosResponseModel() : await EftPosSaleHelper.Execute(this, (int)PaymentMethodEnum.Card, EftPosID, amount, "231", amount, SettingsManager.Get("EcrTableName", ""));
            // A failed terminal sale stops here and nothing is sent to the server.
            if (!eftPos.Status) return;
            // The paymentUid made above is sent with the payment and also returned to the caller,
            // so both sides refer to the same payment.
            var paid = await ApiHelper.PaymentAsync(this, MyTableName, MyUserID, MyUserName, (int)PaymentMethodEnum.Card, EftPosID, eftPos.EftPosUid, eftPos.EftPosResult, "", paymentUid, eftPos.ProviderFlag, RoomID, eftPos.ProviderSignature);
            if (paid)
            {
                Intent intent = new Intent();
                if (eftPos.ProviderFlag)
                {
                    // the floor plan charges the provider's document (EftPosSaleHelper.GetPaymentUid)
                    intent.PutExtra("mPaymentUid", paymentUid);
                    intent.PutExtra("mEftPosID", EftPosID);
                }
                SetResult(Result.Ok, intent);
                base.OnBackPressed();
                OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
                ToastHelper.Show(this, GetString(Resource.String.printed), "");
            }
        }
        private void KitchenAdapter_ItemClick(object sender, adpKitchenPreviewClickEventArgs e)
        {
            TableItemsMobileModel item = e.Item;
            var position = e.Position;
            // "No" (served = false) removes the kitchen line at once once the server agrees.
            EventHandler<DialogClickEventArgs> mHandler = async (s, e) =>
            {
                // The server reply is a bool; false leaves the kitchen list unchanged.
                bool reply = (await ApiHelper.Post<object, bool, object>(this, "Table/KitchenQuantity", null, new { inventorytranstempid = item.InventoryTransTempID, served = false })).Result;
                if (reply)
                {
                    kitchenAdapter.RemoveAt(position);
                    kitchenAdapter.NotifyItemRemoved(position);
                }
            };

            // "Yes" (served = true) reduces the kitchen quantity by one and removes the line when
            // it reaches 0. Example: 2 becomes 1 and the row is redrawn; 1 removes the row.
            EventHandler<DialogClickEventArgs> mHandler2 = async (s, e) =>
            {
                bool reply = (await ApiHelper.Post<object, bool, object>(this, "Table/KitchenQuantity", null, new { inventorytranstempid = item.InventoryTransTempID, served = true })).Result;
                if (reply)
                {
                    if (item.KitchenQuantity - 1 <= 0)
                    {
                        kitchenAdapter.RemoveAt(position);
                        kitchenAdapter.NotifyItemRemoved(position);
                    }
                    else
                    {
                        item.KitchenQuantity = item.KitchenQuantity - 1;
                        kitchenAdapter.NotifyItemChanged(position);
                    }
                }
            };

            // The first handler is tied to the "yes" button and the second to "no". The position
            // was taken when the row was clicked.
            QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.textKitchenCancelQuantity), GetString(Resource.String.yesCaption), GetString(Resource.String.noCaption), null, mHandler2, mHandler);

        }
        private void Adapter_ItemClick(object sender, adpTableItemsClickEventArgs e)
        {
            TableItemsMobileModel item;
            int position;
            try
            {
                position = e.Position;
                item = mItems[e.Position];
                // Weight items and lines with a fractional quantity, for example 2.5, are chosen
                // through the decimal dialog instead of being counted one by one.
                bool isWeight = DatabaseHelper.db().Table<PdaItemsModel>().Where(x => x.InventoryItemID == item.InventoryItemID).Select(x => x.Weight).FirstOrDefault();
                if (isWeight || item.Quantity.ToString().Contains(".") || item.Quantity.ToString().Contains(","))
                {
                    if (!item.IsPaid)
                    {
                        if (item.Situation == (int)TableSituation.Sale || item.Situation == (int)TableSituation.PartialDiscount)
                        {
                            // Save selects the typed amount but rejects any amount above the
                            // line's Quantity. Parsing uses the invariant culture, so a dot
                            // separates decimals.
                            EventHandler<DialogClickEventArgs> mHandler2 = (s, e) =>
                            {
                                string amount = Convert.ToString(QuestionDialogHelper.MainValue);
                                if (!string.IsNullOrWhiteSpace(amount))
                                {
                                    if (item.Quantity < Convert.ToDecimal(amount, CultureInfo.InvariantCulture))
                                    {
                                        ToastHelper.Show(this, GetString(Resource.String.errorWeightValue), "");
                                        return;
                                    }

                                    item.SelectedQuantity = Convert.ToDecimal(amount, CultureInfo.InvariantCulture);
                                    adapter.NotifyItemChanged(position);
                                }
                            };
                            // The second button sends the typed amount to the server as the line's
                            // new quantity.
                            EventHandler<DialogClickEventArgs> mHandler = (s, e) =>
                            {
                                string amount = Convert.ToString(QuestionDialogHelper.MainValue);
                                if (!string.IsNullOrWhiteSpace(amount))
                                {
                                    UpdateQuantity(item.InventoryTransTempID, Convert.ToDecimal(amount, CultureInfo.InvariantCulture));
                                }
                            };
                            QuestionDialogHelper.Show(this, GetString(Resource.String.updateQuantityTitle), "", GetString(Resource.String.saveCaption), GetString(Resource.String.cancelCaption), null, mHandler2, mHandler, null, DialogFlag.DecimalQuantity);
                            return;
                        }
                    }
                    return;
                }
                // With QuickItemCheck each tap adds one to the selection and wraps to 0 after the
                // full quantity. Example with Quantity 3: 0, 1, 2, 3, then 0.
                if (QuickItemCheck)
                {
                    if (!item.IsPaid)
                    {
                        if (item.Situation == (int)TableSituation.Sale || item.Situation == (int)TableSituation.PartialDiscount)
                        {
                            // Whether anything was selected before and after the change decides if
                            // the select-all header slides in (first selection) or out (last
                            // selection cleared).
                            bool CheckAll = false;
                            if (!mItems.Any(x => x.SelectedQuantity > 0))
                            {
                                CheckAll = true;
                            }
                            item.SelectedQuantity = item.SelectedQuantity == item.Quantity ? 0m : item.SelectedQuantity + 1;

                            adapter.NotifyItemChanged(position);

                            bool uncheckAll = false;
                            if (!mItems.Any(x => x.SelectedQuantity > 0))
                            {
                                uncheckAll = true;
                            }

                            ShowHideAnimation(CheckAll, uncheckAll);
                        }
                    }
                }
                else
                {
                    EventHandler<DialogClickEventArgs> mHandler2 = (s, e) =>
                    {
                        decimal amount = Convert.ToDecimal(QuestionDialogHelper.MainValue);
                        if (!item.IsPaid)
                        {
                            if (item.Situation == (int)TableSituation.Sale || item.Situation == (int)TableSituation.PartialDiscount)
                            {
                                // Only whole quantities reach this dialog, so the integer value of
                                // Quantity is the upper limit.
                                if (amount > Convert.ToInt32(item.Quantity))
                                {
                                    ToastHelper.Show(this, GetString(Resource.String.errorTextValue), "");
                                    return;
                                }
                                bool CheckAll = false;
                                if (!mItems.Any(x => x.SelectedQuantity > 0))
                                {
                                    CheckAll = true;
                                }
                                item.SelectedQuantity = amount;
                                adapter.NotifyItemChanged(position);

                                bool uncheckAll = false;
                                if (!mItems.Any(x => x.SelectedQuantity > 0))
                                {
                                    uncheckAll = true;
                                }
                                ShowHideAnimation(CheckAll, uncheckAll);
                            }
                        }
                    };
                    QuestionDialogHelper.Show(this, GetString(Resource.String.updateQuantityTitle), "", GetString(Resource.String.saveCaption), GetString(Resource.String.cancelCaption), null, mHandler2, null, null, DialogFlag.IntegerQuantity, item.SelectedQuantity);
                }
            }
            catch (Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                // The exception text itself is shown to the user.
                ToastHelper.Show(this, Convert.ToString(ex), "");
            }
        }

        private void Adapter_ItemLongClick(object sender, adpTableItemsClickEventArgs e)
        {
            int position = e.Position;
            // A long press toggles between the full quantity and none, and vibrates; paid lines
            // and lines that are not Sale or PartialDiscount are ignored.
            TableItemsMobileModel item = mItems[e.Position];
            if (!item.IsPaid)
            {
                if (item.Situation == (int)TableSituation.Sale || item.Situation == (int)TableSituation.PartialDiscount)
                {
                    VibrationHelper.Vibrate();

                    bool CheckAll = false;
                    if (!mItems.Any(x => x.SelectedQuantity > 0))
                    {
                        CheckAll = true;
                    }

                    if (item.SelectedQuantity == item.Quantity)
                    {
                        item.SelectedQuantity = 0;
                    }
                    else
                    {
                        item.SelectedQuantity = item.Quantity;
                    }

                    adapter.NotifyItemChanged(position);

                    bool uncheckAll = false;
                    if (!mItems.Any(x => x.SelectedQuantity > 0))
                    {
                        uncheckAll = true;
                    }
                    ShowHideAnimation(CheckAll, uncheckAll);
                }
            }
        }

        public void ShowHideAnimation(bool checkAll, bool uncheckAll)
        {
            // Slides the header in by width minus 10 only while it is hidden, so repeated
            // selections do not move it further. Example with a 60 px checkbox: from -60 to -10.
            if (checkAll && headerLayout.TranslationX + (chkCheckAll.Width - 10) < 0)
            {
                headerLayout.Animate().TranslationX(headerLayout.TranslationX + (chkCheckAll.Width - 10)).SetDuration(100).Start();
            }
            else if (uncheckAll)
            {
                // Slides it back out by the same distance, from -10 to -60 in the example above.
                headerLayout.Animate().TranslationX(headerLayout.TranslationX - (chkCheckAll.Width - 10)).SetDuration(100).Start();
            }
        }
        private void CancelTask()
        {
            // The null check makes repeated calls harmless, and null is the flag other methods use
            // to know the screen was left.
            if (cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }
        }
        private async void btnRefreshAnimation()
        {
            // The short delay lets layout finish before the button's position is read.
            await Task.Delay(50);
            var startY = btnRefreshTable.GetY();
            btnRefreshTable.Visibility = ViewStates.Visible;

            // The retry button rises 50 px into place over 2.5 seconds with a strong overshoot.
            using (ObjectAnimator animator = ObjectAnimator.OfFloat(btnRefreshTable, "y", startY + 50, startY))
            {
                animator.SetAutoCancel(true);
                animator.SetDuration(2500);
                animator.SetInterpolator(new OvershootInterpolator(5));
                animator.Start();
            }
        }
        // Sends a table action, or by default a plain Sale refresh, and updates the screen from
        // the reply. It returns true only for a 200 reply; every other outcome returns false.
        private async Task<bool> RefreshTableAsync(int situation = (int)TableSituation.Sale, List<TableItemsMobileModel> mTableItems = null, decimal discountvalue = 0, int inventorytranstempid = 0, int printed = 0, decimal quantity = 0, int inventoryitemid = 0, EftPosResponseModel eftPos = null)
        {
            // The retry button is shown again only after a failed request.
            btnRefreshTable.Visibility = ViewStates.Invisible;
            refreshLayout.Refreshing = true;
            bool value = false;
            var response = await ApiHelper.TableItemsMainAsync<List<TableItemsMobileModel>>(this, cts, MyTableName, PhoneID, MyUserID, MyUserName, PrintOnCancel, LockTables, situation, discountvalue, inventorytranstempid, printed, quantity, inventoryitemid, null,
               EftPosID, mTableItems, eftPos?.EftPosUid, eftPos?.EftPosResult, eftPos == null ? null : Guid.NewGuid().ToString(), RoomID, 0, eftPos?.ProviderSignature);

            // 401 and other unhandled codes leave the list as it was and only stop the spinner.
            if (response.StatusCode == 401)//WrongWifi
            {
                ToastHelper.Show(this, GetString(Resource.String.WrongWifi), "");
            }
            else if (response.StatusCode == 406)
            {
                // 406 (the table has no items) offers only a dialog whose OK leaves the screen.
                EventHandler<DialogClickEventArgs> mHandler = (s, e) =>
                {
                    CancelTask();
                    base.OnBackPressed();
                    OverridePendingTransition(Resource.Animation.anim_enter_back, Resource.Animation.anim_out_back);
                };
                QuestionDialogHelper.Show(this, GetString(Resource.String.questionTitle), GetString(Resource.String.noInventoryItems), GetString(Resource.String.textOK),
                    null, null, mHandler, null, null, DialogFlag.Empty, 0, null, false);
            }
            else if (response.StatusCode == 200)
            {
                // An empty list still reaches the adapters, but Total keeps its previous text
                // because it is only rewritten when there are lines.
                mItems = response.Result;
                if (mItems != null && mItems.Count > 0)
                {
                    Total.Text = GetString(Resource.String.totalTable) + " " + mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.DiscountPrice).ToString("c2");
                }
                adapter.updateTableItems(mItems);
                // The kitchen panel shows only the lines that still have a kitchen quantity.
                kitchenAdapter.updateKitchenItems(mItems.Where(x => x.KitchenQuantity > 0).ToList());
                value = true;
            }
            else if (response.StatusCode == 0)
            {
                if (cts != null)
                {
                    mItems.Clear();
                    adapter.updateTableItems(mItems);
                    kitchenAdapter.updateKitchenItems(mItems);
                    ToastHelper.Show(this, GetString(Resource.String.exceptionError), "");
                    btnRefreshAnimation();
                    if (response.Error != null)
                    {
                        CatchException.LogFile(Class.SimpleName, new Exception(response.Error));
                    }
                }
                else
                {
                    // With cts null the screen was being left, so only a toast is shown.
                    ToastHelper.Show(this, GetString(Resource.String.exceptionError), "");
                }
            }
            refreshLayout.Refreshing = false;
            return value;
        }
        // Keeps the Total text in step with the bottom panel: it shows the kitchen comments title
        // while the panel is open and the unpaid table total when it closes.
        private class addPanelSlideListener : Java.Lang.Object, SlidingUpPanelLayout.IPanelSlideListener
        {
            TableActivity tableActivity;
            AndroidX.AppCompat.Widget.AppCompatTextView total;
            List<TableItemsMobileModel> mItems;
            string myTableName;
            public addPanelSlideListener(TableActivity tableActivity, AndroidX.AppCompat.Widget.AppCompatTextView total, List<TableItemsMobileModel> mItems, string myTableName)
            {
                this.tableActivity = tableActivity;
                this.total = total;
                this.mItems = mItems;
                this.myTableName = myTableName;
            }

            public void OnPanelSlide(View p0, float p1)
            {

            }

            public void OnPanelStateChanged(View p0, SlidingUpPanelLayout.PanelState p1, SlidingUpPanelLayout.PanelState p2)
            {
                if (p2 == SlidingUpPanelLayout.PanelState.Expanded)
                {
                    total.Text = tableActivity.GetString(Resource.String.menuCommentsKitchen);
                }
                else if (p2 == SlidingUpPanelLayout.PanelState.Collapsed)
                {
                    // Reads the activity's current list, since refreshes replace it after this
                    // listener was made. Example: 2 at 4.00 unpaid and 1 at 3.00 paid gives a
                    // total of 8.00.
                    if (tableActivity.mItems.Count > 0)
                    {
                        total.Text = tableActivity.GetString(Resource.String.totalTable) + " " + tableActivity.mItems.Where(x => !x.IsPaid).Sum(x => x.Quantity * x.DiscountPrice).ToString("c2");
                    }
                    else
                    {
                        total.Text = tableActivity.GetString(Resource.String.totalTable) + " -";
                    }
                }
            }
        }
    }
}

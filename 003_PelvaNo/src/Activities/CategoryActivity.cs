/*
 * Shows a grid of product categories from the local database beside a sliding basket panel that
 * holds the order lines stored for the current table, and sends that basket as an order. OnCreate
 * wires both lists, then shows the basket summary and, when CheckItemsStatus is set, starts an
 * item-status refresh from the web API. Choosing a category opens InventoryActivity for a result,
 * and an Ok result reloads the basket from the database. Basket clicks, long clicks and dismissals
 * go to OrderAdapterEvents, which works on the same mItemsBasket, adapterCart and panel as this
 * activity. Sending blocks a second send, checks the ticket rule, posts the order, and on success
 * deletes the table's lines and moves to a table or numpad screen.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SOThree.SlidingUpPanelLib;
using Google.Android.Material.FloatingActionButton;
using PelvaNo.Activities_Optimized;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.WebApiHelpers;
using static Android.Views.View;
using Console = System.Console;

#endregion

// ReSharper disable UseIndexFromEndExpression

namespace PelvaNo.Activities;

/// <summary>
/// Orientation and keyboard-hidden changes are handled by the activity itself, so rotating the
/// device does not recreate it and the loaded lists and panel state stay in place.
/// </summary>
[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
public class CategoryActivity : Connection
{
    #region GLOBALS

    /// <summary>
    /// Category rows are loaded once in InitCategoryItems, and Adapter_ItemClick indexes into this
    /// list by adapter position, so it must keep the order that was handed to adpCategory.
    /// </summary>
    private List<PdaCategoriesModel> mItems;
    /// <summary>
    /// Holds the order lines for MyTableName and is shared with adpOrder and OrderAdapterEvents.
    /// BasketSummary, BackPressEvent and the empty-label logic read its Count.
    /// </summary>
    public List<OrderContentModel> mItemsBasket;

    public adpOrder adapterCart;
    private RecyclerView recyclerViewBasket;
    private SlidingUpPanelLayout slidingUpPanel;
    private AppCompatTextView txtRecyclerViewEmpty;
    private AppCompatTextView _btnCart;
    private ExtendedFloatingActionButton _btnCart2;
    /// <summary>
    /// Created by CheckItemsStatusAsync with a five-second timeout. CancelTask cancels and disposes
    /// it when the activity is destroyed.
    /// </summary>
    private CancellationTokenSource? _cts;

    #endregion

    #region ACTIVITY LIFECYCLE

    /// <summary>
    /// The exit animation is applied after base.Finish, so every way of finishing plays the same
    /// leave transition.
    /// </summary>
    public override void Finish()
    {
        base.Finish();
        OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave2);
    }

    /// <summary>
    /// The null checks let teardown run even when OnCreate failed before these fields were
    /// assigned, since OnCreate catches its own exceptions.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        CancelTask();

        mItems = null;
        mItemsBasket = null;

        if (slidingUpPanel is not null)
        {
            slidingUpPanel.Dispose();
            slidingUpPanel = null;
        }

        if (recyclerViewBasket is not null)
        {
            recyclerViewBasket.Dispose();
            recyclerViewBasket = null;
        }

        if (adapterCart is not null)
        {
            adapterCart.Dispose();
            adapterCart = null;
        }
    }

    public override void OnLowMemory()
    {
        base.OnLowMemory();
        CatchException.UsedMemory(Class.SimpleName);
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        // On an Ok result only, this table's lines are read again from the database so that the
        // basket list, the empty label and the totals show rows stored while the launched screen
        // was open.
        if (resultCode == Result.Ok)
        {
            adapterCart.updateOrderItems(DatabaseHelper.db().Table<OrderContentModel>()
                .Where(x => x.TableName == MyTableName).ToList());
            txtRecyclerViewEmpty.Visibility = mItemsBasket.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            BasketSummary();
        }
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            Title = GetString(Resource.String.CategoryTitle);

            SetContentView(Resource.Layout.activity_category);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            recyclerViewBasket = FindViewById<RecyclerView>(Resource.Id.recyclerViewBasket);
            slidingUpPanel = FindViewById<SlidingUpPanelLayout>(Resource.Id.slidingUpPanel);
            txtRecyclerViewEmpty = FindViewById<AppCompatTextView>(Resource.Id.txtRecyclerViewEmpty);
            _btnCart = FindViewById<AppCompatTextView>(Resource.Id.btnCart);
            _btnCart2 = FindViewById<ExtendedFloatingActionButton>(Resource.Id.btnCart2);
            var _btnSend = FindViewById<AppCompatButton>(Resource.Id.btnSend);

            // The parallax offset is applied to the panel before any items are loaded.
            slidingUpPanel.SetParallaxOffset(1000);

            // When CartVisibility is on, the collapsed panel gets zero height and no shadow, so it
            // cannot be seen. The floating button then becomes the way to expand it.
            if (SettingsManager.Get<bool>("CartVisibility"))
            {
                _btnCart2.Visibility = ViewStates.Visible;
                slidingUpPanel.PanelHeight = 0;
                slidingUpPanel.ShadowHeight = 0;
                _btnCart2.Click += (s, e) => { slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded); };
            }

            InitCategoryItems();
            InitBasketItems();

            slidingUpPanel.AddPanelSlideListener(new PanelSlideListener(_btnCart));

            // ReSharper disable once AsyncVoidLambda
            _btnSend.Click += (s, e) => { Sendbtn_Click(s, e, false); };

            // ReSharper disable once AsyncVoidLambda
            _btnSend.LongClick += (s, e) => { Sendbtn_Click(s, e, true); };

            // This must run after InitBasketItems, because it reads mItemsBasket and writes to
            // both cart buttons through BasketSummary.
            CheckIfBasketIsNotEmpty();

            // The status refresh is async void and is not awaited, so OnCreate returns while the
            // request is still running.
            if (CheckItemsStatus)
                CheckItemsStatusAsync();
        }
        catch (Exception ex)
        {
            // Any setup failure is logged and shown as a toast. The activity stays open with
            // whatever was wired before the exception.
            CatchException.LogFile(Class.SimpleName, ex);
            ToastHelper.Show(this, GetString(Resource.String.SystemErrorMessage));
        }
    }

    private void InitBasketItems()
    {
        // Lines are filtered by MyTableName, so every table keeps its own basket inside the shared
        // OrderContentModel table.
        mItemsBasket = DatabaseHelper.db().Table<OrderContentModel>().Where(x => x.TableName == MyTableName).ToList();

        DividerItemDecoration dividerItemDecoration = new(this, DividerItemDecoration.Vertical);
        dividerItemDecoration.SetDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.DividerDrawable)!);
        recyclerViewBasket.AddItemDecoration(dividerItemDecoration);

        recyclerViewBasket.HasFixedSize = true;
        LinearLayoutManager layoutManager = new(this, LinearLayoutManager.Vertical, false);
        recyclerViewBasket.SetLayoutManager(layoutManager);

        adapterCart = new adpOrder(mItemsBasket, this);
        recyclerViewBasket.SetAdapter(adapterCart);
        adapterCart.ItemClick += AdapterBasket_ItemClick;
        adapterCart.ItemLongClick += AdapterBasket_ItemLongClick;

        // Swipe-to-delete gets this activity and the panel, and public OnItemDismiss below takes a
        // position the same way the click handlers do.
        ItemTouchHelper itemTouchHelper = new(new SwipeToDeleteCallback(this, slidingUpPanel));
        itemTouchHelper.AttachToRecyclerView(recyclerViewBasket);
    }

    private void InitCategoryItems()
    {
        // ReSharper disable once EntityNameCapturedOnly.Local
        var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
        mItems = DatabaseHelper.db().Table<PdaCategoriesModel>().ToList();

        // cellsPerLine becomes the GridLayoutManager span count, and a stored value below 1 makes
        // that constructor throw, which OnCreate turns into an error toast. With one column the
        // grid behaves like a list, so only that case gets a divider.
        var cellsPerLine = SettingsManager.Get<int>("CategoryCellsPerLine");
        var cellHeight = SettingsManager.Get<int>("CategoryCellHeight");

        if (cellsPerLine == 1)
        {
            var dividerItemDecoration = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            dividerItemDecoration.SetDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.DividerDrawable)!);
            recyclerView.AddItemDecoration(dividerItemDecoration);
        }

        recyclerView.HasFixedSize = true;

        var gridLayoutManager = new GridLayoutManager(this, cellsPerLine);
        recyclerView.SetLayoutManager(gridLayoutManager);
        var adapter = new adpCategory(mItems, this, cellsPerLine, cellHeight);
        recyclerView.SetAdapter(adapter);
        adapter.ItemClick += Adapter_ItemClick;
    }

    private async void CheckItemsStatusAsync()
    {
        // The request is cancelled after five seconds, or earlier through CancelTask.
        _cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var res = await ApiHelper.Get<List<ItemsStatusModel>, object>(this, "ItemsStatus", null, null, false,
            _cts.Token);
        // The local status table is replaced only when the server returns at least one row. A
        // failed or empty reply keeps the previous rows, and a successful reply deletes them all
        // and inserts the new set.
        if (res.IsSuccess && res.Result.Count > 0)
        {
            await DatabaseHelper.dbAsync().DeleteAllAsync<ItemsStatusModel>();
            await DatabaseHelper.dbAsync().InsertAllAsync(res.Result);
        }
    }

    public override void OnBackPressed()
    {
        BackPressEvent();
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        // ReSharper disable once SwitchStatementMissingSomeCases
        switch (item.ItemId)
        {
            case global::Android.Resource.Id.Home:
                BackPressEvent();
                return true;
            default:
                return base.OnOptionsItemSelected(item);
        }
    }

    /// <summary>
    /// The panel opens 500 ms after the summary is drawn, and because the method is async void,
    /// OnCreate is not held up by the delay.
    /// </summary>
    private async void CheckIfBasketIsNotEmpty()
    {
        BasketSummary();
        txtRecyclerViewEmpty.Visibility = mItemsBasket.Count > 0 ? ViewStates.Gone : ViewStates.Visible;

        if (mItemsBasket.Count > 0)
        {
            await Task.Delay(500);
            slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
        }
    }

    #endregion

    #region SEND BUTTON

    /// <summary>
    /// In the old style, pressing back first expands a collapsed panel. In the new style, it first
    /// collapses an expanded one. After that, an empty basket leaves at once, and a basket with
    /// lines asks through ExitEvent.
    /// </summary>
    private void BackPressEvent()
    {
        if (BasketOldStyle)
        {
            if (slidingUpPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Collapsed)
                slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
            else if (mItemsBasket.Count == 0)
                base.OnBackPressed();
            else
                ExitEvent();
        }
        else
        {
            if (slidingUpPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Expanded)
                slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
            else if (mItemsBasket.Count == 0)
                base.OnBackPressed();
            else
                ExitEvent();
        }
    }

    private void ExitEvent()
    {
        // This handler leaves and keeps the stored lines, so the table's basket is still there on
        // the next visit. The handler below deletes them before leaving.
        var dialog_YesEvent = new EventHandler<DialogClickEventArgs>((s, e) => { base.OnBackPressed(); });

        var dialog_NoEvent = new EventHandler<DialogClickEventArgs>((s, e) =>
        {
            DatabaseHelper.db().Query<OrderContentModel>("Delete from OrderContentModel where TableName= ?",
                MyTableName);
            base.OnBackPressed();
        });

        // The save button and its handler are passed only when SaveOrder is set, so without it the
        // only ways out are discard (exit) or cancel.
        QuestionDialogHelper.Show(this, GetString(Resource.String.WarningTitle),
            GetString(Resource.String.ExitMessage), GetString(Resource.String.Exit),
            GetString(Resource.String.Cancel), SaveOrder ? GetString(Resource.String.Save) : null,
            dialog_NoEvent, null, SaveOrder ? dialog_YesEvent : null);
    }

    private void Sendbtn_Click(object sender, EventArgs e, bool longClick)
    {
        if (longClick) VibrationHelper.Vibrate();

        // Emptiness is judged here by the basket list's attached row views, not by mItemsBasket.
        if (recyclerViewBasket.ChildCount > 0)
        {
            // printOrder is false only for a long click while EnableLongClick is on. For example,
            // a long click with the setting on gives !true || !true, which is false. A plain click
            // always prints.
            var printOrder = !longClick || !SettingsManager.Get<bool>("EnableLongClick");

            // FiscalMethod 0 or 1 picks the payment method directly, 2 asks the user
            // (PrintEInvoice sends 0, PreInvoice sends 1), and any other value does nothing.
            if (FiscalMethod == 0)
            {
                SendReceipt(0, printOrder);
            }
            else if (FiscalMethod == 1)
            {
                SendReceipt(1, printOrder);
            }
            else if (FiscalMethod == 2)
            {
                QuestionDialogHelper.Show(this, GetString(Resource.String.WarningTitle),
                    GetString(Resource.String.ReceiptTypeMessage) + " " + MyTableName + "?",
                    GetString(Resource.String.PrintEInvoice), GetString(Resource.String.PreInvoice),
                    null, (s, e) => { SendReceipt(0, printOrder); },
                    (s, e) => { SendReceipt(1, printOrder); });
            }
        }
        else
        {
            ToastHelper.Show(this, GetString(Resource.String.BasketEmptyMessage));
        }
    }

    /// <summary>
    /// Set while a send is running so that a repeated tap returns early. Every path that ends the
    /// send clears it again, including the ticket check and the catch block.
    /// </summary>
    private bool lockSendButton;

    private async void SendReceipt(int paymentMethod, bool printOrder = true)
    {
        try
        {
            if (lockSendButton)
                return;
            lockSendButton = true;
            // This local list shadows the field and is read again from the database, so the order
            // that is sent matches the stored rows.
            var mItemsBasket =
                await DatabaseHelper.dbAsync().Table<OrderContentModel>().Where(x => x.TableName == MyTableName)
                    .ToListAsync();

            // With EnableTicket on, the quantity of catalog-1 lines coded "1000" or "1001" must be
            // at least the quantity of the other catalog-1 lines. For example, 2 against 3 blocks
            // the send.
            if (SettingsManager.Get<bool>("EnableTicket", false) &&
                mItemsBasket.Any(x => x.CatalogID == 1))
            {
                var groupCount = mItemsBasket
                    .Where(x => x.CatalogID == 1 &&
                                new[] { "1000", "1001" }.Contains(x.Code)).Sum(x => x.Quantity);
                var itemCount = mItemsBasket
                    .Where(x => x.CatalogID == 1 &&
                                !new[] { "1000", "1001" }.Contains(x.Code)).Sum(x => x.Quantity);

                if (groupCount < itemCount)
                {
                    LoadingDialogHelper.Hide();
                    lockSendButton = false;
                    QuestionDialogHelper.Show(this, GetString(Resource.String.WarningTitle),
                        GetString(Resource.String.TicketRequired), GetString(Resource.String.OKTitle));
                    return;
                }
            }

            // The status code picks the outcome. 401 shows an authorization toast. 403 shows the
            // server text. 200 completes the order. Anything else shows a generic error toast.
            var (statusCode, result) = await WebApiHelper.OrderAsync(MyIp, this, mItemsBasket, PhoneID, MyUserID,
                MyUserName, MyTableName,
                paymentMethod, CheckItemsStatus, printOrder, SettingsManager.Get("RoomID", 0));
            if (statusCode == 401)
            {
                ToastHelper.Show(this, GetString(Resource.String.AuthorizationFailed));
            }
            else if (statusCode == 403)
            {
                // Each "|" becomes a line break and one pair of surrounding quotes is stripped.
                // For example, "\"A|B\"" is shown as A and B on two lines.
                var val = result.Replace("|", "\r\n");
                if (val.Length > 1 && val.StartsWith("\"") && val.EndsWith("\""))
                    val = val.Substring(1, val.Length - 2);
                QuestionDialogHelper.Show(this, GetString(Resource.String.ErrorTitle), val,
                    GetString(Resource.String.OKTitle));
            }
            else if (statusCode == 200)
            {
                // The table's stored lines are deleted only after the server accepts the order
                // with 200.
                DatabaseHelper.db().Query<OrderContentModel>("Delete from OrderContentModel where TableName= ?",
                    MyTableName);
                ToastHelper.Show(this, GetString(Resource.String.OrderSuccessfully));

                if (TablesAlwaysVisibile)
                    StartActivity(typeof(TablesTopViewActivity));
                else
                    StartActivity(typeof(NumpadActivity));

                OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave2);
                // FinishAffinity closes this activity and those below it with the same affinity,
                // so the screen just started is left in place of the ordering flow.
                FinishAffinity();
            }
            else
            {
                ToastHelper.Show(this, GetString(Resource.String.SystemErrorMessage));
            }

            lockSendButton = false;
        }
        catch (Exception ex)
        {
            LoadingDialogHelper.Hide();
            CatchException.LogFile(Class.SimpleName, ex);
            ToastHelper.Show(this, GetString(Resource.String.SystemErrorMessage));
            lockSendButton = false;
        }
    }

    /// <summary>
    /// The null-conditional calls let this run when no status request was ever started, and
    /// clearing the field prevents a second Dispose.
    /// </summary>
    private void CancelTask()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }

    #endregion

    #region BASKET SUMMARY

    /// <summary>
    /// Adds Quantity × DiscountPrice over all lines and formats the sum as currency in the current
    /// culture. For example, 2 × 1.50 plus 1 × 3.00 gives " (6.00)" with the culture's symbol. An
    /// empty basket shows the bare label, and both cart buttons get the same text.
    /// </summary>
    public void BasketSummary()
    {
        var totalPrice = mItemsBasket.Sum(x => x.Quantity * x.DiscountPrice);
        var total = mItemsBasket.Count == 0 ? "" : " (" + $"{totalPrice:c2}" + ")";
        _btnCart2.Text = _btnCart.Text = GetString(Resource.String.Basket) + total;
    }

    #endregion

    #region ADAPTER EVENTS

    private void Adapter_ItemClick(object sender, adpCategoryPreviewClickEventArgs e)
    {
        // The adapter position indexes mItems directly, which relies on the adapter listing the
        // categories in the same order as this list.
        var item = mItems[e.Position];
        Intent intent = new(this, typeof(InventoryActivity));
        intent.PutExtra("mMainGroupItemID", item.MainGroupItemID);
        // Request code 1 is not checked in OnActivityResult. Only the result code decides whether
        // the basket reloads.
        StartActivityForResult(intent, 1);
        OverridePendingTransition(Resource.Animation.animation_slide_left2, Resource.Animation.animation_slide_left1);
    }

    private void AdapterBasket_ItemClick(object sender, adpOrderPreviewClickEventArgs e)
    {
        // Passes the shared list, adapter, panel and empty label so that OrderAdapterEvents can
        // change the basket and its display in place.
        OrderAdapterEvents.OnItemClick(this, e.Position, mItemsBasket, adapterCart, slidingUpPanel,
            txtRecyclerViewEmpty);
    }

    private void AdapterBasket_ItemLongClick(object sender, adpOrderPreviewClickEventArgs e)
    {
        // Unlike a plain click, the long-click path does not receive the empty label.
        OrderAdapterEvents.OnItemLongClick(this, e.Position, mItemsBasket, adapterCart, slidingUpPanel);
    }

    /// <summary>
    /// Takes the same arguments as a plain click, so removing the last line can also update the
    /// empty label.
    /// </summary>
    public void OnItemDismiss(int position)
    {
        OrderAdapterEvents.OnItemDismiss(this, position, mItemsBasket, adapterCart, slidingUpPanel,
            txtRecyclerViewEmpty);
    }

    #endregion
}

/*
 * Shows a grid of categories read from the local database, alongside a sliding-up basket panel
 * that lists the order rows stored for the current table (`MyTableName`). Tapping a category opens
 * `InventoryActivity` for a result, and any Ok result reloads the basket from the database. The
 * send button routes short and long clicks into `SendReceipt`, which passes `_adpOrder` to
 * `OrderEvents.SendOrder`. Back presses first open or close the panel, and leaving with a
 * non-empty basket asks whether to delete the order. When enabled, item statuses are fetched with
 * a five-second timeout and stored; `OnDestroy` cancels that request.
 */
using Android.Content;
using Android.Content.PM;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SOThree.SlidingUpPanelLib;
using FFImageLoading;
using Google.Android.Material.FloatingActionButton;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PelvaNo.Activities;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Services;

namespace PelvaNo.Activities_Optimized;

[Activity(Label = "CategoryActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
public class CategoryActivity : Connection
{
    /// <summary>
    /// Filled in `InitCategoryItems` and handed to `adpCategory`; `Adapter_ItemClick` indexes it by
    /// adapter position, so it must stay the same list in the same order.
    /// </summary>
    private List<PdaCategoriesModel> _mItems;

    // CELLS
    public adpOrder _adpOrder;

    private RecyclerView _recyclerViewBasket;
    private SlidingUpPanelLayout _slidingUpPanel;
    /// <summary>
    /// `_btnCart` and `_btnCart2` always get the same text from `BasketSummary`.
    /// </summary>
    private AppCompatTextView _txtRecyclerViewEmpty, _btnCart;
    private ExtendedFloatingActionButton _btnCart2;


    /// <summary>
    /// Created only when `_checkItemsStatus` is set; its five-second timeout and `CancelTask` are
    /// the two ways the status request gets cancelled.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// True while `OrderEvents.SendOrder` is awaited, so further taps in that time send nothing.
    /// </summary>
    private bool _lockSendButton;
    private bool _checkItemsStatus;
    private bool _enableLongClick;

    private string _phoneID;


    /// <summary>
    /// Plays the reverse of the slide animation used when `InventoryActivity` is opened; any
    /// exception from finishing is swallowed.
    /// </summary>
    public override void Finish()
    {
        try
        {
            base.Finish();
            OverridePendingTransition(Resource.Animation.animMove2, Resource.Animation.animMove1);
        }
        catch { }
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Cancels a status request that may still be pending before the views and adapter it could
        // touch are released.
        CancelTask();
        _mItems = null;
        _slidingUpPanel?.Dispose();
        _slidingUpPanel = null;
        _recyclerViewBasket?.Dispose();
        _recyclerViewBasket = null;
        _adpOrder?.Dispose();
        _adpOrder = null;
    }

    public override void OnLowMemory()
    {
        base.OnLowMemory();
        CatchException.UsedMemory(Class.SimpleName);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        // `requestCode` is not checked, so an Ok result from any started activity reloads the
        // basket.
        switch (resultCode)
        {
            case Result.Ok:
                UpdateItemsOnCart();
                break;
        }
    }

    protected override void OnResume()
    {
        base.OnResume();
        AppActivityTracker.SetCurrentActivity(this);
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_category);
            Title = GetString(Resource.String.activity_Category_Title);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            this._recyclerViewBasket = FindViewById<RecyclerView>(Resource.Id.recyclerViewBasket);
            this._slidingUpPanel = FindViewById<SlidingUpPanelLayout>(Resource.Id.slidingUpPanel);
            this._txtRecyclerViewEmpty = FindViewById<AppCompatTextView>(Resource.Id.txtRecyclerViewEmpty);
            this._btnCart = FindViewById<AppCompatTextView>(Resource.Id.btnCart);
            this._btnCart2 = FindViewById<ExtendedFloatingActionButton>(Resource.Id.btnCart2);

            // Read once at creation, so later changes to these settings take effect only when the
            // activity is created again.
            _checkItemsStatus = SettingsManager.Get<bool>("CheckItemsStatus");
            _phoneID = SettingsManager.Get<string>("PhoneID", "");
            _enableLongClick = SettingsManager.Get<bool>("EnableLongClick");

            // Resets the shared `"Family"` setting to 0 every time this screen is created.
            SettingsManager.Set("Family", 0);

            var _btnSend = FindViewById<AppCompatButton>(Resource.Id.btnSend);

            _slidingUpPanel.SetParallaxOffset(1000);
            _slidingUpPanel.AddPanelSlideListener(new PanelSlideListener(_btnCart));

            // With `"CartVisibility"` set, the panel's header strip gets zero height and no
            // shadow, and the floating button becomes the way to open the panel.
            if (SettingsManager.Get<bool>("CartVisibility"))
            {
                _btnCart2.Visibility = Android.Views.ViewStates.Visible;
                _slidingUpPanel.PanelHeight = 0;
                _slidingUpPanel.ShadowHeight = 0;

                _btnCart2.Click += (s, e) =>
                {
                    _slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
                };
            }

            // Both gestures use one handler; the flag lets it vibrate and decide whether to print.
            _btnSend.Click += (s, e) => Sendbtn_Click(s, e, false);
            _btnSend.LongClick += (s, e) => Sendbtn_Click(s, e, true);

            // Both methods are async void and return at their first await, so `OnCreate` finishes
            // before categories or basket are loaded.
            InitCategoryItems();
            InitCartItems();

            // Fire-and-forget; nothing here waits for the status download.
            CheckItemsStatusAsync();
        }
        catch (Exception ex)
        {
            CatchException.LogFile(Class.SimpleName, ex);
            ToastHelper.Show(this, GetString(Resource.String.errorOccursText));
        }
    }

    private async void InitCategoryItems()
    {
        var mRecyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
        _mItems = await DatabaseHelper.dbAsync().Table<PdaCategoriesModel>().ToListAsync();

        // Used as the grid span count, so it must be at least 1, which `GridLayoutManager`
        // requires; a value of 3 gives three columns.
        var size = SettingsManager.Get<int>("CategoryCellsPerLine");
        var height = SettingsManager.Get<int>("CategoryCellHeight");

        // A single column looks like a plain list, so row dividers are added only then.
        if (size == 1)
        {
            var dividerItemDecoration = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            dividerItemDecoration.Drawable = ContextCompat.GetDrawable(this, Resource.Drawable.divider);
            mRecyclerView.AddItemDecoration(dividerItemDecoration);
        }

        mRecyclerView.HasFixedSize = true;
        GridLayoutManager gridLayoutManager = new GridLayoutManager(this, size, GridLayoutManager.Vertical, false);
        mRecyclerView.SetLayoutManager(gridLayoutManager);


        var adapter = new adpCategory(_mItems, this, size, height);
        mRecyclerView.SetAdapter(adapter);
        adapter.ItemClick += Adapter_ItemClick;
    }

    private async void InitCartItems()
    {
        // Same query and ordering (`Family`, `ServingOrder`, `SortOrder`, `id`) as
        // `UpdateItemsOnCart`, so a first load and a reload list the rows identically.
        var itemsForCart = OrderEvents.GetItemsForCart(await DatabaseHelper.dbAsync().Table<OrderContentModel>().Where(x => x.TableName == MyTableName)
                .OrderBy(x => x.Family).ThenBy(x => x.ServingOrder).ThenBy(x => x.SortOrder).ThenBy(x => x.id).ToListAsync());

        DividerItemDecoration decoration = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
        decoration.Drawable = ContextCompat.GetDrawable(this, Resource.Drawable.divider);
        _recyclerViewBasket.AddItemDecoration(decoration);

        _recyclerViewBasket.HasFixedSize = true;

        LinearLayoutManager linearLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
        _recyclerViewBasket.SetLayoutManager(linearLayoutManager);

        _adpOrder = new adpOrder(itemsForCart, this);
        _recyclerViewBasket.SetAdapter(_adpOrder);
        _adpOrder.ItemClick += adpOrder_ItemClick;

        // Attaches swipe/drag gestures to the basket list through `OrderCallbackEvents`, which
        // also receives the panel and adapter.
        ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new OrderCallbackEvents(this, _slidingUpPanel, _adpOrder));
        itemTouchHelper.AttachToRecyclerView(_recyclerViewBasket);

        // Runs only after `_adpOrder` exists, because `BasketSummary` reads from it.
        CheckIfBasketIsNotEmpty();
    }

    private async void CheckItemsStatusAsync()
    {
        if (_checkItemsStatus)
        {
            _cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));

            var response = await ApiHelper.Get<List<ItemsStatusModel>, object>(this, "ItemsStatus", null, token: _cts.Token);
            // A failed or empty response leaves the database untouched; otherwise every row is
            // inserted in one transaction.
            if (response.IsSuccess && response.Result.Count > 0)
            {
                await DatabaseHelper.dbAsync().InsertAllAsync(response.Result, runInTransaction: true);
            }
        }
    }

    public override void OnBackPressed()
    {
        BackPressEvent();
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        switch (item.ItemId)
        {
            case Android.Resource.Id.Home:
                {
                    BackPressEvent();
                    return true;
                }
        }
        return base.OnOptionsItemSelected(item);
    }

    /// <summary>
    /// If the basket already holds items on entry, the panel opens half a second later so the user
    /// sees the pending order.
    /// </summary>
    private async void CheckIfBasketIsNotEmpty()
    {
        BasketSummary();

        _txtRecyclerViewEmpty.Visibility = (_adpOrder.ItemCount > 0) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

        if (_adpOrder.ItemCount > 0)
        {
            await Task.Delay(500);
            _slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
        }
    }

    private void BackPressEvent()
    {
        // Old style treats Expanded as the resting state: back from Collapsed reopens the panel.
        // The new style does the reverse and collapses an open panel. In both styles the next back
        // press leaves at once when empty, or asks via `ExitEvent`.
        if (BasketOldStyle)
        {
            if (_slidingUpPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Collapsed)
            {
                _slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
            }
            else
            {
                if (_adpOrder.ItemCount == 0)
                {
                    base.OnBackPressed();
                }
                else
                {
                    ExitEvent();
                }
            }
        }
        else
        {
            if (_slidingUpPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Expanded)
            {
                _slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
            }
            else
            {
                if (_adpOrder.ItemCount == 0)
                {
                    base.OnBackPressed();
                }
                else
                {
                    ExitEvent();
                }
            }
        }
    }

    /// <summary>
    /// OK deletes every order row of this table and then leaves. The neutral "save order" button
    /// exists only when `SaveOrder` is set, and it leaves while keeping the rows.
    /// </summary>
    private void ExitEvent()
    {
        QuestionDialogHelper.Show(this, GetString(Resource.String.question), GetString(Resource.String.item_order_delete), GetString(Resource.String.deleteOrder), GetString(Resource.String.cancel), SaveOrder ? GetString(Resource.String.saveOrder) : null,
         okEvent: async (s, e) =>
         {
             await DatabaseHelper.dbAsync().QueryAsync<OrderContentModel>("Delete from OrderContentModel where TableName= ? ", MyTableName);
             // `base.OnBackPressed` is called directly, skipping this class's override, so
             // `BackPressEvent` does not run again.
             base.OnBackPressed();
         },
         neutralEvent: SaveOrder ? (s, e) =>
         {
             base.OnBackPressed();
         }
         : null);
    }

    private void Sendbtn_Click(object sender, EventArgs e, bool longClick)
    {
        if (longClick)
        {
            VibrationHelper.Vibrate();
        }

        // The adapter's items (none before the basket has loaded), not the row views attached to
        // the list (none while it is hidden).
        if (_adpOrder?.ItemCount > 0)
        {
            // Printing is skipped only for a long click with `"EnableLongClick"` on; a short
            // click, or a long click with the setting off, prints.
            bool printOrder = !longClick || !_enableLongClick;

            // Payment method 0 is the Cash choice and 1 the EPS choice. `FiscalMethod` 2 lets the
            // user pick in a dialog, and any other value sends nothing.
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
                QuestionDialogHelper.Show(this, GetString(Resource.String.question), $"{GetString(Resource.String.tableBasketCheckout)} {MyTableName}?", GetString(Resource.String.Cash), GetString(Resource.String.EPS),
         okEvent: (s, e) =>
          {
              SendReceipt(0, printOrder);
          },
         cancelEvent: (s, e) =>
         {
             SendReceipt(1, printOrder);
         });
            }
        }
        else
        {
            ToastHelper.Show(this, GetString(Resource.String.basket_Is_Empty));
        }
    }

    /// <summary>
    /// Guards against a second send while the first is still being awaited.
    /// </summary>
    private async void SendReceipt(int paymentMethod, bool printOrder = true)
    {
        if (_lockSendButton)
        {
            return;
        }

        _lockSendButton = true;

        await OrderEvents.SendOrder(this, _adpOrder, MyIp, _phoneID, MyUserID, MyUserName, MyTableName, paymentMethod, _checkItemsStatus, printOrder, TablesAlwaysVisibile);

        _lockSendButton = false;
    }

    private void CancelTask()
    {
        // Cancels before disposing, so a pending request observes cancellation; setting the field
        // to null makes repeated calls harmless.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }

    public void BasketSummary()
    {
        var items = _adpOrder.GetItems();

        // For example, 2 × 1.50 plus 1 × 3.00 gives 6.00, shown as the cart label followed by "
        // (6.00)" in the current culture's currency format.
        decimal total = items.Sum(x => x.Quantity * x.DiscountPrice);

        // An empty basket shows the bare label rather than a zero total.
        var price = items.Count == 0 ? "" : " (" + $"{total:c2}" + ")";

        _btnCart2.Text = _btnCart.Text = GetString(Resource.String.btnCart) + price;
    }

    private async void UpdateItemsOnCart()
    {
        var result = await DatabaseHelper.dbAsync().Table<OrderContentModel>().Where(x => x.TableName == MyTableName)
                                      .OrderBy(x => x.Family).ThenBy(x => x.ServingOrder).ThenBy(x => x.SortOrder).ThenBy(x => x.id).ToListAsync();

        // Refreshes the existing adapter in place instead of creating a new one, so the touch
        // helper and click handler stay attached.
        _adpOrder.updateOrderItems(OrderEvents.GetItemsForCart(result));

        // Unlike `CheckIfBasketIsNotEmpty`, this decides from the raw row count and never opens
        // the panel.
        _txtRecyclerViewEmpty.Visibility = (result.Count > 0) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

        BasketSummary();
    }

    private void Adapter_ItemClick(object sender, adpCategoryPreviewClickEventArgs e)
    {
        // Position maps straight into `_mItems`, the list the grid adapter shows.
        PdaCategoriesModel item = _mItems[e.Position];

        Intent intent = new Intent(this, typeof(InventoryActivity));
        intent.PutExtra("mMainGroupItemID", item.MainGroupItemID);
        // Request code 1 is not checked on return; `OnActivityResult` reacts only to Ok.
        StartActivityForResult(intent, 1);
        OverridePendingTransition(Resource.Animation.animMove3, Resource.Animation.animMove4);
    }

    private void adpOrder_ItemClick(object sender, adpOrderPreviewClickEventArgs e)
    {
        // Passes the empty-text view so `OrderEvents` can update it after changing the basket.
        OrderEvents.OnItemClick(this, e.Position, _adpOrder, _slidingUpPanel, _txtRecyclerViewEmpty);
    }

    private void adpOrder_ItemLongClick(object sender, adpOrderPreviewClickEventArgs e)
    {
        OrderEvents.OnItemLongClick(this, e.Position, _adpOrder, _slidingUpPanel);
    }

    /// <summary>
    /// Public overload taking only a position, forwarding to the same `OrderEvents` handler as the
    /// event version.
    /// </summary>
    public void adpOrder_ItemLongClick(int position)
    {
        OrderEvents.OnItemLongClick(this, position, _adpOrder, _slidingUpPanel);
    }

    /// <summary>
    /// Hands the dismissed row's position, adapter, panel and empty-text view to
    /// `OrderEvents.OnItemDismiss`.
    /// </summary>
    public void adpOrder_OnItemDismiss(int position)
    {
        OrderEvents.OnItemDismiss(this, position, _adpOrder, _slidingUpPanel, _txtRecyclerViewEmpty);
    }
}

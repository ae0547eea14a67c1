/*
 * Shows a restaurant table's items as swipeable pages, one per category, beside a slide-up basket
 * whose rows are the OrderContentModel records stored locally for MyTableName. A tap on an item
 * writes a basket row at once or opens ExtrasActivity; an Ok result from that screen, and every
 * direct insert, reloads the basket from the database, so the stored rows are the only source of
 * the basket. Stock status is fetched once in the background, and RequestHasEnded tells the pages
 * whether it has arrived. The price list and other switches (CategoryForm, CatalogID, FiscalMethod
 * and more) come from Connection, and the send button hands the basket to OrderEvents.SendOrder.
 */
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using SOThree.SlidingUpPanelLib;
using Google.Android.Material.FloatingActionButton;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PelvaNo.Activities_Optimized;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Fragments;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Services;

namespace PelvaNo.Activities;

/// <summary>
/// The item grid: one InventoryFragment page per category (only the chosen one when it is opened
/// from the category grid), with the category strip, search, price-list switch and the same basket
/// as CategoryActivity.
/// </summary>
[Activity(Label = "InventoryActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
public class InventoryActivity : Connection
{
    /// <summary>
    /// Categories in page order: the pager's position and the category strip's position both index
    /// this list.
    /// </summary>
    public List<PdaCategoriesModel> listData;
    /// <summary>
    /// May be null; search text and price-list changes go only to this page.
    /// </summary>
    public InventoryFragment selectedInventoryFragment;
    public adpInventoryCategory inventoryCategoryPreview;
    public IMenu optionsMenu;

    /// <summary>
    /// Set once the stock request has ended (or is not needed); pages loaded before that show
    /// every item in stock and reload when shown again.
    /// </summary>
    public bool RequestHasEnded;
    public bool ItemsAreLoaded => RequestHasEnded;

    /// <summary>
    /// Created by InitCartItems; UpdateItemsOnCart, BasketSummary and the back and send handlers
    /// expect it to be set.
    /// </summary>
    private adpOrder _adpOrder;
    private RecyclerView _recyclerViewBasket;
    private SlidingUpPanelLayout _slidingUpPanel;
    private AppCompatTextView _txtRecyclerViewEmpty, _btnCart;
    private ExtendedFloatingActionButton _btnCart2;
    private ViewPager _viewPager;

    /// <summary>
    /// Exists only while the stock request is running or after it; cancelled when the screen is
    /// destroyed.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Set while a send is awaited, so a second tap does not send the basket again.
    /// </summary>
    private bool _lockSendButton;
    private bool _enableLongClick;
    private string _phoneID;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops a stock request still in flight; the null checks cover screens that never started
        // one.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        // Any Ok result, whatever the request code, reloads the basket from the database.
        if (resultCode == Result.Ok)
        {
            UpdateItemsOnCart();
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
            SetContentView(Resource.Layout.activity_inventory);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Subtitle = CatalogName;

            _recyclerViewBasket = FindViewById<RecyclerView>(Resource.Id.recyclerViewBasket);
            _slidingUpPanel = FindViewById<SlidingUpPanelLayout>(Resource.Id.slidingUpPanel);
            _txtRecyclerViewEmpty = FindViewById<AppCompatTextView>(Resource.Id.txtRecyclerViewEmpty);
            _btnCart = FindViewById<AppCompatTextView>(Resource.Id.btnCart);
            _btnCart2 = FindViewById<ExtendedFloatingActionButton>(Resource.Id.btnCart2);
            _viewPager = FindViewById<ViewPager>(Resource.Id.inventoryContent);

            _phoneID = SettingsManager.Get<string>("PhoneID", "");
            _enableLongClick = SettingsManager.Get<bool>("EnableLongClick");

            var _btnSend = FindViewById<AppCompatButton>(Resource.Id.btnSend);

            _slidingUpPanel.SetParallaxOffset(1000);
            _slidingUpPanel.AddPanelSlideListener(new PanelSlideListener(_btnCart));

            // With this setting the collapsed panel takes no height and the floating button is the
            // only way to open it.
            if (SettingsManager.Get<bool>("CartVisibility"))
            {
                _btnCart2.Visibility = ViewStates.Visible;
                _slidingUpPanel.PanelHeight = 0;
                _slidingUpPanel.ShadowHeight = 0;
                _btnCart2.Click += (s, e) => _slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
            }

            _btnSend.Click += (s, e) => Sendbtn_Click(false);
            // A long click passes true, which can skip printing (see Sendbtn_Click).
            _btnSend.LongClick += (s, e) => Sendbtn_Click(true);

            // From the category grid the stock is already loaded by CategoryActivity.
            RequestHasEnded = !CheckItemsStatus || CategoryForm;

            // These three are async void: each returns at its first await and they then run side
            // by side, so OnCreate's catch sees only what they throw before that point.
            InitInventoryItems();
            InitCartItems();
            CheckItemsStatusAsync();
        }
        catch (Exception ex)
        {
            CatchException.LogFile(Class.SimpleName, ex);
            ToastHelper.Show(this, GetString(Resource.String.errorOccursText));
        }
    }

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        MenuInflater.Inflate(Resource.Menu.inventory_menu, menu);
        optionsMenu = menu;
        // The price-list menu entry is shown only when CatalogEnable is set.
        menu.FindItem(Resource.Id.catalog).SetVisible(CatalogEnable);

        var searchView = (SearchView)menu.FindItem(Resource.Id.search).ActionView;
        searchView.QueryTextChange += (s, e) => selectedInventoryFragment?.SearchView(e.NewText);

        return base.OnCreateOptionsMenu(menu);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        switch (item.ItemId)
        {
            case Android.Resource.Id.Home:
                BackPressEvent();
                return true;
            case Resource.Id.catalog:
                SelectCatalog();
                return true;
        }
        return base.OnOptionsItemSelected(item);
    }

    public override void OnBackPressed()
    {
        BackPressEvent();
    }

    private async void InitInventoryItems()
    {
        var categories = await DatabaseHelper.dbAsync().Table<PdaCategoriesModel>().ToListAsync();

        // The category grid opens this screen for one category, which is then the only page.
        int mainGroupItemID = Intent.GetIntExtra("mMainGroupItemID", 0);
        // A missing extra reads as 0; opened from the category grid with no matching category the
        // list is empty and the title null.
        listData = CategoryForm ? categories.Where(x => x.MainGroupItemID == mainGroupItemID).ToList() : categories;
        Title = CategoryForm ? listData.FirstOrDefault()?.MainGroupItemName : GetString(Resource.String.lbl_items);

        // The category strip appears only for the full item list and only when a column count is
        // set; tapping a cell scrolls the pager to the same position.
        if (!CategoryForm && InventoryCategoryCells > 0)
        {
            var recyclerViewCategory = FindViewById<RecyclerView>(Resource.Id.recyclerViewCategory);
            recyclerViewCategory.Visibility = ViewStates.Visible;
            recyclerViewCategory.SetLayoutManager(new GridLayoutManager(this, InventoryCategoryCells, GridLayoutManager.Vertical, false));

            inventoryCategoryPreview = new adpInventoryCategory(listData);
            recyclerViewCategory.SetAdapter(inventoryCategoryPreview);
            inventoryCategoryPreview.ItemClick += (s, e) => _viewPager.SetCurrentItem(e.Position, true);
        }

        // The pager is built only after listData is set, with one page per category.
        _viewPager.Adapter = new MyPagerAdapter(SupportFragmentManager, listData.Count, this);
    }

    private async void InitCartItems()
    {
        // Same order as UpdateItemsOnCart (Family, ServingOrder, SortOrder, id), so a reload keeps
        // rows where they were.
        var itemsForCart = OrderEvents.GetItemsForCart(await DatabaseHelper.dbAsync().Table<OrderContentModel>().Where(x => x.TableName == MyTableName)
                .OrderBy(x => x.Family).ThenBy(x => x.ServingOrder).ThenBy(x => x.SortOrder).ThenBy(x => x.id).ToListAsync());

        _recyclerViewBasket.HasFixedSize = true;
        _recyclerViewBasket.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));

        _adpOrder = new adpOrder(itemsForCart, this);
        _recyclerViewBasket.SetAdapter(_adpOrder);
        _adpOrder.ItemClick += (s, e) => OrderEvents.OnItemClick(this, e.Position, _adpOrder, _slidingUpPanel, _txtRecyclerViewEmpty);

        // Touch gestures on basket rows are handled by OrderCallbackEvents.
        ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new OrderCallbackEvents(this, _slidingUpPanel, _adpOrder));
        itemTouchHelper.AttachToRecyclerView(_recyclerViewBasket);

        BasketSummary();
        _txtRecyclerViewEmpty.Visibility = (_adpOrder.ItemCount > 0) ? ViewStates.Gone : ViewStates.Visible;
    }

    private async void CheckItemsStatusAsync()
    {
        if (RequestHasEnded)
        {
            return;
        }

        // The whole stock request is given 5 seconds.
        _cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));

        var response = await ApiHelper.Get<List<ItemsStatusModel>, object>(this, "ItemsStatus", null, token: _cts.Token);
        // Stock rows are stored only when the call succeeds with at least one entry.
        if (response.IsSuccess && response.Result.Count > 0)
        {
            await DatabaseHelper.dbAsync().InsertAllAsync(response.Result, runInTransaction: true);
        }

        // The page on screen is reloaded with the stock; the others reload when they are shown.
        RequestHasEnded = true;
        // RequestHasEnded is set even when the request failed or timed out, so pages stop waiting
        // either way.
        selectedInventoryFragment?.UpdateCatalogPrice(CatalogID);
    }

    /// <summary>
    /// The price list is kept in the settings, so the extras screen and the next pages use it too.
    /// </summary>
    private async void SelectCatalog()
    {
        var catalogs = await DatabaseHelper.dbAsync().Table<PdaCatalogsModel>().ToListAsync();
        if (catalogs.Count == 0)
        {
            return;
        }

        // If the current CatalogID is not among the stored catalogs, FindIndex gives -1 and the
        // first catalog is preselected.
        int selected = Math.Max(catalogs.FindIndex(x => x.CatalogID == CatalogID), 0);

        QuestionDialogHelper.Show(this, GetString(Resource.String.lbl_catalog), "", GetString(Resource.String.lwQuestionYes), GetString(Resource.String.lwCancel), null,
            okEvent: (s, e) =>
            {
                // The dialog's chosen value is taken as an index into the same catalog list it was
                // shown.
                var catalog = catalogs[Convert.ToInt32(QuestionDialogHelper.MainValue)];

                CatalogID = catalog.CatalogID;
                CatalogName = catalog.CatalogName;
                SettingsManager.Set("CatalogID", CatalogID);
                SettingsManager.Set("CatalogName", CatalogName);
                SupportActionBar.Subtitle = CatalogName;

                // Only the page on screen is repriced here; the saved setting covers the rest.
                selectedInventoryFragment?.UpdateCatalogPrice(CatalogID);
            },
            dialogFlag: DialogFlag.SelectCatalog, value: selected, array: catalogs.Select(x => x.CatalogName).ToArray());
    }

    /// <summary>
    /// A tap adds the item to the basket; items that must get extras, or are sold by weight, open
    /// the extras screen instead.
    /// </summary>
    public async void AdapterInventory_ItemClick(object sender, adpInventoryPreviewClickEventArgs e)
    {
        var item = e.Item;

        // Forced extras and items sold by weight take the long-click path, without the vibration.
        if (item.ForceExtras || item.Weight)
        {
            AdapterInventory_ItemLongClick(sender, e, false);
            return;
        }

        // A plain tap always adds a new row of quantity 1 with price, discount price and real
        // price all equal to the item's current price.
        await DatabaseHelper.dbAsync().InsertAsync(new OrderContentModel
        {
            MainGroupItemID = item.MainGroupItemID,
            InventoryItemID = item.InventoryItemID,
            Name = item.InventoryItemName,
            Code = item.Code,
            Quantity = 1,
            Price = item.InventoryItemPrice,
            DiscountPrice = item.InventoryItemPrice,
            RealPrice = item.InventoryItemPrice,
            VatValue = item.VatValue,
            FiscalMainGroupItemID = item.FiscalMainGroupItemID,
            FiscalMainGroupItemCode = item.FiscalMainGroupItemCode,
            MainGroupItemName = item.MainGroupItemName,
            TableName = MyTableName,
            Post = item.Post,
            VatCodeID = item.VatCodeID,
            CatalogID = CatalogID,
            CatalogName = CatalogName,
            Family = SettingsManager.Get("Family", 0),
            ServingOrder = item.ServingOrder,
        });

        // The basket is reloaded from the database rather than patched, so its order and grouping
        // match the stored rows.
        UpdateItemsOnCart();

        // The kitchen colour warns that this item is still pending in the kitchen.
        ToastHelper.Show(this, GetString(Resource.String.succesAddOrder) + " " + item.InventoryItemName, CheckPendingItems && item.KitchenQuantity > 0 ? "#d90404" : "");
    }

    /// <summary>
    /// Opens the extras screen for a new line of the item.
    /// </summary>
    public void AdapterInventory_ItemLongClick(object sender, adpInventoryPreviewClickEventArgs e, bool vibrate)
    {
        var item = e.Item;

        if (vibrate)
        {
            VibrationHelper.Vibrate();
        }

        // The extras screen gets everything it needs to build a new basket row; decimal values
        // travel as double extras.
        var mIntent = new Intent(this, typeof(ExtrasActivity));
        mIntent.PutExtra("mInventoryItemID", item.InventoryItemID);
        mIntent.PutExtra("mInventoryItemName", item.InventoryItemName);
        mIntent.PutExtra("mRetailPrice", (double)item.InventoryItemPrice);
        mIntent.PutExtra("mMainGroupItemID", item.MainGroupItemID);
        mIntent.PutExtra("mMainGroupItemName", item.MainGroupItemName);
        mIntent.PutExtra("mVatValue", (double)item.VatValue);
        mIntent.PutExtra("mVatCodeID", item.VatCodeID);
        mIntent.PutExtra("mCode", item.Code);
        mIntent.PutExtra("mFiscalMainGroupItemID", item.FiscalMainGroupItemID);
        mIntent.PutExtra("mFiscalMainGroupItemCode", item.FiscalMainGroupItemCode);
        mIntent.PutExtra("mPost", item.Post);
        mIntent.PutExtra("mCatalogID", CatalogID);
        mIntent.PutExtra("mCatalogName", CatalogName);
        mIntent.PutExtra("mFamily", SettingsManager.Get("Family", 0));
        mIntent.PutExtra("mServingOrder", item.ServingOrder);
        mIntent.PutExtra("mWeight", item.Weight);
        mIntent.PutExtra("mInventoryItemQuantity", (double)item.InventoryItemQuantity);
        mIntent.PutExtra("mKitchenQuantity", (double)item.KitchenQuantity);
        // An empty extras list with mExtraUpdate false marks a new line rather than an edit of an
        // existing one.
        mIntent.PutExtra("mExtraItemsNames", "[]");
        mIntent.PutExtra("mExtraUpdate", false);

        // Request code 1; an Ok result reloads the basket in OnActivityResult.
        StartActivityForResult(mIntent, 1);
        OverridePendingTransition(Resource.Animation.right_in_right_change_full, Resource.Animation.left_out_right_change_full);
    }

    /// <summary>
    /// Back toggles the panel as in CategoryActivity. Opened from the category grid it then goes
    /// back there; otherwise a non-empty basket asks what to do with the order.
    /// </summary>
    private void BackPressEvent()
    {
        // The open state depends on BasketOldStyle: with it, a collapsed panel is toggled to
        // expanded; without it, an expanded panel is collapsed. Only when the panel is not in that
        // state does back leave or ask.
        var panelState = BasketOldStyle ? SlidingUpPanelLayout.PanelState.Collapsed : SlidingUpPanelLayout.PanelState.Expanded;

        if (_slidingUpPanel.GetPanelState() == panelState)
        {
            _slidingUpPanel.SetPanelState(BasketOldStyle ? SlidingUpPanelLayout.PanelState.Expanded : SlidingUpPanelLayout.PanelState.Collapsed);
        }
        else if (CategoryForm || _adpOrder.ItemCount == 0)
        {
            // Opened from the category grid, back leaves with the basket kept, even a full one.
            SetResult(Result.Ok);
            base.OnBackPressed();
        }
        else
        {
            QuestionDialogHelper.Show(this, GetString(Resource.String.question), GetString(Resource.String.item_order_delete), GetString(Resource.String.deleteOrder), GetString(Resource.String.cancel), SaveOrder ? GetString(Resource.String.saveOrder) : null,
             okEvent: async (s, e) =>
             {
                 // Deletes every stored row of this table before leaving, so the basket is empty
                 // on return.
                 await DatabaseHelper.dbAsync().QueryAsync<OrderContentModel>("Delete from OrderContentModel where TableName= ? ", MyTableName);
                 base.OnBackPressed();
             },
             neutralEvent: SaveOrder ? (s, e) => base.OnBackPressed() : null);
        }
    }

    private void Sendbtn_Click(bool longClick)
    {
        if (longClick)
        {
            VibrationHelper.Vibrate();
        }

        // Checks the basket rows laid out in the view, not the adapter's count.
        if (_recyclerViewBasket.ChildCount > 0)
        {
            // E.g. a long click with EnableLongClick set sends without printing; with the setting
            // off every send prints.
            bool printOrder = !longClick || !_enableLongClick;

            // FiscalMethod 0 or 1 is the payment method itself; 2 asks each time (cash 0, EPS 1);
            // other values send nothing.
            if (FiscalMethod == 0 || FiscalMethod == 1)
            {
                SendReceipt(FiscalMethod, printOrder);
            }
            else if (FiscalMethod == 2)
            {
                QuestionDialogHelper.Show(this, GetString(Resource.String.question), $"{GetString(Resource.String.tableBasketCheckout)} {MyTableName}?", GetString(Resource.String.Cash), GetString(Resource.String.EPS),
                    okEvent: (s, e) => SendReceipt(0, printOrder),
                    cancelEvent: (s, e) => SendReceipt(1, printOrder));
            }
        }
        else
        {
            ToastHelper.Show(this, GetString(Resource.String.basket_Is_Empty));
        }
    }

    private async void SendReceipt(int paymentMethod, bool printOrder)
    {
        if (_lockSendButton)
        {
            return;
        }

        _lockSendButton = true;
        // The lock is released only when SendOrder returns.
        await OrderEvents.SendOrder(this, _adpOrder, MyIp, _phoneID, MyUserID, MyUserName, MyTableName, paymentMethod, CheckItemsStatus, printOrder, TablesAlwaysVisibile);
        _lockSendButton = false;
    }

    public void BasketSummary()
    {
        var items = _adpOrder.GetItems();
        // E.g. rows 2 × 3.50 and 1 × 4.00 give 11.00, shown in the current culture's currency
        // after the label; an empty basket shows the bare label.
        decimal total = items.Sum(x => x.Quantity * x.DiscountPrice);
        var price = items.Count == 0 ? "" : " (" + $"{total:c2}" + ")";

        // Both cart buttons show the same text, whichever one is visible.
        _btnCart2.Text = _btnCart.Text = GetString(Resource.String.btnCart) + price;
    }

    private async void UpdateItemsOnCart()
    {
        var result = await DatabaseHelper.dbAsync().Table<OrderContentModel>().Where(x => x.TableName == MyTableName)
                                      .OrderBy(x => x.Family).ThenBy(x => x.ServingOrder).ThenBy(x => x.SortOrder).ThenBy(x => x.id).ToListAsync();

        // Expects InitCartItems to have created _adpOrder first.
        _adpOrder.updateOrderItems(OrderEvents.GetItemsForCart(result));
        _txtRecyclerViewEmpty.Visibility = (result.Count > 0) ? ViewStates.Gone : ViewStates.Visible;

        BasketSummary();
    }

    public void adpOrder_ItemLongClick(int position)
    {
        // Entry point for the basket's long press; the work is shared with CategoryActivity's
        // basket through OrderEvents.
        OrderEvents.OnItemLongClick(this, position, _adpOrder, _slidingUpPanel);
    }

    public void adpOrder_OnItemDismiss(int position)
    {
        // Entry point for a dismissed basket row, passing the empty-label view so it can be shown
        // when the last row goes.
        OrderEvents.OnItemDismiss(this, position, _adpOrder, _slidingUpPanel, _txtRecyclerViewEmpty);
    }
}

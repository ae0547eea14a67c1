/*
 * Shows one category page of an inventory pager as a RecyclerView of items loaded from the local
 * database, with prices and stock taken from joined tables. The owning InventoryActivity supplies
 * the settings and shared state: the catalog, the category list indexed by this page's position,
 * layout sizes and flags. On view creation the page builds its query, list and click wiring. When
 * the page becomes visible it marks its category selected and reloads if the catalog changed, and
 * when it is hidden it scrolls back and clears any search. SearchView and UpdateCatalogPrice
 * requery through the same query builder and hand the results to the adapter.
 */
using AndroidX.AppCompat.Widget;
using Android.Content;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using System;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using PelvaNo.Activities;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.Models;
using System.Threading.Tasks;
using Java.Util.Regex;
using static Android.Renderscripts.ScriptGroup;

namespace PelvaNo.Fragments
{
    public class InventoryFragment : Fragment
    {
        #region Variables

        /// <summary>
        /// Adapter
        /// </summary>
        private adpInventory _adapterInventory;

        /// <summary>
        /// Search text
        /// </summary>
        private string _searchText;

        /// <summary>
        /// Catalog ID
        /// </summary>
        private int _catalogID;

        /// <summary>
        /// Recycler View
        /// </summary>
        private RecyclerView _recyclerViewInventory;

        /// <summary>
        /// User Visible
        /// </summary>
        private bool _userVisibleHint;
        
        /// <summary>
        /// Is loaded
        /// </summary>
        private bool _itemsAreLoaded;

        /// <summary>
        /// Fragment is loaded
        /// </summary>
        private bool _pageIsLoaded;

        private readonly InventoryActivity _inventoryPreviewMain;
        
        /// <summary>
        /// Index into the activity's listData of the category this page shows; it drives both the
        /// MainGroupItemID filter and the selection highlight.
        /// </summary>
        private readonly int _position;

        #endregion Variables

        #region Contructors

        public InventoryFragment(InventoryActivity inventoryPreviewMain, int position)
        {
            // Starting empty means PauseEvent sees no active search until SearchView stores one.
            _searchText = string.Empty;
            _inventoryPreviewMain = inventoryPreviewMain;
            _position = position;

        }

        #endregion Contructors

        #region Events

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is not attached here (false); the fragment manager attaches it, and setup
            // continues in OnViewCreated.
            return inflater.Inflate(Resource.Layout.layout_inventory_view_pager, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState); ;
            // The load is started without awaiting, so the view appears while the query runs;
            // errors are caught inside InitFragmentAsync.
            InitFragmentAsync(view);
        }

        #endregion Events

        #region Methods

        private async Task InitFragmentAsync(View view)
        {
            try
            {
                // Set before the query, so from now on ResumeEvent checks whether the loaded
                // prices still match the activity's catalog.
                _pageIsLoaded = true;
                // Snapshot of the activity's state at load time; ResumeEvent compares it later to
                // reload once the activity's request has ended.
                _itemsAreLoaded = _inventoryPreviewMain.ItemsAreLoaded;
                _catalogID = _inventoryPreviewMain.CatalogID;

                // Looks up the fragment the pager registered for position 0, by the tag built from
                // the pager's view ID, and makes it the activity's selected fragment.
                if (_inventoryPreviewMain.CategoryForm) //Check if the fragment is selected
                    _inventoryPreviewMain.selectedInventoryFragment = _inventoryPreviewMain.SupportFragmentManager.FindFragmentByTag("android:switcher:" + Resource.Id.inventoryContent + ":0") as InventoryFragment;

                _recyclerViewInventory = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewInventory);

                var inventoryPreviewList = await DatabaseHelper.dbAsync().QueryAsync<PdaItemsModel>(GetItemsQuery(""));


                // A divider is drawn only in the single-column list layout.
                if (_inventoryPreviewMain.InventoryCellsPerLine == 1)
                {
                    var dividerItemDecoration = new DividerItemDecoration(_inventoryPreviewMain, DividerItemDecoration.Vertical);
                    dividerItemDecoration.Drawable = ContextCompat.GetDrawable(_inventoryPreviewMain, Resource.Drawable.custom_separator);
                    _recyclerViewInventory.AddItemDecoration(dividerItemDecoration);
                }


                _recyclerViewInventory.HasFixedSize = true;

                // The column count equals InventoryCellsPerLine; for example, 3 gives a
                // three-column grid.
                var mRecyclerLayoutManager = new GridLayoutManager(_inventoryPreviewMain, _inventoryPreviewMain.InventoryCellsPerLine, GridLayoutManager.Vertical, false);
                _recyclerViewInventory.SetLayoutManager(mRecyclerLayoutManager);



                _adapterInventory = new adpInventory(inventoryPreviewList, _inventoryPreviewMain, _inventoryPreviewMain.InventoryCellsPerLine, _inventoryPreviewMain.InventoryCellHeight, _inventoryPreviewMain.InventoryShowPrice);
                _recyclerViewInventory.SetAdapter(_adapterInventory);


                // Clicks are forwarded to the activity; both the long click and the extras click
                // call the long-click handler with true.
                _adapterInventory.ItemClick += delegate (object s, adpInventoryPreviewClickEventArgs e)
                {
                    _inventoryPreviewMain.AdapterInventory_ItemClick(s, e);
                };

                _adapterInventory.ItemLongClick += delegate (object s, adpInventoryPreviewClickEventArgs e)
                {
                    _inventoryPreviewMain.AdapterInventory_ItemLongClick(s, e, true);
                };

                _adapterInventory.ItemExtrasClick += delegate (object s, adpInventoryPreviewClickEventArgs e)
                {
                    _inventoryPreviewMain.AdapterInventory_ItemLongClick(s, e, true);
                };
            }
            catch (Exception e)
            {

                // Errors are logged under the Java class name and shown to the user as the full
                // exception text.
                CatchException.LogFile(Class.SimpleName, e);
                ToastHelper.Show(_inventoryPreviewMain, Convert.ToString(e));
            }
        }

        /// <summary>
        /// Builds the SQL for the item list: each PdaItemsModel row with the current catalog's
        /// price if one exists, else the item's own price, plus a stock value, ordered by GroupAA
        /// then AA.
        /// </summary>
        private string GetItemsQuery(string searchText = "")
        {
            // Until the activity's request has ended, stock is the constant 9999; afterwards,
            // items without an ItemsStatusModel row still get 9999.
            string stockQuery = _inventoryPreviewMain.RequestHasEnded ? "COALESCE(t4.Stock,9999) as Stock" : "9999 as Stock";
            // With no search text the list is filtered by this page's category; otherwise names
            // from all categories are matched against the upper-cased, accent-stripped text with
            // quotes doubled, so "άρτος" becomes like '%ΑΡΤΟΣ%'.
            string mainQuery = string.IsNullOrWhiteSpace(searchText) ? $" t1.MainGroupItemID ={_inventoryPreviewMain.listData[_position].MainGroupItemID} " : " t1.InventoryItemNameToUpper like '%"+ ReplaceToUpper(searchText).Replace("'", "''") + "%' ";

            string query = string.Empty;
            // In extras mode the price comes from the active PdaLinkExtras2Model row with
            // ExtrasItemID 0 for the catalog; otherwise it comes from PdaPricesModel for the
            // catalog.
            if (_inventoryPreviewMain.ExtrasNewMode)
            {
                query = $"select t1.*,COALESCE(t3.Price,t1.InventoryItemPrice) as InventoryItemPrice,{stockQuery} " +
                        $"from PdaItemsModel t1 " +
                        $"left join PdaLinkExtras2Model t3 on t1.InventoryItemID=t3.InventoryItemID and t3.ExtrasItemID=0 and t3.Active=1 and t3.CatalogID={_catalogID} " +
                        $"left join ItemsStatusModel t4 on t1.InventoryItemID=t4.InventoryItemID " +
                        $"where {mainQuery} order by t1.GroupAA,t1.AA";
            }
            else
            {
                query = $"select t1.*,COALESCE(t3.Price,t1.InventoryItemPrice) as InventoryItemPrice,{stockQuery} from PdaItemsModel t1 left join PdaPricesModel t3 on t1.InventoryItemID=t3.InventoryItemID and t3.CatalogID={_catalogID} left join ItemsStatusModel t4 on t1.InventoryItemID=t4.InventoryItemID where {mainQuery} order by t1.GroupAA,t1.AA";
            }

            return query;
        }

        /// <summary>
        /// Upper-cases the text and maps the accented Greek capital vowels to plain ones, so typed
        /// accents do not change the compared text.
        /// </summary>
        private string ReplaceToUpper(string searchText)
        {
           return searchText.ToUpper().
                Replace("Ά", "Α").
                Replace("Έ", "Ε").
                Replace("Ί", "Ι").
                Replace("Ή", "Η").
                Replace("Ύ", "Υ").
                Replace("Ό", "Ο").
                Replace("Ώ", "Ω");
        }

        /// <summary>
        /// Becoming visible runs ResumeEvent. PauseEvent runs only on a change from visible to
        /// hidden, which _userVisibleHint tracks, so a page that was never shown is not reset.
        /// </summary>
        [Obsolete]
        public override bool UserVisibleHint
        {
            set
            {
                base.UserVisibleHint = value;

                if (base.UserVisibleHint)
                {
                    ResumeEvent();
                }
                else if (_userVisibleHint)
                {
                    PauseEvent();
                }

                _userVisibleHint = base.UserVisibleHint;
            }
        }

        /// <summary>
        /// Replaces the adapter's items with a query for the given catalog and no search text, and
        /// does nothing before the adapter exists. Setting _itemsAreLoaded stops ResumeEvent from
        /// reloading again for the ended request.
        /// </summary>
        public async void UpdateCatalogPrice(int newCatalogID)
        {
            if (_adapterInventory != null)
            {
                _itemsAreLoaded = true;
                _catalogID = newCatalogID;

                _adapterInventory.updateItems(await DatabaseHelper.dbAsync().QueryAsync<PdaItemsModel>(GetItemsQuery("")));
            }
        }

        /// <summary>
        /// Empty or whitespace text returns the list to this page's category items.
        /// </summary>
        public async void SearchView(string searchText)
        {
            if (_adapterInventory != null)
            {
                _searchText= searchText;
                _adapterInventory.updateItems(await DatabaseHelper.dbAsync().QueryAsync<PdaItemsModel>(GetItemsQuery(_searchText)));
            }
        }

        /// <summary>
        /// Runs when the page is hidden. It scrolls to the top and, if a search is active, clears
        /// the stored text and collapses the activity's search box; SetQuery uses submit false, so
        /// no new search is sent.
        /// </summary>
        private void PauseEvent()
        {
            if (_recyclerViewInventory != null)
            {
                _recyclerViewInventory.ScrollToPosition(0);
                if (_searchText != "")
                {
                    _searchText = "";
                    var searchMenuItem = _inventoryPreviewMain.optionsMenu.FindItem(Resource.Id.search);
                    var searchView = (AndroidX.AppCompat.Widget.SearchView)searchMenuItem.ActionView;
                    searchView.SetQuery("", false);
                    searchView.ClearFocus();
                    searchMenuItem.CollapseActionView();
                }
            }
        }

        /// <summary>
        /// Runs when the page becomes visible. When the category strip is shown, only this page's
        /// category is marked selected, and this page becomes the activity's selected fragment.
        /// </summary>
        private void ResumeEvent()
        {
            if (_inventoryPreviewMain.InventoryCategoryCells > 0 && _inventoryPreviewMain.inventoryCategoryPreview != null)
            {
                int MainGroupItemID = _inventoryPreviewMain.listData[_position].MainGroupItemID;
                foreach (PdaCategoriesModel value in _inventoryPreviewMain.listData)
                {
                    value.Selected = (value.MainGroupItemID == MainGroupItemID);
                }

                _inventoryPreviewMain.inventoryCategoryPreview.NotifyDataSetChanged();
            }

            _inventoryPreviewMain.selectedInventoryFragment = this;

            if (_pageIsLoaded)
            {
                //Check if the price list has changed
                if (_catalogID != _inventoryPreviewMain.CatalogID || (_inventoryPreviewMain.RequestHasEnded && !_itemsAreLoaded))
                {
                    // Reloads when the catalog differs from the one used for the query, or when
                    // the activity's request has ended since a load made before it.
                    UpdateCatalogPrice(_inventoryPreviewMain.CatalogID);
                }
            }
        }

        #endregion Methods
    }
}

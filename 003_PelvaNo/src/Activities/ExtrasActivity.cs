/*
 * Lets the user choose extras for one order item, then saves the choice as an order-content row.
 * OnCreate loads the item's extras with one of two SQL queries and can insert a header row before
 * each group. It restores earlier choices from JSON passed in the intent and binds the rows to an
 * adpExtras grid. The click handlers first let InitSpecialParameters apply the group rules, then
 * set each row's Checked state (0, 1 or 2), name, quantity and price in place. Header clicks move
 * a group's rows between _mItems and _mCollapsedItems. BtnAddExtra_Click checks required groups,
 * serializes the checked extras, totals their prices onto the retail price, updates or inserts the
 * OrderContentModel row, and closes with Result.Ok.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using CatchException = PelvaNo.Classes.CatchException;
using DefaultSpanSizeLookup = PelvaNo.Classes.DefaultSpanSizeLookup;
using DialogFlag = PelvaNo.Helpers.DialogFlag;
using QuestionDialogHelper = PelvaNo.Helpers.QuestionDialogHelper;
using SettingsManager = PelvaNo.Helpers.SettingsManager;
using ToastHelper = PelvaNo.Helpers.ToastHelper;
using Orientation = Android.Content.Res.Orientation;

using PelvaNo.Adapter;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Services;

namespace PelvaNo.Activities
{
    /// <summary>
    /// Because screen size and orientation changes are declared here, rotation does not recreate
    /// the activity. It calls OnConfigurationChanged instead, so the lists, the adapter and typed
    /// text survive a turn.
    /// </summary>
    [Activity(Label = "ExtrasActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]

    public class ExtrasActivity : Activities_Optimized.Connection
    {
        /// <summary>
        /// Toast color used by BtnAddExtra_Click when CheckPendingItems is on and the caller passed
        /// a kitchen quantity above zero; otherwise an empty color string is passed.
        /// </summary>
        private const string _kitchenQuantityColor = "#d90404";

        /// <summary>
        /// _mItems holds the visible rows in adapter order, including the synthetic header rows
        /// (IsGroupRow = 1), so every adapter position indexes into it. _mCollapsedItems holds the
        /// rows of collapsed groups. Both list objects are handed to adpExtras, and the handlers
        /// change them in place before calling the matching Notify* method.
        /// </summary>
        private List<PdaExtrasModel> _mItems, _mCollapsedItems;
        private adpExtras _adapter;
        private RecyclerView _recyclerViewExtras;

        /// <summary>
        /// In portrait, _txtExtraComments2 is the box the user sees and it mirrors into
        /// _txtExtraComments. Only _txtExtraComments is read when the order row is saved. _qntext
        /// holds the order quantity as text with a dot decimal separator.
        /// </summary>
        private AppCompatEditText _txtExtraComments, _txtExtraComments2, _qntext;
        private AppCompatButton _btnMinQnt, _btnPlusQnt, _btnAddExtra;

        /// <summary>
        /// Read once in OnCreate; it only decides the toast color after saving.
        /// </summary>
        private bool _checkPendingItems;
        /// <summary>
        /// Plays the bottom-dialog exit transition after finishing; any exception from either call
        /// is swallowed.
        /// </summary>
        public override void Finish()
        {
            try
            {
                base.Finish();
                OverridePendingTransition(Resource.Animation.bottomdialog_exit, Resource.Animation.bottomdialog_enter);
            }
            catch { }
        }

        /// <summary>
        /// After base.OnDestroy, drops the item list and disposes the RecyclerView and adapter
        /// wrappers so their native peers are released.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            _mItems = null;

            _recyclerViewExtras?.Dispose();
            _recyclerViewExtras = null;

            _adapter?.Dispose();
            _adapter = null;
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            // Passes the Java class's simple name to CatchException.UsedMemory on a low-memory
            // signal.
            CatchException.UsedMemory(Class.SimpleName);
        }

        public override void OnBackPressed()
        {
            // BtnAddExtra_Click and the action bar up arrow both call this to close the screen.
            base.OnBackPressed();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Registers this activity with AppActivityTracker each time it comes to the
            // foreground.
            AppActivityTracker.SetCurrentActivity(this);
        }

        /// <summary>
        /// The whole setup runs inside one try; any failure logs the exception and shows a toast,
        /// and the screen stays as far as it got.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Create your application here
                SetContentView(Resource.Layout.FragmentExtras);

                // The same extra is tested below with EndsWith(" "): a trailing space switches on
                // grouped mode. If the extra is missing, that call throws and control lands in the
                // catch.
                Title = Intent.GetStringExtra("mInventoryItemName");
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                _txtExtraComments = FindViewById<AppCompatEditText>(Resource.Id.txtExtraComments);
                _txtExtraComments2 = FindViewById<AppCompatEditText>(Resource.Id.txtExtraComments2);
                _qntext = FindViewById<AppCompatEditText>(Resource.Id.qntext);
                _btnMinQnt = FindViewById<AppCompatButton>(Resource.Id.btnMinQnt);
                _btnPlusQnt = FindViewById<AppCompatButton>(Resource.Id.btnPlusQnt);
                _btnAddExtra = FindViewById<AppCompatButton>(Resource.Id.btnAddExtra);
                _recyclerViewExtras = FindViewById<RecyclerView>(Resource.Id.recyclerViewExtras);

                // Defaults to false when the setting has never been stored.
                _checkPendingItems = SettingsManager.Get<bool>("CheckPendingItems", false);

                // Must run after both comment boxes are looked up, because it sets the visibility
                // of each one.
                InitCommentsVisibility();

                // Each edit in the portrait box is copied into _txtExtraComments, so the saved
                // comment is the same whichever box the user typed in.
                _txtExtraComments2.TextChanged += delegate (object sender, TextChangedEventArgs e)
                {
                    _txtExtraComments.Text = _txtExtraComments2.Text;
                };
                _btnMinQnt.Click += QntMin_Click;
                _btnPlusQnt.Click += QntPlus_Click;
                _btnAddExtra.Click += BtnAddExtra_Click;
                // Select-all on focus lets a typed number replace the current quantity instead of
                // being appended to it.
                _qntext.SetSelectAllOnFocus(true);
                // Runs after every edit to turn a leading "." or "-." into a parsable number.
                _qntext.AfterTextChanged += Qntext_TextChanged;

                var sql = "";
                // ExtrasNewMode picks the query. Both take two positional parameters, CatalogID
                // then the item's mInventoryItemID. Rows come ordered by GroupAA then AA. The
                // header loop below starts a new header whenever MainGroupItemName changes between
                // consecutive rows, so this order decides where headers fall.
                if (ExtrasNewMode)
                {
                    // New mode links extras through PdaLinkExtras2Model. The catalog-1 link row
                    // gives the base price, and an active link row for the current catalog
                    // overrides it for both ExtrasPrice and ExtrasRealPrice. Stock falls back to
                    // 9999 when ItemsStatusModel has no row, so extras without status stay
                    // selectable.
                    sql = $"select t1.*,COALESCE(t3.Price,t2.Price) as ExtrasPrice,COALESCE(t3.Price,t2.Price) as ExtrasRealPrice,COALESCE(t4.Stock,9999) as Stock " +
                            $"from PdaExtrasModel t1 " +
                            $"inner join PdaLinkExtras2Model t2 on t1.InventoryItemID=t2.ExtrasItemID and t2.CatalogID = 1 " +
                            $"left  join PdaLinkExtras2Model t3 on t2.ExtrasItemID=t3.ExtrasItemID and t2.InventoryItemID=t3.InventoryItemID and t3.Active=1 and t3.CatalogID=? " +
                            $"left join ItemsStatusModel t4 on t1.InventoryItemID=t4.InventoryItemID " +
                            $"where t2.InventoryItemID =? order by t1.GroupAA,t1.AA";
                }
                else
                {
                    // Old mode links through PdaLinkExtrasModel. A PdaPricesModel row for the
                    // current catalog overrides the extra's own ExtrasPrice and ExtrasRealPrice;
                    // otherwise the stored values stay. Stock defaults to 9999 as in the other
                    // query.
                    sql = $"select t1.*,COALESCE(t3.Price,t1.ExtrasPrice) as ExtrasPrice,COALESCE(t3.Price,t1.ExtrasRealPrice) as ExtrasRealPrice,COALESCE(t4.Stock,9999) as Stock from PdaExtrasModel t1 join PdaLinkExtrasModel t2 on t1.InventoryItemID=t2.ExtrasItemID left join PdaPricesModel t3 on t1.InventoryItemID=t3.InventoryItemID and t3.CatalogID=?  left join ItemsStatusModel t4 on t1.InventoryItemID=t4.InventoryItemID where t2.InventoryItemID =? order by t1.GroupAA,t1.AA";
                }

                // Grouped mode: a header row is inserted before each run of rows with the same
                // MainGroupItemName. For example, rows Sauce1, Sauce2 (group Sauces) and Cola
                // (group Drinks) become [Sauces header, Sauce1, Sauce2, Drinks header, Cola]. Each
                // header copies RequiredField from the first row of its group.
                if (Intent.GetStringExtra("mInventoryItemName").EndsWith(" "))
                {
                    string currentGroup = "";
                    var tempitems = DatabaseHelper.db().Query<PdaExtrasModel>(sql, CatalogID, Intent.GetIntExtra("mInventoryItemID", 0));

                    _mItems = new List<PdaExtrasModel>();
                    // _mCollapsedItems holds the items of collapsed groups. It starts empty, so every
                    // group opens expanded.
                    _mCollapsedItems = new List<PdaExtrasModel>();
                    foreach (PdaExtrasModel p in tempitems)
                    {
                        if (p.MainGroupItemName != currentGroup)
                        {
                            currentGroup = p.MainGroupItemName;
                            _mItems.Add(new PdaExtrasModel { IsGroupRow = 1, MainGroupItemName = currentGroup, RequiredField = p.RequiredField });
                        }
                        _mItems.Add(p);
                    }
                }
                else
                {
                    // Flat mode: the query result is used as is, with no header rows.
                    _mItems = DatabaseHelper.db().Query<PdaExtrasModel>(sql, CatalogID, Intent.GetIntExtra("mInventoryItemID", 0));
                    _mCollapsedItems = new List<PdaExtrasModel>();
                }
                //defaults για ποσότητα

                _mItems.Select(c =>
                {
                    c.Quantity = 1;
                    return c;
                }).ToList();

                // mExtraItemsNames must be a JSON array in the ExtraItemsAsJson shape that
                // BtnAddExtra_Click writes. Entries are matched to rows by ID, and a matched row
                // takes back its Checked state, display name, quantity and price. A null string
                // makes Deserialize throw into the catch.
                var _oldItems = JsonSerializer.Deserialize<List<ExtraItemsAsJson>>(Intent.GetStringExtra("mExtraItemsNames"));
                foreach (PdaExtrasModel item in _mItems)
                {
                    // If several entries share an ID, the first one wins.
                    var tempItem = _oldItems.Where(x => x.ID == item.InventoryItemID).FirstOrDefault();
                    if (tempItem != null)
                    {
                        item.Checked = tempItem.Checked;
                        item.ExtrasName = tempItem.Name;
                        item.Quantity = tempItem.Qnt;
                        item.ExtrasPrice = tempItem.Price;
                    }
                }

                // For items sold by weight, the quantity box starts with the passed item quantity.
                // ToString uses the current culture, so a comma is swapped for a dot to match the
                // invariant parsing elsewhere; 1,5 becomes 1.5.
                if (Intent.GetBooleanExtra("mWeight", false))
                {
                    _qntext.Text = Intent.GetDoubleExtra("mInventoryItemQuantity", 0).ToString().Replace(",", ".");
                }

                // Edit mode runs after the weight prefill, so its mQuantity wins if both flags are
                // set. It also restores the comment through the portrait box (which mirrors into
                // _txtExtraComments) and shows the restored choices as the subtitle.
                if (Intent.GetBooleanExtra("mExtraUpdate", false))
                {
                    _qntext.Text = Intent.GetDoubleExtra("mQuantity", 0).ToString().Replace(",", ".");
                    _txtExtraComments2.Text = Intent.GetStringExtra("mComments");

                    _btnAddExtra.Text = GetString(Resource.String.dialog_EditExtra);
                    SupportActionBar.Subtitle = string.Join(", ", _mItems.Where(x => x.Checked > 0).Select(x => x.ExtrasName));
                }

                var _extrasCellsPerLine = SettingsManager.Get<int>("ExtrasCellsPerLine", 1);
                var _extrasCellHeight = SettingsManager.Get<int>("ExtrasCellHeight", 0);
                var _extrasShowPrice = SettingsManager.Get<bool>("ExtrasShowPrice", false);

                // Row dividers are added only in the single-column layout.
                if (_extrasCellsPerLine == 1)
                {
                    var dividerItemDecoration = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
                    dividerItemDecoration.Drawable = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.line_divider);
                    _recyclerViewExtras.AddItemDecoration(dividerItemDecoration);
                }

                _recyclerViewExtras.HasFixedSize = true;
                // The span count comes straight from the ExtrasCellsPerLine setting (one cell a
                // line until a login sets it); GridLayoutManager needs a value of at least 1.
                var _layoutManager = new GridLayoutManager(this, _extrasCellsPerLine, LinearLayoutManager.Vertical, false);

                // The adapter gets the same two list objects that the handlers below change.
                _adapter = new adpExtras(_mItems, _mCollapsedItems, this, _extrasCellsPerLine, _extrasCellHeight, _extrasShowPrice);

                // The custom span lookup is set only in grouped mode, the only mode with header
                // rows.
                if (Intent.GetStringExtra("mInventoryItemName").EndsWith(" "))
                {
                    _layoutManager.SetSpanSizeLookup(new DefaultSpanSizeLookup(_extrasCellsPerLine, _adapter));
                }

                _recyclerViewExtras.SetLayoutManager(_layoutManager);
                _recyclerViewExtras.SetAdapter(_adapter);
                // With no animator, NotifyItemChanged redraws a row without a change animation.
                // Adapter_ItemParentClick switches the default animator on for expand and
                // collapse, and the other click handlers switch it off again.
                _recyclerViewExtras.SetItemAnimator(null);

                _adapter.ItemClick += Adapter_ItemClick;
                _adapter.ItemLongClick += Adapter_ItemLongClick;
                _adapter.ItemCheckBoxClick += Adapter_ItemCheckBoxClick;
                _adapter.ItemParentClick += Adapter_ItemParentClick;
            }
            catch (Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                Toast.MakeText(this, GetString(Resource.String.unknown_error), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Rotation arrives here instead of recreating the activity, so the comment box for the new
        /// orientation has to be chosen again.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (newConfig.Orientation == Orientation.Portrait || newConfig.Orientation == Orientation.Landscape)
            {
                InitCommentsVisibility();
            }
        }

        #region back button on actionbar
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The action bar up arrow behaves like the back button.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        /// <summary>
        /// Setting Text fires this handler again, but the new text ("0." or "-0.") no longer
        /// matches either test, so it does not loop. The cursor is moved to the end so typing
        /// continues after the zero.
        /// </summary>
        private void Qntext_TextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (_qntext.Text.Length == 1 && _qntext.Text == ".")
            {
                _qntext.Text = "0.";
                _qntext.SetSelection(_qntext.Text.Length);
            }
            else if (_qntext.Text.Length == 2 && _qntext.Text == "-.")
            {
                _qntext.Text = "-0.";
                _qntext.SetSelection(_qntext.Text.Length);
            }
        }

        /// <summary>
        /// An empty box or a lone "-" becomes 1. Otherwise the text is parsed with the invariant
        /// culture and raised by one: "2.5" gives 3.5, written back as "3.5" after any culture
        /// comma is replaced.
        /// </summary>
        private void QntPlus_Click(object sender, EventArgs e)
        {
            _qntext.Text = string.IsNullOrWhiteSpace(_qntext.Text) || _qntext.Text == "-" ? "1" : Convert.ToString(Convert.ToDecimal(_qntext.Text, CultureInfo.InvariantCulture) + 1).Replace(",", ".");
            _qntext.SetSelection(_qntext.Text.Length);
        }

        /// <summary>
        /// An empty box or "-" is first set to 1. After that, only a value of exactly 1 is left
        /// alone. Any other value drops by one, so "3" becomes "2", "0" becomes "-1", and "0.5"
        /// becomes "-0.5".
        /// </summary>
        private void QntMin_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_qntext.Text) || _qntext.Text == "-")
            {
                _qntext.Text = "1";
            }

            if (Convert.ToDecimal(_qntext.Text, CultureInfo.InvariantCulture) != 1)
                _qntext.Text = Convert.ToString(Convert.ToDecimal(_qntext.Text, CultureInfo.InvariantCulture) - 1).Replace(",", ".");

            _qntext.SetSelection(_qntext.Text.Length);
        }

        /// <summary>
        /// Portrait shows _txtExtraComments2 and makes _txtExtraComments Invisible, which still
        /// keeps its layout space. Landscape does the reverse but uses Gone, which frees the space.
        /// Any other orientation value leaves both as they are.
        /// </summary>
        private void InitCommentsVisibility()
        {
            var currentOrientation = Resources.Configuration.Orientation;
            if (currentOrientation == Orientation.Portrait)
            {
                _txtExtraComments2.Visibility = ViewStates.Visible;
                _txtExtraComments.Visibility = ViewStates.Invisible;
            }
            else if (currentOrientation == Orientation.Landscape)
            {
                _txtExtraComments.Visibility = ViewStates.Visible;
                _txtExtraComments2.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The order of steps matters. First, every required group must have a row with Checked ==
        /// 1; a row in the ΧΩΡΙΣ state (2) does not count. Then the collapsed rows are briefly
        /// appended to _mItems, so the JSON, the extras text and the price sum include them. They
        /// are removed again before the database write.
        /// </summary>
        private void BtnAddExtra_Click(object sender, EventArgs e)
        {
            // Grouping on MainGroupItemName gives one entry per required group; header rows are
            // left out by IsGroupRow == 0.
            var firstSelectionRequired = _mItems.Where(x => x.RequiredField && x.IsGroupRow == 0).GroupBy(c => new { c.MainGroupItemName }).Select(g => new PdaExtrasModel { MainGroupItemName = g.Key.MainGroupItemName }).ToList();
            // Expand and collapse always move a whole group, so a collapsed group's rows are all
            // in _mCollapsedItems and can be checked there alone.
            var collapsedSelectionRequired = _mCollapsedItems.Where(x => x.RequiredField && x.IsGroupRow == 0).GroupBy(c => new { c.MainGroupItemName }).Select(g => new PdaExtrasModel { MainGroupItemName = g.Key.MainGroupItemName }).ToList();

            foreach (PdaExtrasModel f in firstSelectionRequired)
            {
                if (!_mItems.Any(x => x.Checked == 1 && x.MainGroupItemName == f.MainGroupItemName))
                {
                    ToastHelper.Show(this, GetString(Resource.String.errorSelectExtra), "");
                    return;
                }
            }
            foreach (PdaExtrasModel f in collapsedSelectionRequired)
            {
                if (!_mCollapsedItems.Any(x => x.Checked == 1 && x.MainGroupItemName == f.MainGroupItemName))
                {
                    ToastHelper.Show(this, GetString(Resource.String.errorSelectExtra), "");
                    return;
                }
            }

            // Paired with the removal loop further down; both must stay, or the adapter's rows
            // stop matching _mItems.
            foreach (PdaExtrasModel o in _mCollapsedItems)
            {
                _mItems.Add(o);
            }

            List<ExtraItemsAsJson> _extraItemsToJson = new List<ExtraItemsAsJson>();
            // Sorting by GroupAA then AA puts the JSON back in query order, whatever groups were
            // collapsed. Checked > 0 keeps both selected rows and ΧΩΡΙΣ rows.
            foreach (PdaExtrasModel item in _mItems.OrderBy(x => x.GroupAA).ThenBy(x => x.AA))
            {
                if (item.Checked > 0)
                {
                    _extraItemsToJson.Add(new ExtraItemsAsJson
                    {
                        ID = item.InventoryItemID,
                        Name = item.ExtrasName,
                        RealName = item.ExtrasRealName,
                        Price = item.ExtrasPrice,
                        Qnt = item.Quantity,
                        CatID = item.MainGroupItemID,
                        Checked = item.Checked
                    });
                }
            }
            // This string is stored as ExtraItemsNames and later comes back through
            // mExtraItemsNames, which OnCreate uses to restore these choices.
            var jsonString = JsonSerializer.Serialize(_extraItemsToJson);

            // An empty or lone "-" quantity is saved as 1.
            if (string.IsNullOrWhiteSpace(_qntext.Text) || _qntext.Text == "-")
            {
                _qntext.Text = "1";
            }
            //Computing data
            decimal quantity = Convert.ToDecimal(_qntext.Text, CultureInfo.InvariantCulture);
            // The retail and VAT values arrive as doubles and are converted to decimal for the
            // price sums.
            decimal retailprice = Convert.ToDecimal(Intent.GetDoubleExtra("mRetailPrice", 0));
            decimal vatValue = Convert.ToDecimal(Intent.GetDoubleExtra("mVatValue", 0));

            // Names follow _mItems order, so rows from collapsed groups come last. A non-blank
            // comment is appended after a comma; for example "Cheese", "ΧΩΡΙΣ Onion" and "well
            // done" give "Cheese, ΧΩΡΙΣ Onion, well done".
            string extras = string.Join(", ", _mItems.Where(x => x.Checked > 0).Select(x => x.ExtrasName));

            if (!string.IsNullOrWhiteSpace(_txtExtraComments.Text))
            {
                string divider = string.IsNullOrWhiteSpace(extras) ? "" : ", ";
                extras = extras + divider + _txtExtraComments.Text;
            }

            // Per-unit extras price: the sum of Quantity × ExtrasPrice over the checked rows. For
            // example, Cheese at qty 2 × 0.50 gives 1.00, and ΧΩΡΙΣ Onion at -1 × 0 gives 0, so
            // extrasprice is 1.00. With a retail price of 5.00, totalextrasprice is 6.00, which is
            // not yet multiplied by the order quantity.
            decimal extrasprice = _mItems.Where(x => x.Checked > 0).Sum(x => x.Quantity * x.ExtrasPrice);
            decimal totalextrasprice = extrasprice + retailprice;
            // Takes the collapsed rows back out so _mItems again matches the rows the adapter
            // shows.
            foreach (PdaExtrasModel m in _mCollapsedItems)
            {
                _mItems.Remove(m);
            }

            //update or insert
            if (Intent.GetBooleanExtra("mExtraUpdate", false))
            {
                // Edit mode reloads the stored row by mID and rewrites only the comment, quantity,
                // prices, extras text and JSON. RealPrice, VatValue and the item's identity keep
                // their stored values.
                int id = Intent.GetIntExtra("mID", 0);
                var tempOrderContent = DatabaseHelper.db().Table<OrderContentModel>().Where(x => x.id == id).FirstOrDefault();

                tempOrderContent.IsExtra = true;
                tempOrderContent.Comments = _txtExtraComments.Text;
                tempOrderContent.Quantity = quantity;
                tempOrderContent.Price = totalextrasprice;
                tempOrderContent.DiscountPrice = totalextrasprice;
                tempOrderContent.ExtrasPrice = extrasprice;
                tempOrderContent.Extras = extras;
                tempOrderContent.ExtraItemsNames = jsonString;
                DatabaseHelper.db().Update(tempOrderContent);
            }
            else
            {
                //Passing data to orders database
                OrderContentModel orderContent = new OrderContentModel
                {
                    MainGroupItemID = Intent.GetIntExtra("mMainGroupItemID", 0),
                    InventoryItemID = Intent.GetIntExtra("mInventoryItemID", 0),
                    Name = Intent.GetStringExtra("mInventoryItemName"),
                    Code = Intent.GetStringExtra("mCode"),
                    Quantity = quantity,
                    Price = totalextrasprice,
                    DiscountPrice = totalextrasprice,
                    ExtrasPrice = extrasprice,
                    RealPrice = retailprice,
                    Extras = extras,
                    IsExtra = true,
                    VatValue = vatValue,
                    FiscalMainGroupItemID = Intent.GetIntExtra("mFiscalMainGroupItemID", 0),
                    FiscalMainGroupItemCode = Intent.GetIntExtra("mFiscalMainGroupItemCode", 0),
                    Comments = _txtExtraComments.Text,
                    MainGroupItemName = Intent.GetStringExtra("mMainGroupItemName"),
                    TableName = MyTableName,
                    ExtraItemsNames = jsonString,
                    Post = Intent.GetIntExtra("mPost", 0),
                    VatCodeID = Intent.GetIntExtra("mVatCodeID", 0),
                    CatalogID = Intent.GetIntExtra("mCatalogID", 0),
                    CatalogName = Intent.GetStringExtra("mCatalogName"),
                    Family = Intent.GetIntExtra("mFamily", 0),
                    ServingOrder = Intent.GetIntExtra("mServingOrder", 0),
                };
                // New mode inserts a full row built from the intent extras, with Price and
                // DiscountPrice both starting at the item-plus-extras total.
                DatabaseHelper.db().Insert(orderContent);
            }

            // The result is set before OnBackPressed closes the screen, so the caller sees
            // Result.Ok.
            var intent = new Intent();
            SetResult(Result.Ok, intent);
            OnBackPressed();

            // The toast is shown after closing and still uses this activity as its context.
            if (_checkPendingItems && Convert.ToDecimal(Intent.GetDoubleExtra("mKitchenQuantity", 0)) > 0)
            {
                ToastHelper.Show(this, GetString(Resource.String.succesAddOrder) + " " + Intent.GetStringExtra("mInventoryItemName"), _kitchenQuantityColor);
            }
            else
            {
                ToastHelper.Show(this, GetString(Resource.String.succesAddOrder) + " " + Intent.GetStringExtra("mInventoryItemName"), "");
            }
        }

        /// <summary>
        /// A header tap toggles its group. _itemCount counts the group's visible rows minus the
        /// header itself, so 0 means the group is collapsed. For example, a header at position 4
        /// with three visible rows gives _itemCount 3. Collapse then removes positions 7, 6 and 5,
        /// always from the bottom so the positions still to remove do not shift.
        /// </summary>
        private void Adapter_ItemParentClick(object sender, adpExtrasPreviewParentClickEventArgs e)
        {
            // The animator is turned on only here, so expand and collapse animate and plain check
            // toggles do not.
            if (_recyclerViewExtras.GetItemAnimator() == null)
            {
                _recyclerViewExtras.SetItemAnimator(new DefaultItemAnimator());
            }

            var _arrowImageView = e.ImageViewArrow;

            var _position = e.Position;
            string _mainGroupItemName = _mItems[_position].MainGroupItemName;
            int _itemCount = _mItems.Where(x => x.MainGroupItemName == _mainGroupItemName).Count() -1;
            int _collapsedCount = _mCollapsedItems.Where(x => x.MainGroupItemName == _mainGroupItemName).Count() ;

            if (_itemCount == 0)
            {
                // Arrow rotation 0 marks an expanded group and 180 a collapsed one.
                _arrowImageView.Animate().Rotation(0).Start();
                // Expand. The last remaining group item in _mCollapsedItems goes to the next slot below
                // the header. Collapse stored items in reverse order, so this restores the
                // original order. For example, collapsing A,B,C stores C,B,A, and expanding
                // re-inserts A, then B, then C.
                while (_itemCount < _collapsedCount)
                {
                    _itemCount++;
                    // With the header at 4, the restored rows go to 5, 6 and 7 in turn.
                    int _nextPosition = _itemCount + _position;
                    var item = _mCollapsedItems.Where(x => x.MainGroupItemName == _mainGroupItemName).LastOrDefault();
                    _mItems.Insert(_nextPosition, item);
                    _mCollapsedItems.Remove(item); //move from invisible list to visible list

                    _adapter.NotifyItemInserted(_nextPosition);
                }
            }
            else
            {
                _arrowImageView.Animate().Rotation(180).Start();
                while (_itemCount > 0)
                {
                    int _lastPosition = _itemCount + _position;
                    var item = _mItems[_lastPosition];
                    _mCollapsedItems.Add(item);
                    _mItems.Remove(item);//move from visible list to invisible list

                    // Each removal is reported at its own position, so the adapter's count stays
                    // in step with _mItems.
                    _adapter.NotifyItemRemoved(_lastPosition);

                    _itemCount--;
                }
            }
        }

        /// <summary>
        /// A tap cycles Checked from 0 (off) to 1 (selected, real name and price), then to 2 (ΧΩΡΙΣ
        /// name, quantity -1, price 0), then back to 0. InitSpecialParameters runs first and can
        /// change which branch applies. In restricted groups it turns a Checked of 1 or 2 into 2,
        /// so the next tap clears it. For an included unchecked row it sets 1, so the first tap
        /// yields ΧΩΡΙΣ.
        /// </summary>
        private void Adapter_ItemClick(object sender, adpExtrasPreviewClickEventArgs e)
        {
            _recyclerViewExtras.SetItemAnimator(null);

            var _position = e.Position;
            var _item = _mItems[_position];
            // Rows with no stock ignore taps; rows without a status record carry the query's 9999
            // and stay selectable.
            if (_item.Stock <= 0) return;
            if (!InitSpecialParameters(_position, _item)) return;

            if (_item.Checked == 0)
            {
                _item.ExtrasName = _item.ExtrasRealName;
                _item.Quantity = 1;
                _item.ExtrasPrice = _item.ExtrasRealPrice;
                _item.Checked = 1;
            }
            else if (_item.Checked == 1)
            {
                _item.ExtrasName = "ΧΩΡΙΣ " + _item.ExtrasRealName;
                _item.Quantity = -1;
                _item.ExtrasPrice = 0;
                _item.Checked = 2;
            }
            else
            {
                _item.ExtrasName = _item.ExtrasRealName;
                _item.Quantity = 1;
                _item.ExtrasPrice = _item.ExtrasRealPrice;
                _item.Checked = 0;
            }

            _adapter.NotifyItemChanged(_position);
            // The subtitle lists the names of every visible checked row, ΧΩΡΙΣ rows included.
            SupportActionBar.Subtitle = string.Join(", ", _mItems.Where(x => x.Checked > 0).Select(x => x.ExtrasName));
        }

        /// <summary>
        /// A long press vibrates and opens the modifier dialog. The group rules run only when a
        /// choice is confirmed there.
        /// </summary>
        private void Adapter_ItemLongClick(object sender, adpExtrasPreviewClickEventArgs e)
        {
            _recyclerViewExtras.SetItemAnimator(null);
            var _position = e.Position;
            var _item = _mItems[_position];
            if (_item.Stock <= 0) return;

            VibrationHelper.Vibrate();
            ExtrasMoreOptions(_position, _item);
        }

        /// <summary>
        /// The checkbox is a plain on/off toggle that always ends with the real name, quantity 1
        /// and the real price. For example, an included unchecked row gets 1 from
        /// InitSpecialParameters, and wasChecked (false) also gives 1. A checked restricted row is
        /// set to 2 by the rules, and wasChecked (true) then clears it to 0.
        /// </summary>
        private void Adapter_ItemCheckBoxClick(object sender, adpExtrasPreviewClickEventArgs e)
        {
            _recyclerViewExtras.SetItemAnimator(null);
            var _position = e.Position;
            var _item = _mItems[_position];
            // The state before the group rules run decides the toggle (they may preset Checked).
            bool wasChecked = _item.Checked > 0;
            // When a tap is refused, the row is redrawn from the model, which has not changed, so
            // the checkbox goes back to the stored state.
            if (_item.Stock <= 0 || !InitSpecialParameters(_position, _item))
            {
                _adapter.NotifyItemChanged(_position);
                SupportActionBar.Subtitle = string.Join(", ", _mItems.Where(x => x.Checked > 0).Select(x => x.ExtrasName));
                return;
            }

            _item.ExtrasName = _item.ExtrasRealName;
            _item.Quantity = 1;
            _item.ExtrasPrice = _item.ExtrasRealPrice;
            _item.Checked = wasChecked ? 0 : 1;

            _adapter.NotifyItemChanged(_position);
            SupportActionBar.Subtitle = string.Join(", ", _mItems.Where(x => x.Checked > 0).Select(x => x.ExtrasName));
        }

        /// <summary>
        /// The chosen dialog index picks either the modifier row or the matching fixed name. The
        /// switch order must stay aligned with modifierNames.
        /// </summary>
        private async void ExtrasMoreOptions(int position, PdaExtrasModel item)
        {
            var db = DatabaseHelper.dbAsync();

            var modifiers = await db.Table<PdaModifiersModel>().ToListAsync();
            var modifierNames = new string[] { "ΜΕ", "ΧΩΡΙΣ", "ΠΟΛΥ", "ΛΙΓΟ", "ΔΙΠΛΟ", "ΤΡΙΠΛΟ", "ΜΟΝΟ" };
            modifiers.Clear();

            // Runs when the user confirms a choice. The group rules are checked again at that
            // moment, and each case then overwrites Checked, so the rules here matter mainly for
            // clearing other rows in single-selection groups. An index outside 0–6 matches no
            // case, which leaves only the rules' changes.
            EventHandler<DialogClickEventArgs> handlerExtrasMoreOptions = delegate (object s, DialogClickEventArgs e)
            {
                try
                {
                    if (!InitSpecialParameters(position, item)) return;

                    int index = Convert.ToInt32(QuestionDialogHelper.MainValue);
                    if (modifiers.Count > 0)
                    {
                        var result = modifiers[index];
                        item.ExtrasName = result.AffectsName ? result.Name + " " + item.ExtrasRealName : item.ExtrasRealName;
                        item.Quantity = result.Quantity;
                        item.ExtrasPrice = result.AffectsPrice ? item.ExtrasRealPrice * result.PriceFactor + result.ExtraPrice : item.ExtrasRealPrice;
                        item.Checked = result.Quantity < 0 ? 2 : 1;
                    }
                    else
                    {
                        switch (index)
                        {
                            //με...
                            case 0:
                                item.ExtrasName = "ΜΕ " + item.ExtrasRealName;
                                item.Quantity = 1;
                                item.ExtrasPrice = item.ExtrasRealPrice;
                                item.Checked = 1;
                                break;
                            //χωρίς...
                            case 1:
                                // Same ΧΩΡΙΣ state that a second tap gives: quantity -1 and price
                                // 0, so it adds nothing to the extras price.
                                item.ExtrasName = "ΧΩΡΙΣ " + item.ExtrasRealName;
                                item.Quantity = -1;
                                item.ExtrasPrice = 0;
                                item.Checked = 2;
                                break;
                            //πολύ...
                            case 2:
                                item.ExtrasName = "ΠΟΛΥ " + item.ExtrasRealName;
                                item.Quantity = 1;
                                item.ExtrasPrice = item.ExtrasRealPrice;
                                item.Checked = 1;
                                break;
                            //λίγο/καθόλου/χαμηλό..
                            case 3:
                                item.ExtrasName = "ΛΙΓΟ " + item.ExtrasRealName;
                                item.Quantity = 1;
                                item.ExtrasPrice = item.ExtrasRealPrice;
                                item.Checked = 1;
                                break;
                            //διπλό...
                            case 4:
                                // Quantity 2 doubles this row's share of the extras price in
                                // BtnAddExtra_Click: 0.50 counts as 1.00.
                                item.ExtrasName = "ΔΙΠΛΟ " + item.ExtrasRealName;
                                item.Quantity = 2;
                                item.ExtrasPrice = item.ExtrasRealPrice;
                                item.Checked = 1;
                                break;
                            //τριπλό...
                            case 5:
                                // Quantity 3 triples the row's share: 0.50 counts as 1.50.
                                item.ExtrasName = "ΤΡΙΠΛΟ " + item.ExtrasRealName;
                                item.Quantity = 3;
                                item.ExtrasPrice = item.ExtrasRealPrice;
                                item.Checked = 1;
                                break;
                            //μόνο...
                            case 6:
                                item.ExtrasName = "ΜΟΝΟ " + item.ExtrasRealName;
                                item.Quantity = 1;
                                item.ExtrasPrice = item.ExtrasRealPrice;
                                item.Checked = 1;
                                break;
                        }
                    }
                    _adapter.NotifyItemChanged(position);
                    SupportActionBar.Subtitle = string.Join(", ", _mItems.Where(x => x.Checked > 0).Select(x => x.ExtrasName));
                }
                catch (Exception ex)
                {
                    CatchException.LogFile(Class.SimpleName, ex);
                    // The toast shows the full exception text.
                    Toast.MakeText(this, Convert.ToString(ex), ToastLength.Short).Show();
                }
            };

            // The dialog's names are listed in the same order as the handler's cases, so picking
            // entry i applies case i.
            QuestionDialogHelper.Show(this, GetString(Resource.String.ExtraHeader), "", GetString(Resource.String.MessageSelect), GetString(Resource.String.Cancel),
                       null,
                       handlerExtrasMoreOptions,
                       null,
                       null,
                       DialogFlag.SelectSituation, 0, modifiers.Count > 0 ? modifiers.Select(x => x.Name).ToArray() : modifierNames, true);
        }

        /// <summary>
        /// Applies the group rules before a row changes and returns false only to refuse the
        /// change. For example, with MaxItemSelection 2 and two rows already checked (ΧΩΡΙΣ rows
        /// count too), tapping a third unchecked row shows the max-selection toast and returns
        /// false.
        /// </summary>
        private bool InitSpecialParameters(int position, PdaExtrasModel item)
        {
            // The query is deferred and runs again each time it is enumerated, so Count() and the
            // loop below both see the current Checked values.
            var checkedItems = _mItems.Where(x => x.MainGroupItemName == item.MainGroupItemName && x.Checked > 0);
            if (item.Checked == 0 && item.MaxItemSelection > 0 && item.MaxItemSelection <= checkedItems.Count())
            {
                ToastHelper.Show(this, GetString(Resource.String.maxSelectionError) + item.MaxItemSelection.ToString() + GetString(Resource.String.maxSelectionError2), "");
                return false;
            }

            // In a single-selection group, every other checked row is reset to its real name,
            // quantity 1, price 0 state. Only rows that currently have a view holder are notified.
            if (!item.MultipleSelection)
            {
                foreach (PdaExtrasModel p in checkedItems)
                {
                    if (p == item) continue;

                    p.ExtrasName = p.ExtrasRealName;
                    p.Quantity = 1;
                    p.ExtrasPrice = p.ExtrasRealPrice;
                    p.Checked = 0;

                    var pos = _mItems.IndexOf(p);
                    var viewHolder = _recyclerViewExtras.FindViewHolderForAdapterPosition(pos) as adpExtrasPreviewViewHolder;
                    if (viewHolder != null)
                    {
                        _adapter.NotifyItemChanged(pos);
                    }
                }
            }

            // For restricted or included rows that are already checked, Checked becomes 2. Callers
            // treat 2 as the step just before clearing: ItemClick resets it to 0, and
            // CheckBoxClick clears it because wasChecked was true.
            if (item.RequiredField || !item.MultipleSelection || item.MaxItemSelection > 0 || item.IsIncluded)
            {
                if (item.Checked != 0)
                {
                    item.Checked = 2;
                    return true;
                }
            }

            // An included row that is unchecked is preset to 1. ItemClick then moves it on to the
            // ΧΩΡΙΣ state.
            if (item.IsIncluded && item.Checked == 0)
            {
                item.Checked = 1;
                return true;
            }

            // No rule applied; the row is left for the caller to change.
            return true;
        }
    }
}

/*
 * Shows the items of an inventory screen, either as a single-column list or as a multi-column grid
 * chosen by the cells-per-line value. OnBindViewHolder stores the bound model in the view holder,
 * picks the row background, and writes the name, the price and the stock strike-through. Taps,
 * long presses and the extras button each raise an event. Its arguments carry the model captured
 * at bind time as well as the current position. The item list is shared with the caller and
 * refilled in place by updateItems.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using PelvaNo.Widgets;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using PelvaNo.Models;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
    using Activities;

    public class adpInventory : RecyclerView.Adapter
    {
        public event EventHandler<adpInventoryPreviewClickEventArgs> ItemClick;
        public event EventHandler<adpInventoryPreviewClickEventArgs> ItemLongClick;
        public event EventHandler<adpInventoryPreviewClickEventArgs> ItemExtrasClick;

        /// <summary>
        /// List shared with the caller; updateItems clears and refills this same instance.
        /// </summary>
        private readonly List<PdaItemsModel> _mItemsInventory;
        private readonly InventoryActivity _inventoryPreviewMain;
        private readonly int _cellsPerLine;
        private readonly int _cellHeight;
        private readonly bool _showPrice;

        public adpInventory(List<PdaItemsModel> mItemsInventory, InventoryActivity context, int cellsPerLine, int cellHeight, bool showPrice)
        {
            _mItemsInventory = mItemsInventory;
            _inventoryPreviewMain = context;
            _cellsPerLine = cellsPerLine;
            _cellHeight = cellHeight;
            _showPrice = showPrice;
        }

        /// <summary>
        /// Copies newItems into the existing list and redraws every row. Passing the adapter's own
        /// list leaves it empty, since it is cleared first.
        /// </summary>
        public void updateItems(List<PdaItemsModel> newItems)
        {
            _mItemsInventory.Clear();
            _mItemsInventory.AddRange(newItems);

            NotifyDataSetChanged();
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // A value of 1 selects the list layout; any other value selects item_inventory_type2.
            var itemCellType = _cellsPerLine == 1
                ? Resource.Layout.item_inventory
                : Resource.Layout.item_inventory_type2;

            var vh = new adpInventoryPreviewViewHolder(LayoutInflater.From(parent.Context).Inflate(itemCellType, parent, false), OnClick, OnLongClick, OnExtrasClick);

            // In the grid layout, _showPrice hides or shows the extras button and the price
            // together, and _cellHeight sets how many text lines the name takes.
            if (_cellsPerLine > 1)
            {
                vh.ExtraBtn.Visibility = _showPrice ? ViewStates.Visible : ViewStates.Gone;
                vh.txtInventoryPrice.Visibility = _showPrice ? ViewStates.Visible : ViewStates.Gone;
                vh.txtInventoryName.SetLines(_cellHeight);
            }

            return vh;
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpInventoryPreviewViewHolder h)
            {

                var itemInventory = _mItemsInventory[position];

                // Storing the model here lets click arguments carry the item itself, because
                // recycled holders are bound again each time they show another item.
                h.BindData(itemInventory);

                // A non-zero item Color wins. Otherwise single-column rows stripe by position,
                // with odd rows (1, 3, 5…) taking bg_alt.
                if (itemInventory.Color != 0)
                {
                    SetColor(h.inventoryLayout, itemInventory.Color);
                }
                else if (_cellsPerLine == 1 && position % 2 != 0)
                {
                    h.inventoryLayout.SetBackgroundResource(Resource.Drawable.bg_alt);
                }
                else
                {
                    h.inventoryLayout.SetBackgroundResource(Resource.Drawable.bg);
                }

                // Stock from 1 to 49 is added in brackets after a non-breaking space, so the count
                // stays on the same line as the name: Stock 7 on "Tea" gives "Tea (7)".
                var itemName = itemInventory.Stock > 0 && itemInventory.Stock < 50 ? $"{itemInventory.InventoryItemName}\u00A0({itemInventory.Stock})" : itemInventory.InventoryItemName;

                h.txtInventoryName.Text = itemName;
                // The unit price is shown with two decimals, so 2.5 becomes 2.50 under the current
                // culture.
                h.txtInventoryPrice.Text = $"{itemInventory.InventoryItemPrice:n2}";

                // Only the strike-through flag is set or cleared; the text's other paint flags stay.
                if (itemInventory.Stock <= 0)
                    h.txtInventoryName.PaintFlags = h.txtInventoryPrice.PaintFlags |= PaintFlags.StrikeThruText;
                else
                    h.txtInventoryName.PaintFlags = h.txtInventoryPrice.PaintFlags &= ~PaintFlags.StrikeThruText;
            }
        }

        /// <summary>
        /// Uses the item colour as the normal background and the inverted_text_color resource while
        /// pressed. The pressed state must be added before the empty catch-all state set, which
        /// matches any state.
        /// </summary>
        private void SetColor(ConstraintLayout layout, int color)
        {
            using (StateListDrawable stateDrawable = new StateListDrawable())
            {
                using (ColorDrawable colorDrawable = new ColorDrawable(new Color(color)))
                {
                    stateDrawable.AddState(new[] { Android.Resource.Attribute.StatePressed }, ContextCompat.GetDrawable(_inventoryPreviewMain, Resource.Color.inverted_text_color));
                    stateDrawable.AddState(Array.Empty<int>(), colorDrawable);

                    layout.Background = stateDrawable;
                }
            }
        }

        private void OnClick(adpInventoryPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);
        private void OnLongClick(adpInventoryPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);
        private void OnExtrasClick(adpInventoryPreviewClickEventArgs args) => ItemExtrasClick?.Invoke(this, args);

        public override int ItemCount => _mItemsInventory.Count;
    }

    public class adpInventoryPreviewViewHolder : ViewHolder
    {
        public AppCompatTextView txtInventoryName;
        public AppCompatTextView txtInventoryPrice;
        public AppCompatButton ExtraBtn;
        public CardView cardview;
        public ConstraintLayout inventoryLayout;

        /// <summary>
        /// Model last passed to BindData; it is null until the holder is first bound.
        /// </summary>
        PdaItemsModel _currentItem { get; set; }

        public adpInventoryPreviewViewHolder(View itemView,Action<adpInventoryPreviewClickEventArgs> clickListener,Action<adpInventoryPreviewClickEventArgs> longClickListener, Action<adpInventoryPreviewClickEventArgs> extrasClickListener) : base(itemView)
        {
            txtInventoryName = itemView.FindViewById<AppCompatTextView>(Resource.Id.txtInventoryName);
            txtInventoryPrice = itemView.FindViewById<AppCompatTextView>(Resource.Id.txtInventoryPrice);
            ExtraBtn = itemView.FindViewById<AppCompatButton>(Resource.Id.btnMakeExtra);
            cardview = itemView.FindViewById<CardView>(Resource.Id.mainViewGroup);
            inventoryLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.mainlayout);

            // The item and position are read when the tap happens, so they reflect the current
            // binding. The position can be -1 (RecyclerView.NoPosition) while the row is being
            // removed.
            inventoryLayout.Click += (sender, e) => clickListener(new adpInventoryPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition, Item = _currentItem });
            inventoryLayout.LongClick+= (sender, e) => longClickListener(new adpInventoryPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition, Item = _currentItem });
            ExtraBtn.Click+= (sender, e) => extrasClickListener(new adpInventoryPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition, Item = _currentItem });
        }

        public void BindData(PdaItemsModel item)
        {
            _currentItem = item;
        }
    }

    public class adpInventoryPreviewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
        public PdaItemsModel Item { get; set; }
    }
}

/*
 * Shows the open table's order lines in a RecyclerView and reports taps and long taps by row
 * position. The table screen hands over its own list, at construction and again through
 * updateTableItems, which swaps the reference and redraws every row. Each view holder sends its
 * row's click and long click to the adapter, which raises ItemClick or ItemLongClick. A bound row
 * shows the selected quantity, which is blank at zero, the quantity, the name with its extras,
 * struck through when paid, and the line total.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Models;
using PelvaNo.Activities_Optimized;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
    /// <summary>
    /// Lists the lines of the open table (selected quantity, quantity, name with extras, value) for
    /// the table screen.
    /// </summary>
    public class adpTableItems : RecyclerView.Adapter
    {
        public event EventHandler<adpTableItemsClickEventArgs> ItemClick;
        public event EventHandler<adpTableItemsClickEventArgs> ItemLongClick;
        private List<TableItemsMobileModel> _mItems;

        public adpTableItems(List<TableItemsMobileModel> mItems, TableActivity context)
        {
            // Kept by reference; the events report positions into this same list.
            _mItems = mItems;
        }

        /// <summary>
        /// Keeps the caller's list itself, so e.Position indexes the table screen's list.
        /// </summary>
        public void updateTableItems(List<TableItemsMobileModel> newItems)
        {
            // Null becomes an empty list, so ItemCount and binding never meet a null list.
            _mItems = newItems ?? new List<TableItemsMobileModel>();

            // Every row is rebound, since the adapter cannot tell which lines changed.
            NotifyDataSetChanged();
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = new adpTableItemsViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_table_items, parent, false), OnClick, OnLongClick);
            // The background is set once per holder here rather than on each bind.
            vh.ItemView.SetBackgroundResource(Resource.Drawable.bg);
            return vh;
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpTableItemsViewHolder h)
            {
                var item = _mItems[position];

                // The selected part shows only while something of the line is selected.
                h.txtSelectedQuantity.Text = item.SelectedQuantity > 0 ? $"{item.SelectedQuantity:0.###}" : "";
                // The 0.### format prints up to three decimals and drops trailing zeros: 2 shows
                // as "2", 1.5 as "1.5", 0.3333 as "0.333".
                h.txtQuantity.Text = $"{item.Quantity:0.###}";
                // For example, Name "Coffee" with Extras "sugar" shows "Coffee (sugar)", while
                // empty or blank extras show only the name. The paint flags below are set in both
                // cases because holders are recycled, and assigning replaces every flag, so an
                // unpaid line loses a strike-through left by an earlier row.
                h.txtDescription.Text = string.IsNullOrWhiteSpace(item.Extras) ? item.Name : item.Name + " (" + item.Extras + ")";
                // A paid line stays listed but struck through; a treat has a price of zero.
                h.txtDescription.PaintFlags = item.IsPaid ? PaintFlags.StrikeThruText : PaintFlags.AntiAlias;
                // Line total is Quantity times DiscountPrice in the current culture's currency
                // format with two decimals, so 3 × 2.5 shows as 7.50 with that culture's symbol.
                h.txtPrice.Text = $"{item.Quantity * item.DiscountPrice:c2}";
            }
        }

        private void OnClick(adpTableItemsClickEventArgs args) => ItemClick?.Invoke(this, args);
        private void OnLongClick(adpTableItemsClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        public override int ItemCount => _mItems.Count;
    }

    public class adpTableItemsViewHolder : ViewHolder
    {
        public AppCompatTextView txtSelectedQuantity;
        public AppCompatTextView txtQuantity;
        public AppCompatTextView txtDescription;
        public AppCompatTextView txtPrice;

        public adpTableItemsViewHolder(View itemView, Action<adpTableItemsClickEventArgs> clickListener, Action<adpTableItemsClickEventArgs> longClickListener) : base(itemView)
        {
            txtSelectedQuantity = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtSelectedQuantity);
            txtQuantity = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtQuantity);
            txtDescription = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtDescription);
            txtPrice = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtPrice);

            // Both the click and the long click read the position at the moment of the gesture, so
            // it can be -1 if the row is unbound.
            itemView.Click += (sender, e) => clickListener(new adpTableItemsClickEventArgs { Position = BindingAdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new adpTableItemsClickEventArgs { Position = BindingAdapterPosition });
        }
    }

    public class adpTableItemsClickEventArgs : EventArgs
    {
        public int Position { get; set; }
    }
}

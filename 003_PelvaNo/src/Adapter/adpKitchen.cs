/*
 * Lists a table's kitchen items with their name, quantity and kitchen time, using one layout for
 * all rows. Each bind stores the model in the view holder, so a tap raises ItemClick with the item
 * itself and not only its position. The list is shared with the caller. updateKitchenItems refills
 * it and redraws, while RemoveAt only edits it.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using PelvaNo.Widgets;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Models;
using PelvaNo.Activities_Optimized;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
    public class adpKitchen : RecyclerView.Adapter
    {
        public event EventHandler<adpKitchenPreviewClickEventArgs> ItemClick;
        public event EventHandler<adpKitchenPreviewClickEventArgs> ItemLongClick;
        private readonly List<TableItemsMobileModel> _mItems;
        private readonly TableActivity _context;

        public adpKitchen(List<TableItemsMobileModel> mItems, TableActivity context)
        {
            _mItems = mItems;
            _context = context;
        }

        /// <summary>
        /// Passing the adapter's own list leaves it empty, since it is cleared before the copy.
        /// </summary>
        public void updateKitchenItems(List<TableItemsMobileModel> newItems)
        {
            _mItems.Clear();
            _mItems.AddRange(newItems);

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Raises no change notification, so the caller must tell the adapter about the removal
        /// (for example with NotifyItemRemoved) before the list is drawn again.
        /// </summary>
        public void RemoveAt(int position)
        {
            _mItems.RemoveAt(position);
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemCellType = Resource.Layout.item_kitchenupdate;

            var vh = new adpKitchenPreviewViewHolder(LayoutInflater.From(parent.Context).Inflate(itemCellType, parent, false), OnClick, OnLongClick);
            // The background is set once, when the holder is created. Binding does not change it,
            // so all rows look the same.
            vh.ItemView.SetBackgroundResource(Resource.Drawable.bg);
            return vh;
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpKitchenPreviewViewHolder h)
            {
                var itemInventory = _mItems[position];

                h.BindData(itemInventory);

                h.txtDescription.Text = itemInventory.Name;
                // Shows up to three decimals and drops trailing zeros: 2 shows as 2, 2.5 as 2.5
                // and 1.23456 as 1.235.
                h.txtKitchenQuantity.Text = $"{itemInventory.KitchenQuantity:0.###}";
                h.txtKitchenTime.Text = itemInventory.KitchenTime;
            }
        }

        private void OnClick(adpKitchenPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);
        private void OnLongClick(adpKitchenPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        public override int ItemCount => _mItems.Count;
    }

    public class adpKitchenPreviewViewHolder : ViewHolder
    {
        public AppCompatTextView txtDescription;
        public AppCompatTextView txtKitchenQuantity;
        public AppCompatTextView txtKitchenTime;
        /// <summary>
        /// Set by BindData on each bind; it is null until then.
        /// </summary>
        TableItemsMobileModel _currentItem { get; set; }

        public adpKitchenPreviewViewHolder(View itemView, Action<adpKitchenPreviewClickEventArgs> clickListener, Action<adpKitchenPreviewClickEventArgs> longClickListener) : base(itemView)
        {
            txtDescription = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtDescription);
            txtKitchenQuantity = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtKitchenQuantity);
            txtKitchenTime = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtKitchenTime);

            // The item and position are read at tap time, so they match the row's latest binding.
            itemView.Click += (sender, e) => clickListener(new adpKitchenPreviewClickEventArgs { Item = _currentItem, View = itemView, Position = BindingAdapterPosition });
        }

        public void BindData(TableItemsMobileModel item)
        {
            _currentItem = item;
        }
    }

    public class adpKitchenPreviewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
        public TableItemsMobileModel Item { get; set; }
    }
}

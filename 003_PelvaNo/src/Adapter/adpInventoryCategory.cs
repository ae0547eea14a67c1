/*
 * Shows categories as tappable buttons, green when the model's Selected flag is set and orange
 * otherwise. Taps are reported through ItemClick with the tapped row's position.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using PelvaNo.Widgets;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Models;
using Color = Android.Graphics.Color;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;

    public class adpInventoryCategory : RecyclerView.Adapter
    {
        public event EventHandler<adpInventoryCategoryPreviewClickEventArgs> ItemClick;
        public event EventHandler<adpInventoryCategoryPreviewClickEventArgs> ItemLongClick;

        /// <summary>
        /// List held by reference from the caller; the caller must notify the adapter before
        /// changes to it appear.
        /// </summary>
        private readonly List<PdaCategoriesModel> _mItems;

        public adpInventoryCategory(List<PdaCategoriesModel> mItems)
        {
            _mItems = mItems;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every row uses the same layout, so viewType is not consulted.
            var itemCellType = Resource.Layout.item_inventory_category;
            var vh = new adpInventoryCategoryPreviewViewHolder(LayoutInflater.From(parent.Context).Inflate(itemCellType, parent, false), OnClick, OnLongClick);
            return vh;
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpInventoryCategoryPreviewViewHolder h)
            {
                var itemCategory = _mItems[position];

                h.txtCategoryName.Text = itemCategory.MainGroupItemName;
                // The background is set on every bind, so a recycled row never keeps the colour of
                // the category it showed before.
                h.txtCategoryName.SetBackgroundResource(itemCategory.Selected ? Resource.Drawable.ss_button_green : Resource.Drawable.ss_button_orange);             
            }
        }

        private void OnClick(adpInventoryCategoryPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);
        private void OnLongClick(adpInventoryCategoryPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        public override int ItemCount => _mItems.Count;
    }

    /// <summary>
    /// Holds the category name view and makes the whole row the tap target.
    /// </summary>
    public class adpInventoryCategoryPreviewViewHolder : ViewHolder
    {
        public AppCompatTextView txtCategoryName;

        public adpInventoryCategoryPreviewViewHolder(View itemView, Action<adpInventoryCategoryPreviewClickEventArgs> clickListener, Action<adpInventoryCategoryPreviewClickEventArgs> longClickListener) : base(itemView)
        {
            txtCategoryName = itemView.FindViewById<AppCompatTextView>(Resource.Id.txtTableName);
            // Taps anywhere on the row report the position read at tap time, which is -1
            // (RecyclerView.NoPosition) if the row is being removed.
            itemView.Click += (sender, e) => clickListener(new adpInventoryCategoryPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
        }
    }

    public class adpInventoryCategoryPreviewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}

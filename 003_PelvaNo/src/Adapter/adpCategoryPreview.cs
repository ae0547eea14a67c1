/*
 * Binds the views of one category row and turns a tap on its inner layout into a callback carrying
 * the row's view and its adapter position. The position is read when the tap happens, not when the
 * holder is built, so it follows the row's moves in the list.
 */
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Widgets;
using System;
using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
using PelvaNo.Models;
using PelvaNo.Activities;

namespace PelvaNo.Adapter
{
    public class adpCategoryPreviewViewHolder : RecyclerView.ViewHolder
    {
        public AppCompatTextView txtCategoryName;
        public CardView cardview;
        public ConstraintLayout categoryLayout;

        public adpCategoryPreviewViewHolder(View itemView, Action<adpCategoryPreviewClickEventArgs> clickListener, Action<adpCategoryPreviewClickEventArgs> longClickListener) : base(itemView)
        {
            txtCategoryName = itemView.FindViewById<AppCompatTextView>(Resource.Id.txtTableName);
            cardview = itemView.FindViewById<CardView>(Resource.Id.mainViewGroup);
            categoryLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.mainlayout);
            // BindingAdapterPosition can be -1 (RecyclerView.NoPosition) if the row is tapped
            // while it is being removed.
            categoryLayout.Click += (sender, e) => clickListener(new adpCategoryPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
        }
    }

    public class adpCategoryPreviewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}

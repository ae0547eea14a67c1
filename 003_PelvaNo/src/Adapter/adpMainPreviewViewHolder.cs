/*
 * Holds one preview row's text view and, on a tap, calls the supplied click callback with the row
 * view and its adapter position.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace PelvaNo.Adapter
{
    public class adpMainPreviewViewHolder : RecyclerView.ViewHolder
    {
        public AppCompatTextView txtCharacter;

        public adpMainPreviewViewHolder(View itemView, Action<adpMainPreviewClickEventArgs> clickListener, Action<adpMainPreviewClickEventArgs> longClickListener) : base(itemView)
        {
            //declara as views que existem no recyclerview
            txtCharacter = ItemView.FindViewById<AppCompatTextView>(Resource.Id.pItems);

            // The position is read when the tap happens, not at creation, so recycled rows report
            // where they are now.
            itemView.Click += (sender, e) => clickListener(new adpMainPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
        }
    }
}

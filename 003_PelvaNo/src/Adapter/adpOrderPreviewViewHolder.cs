/*
 * Finds the five text views of one order item row once, when the holder is created, and turns taps
 * and long presses on the whole row into calls to the adapter's click and long-click callbacks.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace PelvaNo.Adapter
{
    public class adpOrderPreviewViewHolder : RecyclerView.ViewHolder
    {
        public AppCompatTextView txtDescription;
        public AppCompatTextView txtQuantity;
        public AppCompatTextView txtPrice;
        public AppCompatTextView txtExtras;
        public AppCompatTextView txtTotal;

        public adpOrderPreviewViewHolder(View itemView, Action<adpOrderPreviewClickEventArgs> clickListener, Action<adpOrderPreviewClickEventArgs> longClickListener) : base(itemView)
        {
            //declara as views que existem no recyclerview
            txtQuantity = itemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderQuantity);
            txtPrice = itemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderPrice);
            txtExtras = itemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderExtras);
            txtDescription = itemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderDescription);
            txtTotal = itemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderTotal);

            //atribui o event click ao item todo
            itemView.Click += (sender, e) => clickListener(new adpOrderPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });

            // Both callbacks read BindingAdapterPosition when the event fires, so the reported
            // position follows moves and removals; it can be -1 (NoPosition) while the row is not
            // bound to a position.
            itemView.LongClick += (sender, e) => longClickListener(new adpOrderPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
        }
    }
}

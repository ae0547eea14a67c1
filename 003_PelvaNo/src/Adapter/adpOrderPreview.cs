/*
 * RecyclerView adapter for order lines. Each row shows the name, extras, quantity, unit price and
 * a line total computed from them. The row's text color is chosen from the line's Situation and
 * IsPaid values. The adapter keeps the list it was given, and updateOrderItems refills that same
 * list object, so the caller's reference sees the new contents as well. Each view holder receives
 * the OnClick and OnLongClick delegates, which re-raise ItemClick and ItemLongClick with this
 * adapter as the sender.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using PelvaNo.Classes;
using PelvaNo.Models;


namespace PelvaNo.Adapter
{

    public class adpOrderPreview : RecyclerView.Adapter
    {
        /// <summary>
        /// Held by reference, not copied, so ItemCount and binding always read this list's current
        /// contents.
        /// </summary>
        List<OrderContentModel> mItemsBasket;
        Context context;

        public event System.EventHandler<adpOrderPreviewClickEventArgs> ItemClick;
        public event System.EventHandler<adpOrderPreviewClickEventArgs> ItemLongClick;
        
        public adpOrderPreview(List<OrderContentModel> mItemsBasket, Context context)
        {
            this.mItemsBasket = mItemsBasket;
            this.context = context;
        }

        /// <summary>
        /// Clears and then refills the existing list. newItems must be a different list object: if
        /// it is the same one, Clear empties it before AddRange copies from it, and the list ends
        /// up empty. NotifyDataSetChanged rebinds every visible row.
        /// </summary>
        public void updateOrderItems(List<OrderContentModel> newItems)
        {
            mItemsBasket.Clear();
            mItemsBasket.AddRange(newItems);
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is ignored, so every row uses the same items_ordersone layout.
            int itemLayout = Resource.Layout.items_ordersone;
            View itemView = LayoutInflater.From(parent.Context)
                .Inflate(itemLayout, parent, attachToRoot:false);

            // The method groups become plain Actions, so a holder can report clicks without a
            // reference to the adapter.
            System.Action<adpOrderPreviewClickEventArgs> clickAction = OnClick;
            System.Action<adpOrderPreviewClickEventArgs> longClickAction = OnLongClick;
            var vh = new adpOrderPreviewViewHolder(itemView, clickAction, longClickAction);

            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            OrderContentModel item = mItemsBasket[position];
            var myHolder = (adpOrderPreviewViewHolder) viewHolder;
            myHolder.txtDescription.Text = item.Name;
            myHolder.txtExtras.Text = item.Extras;
            // "0.###" shows up to three decimals and drops trailing zeros: 2 shows as "2" and 1.25
            // as "1.25". "n2" adds group separators and two decimals in the current culture.
            myHolder.txtQuantity.Text = $"{item.Quantity:0.###}";
            myHolder.txtPrice.Text = $"{item.Price:n2}";
            // The total is not stored but computed here. For example, price 3.50 × quantity 1.5
            // gives 5.25, shown as "5.25".
            myHolder.txtTotal.Text = $"{(item.Price * item.Quantity):n2}";
            // Situation 0 and 4 are colored the same way: green when paid, otherwise the basket
            // color resource. Situation 3 is blue whether paid or not. Other values match no case,
            // so the recycled row keeps whatever colors it had at its last bind.
            switch (item.Situation)
            {
                case 0:
                    // Only an exact true counts as paid. A null value, if IsPaid allows one, goes
                    // to the else branch.
                    if (item.IsPaid == true)
                    {
                        myHolder.txtDescription.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtExtras.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtQuantity.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtPrice.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtTotal.SetTextColor(Color.MediumSeaGreen);
                    }
                    else
                    {
                        // This is a color state list resource, not a fixed color, so the text
                        // color can follow the view's state.
                        myHolder.txtDescription.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtExtras.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtQuantity.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtPrice.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtTotal.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                    }
                    break;
                case 3:
                    myHolder.txtDescription.SetTextColor(Color.RoyalBlue);
                    myHolder.txtExtras.SetTextColor(Color.RoyalBlue);
                    myHolder.txtQuantity.SetTextColor(Color.RoyalBlue);
                    myHolder.txtPrice.SetTextColor(Color.RoyalBlue);
                    myHolder.txtTotal.SetTextColor(Color.RoyalBlue);
                    break;
                case 4:
                    if (item.IsPaid == true)
                    {
                        myHolder.txtDescription.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtExtras.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtQuantity.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtPrice.SetTextColor(Color.MediumSeaGreen);
                        myHolder.txtTotal.SetTextColor(Color.MediumSeaGreen);
                    }
                    else
                    {
                        myHolder.txtDescription.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtExtras.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtQuantity.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtPrice.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                        myHolder.txtTotal.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.textitem_basket_colors));
                    }
                    break;
            }

            // The background selector is set again on every bind, so every recycled row gets the
            // same background.
            myHolder.ItemView.SetBackgroundResource(Resource.Drawable.basket_selector);
        }

        public override int ItemCount => mItemsBasket.Count;


        void OnClick(adpOrderPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(adpOrderPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }
}

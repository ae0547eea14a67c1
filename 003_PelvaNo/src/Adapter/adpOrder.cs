/*
 * Shows an order as one flat list in which family header rows, serving-order header rows and item
 * rows sit side by side. Each entry's IsGroupRow value tells these rows apart and also serves as
 * the view type. OnCreateViewHolder picks a holder from that type, and OnBindViewHolder fills it,
 * colouring item rows by Situation and payment. OnItemMove and RemoveItem change only list
 * positions, and RemoveItem also drops headers left empty. UpdateAllItems then writes each row's
 * group and sort order back from where it sits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using Google.Android.Material.Card;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Provider;
using Java.Lang;
using Android.Accessibilities;
using Android.Graphics;
using PelvaNo.Models;
using AndroidX.Core.Content;

namespace PelvaNo.Adapter
{
    //classe para configurar um RecyclerView.Adapter
    public class adpOrder : RecyclerView.Adapter
    {
        //lista que contém os itens que serão colocados no RecyclerView
        private readonly List<OrderContentModel> _mItems;
        private readonly Context _context;
        /// <summary>
        /// True when any row has a family above zero; it shrinks serving-order header text and is
        /// set by updateOrderItems and also whenever a family header holder is created.
        /// </summary>
        private bool _familyExists;

        //constructor padrão
        public adpOrder(List<OrderContentModel> mItems, Context context)
        {
            // The list is kept by reference, so clears, moves and removals made here also change
            // the caller's list.
            _mItems = mItems;
            _context = context;
        }

        public void updateOrderItems(List<OrderContentModel> newItems)
        {
            _mItems.Clear();  // Isso remove tudo, incluindo os headers
            _mItems.AddRange(newItems);
            // Recomputed before the refresh so serving-order headers bind with the right text
            // size.
            _familyExists = _mItems.Any(x => x.Family > 0);
            NotifyDataSetChanged();  // Atualiza o RecyclerView
        }

        /// <summary>
        /// IsGroupRow doubles as the view type: 1 is a family header, 2 is a serving-order header,
        /// and any other value, such as 0, is an item row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return _mItems[position].IsGroupRow;
        }

        //metodo usado para especificar o formato da view do item
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 1)
            {
                // Creating a family header holder also marks families as present, even if
                // updateOrderItems has not run yet.
                _familyExists = true;
                int itemLayout = Resource.Layout.activity_order_preview_parent_items;
                return new adpOrderPreviewParentViewHolder(LayoutInflater.From(parent.Context).Inflate(itemLayout, parent, false));
            }
            else if (viewType == 2)
            {
                // Same layout as the family header; only the holder type differs, and
                // OnBindViewHolder uses that type to choose the label.
                int itemLayout = Resource.Layout.activity_order_preview_parent_items;
                return new adpOrderPreviewParentViewHolder2(LayoutInflater.From(parent.Context).Inflate(itemLayout, parent, false));
            }
            else
            {
                int itemLayout = Resource.Layout.activity_order_preview_items;
                return new adpOrderPreviewViewHolder(LayoutInflater.From(parent.Context).Inflate(itemLayout, parent, false), OnClick, OnLongClick);
            }
        }


        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            OrderContentModel objOrder = _mItems[position];

            //preenche o layout do item com os dados
            if (viewHolder is adpOrderPreviewParentViewHolder parent)
                parent.txtGroupRow.Text = _context.GetString(Resource.String.orderFamily) + ": " + _mItems[position].Family;

            else if (viewHolder is adpOrderPreviewParentViewHolder2 parent2)
            {
                // 14 when any family exists, 20 otherwise; TextSize is set in scaled pixels.
                parent2.txtGroupRow.TextSize = _familyExists ? 14 : 20;
                parent2.txtGroupRow.Text = _context.GetString(Resource.String.orderServingOrder) + ": " + _mItems[position].ServingOrder;
            }

            else if (viewHolder is adpOrderPreviewViewHolder holder)
            {                
                holder.txtDescription.Text = objOrder.Name;
                holder.txtExtras.Text = objOrder.Extras;
                // Up to three decimals with trailing zeros dropped: 2.5 gives "2.5", 3 gives "3"
                // and 1.23456 gives "1.235".
                holder.txtQuantity.Text = $"{objOrder.Quantity:0.###}";
                holder.txtPrice.Text = $"{objOrder.Price:n2}";
                // The line total is computed here, not stored: a price of 12.5 and a quantity of 2
                // show 25.00, with the current culture's separators.
                holder.txtTotal.Text = $"{objOrder.Price * objOrder.Quantity:n2}";

                // Situations 0 and 4 colour the row green when it is paid and dark gray when it is
                // not, and 3 colours it blue; any other value sets no colour, so a recycled view
                // keeps its last colour.
                switch (objOrder.Situation)
                {
                    case 0:
                        if (objOrder.IsPaid)
                        {
                            holder.txtDescription.SetTextColor(Color.MediumSeaGreen);
                            holder.txtExtras.SetTextColor(Color.MediumSeaGreen);
                            holder.txtQuantity.SetTextColor(Color.MediumSeaGreen);
                            holder.txtPrice.SetTextColor(Color.MediumSeaGreen);
                            holder.txtTotal.SetTextColor(Color.MediumSeaGreen);
                        }
                        else
                        {
                            holder.txtDescription.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtExtras.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtQuantity.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtPrice.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtTotal.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                        }
                        break;

                    case 3:
                        holder.txtDescription.SetTextColor(Color.RoyalBlue);
                        holder.txtExtras.SetTextColor(Color.RoyalBlue);
                        holder.txtQuantity.SetTextColor(Color.RoyalBlue);
                        holder.txtPrice.SetTextColor(Color.RoyalBlue);
                        holder.txtTotal.SetTextColor(Color.RoyalBlue);
                        break;

                    case 4:
                        if (objOrder.IsPaid)
                        {
                            holder.txtDescription.SetTextColor(Color.MediumSeaGreen);
                            holder.txtExtras.SetTextColor(Color.MediumSeaGreen);
                            holder.txtQuantity.SetTextColor(Color.MediumSeaGreen);
                            holder.txtPrice.SetTextColor(Color.MediumSeaGreen);
                            holder.txtTotal.SetTextColor(Color.MediumSeaGreen);
                        }
                        else
                        {
                            holder.txtDescription.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtExtras.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtQuantity.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtPrice.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                            holder.txtTotal.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorGrayDarker));
                        }
                        break;
                }

                holder.ItemView.SetBackgroundResource(Resource.Drawable.rvbordercorners);
            }
        }

        public override int ItemCount => _mItems.Count;

        /// <summary>
        /// toPosition indexes the list after the removal: moving 1 to 3 in [A,B,C,D] gives
        /// [A,C,D,B]. Family and ServingOrder are left unchanged until UpdateAllItems runs.
        /// </summary>
        public void OnItemMove(int fromPosition, int toPosition)
        {
            // Atualiza a lista de itens
            var movedItem = _mItems[fromPosition];
            _mItems.RemoveAt(fromPosition);
            _mItems.Insert(toPosition, movedItem);

            // Notifica o RecyclerView sobre a movimentação
            NotifyItemMoved(fromPosition, toPosition);
        }

        /// <summary>
        /// Convert.ToBoolean maps any nonzero value to true, so both kinds of header count.
        /// </summary>
        public bool IsGroupRow(int position)
        {
            return Convert.ToBoolean(_mItems[position].IsGroupRow);
        }

        public List<OrderContentModel> GetItems()
        {
            return _mItems.Where(x => x.IsGroupRow == 0).ToList();
        }

        public OrderContentModel GetItem(int position)
        {
            return _mItems[position];
        }

        /// <summary>
        /// After the row at position is removed, any header that no longer covers an item row of
        /// the given family, or of that family and serving order, is removed as well. Example: if
        /// family 2's only item sits under serving order 1, the family 2 header and its
        /// serving-order 1 header go with it.
        /// </summary>
        public void RemoveItem(int position, int family, int servingOrder)
        {
            _mItems.RemoveAt(position);

            List<OrderContentModel> temp = new List<OrderContentModel>();

            //Remove grupos vazios
            if (!_mItems.Any(x => x.Family == family && x.IsGroupRow == 0))
            {
                List<OrderContentModel> family_ = _mItems.Where(x => x.Family == family &&
                                                                     x.IsGroupRow == 1).ToList();  

                temp.AddRange(family_);
            }   
            
            // Checked separately from the family test, so a serving-order header can be dropped
            // while its family header stays.
            if (!_mItems.Any(x => x.Family == family && x.ServingOrder == servingOrder && x.IsGroupRow == 0))
            {
                List<OrderContentModel> servingOrder_ = _mItems.Where(x => x.Family == family &&
                                                                           x.ServingOrder == servingOrder &&
                                                                           x.IsGroupRow == 2).ToList();

                temp.AddRange(servingOrder_);
            }

            foreach (var item in temp)
                _mItems.Remove(item);                      

            // Dropping headers shifts several positions, so the whole list is refreshed; a
            // single-row removal is announced with its position alone.
            if (temp.Any())
                NotifyDataSetChanged();
            else
                NotifyItemRemoved(position);
        }

        /// <summary>
        /// Walks the rows in order, carrying the last family header's Family and the last
        /// serving-order header's ServingOrder onto every later row, headers included, and numbers
        /// all rows from 1 in SortOrder. Example: [family 1, serving 1, A, serving 2, B] gives A
        /// family 1, serving 1, sort 3 and B family 1, serving 2, sort 5. Rows are changed in
        /// place, and only item rows are returned.
        /// </summary>
        public List<OrderContentModel> UpdateAllItems()
        {
            int family = 0;
            int servingOrder = 0;

            int i = 1;

            foreach (var item in _mItems)
            {
                if (item.IsGroupRow == 1)
                    family = item.Family;

                if (item.IsGroupRow == 2)
                    servingOrder = item.ServingOrder;

                item.Family = family;
                item.ServingOrder = servingOrder;
                item.SortOrder = i++;
            }

            return _mItems.Where(x => x.IsGroupRow == 0).ToList();
        }

        /// <summary>
        /// Forwards holder taps to subscribers with this adapter as the sender; if nobody
        /// subscribes, nothing happens.
        /// </summary>
        void OnClick(adpOrderPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);

        void OnLongClick(adpOrderPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        public event EventHandler<adpOrderPreviewClickEventArgs> ItemClick;
        public event EventHandler<adpOrderPreviewClickEventArgs> ItemLongClick;
    }
}

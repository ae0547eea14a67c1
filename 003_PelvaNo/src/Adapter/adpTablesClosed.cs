/*
 * Lists closed tables in the tables screen's side pane and reports which one was tapped. Unlike
 * the position-based adapters beside it, a tap carries the model itself. OnBindViewHolder stores
 * each item in its holder through BindData, and the holder's click handler passes that item to the
 * adapter's OnClick, which raises ItemClick. updateOrderItems refills, in place, the list the
 * adapter was given.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Models;
using PelvaNo.Activities_Optimized;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
    /// <summary>
    /// Lists the closed tables (document, number, table, amount) in the tables screen's side pane.
    /// </summary>
    public class adpTablesClosed : RecyclerView.Adapter
    {
        public event EventHandler<adpTablesClosedClickEventArgs> ItemClick;
        private readonly List<TablesClosedModel> _mItems;

        public adpTablesClosed(List<TablesClosedModel> mItems, TablesTopViewActivity context)
        {
            // Kept by reference, so updateOrderItems also changes the caller's list.
            _mItems = mItems;
        }

        public void updateOrderItems(List<TablesClosedModel> newItems)
        {
            // Clearing comes first, so if newItems is this same list it ends up empty; a null
            // newItems makes AddRange throw ArgumentNullException after the list is already
            // cleared.
            _mItems.Clear();
            _mItems.AddRange(newItems);

            NotifyDataSetChanged();
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemCellType = Resource.Layout.item_tables_closed;

            return new adpTablesClosedViewHolder(LayoutInflater.From(parent.Context).Inflate(itemCellType, parent, false), OnClick);
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpTablesClosedViewHolder h)
            {
                var item = _mItems[position];

                // Runs on every bind, so a recycled holder reports the row it now shows and not
                // the one it showed before.
                h.BindData(item);

                h.txtTableName.Text = item.TableName;
                // TrnName "Receipt" with TrnNumber 125 shows "Receipt 125".
                h.txtTrnName.Text = $"{item.TrnName} {item.TrnNumber}";
                // Currency of the current culture with two decimals.
                h.txtAmount.Text = item.Amount.ToString("c2");
            }
        }

        private void OnClick(adpTablesClosedClickEventArgs args) => ItemClick?.Invoke(this, args);

        public override int ItemCount => _mItems.Count;
    }

    public class adpTablesClosedViewHolder : ViewHolder
    {
        public AppCompatTextView txtTableName;
        public AppCompatTextView txtTrnName;
        public AppCompatTextView txtAmount;
        /// <summary>
        /// Replaced on each bind; it is null only until the holder is first bound.
        /// </summary>
        TablesClosedModel _currentItem { get; set; }

        public adpTablesClosedViewHolder(View itemView, Action<adpTablesClosedClickEventArgs> clickListener) : base(itemView)
        {
            txtTableName = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtTableName);
            txtTrnName = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtTrnName);
            txtAmount = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtAmount);

            // The event carries the item bound last, so a tap reprints the document shown on the row.
            itemView.Click += (sender, e) => clickListener(new adpTablesClosedClickEventArgs { Item = _currentItem });
        }

        public void BindData(TablesClosedModel item)
        {
            _currentItem = item;
        }
    }

    public class adpTablesClosedClickEventArgs : EventArgs
    {
        public TablesClosedModel Item { get; set; }
    }
}

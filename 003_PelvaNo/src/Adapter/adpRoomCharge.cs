/*
 * Binds a list of hotel rooms to a RecyclerView, one row per room showing the room name and the
 * guest name. Each view holder hands its row's tap to the adapter's OnClick, which raises
 * ItemClick with the row's current position, and the caller looks that position up in the same
 * list it passed in.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Models;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
    /// <summary>
    /// Hotel rooms (room and guest) a table can be charged to.
    /// </summary>
    public class adpRoomCharge : RecyclerView.Adapter
    {
        public event EventHandler<adpRoomChargeClickEventArgs> ItemClick;
        private readonly List<PmsRoomsModel> _rooms;

        public adpRoomCharge(List<PmsRoomsModel> rooms)
        {
            // The list is kept by reference, not copied, so row positions index the caller's own
            // list; changes to it show only after the adapter is notified.
            _rooms = rooms;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new adpRoomChargeViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_room_charge, parent, false), OnClick);
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpRoomChargeViewHolder h)
            {
                var room = _rooms[position];
                // Holders are recycled, so both texts are set on every bind to overwrite the
                // previous room's values.
                h.txtRoomName.Text = room.RoomName;
                h.txtCustomerName.Text = room.CustomerName;
            }
        }

        public override int ItemCount => _rooms.Count;

        /// <summary>
        /// With no subscriber the tap is dropped.
        /// </summary>
        private void OnClick(adpRoomChargeClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class adpRoomChargeViewHolder : ViewHolder
    {
        public AppCompatTextView txtRoomName;
        public AppCompatTextView txtCustomerName;

        public adpRoomChargeViewHolder(View itemView, Action<adpRoomChargeClickEventArgs> clickListener) : base(itemView)
        {
            txtRoomName = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtRoomName);
            txtCustomerName = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtCustomerName);

            // The position is read when the tap happens, not when the row was bound, so it stays
            // right after rows move; it is -1 (RecyclerView.NoPosition) while the holder is not
            // bound to an item.
            itemView.Click += (sender, e) => clickListener(new adpRoomChargeClickEventArgs { Position = BindingAdapterPosition });
        }
    }

    public class adpRoomChargeClickEventArgs : EventArgs
    {
        public int Position { get; set; }
    }
}

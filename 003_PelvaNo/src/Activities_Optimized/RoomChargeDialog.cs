/*
 * Lets the user pick a room for a room charge from a dialog that slides up from the bottom of the
 * table screen. The list is shown in a RecyclerView driven by adpRoomCharge over the room list
 * passed to the constructor. Tapping a row sends that room's ID to TableActivity.RoomChargeEvent
 * and closes the dialog, and the negative button closes it without a choice.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using PelvaNo.Adapter;
using PelvaNo.Models;

namespace PelvaNo.Activities_Optimized;
public class RoomChargeDialog : AppCompatDialogFragment
{
    /// <summary>
    /// Used both as the dialog's context and as the receiver of the chosen room.
    /// </summary>
    private readonly TableActivity _tableActivity;
    /// <summary>
    /// The adapter shows this list and click positions index into it, so the two must stay the same
    /// list.
    /// </summary>
    private readonly List<PmsRoomsModel> _rooms;

    // ------------------------------------------------------------
    public RoomChargeDialog(TableActivity tableActivity, List<PmsRoomsModel> rooms)
    {
        _tableActivity = tableActivity;
        _rooms = rooms;
    }

    // ------------------------------------------------------------
    public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
    {
        using (AlertDialog.Builder miAlert = new AlertDialog.Builder(_tableActivity, Resource.Style.DialogStyle2))
        {
            miAlert.SetTitle(GetString(Resource.String.id_151)); // "Geresame"

            // The empty handler means the button only dismisses the dialog.
            _ = miAlert.SetNegativeButton(Resource.String.id_35, (senderAlert, args) => { });

            //Put our view to show in this dialog
            var xViewDialogSelectRoom = Activity.LayoutInflater.Inflate(Resource.Layout.ViewDialogRoomCharge,
                    new LinearLayout(Activity), false);

            //set recycler view
            var rvRooms = xViewDialogSelectRoom.FindViewById<RecyclerView>(Resource.Id.rclvRooms);
            // Draws the drawable resource between rows as a vertical-list divider.
            var xItemDecoration = new DividerItemDecoration(Activity, DividerItemDecoration.Vertical);
            xItemDecoration.Drawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.recyclerview_decoration);
            rvRooms.AddItemDecoration(xItemDecoration);
            // use this setting to improve performance
            rvRooms.HasFixedSize = true;
            var layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            rvRooms.SetLayoutManager(layoutManager);

            adpRoomCharge adapter = new adpRoomCharge(_rooms);
            // set adapter
            rvRooms.SetAdapter(adapter);
            // plug in the item click listener
            adapter.ItemClick += (sender, e) =>
            {
                // The position reported by the adapter is the row index in _rooms, so row 2
                // charges _rooms[2].RoomID.
                string xRoomID = _rooms[e.Position].RoomID;

                _tableActivity.RoomChargeEvent(xRoomID);
                // Closes the dialog after handing over the room, so only one room is charged per
                // tap.
                this.Dismiss();
                return;
            };


            miAlert.SetView(xViewDialogSelectRoom);
            var xDialog = miAlert.Create();
            // Anchors the dialog to the bottom edge of the screen instead of the center.
            xDialog.Window.SetGravity(Android.Views.GravityFlags.Bottom);
            return xDialog;
        }
    }

}

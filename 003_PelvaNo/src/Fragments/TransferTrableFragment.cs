/*
 * Shows one room's tables as a grid page inside a transfer-table dialog. The constructor stores
 * the dialog, a page index and shared lists. When the view is created, the index picks a room ID
 * from roomIDs, the tables are filtered to that room, and a grid adapter is built over them with
 * the table images. Tapping a table passes its name and room ID to the dialog's
 * TransferToTableEvent, but names containing '*' are ignored.
 */
using AndroidX.Fragment.App;
using PelvaNo.Activities_Optimized;
using PelvaNo.Models;

namespace PelvaNo.Fragments;

public class TransferTrableFragment : Fragment
{
    private readonly TransferTableDialog _transferTableDialog;
    private readonly int _position;
    private readonly List<TablesMobileModel> _mAllTables;
    private readonly List<PdaTableImagesModel> _tableImages;
    private readonly List<int> _roomIDs;

    public TransferTrableFragment(
        TransferTableDialog transferTableDialog, 
        int position, 
        List<TablesMobileModel> mAllTables,
        List<PdaTableImagesModel> tableImages,
        List<int> roomIDs)
    {
        _transferTableDialog = transferTableDialog;
        _position = position;
        _mAllTables = mAllTables;
        _tableImages = tableImages;
        _roomIDs = roomIDs;
    }

    public override Android.Views.View OnCreateView(
        Android.Views.LayoutInflater inflater,
        Android.Views.ViewGroup container,
        Android.OS.Bundle savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.layout_transfer_trable, container, false)!;
    }

    public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // _position must be a valid index into _roomIDs; otherwise the list indexer throws
        // ArgumentOutOfRangeException.
        var roomID = _roomIDs[_position];

        var tablesList = _mAllTables.Where(x => x.RoomID == roomID).ToList();

        // Six columns in portrait and ten in any other orientation.
        var mSpanCount = Resources!.Configuration!.Orientation == Android.Content.Res.Orientation.Portrait ? 6 : 10;

        var mTransferRecyclerView = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.transferRecyclerView)!;

        mTransferRecyclerView.HasFixedSize = true;

        AndroidX.RecyclerView.Widget.GridLayoutManager mGridLayoutManager =
            new(Activity!, mSpanCount, AndroidX.RecyclerView.Widget.GridLayoutManager.Vertical, false);

        mTransferRecyclerView.SetLayoutManager(mGridLayoutManager);

        var adpTransferTable = new Adapter.adpTransferTable(tablesList, _tableImages);

        mTransferRecyclerView.SetAdapter(adpTransferTable);

        adpTransferTable.ItemClick += (_, e) =>
        {
            // e.Position indexes the filtered tablesList, the same list the adapter was given, so
            // it refers to the tapped table in this room.
            var tableName = tablesList[e.Position].TableName;
            var roomID = tablesList[e.Position].RoomID;

            if (tableName.Contains('*'))
                return;

            _transferTableDialog.TransferToTableEvent(tableName, roomID);
        };
    }
}

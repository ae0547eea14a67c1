using AndroidX.RecyclerView.Widget;
using PelvaNo.Adapter;


namespace PelvaNo.Classes;

public class DefaultSpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    private readonly int _extrasCellsPerLine;
    private readonly adpExtras _adapter;

    public DefaultSpanSizeLookup(int extrasCellsPerLine, adpExtras adapter)
    {
        _extrasCellsPerLine = extrasCellsPerLine;
        _adapter = adapter;
    }

    /// <summary>
    /// View type 0 takes one column and type 1 takes the whole row of _extrasCellsPerLine columns.
    /// Any other type returns -1, which is not a valid span.
    /// </summary>
    public override int GetSpanSize(int position)
    {
        return _adapter.GetItemViewType(position) switch
        {
            0 => 1,
            1 => _extrasCellsPerLine,
            _ => -1
        };
    }
}

// Stand-in for AndroidX.RecyclerView.Widget: a RecyclerView that binds EVERY row through its
// adapter on SetAdapter and on each Notify* (the rows are its children, so ChildCount is the
// number of rows and the device sees them), layout managers, decorations, animators, and
// ItemTouchHelper, whose callback is reached through the device's simulated swipe and drag.
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using StandIn;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public class RecyclerView : ViewGroup
    {
        /// <summary>Height given to each row when laid out (rows are stacked top to bottom).</summary>
        internal const int RowHeight = 150;
        readonly List<ViewHolder> _holders = new();
        Adapter _adapter;
        ItemAnimator _itemAnimator = new DefaultItemAnimator();
        internal ItemTouchHelper TouchHelper { get; set; }

        public RecyclerView(Context context) : base(context) { }

        public bool HasFixedSize { get; set; }

        /// <summary>Rows are stacked whatever the layout manager (the device lists them).</summary>
        public void SetLayoutManager(LayoutManager layout) { }
        public void SetItemAnimator(ItemAnimator animator) => _itemAnimator = animator;
        public ItemAnimator GetItemAnimator() => _itemAnimator;
        public void AddItemDecoration(ItemDecoration decor) { }
        public void ScrollToPosition(int position) { }

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Views.Remove(this);
            _holders.Clear();
            _adapter = adapter;
            adapter?.Views.Add(this);
            DataSetChanged();
        }

        public ViewHolder FindViewHolderForAdapterPosition(int position) =>
            position >= 0 && position < _holders.Count ? _holders[position] : null;

        ViewHolder Create(int position)
        {
            int type = _adapter.GetItemViewType(position);
            var holder = _adapter.OnCreateViewHolder(this, type);
            holder.ItemViewType = type;
            return holder;
        }

        void Bind(int position)
        {
            _holders[position].BindingAdapterPosition = position;
            _adapter.OnBindViewHolder(_holders[position], position);
        }

        /// <summary>Every row again; a holder is reused when its row keeps its view type.</summary>
        internal void DataSetChanged()
        {
            int count = _adapter?.ItemCount ?? 0;
            if (_holders.Count > count) _holders.RemoveRange(count, _holders.Count - count);
            for (int p = 0; p < count; p++)
            {
                if (p < _holders.Count && _holders[p].ItemViewType == _adapter.GetItemViewType(p)) continue;
                if (p < _holders.Count) _holders[p] = Create(p); else _holders.Add(Create(p));
            }
            for (int p = 0; p < count; p++) Bind(p);
            Relayout();
        }

        internal void ItemChanged(int position)
        {
            if (position < 0 || position >= _holders.Count) return;
            if (_holders[position].ItemViewType != _adapter.GetItemViewType(position)) _holders[position] = Create(position);
            Bind(position);
            Relayout();
        }

        internal void ItemInserted(int position)
        {
            if (position < 0 || position > _holders.Count) { DataSetChanged(); return; }
            _holders.Insert(position, Create(position));
            Bind(position);
            Renumber();
        }

        internal void ItemRemoved(int position)
        {
            if (position < 0 || position >= _holders.Count) { DataSetChanged(); return; }
            var gone = _holders[position];
            _holders.RemoveAt(position);
            gone.BindingAdapterPosition = -1;
            Renumber();
        }

        internal void ItemMoved(int from, int to)
        {
            if (from < 0 || from >= _holders.Count || to < 0 || to >= _holders.Count) { DataSetChanged(); return; }
            var h = _holders[from];
            _holders.RemoveAt(from);
            _holders.Insert(to, h);
            Renumber();
        }

        void Renumber()
        {
            for (int p = 0; p < _holders.Count; p++) _holders[p].BindingAdapterPosition = p;
            Relayout();
        }

        /// <summary>The rows become the children, stacked, as wide as the screen.</summary>
        void Relayout()
        {
            RemoveAllViews();
            Width = Platform.Res.DisplayMetrics.WidthPixels;
            for (int p = 0; p < _holders.Count; p++)
            {
                var v = _holders[p].ItemView;
                AddView(v);
                v.Left = 0; v.Top = p * RowHeight; v.Width = Width; v.Height = RowHeight;
            }
            Height = _holders.Count * RowHeight;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> Views { get; } = new();
            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => Views.ToList().ForEach(v => v.DataSetChanged());
            public void NotifyItemChanged(int position) => Views.ToList().ForEach(v => v.ItemChanged(position));
            public void NotifyItemInserted(int position) => Views.ToList().ForEach(v => v.ItemInserted(position));
            public void NotifyItemRemoved(int position) => Views.ToList().ForEach(v => v.ItemRemoved(position));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Views.ToList().ForEach(v => v.ItemMoved(fromPosition, toPosition));
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            /// <summary>The row it shows, or -1 (NO_POSITION) once removed.</summary>
            public int BindingAdapterPosition { get; internal set; } = -1;
            internal int ItemViewType { get; set; }
        }

        public abstract class LayoutManager : Java.Lang.Object { }
        public abstract class ItemAnimator : Java.Lang.Object { }
        public abstract class ItemDecoration : Java.Lang.Object { }
    }

    public class LinearLayoutManager(Context context, int orientation, bool reverseLayout) : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;
    }

    /// <summary>Any span count is taken (the app's settings may give 0).</summary>
    public class GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout)
        : LinearLayoutManager(context, orientation, reverseLayout)
    {
        public GridLayoutManager(Context context, int spanCount) : this(context, spanCount, Vertical, false) { }
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) { }

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator { }

    public class DividerItemDecoration(Context context, int orientation) : RecyclerView.ItemDecoration
    {
        public const int Vertical = 1;
        public Android.Graphics.Drawables.Drawable Drawable { get; set; }
        public void SetDrawable(Android.Graphics.Drawables.Drawable drawable) => Drawable = drawable;
    }

    /// <summary>Swipe and drag of the rows of the recycler it is attached to, through its callback.
    /// The device simulates the gestures (Swipe, Drag), calling the callback as the touch would.</summary>
    public class ItemTouchHelper(ItemTouchHelper.Callback callback) : RecyclerView.ItemDecoration
    {
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int End = 32;

        RecyclerView _recycler;

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (_recycler != null) _recycler.TouchHelper = null;
            _recycler = recyclerView;
            if (recyclerView != null) recyclerView.TouchHelper = this;
        }

        /// <summary>A finger swipe of a row across the whole width. False if the row does not swipe
        /// that way (the callback's flags), as when the row does not move under the finger.</summary>
        internal bool Swipe(int row, int direction)
        {
            var vh = _recycler.FindViewHolderForAdapterPosition(row);
            int swipeFlags = callback.GetMovementFlags(_recycler, vh) >> 8 & 0xff;
            if (!callback.IsItemViewSwipeEnabled || (swipeFlags & direction) == 0) return false;
            float dX = direction == Left ? -vh.ItemView.Width : vh.ItemView.Width;
            callback.OnSelectedChanged(vh, ActionStateSwipe);
            callback.OnChildDraw(new Canvas(), _recycler, vh, dX, 0, ActionStateSwipe, true);
            callback.OnSelectedChanged(null, ActionStateIdle);
            callback.OnChildDraw(new Canvas(), _recycler, vh, dX, 0, ActionStateSwipe, false);
            callback.OnSwiped(vh, direction);
            callback.ClearView(_recycler, vh);
            return true;
        }

        /// <summary>A long press on a row, then a drag over the rows up to the target row, then the
        /// release. False if the row does not drag (the callback's flags).</summary>
        internal bool Drag(int from, int to)
        {
            var vh = _recycler.FindViewHolderForAdapterPosition(from);
            int dragFlags = callback.GetMovementFlags(_recycler, vh) >> 16 & 0xff;
            if (!callback.IsLongPressDragEnabled || (dragFlags & (to < from ? Up : Down)) == 0 && from != to) return false;
            callback.OnSelectedChanged(vh, ActionStateDrag);
            for (int at = from; at != to;)
            {
                int next = at + Math.Sign(to - at);
                callback.OnChildDraw(new Canvas(), _recycler, vh, 0, (next - from) * RecyclerView.RowHeight, ActionStateDrag, true);
                if (!callback.OnMove(_recycler, vh, _recycler.FindViewHolderForAdapterPosition(next))) break;
                at = next;
            }
            callback.OnSelectedChanged(null, ActionStateIdle);
            callback.ClearView(_recycler, vh);
            return true;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual bool IsLongPressDragEnabled => true;
            public virtual bool IsItemViewSwipeEnabled => true;
            public virtual float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;
            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState) { }

            /// <summary>The row follows the finger.</summary>
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                viewHolder.ItemView.TranslationX = dX;
                viewHolder.ItemView.TranslationY = dY;
            }

            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                viewHolder.ItemView.TranslationX = 0;
                viewHolder.ItemView.TranslationY = 0;
            }

            /// <summary>Idle (both), swipe and drag directions, one byte each.</summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) =>
                (swipeFlags | dragFlags) | swipeFlags << 8 | dragFlags << 16;
        }
    }
}

/*
 * Swipe-to-delete behaviour for basket rows, as an ItemTouchHelper callback that allows only
 * swiping toward the end edge and no dragging. While a gesture is active it turns off touch on the
 * sliding panel and turns it back on when the state returns to idle. A completed swipe forwards
 * the row's adapter position to the host activity's dismiss method. During a swipe it paints a red
 * strip with a delete icon under the row, and vibrates once after the row passes 200 pixels.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SOThree.SlidingUpPanelLib;
using PelvaNo.Activities;
using PelvaNo.Helpers;

namespace PelvaNo.Classes
{
    public class SwipeToDeleteCallback : ItemTouchHelper.Callback
    {
        private readonly Context _context;
        private readonly SlidingUpPanelLayout _slidingUpPanel;
        /// <summary>
        /// Latches after one vibration so the device vibrates once per swipe. It is reset only when
        /// dX returns to 0.
        /// </summary>
        private bool _vibrate;
        public SwipeToDeleteCallback(Context context, SlidingUpPanelLayout slidingUpPanel)
        {
            _context = context;
            _slidingUpPanel = slidingUpPanel;
        }

        public override bool IsLongPressDragEnabled => false;

        public override bool IsItemViewSwipeEnabled => base.IsItemViewSwipeEnabled; // true

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            base.OnSelectedChanged(viewHolder, actionState);

            // Any non-idle state, whether swipe or drag, blocks the panel's own touch handling so
            // the two gestures do not compete.
            _slidingUpPanel.TouchEnabled = (actionState == ItemTouchHelper.ActionStateIdle);
        }

        public override int GetMovementFlags(AndroidX.RecyclerView.Widget.RecyclerView p0, RecyclerView.ViewHolder p1)
        {
            // Drag flags are 0 and the only swipe direction is End, so OnMove below is never
            // useful and returns false.
            int swipeFlags = ItemTouchHelper.End;
            return ItemTouchHelper.Callback.MakeMovementFlags(0, swipeFlags);
        }

        public override bool OnMove(AndroidX.RecyclerView.Widget.RecyclerView p0, RecyclerView.ViewHolder p1, RecyclerView.ViewHolder p2)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder p0, int p1)
        {
            // BindingAdapterPosition is passed to the host, which decides how to remove that row.
            if(_context is InventoryActivity)
            {
                (_context as InventoryActivity).adpOrder_OnItemDismiss(p0.BindingAdapterPosition);
            }
            else
            {
                (_context as CategoryActivity).OnItemDismiss(p0.BindingAdapterPosition);
            }
        }

        public override void OnChildDraw(Canvas c, AndroidX.RecyclerView.Widget.RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            if (actionState == ItemTouchHelper.ActionStateSwipe)
            {
                // dX is in pixels, so the threshold is a fixed 200 px regardless of row width.
                if (dX > 200f && !_vibrate)
                {
                    _vibrate = true;
                    VibrationHelper.Vibrate();
                }
                else if (dX == 0f && _vibrate)
                {
                    _vibrate = false;
                }

                var context = recyclerView.Context;
                var itemView = viewHolder.ItemView;
                // The icon is sized from the row height. A 120 px row gives iconSize 30, so the
                // icon spans Left+30 to Left+90 and Top+30 to Bottom-30, a 60 by 60 square.
                var iconSize = (itemView.Bottom - itemView.Top) / 4;

                // Using declarations dispose these native wrappers at the end of every draw pass.
                using var paint = new Paint();
                using var icon = ContextCompat.GetDrawable(context, Resource.Drawable.delete);
                // The right edge of the red background is set to dX, so the strip grows as the row
                // moves.
                using var bounds = new RectF(itemView.Left, itemView.Top, dX, itemView.Bottom);
                using var iconBounds = new Rect(
                    itemView.Left + iconSize,
                    itemView.Top + iconSize,
                    itemView.Left + iconSize * 2 + iconSize,
                    itemView.Bottom - iconSize
                );

                paint.Color = Color.ParseColor("#D32F2F");
                c.DrawRect(bounds, paint);

                icon.Bounds = iconBounds;
                icon.Draw(c);

                // The base call runs after the background is drawn, so the moved row is drawn over
                // it.
                base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            }
        }
    }
}

/*
 * Draws the plain swipe-to-delete backdrop: a red rectangle from the row's left edge to dX, and a
 * trash icon half the row height inset a quarter of the height from the left and top. For example,
 * a 120 px row gets a 60 px icon at Left+30, Top+30.
 */
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace PelvaNo.Classes
{
    public class SimpleSwipeEffect
    {
        public static void Apply(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder,float dX)
        {
            var mItemView = viewHolder.ItemView;
            var mCellHeight = mItemView.Bottom - mItemView.Top;
            var mContext = recyclerView.Context;

            using var mPaint = new Paint { Color = Color.ParseColor("#D32F2F") };

            // Here only the rectangle's width follows the drag; the colour, icon size and opacity
            // stay fixed.
            c.DrawRect(new RectF(mItemView.Left, mItemView.Top, dX, mItemView.Bottom), mPaint);

            using var deleteIcon = ContextCompat.GetDrawable(mContext, Resource.Drawable.ALNONO_icon_trash);

            int mIconSize = mCellHeight / 2;
            int mMargin = mItemView.Left + mCellHeight / 4;
            int mTop = mItemView.Top + (mCellHeight - mIconSize) / 2;

            deleteIcon.SetBounds(mMargin, mTop, mMargin + mIconSize, mTop + mIconSize);
            deleteIcon.Draw(c);
        }
    }
}

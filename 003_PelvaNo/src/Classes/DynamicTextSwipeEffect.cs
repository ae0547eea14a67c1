/*
 * Paints a swipe-to-delete backdrop under a RecyclerView row while it is dragged by dX. It draws a
 * red rectangle, then a trash icon half the row height placed a quarter of the height in from the
 * left, then a label. The label's size and wording follow the drag ratio, which is |dX| over the
 * list width, capped at 1.
 */
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System;

namespace PelvaNo.Classes
{ 
    public class DynamicTextSwipeEffect
    {
        public static void Apply(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX)
        {
            var mItemView = viewHolder.ItemView;
            var mCellHeight = mItemView.Bottom - mItemView.Top;
            var mContext = recyclerView.Context;

            // Dynamic text scaling - Scale text based on swipe distance
            float mSwipeRatio = Math.Min(Math.Abs(dX) / recyclerView.Width, 1f);

            using var mPaint = new Paint { Color = Color.ParseColor("#D32F2F") };

            // The rectangle runs from the row's left edge to dX, so it widens as the row moves.
            c.DrawRect(new RectF(mItemView.Left, mItemView.Top, dX, mItemView.Bottom), mPaint);

            using var deleteIcon = ContextCompat.GetDrawable(mContext, Resource.Drawable.ALNONO_icon_trash);

            int mIconSize = mCellHeight / 2;
            int mMargin = mItemView.Left + mCellHeight / 4;
            int mTop = mItemView.Top + (mCellHeight - mIconSize) / 2;

            deleteIcon.SetBounds(mMargin, mTop, mMargin + mIconSize, mTop + mIconSize);
            deleteIcon.Draw(c);

            // Add dynamic text
            using var mTextPaint = new Paint
            {
                Color = Color.White,
                TextSize = 40f + (10f * mSwipeRatio), // Text scales from 40 to 50
                AntiAlias = true,
                TextAlign = Paint.Align.Left
            };

            // For example, a 540 px drag on a 1080 px list gives ratio 0.5 and text size 45, and
            // still picks the second label because the switch needs strictly more than half.
            string mText = mSwipeRatio > 0.5f ? "Διαγραφή!" : "Σύρε για Διαγραφή";
            // The text starts an eighth of the row height to the right of the icon; for a 120 px
            // row the icon spans Left+30 to Left+90 and the text starts at Left+105.
            float mTextX = deleteIcon.Bounds.Right + mCellHeight / 8;
            // The baseline is the icon's vertical centre plus a third of the text size, which
            // roughly centres the glyphs on the icon.
            float mTextY = mTop + mIconSize / 2 + mTextPaint.TextSize / 3;

            c.DrawText(mText, mTextX, mTextY, mTextPaint);
        }
    }
}

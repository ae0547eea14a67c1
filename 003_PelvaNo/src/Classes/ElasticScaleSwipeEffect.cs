/*
 * Draws the same red swipe backdrop and trash icon as the plain effect, but the icon grows and
 * fades in with the drag. Both size and opacity come from the ratio |dX| / list width, capped at
 * 1, so they reach full size and full opacity once the drag spans the whole list.
 */
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System;

namespace PelvaNo.Classes
{
    public class ElasticScaleSwipeEffect
    {
        public static void Apply(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX)
        {
            var mItemView = viewHolder.ItemView;
            var mCellHeight = mItemView.Bottom - mItemView.Top;
            var mContext = recyclerView.Context;

            // Calculate swipe ratio for elastic scaling
            float mSwipeRatio = Math.Min(Math.Abs(dX) / recyclerView.Width, 1f);

            using var mPaint = new Paint { Color = Color.ParseColor("#D32F2F") };

            c.DrawRect(new RectF(mItemView.Left, mItemView.Top, dX, mItemView.Bottom), mPaint);

            using var deleteIcon = ContextCompat.GetDrawable(mContext, Resource.Drawable.ALNONO_icon_trash);

            // Elastic scale effect - icon grows as you swipe
            int mBaseIconSize = mCellHeight / 2;
            // For a 120 px row the base size is 60. At ratio 0.5 the icon is 45 px with alpha 127.
            // At rest it is 30 px with alpha 0, so it is invisible.
            int mIconSize = (int)(mBaseIconSize * (0.5f + (mSwipeRatio * 0.5f))); // Scales from 0.5x to 1.0x
            int mMargin = mItemView.Left + mCellHeight / 4;
            // Top is recomputed from the scaled size so the icon stays vertically centred. The
            // left margin is fixed, so the icon grows to the right.
            int mTop = mItemView.Top + (mCellHeight - mIconSize) / 2;

            deleteIcon.SetBounds(mMargin, mTop, mMargin + mIconSize, mTop + mIconSize);
            deleteIcon.SetAlpha((int)(255 * mSwipeRatio)); // Also fade in
            deleteIcon.Draw(c);
        }
    }
}

/*
 * Draws the swipe-to-delete backdrop in a colour that shifts from the first colour to the second
 * as the drag ratio goes from 0 to 1, then a fixed trash icon. The ratio is |dX| / list width,
 * capped at 1, and BlendColors mixes the two colours per channel. The icon is half the row height
 * and sits the same as in the other swipe effects.
 */
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System;

namespace PelvaNo.Classes
{
    public class GradientSwipeEffect
    {
        public static void Apply(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX)
        {
            var mItemView = viewHolder.ItemView;
            var mContext = recyclerView.Context;

            // Gradient Color Transition - Calculate swipe ratio (0 to 1)
            float mSwipeRatio = Math.Min(Math.Abs(dX) / recyclerView.Width, 1f);

            // Interpolate between #FF9800 (orange at start) and #D32F2F (red when fully swiped)
            var mColor1 = Color.ParseColor("#FF9800");
            var mColor2 = Color.ParseColor("#D32F2F");

            // At ratio 0 the backdrop has exactly the first colour, and from a full-width drag
            // onward exactly the second.
            int mCurrentColor = BlendColors(mColor1, mColor2, mSwipeRatio);

            using var mPaint = new Paint { Color = new Color(mCurrentColor) };

            c.DrawRect(new RectF(mItemView.Left, mItemView.Top, dX, mItemView.Bottom), mPaint);

            using var deleteIcon = ContextCompat.GetDrawable(mContext, Resource.Drawable.ALNONO_icon_trash);

            int mIconSize = (mItemView.Bottom - mItemView.Top) / 2;
            // Half the icon size is a quarter of the row height, the same inset the other effects
            // use.
            int mMargin = mItemView.Left + mIconSize / 2;
            int mTop = mItemView.Top + (mItemView.Bottom - mItemView.Top - mIconSize) / 2;

            deleteIcon.SetBounds(mMargin, mTop, mMargin + mIconSize, mTop + mIconSize);
            deleteIcon.Draw(c);
        }

        /// <summary>
        /// Mixes each RGB channel linearly: ratio 0 gives color1 and ratio 1 gives color2. For
        /// example, channels 200 and 100 at ratio 0.25 give 200*0.75 + 100*0.25 = 175. The int cast
        /// truncates fractions. The input alpha is ignored, and Color.Rgb returns an opaque colour.
        /// </summary>
        private static int BlendColors(int color1, int color2, float ratio)
        {
            float mInverseRatio = 1f - ratio;

            int mRed = (int)((Color.GetRedComponent(color1) * mInverseRatio) + (Color.GetRedComponent(color2) * ratio));
            int mGreen = (int)((Color.GetGreenComponent(color1) * mInverseRatio) + (Color.GetGreenComponent(color2) * ratio));
            int mBlue = (int)((Color.GetBlueComponent(color1) * mInverseRatio) + (Color.GetBlueComponent(color2) * ratio));

            return Color.Rgb(mRed, mGreen, mBlue);
        }
    }
}

using Android.Runtime;
using AndroidX.AppCompat.Widget;
using SOThree.SlidingUpPanelLib;

namespace PelvaNo.Classes
{
    /// <summary>
    /// Shows or hides the basket button as the sliding panel opens or closes.
    /// </summary>
    public class PanelSlideListener : Java.Lang.Object, SlidingUpPanelLayout.IPanelSlideListener
    {
        private readonly AppCompatTextView _btnBasket;

        public PanelSlideListener(AppCompatTextView btnBasket)
        {
            _btnBasket = btnBasket;
        }

        public void OnPanelSlide(Android.Views.View p0, float p1)
        {
            // Not needed
        }

        public void OnPanelStateChanged(Android.Views.View p0, SlidingUpPanelLayout.PanelState p1, SlidingUpPanelLayout.PanelState p2)
        {
            // p1 is taken as the previous state and p2 as the new one. The first two branches fire
            // only when the button's visibility is out of step; the last two handle state changes
            // started from adapter elements.
            if (p1.Equals(SlidingUpPanelLayout.PanelState.Expanded) && _btnBasket.Visibility == Android.Views.ViewStates.Gone)
            {
                // When Basket opens show BasketButton
                _btnBasket.Visibility = Android.Views.ViewStates.Visible;
            }
            else if (p1.Equals(SlidingUpPanelLayout.PanelState.Collapsed) && _btnBasket.Visibility == Android.Views.ViewStates.Visible)
            {
                // When Basket closes hide BasketButton
                _btnBasket.Visibility = Android.Views.ViewStates.Gone;
            }
            else if (p2.Equals(SlidingUpPanelLayout.PanelState.Expanded))
            {
                // Basket is still accessable if PanelExpanded but triggered on adapter elements
                _btnBasket.Visibility = Android.Views.ViewStates.Gone;
            }
            else if (p2.Equals(SlidingUpPanelLayout.PanelState.Collapsed))
            {
                // Basket is still accessable if PanelCollapsed but triggered on adapter elements
                _btnBasket.Visibility = Android.Views.ViewStates.Visible;
            }
        }
    }
}

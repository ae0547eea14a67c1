// Stand-in for the sliding-up-panel Java library's binding classes (managed namespace
// SOThree.SlidingUpPanelLib, as 002's __TypeRegistrations names them). Compiled into 002's
// assembly (002_JavaInterop/JavaInterop.csproj), since its Lookup uses Type.GetType.
using Android.Content;
using Android.Views;

namespace SOThree.SlidingUpPanelLib
{
    public class SlidingUpPanelLayout : ViewGroup
    {
        public SlidingUpPanelLayout(Context context) : base(context) { }

        public class LayoutParams : Java.Lang.Object { }
        public sealed class PanelState : Java.Lang.Object { }
        public class SimplePanelSlideListener : Java.Lang.Object { }
    }

    public class ScrollableViewHelper : Java.Lang.Object { }

    public class ViewDragHelper : Java.Lang.Object
    {
        public abstract class Callback : Java.Lang.Object { }
    }
}

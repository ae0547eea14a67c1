// Stand-in for the sliding-up-panel Java library's binding classes (managed namespace
// SOThree.SlidingUpPanelLib, as 002's __TypeRegistrations names them). Compiled into 002's
// assembly (002_JavaInterop/JavaInterop.csproj), since its Lookup uses Type.GetType.
// The panel has no touch here: its state changes through SetPanelState, which tells the
// listeners at once; the slide offset is 1 when expanded, else 0, and the parallax offset
// follows it (negative: the main content moves up).
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace SOThree.SlidingUpPanelLib
{
    public class SlidingUpPanelLayout : ViewGroup
    {
        readonly List<IPanelSlideListener> _listeners = new();
        PanelState _state = PanelState.Collapsed;
        int _parallaxOffset;

        public SlidingUpPanelLayout(Context context) : base(context) { }

        public int PanelHeight { get; set; }
        public int ShadowHeight { get; set; }
        public bool TouchEnabled { get; set; } = true;
        public int CurrentParallaxOffset => _state == PanelState.Expanded ? -_parallaxOffset : 0;

        public void SetParallaxOffset(int val) => _parallaxOffset = val;
        public PanelState GetPanelState() => _state;
        public void AddPanelSlideListener(IPanelSlideListener listener) => _listeners.Add(listener);

        public void SetPanelState(PanelState state)
        {
            if (state == null || state == _state) return;
            var previous = _state;
            _state = state;
            foreach (var l in _listeners.ToList())
            {
                l.OnPanelSlide(this, state == PanelState.Expanded ? 1 : 0);
                l.OnPanelStateChanged(this, previous, state);
            }
        }

        public interface IPanelSlideListener : IJavaObject
        {
            void OnPanelSlide(View panel, float slideOffset);
            void OnPanelStateChanged(View panel, PanelState previousState, PanelState newState);
        }

        public new class LayoutParams : Java.Lang.Object { }

        /// <summary>A Java enum: one instance per state.</summary>
        public sealed class PanelState : Java.Lang.Object
        {
            readonly string _name;
            PanelState(string name) { _name = name; }
            public static PanelState Expanded { get; } = new("EXPANDED");
            public static PanelState Collapsed { get; } = new("COLLAPSED");
            public override string ToString() => _name;
        }

        public class SimplePanelSlideListener : Java.Lang.Object { }
    }

    public class ScrollableViewHelper : Java.Lang.Object { }

    public class ViewDragHelper : Java.Lang.Object
    {
        public abstract class Callback : Java.Lang.Object { }
    }
}

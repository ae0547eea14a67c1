// Stand-in for Android.Widget (text views, buttons, compound buttons, layouts, Toast).
// Programmatic changes raise the same events as a user's: Text -> TextChanged + AfterTextChanged,
// Checked -> CheckedChange when the value changes.
using Android.Content;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public class TextView : View
    {
        string _text = "";
        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                TextChanged?.Invoke(this, new Text.TextChangedEventArgs());
                AfterTextChanged?.Invoke(this, new Text.AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        internal bool IsPassword { get; private set; }
        /// <summary>
        /// Setting InputType in code leaves IsPassword as the layout's inputType attribute set it,
        /// so the device screen masks only fields declared as passwords there.
        /// </summary>
        public Text.InputTypes InputType { get; set; }
        public float TextSize { get; set; } = 14;
        public GravityFlags Gravity { get; set; }
        public Graphics.PaintFlags PaintFlags { get; set; }

        /// <summary>Colours and line counts are not shown on the device.</summary>
        public void SetTextColor(Graphics.Color color) { }
        public void SetTextColor(Content.Res.ColorStateList colors) { }
        public void SetLines(int lines) { }

        public event EventHandler<Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<Text.AfterTextChangedEventArgs> AfterTextChanged;

        protected internal override void SetAttributes(Func<string, string> attr)
        {
            base.SetAttributes(attr);
            _text = Platform.Res.Text(attr("text")) ?? "";
            Hint = Platform.Res.Text(attr("hint"));
            IsPassword = attr("inputType")?.Contains("Password") == true;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        /// <summary>There is no cursor; a position past the text throws, as on Android.</summary>
        public void SetSelection(int index) { if (index > Text.Length) throw new IndexOutOfRangeException($"setSelection({index}) out of range"); }
        /// <summary>
        /// Empty here, so focusing never selects the text, unlike Android, where this setting
        /// selects all of it on focus.
        /// </summary>
        public void SetSelectAllOnFocus(bool selectAllOnFocus) { }
    }
    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        internal override bool Clickable => true;
    }

    public class CompoundButton : Button
    {
        bool _checked;
        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles, then the click listeners run.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        protected internal override void SetAttributes(Func<string, string> attr)
        {
            base.SetAttributes(attr);
            _checked = attr("checked") == "true";
        }

        public class CheckedChangeEventArgs : EventArgs { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        /// <summary>What it shows when loaded through ImageService: the SVG text.</summary>
        internal string Svg { get; set; }
        /// <summary>
        /// The scale type is ignored in this stub; on Android it changes how the image is fitted to
        /// the view.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType() { }
            public static ScaleType FitXy { get; } = new();
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public new class LayoutParams(int width, int height) : MarginLayoutParams(width, height)
        {
            public LayoutParams(int width, int height, GravityFlags gravity) : this(width, height) { Gravity = gravity; }
            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>A value picker. Setting Value in code raises nothing; a user's pick (the device's
    /// `pick`) raises ValueChanged.</summary>
    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context) { }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// Value is stored as given, unlike Android's NumberPicker, which clamps it to
        /// MinValue..MaxValue or wraps it when WrapSelectorWheel is on.
        /// </summary>
        public int Value { get; set; }
        public bool WrapSelectorWheel { get; set; }
        internal string[] DisplayedValues { get; private set; }
        public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;
        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        internal void Pick(int value)
        {
            int old = Value;
            Value = value;
            if (old != value) ValueChanged?.Invoke(this, new ValueChangeEventArgs());
        }

        public class ValueChangeEventArgs : EventArgs { }
    }

    public enum ToastLength { Short = 0 }

    /// <summary>Shown = recorded on the device ("toast: text").</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new(text?.ToString());
        public void Show() => Platform.Events.Enqueue("toast: " + _text);
        public void Cancel() { }
    }
}

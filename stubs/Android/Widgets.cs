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
                var before = _text;
                _text = value ?? "";
                TextChanged?.Invoke(this, new Text.TextChangedEventArgs(_text, 0, before.Length, _text.Length));
                AfterTextChanged?.Invoke(this, new Text.AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        internal bool IsPassword { get; private set; }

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

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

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
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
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

        public class CheckedChangeEventArgs(bool isChecked) : EventArgs { public bool IsChecked { get; } = isChecked; }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class ImageView : View { public ImageView(Context context) : base(context) { } }
    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public enum ToastLength { Short = 0, Long = 1 }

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

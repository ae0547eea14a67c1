// Stand-in for the AndroidX / Material libraries the app uses: AppCompatActivity with its action
// bar, AppCompat dialogs (recorded on the device while showing), AppCompat widgets (registered
// under their Java names for layout inflation) and HtmlCompat.
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Views;
using StandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        ActionBar _actionBar;
        /// <summary>Null for the NoActionBar themes.</summary>
        public ActionBar SupportActionBar =>
            (Manifest?.Theme ?? "@style/AppTheme").Contains("NoActionBar") ? null : _actionBar ??= new ActionBar();
    }

    public class ActionBar : Java.Lang.Object
    {
        internal bool DisplayHomeAsUp { get; private set; }
        public string Subtitle { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;
    }

    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;
        public static int DefaultNightMode { get; set; } = -1;
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
    }

    /// <summary>Title, message, optional content view and up to three buttons; a button runs its
    /// handler and dismisses the dialog.</summary>
    public class AlertDialog : AppCompatDialog
    {
        internal AlertDialog(Context context) : base(context) { }
        internal string Title { get; set; }
        internal string Message { get; set; }
        internal View View { get; set; }
        /// <summary>Button texts by which: -1 positive, -2 negative, -3 neutral.</summary>
        internal Dictionary<int, string> Buttons { get; } = new();
        internal readonly Dictionary<int, EventHandler<DialogClickEventArgs>> Handlers = new();

        internal void Press(int which)
        {
            Handlers.GetValueOrDefault(which)?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            int _layout;
            string _title, _message;
            readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> _buttons = new();

            public Builder(Context context, int themeResId) { _context = context; }
            public Builder SetView(int layoutResId) { _layout = layoutResId; return this; }
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-1, text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-2, text, handler)); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-3, text, handler)); return this; }

            public AlertDialog Create()
            {
                var d = new AlertDialog(_context) { Title = _title, Message = _message };
                if (_layout != 0) d.View = LayoutInflater.From(_context).Inflate(_layout, null);
                foreach (var (which, text, handler) in _buttons) { d.Buttons[which] = text; d.Handlers[which] = handler; }
                return d;
            }
        }
    }
}

namespace Android.Content
{
    public class DialogClickEventArgs(int which) : EventArgs { public int Which { get; } = which; }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/AppCompatTextView")]
    public class AppCompatTextView(Context context) : Android.Widget.TextView(context);
    [Register("androidx/appcompat/widget/AppCompatEditText")]
    public class AppCompatEditText(Context context) : Android.Widget.EditText(context);
    [Register("androidx/appcompat/widget/AppCompatButton")]
    public class AppCompatButton(Context context) : Android.Widget.Button(context);
    [Register("androidx/appcompat/widget/AppCompatCheckBox")]
    public class AppCompatCheckBox(Context context) : Android.Widget.CheckBox(context);
    [Register("androidx/appcompat/widget/SwitchCompat")]
    public class SwitchCompat(Context context) : Android.Widget.CompoundButton(context);
    [Register("androidx/appcompat/widget/AppCompatImageView")]
    public class AppCompatImageView(Context context) : Android.Widget.ImageView(context);
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        /// <summary>The text without its tags (ToString of the result).</summary>
        public static Android.Text.ISpanned FromHtml(string source, int flags) =>
            new Android.Text.PlainText(WebUtility.HtmlDecode(Regex.Replace(source, "<[^>]*>", "")));
    }
}

namespace Google.Android.Material.Dialog
{
    internal static class __Namespace { }
}

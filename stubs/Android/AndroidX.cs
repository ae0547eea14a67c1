// Stand-in for the AndroidX / Material libraries the app uses: AppCompatActivity with its action
// bar, AppCompat dialogs (recorded on the device while showing), AppCompat widgets and the other
// layout widgets (registered under their Java names for layout inflation), PopupMenu, SearchView,
// ContextCompat, HtmlCompat, notifications (recorded), Snackbar (recorded), and the namespaces
// the app only imports.
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Views;
using StandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Fragment.App.FragmentActivity
    {
        /// <summary>
        /// In this stub the action bar is created on first use unless the manifest theme's name
        /// contains NoActionBar; in AndroidX it comes from the window decor set up by the theme.
        /// </summary>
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
        /// <summary>
        /// Setting this value here only stores it, whereas AndroidX also applies the night mode to
        /// the activities already running.
        /// </summary>
        public static int DefaultNightMode { get; set; } = -1;
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
    }

    public class AppCompatDialogFragment : Fragment.App.DialogFragment { }

    /// <summary>Title, message, optional content view and up to three buttons; a button runs its
    /// handler and dismisses the dialog.</summary>
    public class AlertDialog : AppCompatDialog
    {
        internal AlertDialog(Context context) : base(context) { }
        internal string Title { get; set; }
        internal string Message { get; set; }
        /// <summary>Button texts by which: -1 positive, -2 negative, -3 neutral.</summary>
        internal Dictionary<int, string> Buttons { get; } = new();
        internal readonly Dictionary<int, EventHandler<DialogClickEventArgs>> Handlers = new();

        internal void Press(int which)
        {
            Handlers.GetValueOrDefault(which)?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            int _layout;
            View _view;
            string _title, _message;
            readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> _buttons = new();

            /// <summary>
            /// This stub ignores themeResId, whereas AndroidX applies it as the dialog's theme.
            /// </summary>
            public Builder(Context context, int themeResId) { _context = context; }
            public Builder SetView(int layoutResId) { _layout = layoutResId; return this; }
            public Builder SetView(View view) { _view = view; return this; }
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(_context.GetString(titleId));
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-1, text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-2, text, handler)); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-3, text, handler)); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetString(textId), handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetString(textId), handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_context.GetString(textId), handler);

            public AlertDialog Create()
            {
                var d = new AlertDialog(_context) { Title = _title, Message = _message, View = _view };
                if (_layout != 0) d.View = LayoutInflater.From(_context).Inflate(_layout, null);
                foreach (var (which, text, handler) in _buttons) { d.Buttons[which] = text; d.Handlers[which] = handler; }
                return d;
            }
        }
    }
}

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs { }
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
    public class AppCompatCheckBox(Context context) : Android.Widget.CompoundButton(context);
    [Register("androidx/appcompat/widget/SwitchCompat")]
    public class SwitchCompat(Context context) : Android.Widget.CompoundButton(context);
    [Register("androidx/appcompat/widget/AppCompatImageView")]
    public class AppCompatImageView(Context context) : Android.Widget.ImageView(context);
    [Register("androidx/appcompat/widget/AppCompatRadioButton")]
    public class AppCompatRadioButton(Context context) : Android.Widget.CompoundButton(context);

    /// <summary>A search box (an options-menu action view): a new query text, typed (the
    /// device's `type search ...`) or set in code, raises QueryTextChange.</summary>
    [Register("androidx/appcompat/widget/SearchView")]
    public class SearchView(Context context) : Android.Widget.LinearLayout(context)
    {
        internal string Query { get; private set; } = "";
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        /// <summary>
        /// In this stub the submit argument is ignored, whereas AndroidX also submits the query
        /// when it is true.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            query ??= "";
            if (query == Query) return;
            Query = query;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query));
        }

        /// <summary>
        /// This does nothing in this stub, whereas AndroidX removes focus from the search box.
        /// </summary>
        public void ClearFocus() { }

        public class QueryTextChangeEventArgs(string newText) : EventArgs { public string NewText { get; } = newText; }
    }

    /// <summary>Show puts it on the device (StandIn.Platform.Popup); choosing an item (the device's
    /// `popup`) dismisses it and raises MenuItemClick; an item with a submenu opens the submenu.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context _context;
        public PopupMenu(Context context, View anchor) { _context = context; }
        public IMenu Menu { get; } = new Android.Views.Menu();
        public MenuInflater MenuInflater => new(_context);
        /// <summary>The menu on screen: Menu, or the submenu opened from it.</summary>
        internal IMenu Shown { get; private set; }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void SetForceShowIcon(bool forceShowIcon) { }
        public void Show() { Shown = Menu; Platform.Popup = this; }
        public void Dismiss() { Shown = null; if (Platform.Popup == this) Platform.Popup = null; }

        internal void Choose(IMenuItem item)
        {
            if (item.HasSubMenu) { Shown = item.SubMenu; return; }
            Dismiss();
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
        }

        public class MenuItemClickEventArgs(IMenuItem item) : EventArgs { public IMenuItem Item { get; } = item; }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>A drawable (or colour) resource; unknown ids throw as on Android.</summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id)
        {
            Platform.Res.GetResourceEntryName(id);
            return new Android.Graphics.Drawables.Drawable(id);
        }

        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id)
        {
            // This stub returns an empty colour list for any existing id, whereas AndroidX returns
            // the resource's colours.
            Platform.Res.GetResourceEntryName(id);
            return new Android.Content.Res.ColorStateList();
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityHigh = 1;

        public class Builder(Context context, string channelId) : Java.Lang.Object
        {
            string _title, _text;
            public Builder SetContentTitle(string title) { _title = title; return this; }
            public Builder SetContentText(string text) { _text = text; return this; }
            /// <summary>
            /// This stub ignores the icon, priority, ongoing and auto-cancel settings, whereas
            /// AndroidX stores them in the notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetPriority(int pri) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Android.App.Notification Build() => new() { Title = _title, Text = _text };
        }
    }

    /// <summary>A posted notification is recorded as an event ("notification: title — text").</summary>
    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new();
        /// <summary>
        /// This stub ignores the id and records every call, whereas AndroidX replaces a shown
        /// notification that has the same id.
        /// </summary>
        public void Notify(int id, Android.App.Notification notification) => Platform.Events.Enqueue("notification: " + notification);
    }
}

namespace AndroidX.CardView.Widget
{
    [Register("androidx/cardview/widget/CardView")]
    public class CardView(Context context) : Android.Widget.FrameLayout(context)
    {
        public float Radius { get; set; }
        public bool UseCompatPadding { get; set; }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    [Register("androidx/constraintlayout/widget/ConstraintLayout")]
    public class ConstraintLayout(Context context) : ViewGroup(context);
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>The user's pull (the device's `pull`) shows the spinner and raises Refresh.</summary>
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout")]
    public class SwipeRefreshLayout(Context context) : ViewGroup(context)
    {
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;

        internal void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.SlidingPaneLayout.Widget
{
    /// <summary>Two panes on a phone: the second child (the main content) covers the first,
    /// which shows only while the layout is open.</summary>
    [Register("androidx/slidingpanelayout/widget/SlidingPaneLayout")]
    public class SlidingPaneLayout(Context context) : ViewGroup(context)
    {
        public bool IsOpen { get; private set; }
        internal override bool Shows(View child) => ChildCount < 2 || (child == GetChildAt(0)) == IsOpen;
        public bool OpenPane() => IsOpen = true;
        public bool Close() { IsOpen = false; return true; }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton")]
    public class FloatingActionButton(Context context) : global::Android.Widget.ImageView(context);

    [Register("com/google/android/material/floatingactionbutton/ExtendedFloatingActionButton")]
    public class ExtendedFloatingActionButton(Context context) : global::Android.Widget.Button(context);
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>Shown = recorded on the device ("snackbar: text").</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0;
        readonly string _text;
        Snackbar(string text) { _text = text; }
        public static Snackbar Make(View view, string text, int duration) =>
            view != null ? new(text) : throw new ArgumentException("No suitable parent found from the given view.");
        public void Show() => Platform.Events.Enqueue("snackbar: " + _text);
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        /// <summary>
        /// FromHtml below drops every tag and all styling and ignores flags, whereas AndroidX keeps
        /// spans such as bold and links and turns line-break and paragraph tags into line breaks.
        /// </summary>
        public const int FromHtmlModeLegacy = 0;
        /// <summary>The text without its tags (ToString of the result).</summary>
        public static Android.Text.ISpanned FromHtml(string source, int flags) =>
            new Android.Text.PlainText(WebUtility.HtmlDecode(Regex.Replace(source, "<[^>]*>", "")));
    }
}

// Namespaces the app only imports.
namespace Google.Android.Material.Dialog { internal static class __Namespace { } }
namespace Google.Android.Material.Card { internal static class __Namespace { } }
namespace Google.Android.Material.AppBar { internal static class __Namespace { } }
namespace AndroidX.Core.View { internal static class __Namespace { } }
namespace AndroidX.Core.Provider { internal static class __Namespace { } }
namespace AndroidX.CoordinatorLayout.Widget { internal static class __Namespace { } }
namespace Android.Preferences { internal static class __Namespace { } }
namespace Android.Provider { public static class DocumentsContract { } }
namespace Android.Telephony { internal static class __Namespace { } }
namespace Android.Webkit { internal static class __Namespace { } }
namespace Android.Accessibilities { internal static class __Namespace { } }
namespace Android.Renderscripts { public sealed class ScriptGroup { ScriptGroup() { } } }
namespace FFImageLoading.Views { internal static class __Namespace { } }

// Stand-in for Android.Views (View tree, layout and menu inflation from the app's XML resources,
// menus, window), Android.Views.Animations and Android.Text.
// Inflation: a plain tag is Android.Widget.X or Android.Views.X; a dotted Java class name goes
// through Java.Interop.TypeManager (packages registered by the binding assemblies and by the
// stand-in's [Register] classes). Each view reads the XML attributes it knows in SetAttributes.
using System.Xml.Linq;
using Android.Content;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Top = 48, Right = 5, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

    public interface IViewParent : Runtime.IJavaObject { }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            if (LongClick == null) return false;
            var e = new LongClickEventArgs(true);
            LongClick(this, e);
            return e.Handled;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public virtual View FindViewById(int id) => Id == id ? this : null;

        public ViewPropertyAnimator Animate() => new(this);

        /// <summary>Reads the XML attributes (android: namespace, local names) this view knows.</summary>
        internal protected virtual void SetAttributes(Func<string, string> attr)
        {
            Visibility = attr("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
        }

        public class LongClickEventArgs(bool handled) : EventArgs { public bool Handled { get; set; } = handled; }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new();
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        public void RemoveAllViews()
        {
            foreach (var c in _children) c.Parent = null;
            _children.Clear();
        }

        public override View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (var c in _children)
                if (c.FindViewById(id) is View v) return v;
            return null;
        }
    }

    /// <summary>Applies the end values at once (the animation has run).</summary>
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        internal ViewPropertyAnimator(View view) { _view = view; }
        public ViewPropertyAnimator TranslationX(float value) { _view.TranslationX = value; return this; }
        public ViewPropertyAnimator TranslationY(float value) { _view.TranslationY = value; return this; }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetInterpolator(Animation.ITimeInterpolator value) => this;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        readonly Context _context;
        LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) => new(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Platform.Res.Xml(resource));
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Build(XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                var included = Build(Platform.Res.Xml(ResourceId((string)e.Attribute("layout"), "layout")));
                if (e.Attribute(Android + "id") is XAttribute id) included.Id = ResourceId(id.Value, "id");
                return included;
            }
            var type = ViewType(e.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, _context);
            if (e.Attribute(Android + "id") is XAttribute idAttr) view.Id = ResourceId(idAttr.Value, "id");
            view.SetAttributes(name => e.Attribute(Android + name)?.Value);
            foreach (var child in e.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }

        internal static int ResourceId(string reference, string type)
        {
            if (reference.StartsWith("@android:id/")) return typeof(Resource.Id).GetField(Capitalize(reference[12..]))?.GetValue(null) as int? ?? 0;
            return Platform.Res.GetIdentifier(reference[(reference.IndexOf('/') + 1)..], type, null);
        }

        static string Capitalize(string s) => char.ToUpperInvariant(s[0]) + s[1..];

        static Type ViewType(string tag)
        {
            var t = !tag.Contains('.')
                ? typeof(View).Assembly.GetType("Android.Widget." + tag) ?? typeof(View).Assembly.GetType("Android.Views." + tag)
                : Java.Interop.TypeManager.GetJavaToManagedType(tag);
            return t ?? throw new InflateException($"Binary XML: Error inflating class {tag}");
        }
    }

    public class InflateException(string message) : Exception(message);

    public interface IMenuItem : Runtime.IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
    }

    public interface IMenu : Runtime.IJavaObject
    {
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        int Size();
    }

    internal sealed class MenuItem(int id, string title, bool visible) : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; } = id;
        public Java.Lang.ICharSequence TitleFormatted { get; } = new Text.PlainText(title);
        public bool IsVisible { get; } = visible;
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<IMenuItem> Items = new();
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => Items.Count;
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        internal MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Platform.Res.Xml(menuRes).Descendants("item"))
                ((Menu)menu).Items.Add(new MenuItem(
                    LayoutInflater.ResourceId((string)item.Attribute(Android + "id"), "id"),
                    Platform.Res.Text((string)item.Attribute(Android + "title")),
                    (string)item.Attribute(Android + "visible") != "false"));
        }
    }

    public class Window : Java.Lang.Object
    {
        public GravityFlags Gravity { get; private set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }

    public interface IWindowManager : Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = Platform.Res.DisplayMetrics.WidthPixels;
            outMetrics.HeightPixels = Platform.Res.DisplayMetrics.HeightPixels;
        }
    }
}

namespace Android.Views.Animations
{
    public class DecelerateInterpolator : Java.Lang.Object, Animation.ITimeInterpolator { }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    /// <summary>A char sequence holding plain text.</summary>
    internal sealed class PlainText(string text) : Java.Lang.Object, ISpanned
    {
        public override string ToString() => text;
    }

    public class TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) : EventArgs
    {
        public IEnumerable<char> Text { get; } = text;
        public int Start { get; } = start;
        public int BeforeCount { get; } = before;
        public int AfterCount { get; } = after;
    }

    public class AfterTextChangedEventArgs : EventArgs { }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }
    }
}

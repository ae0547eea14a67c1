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
    public enum GravityFlags { Top = 48, Bottom = 80, Start = 8388611, End = 8388613, Center = 17 }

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
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float Alpha { get; set; } = 1;
        public float Elevation { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public Graphics.Drawables.Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>Position in the parent, set by the parent that lays it out (rows, floor plan).</summary>
        public int Left { get; internal set; }
        public int Top { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        /// <summary>
        /// In this stub any view with a parent gives the same shared token, while Android gives a
        /// token only once the view is attached to a window.
        /// </summary>
        public OS.IBinder WindowToken => Parent != null ? OS.Binder.Token : null;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>Takes a touch (else the touch goes to the view beneath or the parent).</summary>
        internal virtual bool Clickable => Click != null;
        internal bool LongClickable => LongClick != null;

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            if (LongClick == null) return false;
            LongClick(this, new LongClickEventArgs());
            return true;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public virtual View FindViewById(int id) => Id == id ? this : null;

        public float GetY() => Top + TranslationY;
        internal void SetY(float y) => TranslationY = y - Top;

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : new Graphics.Drawables.Drawable(resid);
        public void SetBackgroundColor(Graphics.Color color) => Background = new Graphics.Drawables.ColorDrawable(color);
        /// <summary>
        /// In this stub the animation is ignored and the view keeps its values, unlike Android,
        /// which runs it on the view.
        /// </summary>
        public void StartAnimation(Animations.Animation animation) { }

        public ViewPropertyAnimator Animate() => new(this);

        /// <summary>Reads the XML attributes (android: namespace, local names) this view knows.</summary>
        internal protected virtual void SetAttributes(Func<string, string> attr)
        {
            Visibility = attr("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
        }

        public class LongClickEventArgs : EventArgs { }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new();
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        /// <summary>Whether a child is on screen when visible (a pane layout hides one).</summary>
        internal virtual bool Shows(View child) => true;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child); }

        /// <summary>
        /// Unlike Android, which throws when the child already has a parent, this stub quietly
        /// detaches the child from its old parent and adds it here; it also sets position and size
        /// from the layout params at once instead of in a layout pass.
        /// </summary>
        public void AddView(View child)
        {
            (child.Parent as ViewGroup)?.RemoveView(child);
            child.Parent = this;
            _children.Add(child);
            if (child.LayoutParameters is MarginLayoutParams m) { child.Left = m.LeftMargin; child.Top = m.TopMargin; }
            // MatchParent (-1) and WrapContent (-2) both give a size of 0 in this stub, where
            // Android would measure the view to the parent's or its content's size.
            if (child.LayoutParameters is { } lp) { child.Width = Math.Max(lp.Width, 0); child.Height = Math.Max(lp.Height, 0); }
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child)) child.Parent = null;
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

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams(int width, int height) : LayoutParams(width, height)
        {
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int MarginEnd { get; set; }
        }
    }

    /// <summary>Applies the end values the app reads back at once (the animation has run); the end
    /// action runs next on the UI thread, whether or not Start is called.</summary>
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        internal ViewPropertyAnimator(View view) { _view = view; }
        public ViewPropertyAnimator TranslationX(float value) { _view.TranslationX = value; return this; }
        public ViewPropertyAnimator TranslationY(float value) { _view.TranslationY = value; return this; }
        public ViewPropertyAnimator Alpha(float value) { _view.Alpha = value; return this; }
        /// <summary>
        /// Rotation is ignored in this stub, unlike Android, which animates the view's rotation.
        /// </summary>
        public ViewPropertyAnimator Rotation(float value) => this;
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetInterpolator(Animation.ITimeInterpolator value) => this;
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { Platform.Loop.Post(runnable.Run); return this; }
        public void Start() { }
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
            // With a root but attachToRoot false, this stub takes nothing from the root, unlike
            // Android, which gives the inflated view layout params generated by the root.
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

    public enum ShowAsAction { IfRoom = 1, Always = 2 }

    public interface IMenuItem : Runtime.IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        View ActionView { get; }
        bool HasSubMenu { get; }
        IMenu SubMenu { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetVisible(bool visible);
        void SetShowAsAction(ShowAsAction actionEnum);
        bool CollapseActionView();
    }

    public interface IMenu : Runtime.IJavaObject
    {
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    internal sealed class MenuItem(int id, string title, bool visible) : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; } = id;
        internal int Order { get; init; }
        public Java.Lang.ICharSequence TitleFormatted { get; private set; } = new Text.PlainText(title);
        public bool IsVisible { get; private set; } = visible;
        public View ActionView { get; internal set; }
        public bool HasSubMenu => SubMenu != null;
        public IMenu SubMenu { get; internal set; }
        public IMenuItem SetTitle(Java.Lang.ICharSequence title) { TitleFormatted = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) { }
        public bool CollapseActionView() => ActionView != null;
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new();
        public IMenuItem GetItem(int index) => Items[index];
        /// <summary>Searches submenus too, as Android does.</summary>
        public IMenuItem FindItem(int id) =>
            Items.FirstOrDefault(i => i.ItemId == id) ?? Items.Select(i => i.SubMenu?.FindItem(id)).FirstOrDefault(i => i != null);
        public int Size() => Items.Count;

        /// <summary>Kept sorted by order (stable).</summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title, true) { Order = order };
            Items.Insert(Items.Count(i => i.Order <= order), item);
            return item;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        readonly Context _context;
        internal MenuInflater(Context context) { _context = context; }

        public void Inflate(int menuRes, IMenu menu) => Add((Menu)menu, Platform.Res.Xml(menuRes));

        /// <summary>Items in XML order; a nested &lt;menu&gt; becomes the item's submenu; an
        /// actionViewClass (any namespace) is created as the item's action view.</summary>
        void Add(Menu menu, XElement xml)
        {
            foreach (var item in xml.Elements("item"))
            {
                var m = new MenuItem(
                    LayoutInflater.ResourceId((string)item.Attribute(Android + "id"), "id"),
                    Platform.Res.Text((string)item.Attribute(Android + "title")),
                    (string)item.Attribute(Android + "visible") != "false");
                if (item.Attributes().FirstOrDefault(a => a.Name.LocalName == "actionViewClass") is XAttribute cls)
                    m.ActionView = (View)Activator.CreateInstance(Java.Interop.TypeManager.GetJavaToManagedType(cls.Value), _context);
                if (item.Element("menu") is XElement sub) Add((Menu)(m.SubMenu = new Menu()), sub);
                menu.Items.Add(m);
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(View decorView = null) { DecorView = decorView; }
        public View DecorView { get; }
        /// <summary>Where and how large the window is does not change what it shows here.</summary>
        public void SetGravity(GravityFlags gravity) { }
        public void SetLayout(int width, int height) { }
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
            // Only the width and height are filled in this stub, unlike Android, which also sets
            // the density and the other metrics.
            outMetrics.WidthPixels = Platform.Res.DisplayMetrics.WidthPixels;
            outMetrics.HeightPixels = Platform.Res.DisplayMetrics.HeightPixels;
        }
    }
}

namespace Android.Views.Animations
{
    /// <summary>A view animation resource; it changes nothing that the app reads back.</summary>
    public class Animation : Java.Lang.Object
    {
        internal Animation() { }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            Platform.Res.GetResourceEntryName(id);
            return new Animation();
        }
    }

    public class DecelerateInterpolator : Java.Lang.Object, global::Android.Animation.ITimeInterpolator { }
    public class OvershootInterpolator(float tension) : Java.Lang.Object, global::Android.Animation.ITimeInterpolator { }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { }

    /// <summary>There is no soft keyboard: hiding it always succeeds.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    [Flags]
    public enum InputTypes { ClassText = 1, TextFlagCapCharacters = 4096 }

    /// <summary>A char sequence holding plain text.</summary>
    internal sealed class PlainText(string text) : Java.Lang.Object, ISpanned
    {
        public override string ToString() => text;
    }

    public class TextChangedEventArgs : EventArgs { }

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

        public static class Attribute
        {
            public const int StatePressed = 16842919;
        }
    }
}

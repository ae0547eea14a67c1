// Stand-in for AndroidX.Fragment.App (fragments, dialog fragments, fragment managers, the
// fragment pager adapter), AndroidX.ViewPager.Widget.ViewPager and Material's TabLayout.
// A ViewPager populates on its next layout pass (posted on the UI thread): the current page and
// its neighbours, each fragment registered as "android:switcher:{pagerId}:{position}", the
// current one with UserVisibleHint true and the one it replaces false; only the current page is
// visible.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;
using StandIn;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragments;
        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(() => this);
    }

    public class Fragment : Java.Lang.Object
    {
        FragmentManager _children;
        public FragmentActivity Activity { get; internal set; }
        public Android.Content.Res.Resources Resources => Platform.Res;
        public FragmentManager ChildFragmentManager => _children ??= new FragmentManager(() => Activity);
        internal View View { get; private set; }
        internal string Tag { get; set; }
        public virtual bool UserVisibleHint { get; set; } = true;
        public string GetString(int resId) => Platform.Res.GetString(resId);

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }

        /// <summary>Its view, created in the container, then resumed.</summary>
        internal View CreateView(ViewGroup container)
        {
            View = OnCreateView(LayoutInflater.From(Activity), container, null);
            if (View != null) OnViewCreated(View, null);
            // Only OnCreateView, OnViewCreated and OnResume run here, and the stub has no OnCreate
            // or OnStart. AndroidX calls both before it resumes a fragment.
            OnResume();
            return View;
        }
    }

    /// <summary>Show (a committed transaction, so on the next UI turn) creates the dialog through
    /// OnCreateDialog, shows it and resumes the fragment; dismissing the dialog removes it.</summary>
    public class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; private set; }
        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new(Activity);

        public void Show(FragmentTransaction transaction, string tag)
        {
            Platform.Loop.Post(() =>
            {
                transaction.Manager.Add(this, tag);
                Dialog = OnCreateDialog(null);
                Dialog.DismissEvent += (_, _) => transaction.Manager.Remove(this);
                Dialog.Show();
                OnResume();
            });
        }

        public void Dismiss() => Dialog?.Dismiss();
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Func<FragmentActivity> _host;
        readonly List<Fragment> _fragments = new();
        internal FragmentManager(Func<FragmentActivity> host) { _host = host; }

        public FragmentTransaction BeginTransaction() => new(this);
        public Fragment FindFragmentByTag(string tag) => _fragments.LastOrDefault(f => f.Tag == tag);

        internal void Add(Fragment fragment, string tag)
        {
            fragment.Activity = _host();
            fragment.Tag = tag;
            _fragments.Add(fragment);
        }

        internal void Remove(Fragment fragment) => _fragments.Remove(fragment);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentTransaction(FragmentManager manager) { Manager = manager; }
        internal FragmentManager Manager { get; }
    }

    /// <summary>
    /// The behavior argument is ignored, so every page gets the user-visible-hint handling. In
    /// AndroidX, BehaviorResumeOnlyCurrentFragment instead resumes only the current page.
    /// </summary>
    public abstract class FragmentPagerAdapter(FragmentManager fm, int behavior) : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;

        public abstract Fragment GetItem(int position);

        /// <summary>The page's fragment: the one registered under the pager's tag, else a new one
        /// from GetItem, registered, not (yet) visible to the user.</summary>
        internal override Fragment Instantiate(int pagerId, int position)
        {
            var tag = $"android:switcher:{pagerId}:{position}";
            var f = fm.FindFragmentByTag(tag);
            if (f != null) return f;
            f = GetItem(position);
            fm.Add(f, tag);
            f.UserVisibleHint = false;
            return f;
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        internal abstract Fragment.App.Fragment Instantiate(int pagerId, int position);
    }

    [Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager(Context context) : ViewGroup(context)
    {
        PagerAdapter _adapter;
        readonly Dictionary<int, Fragment.App.Fragment> _pages = new();
        readonly List<IOnPageChangeListener> _listeners = new();
        Fragment.App.Fragment _primary;
        bool _layoutPending;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _pages.Clear(); _primary = null; CurrentItem = 0;
                RemoveAllViews();
                RequestLayout();
            }
        }

        internal int CurrentItem { get; private set; }
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            // The smoothScroll argument is ignored and the page simply switches on the next layout
            // pass. AndroidX animates the scroll when smoothScroll is true.
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item != CurrentItem)
            {
                CurrentItem = item;
                foreach (var l in _listeners.ToList()) l.OnPageSelected(item);
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
            RequestLayout();
        }

        void RequestLayout()
        {
            if (_layoutPending) return;
            _layoutPending = true;
            Platform.Loop.Post(Populate);
        }

        void Populate()
        {
            _layoutPending = false;
            if (_adapter == null || _adapter.Count == 0) return;
            var added = new List<int>();
            // Pages are only ever added here: a page more than one away from the current one keeps
            // its fragment and its hidden view. In AndroidX, FragmentPagerAdapter detaches such a
            // fragment, which destroys its view.
            for (int p = Math.Max(0, CurrentItem - 1); p <= Math.Min(_adapter.Count - 1, CurrentItem + 1); p++)
                if (!_pages.ContainsKey(p)) { _pages[p] = _adapter.Instantiate(Id, p); added.Add(p); }
            var current = _pages[CurrentItem];
            if (current != _primary)
            {
                if (_primary != null) _primary.UserVisibleHint = false;
                current.UserVisibleHint = true;
                _primary = current;
            }
            foreach (var p in added)
                if (_pages[p].CreateView(this) is View v) AddView(v);
            foreach (var (p, f) in _pages)
                if (f.View != null) f.View.Visibility = p == CurrentItem ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Only OnPageSelected is declared here. AndroidX's interface also has OnPageScrolled and
        /// OnPageScrollStateChanged.
        /// </summary>
        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs(int position) : EventArgs { public int Position { get; } = position; }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>The tabs are views in a strip, the layout's first child (each with margin layout
    /// params); tapping one selects it.</summary>
    [Register("com/google/android/material/tabs/TabLayout")]
    public class TabLayout : global::Android.Widget.FrameLayout
    {
        readonly global::Android.Widget.LinearLayout _strip;
        readonly List<Tab> _tabs = new();

        public TabLayout(Context context) : base(context)
        {
            _strip = new global::Android.Widget.LinearLayout(context);
            AddView(_strip);
        }

        public int TabCount => _tabs.Count;
        internal int SelectedTabPosition { get; private set; } = -1;
        public Tab NewTab() => new(this);

        public void AddTab(Tab tab)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            _strip.AddView(tab.View, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
            if (SelectedTabPosition < 0) Select(tab.Position);
        }

        internal void Select(int position)
        {
            SelectedTabPosition = position;
            foreach (var t in _tabs) t.View.Checked = t.Position == position;
        }

        public sealed class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent) { View = new TabView(parent, this); }
            internal TabView View { get; }
            internal int Position { get; set; }
            public Tab SetText(string text) { View.Text = text; return this; }
        }

        /// <summary>A tab's view: its text, checked when selected.</summary>
        internal sealed class TabView(TabLayout parent, Tab tab) : global::Android.Widget.CompoundButton(parent.Context)
        {
            public override bool PerformClick()
            {
                base.PerformClick();
                parent.Select(tab.Position);
                return true;
            }
        }

        public class TabLayoutOnPageChangeListener(TabLayout tabLayout) : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            public void OnPageSelected(int position) => tabLayout.Select(position);
        }
    }
}

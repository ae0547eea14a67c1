// Stand-in for Android.App: Application, Activity (lifecycle driven by StandIn.Platform on the UI
// thread, options menu, results), Dialog, and the manifest attributes.
using Android.Content;
using Android.Views;
using StandIn;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public bool Exported { get; set; }
    }

    public class Application : Context
    {
        public static Context Context => Platform.Application;
    }

    public class Activity : Context
    {
        ViewGroup _content;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Resumed, Destroyed, IsRecreated;
        bool _menuBuilt;
        /// <summary>The options menu built by OnCreateOptionsMenu, or null if it returned false.</summary>
        internal IMenu OptionsMenu { get; private set; }
        /// <summary>Raised after each OnResume (views that run on their own, like Lottie, start then).</summary>
        internal event Action AfterResume;

        public Intent Intent { get; set; }
        public string Title { get; set; }

        internal ActivityAttribute Manifest =>
            (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));

        /// <summary>The content root (Android.Resource.Id.Content).</summary>
        internal ViewGroup ContentView => _content ??= new Widget.FrameLayout(this) { Id = Resource.Id.Content };

        internal void Create()
        {
            Title = Manifest?.Label ?? "PelvaNo";
            OnCreate(null);
        }

        internal void Resume()
        {
            Resumed = true;
            OnResume();
            if (!_menuBuilt)
            {
                _menuBuilt = true;
                OptionsMenu = new Menu();
                if (!OnCreateOptionsMenu(OptionsMenu)) OptionsMenu = null;
            }
            AfterResume?.Invoke();
        }

        internal void Destroy()
        {
            if (Destroyed) return;
            Destroyed = true; Resumed = false;
            foreach (var d in Platform.Dialogs.Where(d => d.Context == this).ToList()) d.Dismiss();
            OnDestroy();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => Platform.Finish(this);
        public void FinishAffinity() => Platform.FinishAffinity(this);
        public void Recreate() => Platform.Recreate(this);

        public override void StartActivity(Intent intent) => Platform.StartActivity(intent, this, -1);
        public void StartActivityForResult(Type type, int requestCode) =>
            Platform.StartActivity(new Intent(this, type), this, requestCode);

        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public void RunOnUiThread(Action action) => Platform.Loop.Post(action);

        public void SetContentView(int layoutResID)
        {
            ContentView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentView, true);
        }

        public T FindViewById<T>(int id) where T : View => ContentView.FindViewById<T>(id);
        public View FindViewById(int id) => ContentView.FindViewById(id);

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new(this);
        public IWindowManager WindowManager { get; } = new WindowManager();
    }

    /// <summary>A dialog window. Show/Dismiss record it on the device (StandIn.Platform.Dialogs).</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public Window Window { get; } = new();
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        public event EventHandler DismissEvent;
        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Platform.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Platform.Dialogs.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : Runtime.IJavaObject { }

    public class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener : Runtime.IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }
}

namespace Com.Airbnb.Lottie
{
    /// <summary>Plays its animation once its activity is resumed: the listeners get start and end.</summary>
    [Android.Runtime.Register("com/airbnb/lottie/LottieAnimationView")]
    public class LottieAnimationView : AndroidX.AppCompat.Widget.AppCompatImageView
    {
        readonly List<Android.Animation.Animator.IAnimatorListener> _listeners = new();
        bool _played;

        public LottieAnimationView(Android.Content.Context context) : base(context)
        {
            if (context is Android.App.Activity a) a.AfterResume += () => Platform.Loop.Post(Play);
        }

        public void AddAnimatorListener(Android.Animation.Animator.IAnimatorListener listener) => _listeners.Add(listener);

        void Play()
        {
            if (_played || Handle == IntPtr.Zero) return;
            _played = true;
            var animator = new Android.Animation.Animator();
            foreach (var l in _listeners.ToList()) l.OnAnimationStart(animator);
            foreach (var l in _listeners.ToList()) l.OnAnimationEnd(animator);
        }
    }
}

namespace FFImageLoading
{
    public sealed class ImageService
    {
        public static ImageService Instance { get; } = new();
        public void Initialize() { }
        /// <summary>Nothing is cached here: a completed task (it is Wait()ed on the UI thread).</summary>
        public Task InvalidateCacheAsync(Cache.CacheType cacheType) => Task.CompletedTask;
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All }
}

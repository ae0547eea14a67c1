// Stand-in for Android.App: Application, Activity (lifecycle driven by StandIn.Platform on the UI
// thread, options menu, results, new intents, configuration changes), Dialog, Service,
// notifications, the manifest attributes; Android.Media; Lottie; FFImageLoading (the SVG given
// is kept on the image view).
using Android.Content;
using Android.Views;
using StandIn;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; } = Content.PM.ScreenOrientation.Unspecified;
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public bool Exported { get; set; }
    }

    /// <summary>The data an activity answers for (a VIEW link such as mycallbackscheme://result).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public Content.PM.ForegroundService ForegroundServiceType { get; set; }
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
        internal bool Destroyed, IsRecreated;
        bool _menuBuilt;
        /// <summary>The options menu built by OnCreateOptionsMenu, or null if it returned false.</summary>
        internal IMenu OptionsMenu { get; private set; }
        Window _window;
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
            Platform.Res.Configuration.Orientation = Platform.OrientationFor(this);
            OnCreate(null);
        }

        internal void NewIntent(Intent intent) => OnNewIntent(intent);
        internal void ConfigurationChanged(Content.Res.Configuration config) => OnConfigurationChanged(config);

        internal void Resume()
        {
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
            Destroyed = true;
            foreach (var d in Platform.Dialogs.Where(d => d.Context == this).ToList()) d.Dismiss();
            OnDestroy();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => Platform.Finish(this);
        public void FinishAffinity() => Platform.FinishAffinity(this);
        public void Recreate() => Platform.Recreate(this);

        public override void StartActivity(Intent intent) => Platform.StartActivity(intent, this, -1);
        public void StartActivityForResult(Type type, int requestCode) =>
            Platform.StartActivity(new Intent(this, type), this, requestCode);
        public void StartActivityForResult(Intent intent, int requestCode) => Platform.StartActivity(intent, this, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        /// <summary>
        /// Ignored here, so no transition is played, where Android would use the given enter and
        /// exit animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        /// <summary>
        /// The action is always queued on the loop, even when called on the UI thread, where
        /// Android runs it at once.
        /// </summary>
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
        /// <summary>Its DecorView holds the content root.</summary>
        public Window Window
        {
            get
            {
                if (_window != null) return _window;
                var decor = new Widget.FrameLayout(this);
                decor.AddView(ContentView);
                return _window = new Window(decor);
            }
        }
    }

    /// <summary>A dialog window. Show/Dismiss record it on the device (StandIn.Platform.Dialogs).</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }
        internal Context Context { get; }
        /// <summary>The dialog's own view (content), if any.</summary>
        internal View View { get; set; }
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

    public enum StartCommandResult { Sticky = 1 }
    [Flags] public enum StartCommandFlags { None = 0 }

    /// <summary>Started and stopped through Context.StartService/StopService (StandIn.Platform.Services).</summary>
    public abstract class Service : Context
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract OS.IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }
        public virtual void OnTaskRemoved(Intent rootIntent) { }
        public void StopSelf() => Platform.StopService(GetType());
        /// <summary>Recorded as an event ("foreground: title").</summary>
        public void StartForeground(int id, Notification notification, Content.PM.ForegroundService foregroundServiceType) =>
            Platform.Events.Enqueue("foreground: " + notification.Title);
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title { get; init; }
        internal string Text { get; init; }
        public override string ToString() => string.IsNullOrEmpty(Text) ? Title : Title + " — " + Text;
    }

    public enum NotificationImportance { High = 4 }

    /// <summary>How notifications sound or vibrate is not shown on the device.</summary>
    public class NotificationChannel(string id, string name, NotificationImportance importance) : Java.Lang.Object
    {
        public string Description { get; set; }
        public void EnableVibration(bool vibration) { }
        public void SetSound(Net.Uri sound, Media.AudioAttributes audioAttributes) { }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is registered, so the channel is never created or updated as it would be on
        /// Android.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }
    public enum AudioContentType { Sonification = 4 }
    public enum AudioUsageKind { Notification = 5 }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) => Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The builder drops the content type and usage, so the built attributes carry neither,
            /// unlike Android's builder.
            /// </summary>
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetUsage(AudioUsageKind usage) => this;
            public AudioAttributes Build() => new();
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
            // Start and end reach the listeners back to back with no frames drawn between, whereas
            // Lottie reports the end only after the animation has run.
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
        public Work.TaskParameter LoadString(string data, Work.DataEncodingType encoding = Work.DataEncodingType.Raw) => new(data);
    }

    /// <summary>Loading into an image view: the view keeps the SVG text.</summary>
    public static class TaskParameterExtensions
    {
        public static void Into(this Work.TaskParameter parameters, Android.Widget.ImageView imageView) => imageView.Svg = parameters.Data;

        public static Task IntoAsync(this Work.TaskParameter parameters, Android.Widget.ImageView imageView)
        {
            parameters.Into(imageView);
            return Task.CompletedTask;
        }
    }
}

namespace FFImageLoading.Work
{
    public enum DataEncodingType { Raw = 0 }
    public interface IDataResolver { }

    public class TaskParameter(string data)
    {
        internal string Data { get; } = data;
        /// <summary>
        /// The resolver is ignored, so the SVG text is stored as given and never drawn, where
        /// FFImageLoading would render it with the resolver.
        /// </summary>
        public TaskParameter WithCustomDataResolver(IDataResolver resolver) => this;
    }
}

namespace FFImageLoading.Svg.Platform
{
    public class SvgDataResolver(int vectorWidth, int vectorHeight) : Work.IDataResolver;
}

namespace FFImageLoading.Cache
{
    public enum CacheType { All = 2 }
}

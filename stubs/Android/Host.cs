// Stand-in for the Android runtime underneath the app: the UI thread (a single-threaded
// SynchronizationContext), the activity stack, the app's data folder, and the record of what the
// user sees (toasts, dialogs, screens started outside the app, crashes) for the device and tests.
using System.Collections.Concurrent;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;

namespace StandIn
{
    /// <summary>The UI thread. Idle = nothing queued or running and no async void operation started
    /// on it still running.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback cb, object state)> _queue = new();
        readonly Thread _thread;
        int _pending, _operations;

        public UiLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == _thread) { d(state); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => Post(_ => action(), null);
        public void Invoke(Action action) => Send(_ => action(), null);

        /// <summary>Waits until idle; false on timeout.</summary>
        public bool WaitIdle(int timeoutMs = 30000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            int quiet = 0;
            while (Environment.TickCount64 < end)
            {
                quiet = Volatile.Read(ref _pending) == 0 && Volatile.Read(ref _operations) == 0 ? quiet + 1 : 0;
                if (quiet >= 3) return true;
                Thread.Sleep(5);
            }
            return false;
        }

        void Run()
        {
            SetSynchronizationContext(this);
            // the phone's locale: Greek, so amounts read "12,80 €" as the app's users see them
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("el-GR");
            foreach (var (cb, state) in _queue.GetConsumingEnumerable())
            {
                try { cb(state); }
                catch (Exception e) { Platform.Crashes.Add(e); }
                finally { Interlocked.Decrement(ref _pending); }
            }
        }
    }

    /// <summary>Process-wide platform state: one app, one task (activity stack), one data folder.</summary>
    public static class Platform
    {
        public static UiLoop Loop { get; } = new();
        internal static Assembly App { get; private set; }
        internal static string DataDir { get; private set; }
        public static Resources Res { get; private set; }
        internal static Application Application { get; private set; }

        /// <summary>The task's activities, bottom first.</summary>
        public static List<Activity> Stack { get; } = new();
        /// <summary>Every activity created since the start, in order.</summary>
        public static List<Activity> History { get; } = new();
        public static List<Android.App.Dialog> Dialogs { get; } = new();
        /// <summary>The popup menu on screen (one at a time), or null.</summary>
        public static AndroidX.AppCompat.Widget.PopupMenu Popup { get; internal set; }
        /// <summary>Running services by class.</summary>
        public static Dictionary<Type, Service> Services { get; } = new();
        /// <summary>How the phone is held (the device's rotate turns it).</summary>
        internal static Android.Content.Res.Orientation DeviceOrientation { get; private set; } = Android.Content.Res.Orientation.Portrait;
        /// <summary>Toasts, snackbars, screens started outside the app, in order ("toast: ...").</summary>
        public static ConcurrentQueue<string> Events { get; } = new();
        public static ConcurrentBag<Exception> Crashes { get; private set; } = new();

        /// <summary>Starts the app from its launcher with this data folder (created if missing).
        /// Anything left from an earlier start is dropped first, as when the process is killed.</summary>
        public static void Start(Assembly app, string dataDir)
        {
            Loop.Invoke(() =>
            {
                foreach (var d in Dialogs.ToList()) d.Dismiss();
                Popup = null;
                foreach (var t in Services.Keys.ToList()) StopService(t);
                foreach (var a in Stack.ToList()) a.Destroy();
                Stack.Clear(); History.Clear(); Events.Clear(); Crashes = new();
                Android.Content.SharedPreferences.CloseAll();
                App = app;
                DataDir = Path.GetFullPath(dataDir);
                Directory.CreateDirectory(DataDir);
                // $HOME/Documents is MyDocuments (the app's SQLite folder); it must exist to be found.
                var home = Directory.CreateDirectory(Path.Combine(DataDir, "home")).FullName;
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                Environment.SetEnvironmentVariable("HOME", home);
                Res = new Resources(Path.Combine(Path.GetDirectoryName(app.Location)!, "Resources"));
                DeviceOrientation = Android.Content.Res.Orientation.Portrait;
                Java.Util.Locale.Default = new("el");
                Application = new Application();
                RegisterPackages(app);
                var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                StartActivity(new Intent(Application, launcher), null, -1);
            });
            Loop.WaitIdle();
        }

        /// <summary>As the Android runtime does: RegisterPackages() of every assembly of the app.</summary>
        static void RegisterPackages(Assembly app)
        {
            var dir = Path.GetDirectoryName(app.Location)!;
            foreach (var file in Directory.GetFiles(dir, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    Java.Interop.TypeManager.RegisterAssembly(Assembly.Load(name));
                }
                catch (Exception) { }
            }
        }

        public static Activity Top => Stack.Count > 0 ? Stack[^1] : null;

        internal static void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            Loop.Post(() =>
            {
                if (intent.ComponentType == null)
                {
                    // A system screen (settings...) or another app (a link): shown outside the
                    // app; the user comes back.
                    Events.Enqueue("outside the app: " + intent);
                    Top?.Resume();
                    return;
                }
                var manifest = intent.ComponentType.GetCustomAttribute<ActivityAttribute>();
                if (manifest?.LaunchMode == Android.Content.PM.LaunchMode.SingleTask && Stack.FirstOrDefault(x => x.GetType() == intent.ComponentType) is Activity existing)
                {
                    BringBack(existing, intent);
                    return;
                }
                var a = (Activity)Activator.CreateInstance(intent.ComponentType);
                a.Intent = intent;
                a.Caller = caller;
                a.RequestCode = requestCode;
                Stack.Add(a);
                History.Add(a);
                a.Create();
                a.Resume();
            });
        }

        /// <summary>A single-task activity started again: the ones above it finish, it gets the intent.</summary>
        static void BringBack(Activity a, Intent intent)
        {
            var above = Stack.Skip(Stack.IndexOf(a) + 1).ToList();
            Stack.RemoveRange(Stack.IndexOf(a) + 1, above.Count);
            foreach (var x in above) x.Destroy();
            a.NewIntent(intent);
            Resume(a);
        }

        /// <summary>Another app opens a link (e.g. the payment app answering
        /// mycallbackscheme://result?...): the activity whose IntentFilter takes the scheme gets it.</summary>
        public static void OpenUri(string uri)
        {
            var data = Android.Net.Uri.Parse(uri);
            var type = App.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.DataScheme == data.Scheme))
                ?? throw new InvalidOperationException($"no activity takes {data.Scheme}:");
            var intent = new Intent(Application, type).SetAction(Intent.ActionView);
            intent.Data = data;
            StartActivity(intent, null, -1);
        }

        /// <summary>Resumes an activity back on top, after a configuration change it missed.</summary>
        static void Resume(Activity a)
        {
            ApplyOrientation(a);
            a.Resume();
        }

        /// <summary>The orientation an activity runs in: its manifest's, else the device's.</summary>
        internal static Android.Content.Res.Orientation OrientationFor(Activity a) =>
            a.Manifest?.ScreenOrientation == Android.Content.PM.ScreenOrientation.Portrait ? Android.Content.Res.Orientation.Portrait : DeviceOrientation;

        /// <summary>Turns the phone: the activity on top gets OnConfigurationChanged if it declares
        /// orientation changes, else it is created again.</summary>
        public static void Rotate()
        {
            Loop.Post(() =>
            {
                DeviceOrientation = DeviceOrientation == Android.Content.Res.Orientation.Portrait
                    ? Android.Content.Res.Orientation.Landscape : Android.Content.Res.Orientation.Portrait;
                if (Top != null) ApplyOrientation(Top);
            });
        }

        static void ApplyOrientation(Activity a)
        {
            var o = OrientationFor(a);
            if (Res.Configuration.Orientation == o) return;
            Res.Configuration.Orientation = o;
            if (a.Manifest?.ConfigurationChanges.HasFlag(Android.Content.PM.ConfigChanges.Orientation) == true) a.ConfigurationChanged(Res.Configuration);
            else Recreate(a);
        }

        internal static void StartService(Intent intent)
        {
            Loop.Post(() =>
            {
                if (!Services.TryGetValue(intent.ComponentType, out var s))
                {
                    Services[intent.ComponentType] = s = (Service)Activator.CreateInstance(intent.ComponentType);
                }
                s.OnStartCommand(intent, Android.App.StartCommandFlags.None, 1);
            });
        }

        internal static bool StopService(Type type)
        {
            if (!Services.Remove(type, out var s)) return false;
            s.OnDestroy();
            return true;
        }

        internal static void Finish(Activity a)
        {
            Loop.Post(() =>
            {
                int i = Stack.IndexOf(a);
                if (i < 0) return;
                Stack.RemoveAt(i);
                if (a.Caller != null && a.RequestCode >= 0 && Stack.Contains(a.Caller))
                    a.Caller.DeliverResult(a.RequestCode, a.ResultCode, a.ResultData);
                if (i == Stack.Count && Top != null) Resume(Top);
                a.Destroy();
            });
        }

        internal static void FinishAffinity(Activity a)
        {
            Loop.Post(() =>
            {
                int i = Stack.IndexOf(a);
                if (i < 0) return;
                var gone = Stack.GetRange(0, i + 1);
                Stack.RemoveRange(0, i + 1);
                foreach (var g in gone) g.Destroy();
            });
        }

        internal static void Recreate(Activity a)
        {
            Loop.Post(() =>
            {
                int i = Stack.IndexOf(a);
                if (i < 0) return;
                var n = (Activity)Activator.CreateInstance(a.GetType());
                n.Intent = a.Intent; n.Caller = a.Caller; n.RequestCode = a.RequestCode;
                Stack[i] = n;
                History.Add(n);
                a.IsRecreated = true;
                a.Destroy();
                n.Create();
                n.Resume();
            });
        }
    }
}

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

        public bool IsUiThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread) { d(state); return; }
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
        public static Assembly App { get; private set; }
        public static string DataDir { get; private set; }
        public static Resources Res { get; private set; }
        public static Application Application { get; private set; }

        /// <summary>The task's activities, bottom first.</summary>
        public static List<Activity> Stack { get; } = new();
        /// <summary>Every activity created since the start, in order.</summary>
        public static List<Activity> History { get; } = new();
        public static List<Android.App.Dialog> Dialogs { get; } = new();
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
                    // A system screen (settings...): shown outside the app; the user comes back.
                    Events.Enqueue("outside the app: " + intent.Action);
                    Top?.Resume();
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

        internal static void Finish(Activity a)
        {
            Loop.Post(() =>
            {
                int i = Stack.IndexOf(a);
                if (i < 0) return;
                Stack.RemoveAt(i);
                if (a.Caller != null && a.RequestCode >= 0 && Stack.Contains(a.Caller))
                    a.Caller.DeliverResult(a.RequestCode, a.ResultCode, a.ResultData);
                if (i == Stack.Count && Top != null) Top.Resume();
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

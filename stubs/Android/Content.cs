// Stand-in for Android.Content (Context, Intent, SharedPreferences), Android.Content.Res (the
// compiled resources read at run time: R.txt, values[-en]/strings.xml, layout and menu XML),
// Android.Content.PM, Android.OS, Android.Net, Android.Net.Wifi and Android.Util.
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using StandIn;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Context : Java.Lang.Object
    {
        public const string PowerService = "power";
        public const string WifiService = "wifi";
        public const string VibratorService = "vibrator";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        public Res.Resources Resources => Platform.Res;
        public string PackageName => "gr.torvevan";
        public string GetString(int resId) => Resources.GetString(resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public Java.IO.File GetExternalFilesDir(string type) =>
            new(Directory.CreateDirectory(Path.Combine(Platform.DataDir, "files", type ?? "")).FullName);

        public object GetSystemService(string name) => name switch
        {
            PowerService => new OS.PowerManager(),
            WifiService => new Net.Wifi.WifiManager(),
            VibratorService => new OS.Vibrator(),
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            NotificationService => new App.NotificationManager(),
            _ => null,
        };

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// The activity starts whatever flags the intent has, whereas Android throws when a context
        /// that is not an activity starts one without NewTask.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Platform.StartActivity(intent, null, -1);

        /// <summary>Services run on the UI thread: created once, OnStartCommand for each start.</summary>
        public void StartForegroundService(Intent service) => Platform.StartService(service);
        public bool StopService(Intent name) => Platform.StopService(name.ComponentType);
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ExcludeFromRecents = 0x800000 }

    /// <summary>Extras keep their .NET type; a getter of another type gives the default value.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        readonly Dictionary<string, object> _extras = new();
        public Intent() { }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>The activity class this intent starts; null for a system action.</summary>
        internal Type ComponentType { get; }
        internal string Action { get; private set; }
        public Net.Uri Data { get; set; }
        public Intent SetAction(string action) { Action = action; return this; }
        /// <summary>How the started screen joins the tasks does not matter here.</summary>
        public Intent SetFlags(ActivityFlags flags) => this;
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, double value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { _extras[name] = value; return this; }
        public bool HasExtra(string name) => _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras.GetValueOrDefault(name) as string;
        public int GetIntExtra(string name, int defaultValue) => _extras.GetValueOrDefault(name) is int v ? v : defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => _extras.GetValueOrDefault(name) is double v ? v : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetValueOrDefault(name) is bool v ? v : defaultValue;
        public override string ToString() => $"{Action} {Data}".Trim();
    }

    public interface ISharedPreferences : Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
        bool Commit();
    }

    /// <summary>One store per name, kept in {data}/shared_prefs/{name}.json. The same peer is handed
    /// out until someone disposes it (its Handle then reads zero; the data stays).</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _open = new();
        readonly Dictionary<string, object> _values;
        readonly string _file;

        SharedPreferences(string file, Dictionary<string, object> values) { _file = file; _values = values; }

        internal static ISharedPreferences Open(string name)
        {
            lock (_open)
            {
                if (_open.TryGetValue(name, out var p) && p.Handle != IntPtr.Zero) return p;
                var file = Path.Combine(Platform.DataDir, "shared_prefs", name + ".json");
                return _open[name] = new SharedPreferences(file, p?._values ?? Load(file));
            }
        }

        /// <summary>Drops every store (the process ends); peers still held read as disposed.</summary>
        internal static void CloseAll()
        {
            lock (_open) { foreach (var p in _open.Values) p.Dispose(); _open.Clear(); }
        }

        static Dictionary<string, object> Load(string file)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(file)) return values;
            foreach (var (key, e) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                values[key] = e.ValueKind switch
                {
                    JsonValueKind.String => e.GetString(),
                    JsonValueKind.Number => e.GetInt32(),
                    JsonValueKind.True or JsonValueKind.False => e.GetBoolean(),
                    _ => null,
                };
            return values;
        }

        T Get<T>(string key, T defValue)
        {
            lock (_values)
                return !_values.TryGetValue(key, out var v) ? defValue
                    : v is T t || v == null ? (T)v : throw new InvalidCastException($"{key} is not {typeof(T).Name}");
        }

        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor(SharedPreferences prefs) : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Dictionary<string, object> _changes = new();
            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value; return this; }
            /// <summary>
            /// The file is written before this returns, where Android's Apply updates memory at
            /// once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (prefs._values)
                {
                    foreach (var (k, v) in _changes) prefs._values[k] = v;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs._file)!);
                    File.WriteAllText(prefs._file, JsonSerializer.Serialize(prefs._values));
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
    [Flags] public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }
    public enum LaunchMode { SingleTask = 2 }
    [Flags] public enum ForegroundService { TypeDataSync = 1 }
}

namespace Android.Content.Res
{
    public enum Orientation { Portrait = 1, Landscape = 2 }
    [Flags] public enum UiMode { NightNo = 16 }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; private set; }
        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
        /// <summary>Set by the device (rotate) for the activity on top.</summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
    }

    /// <summary>The app's compiled resources: ids from R.txt, texts and XML from the copied
    /// Resources/ folder beside the app.</summary>
    public class Resources : Java.Lang.Object
    {
        readonly string _dir;
        readonly Dictionary<int, (string type, string name)> _byId = new();
        readonly Dictionary<(string, string), int> _byName = new();
        readonly Dictionary<string, Dictionary<string, string>> _strings = new();

        internal Resources(string dir)
        {
            _dir = dir;
            foreach (var line in File.ReadLines(Path.Combine(dir, "R.txt")))
            {
                var p = line.Split(' ');
                if (p.Length != 4 || p[0] != "int" || !p[3].StartsWith("0x")) continue;
                int id = Convert.ToInt32(p[3], 16);
                _byId[id] = (p[1], p[2]);
                _byName[(p[1], p[2].ToLowerInvariant())] = id;
            }
        }

        public Configuration Configuration { get; private set; } = new();
        /// <summary>
        /// The size is fixed whatever the host screen, and UpdateConfiguration below ignores the
        /// metrics it is given.
        /// </summary>
        public Util.DisplayMetrics DisplayMetrics { get; } = new() { WidthPixels = 1080, HeightPixels = 2340 };

        public void UpdateConfiguration(Configuration config, Util.DisplayMetrics metrics) => Configuration = config;

        public string GetResourceEntryName(int id) => _byId.TryGetValue(id, out var e) ? e.name : throw new NotFoundException(id);
        public int GetIdentifier(string name, string defType, string defPackage) =>
            _byName.GetValueOrDefault((defType, name.ToLowerInvariant()));

        string Language => (Configuration.Locale ?? Java.Util.Locale.Default).Language;

        internal string GetString(int id)
        {
            var name = GetResourceEntryName(id);
            // Only the language picks the folder, never a region. Greek reads the base values
            // folder. Any other language reads values-xx first and then falls back to values, so
            // English tries values-en before values.
            return Strings(Language == "el" ? "values" : "values-" + Language).GetValueOrDefault(name)
                ?? Strings("values").GetValueOrDefault(name) ?? throw new NotFoundException(id);
        }

        /// <summary>A string given in XML: literal or @string/name.</summary>
        internal string Text(string value) =>
            value != null && value.StartsWith("@string/") ? GetString(GetIdentifier(value[8..], "string", null)) : value;

        Dictionary<string, string> Strings(string folder)
        {
            lock (_strings)
            {
                if (_strings.TryGetValue(folder, out var s)) return s;
                s = new();
                var file = Path.Combine(_dir, folder, "strings.xml");
                if (File.Exists(file))
                    foreach (var e in XDocument.Load(file).Root!.Elements("string"))
                        s[(string)e.Attribute("name")] = Unescape(e.Value);
                return _strings[folder] = s;
            }
        }

        static string Unescape(string v)
        {
            v = v.Trim();
            if (v.Length > 1 && v[0] == '"' && v[^1] == '"') v = v[1..^1];
            var sb = new StringBuilder();
            for (int i = 0; i < v.Length; i++)
            {
                if (v[i] != '\\' || i + 1 == v.Length) { sb.Append(v[i]); continue; }
                char c = v[++i];
                sb.Append(c switch { 'n' => '\n', 't' => '\t', _ => c });
            }
            return sb.ToString();
        }

        /// <summary>The XML of a layout or menu resource.</summary>
        internal XElement Xml(int id)
        {
            var (type, name) = _byId.TryGetValue(id, out var e) ? e : throw new NotFoundException(id);
            var file = Directory.GetFiles(Path.Combine(_dir, type))
                .First(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
            return XDocument.Load(file).Root;
        }

        public class NotFoundException(int id) : Exception($"Resource ID #0x{id:x} not found");
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { O = 26, UpsideDownCake = 34 }

    public static class Build
    {
        /// <summary>
        /// The stub always reports API 34, whatever the device or host.
        /// </summary>
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake; }
    }

    public interface IBinder : Runtime.IJavaObject { }

    /// <summary>The token of the window views are attached to.</summary>
    internal sealed class Binder : Java.Lang.Object, IBinder { internal static Binder Token { get; } = new(); }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// The stub always answers false, where Android answers from the battery settings for the
        /// package.
        /// </summary>
        public bool IsIgnoringBatteryOptimizations(string packageName) => false;
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new();

        /// <summary>The device neither sleeps nor shows the lock.</summary>
        public class WakeLock : Java.Lang.Object
        {
            public void Acquire() { }
            public void Release() { }
        }
    }

    [Flags]
    public enum WakeLockFlags { Partial = 1 }

    /// <summary>The device does not show vibrations.</summary>
    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(VibrationEffect vibe) { }
        public void Vibrate(long milliseconds) { }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        VibrationEffect() { }
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new();
    }
}

namespace Android.Net
{
    public enum WifiMode { FullHighPerf = 3 }

    public sealed class Uri : Java.Lang.Object
    {
        readonly string _text;
        Uri(string text) { _text = text; }
        public static Uri Parse(string uriString) => new(uriString);
        internal string Scheme => _text.Contains(':') ? _text[.._text.IndexOf(':')] : null;

        /// <summary>The decoded value of the first key=value in the query, or null.</summary>
        public string GetQueryParameter(string key)
        {
            int q = _text.IndexOf('?');
            if (q < 0) return null;
            foreach (var pair in _text[(q + 1)..].Split('#')[0].Split('&'))
            {
                var kv = pair.Split('=', 2);
                if (System.Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return null;
        }

        public override string ToString() => _text;
    }
}

namespace Android.Net.Wifi
{
    /// <summary>The device's network is always on: the lock does nothing.</summary>
    public class WifiManager : Java.Lang.Object
    {
        public WifiLock CreateWifiLock(WifiMode lockType, string tag) => new();

        public class WifiLock : Java.Lang.Object
        {
            public void Acquire() { }
            public void Release() { }
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

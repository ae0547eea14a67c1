// Stand-in for the Java side of .NET for Android: Java.Lang.Object (the peer base class), Class,
// ICharSequence, Runtime, Java.IO.File, Java.Util.Locale, Android.Runtime attributes and
// Java.Interop.TypeManager (Java class name -> managed type, filled by each assembly's
// __TypeRegistrations.RegisterPackages()).
using System.Reflection;

namespace Java.Lang
{
    /// <summary>Base of every platform object. Handle is non-zero until Dispose. A string or int
    /// converts to an Object wrapping it (java.lang.String / Integer): ToString gives it back.</summary>
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        static long _next;
        IntPtr _handle = new IntPtr(Interlocked.Increment(ref _next));
        object _value;
        public IntPtr Handle => _handle;
        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); _handle = IntPtr.Zero; }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new Object { _value = value };
        public static implicit operator Object(int value) => new Object { _value = value };
        public static explicit operator int(Object value) => Convert.ToInt32(value._value);
        public override string ToString() => _value?.ToString() ?? base.ToString();
    }

    public interface IRunnable : Android.Runtime.IJavaObject { void Run(); }

    public class Runnable(Action action) : Object, IRunnable
    {
        public void Run() => action();
    }

    public static class JavaSystem
    {
        /// <summary>Native libraries are linked into the process here: nothing to load.</summary>
        public static void LoadLibrary(string libName) { }
    }

    public sealed class Class : Object
    {
        readonly Type _type;
        internal Class(Type type) { _type = type; }
        public string SimpleName => _type.Name;
    }

    public interface ICharSequence : Android.Runtime.IJavaObject { }

    public sealed class Runtime : Object
    {
        static readonly Runtime _runtime = new();
        public static Runtime GetRuntime() => _runtime;
        public long TotalMemory() => GC.GetGCMemoryInfo().TotalCommittedBytes;
        public long FreeMemory() => Math.Max(0, TotalMemory() - GC.GetTotalMemory(false));
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        internal File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language; }
        public string Language { get; }
        /// <summary>Set at each start (StandIn.Platform.Start).</summary>
        public static Locale Default { get; set; }
    }
}

namespace Java.Util.Regex { internal static class __Namespace { } }
namespace Java.Text { internal static class __Namespace { } }
namespace Java.Net { internal static class __Namespace { } }

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    /// <summary>Java name of a stand-in class, e.g. "androidx/appcompat/widget/AppCompatTextView".</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    internal sealed class RegisterAttribute(string name) : Attribute { public string Name { get; } = name; }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Interop
{
    /// <summary>Maps Java class names to managed types through the packages each binding assembly
    /// registers (as the Android runtime does).</summary>
    public static class TypeManager
    {
        static readonly Dictionary<string, List<Converter<string, Type>>> _packages = new();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (_packages)
                for (int i = 0; i < packages.Length; i++)
                {
                    if (!_packages.TryGetValue(packages[i], out var list)) _packages[packages[i]] = list = new();
                    if (!list.Contains(lookups[i])) list.Add(lookups[i]);
                }
        }

        /// <summary>Entries are "java/Name:Managed.Name"; only the Java part is compared. Nested
        /// managed names use '/', returned with '+' as Type.GetType wants.</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (var m in mappings)
            {
                int colon = m.IndexOf(':');
                if (colon > 0 && string.CompareOrdinal(m, 0, javaType, 0, colon) == 0 && javaType.Length == colon)
                    return m[(colon + 1)..].Replace('/', '+');
            }
            return null;
        }

        /// <summary>"com.x.Y" or "com/x/Y" to its managed type, or null.</summary>
        public static Type GetJavaToManagedType(string javaName)
        {
            javaName = javaName.Replace('.', '/');
            int slash = javaName.LastIndexOf('/');
            if (slash < 0) return null;
            List<Converter<string, Type>> list;
            lock (_packages)
                if (!_packages.TryGetValue(javaName[..slash], out list)) return null;
            foreach (var lookup in list)
                if (lookup(javaName) is Type t) return t;
            return null;
        }

        /// <summary>Calls Java.Interop.__TypeRegistrations.RegisterPackages() of an assembly, if it has one.</summary>
        internal static void RegisterAssembly(Assembly assembly)
        {
            assembly.GetType("Java.Interop.__TypeRegistrations")
                ?.GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                ?.Invoke(null, null);
        }
    }

    /// <summary>The stand-in's own registrations: every class carrying [Register("java/name")].</summary>
    internal static class __TypeRegistrations
    {
        public static void RegisterPackages()
        {
            var byName = typeof(__TypeRegistrations).Assembly.GetTypes()
                .Select(t => (t, r: t.GetCustomAttribute<Android.Runtime.RegisterAttribute>()))
                .Where(x => x.r != null).ToDictionary(x => x.r.Name, x => x.t);
            var packages = byName.Keys.Select(n => n[..n.LastIndexOf('/')]).Distinct().ToArray();
            TypeManager.RegisterPackages(packages,
                packages.Select(_ => (Converter<string, Type>)(n => byName.GetValueOrDefault(n))).ToArray());
        }
    }
}

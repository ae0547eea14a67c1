using Android.Content;
using Android.Preferences;

namespace PelvaNo.Helpers
{
    /// <summary>
    /// Thin wrappers over the private "Preferences" SharedPreferences file; each call opens it
    /// again.
    /// </summary>
    public class PreferencesHelperDeprecated
    {
        public static void SetString(string key, string value)
        {
            using var context = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            using var editor = context.Edit();
            editor.PutString(key, value);
            // Commit writes synchronously, so the value is on disk before the method returns, at
            // the cost of blocking the calling thread.
            editor.Commit();
        }

        public static void SetInt(string key, int value)
        {
            using var context = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            using var editor = context.Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }

        public static void SetBool(string key, bool value)
        {
            using var context = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            using var editor = context.Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        public static string GetString(string key, string defaultValue)
        {
            using var context = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            // Returns defaultValue when the key is missing; a key stored with another type makes
            // Android throw a ClassCastException.
            return context.GetString(key, defaultValue);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            using var context = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            return context.GetBoolean(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue)
        {
            using var context = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            return context.GetInt(key, defaultValue);
        }
    }
}

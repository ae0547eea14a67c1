/*
 * Reads and writes single string, int and bool values in the app's private shared preferences file
 * named Preferences. It goes through the application context, so callers need no context of their
 * own.
 */
using Android.Content;
using Android.Preferences;

namespace PelvaNo.Helpers
{
    public class PreferencesHelperDeprecated
    {
        public static void SetString(string key, string value)
        {
            using var preferences = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            using var editor = preferences.Edit();
            editor.PutString(key, value);
            // Commit writes synchronously, so the value is stored by the time the setter returns.
            // Each call opens and disposes its own preferences and editor objects.
            editor.Commit();
        }

        public static void SetInt(string key, int value)
        {
            using var preferences = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            using var editor = preferences.Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }

        public static void SetBool(string key, bool value)
        {
            using var preferences = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            using var editor = preferences.Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        /// <summary>
        /// Each getter returns defaultValue when the key is absent. Android throws
        /// ClassCastException when the key holds a value of another type.
        /// </summary>
        public static string GetString(string key, string defaultValue)
        {
            using var preferences = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            return preferences.GetString(key, defaultValue);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            using var preferences = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            return preferences.GetBoolean(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue)
        {
            using var preferences = Android.App.Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
            return preferences.GetInt(key, defaultValue);
        }
    }
}

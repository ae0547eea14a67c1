/*
 * Provides one shared HttpClient and static getters and setters for a single private Android
 * preferences file named "Preferences". The client is created on first use and reused by every
 * later request. Each preference method opens the file, reads or writes one key, and releases the
 * handle, so callers share state only through the stored values.
 */
using System.Text;
using Android.App;
using Android.Content;

namespace PelvaNo.Helpers;

public class HttpClientHelper
{
    private static HttpClient _httpClient;

    public static HttpClient Request()
    {
        // Created on the first call only; later calls return the same instance, so the timeout
        // below applies to every request made through it.
        if (_httpClient == null)
        {
            _httpClient = new HttpClient();
            // A request that runs longer than 20 seconds is cancelled and reaches the awaiting
            // caller as an exception.
            _httpClient.Timeout = TimeSpan.FromSeconds(20);
        }

        return _httpClient;
    }

    public static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
        CancellationToken cancellationToken)
    {
        return await Request().SendAsync(httpRequestMessage, cancellationToken);
    }
}

public class SharedPreferencesHelper
{
    public static void SetString(string key, string value)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            using (var editor = preferences.Edit())
            {
                editor.PutString(key, value);
                // Commit writes synchronously before the editor is disposed, so a read that
                // follows sees the new value.
                editor.Commit();
            }
        }
    }

    public static void SetInt(string key, int value)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            using (var editor = preferences.Edit())
            {
                editor.PutInt(key, value);
                editor.Commit();
            }
        }
    }

    public static void SetBool(string key, bool value)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            using (var editor = preferences.Edit())
            {
                editor.PutBoolean(key, value);
                editor.Commit();
            }
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            // Returns the given default when the key has never been written.
            return preferences.GetString(key, defaultValue);
        }
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            return preferences.GetBoolean(key, defaultValue);
        }
    }

    public static int GetInt(string key, int defaultValue)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            return preferences.GetInt(key, defaultValue);
        }
    }
}

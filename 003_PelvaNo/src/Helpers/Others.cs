using System.Text;
using Android.App;
using Android.Content;

namespace PelvaNo.Helpers;

public class HttpClientHelper
{
    private static HttpClient _httpClient;

    public static HttpClient Request()
    {
        if (_httpClient == null)
        {
            _httpClient = new HttpClient();
            _httpClient.Timeout = TimeSpan.FromSeconds(20);
        }

        return _httpClient;
    }

    public static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
        CancellationToken cancellationToken)
    {
        var result = await Request().SendAsync(httpRequestMessage, cancellationToken);
        return result;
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
            string storedUsername = preferences.GetString(key, defaultValue);
            return storedUsername;
        }
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            bool roomRecallLoads = preferences.GetBoolean(key, defaultValue);
            return roomRecallLoads;
        }
    }

    public static int GetInt(string key, int defaultValue)
    {
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            int storedRoomItemsRetention = preferences.GetInt(key, defaultValue);
            return storedRoomItemsRetention;
        }
    }
}

using System.Reflection;
using PelvaNo.Helpers;
using PelvaNo.Server;
using StandIn;

namespace PelvaNo.Tests.App;

/// <summary>Shared by the app tests: the app on a fresh data folder, pointed at an in-process
/// server (stubs/Server) and logged in as a user of its seed.</summary>
internal static class AppSession
{
    /// <summary>An amount as the screens show it in the phone's locale (Greek).</summary>
    internal static string Euro(decimal amount) => amount.ToString("c2", new System.Globalization.CultureInfo("el-GR"));

    /// <summary>parameters: more settings typed on the Parameters screen (e.g. the EFT-POS id).</summary>
    internal static Phone Login(ServerHost server, string username, string password, Action<Phone> parameters = null)
    {
        // A new app process: the app keeps its SQLite connections in statics, which would stay on
        // an earlier test's data folder (and db() and dbAsync() could end up on different files).
        foreach (var name in new[] { "_sqlConnection", "_sqlAsyncConnection" })
            typeof(DatabaseHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);

        var phone = Phone.Start(AppStartTests.NewDataDir());
        AppStartTests.SetServer(phone, server.Address);
        if (parameters != null)
        {
            phone.Menu("menuParameters");
            parameters(phone);
            phone.Menu("action_save");
        }
        phone.Type("txtUsername", username);
        phone.Type("txtPassword", password);
        phone.Tap("btnLogin");
        return phone;
    }
}

using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.Widget;
using AndroidX.AppCompat.App;
using PelvaNo.Helpers;
using PelvaNo.Server;
using StandIn;

namespace PelvaNo.Tests.App;

/// <summary>Shared by the app tests: the app on a fresh data folder, pointed at an in-process
/// server (stubs/Server) and logged in as a user of its seed; orders sent to that server; what
/// the screens show.</summary>
internal static class AppSession
{
    internal static readonly HttpClient Http = new();

    internal static string NewDataDir() => Directory.CreateTempSubdirectory("pelvano-app-").FullName;

    /// <summary>Parameters from the login menu: server address, then save.</summary>
    internal static void SetServer(Phone phone, string address)
    {
        phone.Menu("menuParameters");
        phone.Type("txtIpAddress", address);
        phone.Menu("action_save");
    }

    /// <summary>An amount as the screens show it in the phone's locale (Greek).</summary>
    internal static string Euro(decimal amount) => amount.ToString("c2", new System.Globalization.CultureInfo("el-GR"));

    /// <summary>A table's total as the quick actions and the table screen show it.</summary>
    internal static string Total(decimal amount) => "Σύνολο: " + Euro(amount);

    /// <summary>parameters: more settings typed on the Parameters screen (e.g. the EFT-POS id).</summary>
    internal static Phone Login(ServerHost server, string username, string password, Action<Phone> parameters = null)
    {
        // A new app process: the app keeps its SQLite connections in statics, which would stay on
        // an earlier test's data folder (and db() and dbAsync() could end up on different files).
        foreach (var name in new[] { "_sqlConnection", "_sqlAsyncConnection" })
            typeof(DatabaseHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);

        var phone = Phone.Start(NewDataDir());
        SetServer(phone, server.Address);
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

    /// <summary>2 tzatziki at 4.50 and a salad at 8 (17.00).</summary>
    internal static readonly object[] Starters =
    [
        new { InventoryItemID = 1, Name = "Τζατζίκι", Quantity = 2m, Price = 4.5m, VatValue = 13m },
        new { InventoryItemID = 2, Name = "Χωριάτικη σαλάτα", Quantity = 1m, Price = 8m, VatValue = 13m },
    ];

    /// <summary>Another waiter sends the lines to the table through the server's Order endpoint.</summary>
    internal static async Task Order(ServerHost server, string table, object[] lines) =>
        (await Http.PostAsJsonAsync(new Uri(server.BaseAddress, "api/Order/"), new { UserID = 2, Username = "waiter", TableName = table, OrderContent = lines }))
            .EnsureSuccessStatusCode();

    /// <summary>A server on a free port with the lines ordered on each table.</summary>
    internal static async Task<ServerHost> ServerWithOrders(object[] lines, params string[] tables)
    {
        var server = await ServerHost.StartAsync(0);
        foreach (var table in tables) await Order(server, table, lines);
        return server;
    }

    /// <summary>A table as the server lists it (Situation, Bill, KitchenQuantity).</summary>
    internal static async Task<JsonNode> TableOnServer(ServerHost server, string table) =>
        JsonNode.Parse(await Http.GetStringAsync(new Uri(server.BaseAddress, "api/Tables")))!.AsArray().First(t => (string)t!["TableName"]! == table)!;

    /// <summary>A table on the floor plan: the fill of its SVG and its badges ("circle 3|green_flag ").</summary>
    internal static (string fill, string badges) Plan(Phone phone, string table)
    {
        var plan = phone.Find<FrameLayout>("mainlayoutTables");
        string fill = null;
        var badges = new List<string>();
        bool ours = false;
        for (int i = 0; i < plan.ChildCount; i++)
        {
            var v = plan.GetChildAt(i);
            if (v is ImageView image && (ours = image.Tag?.ToString() == table))
                fill = Regex.Match(image.Svg, "fill='(#\\w+)'").Groups[1].Value;
            else if (ours && v is FrameLayout f && f.GetChildAt(0) is TextView badge)
                badges.Add($"{Platform.Res.GetResourceEntryName(badge.Background.ResId)} {badge.Text}");
        }
        return (fill, string.Join("|", badges));
    }

    /// <summary>The texts of the visible views with this id, in screen order (e.g. a list's column).</summary>
    internal static List<string> Texts(Phone phone, string id)
    {
        var list = new List<string>();
        try { for (int i = 0; ; i++) list.Add(phone.Find<TextView>($"{id}#{i}").Text); }
        catch (DeviceException) { return list; }
    }

    internal static string Message(Phone phone) => ((AlertDialog)phone.Dialog).Message;
}

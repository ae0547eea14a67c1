using System.Text.Json.Nodes;
using Android.Widget;
using PelvaNo.Activities_Optimized;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Server;
using PelvaNo.Services;
using StandIn;
using Xunit;
using static PelvaNo.Tests.App.AppSession;

namespace PelvaNo.Tests.App;

/// <summary>Issue 4 on the device against the server stand-in: log in, numpad, floor plan, quick
/// actions, cash payment and closed tables, receipts for all tables, exit. Another waiter's orders
/// are the starters (17.00).</summary>
[Collection("Phone")]
public class ServerJobsTests
{
    [Fact]
    public async Task LogIn_WrongPasswordIsRefused_RightOneLoadsCatalogueAndRights_OpensTheUsersHome()
    {
        // Port 0 lets the server pick a free port, and `await using` stops it when the test ends,
        // so tests do not share server state.
        await using var server = await ServerHost.StartAsync(0);
        var phone = Login(server, "waiter", "9999");
        Assert.IsType<LoginActivity>(phone.Activity);
        // The wrong password leaves the login screen in place, and the refusal is only visible as
        // a toast.
        Assert.Contains("toast: Λάθος όνομα χρήστη ή κωδικός", phone.TakeEvents());

        phone.Type("txtPassword", "1111");
        phone.Tap("btnLogin");
        // A waiter lands on the numpad as the only screen on the stack, so Back from there exits
        // rather than returning to the login screen.
        Assert.IsType<NumpadActivity>(Assert.Single(phone.Stack));
        // The expected catalogue size comes from the server's own login answer rather than a fixed
        // count, so a changed seed does not break the comparison with the rows stored on the
        // phone.
        var login = JsonNode.Parse(await Http.GetStringAsync(new Uri(server.BaseAddress, "api/PdaLogin/waiter/1111")))!;
        Assert.Equal(login["PdaItemsModel"]!.AsArray().Count, await DatabaseHelper.dbAsync().Table<PdaItemsModel>().CountAsync());
        Assert.Equal(10, await DatabaseHelper.dbAsync().Table<PdaTableDesignerModel>().CountAsync());
        Assert.Equal(2, SettingsManager.Get<int>("DefaultRoomID", 0));
        Assert.Equal("Δ", SettingsManager.Get<string>("TableCharacters", ""));
        // the password is kept only when the user asks to be remembered
        Assert.Equal("", SettingsManager.Get<string>("Password", ""));
        // Error polling is started only for users whose rights ask for it; the waiter must leave
        // no PollingService registered.
        Assert.DoesNotContain(typeof(PollingService), Platform.Services.Keys);

        // admin keeps the tables always visible and has the error polling
        phone = Login(server, "admin", "1234");
        // A second Login on the same server replaces `phone`, and admin goes straight to the floor
        // plan.
        Assert.IsType<TablesTopViewActivity>(Assert.Single(phone.Stack));
        Assert.True(SettingsManager.Get<bool>("EnablePayment", false));
        Assert.Contains(typeof(PollingService), Platform.Services.Keys);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task LogIn_AUserWithoutRooms_LogsIn()
    {
        // A copy of the default seed is edited so the server serves a user with an empty room
        // list; the original seed file is left unchanged.
        var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
        seed["Rooms"] = new JsonArray();
        var path = Path.Combine(NewDataDir(), "seed.json");
        File.WriteAllText(path, seed.ToJsonString());
        // The edited seed path is passed to the server at start.
        await using var server = await ServerHost.StartAsync(0, path);

        var phone = Login(server, "waiter", "1111");

        Assert.IsType<NumpadActivity>(Assert.Single(phone.Stack));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task Numpad_LetterAndDigitsOpenAnExistingTable_AnUnknownNumberIsRefused()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = Login(server, "waiter", "1111");
        phone.Tap("btn9");
        phone.Tap("btn9");
        // Pending events are drained first, so the next assertion sees only what Enter produced
        // for the unknown table 99.
        phone.TakeEvents();
        phone.Tap("btnEnter");
        Assert.Equal(["toast: Το τραπέζι δεν υπάρχει"], phone.TakeEvents());

        // The quoted text taps the button labelled with the table letter, which was stored as
        // TableCharacters at login; letter plus digit builds the name Δ1.
        phone.Tap("\"Δ\"");
        phone.Tap("btn1");
        phone.Tap("btnEnter");
        Assert.IsType<TableActivity>(phone.Activity);
        Assert.Equal("Δ1", SettingsManager.Get<string>("TableNumber", ""));
        // Opening Δ1 also stores the room it belongs to, 2 here.
        Assert.Equal(2, SettingsManager.Get<int>("RoomID", 0));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task FloorPlan_ColoursAndBadgesFromTheServer_RoomMenu_RefreshShowsANewOrder()
    {
        // Tables 2 and 3 get the starters order; a reprint request for table 3 then adds a flag
        // badge to that table only.
        await using var server = await ServerWithOrders(Starters, "2", "3");
        await Http.PostAsync(new Uri(server.BaseAddress, "api/Table/Reprint?mNumber=3"), null);
        var phone = Login(server, "admin", "1234");
        // An empty table keeps the default grey fill with no badges; Plan returns fill and badges
        // as a pair.
        Assert.Equal(("#E6E6E6", ""), Plan(phone, "1"));
        Assert.Equal(("#f08080", "circle 3"), Plan(phone, "2"));
        Assert.Equal("circle 3|green_flag ", Plan(phone, "3").badges);

        phone.Menu("Δώμα");
        Assert.Equal("#E6E6E6", Plan(phone, "Δ4").fill);
        // After switching to the other room, table 2 of the first room is no longer on screen, so
        // Plan finds no fill.
        Assert.Null(Plan(phone, "2").fill);

        phone.Menu("Αίθουσα");
        // An order placed after the plan was loaded is not shown until the refresh pull reloads it
        // from the server.
        await Order(server, "4", Starters);
        Assert.Equal("#E6E6E6", Plan(phone, "4").fill);
        phone.Pull("refreshLayoutTables");
        Assert.Equal("#f08080", Plan(phone, "4").fill);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task QuickActions_TotalFromTheServer_BillSetsTheFlag_FiscalAfterConfirmation()
    {
        await using var server = await ServerWithOrders(Starters, "2");
        var phone = Login(server, "admin", "1234");
        phone.Long("\"2\"");
        // The first item of the long-press popup is the table's total as the server reports it,
        // 17.00 for the starters.
        Assert.Equal(Total(17m), Platform.Popup.Menu.GetItem(0).TitleFormatted.ToString());

        phone.Popup("menuBill");
        Assert.Contains("green_flag ", Plan(phone, "2").badges);
        // The bill goes to the server's print list tagged with the table name.
        Assert.Contains(server.State.Prints, p => p.Kind == "bill" && p.TableName == "2");

        phone.Long("\"2\"");
        phone.Popup("menuFiscal");
        Assert.Equal("Έκδοση απόδειξης;", Message(phone));
        phone.Button("positive");
        // After the confirmed fiscal receipt the table shows the closed colour, and the server
        // holds Situation 3 for it.
        Assert.Equal("#8fbc8f", Plan(phone, "2").fill);
        Assert.Equal(3, (int)(await TableOnServer(server, "2"))["Situation"]!);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task PayCash_FreesTheTable_ItIsListedClosed_AndReprintReachesTheServer()
    {
        await using var server = await ServerWithOrders(Starters, "2");
        var phone = Login(server, "admin", "1234");
        phone.Long("\"2\"");
        // Drain events so that only the cash payment's toast is compared.
        phone.TakeEvents();
        phone.Popup("menuCash");
        Assert.Equal(["toast: Η πληρωμή ολοκληρώθηκε"], phone.TakeEvents());
        // Paying in cash frees the table both on screen (grey, no badges) and on the server
        // (Situation 0).
        Assert.Equal(("#E6E6E6", ""), Plan(phone, "2"));
        Assert.Equal(0, (int)(await TableOnServer(server, "2"))["Situation"]!);

        phone.Tap("fabMoreOptions");
        phone.Tap("fabTablesClosed");
        // The closed-tables list shows the paid table with the amount it was paid for, 17.00.
        Assert.Equal("2", phone.Find<TextView>("txtTableName").Text);
        Assert.Equal(Euro(17m), phone.Find<TextView>("txtAmount").Text);
        phone.Tap("txtTableName");
        Assert.Equal("Επανεκτύπωση της απόδειξης;", Message(phone));
        phone.Button("Ναι");
        Assert.Contains(server.State.Prints, p => p.Kind == "reprint" && p.TableName == "2");
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task PrintReceiptsForAllOpenTables_FromTheFloatingMenu_NotForAUserWithAStar()
    {
        await using var server = await ServerWithOrders(Starters, "2", "3");
        // A user whose name ends in a star gets no confirmation dialog from the floating menu, so
        // no receipts are printed.
        var phone = Login(server, "trainee*", "2222");
        phone.Tap("fabMoreOptions");
        phone.Tap("fabPrintReceipts");
        Assert.Null(phone.Dialog);

        phone = Login(server, "admin", "1234");
        phone.Tap("fabMoreOptions");
        phone.Tap("fabPrintReceipts");
        phone.Button("positive");
        // Fiscal prints are sorted before comparing, because the order in which the server records
        // them is not asserted.
        Assert.Equal(["2", "3"], server.State.Prints.Where(p => p.Kind == "fiscal").Select(p => p.TableName).Order());
        // Only the tables with orders turn to the closed colour; empty table 1 stays grey.
        Assert.Equal(["#E6E6E6", "#8fbc8f", "#8fbc8f"], new[] { "1", "2", "3" }.Select(t => Plan(phone, t).fill));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task Exit_FromTheRootScreen_AsksFirst_ThenClosesTheAppAndStopsPolling()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = Login(server, "admin", "1234");
        phone.Back();
        Assert.Equal("Έξοδος από την εφαρμογή;", Message(phone));
        phone.Button("negative");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        // Declining the exit question leaves both the root screen and the polling service running.
        Assert.Contains(typeof(PollingService), Platform.Services.Keys);

        phone.Back();
        phone.Button("positive");
        Assert.Null(phone.Activity);
        Assert.DoesNotContain(typeof(PollingService), Platform.Services.Keys);
    }

    [Fact]
    public async Task FloorPlan_ServerDown_EmptiesThePlanAndOffersRefresh_WhichReloadsOnceItIsBack()
    {
        // No `await using` here, because the test disposes the server itself partway through to
        // simulate an outage.
        var server = await ServerWithOrders(Starters, "2");
        var phone = Login(server, "admin", "1234");
        await server.DisposeAsync();
        phone.Pull("refreshLayoutTables");
        Assert.Contains("toast: Σφάλμα επικοινωνίας με τον διακομιστή", phone.TakeEvents());
        // A failed refresh empties the plan instead of leaving stale tables on screen.
        Assert.Equal(0, phone.Find<FrameLayout>("mainlayoutTables").ChildCount);

        // The new server listens on the same port, so the phone's stored address reaches it; it
        // starts from the seed, so table 2's earlier order is gone.
        await using var again = await ServerHost.StartAsync(server.BaseAddress.Port);
        await Order(again, "5", Starters);
        phone.Tap("btnRefreshTable");
        // Table 2 is grey after the reload, which shows the plan comes from the new server and not
        // from the data cached before the outage.
        Assert.Equal(("#E6E6E6", ""), Plan(phone, "2"));
        Assert.Equal("#f08080", Plan(phone, "5").fill);
        Assert.Empty(phone.Crashes);
    }
}

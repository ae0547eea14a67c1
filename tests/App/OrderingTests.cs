/*
 * Exercises ordering on free tables against an in-process server's seed: category and item grids,
 * extras rules, basket edits, sending, leaving a table, and stock display. The app keeps the
 * unsent basket in its local SQLite table of OrderContentModel rows, and Basket reads it straight
 * from there, so tests can check what is stored as well as what the screen shows. AdminAtCategory
 * is the usual way in: login, a floor-plan table, the category grid, one category's items. Every
 * test starts its own server on a free port and logs in to a fresh data folder, so table numbers
 * do not clash within a test.
 */
using System.Net.Http.Json;
using Android.Widget;
using AndroidX.AppCompat.App;
using PelvaNo.Activities;
using PelvaNo.Activities_Optimized;
using CategoryActivity = PelvaNo.Activities_Optimized.CategoryActivity;
using TablesTopViewActivity = PelvaNo.Activities_Optimized.TablesTopViewActivity;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Server;
using StandIn;
using Xunit;
using static PelvaNo.Tests.App.AppSession;

namespace PelvaNo.Tests.App;

/// <summary>Ordering on a free table (issue 5), driven as a user on the device would, against the
/// server stand-in: category grid, item grid, extras, basket, send, leave, item stock.</summary>
[Collection("Phone")]
public class OrderingTests
{
    /// <summary>
    /// Blocks on Result to read the stored basket rows for one table; Situation and Name here are
    /// what the basket screen persisted.
    /// </summary>
    static List<OrderContentModel> Basket(string table) =>
        DatabaseHelper.dbAsync().Table<OrderContentModel>().Where(x => x.TableName == table).ToListAsync().Result;

    /// <summary>admin: floor plan → a free table → category grid → a category's items.</summary>
    static Phone AdminAtCategory(ServerHost server, string table, string category)
    {
        // The admin lands on the floor plan; tapping a table by its quoted text opens the category
        // grid, and a category opens its items.
        var phone = Login(server, "admin", "1234");
        phone.Tap($"\"{table}\"");
        Assert.IsType<CategoryActivity>(phone.Activity);
        phone.Tap($"\"{category}\"");
        Assert.IsType<InventoryActivity>(phone.Activity);
        return phone;
    }

    [Fact]
    public async Task CategoryGrid_ItemWithExtras_RequiredAndMaximumEnforced_LineInBasketWithPrice()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = AdminAtCategory(server, "1", "Κυρίως πιάτα");
        Assert.Equal("Κυρίως πιάτα", phone.Activity.Title);

        phone.Tap("\"Σουβλάκι μερίδα\"");
        Assert.IsType<ExtrasActivity>(phone.Activity);
        phone.TakeEvents();
        phone.Tap("btnAddExtra");
        // Adding without the required extras is refused with a toast and stays on the extras
        // screen.
        Assert.Contains("toast: Επιλέξτε τα υποχρεωτικά εξτρά", phone.TakeEvents());
        foreach (var extra in new[] { "Σαλάτα", "Τζατζίκι", "Μουστάρδα", "Κρεμμύδι" })
            phone.Tap($"\"{extra}\"");
        // The four taps exceed the group's limit, so one choice is refused; only three extras
        // appear on the line below.
        Assert.Contains("toast: Έως 2 επιλογές σε αυτή την ομάδα", phone.TakeEvents());
        // Raises the quantity to 2, which is why the category screen's total is twice the unit
        // price: 12.80 × 2 = 25.60.
        phone.Tap("btnPlusQnt");
        phone.Type("txtExtraComments2", "χωρίς αλάτι");
        phone.Tap("btnAddExtra");

        // 11 + 1 (salad) + 0.50 + 0.30, twice
        Assert.IsType<InventoryActivity>(phone.Activity);
        Assert.Equal(["12,80"], Texts(phone, "pOrderPrice"));
        Assert.Equal(["Σαλάτα, Τζατζίκι, Μουστάρδα, χωρίς αλάτι"], Texts(phone, "pOrderExtras"));
        phone.Back();
        Assert.IsType<CategoryActivity>(phone.Activity);
        Assert.Equal(["25,60"], Texts(phone, "pOrderTotal"));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task ItemGrid_CategoryStrip_Search_PriceList_AddItems()
    {
        await using var server = await ServerHost.StartAsync(0);
        // The waiter opens the room view from btnTablesView and the "Αίθουσα" menu; there, table 2
        // opens the item grid directly, without the category grid.
        var phone = Login(server, "waiter", "1111");
        phone.Tap("btnTablesView");
        phone.Menu("Αίθουσα");
        phone.Tap("\"2\"");
        Assert.IsType<InventoryActivity>(phone.Activity);
        Assert.Equal(["Τζατζίκι", "Χωριάτικη σαλάτα", "Πατάτες τηγανητές"], Texts(phone, "txtInventoryName"));

        phone.Tap("\"Ποτά\"");
        Assert.Equal(["1,00", "5,00", "6,00", "2,50"], Texts(phone, "txtInventoryPrice"));
        // Search filters the current grid by name fragment; typing "" restores the full list
        // before the price list is changed.
        phone.Type("search", "καφ");
        Assert.Equal(["Ελληνικός καφές"], Texts(phone, "txtInventoryName"));
        phone.Type("search", "");
        phone.Menu("catalog");
        // Choosing the second price list sets the subtitle and reprices the grid, for example 5,00
        // → 5,50, while 1,00 and 2,50 stay the same.
        phone.Pick(1);
        phone.Button("positive");
        Assert.Equal("Βραδινός", ((AppCompatActivity)phone.Activity).SupportActionBar.Subtitle);
        Assert.Equal(["1,00", "5,50", "6,50", "2,50"], Texts(phone, "txtInventoryPrice"));

        phone.Tap("\"Μπύρα\"");
        phone.Tap("\"Νερό 1lt\"");
        // Items added after the switch take the new list's price, so the beer costs 5,50.
        Assert.Equal(["Μπύρα", "Νερό 1lt"], Texts(phone, "pOrderDescription"));
        Assert.Equal(["5,50", "1,00"], Texts(phone, "pOrderPrice"));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task Basket_Quantity_EditExtras_SwipeDelete_SwipeTreat_DragReorder()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = AdminAtCategory(server, "2", "Κυρίως πιάτα");
        phone.Tap("\"Σουβλάκι μερίδα\"");
        phone.Tap("\"Ρύζι\"");
        phone.Tap("btnAddExtra");
        // The non-breaking space and "(3)" are how a low-stock item's name shows its count.
        phone.Tap("\"Μουσακάς\u00A0(3)\"");
        phone.Tap("btnCart2");

        phone.Tap("pOrderDescription#0");
        // The quantity picker sets the first line to 3; confirming it again without a choice keeps
        // 3.
        phone.Pick(3);
        phone.Button("positive");
        Assert.Equal(["3", "1"], Texts(phone, "pOrderQuantity"));
        // confirmed as it opens, the quantity stays
        phone.Tap("pOrderDescription#0");
        phone.Button("positive");
        Assert.Equal(["3", "1"], Texts(phone, "pOrderQuantity"));

        phone.Tap("pOrderDescription#0");
        phone.Button("neutral");
        Assert.IsType<ExtrasActivity>(phone.Activity);
        phone.Tap("\"Ρύζι\"");
        phone.Tap("\"Σαλάτα\"");
        phone.Tap("btnAddExtra");
        // After the extras are edited, the line is repriced to 12,00, and the other line shows the
        // same.
        Assert.Equal(["12,00", "12,00"], Texts(phone, "pOrderPrice"));

        phone.Swipe("recyclerViewBasket", 1, "left");
        // A left swipe opens the line-state picker; its second entry sets Situation 3, and the
        // total drops to 0,00 while the first line stays 3 × 12.00 = 36,00.
        phone.Pick(1);
        phone.Button("positive");
        Assert.Equal(["36,00", "0,00"], Texts(phone, "pOrderTotal"));
        Assert.Equal(3, Basket("2").Single(x => x.Name == "Μουσακάς").Situation);
        // the state it opens on stays when confirmed; "no charge" is situation 4 at no price
        phone.Swipe("recyclerViewBasket", 1, "left");
        phone.Button("positive");
        Assert.Equal(3, Basket("2").Single(x => x.Name == "Μουσακάς").Situation);
        phone.Swipe("recyclerViewBasket", 1, "left");
        phone.Pick(2);
        phone.Button("positive");
        Assert.Equal(["36,00", "0,00"], Texts(phone, "pOrderTotal"));
        Assert.Equal(4, Basket("2").Single(x => x.Name == "Μουσακάς").Situation);

        // Dragging row 1 to row 0 swaps the lines; the souvlaki text keeps a trailing space.
        phone.Drag("recyclerViewBasket", 1, 0);
        Assert.Equal(["Μουσακάς", "Σουβλάκι μερίδα "], Texts(phone, "pOrderDescription"));
        // A right swipe on row 1, now the souvlaki, deletes it both on screen and in the stored
        // basket.
        phone.Swipe("recyclerViewBasket", 1, "right");
        Assert.Equal(["Μουσακάς"], Texts(phone, "pOrderDescription"));
        Assert.Equal("Μουσακάς", Assert.Single(Basket("2")).Name);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task Send_AsksReceiptType_ServerStoresOrder_TableOccupied_403KeepsBasket_EmptyRefused()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = AdminAtCategory(server, "3", "Ποτά");
        phone.TakeEvents();
        phone.Tap("btnSend");
        // An empty basket is refused with a toast, and no receipt-type dialog opens.
        Assert.Contains("toast: Το καλάθι είναι άδειο", phone.TakeEvents());

        // beer is out of stock: the server's 403 text is shown and the basket stays
        phone.Tap("\"Μπύρα\"");
        phone.Tap("btnSend");
        Assert.Equal("Τρόπος πληρωμής για το τραπέζι 3?", Message(phone));
        phone.Button("positive");
        // The server's 403 text is shown as-is, and the beer line stays in the stored basket.
        Assert.Equal("Δεν επαρκεί το απόθεμα:\r\nΜπύρα: ζητήθηκαν 1, υπάρχουν 0", Message(phone));
        phone.Button("positive");
        Assert.Single(Basket("3"));

        phone.Tap("btnCart2");
        // A right swipe on row 0 removes the beer, and two taps add water twice.
        phone.Swipe("recyclerViewBasket", 0, "right");
        phone.Tap("\"Νερό 1lt\"");
        phone.Tap("\"Νερό 1lt\"");
        phone.Tap("btnSend");
        // The negative answer to the payment-type question still sends the order; the app then
        // returns to the floor plan.
        phone.Button("negative");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        Assert.Contains("toast: Η παραγγελία στάλθηκε", phone.TakeEvents());
        Assert.Empty(Basket("3"));
        // The badge shows 2, the number of items sent.
        Assert.Equal("circle 2", Plan(phone, "3").badges);
        var total = await Http.GetFromJsonAsync<List<TableTotalModel>>(new Uri(server.BaseAddress, "api/Table/Total?mNumber=3"));
        // The server total is 2 × 1.00 for the two waters, and a kitchen print was recorded for
        // table 3.
        Assert.Equal(2m, total![0].Total);
        Assert.Contains(server.State.Prints, p => p.Kind == "kitchen" && p.TableName == "3");
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task Leave_WithItems_SaveKeepsThemForTheTable_DeleteDiscards()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = AdminAtCategory(server, "4", "Ποτά");
        phone.Tap("\"Νερό 1lt\"");
        phone.Back();
        phone.Back();
        Assert.Equal("Διαγραφή της παραγγελίας;", Message(phone));
        // Leaving a table with unsent items asks about deleting them; neutral keeps them for that
        // table, as reopening table 4 shows.
        phone.Button("neutral");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);

        phone.Tap("\"4\"");
        Assert.Equal(["Νερό 1lt"], Texts(phone, "pOrderDescription"));
        phone.Back();
        phone.Back();
        // Positive on the same prompt discards the items, leaving table 4's stored basket empty.
        phone.Button("positive");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        Assert.Empty(Basket("4"));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task ItemStock_SoldOutStruckThrough_LowStockShowsCount()
    {
        await using var server = await ServerHost.StartAsync(0);
        var phone = AdminAtCategory(server, "5", "Ποτά");
        var beer = phone.Find<TextView>("\"Μπύρα\"");
        // A sold-out item is struck through; an item in stock is not.
        Assert.True(beer.PaintFlags.HasFlag(Android.Graphics.PaintFlags.StrikeThruText));
        Assert.False(phone.Find<TextView>("\"Νερό 1lt\"").PaintFlags.HasFlag(Android.Graphics.PaintFlags.StrikeThruText));

        phone.Back();
        phone.Tap("\"Κυρίως πιάτα\"");
        // A low-stock item shows its remaining count after a non-breaking space.
        Assert.Contains("Μουσακάς\u00A0(3)", Texts(phone, "txtInventoryName"));
        Assert.Empty(phone.Crashes);
    }
}

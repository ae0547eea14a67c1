using System.Text.Json.Nodes;
using Android.Widget;
using PelvaNo.Activities_Optimized;
using PelvaNo.Helpers;
using PelvaNo.Server;
using StandIn;
using Xunit;
using static PelvaNo.Tests.App.AppSession;

namespace PelvaNo.Tests.App;

/// <summary>The table screen (issue 6) on the device against the server stand-in: table 3 holds an
/// order sent by another waiter: 2 salads at 8, 3 beers at 5, 0.75 kg of fish at 48 (67.00).</summary>
[Collection("Phone")]
public class TableScreenTests
{
    /// <summary>
    /// The three lines add up to 2 × 8 + 3 × 5 + 0.75 × 48 = 16 + 15 + 36 = 67.00, which the total
    /// assertions start from.
    /// </summary>
    static readonly object[] Dinner =
    [
        new { InventoryItemID = 2, Name = "Χωριάτικη σαλάτα", Quantity = 2m, Price = 8m },
        new { InventoryItemID = 8, Name = "Μπύρα", Quantity = 3m, Price = 5m },
        new { InventoryItemID = 6, Name = "Τσιπούρα σχάρας (κιλό)", Quantity = 0.75m, Price = 48m },
    ];

    /// <summary>The table's lines on the server (a load as admin, the user who holds its lock).</summary>
    static async Task<JsonArray> Lines(ServerHost server, string table) =>
        JsonNode.Parse(await (await Http.PostAsync(new Uri(server.BaseAddress, $"api/Table/MainEvents?tablename={table}&userid=1&situation=0"), null))
            .Content.ReadAsStringAsync())!.AsArray();

    /// <summary>
    /// The total text of the open table screen, compared against Total(...) in each test.
    /// </summary>
    static string Shown(Phone phone) => phone.Find<TextView>("txtTotal").Text;

    [Fact]
    public async Task OpenTable_FromNumpadAndFloorPlan_ShowsTheServersLinesTotalAndKitchenList()
    {
        await using var server = await ServerWithOrders(Dinner, "3");

        var waiter = Login(server, "waiter", "1111");
        waiter.Tap("btn3");
        waiter.Tap("btnEnter");
        Assert.IsType<TableActivity>(waiter.Activity);
        Assert.Equal("Τραπέζι 3", waiter.Activity.Title);
        // The fish quantity 0.75 appears as "0,75", so the screen formats numbers with a comma
        // decimal separator.
        Assert.Equal(["2", "3", "0,75"], Texts(waiter, "txtQuantity"));
        // Only the first three descriptions are compared, because the same view id can match more
        // than the order rows.
        Assert.Equal(["Χωριάτικη σαλάτα", "Μπύρα", "Τσιπούρα σχάρας (κιλό)"], Texts(waiter, "txtDescription").Take(3));
        // Each price is the line amount, quantity × unit price, so the fish shows 36.00 and not
        // 48.00.
        Assert.Equal([Euro(16m), Euro(15m), Euro(36m)], Texts(waiter, "txtPrice"));
        Assert.Equal(Total(67), Shown(waiter));
        // The kitchen list repeats the order quantities until items are served or cancelled.
        Assert.Equal(["2", "3", "0,75"], Texts(waiter, "txtKitchenQuantity"));
        waiter.Back();
        Assert.IsType<NumpadActivity>(waiter.Activity);

        var admin = Login(server, "admin", "1234");
        admin.Tap("\"3\"");
        Assert.IsType<TableActivity>(admin.Activity);
        Assert.Equal(Total(67), Shown(admin));
        // Admin opens the table from the floor plan; one kitchen time per line, three in all.
        Assert.Equal(3, Texts(admin, "txtKitchenTime").Count);
        Assert.Empty(admin.Crashes);
    }

    [Fact]
    public async Task SelectedLines_CancelTreatDiscountsAndWeighedQuantity_ChangeTheServersLinesAndTotal()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        var phone = Login(server, "admin", "1234");
        phone.Tap("\"3\"");

        // admin has QuickItemCheck: a tap selects one more of the line
        phone.Tap("txtDescription#1");
        phone.Tap("btnDelete");
        phone.Button("positive");
        Assert.Equal(2m, (decimal)(await Lines(server, "3"))[1]!["Quantity"]!);
        Assert.Equal(Total(62), Shown(phone));

        // Treating one selected salad splits the line: row 0 keeps one salad at Situation 0 and
        // the new row 1 holds the treated one at Situation 3, so the total falls by 8 to 54.
        phone.Tap("txtDescription#0");
        phone.Tap("btnTreat");
        phone.Button("positive");
        Assert.Equal([0, 3], (await Lines(server, "3")).Take(2).Select(l => (int)l!["Situation"]!));
        Assert.Equal(Total(54), Shown(phone));

        // 50% off one beer (rows: salad, treated salad, beer, fish)
        phone.Tap("txtDescription#2");
        phone.Menu("discount");
        phone.Type("EditTextDiscount", "50");
        phone.Button("positive");
        Assert.Equal(Total(51.5m), Shown(phone));

        // 10 € off the whole table: the percentage of what is not treated
        phone.Menu("discount");
        phone.Type("EditTextDiscount", "10");
        phone.Tap("btnDiscount");
        Assert.Equal(Euro(44m), phone.Find<TextView>("txtTotalDiscount").Text);
        phone.Button("positive");
        // 43.99 equals 6.52 + 2 × 4.07 + 0.75 × 39.11, so each untreated unit price is cut by
        // about 18.5 % (10 of 54). Both beers carry this same rate, so the earlier half-price
        // discount on one beer is no longer in the total.
        Assert.Equal(Total(43.99m), Shown(phone));

        // the weighed fish takes a decimal quantity (the dialog's second button saves it)
        phone.Tap("txtDescription#4");
        phone.Type("txtValue", "1.25");
        phone.Button("negative");
        var fish = (await Lines(server, "3")).Last()!;
        Assert.Equal(1.25m, (decimal)fish["Quantity"]!);
        // The new quantity uses the discounted fish price: 6.52 + 8.14 + 1.25 × 39.11 ≈ 63.55.
        Assert.Equal(Total(6.52m + 2 * 4.07m + 1.25m * 39.11m), Shown(phone));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task Discount_InEurosOfATreatedTable_IsNoPercentage()
    {
        // A single beer which, once treated, leaves nothing untreated on the table.
        await using var server = await ServerWithOrders([new { InventoryItemID = 8, Name = "Μπύρα", Quantity = 1m, Price = 5m }], "3");
        var phone = Login(server, "admin", "1234");
        phone.Tap("\"3\"");
        phone.Tap("txtDescription#0");
        phone.Tap("btnTreat");
        phone.Button("positive");

        phone.Menu("discount");
        // With an untreated amount of zero, the euro entry yields a percentage of 0 in MainValue,
        // and the screen does not crash.
        phone.Tap("btnDiscount");
        phone.Type("EditTextDiscount", "1");
        Assert.Equal(0m, QuestionDialogHelper.MainValue);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task MarkClosed_KitchenServedAndCancelled_FiscalPrintAndReprint()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        var phone = Login(server, "admin", "1234");
        phone.Tap("\"3\"");

        // A long press on the fiscal button asks to mark the table closed, and confirming sets
        // TableIsClosed on every server line.
        phone.Long("btnFiscal");
        phone.Button("positive");
        Assert.All(await Lines(server, "3"), l => Assert.True((bool)l!["TableIsClosed"]!));

        // Answering for the beers leaves 2 of 3 in the kitchen list; the other answer for the
        // salads removes them, so the server holds kitchen quantities 0, 2 and 0.75.
        phone.Tap("txtKitchenQuantity#1");
        phone.Button("positive");
        phone.Tap("txtKitchenQuantity#0");
        phone.Button("negative");
        Assert.Equal(["2", "0,75"], Texts(phone, "txtKitchenQuantity"));
        Assert.Equal([0m, 2m, 0.75m], (await Lines(server, "3")).Select(l => (decimal)l!["KitchenQuantity"]!));

        phone.Menu("printfiscal");
        phone.Button("positive");
        // A fiscal print closes the table screen and returns to the floor plan, where the table
        // shows the closed colour.
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        Assert.Contains(server.State.Prints, p => p.Kind == "fiscal" && p.TableName == "3");
        Assert.Contains("#8fbc8f", phone.Screen());

        phone.Tap("\"3\"");
        phone.Menu("reprintfiscal");
        phone.Button("positive");
        Assert.Contains(server.State.Prints, p => p.Kind == "bill" && p.TableName == "3");
        // Reprinting after the fiscal is recorded as a bill: the server counts Bill = 1 and the
        // plan shows the flag again.
        Assert.Equal(1, (int)(await TableOnServer(server, "3"))["Bill"]!);
        Assert.Contains("green_flag", phone.Screen());
    }

    [Fact]
    public async Task Pay_SelectedLinesThenTheRestInCashWithChange_AnotherTableByCard()
    {
        await using var server = await ServerWithOrders(Dinner, "3", "5");
        // the seed's EFT-POS row 5 has no terminal (protocols 0)
        var phone = Login(server, "admin", "1234", p => p.Type("txtEftPosID", "5"));

        phone.Tap("\"3\"");
        phone.Tap("txtDescription#1");
        phone.Tap("btnFiscal");
        // With one beer selected, the receipt covers only that line, 5.00.
        Assert.Contains("Απόδειξη για " + Euro(5m), phone.Screen());
        phone.Button("positive");
        Assert.Equal(Total(62), Shown(phone));
        // The positive answer pays in cash, recorded on the server print as mode 1; the table
        // stays open with 67 − 5 = 62.
        Assert.Contains(server.State.Prints, p => p.Text == "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ 5.00 τρόπος 1");

        phone.TakeEvents();
        phone.Tap("btnFiscal");
        phone.Button("positive");
        // Paying the remaining 62 with 100 given yields change of 100 − 62 = 38, shown as a
        // snackbar.
        phone.Type("EditTextChange", "100");
        phone.Button("positive");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        Assert.Contains("snackbar: Ρέστα: " + Euro(38m), phone.TakeEvents());
        Assert.Contains(server.State.Prints, p => p.Text == "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ 62.00 τρόπος 1");
        // Paying the last lines frees the table on the server.
        Assert.Equal(0, (int)(await TableOnServer(server, "3"))["Situation"]!);

        phone.Tap("\"5\"");
        phone.Tap("btnFiscal");
        // The negative answer pays by card (mode 2) through the row without a terminal, and the
        // table's lines are cleared.
        phone.Button("negative");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        Assert.Contains(server.State.Prints, p => p.Text == "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ 67.00 τρόπος 2");
        Assert.Empty(await Lines(server, "5"));
    }

    [Fact]
    public async Task Transfer_SelectedLinesThenTheWholeTable_ToATableOfAnotherRoom()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        var phone = Login(server, "admin", "1234");

        phone.Tap("\"3\"");
        phone.Tap("txtDescription#1");
        phone.Tap("btnTransfer");
        // The transfer screen lists tables by room; the room is chosen first, then table Δ2.
        phone.Tap("\"Δώμα\"");
        phone.Tap("\"Δ2\"");
        phone.Button("positive");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        // Only the one selected beer moves, so Δ2 gets a single line of quantity 1.
        Assert.Equal([1m], (await Lines(server, "Δ2")).Select(l => (decimal)l!["Quantity"]!));

        // A transfer with nothing selected moves the whole table.
        phone.Tap("\"3\"");
        phone.Tap("btnTransfer");
        phone.Tap("\"Δώμα\"");
        phone.Tap("\"Δ2\"");
        phone.Button("positive");
        Assert.Empty(await Lines(server, "3"));
        // Δ2 now has the earlier beer plus the three remaining lines of table 3.
        Assert.Equal(4, (await Lines(server, "Δ2")).Count);
        Assert.Equal(0, (int)(await TableOnServer(server, "3"))["Situation"]!);
        // The source table is freed (Situation 0) and the target becomes occupied (Situation 1).
        Assert.Equal(1, (int)(await TableOnServer(server, "Δ2"))["Situation"]!);
        phone.Menu("\"Δώμα\"");
        phone.Tap("\"Δ2\"");
        // Δ2's total is 5 + 16 + 10 + 36 = 67, the whole original order.
        Assert.Equal(Total(67), Shown(phone));
    }

    [Fact]
    public async Task RoomCharge_PickAHotelRoom_TheTableClosesAsCreditToIt()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        var phone = Login(server, "admin", "1234");
        phone.Tap("\"3\"");
        phone.Tap("btnFiscal");
        // The third (neutral) answer of the payment dialog opens the hotel-room list.
        phone.Button("neutral");
        Assert.Equal(["Δωμάτιο 101", "Δωμάτιο 102", "Σουίτα 201"], Texts(phone, "txtRoomName"));
        // Tapping the guest shown for room 102 charges the table to that room.
        phone.Tap("\"John Smith\"");

        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        // The room charge is printed as mode 3 with the room number, and the table is freed.
        Assert.Contains(server.State.Prints, p => p.Text == "ΧΡΕΩΣΗ ΔΩΜΑΤΙΟΥ 67.00 τρόπος 3 δωμάτιο 102");
        Assert.Equal(0, (int)(await TableOnServer(server, "3"))["Situation"]!);
    }

    [Fact]
    public async Task AddItems_SelectedLinesGoToTheBasket_SentToTheOpenTable()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        var phone = Login(server, "admin", "1234");
        phone.Tap("\"3\"");
        phone.Tap("txtDescription#0");
        // With a line selected, this button opens the catalogue with that line copied into the
        // basket.
        phone.Tap("btnCancel");

        Assert.IsType<CategoryActivity>(phone.Activity);
        Assert.Equal(["Χωριάτικη σαλάτα"], Texts(phone, "pOrderDescription"));
        phone.Tap("btnSend");
        phone.Button("positive");
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        // Sending the copied salad adds a fourth line to the table rather than merging it with the
        // existing salad.
        Assert.Equal(4, (await Lines(server, "3")).Count);
    }

    [Fact]
    public async Task DisabledRights_TreatDiscountAndPayment_AreRefused()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        var phone = Login(server, "waiter", "1111");
        phone.Tap("btn3");
        phone.Tap("btnEnter");

        // Without QuickItemCheck, a long press selects the whole line at once, all 3 beers.
        phone.Long("txtDescription#1");
        Assert.Equal("3", phone.Find<TextView>("txtSelectedQuantity#1").Text);
        phone.Tap("btnTreat");
        phone.Menu("discount");
        phone.Tap("btnFiscal");
        phone.Long("btnFiscal");
        // None of the refused buttons opens a dialog, and no line changes Situation on the server.
        Assert.Null(phone.Dialog);
        Assert.All(await Lines(server, "3"), l => Assert.Equal(0, (int)l!["Situation"]!));

        // the one right the waiter has
        phone.Tap("btnDelete");
        phone.Button("positive");
        // Delete is allowed and removes the whole selected beer line, leaving two lines.
        Assert.Equal(2, (await Lines(server, "3")).Count);
    }

    [Fact]
    public async Task CardInTheVivaApp_TheAnswerRecordsThePayment()
    {
        await using var server = await ServerWithOrders(Dinner, "3");
        // The extra login step turns on the NFC payment switch, so card payments go to the
        // external payment app.
        var phone = Login(server, "admin", "1234", p => p.Check("swNfcPayment", true));

        phone.Tap("\"3\"");
        phone.TakeEvents();
        phone.Tap("btnFiscal");
        phone.Button("negative");
        // The card sale leaves the app as a payment-app link with the amount in cents, 67.00 →
        // 6700, and the lines stay on the server until the answer returns.
        var sale = Assert.Single(phone.TakeEvents(), e => e.StartsWith("outside the app: ") && e.Contains("vivapayclient://pay/v1?") && e.Contains("amount=6700"));
        Assert.NotEmpty(await Lines(server, "3"));

        // the payment app answers with the sale's clientTransactionId
        phone.Open("mycallbackscheme://result?status=success&message=OK&clientTransactionId=" + System.Text.RegularExpressions.Regex.Match(sale, "clientTransactionId=([^&]+)").Groups[1].Value);
        Assert.IsType<TablesTopViewActivity>(phone.Activity);
        // Only after the callback does the app record the card payment (mode 2) and return to the
        // floor plan.
        Assert.Contains(server.State.Prints, p => p.Text == "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ 67.00 τρόπος 2");
    }
}

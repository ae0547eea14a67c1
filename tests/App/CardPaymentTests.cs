/*
 * Covers card payment at table 2 from the device, against an EftPosStandIn terminal and register
 * and an in-process server, and the error banner driven by the app's polling. Start rewrites the
 * seed's port numbers to point at the terminal's free ports, then orders the 17.00 starters on
 * table 2. PayByCard logs in with EftPosID 0, so the terminal picker opens, and confirms the
 * chosen row. Results are checked on the server's recorded prints and answers, on the floor-plan
 * fill, on dialogs and on the register. Until polls because payment results and banner updates
 * arrive asynchronously.
 */
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using EftPosDataAccess.Errors;
using PelvaNo.Models;
using PelvaNo.Server;
using PelvaNo.Services;
using StandIn;
using Stubs.EftPos;
using Xunit;
using static PelvaNo.Tests.App.AppSession;

namespace PelvaNo.Tests.App;

/// <summary>Issue 7 on the device: card payment through EftPosSaleHelper, the library and the EFT-POS
/// stand-in, the provider follow-up, and the error banner of the polling service. Table 2 holds
/// 17.00 (the register knows it as 102); the seed's terminal rows: 1 TCP + token register, 2 web +
/// token register, 3 TCP + signing register (provider), 4 web + signing provider paid later.</summary>
[Collection("Phone")]
public class CardPaymentTests
{
    /// <summary>The EFT-POS stand-in on free ports, set up as the seed's rows say (paired, API key),
    /// and a server whose rows point at it.</summary>
    static async Task<(ServerHost server, EftPosStandIn eft)> Start()
    {
        var eft = await EftPosStandIn.StartAsync();
        eft.Install("ECR0110K/RADH00000001/K1:P100001:0123456789ABCDEF", "APIKEY");
        eft.SetTable("102", 17m);
        // Each "Port":509d value in the seed is replaced by a real port: 5091 by TerminalPort,
        // 5092 by RegisterPort, and any other 509x by HttpPort. For example, "Port":5091 becomes
        // "Port": followed by eft.TerminalPort.
        var seed = Regex.Replace(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), "(Port\":)(509\\d)",
            m => m.Groups[1].Value + (m.Groups[2].Value switch { "5091" => eft.TerminalPort, "5092" => eft.RegisterPort, _ => eft.HttpPort }));
        var path = Path.Combine(NewDataDir(), "seed.json");
        File.WriteAllText(path, seed);
        // Port 0 lets the server pick a free port, and the rewritten seed is read from the new
        // data folder.
        var server = await ServerHost.StartAsync(0, path);
        // Starters total 17.00 (2 × 4.50 + 8), matching the 17 set on the register's table 102.
        await Order(server, "2", Starters);
        return (server, eft);
    }

    /// <summary>Long press on table 2, Card, the terminal picker (EftPosID setting 0) on the row.</summary>
    static Phone PayByCard(ServerHost server, int row)
    {
        // EftPosID 0 makes the app ask which terminal to use instead of using a fixed one.
        var phone = Login(server, "admin", "1234", p => p.Type("txtEftPosID", "0"));
        phone.Long("\"2\"");
        phone.Popup("menuCard");
        // The picker is zero-based and the test's rows start at 1, so row 1 is index 0.
        phone.Pick(row - 1);
        // Drains the events from login and navigation so callers' TakeEvents see only the payment
        // outcome.
        phone.TakeEvents();
        phone.Button("positive");
        return phone;
    }

    static void Until(Phone phone, Func<bool> done, int ms = 5000)
    {
        // Checks every 50 ms until done or the budget runs out, then asserts once more. For
        // example, ms 5000 allows at most 100 waits and 7500 allows 150.
        for (int i = 0; i < ms / 50 && !done(); i++) phone.Wait(50);
        Assert.True(done());
    }

    [Theory]
    [InlineData(1, "receipt", "EFT R")]
    [InlineData(2, "receipt", "EFT R")]
    [InlineData(3, "receipt", "EFT TXN")]
    [InlineData(4, "payment", "EFT TXN")]
    public async Task PayByCard_OnThePickedTerminal_TheServerRecordsTheTerminalsResult_TheTableIsFree(int row, string kind, string result)
    {
        var (server, eft) = await Start();
        await using var _ = server;
        await using var __ = eft;
        var phone = PayByCard(server, row);

        Assert.Contains("toast: Η πληρωμή ολοκληρώθηκε", phone.TakeEvents());
        // "#E6E6E6" with no badges is the free-table look, so the payment cleared the table.
        Assert.Equal(("#E6E6E6", ""), Plan(phone, "2"));
        // token mode: the terminal's signed result for the register; provider: its transaction id
        // (row 4: the provider's document first, then the follow-up sale's payment)
        var print = server.State.Prints.Last();
        Assert.Equal((kind, "2"), (print.Kind, print.TableName));
        Assert.Contains("17.00 τρόπος 2 " + result, print.Text);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public async Task DeclinedCardSale_ShowsTheTerminalsError_NothingIsPaid_TheSignatureIsCancelled()
    {
        var (server, eft) = await Start();
        await using var _ = server;
        await using var __ = eft;
        // Every card sale on the terminal is now declined with this code until the test ends.
        eft.Decline = "C04";
        var phone = PayByCard(server, 3);

        Assert.Equal("Το τερματικό απέρριψε την συναλλαγή. (ErrorCode: 04)", Message(phone));
        phone.Button("positive");
        // The fill is not the free-table "#E6E6E6" from the success test, so the table stays
        // unpaid.
        Assert.Equal("#f08080", Plan(phone, "2").fill);
        Assert.DoesNotContain(server.State.Prints, p => p.Kind is "receipt" or "payment");
        // the register's signed payments still open: none
        Until(phone, () => Register(eft, "P") == "0");
    }

    static string Register(EftPosStandIn eft, string command)
    {
        // Opens a new connection for each command, sends it as UTF-8 and returns one read of up to
        // 4096 bytes as the reply.
        using var client = new TcpClient("127.0.0.1", eft.RegisterPort);
        using var stream = client.GetStream();
        stream.Write(Encoding.UTF8.GetBytes(command));
        var buffer = new byte[4096];
        return Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer));
    }

    [Fact]
    public async Task DeferredProviderPayment_DeclinedFollowUp_RetriesOnRequest_NotRetryingRecordsTheCancellation()
    {
        var (server, eft) = await Start();
        await using var _ = server;
        await using var __ = eft;
        eft.Decline = "C04";
        var phone = PayByCard(server, 4);

        // the provider's document closed the table; its card sale is declined
        Assert.Contains("toast: Η πληρωμή ολοκληρώθηκε", phone.TakeEvents());
        // Retrying still meets the decline set above, so the same error comes back; cancelling
        // closes the dialog, and the last print is a payment ending in "τρόπος 1", with no
        // terminal result after it.
        Assert.Equal(CommonWebError.Get(2), Message(phone));
        phone.Button("Ξανά");
        Assert.Equal(CommonWebError.Get(2), Message(phone));
        phone.Button("Άκυρο");
        Assert.Null(phone.Dialog);
        var print = server.State.Prints.Last();
        Assert.Equal(("payment", "2"), (print.Kind, print.TableName));
        Assert.EndsWith("17.00 τρόπος 1", print.Text);
    }

    /// <summary>
    /// The returned Guid identifies the error, so a test can match the server's recorded answer to
    /// the button that sent it.
    /// </summary>
    static async Task<EcrStateModel2> PushError(ServerHost server, int userID, bool eftPosError) =>
        await (await Http.PostAsJsonAsync(new Uri(server.BaseAddress, "api/Ecr/Error"),
            new { ErrorTitle = "Σφάλμα τερματικού", ErrorText = "Το τερματικό δεν απαντά", UserID = userID, TerminalID = 1, EftPosError = eftPosError }))
            .Content.ReadFromJsonAsync<EcrStateModel2>();

    [Fact]
    public async Task ErrorBanner_ShowsTheUsersErrorWithinOnePoll_NotAnotherUsers_OkAnswersIt()
    {
        var (server, eft) = await Start();
        await using var _ = server;
        await using var __ = eft;
        var phone = Login(server, "admin", "1234");
        // An error for user 2: after 7.5 s, more than one poll, the banner must still be hidden
        // for the logged-in user.
        var other = await PushError(server, 2, true);
        phone.Wait(7500);
        Assert.False(BannerHelper.IsBannerVisible());
        // Command 1 answers the other user's error on the server.
        await Http.PostAsJsonAsync(new Uri(server.BaseAddress, "api/"), new EcrCommandModel { Command = 1, Guid = other.Guid });

        var mine = await PushError(server, 1, true);
        phone.TakeEvents();
        // the next poll, 7 s after the first
        Until(phone, BannerHelper.IsBannerVisible, 7500);
        Assert.Equal("Σφάλμα τερματικού", phone.Find<Android.Widget.TextView>("errorTitle").Text);
        Assert.Equal("Το τερματικό δεν απαντά", phone.Find<Android.Widget.TextView>("errorText").Text);
        Assert.Contains("notification: Σφάλμα τερματικού — Το τερματικό δεν απαντά", phone.TakeEvents());
        phone.Tap("okButton");
        // Answers hold (Guid, command, third value); OK sends command 3, and the third value is
        // the pushed TerminalID 1.
        Until(phone, () => server.State.Answers.Contains((mine.Guid, 3, 1)));
        Assert.False(BannerHelper.IsBannerVisible());
    }

    [Fact]
    public async Task ErrorBanner_EachButtonSendsItsCommand_AnotherDeviceOffersTheTerminalPicker()
    {
        var (server, eft) = await Start();
        await using var _ = server;
        await using var __ = eft;
        var phone = Login(server, "admin", "1234");
        // Each tuple is the error kind, the button to tap, and the command that button must send.
        // The cancel button sends 2 for a terminal error and 0 otherwise, and its text changes
        // with it.
        foreach (var (eftPosError, button, command) in new[] { (true, "closeBanner", 1), (true, "cancelButton", 2), (false, "cancelButton", 0), (true, "customSelect", 3) })
        {
            var error = await PushError(server, 1, eftPosError);
            // Shows the banner at once on the platform loop instead of waiting for a poll;
            // WaitIdle lets it lay out before the text is read.
            Platform.Loop.Invoke(() => BannerHelper.ShowBanner(error));
            phone.WaitIdle();
            Assert.Equal(eftPosError ? "Ακύρωση" : "Χωρίς ακύρωση", phone.Find<Android.Widget.TextView>("cancelButton").Text);
            phone.Tap(button);
            if (button == "customSelect")
            {
                // Index 2 is the picker's third terminal, so the answer's third value is 3 here,
                // not the pushed TerminalID 1.
                phone.Pick(2);
                phone.Button("Τέλος");
            }
            Until(phone, () => server.State.Answers.Contains((error.Guid, command, button == "customSelect" ? 3 : 1)));
            Assert.False(BannerHelper.IsBannerVisible());
        }
    }
}

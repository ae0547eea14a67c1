using Xunit;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EftPosDataAccess.EftPos;
using EftPosDataAccess.Errors;
using EftPosDataAccess.General;

namespace PelvaNo.Tests.Library;

/// <summary>The rules the library's jobs rest on: declines, register totals, the provider flag,
/// resend matching, unreachable devices.</summary>
public class LibraryRuleTests
{
    public static TheoryData<int, int, string, string> Declines => new()
    {
        { 2, 1, "C04", CommonTcpError.GetResult("04") + " (ErrorCode: 04)" },
        { 5, 1, "C09", CommonTcpError.GetResult("09") + " (ErrorCode: 09)" },
        { 2, 1, "999", CommonTcpError.Get("999") + " (ErrorCode: 999)" },
        { 2, 1, "-", CommonTcpError.Get("") + " (ErrorCode: )" },
        { 4, 2, "C04", CommonWebError.Get(2) },
    };

    [Theory]
    [MemberData(nameof(Declines))]
    public async Task A_declined_sale_throws_the_terminals_error_text(int ecr, int eft, string decline, string expected)
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(ecr, eft);
        // Decline is set after pairing, so only the sale is refused.
        b.S.Decline = decline;

        var ex = await Assert.ThrowsAsync<Exception>(() => b.Sale(item));

        Assert.Equal(expected, ex.Message);
    }

    /// <summary>
    /// Rows: register, table name, register total for T1, expected message prefix.
    /// </summary>
    public static TheoryData<int, string, decimal?, string> RegisterRefusals => new()
    {
        // register total below the table amount, zero or missing
        { 1, "T1", 20.00m, "Το ποσό της ταμειακής δεν συμφωνεί" },
        { 2, "T1", 20.00m, "Το ποσό της ταμειακής δεν συμφωνεί" },
        { 4, "T1", 0m, "Το ποσό της ταμειακής δεν συμφωνεί" },
        { 5, "T1", 20.00m, "Το ποσό της ταμειακής δεν συμφωνεί" },
        { 5, "T1", null, "Το ποσό της ταμειακής δεν συμφωνεί" },
        // a table the register does not know
        { 1, "T9", 24.80m, RbsCashierError.Get(175) },
        { 2, "T9", 24.80m, RbsAdimeError.Get(191) },
        { 4, "T9", 24.80m, DatecsError.Get(51) },
        { 5, "T9", 24.80m, "Το τραπέζι δεν έχει ανοιχτά δελτία παραγγελίας" },
    };

    [Theory]
    [MemberData(nameof(RegisterRefusals))]
    public async Task The_register_refuses_a_sale_its_table_total_does_not_cover(int ecr, string table, decimal? total, string expected)
    {
        await using var b = await Bench.StartAsync();
        // Register 1 is paired without a terminal (0); the others use terminal protocol 1.
        var item = await b.Paired(ecr, ecr == 1 ? 0 : 1);
        // The total is changed after pairing; null leaves T1 without a total.
        b.S.SetTable("T1", total);
        // Switching to T9 asks for a table the register does not know, giving each register's own
        // error.
        item.TableName = table;

        var ex = await Assert.ThrowsAsync<Exception>(() => b.Sale(item));

        Assert.StartsWith(expected, ex.Message);
    }

    [Theory]
    [InlineData(1, 0, 1, false)]
    [InlineData(3, 1, 2, true)]
    [InlineData(5, 7, 2, true)]
    [InlineData(4, 1, 2, false)]
    [InlineData(3, 2, 1, false)]
    public async Task The_provider_flag_marks_a_deferred_provider_payment(int ecr, int eft, int paymentType, bool flag)
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(ecr, eft, paymentType);

        var response = await b.Sale(item);

        Assert.Equal(flag, response.ProviderFlag);
        // A deferred payment is signed later, so the terminal is not asked now.
        Assert.Equal(flag ? "" : item.EftPosUid, response.EftPosUid);
        // The result is also null for register 1 with no terminal, even without the flag.
        Assert.Equal(flag || ecr == 1, response.EftPosResult == null);
    }

    [Fact]
    public async Task A_deferred_payment_is_charged_with_its_provider_uid()
    {
        await using var b = await Bench.StartAsync();
        // Register 5, terminal 1, payment type 2 is a deferred provider payment when no
        // ProviderUid is given.
        var item = await b.Paired(5, 1, 2);
        // Giving a ProviderUid charges the payment now instead of deferring it.
        item.ProviderUid = "INV-0001";

        var response = await b.Sale(item);

        Assert.False(response.ProviderFlag);
        Assert.StartsWith("INV-0001;", item.ProviderData);
        Assert.StartsWith("TXN", response.EftPosResult);
    }

    [Theory]
    [InlineData(1), InlineData(2), InlineData(8)]
    public async Task Resend_matches_terminal_results_to_pending_tokens_by_uid(int eft)
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(2, eft, eft == 2 ? 2 : 1);
        // A paid 10.00 sale, then a declined 5.00 sale on the same row with a new uid.
        var paid = await b.Sale(item, 10.00m);
        b.S.Decline = "C04";
        await Assert.ThrowsAsync<Exception>(() => b.Sale(item, 5.00m));
        var declinedUid = item.EftPosUid;
        b.S.Decline = null;

        var resent = await b.Helper.Resend(item, b.Http);

        // Only the paid token has a terminal result; the declined one stays open at the register.
        var found = Assert.Single(resent);
        Assert.Equal((paid.EftPosUid, paid.EftPosResult), (found.EftPosUid, found.EftPosResult));
        // A second resend is empty, because each terminal result is returned only once.
        Assert.Empty(await b.Helper.Resend(item, b.Http));
        var pending = new List<EftPosDataAccess.General.EftPosResendModel>();
        // The register itself still lists the declined uid as pending.
        await new EftPosDataAccess.Ecr.RbsAdime().ResendRequest(item, b.Http, pending);
        Assert.Equal(declinedUid, Assert.Single(pending).EftPosUid);
    }

    [Theory]
    [InlineData(1, 0, "Η ταμειακή μηχανή δεν ανταποκρίθηκε!")]
    [InlineData(0, 1, "Το τερματικό δεν ανταποκρίθηκε!")]
    public async Task A_device_that_refuses_the_connection_did_not_answer(int ecr, int eft, string expected)
    {
        await using var b = await Bench.StartAsync();
        var item = b.Row(ecr, eft);
        // Binding to port 0 and stopping at once yields a port on which nothing listens, so the
        // connection is refused.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        // Both ports are set, so whichever device the row uses is refused.
        item.EcrPort = item.EftPosPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();

        var ex = await Assert.ThrowsAsync<Exception>(() => b.Sale(item));

        Assert.Equal(expected, ex.Message);
    }

    [Theory]
    [InlineData(2), InlineData(4), InlineData(5)]
    public async Task A_refused_cancellation_reaches_the_caller(int ecr)
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(ecr, 1);
        await b.Sale(item);
        // The first cancellation succeeds; the second must throw.
        await b.Helper.CancelSignature(item, b.Http);

        // the register no longer holds the payment; the provider never issued this signature
        if (ecr == 5) item.ProviderSignature = "0000";
        await Assert.ThrowsAnyAsync<Exception>(() => b.Helper.CancelSignature(item, b.Http));
    }

    [Fact]
    public async Task Resend_passes_over_a_short_frame_in_the_terminals_list()
    {
        var terminal = new TcpListener(IPAddress.Loopback, 0);
        terminal.Start();
        // A fake terminal reads one request and answers with three frames; only the uid-1 frame
        // carries a result.
        var serve = Task.Run(async () =>
        {
            using var client = await terminal.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var buffer = new byte[1024];
            await stream.ReadAsync(buffer);
            foreach (var frame in new[] { "EFT0310L/RERP00000999/D20261213/M0/T1", "EFT0310R/SAAA111/D20261213/Muid-1/T1/C00/1:2:3:1240/TXN42", "EFT0310L/RERP00000999/C33" })
            {
                await stream.WriteAsync(Encoding.UTF8.GetBytes(frame));
                // each frame of a transaction waits for its acknowledgement
                if (frame.Contains("/C00/")) await stream.ReadAsync(buffer);
                // The pause keeps each frame in a separate read.
                await Task.Delay(100);
            }
        });
        // A bare row: register protocol 4 and the terminal's address are all that ResendRequest is
        // given.
        var item = new EftPosFinalModel { EcrProtocol = 4, EftPosIP = "127.0.0.1", EftPosPort = ((IPEndPoint)terminal.LocalEndpoint).Port };
        var pending = new List<EftPosResendModel> { new("uid-1") };

        // No HttpClient is passed, so this path talks only over TCP.
        await new CommonTcp().ResendRequest(item, null, pending);
        await serve;
        terminal.Stop();

        // The result from the transaction frame is matched to uid-1 despite the other frames
        // around it.
        Assert.Equal("TXN42", pending[0].EftPosResult);
    }
}

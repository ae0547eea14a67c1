using Xunit;
using EftPosDataAccess.General;

namespace PelvaNo.Tests.Library;

/// <summary>The library's jobs through EftPosHelper, for each register and terminal protocol.</summary>
public class LibraryJobTests
{
    [Theory]
    [InlineData(2, 1), InlineData(2, 2), InlineData(2, 7), InlineData(2, 8), InlineData(1, 1)]
    public async Task TerminalFinder_lists_the_terminal_and_the_register_id(int ecr, int eft)
    {
        await using var b = await Bench.StartAsync();
        var item = b.Row(ecr, eft);
        // EcrID is cleared so that only the finder can fill it in.
        item.EcrID = null;

        await b.Helper.TerminalFinder(item, b.Http);

        Assert.Equal(b.S.Tid, Assert.Single(item.EftPosTerminals).TerminalID);
        // Only register protocol 2 reports its id during discovery; the other protocols leave
        // EcrID null.
        Assert.Equal(ecr == 2 ? b.S.EcrId : null, item.EcrID);
        // Terminal protocol 1 does not set EftPosUniqueID; the others set it to the terminal id.
        if (eft != 1) Assert.Equal(b.S.Tid, item.EftPosUniqueID);
    }

    // 0: a row without a terminal pairs its register alone.
    [Theory]
    [InlineData(1), InlineData(2), InlineData(7), InlineData(8), InlineData(0)]
    public async Task Pair_takes_the_registers_session_key_to_the_terminal(int eft)
    {
        await using var b = await Bench.StartAsync();

        // Register protocol 2 is paired with each terminal protocol, including 0 for a row with no
        // terminal.
        var item = await b.Paired(2, eft);

        Assert.StartsWith($"ECR0110K/R{b.S.EcrId}/K1:", item.EcrSessionKey);
        // A successful sale shows that the new session key was accepted.
        Assert.True((await b.Sale(item)).Status);
    }

    // Each terminal in token mode (register 2), each signing register once in provider mode, no register.
    [Theory]
    [InlineData(2, 1), InlineData(2, 2), InlineData(2, 7), InlineData(2, 8), InlineData(3, 1), InlineData(4, 2), InlineData(5, 8), InlineData(0, 1)]
    public async Task Sale_returns_the_terminals_result(int ecr, int eft)
    {
        await using var b = await Bench.StartAsync();
        // A row with no register (0) is not paired and goes straight to the sale.
        var item = await (ecr == 0 ? Task.FromResult(b.Row(0, eft)) : b.Paired(ecr, eft));

        var response = await b.Sale(item);

        Assert.True(response.Status);
        Assert.Equal(item.EftPosUid, response.EftPosUid);
        // Token mode: the terminal's signed result for the register; provider mode: its transaction id.
        Assert.StartsWith(ecr == 2 ? $"R{item.EftPosUid}:2480:TXN" : "TXN", response.EftPosResult);
        // Only the provider-mode registers 3, 4 and 5 return a long provider signature.
        Assert.Equal(ecr is 3 or 4 or 5, response.ProviderSignature.Length > 30);
    }

    // Provider mode; token mode: LibraryRuleTests.Resend_matches_terminal_results_to_pending_tokens_by_uid.
    [Theory]
    [InlineData(4, 1, 1), InlineData(4, 2, 2), InlineData(5, 7, 1), InlineData(3, 8, 1)]
    public async Task Resend_returns_the_result_of_a_pending_payment(int ecr, int eft, int paymentType)
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(ecr, eft, paymentType);
        var sale = await b.Sale(item);

        var resent = await b.Helper.Resend(item, b.Http);

        // Resend may return other pending payments; the sale is found by its uid and must carry
        // the same result.
        var found = Assert.Single(resent, x => x.EftPosUid == sale.EftPosUid);
        Assert.Equal(sale.EftPosResult, found.EftPosResult);
    }

    [Fact]
    public async Task Delete_unpairs_so_the_register_issues_no_more_tokens()
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(2, 1);

        await b.Helper.Delete(item, b.Http);

        // Unpairing clears the stored session key, so the next sale fails with the register's
        // error 204.
        Assert.Equal("", item.EcrSessionKey);
        var ex = await Assert.ThrowsAsync<Exception>(() => b.Sale(item));
        Assert.Equal(EftPosDataAccess.Errors.RbsAdimeError.Get(204), ex.Message);
    }

    [Theory]
    [InlineData(4, 1), InlineData(5, 1)]
    public async Task CancelSignature_voids_the_signed_payment(int ecr, int eft)
    {
        await using var b = await Bench.StartAsync();
        var item = await b.Paired(ecr, eft);
        var sale = await b.Sale(item);

        await b.Helper.CancelSignature(item, b.Http);

        // After the cancellation, resend no longer lists the voided sale.
        Assert.DoesNotContain(await b.Helper.Resend(item, b.Http), x => x.EftPosUid == sale.EftPosUid);
    }
}

using EftPosDataAccess;
using EftPosDataAccess.General;
using Stubs.EftPos;

namespace PelvaNo.Tests.Library;

/// <summary>The EFT-POS stand-in on free ports, table T1 at 24.80, and rows pointing at it.</summary>
internal sealed class Bench : IAsyncDisposable
{
    public EftPosStandIn S;
    public HttpClient Http;
    public readonly EftPosHelper Helper = new();

    public static async Task<Bench> StartAsync()
    {
        var s = await EftPosStandIn.StartAsync();
        s.SetTable("T1", 24.80m);
        return new Bench { S = s, Http = s.CreateHttpClient() };
    }

    /// <summary>A stored row as the app keeps it; provider-mode registers keep a session key of their own.</summary>
    public EftPosFinalModel Row(int ecr, int eft) => new()
    {
        EcrProtocol = ecr, EftPosProtocol = eft,
        EftPosIP = eft is 1 or 7 ? "127.0.0.1" : "http://127.0.0.1", EftPosPort = eft == 1 ? S.TerminalPort : S.HttpPort,
        EcrIP = ecr == 3 ? "http://127.0.0.1" : "127.0.0.1", EcrPort = ecr == 3 ? S.HttpPort : S.RegisterPort,
        EcrID = ecr == 2 ? null : "ERP00000999", EcrSessionKey = ecr == 2 ? null : "ECR0110K/RERP00000999/K1:P1:KEY1",
        EftPosTid = S.Tid, EftPosTimeOut = 10, EcrTimeOut = 10, EftPosRetryCount = 2, EftPosRetryDelay = 0,
        EftPosUsername = "waiter", EftPosPassword = "secret", WebEcrCode = "WEBECR01", VatNumber = "099999999", ProviderToken = "token",
        TableName = "T1", Amount = 24.80m, TableAmount = 24.80m, NetValue = 20.00m, IpAddress = "127.0.0.1:" + S.HttpPort
    };

    /// <summary>A row after the set-up a caller does once: find the terminal, pair.</summary>
    public async Task<EftPosFinalModel> Paired(int ecr, int eft, int paymentType = 1)
    {
        var item = Row(ecr, eft);
        item.PaymentType = paymentType;
        await Helper.TerminalFinder(item, Http);
        await Helper.Pair(item, Http);
        return item;
    }

    /// <summary>A new sale on a set-up row, as the app builds one per payment.</summary>
    public Task<EftPosResponseModel> Sale(EftPosFinalModel item, decimal amount = 24.80m)
    {
        item.EftPosUid = Guid.NewGuid().ToString();
        item.EftPosResult = null;
        item.Amount = item.TableAmount = amount;
        return Helper.Sale(item, Http);
    }

    public async ValueTask DisposeAsync()
    {
        Http.Dispose();
        await S.DisposeAsync();
    }
}

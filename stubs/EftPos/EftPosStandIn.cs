// Stand-in for the outside devices and services of the payment library (001_EftPosDataAccess),
// all on 127.0.0.1, each answer computed from the request and the state below:
//   TCP terminal (Terminal.cs)        what CommonTcp talks to (row EftPosIP/EftPosPort)
//   TCP cash register (Register.cs)   what RbsCashier, RbsAdime and Datecs talk to (EcrIP/EcrPort)
//   HTTP (WebServices.cs)             CommonWeb, Viva, the signing providers (Bratnet, RbsProvider)
//                                     and the two back-office calls the library makes, by path
// In-process:  await using var s = await EftPosStandIn.StartAsync();   (free ports; or give them)
//   s.SetTable("T1", 24.80m)   table total the register and Bratnet report (null: no total)
//   s.Decline = "C04"          terminal declines sales with result code C04 ("999": answers one
//                              header-error frame /999 instead; "-": the TCP link drops unanswered);
//                              null approves again
//   s.CreateHttpClient()       HttpClient through LoopbackHandler (https hosts -> this stand-in)
//   s.Install(sessionKey, apiKey)   the set-up an installer's TerminalFinder and Pair leave for rows kept
//                              elsewhere (the back office's): register and terminal paired under
//                              "ECR0110K/R{ecr}/K1:{pairingId}:{key}", CommonWeb API key redeemed
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Stubs.EftPos;

public sealed class EftPosStandIn : IAsyncDisposable
{
    // The provider id the stand-in signers (Datecs register, RbsProvider) sign under.
    internal const string ProviderId = "101";
    static long mark = 400000000000;

    readonly CancellationTokenSource stop = new();
    readonly TcpListener terminalListener, registerListener;
    WebApplication web;

    internal readonly Terminal Terminal = new();
    internal readonly Register Register;
    internal readonly ConcurrentDictionary<string, decimal?> Tables = new();
    internal readonly HashSet<string> ApiKeys = new();

    public int TerminalPort { get; }
    public int RegisterPort { get; }
    public int HttpPort { get; private set; }
    public string Tid => Terminal.Tid;
    public string EcrId => Register.EcrId;
    public string Decline { get => Terminal.Decline; set => Terminal.Decline = value; }

    EftPosStandIn(int terminalPort, int registerPort)
    {
        Register = new Register(Tables);
        terminalListener = new TcpListener(IPAddress.Loopback, terminalPort);
        registerListener = new TcpListener(IPAddress.Loopback, registerPort);
        terminalListener.Start();
        registerListener.Start();
        TerminalPort = ((IPEndPoint)terminalListener.LocalEndpoint).Port;
        RegisterPort = ((IPEndPoint)registerListener.LocalEndpoint).Port;
    }

    /// <summary>Starts all three listeners on 127.0.0.1; port 0 takes a free port.</summary>
    public static async Task<EftPosStandIn> StartAsync(int terminalPort = 0, int registerPort = 0, int httpPort = 0)
    {
        var s = new EftPosStandIn(terminalPort, registerPort);
        _ = Accept(s.terminalListener, s.Terminal.Serve, s.stop.Token);
        _ = Accept(s.registerListener, s.Register.Serve, s.stop.Token);

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        // No console lifetime: Ctrl+C and SIGTERM end the program, and in-process hosts keep theirs.
        builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
        builder.WebHost.UseUrls($"http://127.0.0.1:{httpPort}");
        s.web = builder.Build();
        WebServices.Map(s.web, s);
        await s.web.StartAsync();
        var address = s.web.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        s.HttpPort = new Uri(address).Port;
        return s;
    }

    public void SetTable(string name, decimal? total) => Tables[name] = total;

    public void Install(string sessionKey, string apiKey)
    {
        var k = sessionKey.Split('/')[2].Split(':');
        Register.Pair(Tid, k[1], k[2]);
        Terminal.Pair(EcrId, k[1], k[2]);
        lock (ApiKeys) ApiKeys.Add(apiKey);
    }

    public HttpClient CreateHttpClient() => new(new LoopbackHandler(HttpPort));

    public async ValueTask DisposeAsync()
    {
        stop.Cancel();
        terminalListener.Stop();
        registerListener.Stop();
        await web.StopAsync();
        await web.DisposeAsync();
    }

    sealed class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    static async Task Accept(TcpListener listener, Func<NetworkStream, Task> serve, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(ct); } catch { return; }
            _ = Task.Run(async () =>
            {
                using (client)
                    try { await serve(client.GetStream()); } catch { }
            });
        }
    }

    // First 6 hex digits of HMAC-SHA256: the MAC of tokens and terminal results.
    internal static string Mac(string key, string text) =>
        Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(text)))[..6];

    // A provider signature: the signed data "invoiceUid;mark;timestamp" and its signature in hex.
    internal static (string Data, string Signature) Sign(string invoiceUid, decimal amount)
    {
        var data = $"{invoiceUid};{Interlocked.Increment(ref mark)};{DateTime.Now:yyyy-MM-ddTHH:mm:ss}";
        var signature = Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes("stand-in signer"), Encoding.UTF8.GetBytes(data + ":" + amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))));
        return (data, signature);
    }

    internal static string Random(string alphabet, int length) =>
        new(Enumerable.Range(0, length).Select(_ => alphabet[System.Random.Shared.Next(alphabet.Length)]).ToArray());
}

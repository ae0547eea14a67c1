// The payment library's example caller. Runs TerminalFinder, Pair, Sale, Resend, Delete and
// CancelSignature through EftPosHelper for one terminal row against the stand-in stubs/EftPos on
// 127.0.0.1 (start it first) and prints what each returned:
//   dotnet run --project 001_EftPosDataAccess/example -- EcrProtocol=2 EftPosProtocol=1 [Field=value ...]
// Any EftPosFinalModel field may be given; TerminalPort, RegisterPort and HttpPort (5091, 5092,
// 5093) say where the row's default addresses point.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using EftPosDataAccess;
using EftPosDataAccess.General;
using Stubs.EftPos;

var given = args.Select(a => a.Split('=', 2)).ToDictionary(a => a[0], a => a[1]);
int Port(string name, int port) => given.TryGetValue(name, out var v) ? int.Parse(v) : port;
int terminalPort = Port("TerminalPort", 5091), registerPort = Port("RegisterPort", 5092), httpPort = Port("HttpPort", 5093);
var eft = given.GetValueOrDefault("EftPosProtocol", "1");
var ecr = given.GetValueOrDefault("EcrProtocol", "2");

var item = new EftPosFinalModel
{
    // Protocol 7 adds "https://" itself (LoopbackHandler sends https to the stand-in).
    EftPosIP = eft is "1" or "7" ? "127.0.0.1" : "http://127.0.0.1",
    EftPosPort = eft == "1" ? terminalPort : httpPort,
    EcrIP = ecr == "3" ? "http://127.0.0.1" : "127.0.0.1",
    EcrPort = ecr == "3" ? httpPort : registerPort,
    EftPosTimeOut = 10, EcrTimeOut = 10, EftPosRetryCount = 3, EftPosRetryDelay = 1,
    EftPosUsername = "waiter", EftPosPassword = "secret", WebEcrCode = "WEBECR01",
    VatNumber = "099999999", ProviderToken = "provider-token", TrnSeries = "A",
    TableName = "T1", Amount = 24.80m, TableAmount = 24.80m, NetValue = 20.00m,
    IpAddress = "127.0.0.1:" + httpPort
};
foreach (var (name, value) in given)
    if (typeof(EftPosFinalModel).GetProperty(name) is { } property)
        property.SetValue(item, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
using var http = new HttpClient(new LoopbackHandler(httpPort));
var helper = new EftPosHelper();

await Run("TerminalFinder", async () =>
{
    await helper.TerminalFinder(item, http);
    // As a user picks the terminal from the list: the first one found.
    if (string.IsNullOrWhiteSpace(item.EftPosTid))
        item.EftPosTid = item.EftPosTerminals.FirstOrDefault()?.TerminalID;
    return new { item.EcrID, Terminals = item.EftPosTerminals.Select(t => t.Id + "/" + t.TerminalID), item.EftPosUniqueID, item.EftPosTid };
});
await Run("Pair", async () => { await helper.Pair(item, http); return new { item.EcrSessionKey }; });
await Run("Sale", async () => await helper.Sale(item, http));
await Run("Resend", async () => (await helper.Resend(item, http)).Select(x => new { x.EftPosUid, x.EftPosResult }));
await Run("Delete", async () => { await helper.Delete(item, http); return new { item.EcrSessionKey }; });
await Run("CancelSignature", async () => { await helper.CancelSignature(item, http); return new { item.EftPosUid, item.ProviderSignature }; });

async Task Run(string job, Func<Task<object>> call)
{
    try
    {
        Console.WriteLine($"{job}: {JsonSerializer.Serialize(await call(), json)}");
    }
    catch (Exception ex)
    {
        Console.WriteLine($"{job} failed: {ex.Message}");
    }
}

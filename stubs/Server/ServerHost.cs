// Stand-in for the back-office server the app calls at http://{IpAddress}/api/... (and the payment
// library at http://{IpAddress}/api/Ecr/...): an ASP.NET Core minimal API over ServerState.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// or in-process:  await using var server = await ServerHost.StartAsync();  (free loopback port;
// server.Address is the "127.0.0.1:port" the app's IpAddress setting takes).
// Endpoints (replies in the app models' JSON names; error replies are text):
//   GET  /api/PdaLogin/{username}/{password}   login snapshot, 401 wrong credentials
//   GET  /api/Tables/{roomID}/1                tables of a room with Situation/Bill/KitchenQuantity (room 0 or /api/Tables: all)
//   GET  /api/Tables/Closed                    documents issued, newest first
//   GET  /api/Table/Total?mNumber=T            [{TableName, Total, TableAmount, NetValue}]
//   POST /api/Table/Reprint?mNumber=T          bill print (Bill+1), or the last document of a closed table
//   POST /api/Table/Fiscal?tableName=T&roomID=R | ?mNumber=T | ?mNumber=@@@   fiscal receipt(s), Situation 3
//   POST /api/Table/Close                      TableCloseModel: pays and frees the table; reply: document number
//   POST /api/Table/MainEvents?tablename=..&situation=..   the table screen's TableSituation on the body's lines; reply: the table's lines
//   POST /api/Table/KitchenQuantity?inventorytranstempid=N&served=True|False   reply: true
//   POST /api/Order/                           OrderHeaderModel: 200 lines, 401 user/empty, 403 stock short
//   GET  /api/ItemsStatus                      [{InventoryItemID, Stock}]
//   GET  /api/Pms/Rooms                        [{RoomID, CustomerName, RoomName}]
//   GET  /api/Ecr/TablePayment/{paymentUid}    ProviderPaymentUidModel of a payment
//   POST /api/Ecr/PaymentMethod                ProviderPaymentModel: how a provider document was paid
//   POST /api/Ecr/State                        (library, before a register sale) reply: open ECR errors
//   GET  /api/Ecr/OpenReceipts                 (library) EftPosResendModel rows of signed, unsettled card documents
//   GET  /api/Ecr/Error                        EcrStateModel2 of the first unanswered ECR error (HasError false: none)
//   POST /api/Ecr/Error                        puts an error into the queue: body EcrStateModel2 fields
//        {ErrorTitle, ErrorText, UserID, TerminalID, EftPosError, IpAddress}; reply: it, with its Guid
//   POST /api/                                 EcrCommandModel {Command, EftPosID, Guid}: the banner's answer
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace PelvaNo.Server;

public sealed class ServerHost : IAsyncDisposable
{
	readonly WebApplication _app;

	/// <summary>The server's data (read: Prints).</summary>
	public ServerState State { get; }

	/// <summary>http://127.0.0.1:port/</summary>
	public Uri BaseAddress { get; }

	/// <summary>host:port, the form of the app's IpAddress setting.</summary>
	public string Address => $"{BaseAddress.Host}:{BaseAddress.Port}";

	ServerHost(WebApplication app, ServerState state)
	{
		_app = app;
		State = state;
		string url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
		BaseAddress = new Uri(url.EndsWith('/') ? url : url + "/");
	}

	/// <summary>Starts the server on 127.0.0.1 (port 0: a free one) with seed.json beside it or the given seed.</summary>
	public static async Task<ServerHost> StartAsync(int port = 0, string? seedPath = null)
	{
		var (app, state) = Build([], seedPath);
		app.Urls.Add($"http://127.0.0.1:{port}");
		await app.StartAsync();
		return new ServerHost(app, state);
	}

	public static void Main(string[] args) => Build(args, null).app.Run();

	public async ValueTask DisposeAsync()
	{
		await _app.StopAsync();
		await _app.DisposeAsync();
	}

	static (WebApplication app, ServerState state) Build(string[] args, string? seedPath)
	{
		var builder = WebApplication.CreateBuilder(args);
		if (args.Length == 0) builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();
		var state = new ServerState(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));

		IResult Run(Func<IResult> f) { lock (state) return f(); }
		async Task<T?> Body<T>(HttpRequest r)
		{
			string text = await new StreamReader(r.Body).ReadToEndAsync();
			return string.IsNullOrWhiteSpace(text) ? default : JsonSerializer.Deserialize<T>(text, ServerState.Json);
		}
		async Task<IResult> WithBody<T>(HttpRequest r, Func<T, IResult> f) where T : new()
		{
			T body;
			try { body = await Body<T>(r) ?? new T(); }
			catch (JsonException e) { return Results.Text(e.Message, statusCode: 400); }
			return Run(() => f(body));
		}
		string Table(HttpRequest r) => new Query(r.Query) is var q && q.S("mNumber") != "" ? q.S("mNumber") : q.S("tableName");

		app.MapGet("/api/PdaLogin/{username}/{password}", (string username, string password) => Run(() => state.Login(username, password)));
		app.MapGet("/api/Tables/{roomID:int}/{mode:int?}", (int roomID) => Run(() => state.Tables(roomID)));
		app.MapGet("/api/Tables", () => Run(() => state.Tables(0)));
		app.MapGet("/api/Tables/Closed", () => Run(state.Closed));
		app.MapGet("/api/Table/Total", (HttpRequest r) => Run(() => state.Total(Table(r))));
		app.MapPost("/api/Table/Reprint", (HttpRequest r) => Run(() => state.Reprint(Table(r))));
		app.MapPost("/api/Table/Fiscal", (HttpRequest r) => Run(() => state.Fiscal(Table(r))));
		app.MapPost("/api/Table/Close", (HttpRequest r) => WithBody<CloseBody>(r, state.Close));
		app.MapPost("/api/Table/MainEvents", (HttpRequest r) => WithBody<List<Line>>(r, lines => state.MainEvents(new Query(r.Query), lines)));
		app.MapPost("/api/Table/KitchenQuantity", (HttpRequest r) =>
			Run(() => state.KitchenQuantity(new Query(r.Query).I("inventorytranstempid"), new Query(r.Query).B("served"))));
		app.MapPost("/api/Order", (HttpRequest r) => WithBody<OrderBody>(r, state.Order));
		app.MapGet("/api/ItemsStatus", () => Run(state.ItemsStatus));
		app.MapGet("/api/Pms/Rooms", () => Run(state.PmsRooms));
		app.MapGet("/api/Ecr/TablePayment/{paymentUid}", (string paymentUid) => Run(() => state.TablePayment(paymentUid)));
		app.MapPost("/api/Ecr/PaymentMethod", (HttpRequest r) => WithBody<ProviderBody>(r, state.PaymentMethod));
		app.MapPost("/api/Ecr/State", () => Run(state.EcrState));
		app.MapGet("/api/Ecr/OpenReceipts", () => Run(state.OpenReceipts));
		app.MapGet("/api/Ecr/Error", () => Run(state.EcrErrorNow));
		app.MapPost("/api/Ecr/Error", (HttpRequest r) => WithBody<EcrError>(r, state.EcrErrorPush));
		app.MapPost("/api", (HttpRequest r) => WithBody<EcrCommand>(r, state.EcrAnswer));
		return (app, state);
	}
}

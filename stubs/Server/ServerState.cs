// Stand-in for the back-office server's data and rules (the restaurant's central server that the app
// and the payment library call at http://{IpAddress}/api/...): users, catalogue, tables with their
// open lines, orders, table events, documents and prints, stock, provider payments, PMS rooms and the
// ECR error queue. Loaded from seed.json; changed only by the requests (ServerHost maps them here).
// The classes below carry the JSON names of the app's models (TableItemsMobileModel, OrderHeaderModel,
// TableCloseModel, ProviderPaymentModel, EcrStateModel2, EcrCommandModel); they are internal copies of
// the few fields used, so a test project that references both the app and this server sees no
// duplicate public types. The login catalogue is passed through from the seed as JSON.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace PelvaNo.Server;

/// <summary>A print the real server would send to a printer (kitchen, bill, fiscal, receipt, reprint).</summary>
public record Print(string Kind, string TableName, int Number, string Text);

/// <summary>One open line of a table, in TableItemsMobileModel's shape; also reads an order line.</summary>
internal class Line
{
	public int InventoryTransTempID { get; set; }
	public string? Name { get; set; } = "";
	public string? Comments { get; set; } = "";
	public string? Extras { get; set; } = "";
	public decimal Quantity { get; set; }
	public decimal Price { get; set; }
	public decimal DiscountPrice { get; set; }
	public int Situation { get; set; }
	public decimal SelectedQuantity { get; set; }
	public bool TableIsClosed { get; set; }
	public decimal KitchenQuantity { get; set; }
	public string KitchenTime { get; set; } = "";
	public int InventoryItemID { get; set; }
	public bool IsPaid { get; set; }
	public decimal RealPrice { get; set; }
	public string? ExtraItemsNames { get; set; } = "[]";
	public decimal ExtrasPrice { get; set; }
	public int CatalogID { get; set; }
	public decimal VatValue { get; set; }
	public Line Copy() => (Line)MemberwiseClone();
}

internal class OrderBody
{
	public int UserID { get; set; }
	public string? Username { get; set; }
	public string? TableName { get; set; }
	public int PrintToFiscal { get; set; }
	public bool PrintOrder { get; set; }
	public bool CheckItemsStatus { get; set; }
	public List<Line>? OrderContent { get; set; }
}

/// <summary>Table/Close's body (TableCloseModel); the partial payment fills it from its query.</summary>
internal class CloseBody
{
	public int PaymentMethod { get; set; } = 1;
	public int UserID { get; set; }
	public string? TableName { get; set; }
	public int EftPosID { get; set; }
	public string? PmsRoomID2 { get; set; }
	public string? EftPosUid { get; set; }
	public string? EftPosResult { get; set; }
	public string? ProviderSignature { get; set; }
	public string? PaymentUid { get; set; }
}

internal class ProviderBody
{
	public string? ProviderUid { get; set; }
	public int PaymentMethod { get; set; }
	public string? EftPosUid { get; set; }
	public string? EftPosResult { get; set; }
	public string? ProviderSignature { get; set; }
}

/// <summary>An ECR error in EcrStateModel2's shape, with what the banner answered.</summary>
internal class EcrError
{
	public bool HasError { get; set; }
	public string? Guid { get; set; }
	public string? ErrorTitle { get; set; }
	public string? ErrorText { get; set; }
	public string? IpAddress { get; set; }
	public int UserID { get; set; }
	public int TerminalID { get; set; }
	public bool EftPosError { get; set; }
	[JsonIgnore] public int? Command { get; set; }
	[JsonIgnore] public int CommandEftPosID { get; set; }
}

internal class EcrCommand
{
	public int Command { get; set; }
	public int EftPosID { get; set; }
	public string? Guid { get; set; }
}

internal class Doc
{
	public string TrnName = "", TableName = "", EftPosUid = "", EftPosResult = "", ProviderSignature = "", PaymentUid = "", ProviderUid = "", PmsRoomID = "";
	public int TrnNumber, PaymentMethod, EftPosID;
	public decimal Amount, NetValue;
}

internal class User
{
	public int UserID { get; set; }
	public string Username { get; set; } = "";
	public string Password { get; set; } = "";
	public JsonObject Rights { get; set; } = [];
}

internal class Room
{
	public int RoomID { get; set; }
	public string Name { get; set; } = "";
}

internal class Seed
{
	public List<User> Users { get; set; } = [];
	public List<Room> Rooms { get; set; } = [];
	public List<JsonObject> Tables { get; set; } = [];
	public List<string> TableImages { get; set; } = [];
	public JsonObject Catalogue { get; set; } = [];
	public Dictionary<int, decimal> Stock { get; set; } = [];
	public JsonArray PmsRooms { get; set; } = [];
}

internal class Table
{
	public required JsonObject Design;
	public string Name = "";
	public int RoomID, Situation, Bill, FiscalNo;
	public int? LockedBy;
	public decimal FiscalAmount;
	public List<Line> Lines = [];
}

public class ServerState
{
	internal static readonly JsonSerializerOptions Json = new()
	{
		PropertyNameCaseInsensitive = true,
		NumberHandling = JsonNumberHandling.AllowReadingFromString,
		Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
	};

	readonly Seed _seed;
	readonly Dictionary<string, Table> _tables = [];
	readonly List<Doc> _docs = [];
	readonly List<EcrError> _errors = [];
	readonly List<Print> _prints = [];
	int _lineId, _trnNo, _kitchenNo;

	/// <summary>Everything printed so far, oldest first (also written to the console).</summary>
	public IReadOnlyList<Print> Prints { get { lock (this) return [.. _prints]; } }

	/// <summary>The banner's answers to the ECR errors so far: (error Guid, command, EFT-POS id).</summary>
	public IReadOnlyList<(string Guid, int Command, int EftPosID)> Answers { get { lock (this) return [.. _errors.Where(e => e.Command != null).Select(e => (e.Guid!, e.Command!.Value, e.CommandEftPosID))]; } }

	internal ServerState(string seedPath)
	{
		_seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json)!;
		foreach (JsonObject d in _seed.Tables)
		{
			Table t = new() { Design = d, Name = (string)d["TableName"]!, RoomID = (int)d["RoomID"]! };
			_tables[t.Name] = t;
		}

		// Fields the app reads that follow from others: category name and order, search name, order.
		var categories = _seed.Catalogue["PdaCategoriesModel"]!.AsArray();
		int aa = 0;
		foreach (JsonObject item in _seed.Catalogue["PdaItemsModel"]!.AsArray().Cast<JsonObject>())
		{
			var category = categories.First(c => (int)c!["MainGroupItemID"]! == (int)item["MainGroupItemID"]!)!;
			item["MainGroupItemName"] = (string?)category["MainGroupItemName"];
			item["GroupAA"] = categories.IndexOf(category) + 1;
			item["AA"] = ++aa;
			item["InventoryItemNameToUpper"] = ToUpperPlain((string)item["InventoryItemName"]!);
		}
		foreach (JsonObject extra in _seed.Catalogue["PdaExtrasModel"]!.AsArray().Cast<JsonObject>())
		{
			extra["ExtrasRealName"] = (string?)extra["ExtrasName"];
			extra["ExtrasRealPrice"] = (decimal?)extra["ExtrasPrice"];
			extra["AA"] = ++aa;
		}
	}

	/// <summary>Upper case without accents, as the app's search compares it.</summary>
	static string ToUpperPlain(string s) =>
		new([.. s.ToUpperInvariant().Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)]);

	static IResult Ok(object o) => Results.Json(o, Json);
	static IResult Err(int status, string text) => Results.Text(text, "text/plain; charset=utf-8", Encoding.UTF8, status);

	void Add(Print p)
	{
		_prints.Add(p);
		Console.WriteLine($"[print] {p.Kind} {p.TableName} #{p.Number}: {p.Text}");
	}

	User? UserOf(int id) => _seed.Users.Find(u => u.UserID == id);

	static (decimal amount, decimal net) Totals(IEnumerable<Line> lines) =>
		(Math.Round(lines.Sum(l => l.Quantity * l.DiscountPrice), 2),
		 Math.Round(lines.Sum(l => l.Quantity * l.DiscountPrice / (1 + l.VatValue / 100)), 2));

	static string Describe(IEnumerable<Line> lines) =>
		string.Join("; ", lines.Select(l => $"{l.Quantity:0.###} x {l.Name}{(string.IsNullOrEmpty(l.Extras) ? "" : " (" + l.Extras + ")")}"));

	JsonObject? EftPosRow(int id) =>
		_seed.Catalogue["PdaEftPosModel"]!.AsArray().Cast<JsonObject>().FirstOrDefault(r => (int)r["EftPosID"]! == id);

	// A: the login snapshot for a user with the right password.
	internal IResult Login(string username, string password)
	{
		var user = _seed.Users.Find(u => u.Username == username && u.Password == password);
		if (user is null) return Err(401, "Λάθος όνομα χρήστη ή κωδικός");

		var login = (JsonObject)_seed.Catalogue.DeepClone();
		foreach (JsonObject item in login["PdaItemsModel"]!.AsArray().Cast<JsonObject>())
			item["Stock"] = _seed.Stock.GetValueOrDefault((int)item["InventoryItemID"]!, 9999);
		login["PdaRoomTablesModel"] = new JsonObject { ["RoomTablesAsString"] = string.Join(",", _seed.Rooms.Select(r => $"{r.RoomID},{r.Name}")) };
		login["PdaTableDesignerModel"] = new JsonArray([.. _seed.Tables.Select(t => t.DeepClone())]);
		login["PdaTableImagesModel"] = new JsonArray([.. _seed.TableImages.Select(i => new JsonObject { ["TableImage"] = i })]);
		login["PdaUserRightsModel"] = user.Rights.DeepClone();
		login["PdaUserCredentialsModel"] = new JsonObject { ["UserID"] = user.UserID, ["Username"] = user.Username };
		return Ok(login);
	}

	// B: the tables of a room (0: of every room) with their live state, TablesMobileModel's shape.
	internal IResult Tables(int roomID) => Ok(_tables.Values.Where(t => roomID == 0 || t.RoomID == roomID).Select(t =>
	{
		var o = (JsonObject)t.Design.DeepClone();
		o["Situation"] = t.Situation;
		o["KitchenQuantity"] = t.Lines.Sum(l => l.KitchenQuantity);
		o["Bill"] = t.Bill;
		return o;
	}).ToList());

	// C
	internal IResult Total(string table)
	{
		if (!_tables.TryGetValue(table, out var t)) return Ok(Array.Empty<object>());
		var (total, net) = Totals(t.Lines.Where(l => !l.IsPaid));
		return Ok(new[] { new { TableName = t.Name, Total = total, TableAmount = Totals(t.Lines).amount, NetValue = net } });
	}

	// D: the bill of an open table (Bill counts the prints: 1 green flag, more red); for a table
	// that is no longer open, its last document again.
	internal IResult Reprint(string table)
	{
		if (!_tables.TryGetValue(table, out var t) || t.Lines.Count == 0) return ReprintDocument(table);
		var unpaid = t.Lines.Where(l => !l.IsPaid).ToList();
		t.Bill++;
		Add(new Print("bill", t.Name, t.Bill, $"{Describe(unpaid)} = {Totals(unpaid).amount:0.00}"));
		return Results.Ok();
	}

	IResult ReprintDocument(string table)
	{
		var doc = _docs.LastOrDefault(d => d.TableName == table);
		if (doc is null) return Err(404, "Δεν βρέθηκε παραστατικό για το τραπέζι " + table);
		Add(new Print("reprint", table, doc.TrnNumber, $"{doc.TrnName} {doc.Amount:0.00}"));
		return Results.Ok();
	}

	void FiscalPrint(Table t)
	{
		var unpaid = t.Lines.Where(l => !l.IsPaid).ToList();
		t.FiscalNo = ++_trnNo;
		t.FiscalAmount = Totals(unpaid).amount;
		t.Situation = 3;
		Add(new Print("fiscal", t.Name, t.FiscalNo, $"{Describe(unpaid)} = {t.FiscalAmount:0.00}"));
	}

	// F: the fiscal receipt of one table, or of every open table not printed since its last change (@@@).
	internal IResult Fiscal(string table)
	{
		if (table == "@@@")
		{
			foreach (var open in _tables.Values.Where(x => x.Lines.Any(l => !l.IsPaid) && !(x.FiscalNo != 0 && x.FiscalAmount == Totals(x.Lines.Where(l => !l.IsPaid)).amount)))
				FiscalPrint(open);
			return Results.Ok();
		}
		if (!_tables.TryGetValue(table, out var t)) return Err(404, "Το τραπέζι δεν υπάρχει: " + table);
		if (!t.Lines.Any(l => !l.IsPaid)) return Err(406, "Το τραπέζι δεν έχει είδη");
		FiscalPrint(t);
		return Results.Ok();
	}

	// The document of a payment: the table's fiscal receipt when it covers this amount, else a new one.
	Doc Issue(Table t, List<Line> lines, CloseBody c)
	{
		var (amount, net) = Totals(lines);
		bool printed = t.FiscalNo != 0 && t.FiscalAmount == amount;
		Doc d = new()
		{
			TrnName = c.PaymentMethod == 3 ? "ΧΡΕΩΣΗ ΔΩΜΑΤΙΟΥ" : "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ",
			TrnNumber = printed ? t.FiscalNo : ++_trnNo,
			TableName = t.Name, Amount = amount, NetValue = net,
			PaymentMethod = c.PaymentMethod, EftPosID = c.EftPosID,
			EftPosUid = c.EftPosUid ?? "", EftPosResult = c.EftPosResult ?? "", ProviderSignature = c.ProviderSignature ?? "",
			PaymentUid = c.PaymentUid ?? "", PmsRoomID = c.PmsRoomID2 ?? ""
		};
		// A card payment on a provider-mode register (3, 5) that the terminal has not charged yet
		// (no EftPosUid) is issued by the provider first: it gets a ProviderUid to be charged later.
		if (c.PaymentMethod == 2 && d.EftPosUid == "" && (int?)EftPosRow(c.EftPosID)?["EcrProtocol"] is 3 or 5)
			d.ProviderUid = Guid.NewGuid().ToString();
		_docs.Add(d);
		Add(new Print(printed ? "payment" : "receipt", t.Name, d.TrnNumber,
			$"{d.TrnName} {amount:0.00} τρόπος {c.PaymentMethod}{(d.PmsRoomID == "" ? "" : " δωμάτιο " + d.PmsRoomID)}{(d.EftPosResult == "" ? "" : " EFT " + d.EftPosResult)}"));
		return d;
	}

	static void Free(Table t)
	{
		t.Lines.Clear();
		t.Situation = t.Bill = t.FiscalNo = 0;
		t.FiscalAmount = 0;
		t.LockedBy = null;
	}

	// G: pays what is left on the table with one document and frees it; the reply is the number.
	internal IResult Close(CloseBody c)
	{
		if (UserOf(c.UserID) is null) return Err(401, "Άγνωστος χρήστης");
		if (!_tables.TryGetValue(c.TableName ?? "", out var t)) return Err(404, "Το τραπέζι δεν υπάρχει: " + c.TableName);
		var unpaid = t.Lines.Where(l => !l.IsPaid).ToList();
		if (unpaid.Count == 0) return Err(406, "Το τραπέζι δεν έχει είδη");
		if (c.PaymentMethod == 3 && !_seed.PmsRooms.Any(r => (string?)r!["RoomID"] == c.PmsRoomID2))
			return Err(404, "Το δωμάτιο δεν υπάρχει: " + c.PmsRoomID2);
		var d = Issue(t, unpaid, c);
		Free(t);
		return Results.Text(d.TrnNumber.ToString());
	}

	// J: appends the order's lines to the table.
	internal IResult Order(OrderBody o)
	{
		var user = UserOf(o.UserID);
		if (user is null || !string.Equals(user.Username, o.Username, StringComparison.OrdinalIgnoreCase) || o.OrderContent is not { Count: > 0 })
			return Err(401, "Μη εξουσιοδοτημένος χρήστης ή κενή παραγγελία");
		if (!_tables.TryGetValue(o.TableName ?? "", out var t)) return Err(404, "Το τραπέζι δεν υπάρχει: " + o.TableName);

		var needs = o.OrderContent.Where(l => _seed.Stock.ContainsKey(l.InventoryItemID)).GroupBy(l => l.InventoryItemID)
			.Select(g => (id: g.Key, name: g.First().Name, qty: g.Sum(l => l.Quantity))).ToList();
		var shortage = needs.Where(n => n.qty > _seed.Stock[n.id]).ToList();
		if (o.CheckItemsStatus && shortage.Count > 0)
			return Err(403, "Δεν επαρκεί το απόθεμα:|" + string.Join("|", shortage.Select(n => $"{n.name}: ζητήθηκαν {n.qty:0.###}, υπάρχουν {_seed.Stock[n.id]:0.###}")));
		foreach (var n in needs) _seed.Stock[n.id] -= n.qty;

		string time = DateTime.Now.ToString("HH:mm");
		foreach (var l in o.OrderContent)
		{
			l.InventoryTransTempID = ++_lineId;
			l.IsPaid = false;
			l.SelectedQuantity = 0;
			l.KitchenQuantity = l.Quantity;
			l.KitchenTime = time;
			if (l.Situation == 3) l.DiscountPrice = 0;
			else if (l.DiscountPrice == 0) l.DiscountPrice = l.Price;
			t.Lines.Add(l);
		}
		// A table with a new order is "new" (1); one that was already being served or printed, "cook" (2).
		t.Situation = t.Situation is 0 or 1 ? 1 : 2;
		if (o.PrintOrder) Add(new Print("kitchen", t.Name, ++_kitchenNo, $"{o.Username}: {Describe(o.OrderContent)}"));
		if (o.PrintToFiscal == 1) FiscalPrint(t);
		return Ok(t.Lines);
	}

	// K
	internal IResult ItemsStatus() => Ok(_seed.Stock.Select(s => new { InventoryItemID = s.Key, Stock = s.Value }).ToList());

	// L: the documents issued, newest first.
	internal IResult Closed() => Ok(Enumerable.Reverse(_docs).Select(d => new
	{
		Checked = false, d.TrnName, d.TableName, d.TrnNumber, d.Amount, d.NetValue, d.ProviderUid, d.EftPosID
	}).ToList());

	// The selected lines of a request as (line, quantity): SelectedQuantity, or the whole line.
	static List<(Line line, decimal qty)> Picked(Table t, List<Line>? body) =>
		[.. (body ?? []).Select(b => (line: t.Lines.Find(x => x.InventoryTransTempID == b.InventoryTransTempID && !x.IsPaid), b.SelectedQuantity))
			.Where(p => p.line is not null)
			.Select(p => (p.line!, p.SelectedQuantity > 0 && p.SelectedQuantity < p.line!.Quantity ? p.SelectedQuantity : p.line!.Quantity))];

	// Splits qty off a line into a line of its own (the line itself when qty covers it).
	Line Take(Table t, Line l, decimal qty)
	{
		if (qty >= l.Quantity) return l;
		var n = l.Copy();
		n.InventoryTransTempID = ++_lineId;
		n.Quantity = qty;
		n.KitchenQuantity = Math.Min(l.KitchenQuantity, qty);
		l.Quantity -= qty;
		l.KitchenQuantity -= n.KitchenQuantity;
		t.Lines.Insert(t.Lines.IndexOf(l) + 1, n);
		return n;
	}

	static decimal Discounted(Line l, decimal percent) => Math.Round(l.Price * (1 - percent / 100), 2);

	// M: every action on an open table (situation = TableSituationEnum); replies with its lines.
	internal IResult MainEvents(Query q, List<Line>? body)
	{
		var user = UserOf(q.I("userid"));
		if (user is null) return Err(401, "Άγνωστος χρήστης");
		if (!_tables.TryGetValue(q.S("tablename"), out var t)) return Err(404, "Το τραπέζι δεν υπάρχει: " + q.S("tablename"));
		if (t.LockedBy is int holder && holder != user.UserID)
			return Err(405, $"Το τραπέζι είναι κλειδωμένο από τον χρήστη {UserOf(holder)?.Username}");

		int situation = q.I("situation");
		if (situation == 0)
		{
			if (q.B("locktables"))
			{
				// A user holds at most the lock of the table open last.
				foreach (var other in _tables.Values.Where(x => x.LockedBy == user.UserID)) other.LockedBy = null;
				t.LockedBy = user.UserID;
			}
			return Ok(t.Lines);
		}
		if (!t.Lines.Any(l => !l.IsPaid)) return Err(406, "Το τραπέζι δεν έχει είδη");

		var picked = Picked(t, body);
		decimal value = q.D("discountvalue");
		switch (situation)
		{
			case 1: // Cancellation
				foreach (var (l, qty) in picked)
				{
					l.Quantity -= qty;
					l.KitchenQuantity = Math.Min(l.KitchenQuantity, l.Quantity);
					if (_seed.Stock.ContainsKey(l.InventoryItemID)) _seed.Stock[l.InventoryItemID] += qty;
					if (l.Quantity <= 0) t.Lines.Remove(l);
				}
				if (q.B("printoncancel") && picked.Count > 0)
					Add(new Print("kitchen", t.Name, ++_kitchenNo, "ΑΚΥΡΩΣΗ " + string.Join("; ", picked.Select(p => $"{p.qty:0.###} x {p.line.Name}"))));
				break;
			case 2: // PartialPayment
				var paid = picked.Select(p => Take(t, p.line, p.qty)).ToList();
				if (paid.Count == 0) break;
				paid.ForEach(l => l.IsPaid = true);
				Issue(t, paid, new CloseBody
				{
					PaymentMethod = q.I("paymentMethod"), EftPosID = q.I("eftposid"), EftPosUid = q.S("eftPosUid"),
					EftPosResult = q.S("eftPosResult"), ProviderSignature = q.S("providerSignature"), PaymentUid = q.S("paymentUid")
				});
				break;
			case 3: // Treat
				foreach (var (l, qty) in picked.Where(p => p.line.Situation != 3))
				{
					var n = Take(t, l, qty);
					n.Situation = 3;
					n.Price = n.DiscountPrice = 0;
				}
				break;
			case 4: // PartialDiscount
				foreach (var (l, qty) in picked.Where(p => p.line.Situation != 3))
				{
					var n = Take(t, l, qty);
					n.Situation = 4;
					n.DiscountPrice = Discounted(n, value);
				}
				break;
			case 5: // FullDiscount
				foreach (var l in t.Lines.Where(l => !l.IsPaid && l.Situation != 3))
				{
					l.Situation = value > 0 ? 4 : 0;
					l.DiscountPrice = Discounted(l, value);
				}
				break;
			case 6: // MarkTableAsClosed
				t.Lines.ForEach(l => l.TableIsClosed = true);
				break;
			case 7: // UpdateQuantity
				var line = t.Lines.Find(l => l.InventoryTransTempID == q.I("inventorytranstempid") && !l.IsPaid);
				if (line is null) return Err(404, "Η γραμμή δεν υπάρχει");
				decimal quantity = q.D("quantity"), diff = quantity - line.Quantity;
				if (_seed.Stock.ContainsKey(line.InventoryItemID)) _seed.Stock[line.InventoryItemID] -= diff;
				line.KitchenQuantity = Math.Max(0, diff > 0 ? line.KitchenQuantity + diff : Math.Min(line.KitchenQuantity, quantity));
				line.Quantity = quantity;
				if (quantity <= 0) t.Lines.Remove(line);
				break;
			case 9: // PartialTransfer
			case 10: // FullTransfer
				string to = q.S("newtablename");
				if (!_tables.TryGetValue(to, out var target) || target == t) return Err(404, "Το τραπέζι δεν υπάρχει: " + to);
				if (target.LockedBy is int other && other != user.UserID) return Err(405, $"Το τραπέζι {to} είναι κλειδωμένο");
				var moved = situation == 10 ? t.Lines.Where(l => !l.IsPaid).ToList() : [.. picked.Select(p => Take(t, p.line, p.qty))];
				if (moved.Count == 0) break;
				moved.ForEach(l => t.Lines.Remove(l));
				target.Lines.AddRange(moved);
				target.Situation = target.Situation is 0 or 1 ? 1 : 2;
				Add(new Print("kitchen", to, ++_kitchenNo, $"*[Μεταφορά]: Από τραπέζι: {t.Name} σε τραπέζι: {to}: {Describe(moved)}"));
				break;
			default:
				return Err(400, "Άγνωστη ενέργεια " + situation);
		}
		// A table with nothing left to pay is free again.
		if (!t.Lines.Any(l => !l.IsPaid)) Free(t);
		return Ok(t.Lines);
	}

	// Old Table/KitchenQuantity: served (true) lowers a line's kitchen quantity by one, false clears it.
	internal IResult KitchenQuantity(int lineId, bool served)
	{
		var line = _tables.Values.SelectMany(t => t.Lines).FirstOrDefault(l => l.InventoryTransTempID == lineId);
		if (line is null) return Err(404, "false");
		line.KitchenQuantity = served ? Math.Max(0, line.KitchenQuantity - 1) : 0;
		return Ok(true);
	}

	// P
	internal IResult PmsRooms() => Ok(_seed.PmsRooms);

	// H: the document behind a payment uid, ProviderPaymentUidModel's shape.
	internal IResult TablePayment(string paymentUid)
	{
		var d = _docs.FindLast(x => x.PaymentUid == paymentUid && x.PaymentUid != "");
		return d is null ? Err(404, "Δεν βρέθηκε η πληρωμή " + paymentUid)
			: Ok(new { d.TrnName, d.TableName, d.Amount, d.NetValue, d.EftPosID, d.ProviderUid });
	}

	// I: how a provider document was paid (2 card with the terminal's result, 1 not by card).
	internal IResult PaymentMethod(ProviderBody p)
	{
		var d = _docs.FindLast(x => x.ProviderUid == p.ProviderUid && x.ProviderUid != "");
		if (d is null) return Err(404, "Δεν βρέθηκε το παραστατικό " + p.ProviderUid);
		d.PaymentMethod = p.PaymentMethod;
		if (p.PaymentMethod == 2)
		{
			d.EftPosUid = p.EftPosUid ?? "";
			d.EftPosResult = p.EftPosResult ?? "";
			d.ProviderSignature = p.ProviderSignature ?? "";
		}
		Add(new Print("payment", d.TableName, d.TrnNumber, $"{d.TrnName} {d.Amount:0.00} τρόπος {p.PaymentMethod}{(d.EftPosResult == "" ? "" : " EFT " + d.EftPosResult)}"));
		return Results.Ok();
	}

	// Library: card documents signed by a provider whose terminal result the server does not hold.
	internal IResult OpenReceipts() => Ok(_docs
		.Where(d => d.PaymentMethod == 2 && d.EftPosResult == "" && (d.ProviderUid != "" || d.ProviderSignature.Replace("|", "") != ""))
		.Select(d => new
		{
			d.EftPosUid, d.EftPosResult, DocumentCode = d.TrnName, Amount = d.Amount.ToString("0.00", CultureInfo.InvariantCulture),
			Tid = (string?)EftPosRow(d.EftPosID)?["EftPosTid"] ?? "", EftPosID = d.EftPosID.ToString(), TransactionType = "SALE",
			d.ProviderSignature, d.ProviderUid
		}).ToList());

	// Library (RbsCashier) before a register sale; the reply is the number of open ECR errors.
	internal IResult EcrState() => Results.Text(_errors.Count(e => e.Command is null).ToString());

	// N: the first error nobody has answered yet.
	internal IResult EcrErrorNow() => Ok((object?)_errors.Find(e => e.Command is null) ?? new EcrError());

	// Puts an error into the queue (what the registers and terminals report to the real server).
	internal IResult EcrErrorPush(EcrError e)
	{
		e.HasError = true;
		e.Command = null;
		if (string.IsNullOrWhiteSpace(e.Guid)) e.Guid = Guid.NewGuid().ToString();
		e.IpAddress ??= "";
		_errors.Add(e);
		Console.WriteLine($"[ecr] error {e.Guid} for user {e.UserID}: {e.ErrorTitle} {e.ErrorText}");
		return Ok(e);
	}

	// O: the banner's answer (1 close, 2 cancel, 0 do not cancel, 3 retry on EftPosID) resolves the error.
	internal IResult EcrAnswer(EcrCommand c)
	{
		var e = _errors.Find(x => x.Guid == c.Guid);
		if (e is null) return Err(404, "Άγνωστο σφάλμα " + c.Guid);
		e.Command = c.Command;
		e.CommandEftPosID = c.EftPosID;
		e.HasError = false;
		Console.WriteLine($"[ecr] error {e.Guid} answered with command {c.Command} (EFT-POS {c.EftPosID})");
		return Results.Ok();
	}
}

/// <summary>Query values as the app sends them (names case-insensitive, decimals with a dot).</summary>
internal class Query(IQueryCollection q)
{
	public string S(string k) => q[k].FirstOrDefault() ?? "";
	public int I(string k) => int.TryParse(S(k), out int v) ? v : 0;
	public decimal D(string k) => decimal.TryParse(S(k), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v) ? v : 0;
	public bool B(string k) => bool.TryParse(S(k), out bool v) && v;
}

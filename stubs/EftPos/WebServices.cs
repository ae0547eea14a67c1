// Stand-in for the HTTP services of the payment library, one listener, by path (JSON names as the
// library's models read them):
//   CommonWeb  POST /api/token/ -> {access}; under /api/v2.1 (Bearer): POST authorization/redeem/ -> {Id}
//              (the X-Api-Key), GET terminal/, POST terminal/{id}/ecrbind/ | ecrkeyexchange/ | txninit/,
//              GET transactionintent/?PreloadTransaction=&Terminal=&Timestamp_min=
//   Viva       POST /connect/token (Basic, form) -> {access_token}; POST /ecr/v1/devices:search,
//              /ecr/v1/actions (aade-fim-control: pairing key), /ecr/v1/transactions:sale, /pos/v1/sale;
//              GET|DELETE /ecr/v1/sessions/{id}; GET /ecr/v1/sessions?date=yyyy-MM-dd
//   Bratnet    /v4 (Basic): POST orders/openTables, createSimSign, createSign, updatePayments,
//              cancelSign, cancelSimSign (errors in response.paroxosError)
//   RbsProvider POST /tokens (Basic): signatures per payment, errors as extCode + matException
//   back office (for runs without stubs/Server): GET /api/Ecr/OpenReceipts (signed provider
//              payments not yet settled or cancelled); RbsCashier's state call needs no answer
// Sales go through the one Terminal (same approvals, declines and kept transactions as its TCP link).
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.EftPos;

internal static class WebServices
{
    sealed class Receipt
    {
        public string EftPosUid, ProviderUid, Signature, Time;
        public bool Open = true;
    }

    sealed class Session
    {
        public string Id, Message, Result, TxnId;
        public int Amount, EventId;
        public DateTime Time = DateTime.Now;
    }

    public static void Map(WebApplication app, EftPosStandIn s)
    {
        var bearers = new HashSet<string>();
        var apiKeys = s.ApiKeys;
        var receipts = new List<Receipt>();
        var sessions = new Dictionary<string, Session>();
        var terminal = s.Terminal;

        IResult Json(object o, int status = 200) => Results.Text(JsonSerializer.Serialize(o), "application/json", Encoding.UTF8, status);
        async Task<JsonNode> Body(HttpRequest r) => JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()) ?? new JsonObject();
        bool Auth(HttpRequest r, string scheme) => r.Headers.Authorization.ToString() is var a && a.StartsWith(scheme + " ")
            && (scheme == "Basic" || bearers.Contains(a[7..]));
        // Tokens issued here are kept as long as the process runs and never expire, although
        // /connect/token reports expires_in 3600, after which a real OAuth token stops being
        // accepted.
        string Token() { var t = Guid.NewGuid().ToString("N"); lock (bearers) bearers.Add(t); return t; }
        IResult Unauthorized() => Json(new { detail = "Unauthorized" }, 401);
        Receipt AddReceipt(string uid, string invoice, string signature)
        {
            var receipt = new Receipt { EftPosUid = uid ?? "", ProviderUid = invoice, Signature = signature, Time = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") };
            lock (receipts) receipts.Add(receipt);
            return receipt;
        }
        Receipt FindReceipt(string signature) { lock (receipts) return receipts.FirstOrDefault(x => x.Open && x.Signature == signature); }

        // ---- CommonWeb
        app.MapPost("/api/token/", async (HttpRequest r) =>
            string.IsNullOrWhiteSpace((string)(await Body(r))["username"]) ? Json(new { detail = "No active account found with the given credentials" }, 401) : Json(new { access = Token() }));
        app.MapPost("/api/v2.1/authorization/redeem/", async (HttpRequest r) =>
        {
            if (!Auth(r, "Bearer")) return Unauthorized();
            if (string.IsNullOrWhiteSpace((string)(await Body(r))["webecr"])) return Json(new { detail = "webecr code required" }, 400);
            var key = Guid.NewGuid().ToString();
            lock (apiKeys) apiKeys.Add(key);
            return Json(new { Id = key });
        });
        bool ApiKey(HttpRequest r) { lock (apiKeys) return Auth(r, "Bearer") && apiKeys.Contains(r.Headers["X-Api-Key"].ToString()); }
        app.MapGet("/api/v2.1/terminal/", (HttpRequest r) => ApiKey(r)
            ? Json(new { count = 1, results = new[] { new { Id = terminal.Tid, TerminalID = terminal.Tid, Merchant = "STAND-IN", Acquirer = "STAND-IN" } } })
            : Unauthorized());
        app.MapPost("/api/v2.1/terminal/{id}/{op}/", async (HttpRequest r, string id, string op) =>
        {
            if (!ApiKey(r)) return Unauthorized();
            if (id != terminal.Tid) return Json(new { detail = "Not found." }, 404);
            var b = await Body(r);
            if (op is "ecrbind" or "ecrkeyexchange" && string.IsNullOrWhiteSpace((string)b["internalid"]))
                return Json(new { internalid = new[] { "This field may not be null." } }, 400);
            switch (op)
            {
                case "ecrbind":
                    return Json(new { });
                case "ecrkeyexchange":
                    terminal.Pair((string)b["internalid"], (string)b["pairingid"], (string)b["pairingkey"]);
                    return Json(new { });
                case "txninit":
                    var token = (string)b["EcrTokenData"]?["AmountCommand"];
                    var p = b["ProviderData"];
                    var preload = (bool?)b["PreloadTransaction"] == true;
                    var (code, txn) = terminal.Sale((string)b["CustomerReference"], (int)b["Amount"], b["EcrTokenData"] == null ? null : token ?? "",
                        p == null ? null : $"{p["Uid"]};{p["Mark"]};{p["SignatureTimestamp"]}", (string)p?["Signature"], p?["ProviderId"]?.ToString(), preload);
                    // Declines are Result 2, other failures Result 4; a preload is Result 5 / Status 2.
                    return Json(new
                    {
                        Id = Guid.NewGuid().ToString(), Status = txn != null && preload ? 2 : 3, Result = txn == null ? (code.StartsWith('C') ? 2 : 4) : preload ? 5 : 1,
                        TxnType = 0, Amount = (int)b["Amount"], CustomerReference = (string)b["CustomerReference"], Terminal = id,
                        TransactionId = txn?.TxnId, ResultCommand = txn is { TokenMode: true } ? txn.Result : null
                    });
                default:
                    return Json(new { detail = "Not found." }, 404);
            }
        });
        app.MapGet("/api/v2.1/transactionintent/", (HttpRequest r) =>
        {
            if (!ApiKey(r)) return Unauthorized();
            var preload = r.Query["PreloadTransaction"] == "True";
            var from = DateTime.TryParse(r.Query["Timestamp_min"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var d) ? d : DateTime.MinValue;
            var list = r.Query["Terminal"] != terminal.Tid ? [] : terminal.Transactions(t => t.Preload == preload && t.Time >= from);
            return Json(new
            {
                count = list.Count, next = (string)null,
                results = list.Select(t => new { Id = t.TxnId, Status = 3, Result = 1, Amount = t.Cents, CustomerReference = t.Uid, Terminal = terminal.Tid, TransactionId = t.TxnId, ResultCommand = t.TokenMode ? t.Result : null })
            });
        });

        // ---- Viva
        app.MapPost("/connect/token", (HttpRequest r) => Auth(r, "Basic") ? Json(new { access_token = Token(), expires_in = 3600, token_type = "Bearer" }) : Unauthorized());
        async Task<IResult> VivaSale(HttpRequest r)
        {
            var b = await Body(r);
            if ((string)b["terminalId"] != terminal.Tid) return Json(new { message = "Terminal not found" }, 404);
            var data = (string)b["aadeProviderSignatureData"];
            var tokenMode = data?.StartsWith("ECR0110") == true;
            var (code, txn) = terminal.Sale((string)b["sessionId"], (int)b["amount"], tokenMode ? data : null, data, (string)b["aadeProviderSignature"], (string)b["aadeProviderId"], (bool?)b["aadePreloaded"] == true);
            lock (sessions)
                sessions[(string)b["sessionId"]] = new Session
                {
                    Id = (string)b["sessionId"], Amount = (int)b["amount"], EventId = txn == null ? 1 : 0,
                    Message = txn == null ? $"Η συναλλαγή απορρίφθηκε ({code})" : "", Result = txn?.Result ?? "", TxnId = txn?.TxnId ?? ""
                };
            return Json(new { });
        }
        object VivaSession(Session x) => new
        {
            sessionId = x.Id, terminalId = terminal.Tid, amount = x.Amount, eventId = x.EventId, success = x.EventId == 0,
            message = x.Message, transactionId = x.TxnId, transactionDateTime = x.Time, aadeResultCommand = x.Result
        };
        app.MapPost("/ecr/v1/{op}", async (HttpRequest r, string op) =>
        {
            if (!Auth(r, "Bearer")) return Unauthorized();
            switch (op)
            {
                case "devices:search":
                    return Json(new[] { new { terminalId = terminal.Tid, statusId = 1, virtualTerminalId = "V" + terminal.Tid } });
                case "actions":
                    var b = await Body(r);
                    if ((string)b["terminalId"] != terminal.Tid) return Json(new { message = "Terminal not found" }, 404);
                    var key = ((string)b["actionData"]?["sessionKey"] ?? "").Split('/');
                    if (key.Length < 3 || key[2].Split(':').Length != 3) return Json(new { message = "Invalid session key" }, 400);
                    terminal.Pair(key[1].TrimStart('R'), key[2].Split(':')[1], key[2].Split(':')[2]);
                    return Json(new { });
                case "transactions:sale":
                    return await VivaSale(r);
                default:
                    return Json(new { message = "Not found" }, 404);
            }
        });
        app.MapPost("/pos/v1/sale", async (HttpRequest r) => Auth(r, "Bearer") ? await VivaSale(r) : Unauthorized());
        app.MapGet("/ecr/v1/sessions/{id}", (HttpRequest r, string id) =>
        {
            lock (sessions)
                return !Auth(r, "Bearer") ? Unauthorized() : sessions.TryGetValue(id, out var x) ? Json(VivaSession(x)) : Json(new { message = "Session not found" }, 404);
        });
        app.MapDelete("/ecr/v1/sessions/{id}", (HttpRequest r, string id) =>
        {
            lock (sessions)
                return !Auth(r, "Bearer") ? Unauthorized() : sessions.Remove(id) ? Json(new { }) : Json(new { message = "Session not found" }, 404);
        });
        app.MapGet("/ecr/v1/sessions", (HttpRequest r, string date) =>
        {
            lock (sessions)
                return !Auth(r, "Bearer") ? Unauthorized() : Json(sessions.Values.Where(x => x.Time.ToString("yyyy-MM-dd") == date).Select(VivaSession).ToList());
        });

        // ---- Bratnet (errors: 1 VAT number, 2 amount, 3 invoice uid, 4 unknown signature)
        object Signed(string invoice, decimal amount, string uid)
        {
            var (data, signature) = EftPosStandIn.Sign(invoice, amount);
            AddReceipt(uid, invoice, signature);
            return new { response = new { tempUid = invoice, bSignature = Convert.ToBase64String(Convert.FromHexString(signature)), hSignature = signature, signatureMessage = data, paroxosError = new { code = 0 } } };
        }
        object Error(int code, string description) => new { response = new { paroxosError = new { code, description } } };
        app.MapPost("/v4/orders/openTables", (HttpRequest r) => Auth(r, "Basic")
            ? Json(new { response = s.Tables.Select(t => t.Value == null ? (object)new { tableName = t.Key } : new { tableName = t.Key, totalAmount = t.Value }) })
            : Unauthorized());
        app.MapPost("/v4/{op}", async (HttpRequest r, string op) =>
        {
            if (!Auth(r, "Basic")) return Unauthorized();
            var b = await Body(r);
            switch (op)
            {
                case "createSimSign":
                    return string.IsNullOrWhiteSpace((string)b["issuerVatNumber"]) ? Json(Error(1, "Λείπει το ΑΦΜ εκδότη"))
                        : (decimal)b["totalValue"] <= 0 ? Json(Error(2, "Μη έγκυρο ποσό"))
                        : Json(Signed(Guid.NewGuid().ToString("N").ToUpperInvariant(), (decimal)b["totalValue"], (string)b["externalSystemId"]));
                case "createSign":
                    return string.IsNullOrWhiteSpace((string)b["uid"]) ? Json(Error(3, "Άγνωστο παραστατικό"))
                        : (decimal)b["payAmount"] <= 0 ? Json(Error(2, "Μη έγκυρο ποσό"))
                        : Json(Signed((string)b["uid"], (decimal)b["payAmount"], null));
                case "updatePayments":
                case "cancelSign":
                case "cancelSimSign":
                    var receipt = FindReceipt((string)(b["hSignature"] ?? b["hsignature"]));
                    if (receipt == null) return Json(Error(4, "Άγνωστη υπογραφή"), 404);
                    if (op == "updatePayments" && string.IsNullOrWhiteSpace((string)b["transactionId"])) return Json(Error(2, "Λείπει η συναλλαγή"), 400);
                    receipt.Open = false;
                    return Json(new { response = "OK" });
                default:
                    return Json(new { message = "Not found" }, 404);
            }
        });

        // ---- RbsProvider
        app.MapPost("/tokens", async (HttpRequest r) =>
        {
            if (!Auth(r, "Basic")) return Unauthorized();
            var b = await Body(r);
            var methods = b["PaymentMethods"]?.AsArray() ?? [];
            var errors = new List<object>();
            if (string.IsNullOrWhiteSpace((string)b["VatNumber"])) errors.Add(new { code = "VAT", message = "VatNumber is required", fields = new[] { "VatNumber" } });
            if (methods.Count == 0 || methods.Any(m => (decimal)m["Amount"] <= 0)) errors.Add(new { code = "AMOUNT", message = "Amount must be positive", fields = new[] { "PaymentMethods.Amount" } });
            var invoice = (string)b["InvoiceGuid"];
            if (errors.Count > 0)
                return Json(new { extCode = 400, statusDescription = "Bad Request", message = "Validation failed", jsonData = new { matException = new { errors } } });
            var paySigs = methods.Select(m =>
            {
                var (data, signature) = EftPosStandIn.Sign(invoice, (decimal)m["Amount"]);
                AddReceipt((string)m["PayGuid"], invoice, signature);
                return new { payGuid = (string)m["PayGuid"], paymentStatus = 1, data, signature };
            }).ToList();
            return Json(new
            {
                extCode = 0, statusDescription = "OK", message = "", extraData = EftPosStandIn.ProviderId, token = Guid.NewGuid().ToString(),
                jsonData = new { dataLite = new { guid = invoice, mark = paySigs[0].data.Split(';')[1], invoiceUid = invoice, paymentStatus = 1, paySigs } }
            });
        });

        // ---- back office
        app.MapGet("/api/Ecr/OpenReceipts", () =>
        {
            lock (receipts)
                return Json(receipts.Where(x => x.Open && x.EftPosUid != "").Select(x => new { x.EftPosUid, x.ProviderUid, ProviderSignature = x.Signature + "|" + x.Time }).ToList());
        });
    }
}

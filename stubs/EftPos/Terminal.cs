// Stand-in for the EFT-POS terminal: the approval logic its TCP link (here), CommonWeb and Viva
// (WebServices.cs) share, and the TCP protocol CommonTcp speaks. Frames both ways are a 2-byte
// big-endian length + UTF-8 text; header ERP0410 (token mode) or ERP0310 (provider mode), answers
// EFT0410/EFT0310. Kinds by the header's 8th letter:
//   X/TID -> X/000/T{tid}     X/INIT:{ecr} -> X/000     K (pairing key from the register) -> K/000
//   A|W sale -> frame 1 (in progress), frame 2 R/{session}/D../M{uid}/T1/C00/{card}:{auth}:{stan}:{tip}:{cents}/{txn}
//     (token mode adds /A{auth}/{card}/Y{result}), then reads the ack and closes. A header error
//     (003 syntax, 503 token MAC, 505 provider id, or Decline "nnn") is one frame ending /nnn;
//     Decline "-" drops the link with no answer.
//   L resend -> one frame per kept transaction of that mode (amount is the 4th ':' part), each
//     acknowledged, then a frame ending C33.
// A token is accepted when its MAC matches the pairing key the register gave for its R{ecr} field;
// the token-mode result "R{uid}:{cents}:{txn}:{mac}" is signed with the same key.
using System.Net.Sockets;
using System.Text;

namespace Stubs.EftPos;

internal sealed class Txn
{
    public string Uid, TxnId, Auth, Card, Stan, Result, Session;
    public int Cents;
    public bool TokenMode, Preload;
    public DateTime Time = DateTime.Now;
}

internal sealed class Terminal
{
    public string Tid = "12345678";
    public string Decline;
    readonly Dictionary<string, (string Id, string Key)> pairings = new();
    readonly List<Txn> txns = new();
    int counter;

    public void Pair(string ecrId, string pairingId, string key) { lock (this) pairings[ecrId] = (pairingId, key); }
    public List<Txn> Transactions(Func<Txn, bool> which) { lock (this) return txns.Where(which).ToList(); }

    /// <summary>Checks and approves one sale: "C00" with the kept transaction, else the decline
    /// ("Cnn") or header error ("nnn") code. token is null in provider mode.</summary>
    public (string Code, Txn Txn) Sale(string uid, int cents, string token, string data, string signature, string providerId, bool preload = false, string session = null)
    {
        lock (this)
        {
            string key = null, code = "C00";
            if (token != null)
                code = CheckToken(token, cents, out key);
            // Provider mode: signed data and signature come together (neither: a plain card sale).
            else if (string.IsNullOrEmpty(data) != string.IsNullOrEmpty(signature))
                code = "003";
            else if (!string.IsNullOrEmpty(signature) && !(int.TryParse(providerId, out var id) && id > 0))
                code = "505";
            if (code == "C00" && !string.IsNullOrEmpty(Decline))
                code = Decline;
            if (code != "C00")
                return (code, null);

            var n = ++counter;
            var txn = new Txn
            {
                Uid = uid, Cents = cents, TokenMode = token != null, Preload = preload,
                TxnId = $"TXN{n:000000}", Auth = EftPosStandIn.Random("0123456789", 6), Stan = n.ToString("000000"),
                Card = "************" + EftPosStandIn.Random("0123456789", 4), Session = "S" + (session ?? EftPosStandIn.Random("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 6))
            };
            txn.Result = key == null ? txn.TxnId : $"R{uid}:{cents}:{txn.TxnId}:{EftPosStandIn.Mac(key, $"{uid}:{cents}:{txn.TxnId}")}";
            txns.Add(txn);
            return ("C00", txn);
        }
    }

    // Token: ECR0110A/S../F{cents}:978:2/D../R{ecr}/H1/T{doc}/M0/Q/Z{mac}
    string CheckToken(string token, int cents, out string key)
    {
        key = null;
        var fields = token.Split('/');
        var ecr = fields.FirstOrDefault(f => f.StartsWith('R'))?[1..];
        var amount = fields.FirstOrDefault(f => f.StartsWith('F'))?[1..].Split(':')[0];
        if (!token.StartsWith("ECR0110") || token.Length < 8 || token[^8..^6] != "/Z" || ecr == null || amount != cents.ToString())
            return "003";
        if (!pairings.TryGetValue(ecr, out var pairing) || EftPosStandIn.Mac(pairing.Key, token[..^8]) != token[^6..])
            return "503";
        key = pairing.Key;
        return "C00";
    }

    public async Task Serve(NetworkStream stream)
    {
        var message = await ReadFrame(stream, TimeSpan.FromSeconds(30));
        var header = message.Split('/')[0];
        var kind = header.Length == 8 ? header[7] : '?';
        var eft = "EFT" + (header.Length == 8 ? header[3..7] : "0000");
        var field = (char letter) => message.Split('/').Skip(1).FirstOrDefault(f => f.Length > 0 && f[0] == letter)?[1..] ?? "";

        if (!header.StartsWith("ERP0410") && !header.StartsWith("ERP0310"))
            await WriteFrame(stream, $"{eft}{kind}/003");
        else if (kind == 'X' && message.EndsWith("/TID"))
            await WriteFrame(stream, $"{eft}X/000/T{Tid}");
        else if (kind == 'X' && message.Contains("/INIT:"))
            await WriteFrame(stream, $"{eft}X/000");
        else if (kind == 'K' && field('K').Split(':') is { Length: 3 } k)
        {
            Pair(field('R'), k[1], k[2]);
            await WriteFrame(stream, $"{eft}K/000");
        }
        else if (kind is 'A' or 'W')
            await ServeSale(stream, message, eft, kind, field);
        else if (kind == 'L')
            await ServeResend(stream, eft, header.StartsWith("ERP0410"), field('R'));
        else
            await WriteFrame(stream, $"{eft}{kind}/003");
    }

    async Task ServeSale(NetworkStream stream, string message, string eft, char kind, Func<char, string> field)
    {
        var tokenMode = eft == "EFT0410";
        var yAt = message.IndexOf("/Y");
        var token = tokenMode ? (yAt < 0 ? "" : message[(yAt + 2)..]) : null;
        var x = field('X');
        var session = field('S');
        int.TryParse(field('F').Split(':')[0], out var cents);
        var (code, txn) = cents <= 0 ? ("003", null) : Sale(field('M'), cents, token, field('V'), x[..Math.Max(0, x.LastIndexOf(':'))], x[(x.LastIndexOf(':') + 1)..], session: session);

        if (code == "-")
            return; // the link drops without an answer
        if (!code.StartsWith('C'))
        {
            await WriteFrame(stream, $"{eft}{kind}/S{session}/{code}");
            return;
        }
        await WriteFrame(stream, $"{eft}{kind}/S{session}/P");
        // the card is presented a moment later; the library reads each frame with one read
        await Task.Delay(500);
        var time = $"D{DateTime.Now:yyyyMMddHHmmss}";
        await WriteFrame(stream, txn == null
            ? $"{eft}R/S{session}/{time}/M{field('M')}/T1/{code}/0:0:0:0:{cents}/"
            : $"{eft}R/{txn.Session}/{time}/M{txn.Uid}/T1/C00/{txn.Card}:{txn.Auth}:{txn.Stan}:0:{cents}/{txn.TxnId}" + (tokenMode ? $"/A{txn.Auth}/{txn.Card}/Y{txn.Result}" : ""));
        // The acknowledgement echoes session, date, amount and uid; the link closes after it.
        await ReadFrame(stream, TimeSpan.FromSeconds(5));
    }

    async Task ServeResend(NetworkStream stream, string eft, bool tokenMode, string ecr)
    {
        foreach (var t in Transactions(t => t.TokenMode == tokenMode))
        {
            await WriteFrame(stream, $"{eft}R/{t.Session}/D{t.Time:yyyyMMddHHmmss}/M{t.Uid}/T1/C00/{t.Card}:{t.Auth}:{t.Stan}:{t.Cents}/{t.TxnId}" + (tokenMode ? $"/A{t.Auth}/{t.Card}/Y{t.Result}" : ""));
            await ReadFrame(stream, TimeSpan.FromSeconds(5));
        }
        await WriteFrame(stream, $"{eft}L/R{ecr}/C33");
    }

    static async Task<string> ReadFrame(NetworkStream stream, TimeSpan timeout)
    {
        using var cts = new CancellationTokenSource(timeout);
        var length = new byte[2];
        await stream.ReadExactlyAsync(length, cts.Token);
        var body = new byte[length[0] * 256 + length[1]];
        await stream.ReadExactlyAsync(body, cts.Token);
        return Encoding.UTF8.GetString(body);
    }

    static async Task WriteFrame(NetworkStream stream, string text)
    {
        var body = Encoding.UTF8.GetBytes(text);
        await stream.WriteAsync(new[] { (byte)(body.Length / 256), (byte)(body.Length % 256) }.Concat(body).ToArray());
    }
}

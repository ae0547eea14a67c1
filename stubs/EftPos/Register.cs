// Stand-in for the cash registers on one TCP port: raw text, one command and one reply per
// connection, fields split by '/'. Three command sets, told apart by their form:
//   RbsCashier  &/13/{table}//////////////  -> 00/13/{table}/0/0/{total}/0   (unknown table: AF = 175)
//   RbsAdime    &/ID -> 00/{ecrId}   &/PAIR/{tid} -> 00/ECR0110K/R{ecrId}/K1:{pairingId}:{key}
//               &/UNPAIR/{tid}   &/TABLE/{table} -> 00/{total}   &/TOKEN/{uid}/{amount}/{doc}/{tid} -> 00/{token}
//               &/PENDING -> 00/{uid}:{amount}:{doc}/...   &/CLOSE/{uid}/{result}   &/VOID/{uid}
//               errors: hex codes of the Adime table (BF table not active, C8 amount, CC no session
//               key, CD uid, CE payment result, 06 bad request)
//   Datecs      T/{table} -> 0/{total}   S/{uid}/{amount}/{net}/{doc}/{tid} -> 0/{uid;mark;time}/{sigHex}/{providerId}
//               P -> 0/{uid}:{amount}:{doc}/...   U/{uid}/{result}   C/{uid}
//               errors: decimal codes of the Datecs table (51 table, 7 amount, 10 unknown, 48 result, 28 command)
// Table totals are the ones given to EftPosStandIn.SetTable; tokens and signed payments stay open
// until closed with a terminal result (a token result must carry the MAC of its pairing key) or voided.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace Stubs.EftPos;

internal sealed class Register(ConcurrentDictionary<string, decimal?> tables)
{
    sealed class Open
    {
        public string Uid, Doc, Key;
        public decimal Amount;
        public bool Closed;
    }

    public string EcrId = "ADH00000001";
    readonly Dictionary<string, (string Id, string Key)> pairings = new();
    public void Pair(string tid, string pairingId, string key) { lock (this) pairings[tid] = (pairingId, key); }
    readonly Dictionary<string, Open> tokens = new(), signed = new();

    public async Task Serve(NetworkStream stream)
    {
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var buffer = new byte[8192];
        var read = await stream.ReadAsync(buffer, cts.Token);
        string reply;
        lock (this) reply = Answer(Encoding.UTF8.GetString(buffer, 0, read));
        await stream.WriteAsync(Encoding.UTF8.GetBytes(reply), cts.Token);
    }

    string Answer(string command)
    {
        var f = command.Split('/');
        string Field(int i) => i < f.Length ? f[i] : "";
        var amount = decimal.TryParse(Field(3), CultureInfo.InvariantCulture, out var a) ? a : 0;

        if (command.StartsWith("&/13/"))
            return tables.TryGetValue(Field(2), out var t) ? $"00/13/{Field(2)}/0/0/{Total(t)}/0" : "AF/";
        if (command.StartsWith("&/"))
        {
            switch (Field(1))
            {
                case "ID":
                    return "00/" + EcrId;
                case "PAIR" when Field(2) != "":
                    var pairing = ("P" + EftPosStandIn.Random("0123456789", 6), EftPosStandIn.Random("0123456789ABCDEF", 16));
                    pairings[Field(2)] = pairing;
                    return $"00/ECR0110K/R{EcrId}/K1:{pairing.Item1}:{pairing.Item2}";
                case "UNPAIR":
                    return pairings.Remove(Field(2)) ? "00/" : "CC/";
                case "TABLE":
                    return tables.TryGetValue(Field(2), out var t) ? "00/" + Total(t) : "BF/";
                case "TOKEN":
                    if (!pairings.TryGetValue(Field(5), out var p)) return "CC/";
                    if (amount <= 0) return "C8/";
                    if (Field(2) == "") return "CD/";
                    var body = $"ECR0110A/S{EftPosStandIn.Random("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 6)}/F{(int)(amount * 100)}:978:2/D{DateTime.Now:yyyyMMddHHmmss}/R{EcrId}/H1/T{Field(4)}/M0/Q";
                    tokens[Field(2)] = new Open { Uid = Field(2), Amount = amount, Doc = Field(4), Key = p.Key };
                    return $"00/{body}/Z{EftPosStandIn.Mac(p.Key, body)}";
                case "PENDING":
                    return "00" + List(tokens);
                case "CLOSE":
                    if (!tokens.TryGetValue(Field(2), out var open) || open.Closed) return "CD/";
                    var cents = (int)(open.Amount * 100);
                    var r = command[(command.IndexOf('/', 8) + 1)..].Split(':');
                    if (r.Length != 4 || r[0] != "R" + open.Uid || r[1] != cents.ToString() || r[3] != EftPosStandIn.Mac(open.Key, $"{open.Uid}:{cents}:{r[2]}")) return "CE/";
                    open.Closed = true;
                    return "00/";
                case "VOID":
                    return tokens.TryGetValue(Field(2), out open) && !open.Closed && tokens.Remove(Field(2)) ? "00/" : "CD/";
                default:
                    return "06/";
            }
        }
        switch (Field(0))
        {
            case "T":
                return tables.TryGetValue(Field(1), out var t) ? "0/" + Total(t) : "51/";
            case "S":
                amount = decimal.TryParse(Field(2), CultureInfo.InvariantCulture, out a) ? a : 0;
                if (amount <= 0) return "7/";
                var (data, signature) = EftPosStandIn.Sign(Field(1), amount);
                signed[Field(1)] = new Open { Uid = Field(1), Amount = amount, Doc = Field(4) };
                return $"0/{data}/{signature}/{EftPosStandIn.ProviderId}";
            case "P":
                return "0" + List(signed);
            case "U":
                if (!signed.TryGetValue(Field(1), out var s) || s.Closed) return "10/";
                if (Field(2) == "") return "48/";
                s.Closed = true;
                return "0/";
            case "C":
                return signed.TryGetValue(Field(1), out s) && !s.Closed && signed.Remove(Field(1)) ? "0/" : "10/";
            default:
                return "28/";
        }
    }

    static string Total(decimal? total) => (total ?? 0).ToString("0.00", CultureInfo.InvariantCulture);

    static string List(Dictionary<string, Open> open) =>
        string.Concat(open.Values.Where(x => !x.Closed).Select(x => $"/{x.Uid}:{x.Amount.ToString("0.00", CultureInfo.InvariantCulture)}:{x.Doc}"));
}

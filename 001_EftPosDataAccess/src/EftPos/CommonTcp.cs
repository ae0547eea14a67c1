/*
 * Drives a payment terminal over raw TCP, opening a fresh connection for each operation through
 * ConnectAsync. Each operation builds a slash-separated text command whose prefix depends on the
 * ECR protocol flag from EcrTransaction.Get. SendAndReceiveAsync sends each command behind a
 * two-byte length header. Sale and resend keep reading frames until the terminal closes the stream
 * or the timeout fires, acknowledge certain frames, then parse the stored frames. The parsed
 * results and terminal ids are written back into the passed model or the pending tokens.
 */
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using EftPosDataAccess.Errors;
using EftPosDataAccess.General;

namespace EftPosDataAccess.EftPos;

public class CommonTcp : IEftPosHandler
{
    /// <summary>
    /// Parses the reply as the third slash field minus its first character, eight characters long;
    /// for a reply "A/B/T12345678X" the id is "12345678", stored as both values of the terminal
    /// entry.
    /// </summary>
    public async Task IdFinderRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        using var client = new TcpClient();
        await ConnectAsync(client, item.EftPosIP, item.EftPosPort);

        using var stream = client.GetStream();
        // EftPosTimeOut is in seconds and this one token bounds both the send and the read.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EftPosTimeOut));

        // Each reply is taken from a single ReadAsync into this buffer, so one read is treated as
        // one frame.
        var buffer = new byte[client.ReceiveBufferSize];
        var message = GetProtocol(item.EcrProtocol) + "X/TID";
        var response = (await SendAndReceiveAsync(stream, message, buffer, cts.Token));
        var id = response.Split('/')[2].Substring(1, 8);
        item.EftPosTerminals.Add(new EftPosTerminalModel(id, id));
    }

    public async Task InitRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        using var client = new TcpClient();
        await ConnectAsync(client, item.EftPosIP, item.EftPosPort);

        using var stream = client.GetStream();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EftPosTimeOut));

        var buffer = new byte[client.ReceiveBufferSize];
        // With the flag off and EcrID "E1" this sends "ERP0310X/INIT:E1"; the reply is read but
        // not inspected.
        var message = $"{GetProtocol(item.EcrProtocol)}X/INIT:{item.EcrID}";
        await SendAndReceiveAsync(stream, message, buffer, cts.Token);
    }

    public async Task PairRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        using var client = new TcpClient();
        await ConnectAsync(client, item.EftPosIP, item.EftPosPort);

        using var stream = client.GetStream();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EftPosTimeOut));

        var buffer = new byte[client.ReceiveBufferSize];
        // The pairing command is the stored session key with its "ECR0110" marker swapped for the
        // protocol prefix.
        var message = item.EcrSessionKey.Replace("ECR0110", GetProtocol(item.EcrProtocol));
        await SendAndReceiveAsync(stream, message, buffer, cts.Token);
    }

    public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        var ecrTransaction = EcrTransaction.Get(item.EcrProtocol);

        using var client = new TcpClient();
        await ConnectAsync(client, item.EftPosIP, item.EftPosPort);

        using var stream = client.GetStream();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EftPosTimeOut));

        var buffer = new byte[client.ReceiveBufferSize];
        var message = GetSaleMessage(item);
        // Sent without reading, because every reply is collected by the loop below.
        await SendAndReceiveAsync(stream, message, buffer, cts.Token, false);

        var bytesRead = 0;
        var response = new List<string>();
        var protocol = GetProtocol(item.EcrProtocol) + "R";
        var index = 1;

        // Ends when the terminal closes the connection and the read returns 0; if the token
        // expires first, the read throws instead.
        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
        {
            var result = Encoding.UTF8.GetString(buffer, 0, bytesRead);
            response.Add(result);

            // Only the second frame is acknowledged. It needs at least 10 slash fields with the
            // flag on and 7 with it off, otherwise reading stops early.
            if (index++ == 2)
            {
                var count = ecrTransaction ? 10 : 7;
                var splitResult = result.Split('/');
                if (splitResult.Count() < count)
                {
                    break;
                }
                // For a second frame "P/a/b/c/d/e/x:y:z:w:500" with the flag off, this sends
                // "ERP0310R/a/b/F500/c".
                var str = $"{protocol}/{splitResult[1]}/{splitResult[2]}/F{splitResult[6].Split(':')[4]}/{splitResult[3]}";
                await SendAndReceiveAsync(stream, str, buffer, cts.Token, false);
            }
        }

        // One frame means the terminal answered without starting a sale; only a trailing "/000"
        // counts as success and anything else (or no frame at all) is reported by its last field.
        if (response.Count < 2)
        {
            // With no frame at all, FirstOrDefault gives "" and the reported code is the empty
            // last field.
            if (!response.FirstOrDefault("").EndsWith("/000"))
            {
                var errorCode = response.FirstOrDefault("").Split('/').LastOrDefault();
                throw new Exception(CommonTcpError.Get(errorCode) + $" (ErrorCode: {errorCode})");
            }
        }
        else
        {
            // The sixth field of the second frame carries the outcome. For "C12", the "C" is
            // removed and "12" is looked up through GetResult, not Get.
            var errorCode = response[1].Split('/')[5];
            if (errorCode != "C00")
            {
                errorCode = errorCode.Replace("C", "");
                throw new Exception(CommonTcpError.GetResult(errorCode) + $" (ErrorCode: {errorCode})");
            }

            if (ecrTransaction)
            {
                // Takes the text after the first "/Y" marker; for "…/Yabc" the result is "abc".
                var splitResult = response[1].Split(["/Y"], StringSplitOptions.RemoveEmptyEntries);

                item.EftPosResult = splitResult[1];
            }
            else
            {
                // With the flag off, the eighth slash field of the second frame is the result.
                var transactionId = response[1].Split('/')[7];
                item.EftPosResult = transactionId;
            }
        }
    }

    public async Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
    {
        if (pendingTokens.Count == 0)
        {
            return;
        }

        var ecrTransaction = EcrTransaction.Get(item.EcrProtocol);

        using var client = new TcpClient();
        await ConnectAsync(client, item.EftPosIP, item.EftPosPort);

        var protocol = GetProtocol(item.EcrProtocol) + "L";
        var resendProtocol = GetProtocol(item.EcrProtocol) + "R";
        // With the flag off, the same fixed id is used as in GetSaleMessage's sale command.
        var ecrID = ecrTransaction ? item.EcrID : "ERP00000999";

        using var stream = client.GetStream();
        // Fixed at five minutes regardless of EftPosTimeOut, because the terminal may stream many
        // frames.
        using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(5));

        var buffer = new byte[client.ReceiveBufferSize];
        // The query carries the ECR id and the current local time to the second.
        var message = $"{protocol}/R{ecrID}/D{DateTime.Now.ToString("yyyyMMddHHmmss")}/Q";
        await SendAndReceiveAsync(stream, message, buffer, cts.Token, false);

        var bytesRead = 0;
        var response = new List<string>();
        var logFile = new List<string>();
        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
        {
            var result = Encoding.UTF8.GetString(buffer, 0, bytesRead);
            // A frame ending in "C33" stops reading and is neither stored nor acknowledged.
            if (result.EndsWith("C33"))
            {
                break;
            }
            var splitResult = result.Split('/');

            response.Add(result);

            // Only frames that reach the seventh field are acknowledged; the amount comes from the
            // fourth colon part here, not the fifth as in a sale.
            if (splitResult.Length > 6)
            {
                var resultStr = $"{resendProtocol}/{splitResult[1]}/{splitResult[2]}/F{splitResult[6].Split(':')[3]}/{splitResult[3]}";
                logFile.Add("Pos: " + result);
                logFile.Add("Erp: "+resultStr);
                await SendAndReceiveAsync(stream, resultStr, buffer, cts.Token, false);
            }
        }

        // ✅ Κράτα το log
        try
        {
            // Writes one file per call under the application's Resources/EftPosLogs folder, named
            // by terminal id and local time. Any exception is swallowed so the matching below
            // still runs.
            var folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "EftPosLogs");
            Directory.CreateDirectory(folderPath);

            var fileName = $"{item.EftPosTid}-{DateTime.Now:dd-MM-yyyy HH.mm.ss}.txt";
            var filePath = Path.Combine(folderPath, fileName);

            await File.WriteAllTextAsync(filePath, string.Join("\r\n", logFile.Select(x => x)));
        }
        catch {}

        foreach (var line in response)
        {
            // Matches a frame to the first pending token whose EftPosUid appears anywhere in the
            // frame text; frames with no match are skipped.
            var token = pendingTokens.FirstOrDefault(x => line.Contains(x.EftPosUid));
            if (token != null)
            {
                if (ecrTransaction)
                {
                    var splitResult = line.Split(["/Y"], StringSplitOptions.RemoveEmptyEntries);
                    // With the flag on, a token is only updated when a "/Y" segment follows, so a
                    // frame without one leaves EftPosResult as it was.
                    if (splitResult != null && splitResult.Length > 1)
                    {
                        token.EftPosResult = line.Split(["/Y"], StringSplitOptions.RemoveEmptyEntries)[1];
                    }
                }
                else
                {
                    var transactionId = line.Split('/')[7];
                    token.EftPosResult = transactionId;
                }
            }
        }
    }

    /// <summary>
    /// The header is the body length high byte first; a 300-byte body gets 0x01, 0x2C. The header
    /// can only express lengths up to 65535.
    /// </summary>
    public async Task<string> SendAndReceiveAsync(NetworkStream stream, string message, byte[] buffer, CancellationToken token, bool readResponse = true)
    {
        var body = Encoding.UTF8.GetBytes(message);
        var dataToSend = new byte[2 + body.Length];
        dataToSend[0] = (byte)(body.Length / 256);
        dataToSend[1] = (byte)(body.Length % 256);
        Buffer.BlockCopy(body, 0, dataToSend, 2, body.Length);
        await stream.WriteAsync(dataToSend, 0, dataToSend.Length, token);

        if (!readResponse)
        {
            return "";
        }

        // The reply is decoded exactly as one read returns it, with no length header removed.
        var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token);

        return Encoding.UTF8.GetString(buffer, 0, bytesRead);
    }

    public async Task ConnectAsync(TcpClient client, string ipAddress, int port)
    {
        var timeout = 2000;
        var connectTask = client.ConnectAsync(ipAddress, port);
        var timeoutTask = Task.Delay(timeout);

        // Connect gives up after 2 seconds no matter what the configured timeout is, and a refused
        // connection gives the same message; the connect task that is left behind is not cancelled.
        if (await Task.WhenAny(connectTask, timeoutTask) != connectTask || !client.Connected)
        {
            throw new Exception("Το τερματικό δεν ανταποκρίθηκε!");
        }
    }

    private string GetSaleMessage(EftPosFinalModel item)
    {
        // The ECR command is the token with "ECR0110" made "ERP0410" and its last 8 characters
        // cut. Both markers are 7 characters, so the cut length matches. "/M0" is replaced with
        // the UID, then a fixed W field and "/Y" plus the original token are appended.
        if (EcrTransaction.Get(item.EcrProtocol))
        {
            return item.Token.Replace("ECR0110", "ERP0410")
                .Substring(0, item.Token.Length - 8)
                .Replace("/M0", "/M" + item.EftPosUid) +
                "/W0:0::0:0:0/Y" + item.Token;
        }
        else
        {
            var random = new Random();
            // Sale id is "S" followed by six random characters from A–Z and 0–9, for example
            // "SK3P9QZ".
            var tid = "S" + new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 6)
                .Select(s => s[random.Next(s.Length)]).ToArray());
            var paymentType = item.PaymentType == 1 ? "A" : "W";
            // Amount is converted to cents and truncated: 12.345 becomes "F1234:978:2".
            var amount = $"F{(int)(item.Amount * 100)}:978:2";
            var timestamp = $"D{DateTime.Now.ToString("yyyyMMddHHmmss")}";
            var ecrId = $"RERP00000999";
            var uid = $"M{item.EftPosUid}";
            var data = $"{item.ProviderData ?? ""}";
            // The Base64 signature is chosen when the terminal address contains a particular host
            // fragment; otherwise the plain signature is used.
            var signature = $"X{(item.EftPosIP.Contains("fintechiq")? item.ProviderSignatureBase64 : item.ProviderSignature)}";
            var id = $"{item.ProviderId ?? ""}";

            // For this provider code the UID is sent as "M0" and the "/Q" field after it is left
            // out of the message.
            if (item.EftPosNspCode == 138)
            {
                uid = "M0";
            }

            var message = $"ERP0310{paymentType}/{tid}/{amount}/{timestamp}/{ecrId}/H1/TALP00001/{uid}/Q/V{data}/W0:0:0:0:0:0:0/{signature}:{id}";
            if (item.EftPosNspCode == 138)
                message = message.Remove(message.IndexOf("/M0/Q/") + 3, 2);
            return message;
        }
    }

    private string GetProtocol(int ecrProtocol)
    {
        // ERP0410 is used when the ECR flag is on, ERP0310 otherwise; R and L suffixes are
        // appended by callers.
        return EcrTransaction.Get(ecrProtocol) ? "ERP0410" : "ERP0310";
    }
}

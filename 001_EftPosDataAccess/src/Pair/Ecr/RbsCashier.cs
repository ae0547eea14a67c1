/*
 * Checks a cash register before a card sale. It first notifies a local HTTP endpoint when an
 * address is set. Then, for a named table, it queries the register over a raw TCP socket and
 * refuses the sale unless the register's total covers the table amount. ConnectAsync opens the
 * socket within two seconds, SendAndReceiveAsync writes one UTF-8 command and reads one reply, and
 * CheckForErrors turns an error reply into an exception before the total is parsed.
 */
using EftPosDataAccess.Ecr;
using EftPosDataAccess.Errors;
using EftPosDataAccess.General;
using EftPosDataAccess.Models;
using System;
using System.Globalization;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;


namespace EftPosDataAccess.Pair.Ecr
{
    public class RbsCashier : IEcrHandler
    {
        #region RequestMethods

        public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            if (!string.IsNullOrWhiteSpace(item.IpAddress))
            {
                using var cts2 = new CancellationTokenSource(TimeSpan.FromSeconds(10));

                // The response is disposed without being inspected, so only a failed send or the
                // 10-second limit throws.
                using var state = await httpClient.PostAsync("http://" + item.IpAddress + "/api/Ecr/State", null, cts2.Token);
            }

            if (!string.IsNullOrWhiteSpace(item.TableName) && item.TableName != "@")
            {
                using var client = new TcpClient();

                await ConnectAsync(client, item.EcrIP, item.EcrPort);

                using var stream = client.GetStream();

                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EcrTimeOut));

                var buffer = new byte[client.ReceiveBufferSize];

                // The zero-amount check runs after the socket is already connected.
                if (item.TableAmount == 0)
                {
                    throw new Exception("Δεν μπορείτε να κλείσετε το τραπέζι με μηδενικό ποσό");
                }

                var result = await SendAndReceiveAsync(stream, "&/13/" + item.TableName + "//////////////", buffer, cts.Token, true);
                CheckForErrors(result);

                // The sixth '/'-separated field of the reply is read as the register total with
                // invariant culture, so a decimal point is expected; a shorter reply (or none) is
                // no answer.
                var fields = result.Split('/');
                if (fields.Length < 6)
                {
                    throw new Exception("Η ταμειακή μηχανή δεν ανταποκρίθηκε!");
                }
                var total = Convert.ToDecimal(fields[5], CultureInfo.InvariantCulture);
                // Example: TableAmount 50 and register total 30 throws, reporting 20 remaining. A
                // total of exactly 50 or more passes.
                if (total == 0 || total < item.TableAmount)
                {
                    throw new Exception("Το ποσό της ταμειακής δεν συμφωνεί με το ποσό του τραπεζιού" + "\r\n" +
                        "Τραπέζι ταμειακής: " + item.TableName + "\r\n" +
                        "Σύνολο: " + total.ToString("c2") + "\r\n" +
                        "Υπολείπονται: " + (item.TableAmount - total).ToString("c2"));
                }
            }
        }

        private async Task<string> SendAndReceiveAsync(NetworkStream stream, string message, byte[] buffer, CancellationToken token, bool readResponse = true)
        {
            byte[] data = Encoding.UTF8.GetBytes(message);

            await stream.WriteAsync(data, 0, data.Length, token);

            if (!readResponse) return "";

            // The reply is read in a single call, so only what arrives in the first read, up to
            // ReceiveBufferSize bytes, is returned.
            int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token);

            return Encoding.UTF8.GetString(buffer, 0, bytesRead);
        }

        public async Task ConnectAsync(TcpClient client, string ipAddress, int port)
        {
            int timeoutMs = 2000;

            var connectTask = client.ConnectAsync(ipAddress, port);
            var timeoutTask = Task.Delay(timeoutMs);

            // On timeout the connect attempt is not cancelled. A faulted connect also finishes
            // first but leaves Connected false, so both cases throw the same message.
            var completedTask = await Task.WhenAny(connectTask, timeoutTask);

            if (completedTask != connectTask || !client.Connected)
            {
                throw new Exception("Η ταμειακή μηχανή δεν ανταποκρίθηκε!");
            }
        }

        public void CheckForErrors(string response)
        {
            // Replies starting with "00" or "CF", and blank replies, pass. Otherwise the first '/'
            // field is read as hexadecimal, so "1A/..." looks up code 26. A non-hex field throws
            // FormatException from Convert.ToInt32.
            if (!response.StartsWith("00") && !response.StartsWith("CF") && !string.IsNullOrWhiteSpace(response))
            {
                throw new Exception(RbsCashierError.Get(Convert.ToInt32(response.Split('/').FirstOrDefault().Trim(), 16)));
            }
        }

        #endregion
    }
}

/*
 * Sends one text command to the register over a new TCP connection and returns the reply text;
 * also checks, before a sale closes a table, that the register's table total covers the table
 * amount. Each register handler passes its own table query as the delegate, so the register is
 * asked for the total only after the local checks pass.
 */
using EftPosDataAccess.General;
using EftPosDataAccess.Pair.Ecr;
using System.Net.Sockets;
using System.Text;

namespace EftPosDataAccess.Ecr
{
    /// <summary>
    /// What RbsAdime and Datecs share: raw TCP to EcrIP:EcrPort as RbsCashier talks to its register
    /// (one command per connection, the reply read at once) and RbsCashier's table check.
    /// </summary>
    internal static class EcrTcp
    {
        public static async Task<string> Request(EftPosFinalModel item, string message)
        {
            using var client = new TcpClient();

            await new RbsCashier().ConnectAsync(client, item.EcrIP, item.EcrPort);

            using var stream = client.GetStream();

            // The timeout starts after the connection is made, so it covers only the write and the
            // single read; EcrTimeOut is in seconds.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EcrTimeOut));

            byte[] data = Encoding.UTF8.GetBytes(message);
            await stream.WriteAsync(data, 0, data.Length, cts.Token);

            // One read takes whatever has arrived, up to the socket's receive buffer size, and
            // nothing more is read.
            var buffer = new byte[client.ReceiveBufferSize];
            int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token);
            var result = Encoding.UTF8.GetString(buffer, 0, bytesRead);

            // A connection closed without a reply reads 0 bytes, gives an empty string and ends
            // here too.
            if (string.IsNullOrWhiteSpace(result))
            {
                throw new Exception("Η ταμειακή μηχανή δεν ανταποκρίθηκε!");
            }
            return result;
        }

        public static async Task CheckTable(EftPosFinalModel item, Func<Task<decimal>> tableTotal)
        {
            if (string.IsNullOrWhiteSpace(item.TableName) || item.TableName == "@")
            {
                return;
            }

            if (item.TableAmount == 0)
            {
                throw new Exception("Δεν μπορείτε να κλείσετε το τραπέζι με μηδενικό ποσό");
            }

            var total = await tableTotal();
            // E.g. a register total of 20.00 against a TableAmount of 24.80 fails with 4.80 still
            // owed; a total above the table amount passes.
            if (total == 0 || total < item.TableAmount)
            {
                throw new Exception("Το ποσό της ταμειακής δεν συμφωνεί με το ποσό του τραπεζιού" + "\r\n" +
                    "Τραπέζι ταμειακής: " + item.TableName + "\r\n" +
                    "Σύνολο: " + total.ToString("c2") + "\r\n" +
                    "Υπολείπονται: " + (item.TableAmount - total).ToString("c2"));
            }
        }
    }
}

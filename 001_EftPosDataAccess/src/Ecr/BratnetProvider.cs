/*
 * Talks to a remote signing service over HTTPS, sending JSON bodies with Basic credentials built
 * from the VAT number and provider token. SaleRequest first checks, for a named table, that the
 * service's open-table total covers the table amount. It then obtains a signature and writes its
 * data and keys back into the shared EftPosFinalModel for the payment terminal to use.
 * CancelSignature voids that signature, ResendRequest gathers open receipts from the local
 * register into the pending-token list, and CloseTokensRequest posts their results back. Every
 * call goes through HttpRequest, with the host chosen by ProviderUrl.
 */
using EftPosDataAccess.General;
using EftPosDataAccess.Models;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace EftPosDataAccess.Ecr
{
    public class BratnetProvider : IEcrHandler
    {
        public async Task CancelSignature(EftPosFinalModel item, HttpClient httpClient)
        {
            var url = ProviderUrl(item);

            // hsignature is the value SaleRequest stored in ProviderSignature, so a cancel refers
            // to the signature produced by an earlier sale on the same item.
            var model = new { hsignature = item.ProviderSignature, message = item.CancellationMessage };

            // Payment type 2 with a provider UID cancels a full signature; every other case
            // cancels a simple signature. A refusal or a failed call reaches the caller.
            var controller = item.PaymentType == 2 && !string.IsNullOrWhiteSpace(item.ProviderUid) ? "/cancelSign" : "/cancelSimSign";

            await HttpRequest(httpClient, HttpMethod.Post, url + controller, item.EftPosTimeOut, item.VatNumber, item.ProviderToken, JsonSerializer.Serialize(model));
        }

        /// <summary>
        /// The signature branches write ProviderData, ProviderSignature and ProviderSignatureBase64
        /// only after the service returns error code zero. The simple branch writes
        /// ProviderDateTime before its request, so a failure there leaves that field already
        /// changed.
        /// </summary>
        public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            var url = ProviderUrl(item);

            // ProviderId is set before the table check, so it stays set even when that check
            // throws.
            item.ProviderId = "020";

            // A blank table name or "@" means no table, and the open-table check is skipped.
            if (!string.IsNullOrWhiteSpace(item.TableName) && item.TableName != "@")
            {
                if (item.TableAmount == 0)
                {
                    throw new Exception("Δεν μπορείτε να κλείσετε το τραπέζι με μηδενικό ποσό");
                }

                var model = new { pos = item.Branch };
                // ignoreError is false here, so a failed listing throws and aborts the sale.
                var result = await HttpRequest(httpClient, HttpMethod.Post, url + "/orders/openTables", item.EftPosTimeOut, item.VatNumber, item.ProviderToken, JsonSerializer.Serialize(model), false);

                var tables = JsonNode.Parse(result)?["response"]?.AsArray();
                // The name match is exact and case-sensitive, and the first matching entry wins.
                var table = tables?.FirstOrDefault(x => x?["tableName"]?.ToString() == item.TableName);
                if (table is null)
                {
                    throw new Exception("Το τραπέζι δεν έχει ανοιχτά δελτία παραγγελίας");
                }

                var total = table["totalAmount"]?.GetValue<decimal>();
                // A missing total counts as zero and fails the check.
                if ((total ?? 0) == 0 || total < item.TableAmount)
                {
                    throw new Exception("Το ποσό της ταμειακής δεν συμφωνεί με το ποσό του τραπεζιού" + "\r\n" +
                       "Τραπέζι ταμειακής: " + item.TableName + "\r\n" +
                       "Σύνολο: " + total?.ToString("c2") + "\r\n" +
                       "Υπολείπονται: " + (item.TableAmount - total)?.ToString("c2"));
                }
            }

            // Payment type 2 without a provider UID requests no signature and only clears
            // EftPosUid.
            if (item.PaymentType == 2 && string.IsNullOrWhiteSpace(item.ProviderUid))
            {
                item.EftPosUid = "";
            }

            else if (item.PaymentType == 2 && !string.IsNullOrWhiteSpace(item.ProviderUid))
            {
                // NspCode is "01" for EftPosProtocol 1 or 2 and "02" for any other protocol. For
                // example, protocol 5 gives "02".
                var model = new BratnetSignature2RequestModel
                {
                    uid = item.ProviderUid,
                    tidNsp = item.EftPosTid,
                    payAmount = item.Amount,
                    NspCode = (new int[] { 1, 2 }).Contains(item.EftPosProtocol) ? "01" : "02",
                };

                var response = JsonSerializer.Deserialize<BratnetSignatureResponseModel>(await HttpRequest(httpClient, HttpMethod.Post, url + "/createSign", item.EftPosTimeOut, item.VatNumber, item.ProviderToken, JsonSerializer.Serialize(model), false));

                // A non-zero paroxosError.code throws its description before anything is written
                // to item.
                if (response.response.paroxosError.code != 0)
                {
                    throw new Exception(response.response.paroxosError.description);
                }

                // Here the timestamp is taken after the signature comes back, unlike the simple
                // branch below.
                item.ProviderDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                item.ProviderData = response.response.signatureMessage;
                item.ProviderSignature = response.response.hSignature;
                item.ProviderSignatureBase64 = response.response.bSignature;
            }

            else
            {
                // One captured instant feeds ProviderDateTime as well as the separate date and
                // time fields, so they cannot disagree across a second or midnight boundary.
                var now = DateTime.Now;
                item.ProviderDateTime = now.ToString("yyyy-MM-ddTHH:mm:ss");

                // vatAmount is derived as Amount minus NetValue. For example, Amount 12.40 and
                // NetValue 10.00 give 2.40.
                var model = new BratnetSignatureRequestModel
                {
                    externalSystemId = item.EftPosUid,
                    issuerVatNumber = item.VatNumber,
                    invoiceIssueDate = now.ToString("yyyy-MM-dd"),
                    invoiceIssueTime = now.ToString("HH:mm:ss"),
                    companyBranch = item.Branch,
                    invoiceType = item.DocumentCode,
                    invoiceSeries = item.TrnSeries,
                    netValue = item.NetValue,
                    vatAmount = item.Amount - item.NetValue,
                    totalValue = item.Amount,
                    paymentAmount = item.Amount,
                    terminalId = item.EftPosTid,
                    nspCode = (new int[] { 1, 2 }).Contains(item.EftPosProtocol) ? "01" : "02"
                };

                var response = JsonSerializer.Deserialize<BratnetSignatureResponseModel>(await HttpRequest(httpClient, HttpMethod.Post, url + "/createSimSign", item.EftPosTimeOut, item.VatNumber, item.ProviderToken, JsonSerializer.Serialize(model), false));

                if (response.response.paroxosError.code != 0)
                {
                    throw new Exception(response.response.paroxosError.description);
                }

                item.ProviderData = response.response.signatureMessage;
                item.ProviderSignature = response.response.hSignature;
                item.ProviderSignatureBase64 = response.response.bSignature;
            }
        }

        public async Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            // The local register is queried over plain HTTP with a fixed 10-second limit, no body
            // and empty credentials. The Basic header is still sent, encoding just ":".
            var result = await HttpRequest(httpClient, HttpMethod.Get, "http://" + item.IpAddress + "/api/Ecr/OpenReceipts", 10, "", "", "", false);
            var responseResult = JsonSerializer.Deserialize<List<EftPosResendModel>>(result);

            // Only receipts whose ProviderSignature is longer than five characters are kept. Each
            // one contributes the part of the signature before the first '|', so "abc123|xyz"
            // yields "abc123".
            foreach (var receipt in responseResult!.Where(x => x.ProviderSignature.Length > 5))
            {
                pendingTokens.Add(new EftPosResendModel(receipt.EftPosUid, receipt.ProviderUid, receipt.ProviderSignature.Split('|').FirstOrDefault()));
            }
        }

        public async Task CloseTokensRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            // Nothing is sent unless at least one pending token has a non-blank EftPosResult.
            if (pendingTokens.Where(x => !string.IsNullOrWhiteSpace(x.EftPosResult)).Count() == 0) return;

            var url = ProviderUrl(item);

            // Once that holds, every pending token is posted, including any still without a
            // result. ignoreError is true, so error statuses are swallowed, but a timeout or
            // connection failure still throws.
            foreach (var token in pendingTokens)
            {
                var model = new BratnetResendRequestModel(token.ProviderUid, token.EftPosResult, token.ProviderSignature, 0);

                await HttpRequest(httpClient, HttpMethod.Post, url + "/updatePayments", item.EftPosTimeOut, item.VatNumber, item.ProviderToken, JsonSerializer.Serialize(model), true);
            }
        }

        #region Helpers

        /// <summary>
        /// The Basic credential is username:token encoded as ASCII, so any non-ASCII character
        /// becomes '?'. A body is attached only when model is non-blank. The
        /// CancellationTokenSource limits the whole send and read to timeOut seconds, and expiry
        /// throws an OperationCanceledException. A non-success status throws with the raw response
        /// body as the message, unless ignoreError is set.
        /// </summary>
        private async Task<string> HttpRequest(HttpClient httpClient, HttpMethod httpMethod, string url, int timeOut, string username, string token, string model, bool ignoreError = false)
        {
            using var request = new HttpRequestMessage(httpMethod, url);

            var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + token));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);

            if (!string.IsNullOrWhiteSpace(model))
            {
                request.Content = new StringContent(model, Encoding.UTF8, "application/json");
            }

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut));

            using var response = await httpClient.SendAsync(request, cts.Token);

            var responseString = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode && !ignoreError)
            {
                throw new Exception(responseString);
            }

            return responseString;
        }

        /// <summary>
        /// An EcrID of exactly "DEBUG" selects the development host and any other value selects the
        /// production host. Both end in the same version path, to which the endpoint names are
        /// appended.
        /// </summary>
        private string ProviderUrl(EftPosFinalModel item)
        {
            return item.EcrID == "DEBUG" ? "https://einvoicing-dev-api.etimologiera.gr/v4" : "https://einvoicing-api.etimologiera.gr/v4";
        }

        #endregion
    }
}

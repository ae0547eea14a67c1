using EftPosDataAccess.General;
using EftPosDataAccess.Models;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace EftPosDataAccess.Ecr
{
    /// <summary>
    /// RBS signing provider (provider mode) over HTTP at EcrIP (with its scheme) and EcrPort: one
    /// token request per payment returns the signature the terminal sends on. Unused tokens are
    /// burned by the provider on the next request, so a signature needs no cancel call.
    /// </summary>
    public class RbsProvider : IEcrHandler
    {
        public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            // Payment type 2 without a provider UID clears the session ID and requests no
            // signature.
            if (item.PaymentType == 2 && string.IsNullOrWhiteSpace(item.ProviderUid))
            {
                item.EftPosUid = "";
                return;
            }

            var model = new RbsProviderRequestTokenModel
            {
                VatNumber = item.VatNumber,
                InvoiceGuid = string.IsNullOrWhiteSpace(item.ProviderUid) ? item.EftPosUid : item.ProviderUid,
                PaymentMethods =
                [
                    new RbsProviderPaymentMethod
                    {
                        PayGuid = item.EftPosUid,
                        Amount = item.Amount,
                        Net = item.NetValue,
                        Vat = item.Amount - item.NetValue,
                        TidNsp = item.EftPosTid
                    }
                ]
            };

            var response = JsonSerializer.Deserialize<RbsProviderResponseTokenModel>(await HttpRequest(httpClient, item, JsonSerializer.Serialize(model)));

            // The provider may answer with HTTP success and still report an error in the body.
            if (response.extCode != 0)
            {
                throw new Exception(string.Join("\r\n", response.jsonData.matException.errors.Select(x => x.message).Prepend(response.message)));
            }

            var paySig = response.jsonData.dataLite.paySigs.FirstOrDefault(x => x.payGuid == item.EftPosUid)
                ?? throw new Exception(response.statusDescription);

            item.ProviderDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            item.ProviderData = paySig.data;
            item.ProviderSignature = paySig.signature;
            item.ProviderSignatureBase64 = Convert.ToBase64String(Convert.FromHexString(paySig.signature));
            // The provider names its own provider id in extraData.
            item.ProviderId = response.extraData;
        }

        // The back office lists the open signed receipts of either provider alike.
        public Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens) =>
            new BratnetProvider().ResendRequest(item, httpClient, pendingTokens);

        private async Task<string> HttpRequest(HttpClient httpClient, EftPosFinalModel item, string model)
        {
            var url = item.EcrIP + (item.EcrPort == 0 ? "" : ":" + item.EcrPort) + "/tokens";
            using var request = new HttpRequestMessage(HttpMethod.Post, url);

            var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(item.VatNumber + ":" + item.ProviderToken));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            request.Content = new StringContent(model, Encoding.UTF8, "application/json");

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(item.EftPosTimeOut));
            using var response = await httpClient.SendAsync(request, cts.Token);
            var responseString = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(responseString);
            }
            return responseString;
        }
    }
}

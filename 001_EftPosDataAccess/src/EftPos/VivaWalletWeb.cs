/*
 * Drives a card terminal through a REST API, fetching a fresh OAuth client-credentials bearer
 * token at the start of each operation that calls it. Those methods build the base address from
 * EftPosIP and EftPosPort, call HttpRequest, and write results into the shared EftPosFinalModel.
 * IdFinderRequest fills the terminal list, and PairRequest sends the register's session key.
 * SaleRequest posts a sale carrying signature data from either the register or an earlier provider
 * step, then polls the session for its result. ResendRequest looks up the results of pending
 * sessions from the last three days. Every non-success status becomes an exception whose text is
 * tidied by GetResponseError.
 */
using EftPosDataAccess.General;
using EftPosDataAccess.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;


namespace EftPosDataAccess.EftPos
{
    public class VivaWalletWeb : IEftPosHandler
    {

        #region RequestMethods

        public async Task IdFinderRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            var url = (item.EftPosProtocol == 7 ? "https://" : "") + item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);

            var token = await BearerToken(httpClient, url, item);

            var model = new { mode = "1" };

            var responseResult = await HttpRequest(httpClient, HttpMethod.Post, url + "/ecr/v1/devices:search", token, item.EftPosTimeOut, JsonSerializer.Serialize(model));

            var response = JsonSerializer.Deserialize<List<VivaWalletAllTerminalModel>>(responseResult);

            List<EftPosTerminalModel> terminals = [];
            // Each terminal's terminalId is used as both values of its EftPosTerminalModel.
            foreach (var terminal in response!)
            {
                terminals.Add(new EftPosTerminalModel(terminal.terminalId, terminal.terminalId));
            }

            item.EftPosTerminals = terminals;

            // A single terminal is selected automatically; with zero or several, EftPosUniqueID is
            // left as it was.
            if (item.EftPosTerminals.Count == 1)
            {
                item.EftPosUniqueID = item.EftPosTerminals[0].Id;
            }
        }

        public async Task InitRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            // Nothing is initialised here; the call just completes after a 1 ms delay.
            await Task.Delay(1);
        }

        public async Task PairRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            var url = (item.EftPosProtocol == 7 ? "https://" : "") + item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);

            var token = await BearerToken(httpClient, url, item);

            // actionData carries EcrSessionKey unchanged. The response body is ignored, and only a
            // non-success status throws.
            var model = new { terminalId = item.EftPosTid, cashRegisterId = item.EcrID, actionType = "aade-fim-control", actionData = new { sessionKey = item.EcrSessionKey } };

            await HttpRequest(httpClient, HttpMethod.Post, url + "/ecr/v1/actions", token, item.EftPosTimeOut, JsonSerializer.Serialize(model));
        }

        public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            // Protocol 7 prefixes a scheme (as the other calls do) and uses the POS sale endpoint;
            // other protocols expect the address to carry its own scheme.
            var https = item.EftPosProtocol == 7 ? "https://" : "";

            var controller = item.EftPosProtocol == 7 ? "/pos/v1/sale" : "/ecr/v1/transactions:sale";

            // EcrTransaction.Get decides where the signature fields come from: the register's
            // token and session key, or the provider fields set earlier, such as by
            // BratnetProvider.SaleRequest.
            var ecrTransaction = EcrTransaction.Get(item.EcrProtocol);

            var url = https + item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);

            var bearerToken = await BearerToken(httpClient, url, item);

            // Amounts become integer cents by truncation, so 12.345 becomes 1234. PaymentType 2
            // marks the sale as preloaded with a duration of 1440.
            var model = new VivaWalletRequestModel
            {
                sessionId = item.EftPosUid,
                terminalId = item.EftPosTid,
                cashRegisterId = item.EcrID,
                amount = (int)(item.Amount * 100),
                tipAmount = (int)(item.Tips * 100),
                aadePreloaded = item.PaymentType == 2,
                aadePreloadedDuration = 1440
            };

            if (ecrTransaction)
            {
                model.aadeProviderSignatureData = item.Token;
                // The signature is taken as the text after the first ':' in the third
                // '/'-separated segment, so "a/b/c:d" gives "d". A key with fewer segments, or no
                // ':' there, throws IndexOutOfRangeException.
                model.aadeProviderSignature = item.EcrSessionKey.Split('/')[2].Split(':')[1];
            }
            else
            {
                model.aadeProviderId = item.ProviderId;
                model.aadeProviderSignatureData = item.ProviderData;
                model.aadeProviderSignature = item.ProviderSignatureBase64;
            }

            await HttpRequest(httpClient, HttpMethod.Post, url + controller, bearerToken, item.EftPosTimeOut, JsonSerializer.Serialize(model));

            // Preloaded sales (PaymentType 2) return right after posting, without polling for a
            // result.
            if (item.PaymentType == 2) return;

            // The loop polls EftPosRetryCount + 1 times, waiting EftPosRetryDelay seconds before
            // each poll. With a count of 2 and a delay of 3, that is up to three polls over about
            // nine seconds.
            for (int i = 0; i <= item.EftPosRetryCount; i++)
            {
                await Task.Delay(TimeSpan.FromSeconds(item.EftPosRetryDelay));

                var responseResult = await HttpRequest(httpClient, HttpMethod.Get, url + "/ecr/v1/sessions/" + item.EftPosUid, bearerToken, item.EftPosTimeOut, "");

                var response = JsonSerializer.Deserialize<VivaWalletResponseModel>(responseResult);

                // A null eventId means the session is still pending. Zero stores aadeResultCommand
                // as the result, and any other value throws the session's message.
                if (response.eventId != null)
                {
                    if (response.eventId == 0)
                    {
                        item.EftPosResult = response.aadeResultCommand;
                    }
                    else
                    {
                        throw new Exception(response.message);
                    }

                    break;
                }
                else if (i == item.EftPosRetryCount)
                {
                    await HttpRequest(httpClient, HttpMethod.Delete, url + "/ecr/v1/sessions/" + item.EftPosUid + "?cashRegisterId=" + item.EcrID, bearerToken, item.EftPosTimeOut, "");

                    throw new Exception("Σφάλμα συναλλαγής");
                }
            }
        }

        public async Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            if (pendingTokens.Count == 0) return;

            var url = (item.EftPosProtocol == 7 ? "https://" : "") + item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);

            var bearerToken = await BearerToken(httpClient, url, item);

            // Three dates are queried, two days ago through today, and a match on a later day
            // overwrites an earlier one.
            for (int day = -2; day <= 0; day++)
            {
                var responseResult = await HttpRequest(httpClient, HttpMethod.Get, url + "/ecr/v1/sessions?date=" + DateTime.Now.AddDays(day).ToString("yyyy-MM-dd"), bearerToken, item.EftPosTimeOut, "");

                var response = JsonSerializer.Deserialize<List<VivaWalletResponseModel>>(responseResult);

                // ToDictionary throws ArgumentException if two pending tokens share an EftPosUid.
                var tokenDict = pendingTokens.ToDictionary(x => x.EftPosUid);

                // Only sessions with a non-blank aadeResultCommand are matched, by sessionId
                // against the pending EftPosUid.
                foreach (var session in response.Where(x => !string.IsNullOrWhiteSpace(x.aadeResultCommand)))
                {
                    if (tokenDict.TryGetValue(session.sessionId, out var token))
                    {
                        token.EftPosResult = session.aadeResultCommand;
                    }
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Posts the client-credentials grant as a form body with Basic
        /// EftPosUsername:EftPosPassword and no bearer, then returns access_token from the JSON
        /// reply. A reply without that field throws NullReferenceException.
        /// </summary>
        public async Task<string> BearerToken(HttpClient httpClient, string url, EftPosFinalModel item)
        {
            var model = "grant_type=client_credentials";

            var responseString = await HttpRequest(httpClient, HttpMethod.Post, "https://demo-accounts.vivapayments.com/connect/token", "", item.EftPosTimeOut, model, item.EftPosUsername, item.EftPosPassword);

            var response = JsonNode.Parse(responseString);
            return response!["access_token"]!.ToString();
        }

        /// <summary>
        /// Basic credentials are set only when both clientID and clientSecret are non-blank. A
        /// non-blank bearerToken is set afterwards and replaces them.
        /// </summary>
        private async Task<string> HttpRequest(HttpClient httpClient, HttpMethod httpMethod, string url, string bearerToken, int timeOut, string model, string clientID = "", string clientSecret = "")
        {
            using var request = new HttpRequestMessage(httpMethod, url);

            if (!string.IsNullOrWhiteSpace(clientID) && !string.IsNullOrWhiteSpace(clientSecret))
            {
                var byteArray = new UTF8Encoding().GetBytes(clientID + ":" + clientSecret);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
            }

            if (!string.IsNullOrWhiteSpace(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
            }

            if (!string.IsNullOrWhiteSpace(model))
            {
                // Only the exact grant string is sent as form-urlencoded; any other non-blank body
                // is sent as JSON.
                if (model == "grant_type=client_credentials")
                {
                    request.Content = new StringContent(model, Encoding.UTF8, "application/x-www-form-urlencoded");
                }
                else
                {
                    request.Content = new StringContent(model, Encoding.UTF8, "application/json");
                }
            }

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut));

            using var response = await httpClient.SendAsync(request, cts.Token);

            var responseString = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(GetResponseError(responseString));
            }

            return responseString;
        }

        /// <summary>
        /// Strips every brace, drops blank lines split on Environment.NewLine, and rejoins and
        /// trims the rest. For example, "{", "\"message\":\"x\"", "}" on separate lines becomes
        /// "\"message\":\"x\"". Single-line JSON only loses its braces.
        /// </summary>
        private string GetResponseError(string response)
        {
            var array = response.Replace("{", "").Replace("}", "").Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries);

            return string.Join(Environment.NewLine, array).Trim();
        }

        #endregion

    }
}

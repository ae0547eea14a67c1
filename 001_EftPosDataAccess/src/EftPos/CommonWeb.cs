/*
 * Drives a terminal through an HTTP gateway. Each operation builds a base address from EftPosIP
 * and an optional port, obtains a bearer token, then appends a version path chosen by GetUrl from
 * the host. All calls go through HttpRequest, which adds headers and a per-call timeout and throws
 * with the response text on a failing status. IdFinderRequest supplies the EftPosApiKey and
 * possibly the EftPosUniqueID that the bind, pair, sale and resend calls put into their headers
 * and paths. SaleRequest starts a transaction and stores its result. ResendRequest pages through
 * recent preloaded intents to fill results on pending tokens.
 */
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text;
using EftPosDataAccess.Errors;
using EftPosDataAccess.General;
using EftPosDataAccess.Models;
using System.Text.Json.Nodes;
using System.Text.Json;

namespace EftPosDataAccess.EftPos;

public class CommonWeb : IEftPosHandler
{
    public async Task IdFinderRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        var url = item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);
        var bearerToken = await BearerToken(httpClient, url, item);
        url += GetUrl(item.EftPosIP);
        var request = new
        {
            type = "webecr",
            webecr = item.WebEcrCode,
        };

        // Redeems the WebEcrCode; the returned "Id" becomes the X-Api-Key for every later call.
        var response = JsonNode.Parse(await HttpRequest(httpClient, HttpMethod.Post, url + "/authorization/redeem/", bearerToken, item.EftPosTimeOut, "", JsonSerializer.Serialize(request)));
        item.EftPosApiKey = response["Id"].ToString();

        var terminalsResponse = await HttpRequest(httpClient, HttpMethod.Get, url + "/terminal/", bearerToken, item.EftPosTimeOut, item.EftPosApiKey, "");
        var jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
        // Case-insensitive matching lets lower-case JSON names fill the model's properties.
        var jsonObj = JsonSerializer.Deserialize<CommonWebAllTerminalModel>(terminalsResponse, jsonOptions);
        var terminals = jsonObj.results;

        var eftPosTerminals = new List<EftPosTerminalModel>();
        foreach (var terminal in terminals)
        {
            eftPosTerminals.Add(new EftPosTerminalModel(terminal.Id, terminal.TerminalID));
        }
        item.EftPosTerminals = eftPosTerminals;

        // A terminal is selected automatically only when exactly one is returned; otherwise
        // EftPosUniqueID is left unchanged.
        if (item.EftPosTerminals.Count == 1)
        {
            item.EftPosUniqueID = item.EftPosTerminals[0].Id;
        }
    }

    public async Task InitRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        var url = item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);
        var bearerToken = await BearerToken(httpClient, url, item);
        url += GetUrl(item.EftPosIP);

        // Binding is skipped when no terminal is selected.
        if (!string.IsNullOrWhiteSpace(item.EftPosUniqueID))
        {
            var request = new
            {
                internalid = item.EcrID
            };
            await HttpRequest(httpClient, HttpMethod.Post, url + "/terminal/" + item.EftPosUniqueID + "/ecrbind/", bearerToken, item.EftPosTimeOut, item.EftPosApiKey, JsonSerializer.Serialize(request));
        }
    }

    public async Task PairRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        var url = item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);
        var bearerToken = await BearerToken(httpClient, url, item);
        url += GetUrl(item.EftPosIP);
        // Both values come from the third slash field of the session key: "a/b/c:ID:KEY" gives
        // pairing id "ID" and key "KEY".
        var request = new
        {
            internalid = item.EcrID,
            pairingid = item.EcrSessionKey.Split('/')[2].Split(':')[1],
            pairingkey = item.EcrSessionKey.Split('/')[2].Split(':')[2],
        };
        await HttpRequest(httpClient, HttpMethod.Post, url + "/terminal/" + item.EftPosUniqueID + "/ecrkeyexchange/", bearerToken, item.EftPosTimeOut, item.EftPosApiKey, JsonSerializer.Serialize(request));
    }

    public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
    {
        var ecrTransaction = EcrTransaction.Get(item.EcrProtocol);

        var url = item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);
        var bearerToken = await BearerToken(httpClient, url, item);
        url += GetUrl(item.EftPosIP);

        var request = new CommonWebRequestModel();
        request.TxnType = 0;
        request.PreloadTransaction = item.PaymentType == 2;
        request.PreloadExpiration = 1440; // 24 Hours
        // Money is sent as truncated cents, so 10.999 becomes 1099.
        request.Amount = (int)(item.Amount * 100);
        request.TipAmount = (int)(item.Tips * 100);
        // One second shorter than the HTTP timeout given to the call below, so the terminal's
        // answer arrives before the call is cancelled.
        request.Timeout = item.EftPosTimeOut - 1;
        request.CustomerReference = item.EftPosUid;

        CommonWebResponseModel response;
        if (ecrTransaction)
        {
            request.ProviderData = null;
            request.EcrTokenData.AmountCommand = item.Token;
        }
        else
        {
            request.EcrTokenData = null;
            // ProviderData is expected as "uid;mark;timestamp", and a blank mark is sent as null.
            var splitData = item.ProviderData.Split(';');
            request.ProviderData.Uid = splitData[0];
            request.ProviderData.Mark = string.IsNullOrWhiteSpace(splitData[1]) ? null : splitData[1];
            request.ProviderData.SignatureTimestamp = splitData[2];
            request.ProviderData.TotalAmount = (int)(item.Amount * 100);
            request.ProviderData.NetAmount = (int)(item.NetValue * 100);
            // VAT is truncated total minus truncated net: 12.40 and 10.00 give 1240 − 1000 = 240.
            request.ProviderData.VatAmount = ((int)(item.Amount * 100)) - (int)(item.NetValue * 100);
            request.ProviderData.Signature = item.EftPosIP.Contains("fintechiq") ? item.ProviderSignatureBase64 : item.ProviderSignature;
            // A null provider id converts to 0.
            request.ProviderData.ProviderId = Convert.ToInt32(item.ProviderId);
        }

        response = JsonSerializer.Deserialize<CommonWebResponseModel>(await HttpRequest(httpClient, HttpMethod.Post, url + "/terminal/" + item.EftPosUniqueID + "/txninit/", bearerToken, item.EftPosTimeOut, item.EftPosApiKey, JsonSerializer.Serialize(request)));
        
        // Success needs Result 1 and Status 3. For a preload (PaymentType 2), Result 5 with Status
        // 2 is also accepted. Any other pair throws with the CommonWebError text.
        if (response.Result != 1 || response.Status != 3)
        {
            if (item.PaymentType == 2 && response.Result == 5 && response.Status == 2)
            {
                item.EftPosResult = ecrTransaction ? response.ResultCommand : response.TransactionId;
                return;
            }

            var error = CommonWebError.Get(response.Result);
            throw new Exception(error);
        }

        item.EftPosResult = ecrTransaction ? response.ResultCommand : response.TransactionId;
    }

    public async Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
    {
        if (pendingTokens.Count == 0)
        {
            return;
        }

        var ecrTransaction = EcrTransaction.Get(item.EcrProtocol);

        var url = item.EftPosIP + (item.EftPosPort == 0 ? "" : ":" + item.EftPosPort);
        var bearerToken = await BearerToken(httpClient, url, item);
        url += GetUrl(item.EftPosIP);

        // Skip this with https://gateway.fintechiq.gr
        if (url.Contains("epay"))
        {
            // Uses a fixed 120-second timeout and discards the response.
            await HttpRequest(httpClient, HttpMethod.Post,url + "/terminal/" +item.EftPosUniqueID +"/getpending", bearerToken, 120, item.EftPosApiKey, "");
        }
        // Looks back two days from local time, in round-trip "o" format and URL-escaped.
        var fromTime = Uri.EscapeDataString(DateTime.Now.AddDays(-2).ToString("o"));
        url = url + "/transactionintent/?PreloadTransaction=True&Terminal=" + item.EftPosUniqueID +"&Timestamp_min=" + fromTime;

        while (true)
        {
            var response = JsonSerializer.Deserialize<CommonWebPendingsModel>(await HttpRequest(httpClient, HttpMethod.Get, url, bearerToken, item.EftPosTimeOut, item.EftPosApiKey, ""));

            // Rebuilt on each page; ToDictionary throws if two pending tokens share an EftPosUid.
            var tokenDict = pendingTokens.ToDictionary(x => x.EftPosUid);
            if (ecrTransaction)
            {
                foreach (var intent in response.results.Where(x => !string.IsNullOrWhiteSpace(x.ResultCommand)))
                {
                    // Intents whose reference is not pending are ignored, and a later page
                    // overwrites an earlier match for the same token.
                    if (tokenDict.TryGetValue(intent.CustomerReference, out var matched))
                    {
                        matched.EftPosResult = intent.ResultCommand;
                    }
                }
            }
            else
            {
                foreach (var intent in response.results.Where(x => !string.IsNullOrWhiteSpace(x.TransactionId)))
                {
                    if (tokenDict.TryGetValue(intent.CustomerReference, out var matched))
                    {
                        matched.EftPosResult = intent.TransactionId;
                    }
                }
            }

            if (response.next == null)
            {
                break;
            }
            // The "next" link is used as the full URL of the following page, until it is null.
            url = response.next;
        }
    }

    public async Task<string> BearerToken(HttpClient httpClient, string url, EftPosFinalModel item)
    {
        // Removing "/v2.1" turns the default "/api/v2.1" into "/api", so the token comes from
        // "/api/token/"; the other suffixes pass through unchanged.
        url += GetUrl(item.EftPosIP).Replace("/v2.1", "");
        var request = new
        {
            username = item.EftPosUsername,
            password = item.EftPosPassword,
        };
        var response = JsonNode.Parse(await HttpRequest(httpClient, HttpMethod.Post, url + "/token/", "", item.EftPosTimeOut, "", JsonSerializer.Serialize(request)));

        // Only the "access" field is used; a missing field throws.
        return response["access"].ToString();
    }

    private async Task<string> HttpRequest(HttpClient httpClient, HttpMethod httpMethod, string url, string bearerToken, int timeOut, string apiKey, string model)
    {
        using var request = new HttpRequestMessage(httpMethod, url);

        // Each optional header or body is added only when its value is non-blank.
        if (!string.IsNullOrWhiteSpace(bearerToken))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
        }
        if (!string.IsNullOrWhiteSpace(model))
        {
            request.Content = new StringContent(model, Encoding.UTF8, "application/json");
        }
        if (!string.IsNullOrWhiteSpace(apiKey))
        {
            request.Headers.Add("X-Api-Key", apiKey);
        }

        request.Headers.Add("Accept", "application/json");
        request.Headers.Add("User-Agent", "torveVan/1.0");

        // timeOut is in seconds; when it expires, SendAsync throws a cancellation exception
        // instead of returning.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut));
        using var response = await httpClient.SendAsync(request, cts.Token);
        // The body is read before the status check so failing responses can report their text.
        var res = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            throw new Exception(GetResponseError(res));
        }
        return res;
    }

    private string GetResponseError(string response)
    {
        // Strips braces and empty lines, splitting only on Environment.NewLine. A one-line body
        // "{\"detail\":\"x\"}" becomes "\"detail\":\"x\"".
        var parts = response.Replace("{", "").Replace("}", "").Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries);
        return string.Join(Environment.NewLine, parts).Trim();
    }

    private string GetUrl(string url)
    {
        // The host fragments are checked in order and the first match wins; any other host gets
        // "/api/v2.1".
        if (url.Contains("epay"))
        {
            return "";
        }
        else if (url.Contains("fintechiq"))
        {
            return "/v1";
        }
        else
        {
            return "/api/v2.1";
        }
    }

}

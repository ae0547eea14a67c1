using Android.Content;
using System.Net.Http.Json;
using System.Reflection;
using System.Text;
using System.Text.Json;
using PelvaNo.Classes;
using PelvaNo.Enums;
using PelvaNo.Models;

namespace PelvaNo.Helpers
{
    public class ApiHelper
    {
        // Cancels via CancellationToken -> Request cancelled
        private static readonly TimeSpan _httpTimeout = TimeSpan.FromSeconds(20); // 20 seconds
        /// <summary>
        /// This client is shared by every request in the app. Because its own timeout is infinite,
        /// the only time limit is the 20-second token that each helper method below creates. A
        /// request sent through Request() or SendAsync directly has no limit unless its caller
        /// passes a token.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan }; // yai thn yparxoysa syndesi

        /// <summary>
        /// Hands out the same shared client; EftPosSaleHelper, for example, passes it to the
        /// terminal library.
        /// </summary>
        public static HttpClient Request()
        {
            return _httpClient;
        }

        /// <summary>
        /// Passes the request straight through, with none of the timeout token, base URL or error
        /// handling that the methods below add.
        /// </summary>
        public static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, CancellationToken cancellationToken)
        {
            return await _httpClient.SendAsync(httpRequestMessage, cancellationToken);
        }

        // Table screen
        public static async Task<ApiResponseModel<R>> TableItemsMainAsync<R>(Context context, CancellationTokenSource cts,
            string tablename, string phoneid, int userid, string username, bool printoncancel, bool locktables, int situation,
            decimal discountvalue, int inventorytranstempid, int paymentMethod, decimal quantity,
            int inventoryitemid, string newtablename, int eftposid, List<TableItemsMobileModel> mTableItems, string eftPosUid = "", string eftPosResult = "",
            string paymentUid = "", int roomID = 0, int roomIDTo = 0, string providerSignature = "") where R : new()
        {
            // The phone id is sent only for a sale; every other situation sends it empty.
            if (situation != (int)TableSituationEnum.Sale)
            {
                phoneid = "";
            }

            // This object is never sent as a body. GetParameters turns each of its properties into
            // a query key of the same name, so renaming a property here renames the key the server
            // receives. The table items list travels as the JSON body instead.
            object parameters = new
            {
                tablename,
                phoneid,
                userid,
                username,
                printoncancel,
                locktables,
                situation,
                discountvalue,
                inventorytranstempid,
                inventoryitemid,
                paymentMethod,
                quantity,
                newtablename,
                eftposid,
                eftPosUid,
                eftPosResult,
                paymentUid,
                roomID,
                roomIDTo,
                providerSignature
            };

            // Uses the Post overload that deserializes the reply into R. The caller's token is
            // linked with the 20-second timeout, so cancelling cts ends the request with
            // StatusCode -1 and no toast.
            return await Post<List<TableItemsMobileModel>, R, object>(context, "Table/MainEvents", mTableItems, parameters,
                token: cts.Token);
        }

        /// <summary>
        /// Closes a table by posting a TableCloseModel body to Table/Close with no query string.
        /// Document type, customer, address and transaction code are fixed at 1, with a fixed
        /// customer name and MyData off.
        /// </summary>
        public static async Task<bool> PaymentAsync(Context context, string tablename, int userid, string username,
            int paymentmethod , int eftPosID, string eftPosUid = "", string eftPosResult = "", string pmsRoomID = "",
            string paymentUid = "", bool providerFlag = false, int roomID = 0, string providerSignature = "")
        {
            TableCloseModel tableClose = new TableCloseModel
            {
                TableName = tablename,
                PaymentMethod = paymentmethod,
                DocumentType = 1,
                UserID = userid,
                Username = username,
                CustomerID = 1,
                CustomerName = "ΠΕΛΑΤΗΣ ΛΙΑΝΙΚΗΣ",
                CustomerAddressID = 1,
                TrnCodeID = 1,
                EftPosID = eftPosID,
                MyData = false,
                EftPosUid = eftPosUid,
                EftPosResult = eftPosResult,
                PmsRoomID2 = pmsRoomID,
                PaymentUid = paymentUid,
                RoomID = roomID,
                ProviderSignature = providerSignature
            };

            // When providerFlag is set, the loading overlay is still showing after the request
            // returns, so the caller has to hide it.
            LoadingDialogHelper.Show(context);
            ApiResponseModel<int> response = await Post<TableCloseModel, object>(context, "Table/Close", tableClose, null);

            if (!providerFlag)
            {
                LoadingDialogHelper.Hide();
            }

            // Only the success flag reaches the caller. Because error keeps its default of true, a
            // failure has already produced a toast and a log entry.
            return response.IsSuccess;
        }

        /// <summary>
        /// Deserializes a success body into T using the System.Text.Json defaults, which match
        /// property names case-sensitively.
        /// </summary>
        public static async Task<ApiResponseModel<T>> Get<T, U>(Context context, string controller, U parameters, object id = null, bool error = true, CancellationToken? token = null) where T : new()
        {
            ApiResponseModel<T> apiResponse = new ApiResponseModel<T>();
            using CancellationTokenSource timeoutCts = new CancellationTokenSource(_httpTimeout);
            // When the caller passes no token, the timeout source is used directly, so linkedCts
            // and timeoutCts are the same object.
            CancellationTokenSource linkedCts = token.HasValue
                ? CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, token.Value)
                : timeoutCts;

            try
            {
                HttpClient httpClient = _httpClient;
                // For example, id 5 with controller Ecr/TablePayment gives
                // /api/Ecr/TablePayment/5; a null id adds nothing.
                string url = id != null ? $"/{id}" : string.Empty;
                string finalUrl = $"http://{SettingsManager.Get<string>("IpAddress")}/api/{controller}{url}{GetParameters(parameters)}";

                using HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, finalUrl);

                using HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, linkedCts.Token);

                string content = await httpResponseMessage.Content.ReadAsStringAsync();

                apiResponse.StatusCode = (int)httpResponseMessage.StatusCode;
                apiResponse.IsSuccess = httpResponseMessage.IsSuccessStatusCode;

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    T result = JsonSerializer.Deserialize<T>(content);
                    apiResponse.Result = result;
                }
                else
                {
                    // Throwing routes a non-success status into the catch, where the response body
                    // becomes apiResponse.Error. StatusCode and IsSuccess are already set at that
                    // point.
                    throw new Exception(content);
                }
            }
            catch (Exception ex)
            {
                // Tells the two kinds of cancellation apart. If the 20-second source has not
                // fired, the caller's token did, and that case stays silent with StatusCode -1. A
                // timeout also arrives as an OperationCanceledException, but it goes to GetError
                // like a network failure.
                bool cancelledByCaller = ex is OperationCanceledException && !timeoutCts.IsCancellationRequested;

                if (cancelledByCaller)
                {
                    apiResponse.StatusCode = -1;
                }
                else
                {
                    GetError(apiResponse, context, ex, error);
                }
            }
            finally
            {
                linkedCts?.Dispose();
            }

            return apiResponse;
        }

        /// <summary>
        /// Posts model as a JSON body (no body when model is null) and reduces the reply to an
        /// integer. Only this overload can target another host through ipAdress; a blank or
        /// whitespace value falls back to the IpAddress setting.
        /// </summary>
        public static async Task<ApiResponseModel<int>> Post<T, U>(Context context, string controller, T? model, U parameters, object id = null, bool error = true, CancellationToken? token = null, string ipAdress = "")
        {
            ApiResponseModel<int> apiResponse = new ApiResponseModel<int>();
            using CancellationTokenSource timeoutCts = new CancellationTokenSource(_httpTimeout);
            CancellationTokenSource linkedCts = token.HasValue
                ? CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, token.Value)
                : timeoutCts;

            try
            {
                string ipAddress = string.IsNullOrWhiteSpace(ipAdress) ? SettingsManager.Get<string>("IpAddress") : ipAdress;

                HttpClient httpClient = _httpClient;
                string url = id != null ? $"/{id}" : string.Empty;
                string finalUrl = $"http://{ipAddress}/api/{controller}{url}{GetParameters(parameters)}";

                using HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, finalUrl);

                if (model != null)
                {
                    string json = JsonSerializer.Serialize(model);
                    httpRequestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                using HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, linkedCts.Token);

                string content = await httpResponseMessage.Content.ReadAsStringAsync();
                apiResponse.StatusCode = (int)httpResponseMessage.StatusCode;
                apiResponse.IsSuccess = httpResponseMessage.IsSuccessStatusCode;

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    // A non-empty body without '[' is parsed as an integer, so "42" gives 42. An
                    // empty body, or one holding an array such as "[1,2]", gives 1. A body that is
                    // not an integer makes Convert.ToInt32 throw, and the catch reports it through
                    // GetError with the status fields already set.
                    apiResponse.Result = content.Length > 0 && !content.Contains('[') ? Convert.ToInt32(content) : 1;
                }
                else
                {
                    throw new Exception(content);
                }
            }
            catch (Exception ex)
            {
                bool cancelledByCaller = ex is OperationCanceledException && !timeoutCts.IsCancellationRequested;

                if (cancelledByCaller)
                {
                    apiResponse.StatusCode = -1;
                }
                else
                {
                    GetError(apiResponse, context, ex, error);
                }
            }
            finally
            {
                linkedCts?.Dispose();
            }

            return apiResponse;
        }

        /// <summary>
        /// Sends the same request as the integer overload, always to the IpAddress setting, but
        /// deserializes a success body into R. An empty or whitespace body leaves Result as it was
        /// when apiResponse was created.
        /// </summary>
        public static async Task<ApiResponseModel<R>> Post<T, R, U>(Context context, string controller, T? model, U parameters, object id = null, bool error = true, CancellationToken? token = null) where R : new()
        {
            ApiResponseModel<R> apiResponse = new ApiResponseModel<R>();
            using CancellationTokenSource timeoutCts = new CancellationTokenSource(_httpTimeout);
            CancellationTokenSource linkedCts = token.HasValue
                ? CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, token.Value)
                : timeoutCts;

            try
            {
                HttpClient httpClient = _httpClient;
                string ipAddress = SettingsManager.Get<string>("IpAddress");

                string url = id != null ? $"/{id}" : string.Empty;
                string finalUrl = $"http://{ipAddress}/api/{controller}{url}{GetParameters(parameters)}";

                using HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, finalUrl);

                if (model != null)
                {
                    string json = JsonSerializer.Serialize(model);
                    httpRequestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                using HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, linkedCts.Token);

                string content = await httpResponseMessage.Content.ReadAsStringAsync();

                apiResponse.StatusCode = (int)httpResponseMessage.StatusCode;
                apiResponse.IsSuccess = httpResponseMessage.IsSuccessStatusCode;

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        apiResponse.Result = JsonSerializer.Deserialize<R>(content);
                    }
                }
                else
                {
                    throw new Exception(content);
                }
            }
            catch (Exception ex)
            {
                bool cancelledByCaller = ex is OperationCanceledException && !timeoutCts.IsCancellationRequested;

                if (cancelledByCaller)
                {
                    apiResponse.StatusCode = -1;
                }
                else
                {
                    GetError(apiResponse, context, ex, error);
                }
            }
            finally
            {
                linkedCts?.Dispose();
            }

            return apiResponse;
        }

        /// <summary>
        /// Always records the exception message. Only when error is true does it also show the
        /// generic error toast and log the exception under the calling context's class name. With
        /// error false, the caller sees the failure only through IsSuccess and Error.
        /// </summary>
        private static void GetError<T>(ApiResponseModel<T> apiResponse, Context context, Exception ex, bool error) where T : new()
        {
            apiResponse.Error = ex.Message;

            if (error)
            {
                ToastHelper.Show(context, context.GetString(Resource.String.UhException));
                CatchException.LogFile(context.Class.SimpleName, ex);
            }
        }

        /// <summary>
        /// Builds the query string by reflection over the runtime type's public properties, in the
        /// order GetProperties returns them. Null values are skipped, but empty strings are still
        /// sent as key=. For example, new { tablename = "A 1", discountvalue = 2.5m } gives
        /// ?tablename=A%201&amp;discountvalue=2.5, and null parameters give an empty string.
        /// </summary>
        private static string GetParameters<U>(U parameters)
        {
            StringBuilder query = new StringBuilder();

            if (parameters != null)
            {
                query.Append('?');

                PropertyInfo[] properties = parameters.GetType().GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    object propertyValue = property.GetValue(parameters);
                    if (propertyValue != null)
                    {
                        if (property.PropertyType == typeof(decimal))
                        {
                            // A decimal is formatted with the current culture, so a comma
                            // separator is replaced by a dot: 2,5 becomes 2.5. The value is not
                            // escaped.
                            query.Append($"{property.Name}={propertyValue.ToString().Replace(",", ".")}&");
                        }
                        else if (property.PropertyType == typeof(DateTime))
                        {
                            // Only a property declared as DateTime reaches this branch, sent to
                            // minute precision with a literal T between date and time. A DateTime?
                            // property has type Nullable<DateTime>, so it takes the last branch
                            // instead.
                            query.Append($"{property.Name}={((DateTime?)propertyValue)?.ToString("yyyy-MM-ddTHH:mm")}&");
                        }
                        else
                        {
                            // Other values are URL-encoded, so a value containing '&', '=', '+'
                            // or spaces reaches the server as it was.
                            query.Append($"{property.Name}={Uri.EscapeDataString(propertyValue.ToString())}&");
                        }
                    }
                }

                // Drops the final separator. If every value was null, nothing was appended and the
                // result is just "?".
                if (query.ToString().EndsWith('&'))
                {
                    query.Remove(query.Length - 1, 1);
                }
            }

            return query.ToString();
        }
    }
}

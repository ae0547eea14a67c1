/*
 * Sends one table order to the server and returns the HTTP status and response body. OrderAsync
 * wraps the items in a header with fixed document type and payment method, serializes it to JSON
 * and POSTs it over plain HTTP to the Order endpoint at the given address. Any exception is logged
 * and yields (0, ""). The loading dialog shown at the start is hidden in every case.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Java.Net;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.Models;

namespace PelvaNo.WebApiHelpers
{
    public class WebApiHelper
    {
        public async static Task<(int responseCode, string message)> OrderAsync(string ipAddress, Context context, List<OrderContentModel> mOrderItems, string phoneid, int userid, string username, string tablename, int fiscalSituation, bool checkItemsStatus, bool printOrder, int roomID)
        {
            LoadingDialogHelper.Show(context);

            string payload;
            HttpResponseMessage httpResponse;

            try
            {
                var orderHeaderModel = new OrderHeaderModel()
                {
                    PhoneID = phoneid,
                    UserID = userid,
                    Username = username,
                    TableName = tablename,
                    IsTable = true,
                    DocumentType = 1,
                    PaymentMethod = 1,
                    FiscalSituation = fiscalSituation,
                    PrintToFiscal = fiscalSituation,
                    CheckItemsStatus = checkItemsStatus,
                    PrintOrder = printOrder,
                    RoomID = roomID,
                    OrderContent = mOrderItems
                };

                // Serialized with default options, so property names keep their C# casing.
                payload = JsonSerializer.Serialize(orderHeaderModel);

                using (var request = new HttpRequestMessage(HttpMethod.Post, "http://" + ipAddress + "/api/Order/"))
                {
                    request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
                    var client = ApiHelper.Request();
                    using (httpResponse = await client.SendAsync(request))
                    {
                        var httpStatusCode = (int)httpResponse.StatusCode;
                        var output = await httpResponse.Content.ReadAsStringAsync();
                        // Non-success statuses are returned here rather than thrown, so callers
                        // must check responseCode themselves.
                        return (httpStatusCode, output);
                    };
                }
            }
            catch (Exception ex)
            {
                CatchException.LogFile(context.Class.SimpleName, ex);
            }
            finally
            {
                LoadingDialogHelper.Hide();
            }

            // Reached only after an exception, since every completed request returns inside the
            // try; 0 is never a real HTTP status.
            return (0, "");
        }
    }
}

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
        public async static Task<(int responseCode, string message)> OrderAsync(string ipAddress, Context orderPreviewMain, List<OrderContentModel> mOrderItems, string phoneid, int userid, string username, string tablename, int fiscalSituation, bool checkItemsStatus, bool printOrder, int roomID)
        {
            LoadingDialogHelper.Show(orderPreviewMain);

            string payload;
            HttpResponseMessage httpResponseresponse;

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

                payload = JsonSerializer.Serialize(orderHeaderModel);

                using (var request = new HttpRequestMessage(HttpMethod.Post, "http://" + ipAddress + "/api/Order/"))
                {
                    request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
                    var client = ApiHelper.Request();
                    using (httpResponseresponse = await client.SendAsync(request))
                    {
                        var httpStatusCode = (int)httpResponseresponse.StatusCode;
                        var output = await httpResponseresponse.Content.ReadAsStringAsync();
                        return (httpStatusCode, output);
                    };
                }
            }
            catch (Exception ex)
            {
                CatchException.LogFile(orderPreviewMain.Class.SimpleName, ex);
            }
            finally
            {
                LoadingDialogHelper.Hide();
            }

            return (0, "");
        }
    }
}

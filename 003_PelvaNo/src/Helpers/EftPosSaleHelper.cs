/*
 * Runs card payments on a configured terminal and settles payments started by a provider. Execute
 * reads the terminal configuration from the local database, builds the request with
 * ConvertToEftPosModel and sends it through the EFT/POS library on ApiHelper's shared HttpClient.
 * GetPaymentUid fetches a provider payment from the server and passes it to ProviderPaymentAsync,
 * which charges it through Execute, posts the outcome to Ecr/PaymentMethod and offers a retry
 * after a failure. The loading overlay is shown and hidden along this path, and some branches
 * leave it showing for the caller.
 */
using Android.Content;
using Android.Preferences;
using EftPosDataAccess;
using EftPosDataAccess.General;
using Java.Util;
using System.Net.Http.Json;
using System.Text;
using PelvaNo.Classes;
using PelvaNo.Enums;
using PelvaNo.Models;

namespace PelvaNo.Helpers
{
    public class EftPosSaleHelper
    {

        /// <summary>
        /// A terminal is driven only for card payments with a stored config that has an ECR or
        /// EFT protocol set; any other case returns a default response immediately.
        /// </summary>
        public static async Task<EftPosResponseModel> Execute(Context context, int paymentMethod, int eftPosID, decimal amount,
            string documentCode, decimal tableAmount = 0, string tableName = "", string providerUid = "", bool showError= true, string trnSeries = "", decimal netValue = 0)
        {
            EftPosFinalModel eftPos = null;

            try
            {
                // The configuration is looked up before the payment method is checked. A missing
                // row and a non-card method both end in the default response.
                var eftPosConfig = await DatabaseHelper.dbAsync().Table<PdaEftPosModel>().FirstOrDefaultAsync(x => x.EftPosID == eftPosID);

                if (paymentMethod == (int)PaymentMethodEnum.Card && eftPosConfig != null)
                {
                    if (eftPosConfig.EcrProtocol != EcrProtocol.NONE || eftPosConfig.EftPosProtocol != EftPosProtocolEnum.NONE)
                    {
                        bool partialPayment = tableName == "@";

                        // For these two terminal setups, a partial payment (table name "@") is
                        // reported as successful without contacting the terminal.
                        if (eftPosConfig.EcrProtocol == EcrProtocol.TURBO_POS && partialPayment)
                        {
                            return new EftPosResponseModel(true);
                        }
                        else if (eftPosConfig.EcrProtocol == EcrProtocol.BANKING_SYSTEM_3 && partialPayment && eftPosConfig.PaymentType == 2)
                        {
                            return new EftPosResponseModel(true);
                        }
                        else
                        {

                            LoadingDialogHelper.Show(context);
                            var eftPosHelper = new EftPosHelper();
                            string ipAddress = SettingsManager.Get<string>("IpAddress", "");
                            eftPos = ConvertToEftPosModel.Execute(eftPosConfig, amount, documentCode, "",
                                tableName, tableAmount, ipAddress, providerUid, trnSeries, netValue);

                            var response = await eftPosHelper.Sale(eftPos, ApiHelper.Request());

                            // The overlay is hidden here only for a partial payment. For a full
                            // payment it stays up and the caller hides it.
                            if (partialPayment) LoadingDialogHelper.Hide();

                            return response;
                        }
                        
                    }
                }

                return new EftPosResponseModel();
            }
            catch(Exception ex)
            {
                // eftPos is still null if the exception came before the model was built, for
                // example during the database lookup; then there is no signature to cancel.
                if (eftPos != null)
                {
                    // The exception message travels with the signature cancellation, before the
                    // overlay is hidden and the error response returned.
                    eftPos.CancellationMessage = ex.Message;
                    new EftPosHelper().CancelSignature(eftPos, ApiHelper.Request());
                }
                LoadingDialogHelper.Hide();

                if(showError) QuestionDialogHelper.Show(context, context.GetString(Resource.String.Error), ex.Message, context.GetString(Resource.String.Ok),  null, null, null, null, null, DialogFlag.Empty, decimal.Zero, null);

                return new EftPosResponseModel(ex.Message);
            }
        }

        /// <summary>
        /// Fetches the payment for paymentUid from Ecr/TablePayment/{paymentUid}, with no query
        /// string. Only a success with a non-blank ProviderUid is charged; anything else closes the
        /// overlay and shows the check-the-log error.
        /// </summary>
        public static async Task GetPaymentUid(Context context, string paymentUid, int eftPosID)
        {

            ProviderPaymentUidModel paymentUidInfo = new ProviderPaymentUidModel();

            LoadingDialogHelper.Show(context);
            ApiResponseModel<ProviderPaymentUidModel> response = await ApiHelper.Get<ProviderPaymentUidModel, object>(context, "Ecr/TablePayment", null, paymentUid);

            if (response.IsSuccess && !string.IsNullOrWhiteSpace(response.Result.ProviderUid))
            {
                paymentUidInfo = response.Result;
                paymentUidInfo.EftPosID = eftPosID;
                await ProviderPaymentAsync(context, paymentUidInfo);
            }
            else
            {
                LoadingDialogHelper.Hide();
                QuestionDialogHelper.Show(context, context.GetString(Resource.String.Error), context.GetString(Resource.String.ErrorCheckLog),
                    context.GetString(Resource.String.Ok), null, null, null, null, null, DialogFlag.Empty, decimal.Zero, null);
            }
        }

        /// <summary>
        /// Charges a provider payment as document code 11.1 with an empty table name, so the
        /// partial-payment shortcuts in Execute never apply. showError is off because failures are
        /// shown here instead.
        /// </summary>
        private static async Task ProviderPaymentAsync(Context context, ProviderPaymentUidModel providerPaymentInfo)
        {
            try
            {
                LoadingDialogHelper.Show(context);

                EftPosResponseModel eftPosResponseModel = await Execute(context, (int)PaymentMethodEnum.Card, providerPaymentInfo.EftPosID, providerPaymentInfo.Amount, "11.1", 0, "", providerPaymentInfo.ProviderUid,false,"",providerPaymentInfo.NetValue);
                
                if (!eftPosResponseModel.Status)
                {
                    // The dialog returns at once, so the finally block hides the overlay before
                    // the user chooses, and each button then shows and hides its own. Cancel posts
                    // payment method 1 with empty terminal fields; Try again runs the whole charge
                    // once more.
                    QuestionDialogHelper.Show(context, context.GetString(Resource.String.Error), eftPosResponseModel.Error, context.GetString(Resource.String.Cancel), context.GetString(Resource.String.TryAgain), null,
                        async (s, e) =>
                        {
                            LoadingDialogHelper.Show(context);
                            ProviderPaymentModel model = new ProviderPaymentModel(paymentMethod: 1, providerPaymentInfo.ProviderUid, "", "", 0, null);
                            await ApiHelper.Post<object, object>(context, "Ecr/PaymentMethod", model, null);
                            LoadingDialogHelper.Hide();
                            return;
                        },
                        async (s, e) =>
                        {
                            await ProviderPaymentAsync(context, providerPaymentInfo);
                            return;
                        }
                        , null, DialogFlag.Empty, decimal.Zero, null);

                    return;
                    
                }
                else
                {
                    // On success, the terminal's uid, result and provider signature are posted
                    // with payment method 2.
                    ProviderPaymentModel model = new ProviderPaymentModel(paymentMethod: 2, providerPaymentInfo.ProviderUid, eftPosResponseModel.EftPosUid, eftPosResponseModel.EftPosResult, 0, eftPosResponseModel.ProviderSignature);
                    await ApiHelper.Post<object, object>(context, "Ecr/PaymentMethod", model, null);
                }
            }
            finally
            {
                LoadingDialogHelper.Hide();
            }
            
        }

    }
}

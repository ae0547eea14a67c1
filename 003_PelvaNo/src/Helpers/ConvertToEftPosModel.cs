/*
 * Builds the request model the EFT/POS library takes for one sale by combining a stored terminal
 * configuration with the values of that sale.
 */
using EftPosDataAccess.General;
using PelvaNo.Models;

namespace PelvaNo.Helpers
{
    public class ConvertToEftPosModel
    {
        /// <summary>
        /// Terminal, ECR, credential, provider and fiscal identity fields are copied one to one
        /// from model. Amounts, table, document code, server address, provider uid, series and net
        /// value come from the arguments, and any argument left out takes its default of empty
        /// string or zero. model must not be null, because its properties are read directly.
        /// </summary>
        public static EftPosFinalModel Execute(PdaEftPosModel model, decimal amount, string documentCode,
            string webEcrCode = "", string tableName = "", decimal tableAmount = 0, string ipAddress = "", string providerUid = "", string trnSeries = "", decimal netValue = 0)
        {
            EftPosFinalModel eftpos = new EftPosFinalModel
            {
                EftPosID = model.EftPosID,
                Description = model.Description,
                PaymentType = model.PaymentType,

                EftPosProtocol = model.EftPosProtocol,
                EftPosIP = model.EftPosIP,
                EftPosPort = model.EftPosPort,
                EftPosTid = model.EftPosTid,
                EftPosUniqueID = model.EftPosUniqueID,
                EftPosApiKey = model.EftPosApiKey,
                EftPosRetryCount = model.EftPosRetryCount,
                EftPosRetryDelay = model.EftPosRetryDelay,
                EftPosNspCode = model.EftPosNspCode,

                EcrProtocol = model.EcrProtocol,
                EcrIP = model.EcrIP,
                EcrPort = model.EcrPort,
                EcrID = model.EcrID,
                EcrSessionKey = model.EcrSessionKey,
                EftPosUsername = model.EftPosUsername,
                EftPosPassword = model.EftPosPassword,
                EftPosTimeOut = model.EftPosTimeOut,
                EcrTimeOut = model.EcrTimeOut,
                ProviderToken = model.ProviderToken,
                VatNumber = model.VatNumber,
                Branch = model.Branch,
                TerminalID = model.TerminalID,

                Amount = amount,
                TableAmount = tableAmount,
                TableName = tableName,
                WebEcrCode = webEcrCode,
                DocumentCode = documentCode,
                IpAddress = ipAddress,
                ProviderUid = providerUid,
                TrnSeries = trnSeries,
                NetValue = netValue
            };

            return eftpos;
        }
    }
}

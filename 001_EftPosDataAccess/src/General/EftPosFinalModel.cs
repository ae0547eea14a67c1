/*
 * Carries one terminal and register setup together with the current sale's amounts and the results
 * and signatures written back during processing. EftPosHelper passes a single instance through
 * every handler step and chooses the handlers from EcrProtocol and EftPosProtocol.
 */
namespace EftPosDataAccess.General
{
    public class EftPosFinalModel
    {
        public int EftPosID { get; set; }
        public string Description { get; set; }
        public int EftPosProtocol { get; set; }
        public string EftPosIP { get; set; }
        public int EftPosPort { get; set; }
        public string EftPosTid { get; set; }
        public string EftPosUniqueID { get; set; }
        public string EftPosApiKey { get; set; }
        public int EftPosRetryCount { get; set; }
        public int EftPosRetryDelay { get; set; }
        public int EftPosNspCode { get; set; }
        public int EcrProtocol { get; set; }
        public string EcrIP { get; set; }
        public int EcrPort { get; set; }
        public string EcrID { get; set; }
        public string EcrSessionKey { get; set; }
        public string EftPosUsername { get; set; }
        public string EftPosPassword { get; set; }
        public int EftPosTimeOut { get; set; }
        public int EcrTimeOut { get; set; }
        public string ProviderToken { get; set; }
        public string VatNumber { get; set; }
        public int Branch { get; set; }
        public int TerminalID { get; set; }
        public string EftPosResult { get; set; }
        public string EftPosSignature { get; set; }
        public decimal Amount { get; set; }
        public decimal TableAmount { get; set; }
        public decimal Tips { get; set; }
        public string Token { get; set; }
        public string WebEcrCode { get; set; }
        public string TableName { get; set; }
        public string IpAddress { get; set; }
        public string ProviderData { get; set; }
        public string ProviderSignature { get; set; }
        public string ProviderSignatureBase64 { get; set; }
        public string ProviderId { get; set; }
        public string TrnSeries { get; set; }
        public decimal NetValue { get; set; }
        public string ProviderUid { get; set; }
        public string ProviderDateTime { get; set; }
        public int PaymentType { get; set; } = 1;
        public string CancellationMessage { get; set; }

        /// <summary>
        /// Each new instance gets its own distinct GUID here. Sale skips the terminal step if this
        /// is made blank, and the helper sets ProviderFlag only when it is exactly empty.
        /// </summary>
        public string EftPosUid { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// The receipt number and document code start as fixed defaults that apply whenever a
        /// caller does not overwrite them.
        /// </summary>
        public string ReceiptNumber { get; set; } = "ALP00001";
        public string DocumentCode { get; set; } = "231";
        /// <summary>
        /// This starts as an empty list, so terminals can be added without a null check.
        /// </summary>
        public List<EftPosTerminalModel> EftPosTerminals { get; set; } = new List<EftPosTerminalModel>();
    }
}

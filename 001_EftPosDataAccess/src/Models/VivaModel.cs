/*
 * Shapes for a card terminal service: a terminal list entry, a sale request and the sale result.
 * Request amounts are integers and the currency is a string code. The response makes nearly every
 * value nullable, yet gives most of them non-null starting values.
 */
namespace EftPosDataAccess.Models
{
    public class VivaWalletAllTerminalModel
    {
        public int statusId { get; set; }
        public string terminalId { get; set; }
        public string virtualTerminalId { get; set; }
    }

    // ---- Transaction Request Model
    public class VivaWalletRequestModel
    {
        public string sessionId { get; set; }
        public string terminalId { get; set; }
        public string cashRegisterId { get; set; }
        public int amount { get; set; }
        /// <summary>
        /// The currency here is the string "978", the ISO 4217 euro code, unlike the int code in
        /// the web model.
        /// </summary>
        public string currencyCode { get; set; } = "978";
        public string merchantReference { get; set; }
        public string customerTrns { get; set; }
        public bool preauth { get; set; }
        /// <summary>
        /// Receipt and result display default to true and the provider id to 800. preauth and the
        /// preload fields stay false or zero unless set.
        /// </summary>
        public bool showTransactionResult { get; set; } = true;
        public bool showReceipt { get; set; } = true;
        public int maxInstalments { get; set; }
        public int tipAmount { get; set; }
        public string saleToAcquirerData { get; set; }
        public string aadeProviderSignatureData { get; set; }
        public string aadeProviderSignature { get; set; }
        public string aadeProviderId { get; set; } = "800";
        public bool aadePreloaded { get; set; }
        public int aadePreloadedDuration { get; set; }
    }

    // ---- Transaction Response Model
    public class VivaWalletResponseModel
    {
        /// <summary>
        /// These flags have no starting value, so success is null unless set; compare with == true
        /// rather than reading .Value.
        /// </summary>
        public bool? showReceipt { get; set; }
        public bool? showTransactionResult { get; set; }
        public bool? success { get; set; }
        public int? eventId { get; set; }
        public bool? abortOperation { get; set; }
        public object abortAckTime { get; set; }
        public bool? abortSuccess { get; set; }
        public object loyaltyInfo { get; set; }
        public string verificationMethod { get; set; }
        public bool? preauth { get; set; }
        public object dccDetails { get; set; }
        public object surchargeAmount { get; set; }
        /// <summary>
        /// Strings start empty and numbers start at 0, so on a freshly created response they read
        /// as empty or zero rather than null.
        /// </summary>
        public string sessionId { get; set; } = "";
        public string terminalId { get; set; } = "";
        public string cashRegisterId { get; set; } = "";
        public int? amount { get; set; } = 0;
        public string currencyCode { get; set; } = "";
        public string merchantReference { get; set; } = "";
        public string customerTrns { get; set; } = "";
        public int? tipAmount { get; set; } = 0;
        public string authorizationId { get; set; } = "";
        public string transactionId { get; set; } = "";
        public int? transactionTypeId { get; set; } = 0;
        public long? retrievalReferenceNumber { get; set; } = 0;
        public string panEntryMode { get; set; } = "";
        public string applicationLabel { get; set; } = "";
        public string aid { get; set; } = "";
        public string primaryAccountNumberMasked { get; set; } = "";
        /// <summary>
        /// The default is the local time when the object is built, so a response that never sets
        /// this field reports its construction time, not the transaction's.
        /// </summary>
        public DateTime? transactionDateTime { get; set; } = DateTime.Now;
        public string tid { get; set; } = "";
        public string shortOrderCode { get; set; } = "";
        public int? installments { get; set; } = 0;
        public string message { get; set; } = "";
        public int? referenceNumber { get; set; } = 0;
        public string orderCode { get; set; } = "";
        public string aadeTransactionId { get; set; } = "";
        public string aadeResultCommand { get; set; } = "";
    }
}

/*
 * Shapes the JSON exchanged with a web terminal service: terminal lists, paged pending
 * transactions, a transaction request with optional token and provider data, and the transaction
 * response. Amount fields are whole integers, so decimal amounts must be converted before going
 * in.
 */
using System.Text.Json.Serialization;

namespace EftPosDataAccess.Models
{
    // ---- All terminal Model
    public class CommonWebAllTerminalModel
    {
        public int count { get; set; }
        public List<CommonWebTerminalModel> results { get; set; } = new List<CommonWebTerminalModel>();
    }
    public class CommonWebTerminalModel
    {
        public string Id { get; set; }
        public string TerminalID { get; set; }
        public string Merchant { get; set; }
        public string Acquirer { get; set; }
    }

    // ---- Get pendings Model
    public class CommonWebPendingsModel
    {
        public int count { get; set; }
        /// <summary>
        /// next is held as text and count as a total. results defaults to an empty list, so
        /// iteration works when it is never assigned.
        /// </summary>
        public string next { get; set; }
        public List<CommonWebResponseModel> results { get; set; } = new List<CommonWebResponseModel>();
    }

    // ---- Transaction Request Model
    public class CommonWebRequestModel
    {
        public int TxnType { get; set; }
        public int Amount { get; set; }
        public int TipAmount { get; set; }
        /// <summary>
        /// 978 is the ISO 4217 numeric code for the euro, and it is sent unless changed.
        /// </summary>
        public int CurrencyCode { get; set; } = 978;
        public string CustomerReference { get; set; }
        public int Timeout { get; set; }
        /// <summary>
        /// WhenWritingNull drops this property only if it is null. Both nested objects start as new
        /// instances, so they are written, with their null inner fields, unless a caller sets them
        /// to null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public CommonWebTokenData EcrTokenData { get; set; } = new();
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public CommonWebProviderData ProviderData { get; set; } = new();
        public bool PreloadTransaction { get; set; }
        public int PreloadExpiration { get; set; }
    }
    public class CommonWebTokenData
    {
        public string AmountCommand { get; set; }
    }
    public class CommonWebProviderData
    {
        public string Uid { get; set; }
        public string Mark { get; set; }
        public string SignatureTimestamp { get; set; }
        public int NetAmount { get; set; }
        public int VatAmount { get; set; }
        public int TotalAmount { get; set; }
        /// <summary>
        /// ProviderId is an int here, while EftPosFinalModel.ProviderId is a string.
        /// </summary>
        public int ProviderId { get; set; }
        public string Signature { get; set; }
    }

    // ---- Transaction Response Model
    public class CommonWebResponseModel
    {
        public string Id { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Result is the code that CommonWebError.Get turns into a message.
        /// </summary>
        public int Result { get; set; }
        public int TxnType { get; set; }
        public int Amount { get; set; }
        public int TipAmount { get; set; }
        public int CurrencyCode { get; set; }
        public int Instalments { get; set; }
        public string CustomerReference { get; set; }
        public string Terminal { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhone { get; set; }
        /// <summary>
        /// InitialTransaction is untyped, so its content stays as whatever object the deserializer
        /// produces.
        /// </summary>
        public object InitialTransaction { get; set; }
        public string TransactionId { get; set; }
        public string ResultCommand { get; set; }
    }
}

/*
 * Request and response shapes for a signature provider, with their lower-case property names kept
 * as they are. The resend request and the two signature requests carry plain values. The signature
 * response nests a response object that holds the signatures and an error block.
 */
namespace EftPosDataAccess.Models
{
    public class BratnetResendRequestModel
    {
        public string uid { get; set; }
        public string transactionId { get; set; }
        public string hSignature { get; set; }
        public decimal tipAmount { get; set; }

        public BratnetResendRequestModel(string uid, string transactionId, string hSignature, decimal tipAmount)
        {
            this.uid = uid;
            this.transactionId = transactionId;
            this.hSignature = hSignature;
            this.tipAmount = tipAmount;
        }
    }

    public class BratnetSignature2RequestModel
    {
        public string uid { get; set; }
        /// <summary>
        /// NspCode is a string here, while EftPosFinalModel.EftPosNspCode is an int, so a value
        /// taken from it needs conversion.
        /// </summary>
        public string tidNsp { get; set; }
        public decimal payAmount { get; set; }
        public string NspCode { get; set; }

    }
    public class BratnetSignatureRequestModel
    {
        public string externalSystemId { get; set; }
        public string issuerVatNumber { get; set; }
        /// <summary>
        /// The issue date and time are plain strings, so their format is set entirely by whoever
        /// fills them.
        /// </summary>
        public string invoiceIssueDate { get; set; }
        public string invoiceIssueTime { get; set; }
        public int companyBranch { get; set; }
        public string invoiceType { get; set; }
        public string invoiceSeries { get; set; }
        public decimal netValue { get; set; }
        public decimal vatAmount { get; set; }
        public decimal totalValue { get; set; }
        public decimal paymentAmount { get; set; }
        public string terminalId { get; set; }
        public string nspCode { get; set; }

    }
    public class BratnetSignatureResponseModel
    {
        /// <summary>
        /// The nested response and its error block start as new objects, so on a freshly created
        /// response a chain such as response.paroxosError.code reads 0 instead of throwing.
        /// </summary>
        public BratnetSignatureResponse response { get; set; } = new();
        public string userRequestID { get; set; }
        public string version { get; set; }
    }
    public class BratnetSignatureResponse
    {
        public string tempUid { get; set; }
        public string bSignature { get; set; }
        public string hSignature { get; set; }
        public string signatureMessage { get; set; }
        public BratnetParoxosError paroxosError { get; set; } = new();

    }
    public class BratnetParoxosError
    {
        public int code { get; set; }
        public string description { get; set; }
        public string details { get; set; }
    }
}

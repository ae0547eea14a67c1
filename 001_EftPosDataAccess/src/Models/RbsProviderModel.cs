/*
 * Request and response shapes for a provider token call. The request carries a VAT number, an
 * invoice guid and payment methods. The response carries a status, a token and nested JSON data
 * holding errors and a light invoice record with per-payment signature entries.
 */
using System.Collections.Generic;

namespace EftPosDataAccess.Models
{
    public class RbsProviderRequestTokenModel
    {
        /// <summary>
        /// Requests burn unused tokens by default unless a caller turns this off.
        /// </summary>
        public bool BurnUnUsedTokens { get; set; } = true;
        public string VatNumber { get; set; }
        public string InvoiceGuid { get; set; }
        public List<RbsProviderPaymentMethod> PaymentMethods { get; set; } = new List<RbsProviderPaymentMethod>();
    }
    public class RbsProviderPaymentMethod
    {
        /// <summary>
        /// Each payment method starts with PaymentId 7, PaymentStatus 1 and ToWebEcr true, so a
        /// caller sets these only when it needs other values.
        /// </summary>
        public int PaymentId { get; set; } = 7;
        public string PayGuid { get; set; }
        public int PaymentStatus { get; set; } = 1;
        public int AcquirerId { get; set; }
        public decimal Amount { get; set; }
        public decimal Net { get; set; }
        public decimal Vat { get; set; }
        public bool ToWebEcr { get; set; } = true;
        public string TidNsp { get; set; }
        public bool AltSignature { get; set; }
    }

    public class RbsProviderResponseTokenModel
    {
        public int extCode { get; set; }
        public string statusDescription { get; set; }
        public string message { get; set; }
        public string extraData { get; set; }
        public string token { get; set; }
        /// <summary>
        /// Nested objects and lists start as new instances, so a chain such as
        /// jsonData.dataLite.paySigs on a freshly created response yields an empty list rather than
        /// a null error.
        /// </summary>
        public RbsProviderJsonData jsonData { get; set; } = new RbsProviderJsonData();
    }

    public class RbsProviderMatException
    {
        public List<RbsProviderError> errors { get; set; } = new List<RbsProviderError>();
    }

    public class RbsProviderDataLite
    {
        public string guid { get; set; }
        public string mark { get; set; }
        public string invoiceUid { get; set; }
        public string authCode { get; set; }
        public string authCodeMat { get; set; }
        public int paymentStatus { get; set; }
        public string qrCode { get; set; }
        public List<RbsPaySig> paySigs { get; set; } = new List<RbsPaySig>();
    }

    public class RbsProviderJsonData
    {
        public string invRaw { get; set; }
        public RbsProviderMatException matException { get; set; } = new RbsProviderMatException();
        public RbsProviderDataLite dataLite { get; set; } = new RbsProviderDataLite();
    }

    public class RbsProviderError
    {
        public string code { get; set; }
        public string message { get; set; }
        public List<string> fields { get; set; } = new List<string>();
    }

    public class RbsPaySig
    {
        public string payGuid { get; set; }
        public int paymentStatus { get; set; }
        public string data { get; set; }
        public string signature { get; set; }
        /// <summary>
        /// erpPayGuid is untyped, so it holds whatever the deserializer produces.
        /// </summary>
        public object erpPayGuid { get; set; }
    }
}

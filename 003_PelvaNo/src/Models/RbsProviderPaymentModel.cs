/*
 * Data holder for a payment method code, a Guid and optional EFT POS id and result strings.
 */
namespace PelvaNo.Models
{
    public class RbsProviderPaymentModel
    {
        /// <summary>
        /// When omitted, EftPosUid and EftPosResult default to empty strings, whereas the
        /// parameterless constructor leaves every string null.
        /// </summary>
        public RbsProviderPaymentModel(int paymentMethod, string guid, string eftPosUid = "", string eftPosResult = "")
        {
            PaymentMethod = paymentMethod;
            Guid = guid;
            EftPosUid = eftPosUid;
            EftPosResult = eftPosResult;
        }

        public RbsProviderPaymentModel()
        {
        }

        public int PaymentMethod	 { get; set; }
        public string Guid { get; set; }
        public string EftPosUid { get; set; }
        public string EftPosResult { get; set; }
    }
}

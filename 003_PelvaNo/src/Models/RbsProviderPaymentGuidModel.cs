/*
 * Data holder that pairs a transaction and table name with amount, original amount, a Guid string
 * and an EFT POS id.
 */
namespace PelvaNo.Models
{
    public class RbsProviderPaymentGuidModel
    {
        public string TrnName { get; set; }
        public string TableName { get; set; }
        public decimal Amount { get; set; }
        public decimal OriginalAmount { get; set; }
        public string Guid { get; set; }
        public int EftPosID { get; set; }
    }
}

/*
 * Describes one pending transaction gathered during Resend, with overloads for just the ids or for
 * the full set of found details.
 */
namespace EftPosDataAccess.General
{
    public class EftPosResendModel
    {
        public EftPosResendModel()
        {

        }
        /// <summary>
        /// Property initializers run before this body, so omitting providerSignature stores null
        /// over the empty-string default; only the parameterless constructor keeps that default.
        /// providerUid comes before providerSignature here but after it in the full constructor, so
        /// positional arguments differ between the two.
        /// </summary>
        public EftPosResendModel(string eftPosUid,string providerUid = null,string providerSignature = null)
        {
            this.EftPosUid = eftPosUid;
            this.ProviderUid = providerUid;
            this.ProviderSignature = providerSignature;
        }
        //  Full Constructor For Find 
        public EftPosResendModel(string eftPosUid, string eftPosResult, string amount, string documentCode, string eftPosID, string transactionType,
            string tid,string providerSignature=null,string providerUid=null)
        {
            this.EftPosUid = eftPosUid;
            this.EftPosResult = eftPosResult;
            this.Amount = amount;
            this.DocumentCode = documentCode;
            this.EftPosID = eftPosID;
            this.TransactionType = transactionType;
            this.Tid = tid;
            this.ProviderSignature = providerSignature;
            this.ProviderUid = providerUid;
        }
        public string EftPosUid { get; set; }
        public string EftPosResult { get; set; }
        public string DocumentCode { get; set; }
        /// <summary>
        /// Amount is kept as text here, unlike the decimal Amount of EftPosFinalModel.
        /// </summary>
        public string Amount { get; set; }
        public string Tid { get; set; }
        public string EftPosID { get; set; }
        public string TransactionType { get; set; }
        public string ProviderSignature { get; set; } = "";
        public string ProviderUid { get; set; }
    }
}

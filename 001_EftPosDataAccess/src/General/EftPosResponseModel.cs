/*
 * Holds the result returned from a sale. Status starts true, and only the error constructor sets
 * it false along with the Error text; the flag constructor sets ProviderFlag alone.
 */
namespace EftPosDataAccess.General
{
    public class EftPosResponseModel
    {
        public bool Status { get; set; } = true;
        public string EftPosUid { get; set; }
        public string EftPosResult { get; set; }
        public bool ProviderFlag { get; set; }
        public string ProviderSignature { get; set; }
        public string Error { get; set; }
        public EftPosResponseModel(bool providerFlag)
        {
            ProviderFlag = providerFlag;
        }
        public EftPosResponseModel(string error)
        {
            this.Status = false;
            this.Error = error;
        }
        public EftPosResponseModel()
        {

        }
    }
}

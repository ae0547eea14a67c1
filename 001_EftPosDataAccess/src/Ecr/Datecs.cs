using EftPosDataAccess.Errors;
using EftPosDataAccess.General;
using System.Globalization;

namespace EftPosDataAccess.Ecr
{
    /// <summary>
    /// Datecs register that signs card payments itself (provider mode). Raw TCP to EcrIP:EcrPort as
    /// RbsCashier, one command per connection, fields split by '/'; the first field of a reply is
    /// 0 for success or a decimal code of the Datecs table.
    /// </summary>
    public class Datecs : IEcrHandler
    {
        #region RequestMethods

        public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            await EcrTcp.CheckTable(item, async () => Convert.ToDecimal((await Request(item, "T/" + item.TableName))[1], CultureInfo.InvariantCulture));

            // The reply carries the signed data "uid;mark;timestamp", the signature in hex and the
            // provider id the register signs under.
            var amount = item.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            var net = item.NetValue.ToString("0.00", CultureInfo.InvariantCulture);
            var result = await Request(item, $"S/{item.EftPosUid}/{amount}/{net}/{item.DocumentCode}/{item.EftPosTid}");

            item.ProviderDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            item.ProviderData = result[1];
            item.ProviderSignature = result[2];
            item.ProviderSignatureBase64 = Convert.ToBase64String(Convert.FromHexString(result[2]));
            item.ProviderId = result[3];
        }

        public async Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            // Each signed payment still unpaid comes as "uid:amount:documentCode".
            foreach (var payment in (await Request(item, "P")).Skip(1).Where(x => x.Contains(':')))
            {
                var fields = payment.Split(':');
                pendingTokens.Add(new EftPosResendModel(fields[0], null, fields[1], fields[2], item.EftPosID.ToString(), null, item.EftPosTid));
            }
        }

        public async Task CloseTokensRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            foreach (var payment in pendingTokens.Where(x => !string.IsNullOrWhiteSpace(x.EftPosResult)))
            {
                await Request(item, "U/" + payment.EftPosUid + "/" + payment.EftPosResult);
            }
        }

        public async Task CancelSignature(EftPosFinalModel item, HttpClient httpClient)
        {
            await Request(item, "C/" + item.EftPosUid);
        }

        private async Task<string[]> Request(EftPosFinalModel item, string message)
        {
            var result = (await EcrTcp.Request(item, message)).Split('/');

            if (!int.TryParse(result[0], out var error))
            {
                throw new Exception("Η ταμειακή μηχανή δεν ανταποκρίθηκε!");
            }
            if (error != 0)
            {
                throw new Exception(DatecsError.Get(error));
            }
            return result;
        }

        #endregion
    }
}

using EftPosDataAccess.Errors;
using EftPosDataAccess.General;
using System.Globalization;

namespace EftPosDataAccess.Ecr
{
    /// <summary>
    /// RBS register that issues EFT-POS tokens (token mode). Like RbsCashier it talks raw TCP to
    /// EcrIP:EcrPort, one command per connection, fields split by '/'; a reply starting "00" is
    /// success, any other first field is a hex code of the Adime table.
    /// </summary>
    public class RbsAdime : IEcrHandler
    {
        #region RequestMethods

        public async Task IdFinderRequest(EftPosFinalModel item)
        {
            item.EcrID = (await Request(item, "&/ID")).Split('/')[1];
        }

        public async Task PairRequest(EftPosFinalModel item)
        {
            // The session key follows the status field whole, e.g. "ECR0110K/R{EcrID}/K1:{pairingId}:{pairingKey}".
            var result = await Request(item, "&/PAIR/" + item.EftPosTid);
            item.EcrSessionKey = result.Substring(result.IndexOf('/') + 1);
        }

        public async Task DeleteRequest(EftPosFinalModel item)
        {
            await Request(item, "&/UNPAIR/" + item.EftPosTid);
            item.EcrSessionKey = "";
        }

        public async Task SaleRequest(EftPosFinalModel item, HttpClient httpClient)
        {
            await EcrTcp.CheckTable(item, async () => Convert.ToDecimal((await Request(item, "&/TABLE/" + item.TableName)).Split('/')[1], CultureInfo.InvariantCulture));

            // The token is issued for this uid, amount and document type and signed with the
            // terminal's session key; the terminal sale sends it on.
            var result = await Request(item, $"&/TOKEN/{item.EftPosUid}/{item.Amount.ToString("0.00", CultureInfo.InvariantCulture)}/{item.DocumentCode}/{item.EftPosTid}");
            item.Token = result.Substring(result.IndexOf('/') + 1);
        }

        public async Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            // Each open token comes as "uid:amount:documentCode" after the status field.
            foreach (var token in (await Request(item, "&/PENDING")).Split('/').Skip(1).Where(x => x.Contains(':')))
            {
                var fields = token.Split(':');
                pendingTokens.Add(new EftPosResendModel(fields[0], null, fields[1], fields[2], item.EftPosID.ToString(), null, item.EftPosTid));
            }
        }

        public async Task CloseTokensRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens)
        {
            // Tokens without a terminal result stay open for a later resend.
            foreach (var token in pendingTokens.Where(x => !string.IsNullOrWhiteSpace(x.EftPosResult)))
            {
                await Request(item, "&/CLOSE/" + token.EftPosUid + "/" + token.EftPosResult);
            }
        }

        public async Task CancelSignature(EftPosFinalModel item, HttpClient httpClient)
        {
            await Request(item, "&/VOID/" + item.EftPosUid);
        }

        private async Task<string> Request(EftPosFinalModel item, string message)
        {
            var result = await EcrTcp.Request(item, message);
            if (!result.StartsWith("00"))
            {
                throw new Exception(RbsAdimeError.Get(Convert.ToInt32(result.Split('/').FirstOrDefault().Trim(), 16)));
            }
            return result;
        }

        #endregion
    }
}

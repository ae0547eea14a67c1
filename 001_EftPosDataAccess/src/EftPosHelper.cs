/*
 * Drives a payment terminal and a cash register link through terminal lookup, pairing, sale,
 * resend, delete and signature cancel. Each public method builds a fresh pair of handlers from the
 * item's EcrProtocol and EftPosProtocol numbers, then awaits register and terminal handler calls
 * in a fixed order. The same EftPosFinalModel instance goes to every call, so fields one handler
 * writes into it are what the next handler, and the returned result, read. Resend also threads one
 * shared list of pending entries through up to three handler calls.
 */
using EftPosDataAccess.Ecr;
using EftPosDataAccess.EftPos;
using EftPosDataAccess.General;

namespace EftPosDataAccess
{
    public class EftPosHelper
    {
        public async Task<EftPosFinalModel> TerminalFinder(EftPosFinalModel item, HttpClient httpClient)
        {
            // Either handler is null when its protocol number has no case (0: none), and that side
            // is skipped.
            var handler = GetHandler(item);
            if (handler.ecrHandler != null)
                await handler.ecrHandler.IdFinderRequest(item);
            if (handler.eftPosHandler != null)
                await handler.eftPosHandler.IdFinderRequest(item, httpClient);
            // Return data
            return item;
        }
        /// <summary>
        /// The order is terminal init, then optional register pairing, then terminal pairing.
        /// Passing ecrPairing false skips only the middle step, and a null handler skips its own
        /// steps.
        /// </summary>
        public async Task<EftPosFinalModel> Pair(EftPosFinalModel item, HttpClient httpClient, bool ecrPairing = true)
        {
            var handler = GetHandler(item);
            if (handler.eftPosHandler != null)
                await handler.eftPosHandler.InitRequest(item, httpClient);
            if (ecrPairing && handler.ecrHandler != null)
                await handler.ecrHandler.PairRequest(item);
            if (handler.eftPosHandler != null)
                await handler.eftPosHandler.PairRequest(item, httpClient);

            return item;
        }
        public async Task Delete(EftPosFinalModel item, HttpClient httpClient)
        {
            var handler = GetHandler(item);
            await handler.ecrHandler.DeleteRequest(item);
        }
        public async Task<EftPosResponseModel> Sale(EftPosFinalModel item, HttpClient httpClient)
        {
            var handler = GetHandler(item);
            // Register protocol 0 (no register, terminal only) has no ECR handler.
            if (handler.ecrHandler != null)
                await handler.ecrHandler.SaleRequest(item, httpClient);
            // The terminal step runs only when a terminal protocol is set and the item still
            // carries a non-blank EftPosUid. A new model gets a fresh GUID there by default, so it
            // is blank only if something cleared it.
            if (item.EftPosProtocol != EftPosProtocolEnum.NONE && !String.IsNullOrWhiteSpace(item.EftPosUid))
                await handler.eftPosHandler.SaleRequest(item, httpClient);

            // Status is always true here. ProviderFlag is true only when EftPosUid is exactly
            // empty and EcrProtocol is BANKING_SYSTEM_3 or 5, and a null EftPosUid leaves it
            // false. ProviderSignature joins signature and time with a pipe: for example S and T
            // give S|T, and two nulls give just |.
            return new EftPosResponseModel
            {
                Status = true,
                EftPosUid = item.EftPosUid,
                EftPosResult = item.EftPosResult,
                ProviderFlag = (item.EcrProtocol == EcrProtocol.BANKING_SYSTEM_3 && item.EftPosUid == "") || (item.EcrProtocol == 5 && item.EftPosUid == ""),
                ProviderSignature = item.ProviderSignature + "|" + item.ProviderDateTime
            };
        }
        public async Task<List<EftPosResendModel>> Resend(EftPosFinalModel item, HttpClient httpClient)
        {
            var handler = GetHandler(item);
            // One list is filled by the register step, extended by the terminal step when a
            // terminal protocol is set, then handed to CloseTokensRequest. The return keeps only
            // entries with a non-blank EftPosResult, so three entries with one blank result return
            // two.
            List<EftPosResendModel> pendingTokens = new List<EftPosResendModel>();
            await handler.ecrHandler.ResendRequest(item, httpClient, pendingTokens);
            if (item.EftPosProtocol != EftPosProtocolEnum.NONE)
                await handler.eftPosHandler.ResendRequest(item, httpClient, pendingTokens);
            await handler.ecrHandler.CloseTokensRequest(item, httpClient, pendingTokens);

            return pendingTokens.Where(x => !String.IsNullOrWhiteSpace(x.EftPosResult)).ToList();
        }
        public async Task CancelSignature(EftPosFinalModel item, HttpClient httpClient)
        {
            var handler = GetHandler(item);
            if (handler.ecrHandler != null)
                await handler.ecrHandler.CancelSignature(item, httpClient);
        }
        private (IEcrHandler ecrHandler, IEftPosHandler eftPosHandler) GetHandler(EftPosFinalModel item)
        {
            IEcrHandler ecrHandler;
            // Each call creates new handler instances, so no handler state carries over between
            // helper calls. Terminal protocols 7 and 8 both map to VivaWalletWeb.
            switch (item.EcrProtocol)
            {
                case 2:
                    ecrHandler = new RbsAdime();
                    break;
                case 1:
                    ecrHandler = new Pair.Ecr.RbsCashier();
                    break;
                case 3:
                    ecrHandler = new RbsProvider();
                    break;
                case 4:
                    ecrHandler = new Datecs();
                    break;
                case 5:
                    ecrHandler = new BratnetProvider();
                    break;

                default:
                    ecrHandler = null;
                    break;
            }
            IEftPosHandler eftPosHandler;
            switch (item.EftPosProtocol)
            {
                case 1:
                    eftPosHandler = new CommonTcp();
                    break;
                case 2:
                    eftPosHandler = new CommonWeb();
                    break;
                case 8:
                    eftPosHandler = new VivaWalletWeb();
                    break;
                case 7:
                    eftPosHandler = new VivaWalletWeb();
                    break;

                default:
                    eftPosHandler = null;
                    break;
            }
            return (ecrHandler, eftPosHandler);
        }
    }
}

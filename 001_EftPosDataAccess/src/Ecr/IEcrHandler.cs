using EftPosDataAccess.General;

namespace EftPosDataAccess.Ecr
{
    /// <summary>
    /// The cash-register (or signing provider) side of a request. Every register has a sale; the
    /// other steps do nothing unless the register or provider has them.
    /// </summary>
    public interface IEcrHandler
    {
        Task IdFinderRequest(EftPosFinalModel item) => Task.CompletedTask;
        Task PairRequest(EftPosFinalModel item) => Task.CompletedTask;
        Task DeleteRequest(EftPosFinalModel item) => Task.CompletedTask;
        Task SaleRequest(EftPosFinalModel item, HttpClient httpClient);
        Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens) => Task.CompletedTask;
        Task CloseTokensRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens) => Task.CompletedTask;
        Task CancelSignature(EftPosFinalModel item, HttpClient httpClient) => Task.CompletedTask;
    }
}

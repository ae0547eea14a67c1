using EftPosDataAccess.General;

namespace EftPosDataAccess.EftPos;

/// <summary>
/// The terminal side of a request; results are written back into the item.
/// </summary>
public interface IEftPosHandler
{
    Task IdFinderRequest(EftPosFinalModel item, HttpClient httpClient);
    Task InitRequest(EftPosFinalModel item, HttpClient httpClient);
    Task PairRequest(EftPosFinalModel item, HttpClient httpClient);
    Task SaleRequest(EftPosFinalModel item, HttpClient httpClient);
    Task ResendRequest(EftPosFinalModel item, HttpClient httpClient, List<EftPosResendModel> pendingTokens);
}

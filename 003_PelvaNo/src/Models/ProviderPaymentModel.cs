/*
 * Payment data whose fields are all set through a single constructor.
 */
namespace PelvaNo.Models;
public class ProviderPaymentModel
{
	public string? ProviderUid { get; set; }
	public int PaymentMethod { get; set; }
	public string? EftPosUid { get; set; }
	public string? EftPosResult { get; set; }
	public string? ProviderSignature { get; set; }
	public int TerminalID { get; set; }

	/// <summary>
	/// The guid argument becomes ProviderUid. The EftPos values default to empty strings,
	/// TerminalID to 0 and ProviderSignature to null. The class has no parameterless constructor.
	/// </summary>
	public ProviderPaymentModel(int paymentMethod, string guid, string eftPosUid = "", string eftPosResult = "", int terminalID = 0, string? providerSignature = null)
	{
		PaymentMethod = paymentMethod;
		ProviderUid = guid;
		EftPosUid = eftPosUid;
		EftPosResult = eftPosResult;
		TerminalID = terminalID;
		ProviderSignature = providerSignature;
	}
}

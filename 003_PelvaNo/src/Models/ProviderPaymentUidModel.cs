namespace PelvaNo.Models;

/// <summary>
/// Transaction name, table, amounts, EftPosID and provider uid: the fields of EcrTransactionsModel
/// without Checked.
/// </summary>
public class ProviderPaymentUidModel
{
	public string? TrnName { get; set; }
	public string? TableName { get; set; }
	public decimal Amount { get; set; }
	public decimal NetValue { get; set; }

	public int EftPosID { get; set; }

	public string? ProviderUid { get; set; }
}

/*
 * Plain data holder for a transaction row: name, table, amount, net value, provider uid and
 * EftPosID, with no logic.
 */
namespace PelvaNo.Models;

public class EcrTransactionsModel
{
	public bool Checked { get; set; }
	public string? TrnName { get; set; }
	public string? TableName { get; set; }
	public decimal Amount { get; set; }
	public decimal NetValue { get; set; }
	public string? ProviderUid { get; set; }

	public int EftPosID { get; set; }
}

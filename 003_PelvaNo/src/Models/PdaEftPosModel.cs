/*
 * Settings for one EftPos device, several of which PdaLoginModel carries.
 * BannerHelper.EftPosSelection reads these rows from the local database, lists their Description
 * values in a picker and sends the chosen row's EftPosID.
 */
namespace PelvaNo.Models;

public class PdaEftPosModel
{
	/// <summary>
	/// The only field that BannerHelper copies into the outgoing command once a device is picked.
	/// </summary>
	public int EftPosID { get; set; }
	public string? Description { get; set; }
	public int EftPosProtocol { get; set; }
	public string? EftPosIP { get; set; }
	public int EftPosPort { get; set; }
	public string? EftPosTid { get; set; }
	public string? EftPosUniqueID { get; set; }
	public string? EftPosApiKey { get; set; }
	public int EftPosRetryCount { get; set; }
	public int EftPosRetryDelay { get; set; }
	public int EftPosNspCode { get; set; }
	public int EcrProtocol { get; set; }
	public string? EcrIP { get; set; }
	public int EcrPort { get; set; }
	public string? EcrID { get; set; }
	public string? EcrSessionKey { get; set; }
	public string? EftPosUsername { get; set; }
	public string? EftPosPassword { get; set; }
	public int EftPosTimeOut { get; set; }
	public int EcrTimeOut { get; set; }
	/// <summary>
	/// Defaults to 1 when the value is never set.
	/// </summary>
	public int PaymentType { get; set; } = 1;
	public string? ProviderToken { get; set; }
	public string? VatNumber { get; set; }
	public int Branch { get; set; }
	public int TerminalID { get; set; }
}

/*
 * Error state that PollingService reads from "Ecr/Error". BannerHelper shows its title and text,
 * and uses UserID and EftPosError to decide which buttons appear.
 */
namespace PelvaNo.Models;

public class EcrStateModel2
{
	public bool HasError { get; set; }
	public string? Guid { get; set; }
	public string? ErrorTitle { get; set; }
	public string? ErrorText { get; set; }
	public string? IpAddress { get; set; }
	public int UserID { get; set; }
	public int TerminalID { get; set; }
	public bool EftPosError { get; set; }
}

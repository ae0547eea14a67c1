/*
 * Command that BannerHelper posts: a command code, a target EftPosID (default 1) and the banner's
 * Guid.
 */
namespace PelvaNo.Models;

public class EcrCommandModel
{
	public int Command { get; set; }
	public int EftPosID { get; set; } = 1;
	public string Guid { get; set; } = "";
}

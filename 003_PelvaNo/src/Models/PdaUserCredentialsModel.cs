namespace PelvaNo.Models;

/// <summary>
/// User ID, username and user-rights ID for one user.
/// </summary>
public class PdaUserCredentialsModel
{
	public int UserID { get; set; }
	public string? Username { get; set; }
	public int UserRightsID { get; set; }
}

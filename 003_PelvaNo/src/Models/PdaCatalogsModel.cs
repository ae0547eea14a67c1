namespace PelvaNo.Models;

/// <summary>
/// Pairs a catalog ID with its name; PdaLoginModel carries a list of them.
/// </summary>
public class PdaCatalogsModel
{
	public int CatalogID { get; set; }
	public string? CatalogName { get; set; }
}

namespace PelvaNo.Models;

/// <summary>
/// Pairs an inventory item ID with an extras item ID.
/// </summary>
public class PdaLinkExtrasModel
{
	public int InventoryItemID { get; set; }
	public int ExtrasItemID { get; set; }
}

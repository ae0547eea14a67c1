namespace PelvaNo.Models;

/// <summary>
/// Links an inventory item to an extras item within one catalog, with a price and an Active flag.
/// </summary>
public class PdaLinkExtras2Model
{
	public int InventoryItemID { get; set; }
	public int ExtrasItemID { get; set; }
	public int CatalogID { get; set; }
	public decimal Price { get; set; }
	public bool Active { get; set; }
}

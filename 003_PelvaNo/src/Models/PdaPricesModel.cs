namespace PelvaNo.Models;

/// <summary>
/// Price of one inventory item within one catalog.
/// </summary>
public class PdaPricesModel
{
	public int InventoryItemID { get; set; }
	public int CatalogID { get; set; }
	public decimal Price { get; set; }
}

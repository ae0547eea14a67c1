namespace PelvaNo.Models;

/// <summary>
/// Inventory item data: identity, name, code, price, VAT and fiscal group fields, extras and group
/// links, display color, serving order and stock, with no logic. PdaLoginModel carries a list of
/// these items.
/// </summary>
public class PdaItemsModel
{
	public int InventoryItemID { get; set; }
	public string? InventoryItemName { get; set; }
	public string? Code { get; set; }
	public decimal InventoryItemPrice { get; set; }
	public bool Weight { get; set; }
	public decimal VatValue { get; set; }
	public int FiscalMainGroupItemID { get; set; }
	public int FiscalMainGroupItemCode { get; set; }
	public decimal KitchenQuantity { get; set; }
	public int Post { get; set; }
	public bool ForceExtras { get; set; }
	public int VatCodeID { get; set; }
	public int AA { get; set; }
	public int GroupAA { get; set; }
	/// <summary>
	/// A stored field, not derived from InventoryItemName, so it holds only what is assigned to it.
	/// </summary>
	public string? InventoryItemNameToUpper { get; set; }
	public int MainGroupItemID { get; set; }
	public string? MainGroupItemName { get; set; }
	public bool FreePrice { get; set; }
	public int Color { get; set; }
	public int ServingOrder { get; set; }
	public decimal Stock { get; set; }
	public decimal InventoryItemQuantity { get; set; }
}

/*
 * Pairs an inventory item ID with its stock quantity, with no logic.
 */
namespace PelvaNo.Models;

public class ItemsStatusModel
{
	public int InventoryItemID { get; set; }
	public decimal Stock { get; set; }
}

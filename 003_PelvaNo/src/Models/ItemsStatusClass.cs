/*
 * Pairs an inventory item ID with its stock as a decimal.
 */
namespace PelvaNo.Models;

public class ItemsStatusClass
{
    public int InventoryItemID { get; set; }
    public decimal Stock { get; set; }
}

namespace PelvaNo.Models;

/// <summary>
/// One extras entry with prices, group ordering, selection rules, a color and stock. Unlike the
/// other fields, MultipleSelection starts true and Quantity starts at 1, so an entry that never
/// sets them keeps those values.
/// </summary>
public class PdaExtrasModel
{
	public int IsGroupRow { get; set; }
	public int InventoryItemID { get; set; }
	public string? ExtrasName { get; set; }
	public string? ExtrasRealName { get; set; }
	public decimal ExtrasPrice { get; set; }
	public decimal ExtrasRealPrice { get; set; }
	public int Checked { get; set; }
	public int AA { get; set; }
	public int GroupAA { get; set; }
	public int MainGroupItemID { get; set; }
	public string? MainGroupItemName { get; set; }
	public bool RequiredField { get; set; }
	public bool IsIncluded { get; set; }
	public bool MultipleSelection { get; set; } = true;
	public int MaxItemSelection { get; set; }
	public int Color { get; set; }
	public decimal Quantity { get; set; } = 1;
	public decimal Stock { get; set; }
}

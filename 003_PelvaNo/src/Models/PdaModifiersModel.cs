namespace PelvaNo.Models;

/// <summary>
/// Modifier entry: name, quantity, price factor, extra price, an AA value and flags for whether it
/// affects price or name.
/// </summary>
public class PdaModifiersModel
{
	public string? Name { get; set; }
	public decimal Quantity { get; set; }
	public decimal PriceFactor { get; set; }
	public decimal ExtraPrice { get; set; }
	public bool AffectsPrice { get; set; }
	public bool AffectsName { get; set; }
	public int AA { get; set; }
}

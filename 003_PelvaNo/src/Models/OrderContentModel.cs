/*
 * One order line, which is also a SQLite table row through the sqlite-net attributes. It carries
 * item identity, quantity, several prices, VAT, extras and grouping fields. Its defaults keep the
 * string fields non-null on a new row, start ExtraItemsNames as the text "[]" and SortOrder at
 * 999.
 */
using SQLite;

namespace PelvaNo.Models;

public class OrderContentModel
{
	/// <summary>
	/// Mapped to column "_Id" and filled by SQLite on insert, so new rows leave it at 0.
	/// </summary>
	[PrimaryKey, AutoIncrement, Column("_Id")]
	public int id { get; set; }
	public int InventoryItemID { get; set; }
	public string? Code { get; set; } = "";
	public string? Name { get; set; } = "";
	public int MainGroupItemID { get; set; }
	public string? Extras { get; set; } = "";
	public decimal Quantity { get; set; }
	public decimal Price { get; set; }
	public decimal ExtrasPrice { get; set; }
	public decimal RealPrice { get; set; }
	public string? MainGroupItemCode { get; set; } = "";
	public string? MainGroupItemName { get; set; } = "";
	public decimal DiscountPrice { get; set; }
	public decimal DiscountValue { get; set; }
	public decimal VatValue { get; set; }
	public string? Comments { get; set; } = "";
	public string? TableName { get; set; } = "";
	public int VatCodeID { get; set; }
	public int FiscalMainGroupItemID { get; set; }
	public int FiscalMainGroupItemCode { get; set; }
	public int Post { get; set; }
	/// <summary>
	/// Starts as "[]" rather than an empty string, so a new row already holds an empty array text.
	/// </summary>
	public string ExtraItemsNames { get; set; } = "[]";
	public bool IsPaid { get; set; }
	public int Situation { get; set; }
	public int CatalogID { get; set; }
	public int Family { get; set; }
	public int ServingOrder { get; set; }
	public bool IsExtra { get; set; }
	public string? CatalogName { get; set; }
	public string LotNumber { get; set; } = "";
	public int IsGroupRow { get; set; }
	/// <summary>
	/// Rows that never set SortOrder keep 999.
	/// </summary>
	public int SortOrder { get; set; } = 999;
}

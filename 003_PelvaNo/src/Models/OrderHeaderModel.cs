/*
 * Order header: user, table, document, payment, print and fiscal settings, plus the list of
 * OrderContentModel lines. A new header defaults to customer ID and address ID 1 with a fixed
 * Greek customer name, and both print flags start true.
 */
namespace PelvaNo.Models;

public class OrderHeaderModel
{
	public string? PhoneID { get; set; }
	public int UserID { get; set; }
	public string? Username { get; set; }
	public string? TableName { get; set; }
	public int PrintToFiscal { get; set; }
	public int DocumentType { get; set; }
	public int CustomerID { get; set; } = 1;
	public string? CustomerName { get; set; } = "ΠΕΛΑΤΗΣ ΛΙΑΝΙΚΗΣ";
	public int CustomerAddressID { get; set; } = 1;
	public int PaymentMethod { get; set; }
	public bool PrintOrder { get; set; } = true;
	public bool PrintOrderFlag { get; set; } = true;
	public bool IsTable { get; set; }
	public int FiscalSituation { get; set; }
	public bool CheckItemsStatus { get; set; }
	public int RoomID { get; set; }
	/// <summary>
	/// Nullable and never initialised, so it stays null until a list is assigned.
	/// </summary>
	public List<OrderContentModel>? OrderContent { get; set; }
}

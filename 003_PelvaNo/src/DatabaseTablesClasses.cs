/*
 * Data shapes for orders, product categories, extras, items, table events and table layout.
 * OrderHeaderClass wraps a list of OrderClass lines with order-level customer, table, document and
 * payment fields. OrderClass is the only class here marked with SQLite attributes, giving it an
 * auto-increment key. The extras chosen for a line are kept as text in ExtraItemsNames, which
 * starts as "[]". ExtraItemsAsJson is a compact record of ID, names, price, quantity, catalog and
 * group for a single extra.
 */
using SQLite;
using System.Text.Json;

namespace PelvaNo.Class;

public class OrderHeaderClass
{
	public string OrderAA { get; set; }
	public string PhoneID { get; set; }
	public int UserID { get; set; }
	public string Username { get; set; }
	/// <summary>
	/// Customer fields default to ID 1, a fixed retail-customer name and address ID 1. A header
	/// built without customer data therefore still names a customer.
	/// </summary>
	public int CustomerID { get; set; } = 1;
	public string CustomerName { get; set; } = "ΠΕΛΑΤΗΣ ΛΙΑΝΙΚΗΣ";
	public int CustomerAddressID { get; set; } = 1;
    public string TableName { get; set; }
    public int PrintToFiscal { get; set; }
    public int DocumentType { get; set; }
    public int PaymentMethod { get; set; }
    public bool IsTable { get; set; }
    public int FiscalSituation { get; set; }
    public bool CheckItemsStatus { get; set; }
    public int InventoryTransTempID { get; set; }
    public decimal Quantity { get; set; }
    /// <summary>
    /// This has no initializer, so it is null until assigned, and code that iterates it must set it
    /// first.
    /// </summary>
    public List<OrderClass> OrderContent { get; set; }
}

public class OrderClass
{
    /// <summary>
    /// The property named id is stored in column "_Id". Because of AutoIncrement, sqlite-net fills
    /// it in when the row is inserted.
    /// </summary>
    [PrimaryKey, AutoIncrement, Column("_Id")]
    public int id { get; set; }
    public int InventoryItemID { get; set; }
    public int MainGroupItemID { get; set; }
    /// <summary>
    /// The string fields start as "" rather than null, so a new line never holds null text unless a
    /// caller sets it.
    /// </summary>
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public decimal Quantity { get; set; }
    /// <summary>
    /// Price, ExtrasPrice, RealPrice, DiscountPrice and DiscountValue are independent decimals.
    /// Nothing here derives one from another, so whoever fills them must keep them consistent.
    /// </summary>
    public decimal Price { get; set; } 
    public decimal ExtrasPrice { get; set; }
    public decimal RealPrice { get; set; }
    public decimal DiscountPrice { get; set; } 
    public decimal DiscountValue { get; set; }
    public decimal VatValue { get; set; }
    public int VatCodeID { get; set; }
    public int FiscalMainGroupItemID { get; set; }
    public int FiscalMainGroupItemCode { get; set; }
    public string Extras { get; set; } = "";
    public string MainGroupItemCode { get; set; } = "";
    public string MainGroupItemName { get; set; } = "";
    public int Post { get; set; }
    public bool IsPaid { get; set; }
    public string Comments { get; set; } = "";
    public string TableName { get; set; } = "";
    public int Situation { get; set; }
    /// <summary>
    /// The default "[]" is an empty JSON array, so a line with no extras still holds valid JSON
    /// text rather than an empty string.
    /// </summary>
    public string ExtraItemsNames { get; set; } = "[]";
    public int CatalogID { get; set; }
    public bool IsExtra { get; set; }
    public string LotNumber { get; set; } = "";
}

public class PdaCategoriesModel
{
    public int MainGroupItemID { get; set; }
    public string MainGroupItemName { get; set; }
    public bool Selected { get; set; }
    public int Color { get; set; }
}

public class PdaExtrasModel
{
    /// <summary>
    /// IsGroupRow and Checked are ints, not bools, so tests on them compare numbers.
    /// </summary>
    public int IsGroupRow { get; set; }
    public int InventoryItemID { get; set; }
    public string ExtrasName { get; set; }
    public string ExtrasRealName { get; set; }
    public decimal ExtrasPrice { get; set; }
    public decimal ExtrasRealPrice { get; set; }
    public int Checked { get; set; }
    public int AA { get; set; }
    public int GroupAA { get; set; }
    public int MainGroupItemID { get; set; }
    public string MainGroupItemName { get; set; }
    public bool RequiredField { get; set; }
    /// <summary>
    /// A new extra starts with Quantity 1 and MultipleSelection true. MaxItemSelection starts at 0
    /// unless the source sets it.
    /// </summary>
    public decimal Quantity { get; set; } = 1;
    public bool MultipleSelection { get; set; } = true;
    public bool IsIncluded { get; set; }
    public int MaxItemSelection { get; set; }
    public int Color { get; set; }
    public decimal Stock { get; set; }
}

public class ExtraItemsAsJson
{
	public int ID { get; set; }
	public string Name { get; set; }
	public string RealName { get; set; }
	public decimal Price { get; set; }
	/// <summary>
	/// Qnt, CatID, CatName and GroupID are kept under these short names, so any JSON read or
	/// written through this class uses them as the keys.
	/// </summary>
	public decimal Qnt { get; set; }
	public int CatID { get; set; }
	public string CatName { get; set; }
    public int Checked { get; set; }
	public int GroupID { get; set; }
}

public class PdaItemsModel
{
    public int InventoryItemID { get; set; }
    public string InventoryItemName { get; set; }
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
    /// This is a separate stored value, not computed from InventoryItemName, so it only matches
    /// that name when the source sets both.
    /// </summary>
    public string InventoryItemNameToUpper { get; set; }
    public int MainGroupItemID { get; set; }
    public string MainGroupItemName { get; set; }
    public bool FreePrice { get; set; }
    public int Color { get; set; }
    public decimal Stock { get; set; }
    public decimal InventoryItemQuantity { get; set; }
}

public class TableEventsModel
{
    public int InventoryTransTempID { get; set; }
    public string Name { get; set; }
    public string Extras { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal DiscountPrice { get; set; }
    public int Situation { get; set; }
    public decimal SelectedQuantity { get; set; }
    public string Comments { get; set; } = "";
    /// <summary>
    /// Like OrderClass, this defaults to "[]" so an event with no extras still holds an empty JSON
    /// array.
    /// </summary>
    public string ExtraItemsNames { get; set; } = "[]";
    public bool TableIsClosed { get; set; }
    public decimal KitchenQuantity { get; set; }
    /// <summary>
    /// KitchenTime is a string rather than a DateTime, so its format depends entirely on whatever
    /// fills it.
    /// </summary>
    public string KitchenTime { get; set; }
    public int InventoryItemID { get; set; }
    public bool IsPaid { get; set; }
    public decimal RealPrice { get; set; }
    public decimal ExtrasPrice { get; set; }
    public int CatalogID { get; set; }
}

/// <summary>
/// Repeats every field of PdaTableDesignerModel and adds Situation, KitchenQuantity and Bill.
/// </summary>
public class MobileTableClass
{
	public string TableName { get; set; }
	public int Situation { get; set; }
	public decimal KitchenQuantity { get; set; }
	public string Name { get; set; }
	public string Text { get; set; }
	public int RoomID { get; set; }
	public int ImageNumber { get; set; }
	public int Mobile_Horz_Width { get; set; }
	public int Mobile_Horz_Height { get; set; }
	public int Mobile_Horz_X { get; set; }
	public int Mobile_Horz_Y { get; set; }
	public int Mobile_Vert_Width { get; set; }
	public int Mobile_Vert_Height { get; set; }
	public int Mobile_Vert_X { get; set; }
	public int Mobile_Vert_Y { get; set; }
	public int Bill { get; set; }
}

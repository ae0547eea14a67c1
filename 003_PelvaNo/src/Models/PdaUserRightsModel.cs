namespace PelvaNo.Models;

/// <summary>
/// Per-user settings: cell heights and cells per line for the category, inventory and extras grids,
/// permission flags and feature switches. Most fields default to false or 0. The exceptions are
/// EnableTransfer (true), FiscalMethod (2), and ActiveCategories and ActiveRooms (the text "0").
/// </summary>
public class PdaUserRightsModel
{
	public bool CategoryForm { get; set; }
	public int CategoryCellHeight { get; set; }
	/// <summary>
	/// Cell counts are plain ints with no range check, so a 0 or negative value reaches any code
	/// that reads it unchanged.
	/// </summary>
	public int CategoryCellsPerLine { get; set; }
	public bool InventoryShowPrice { get; set; }
	public int InventoryCellHeight { get; set; }
	public int InventoryCellsPerLine { get; set; }
	public bool ExtrasShowPrice { get; set; }
	public int ExtrasCellHeight { get; set; }
	public int ExtrasCellsPerLine { get; set; }
	public bool EnablePayment { get; set; }
	public bool EnableTreat { get; set; }
	public bool EnableCancel { get; set; }
	public bool EnableDiscount { get; set; }
	public bool EnableTransfer { get; set; } = true;
	public bool TablesAlwaysVisibile { get; set; }
	public bool LockTables { get; set; }
	public bool KitchenQntNotification { get; set; }
	/// <summary>
	/// Kept as one string, not a list, and starts as "0" until a value is assigned.
	/// </summary>
	public string? ActiveCategories { get; set; } = "0";
	public string? ActiveRooms { get; set; } = "0";
	public int DefaultRoomID { get; set; }
	public bool PrintOnCancel { get; set; }
	public bool CatalogEnable { get; set; }
	public bool SaveOrder { get; set; }
	public bool CheckPendingItems { get; set; }
	public bool Change { get; set; }
	public bool CheckItemsStatus { get; set; }
	public bool PdaCheckErrors { get; set; }
	public bool IsProvider { get; set; }
	public int InventoryCategoryCells { get; set; }
	public int InventoryCategoryWidth { get; set; }
	public bool QuickItemCheck { get; set; }
	public bool CartVisibility { get; set; }
	public bool ExtrasNewMode { get; set; }
	public bool EnableLongClick { get; set; }
	public bool EnablePms { get; set; }
	public bool EnableTicket { get; set; }
	public bool EnableFamily { get; set; }
	/// <summary>
	/// Defaults to 2 when the value is never set.
	/// </summary>
	public int FiscalMethod { get; set; } = 2;
	public string? TrnSeries { get; set; }
}

/*
 * Plain property bags with no logic, for catalogs, per-catalog prices, extras links, room tables,
 * table layout and users. Nothing here enforces keys, uniqueness or ranges. Any value the source
 * leaves out keeps its type default, such as null strings and zero IDs.
 */
namespace PelvaNo.Class;

public class PdaCatalogsModel
{
    public int CatalogID { get; set; }
    public string CatalogName { get; set; }
}
public class PdaLinkExtrasModel
{
    public int InventoryItemID { get; set; } 
    public int ExtrasItemID { get; set; } 
}

public class PdaPricesModel 
{
    /// <summary>
    /// A price row is keyed by both item and catalog, so the same InventoryItemID can carry a
    /// different Price under each CatalogID.
    /// </summary>
    public int InventoryItemID { get; set; } 
    public int CatalogID { get; set; } 
    public decimal Price { get; set; }
}

public class PdaRoomTablesModel 
{
    /// <summary>
    /// All room tables are held in one string, and nothing here parses it.
    /// </summary>
    public string RoomTablesAsString { get; set; }
}

public class PdaTableDesignerModel
{
	public string TableName { get; set; }
	public string Name { get; set; }
	public string Text { get; set; }
	public int RoomID { get; set; }
	public int ImageNumber { get; set; }
	/// <summary>
	/// Geometry comes in two parallel sets of width, height, X and Y, one under Mobile_Horz_ and
	/// one under Mobile_Vert_.
	/// </summary>
	public int Mobile_Horz_Width { get; set; }
	public int Mobile_Horz_Height { get; set; }
	public int Mobile_Horz_X { get; set; }
	public int Mobile_Horz_Y { get; set; }
	public int Mobile_Vert_Width { get; set; }
	public int Mobile_Vert_Height { get; set; }
	public int Mobile_Vert_X { get; set; }
	public int Mobile_Vert_Y { get; set; }
}

public class PdaUserCredentialsModel
{
    public int UserID { get; set; }
    public string Username { get; set; }
    public int UserRightsID { get; set; }
}

public class UserNamesClass
{
	public string UserName { get; set; }
	public int UserID { get; set; }
}

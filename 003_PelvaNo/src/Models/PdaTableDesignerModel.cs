namespace PelvaNo.Models;

/// <summary>
/// Position and size of one table, with separate width, height, X and Y values for horizontal and
/// vertical mobile layouts, plus room, image number and display names.
/// </summary>
public class PdaTableDesignerModel
{
	public string? TableName { get; set; }
	public string? Name { get; set; }
	public string? Text { get; set; }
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
	/// <summary>
	/// Non-nullable but given no default, so it holds null until it is assigned.
	/// </summary>
	public string EcrTableName { get; set; }
}

namespace PelvaNo.Models;

/// <summary>
/// Holds room and table data as one string rather than a structured list.
/// </summary>
public class PdaRoomTablesModel
{
	public string? RoomTablesAsString { get; set; }
}

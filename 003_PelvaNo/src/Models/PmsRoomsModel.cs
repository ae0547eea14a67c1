namespace PelvaNo.Models;

/// <summary>
/// Room entry with RoomID kept as a string, plus a customer name and a room name.
/// </summary>
public class PmsRoomsModel
{
	public string? RoomID { get; set; }
	public string? CustomerName { get; set; }
	public string? RoomName { get; set; }
}

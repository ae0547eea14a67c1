namespace PelvaNo.Models;

/// <summary>
/// Category entry with an ID, a name, a Selected flag and an int Color.
/// </summary>
public class PdaCategoriesModel
{
	public int MainGroupItemID { get; set; }
	public string? MainGroupItemName { get; set; }
	public bool Selected { get; set; }
	public int Color { get; set; }
}

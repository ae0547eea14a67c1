namespace PelvaNo.Models;

/// <summary>
/// Holds one table image as a string.
/// </summary>
public class PdaTableImagesModel
{
	public string? TableImage { get; set; }
}

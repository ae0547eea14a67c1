/*
 * Plain data holder for one extra item: IDs, names, price, quantity, category and group, with
 * Checked stored as an int.
 */
namespace PelvaNo.Models;

public class ExtraItemsAsJson
{
	public int ID { get; set; }
	public string? Name { get; set; }
	public string? RealName { get; set; }
	public decimal Price { get; set; }
	public decimal Qnt { get; set; }
	public int CatID { get; set; }
	public string? CatName { get; set; }
	public int Checked { get; set; }
	public int GroupID { get; set; }
}

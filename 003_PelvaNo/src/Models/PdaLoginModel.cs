namespace PelvaNo.Models;

/// <summary>
/// Bundles catalogs, categories, items, extras and their links, prices, room tables, table layouts
/// and images, user rights, credentials, EftPos devices and modifiers in one object. Every list
/// starts empty and every single object starts as a new instance, so code reading a fresh
/// PdaLoginModel can iterate without null checks.
/// </summary>
public class PdaLoginModel
{
	public List<PdaCatalogsModel> PdaCatalogsModel { get; set; } = [];
	public List<PdaCategoriesModel> PdaCategoriesModel { get; set; } = [];
	public List<PdaExtrasModel> PdaExtrasModel { get; set; } = [];
	public List<PdaItemsModel> PdaItemsModel { get; set; } = [];
	public List<PdaLinkExtras2Model> PdaLinkExtras2Model { get; set; } = [];
	public List<PdaLinkExtrasModel> PdaLinkExtrasModel { get; set; } = [];
	public List<PdaPricesModel> PdaPricesModel { get; set; } = [];
	public PdaRoomTablesModel PdaRoomTablesModel { get; set; } = new();
	public List<PdaTableDesignerModel> PdaTableDesignerModel { get; set; } = [];
	public List<PdaTableImagesModel> PdaTableImagesModel { get; set; } = [];
	public PdaUserRightsModel PdaUserRightsModel { get; set; } = new();
	public PdaUserCredentialsModel PdaUserCredentialsModel { get; set; } = new();

	public List<PdaEftPosModel> PdaEftPosModel { get; set; } = [];

	public List<PdaModifiersModel> PdaModifiersModel { get; set; } = [];
}

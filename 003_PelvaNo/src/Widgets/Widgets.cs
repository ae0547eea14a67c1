// The app's custom-widget namespace: adpCategoryPreview, adpInventory, adpInventoryCategory and
// adpKitchen import it but use nothing from it, so it is only declared here.
namespace PelvaNo.Widgets
{
}

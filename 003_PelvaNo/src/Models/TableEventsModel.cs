/*
 * Data holder for one line of a table order, with quantities, prices, situation and paid flags,
 * kitchen quantity and time, item and catalog ids, comments and extras.
 */
namespace PelvaNo.Models
{
    public class TableEventsModel
    {
        public int InventoryTransTempID { get; set; }
        public string Name { get; set; }
        public string Extras { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountPrice { get; set; }
        public int Situation { get; set; }
        public decimal SelectedQuantity { get; set; }
        public bool TableIsClosed { get; set; }
        public decimal KitchenQuantity { get; set; }
        public string KitchenTime { get; set; }
        public int InventoryItemID { get; set; }
        public bool IsPaid { get; set; }
        public decimal RealPrice { get; set; }
        public decimal ExtrasPrice { get; set; }
        public int CatalogID { get; set; }
        /// <summary>
        /// Comments starts empty and ExtraItemsNames starts as "[]", so a new instance holds no
        /// null in either until it is set.
        /// </summary>
        public string Comments { get; set; } = "";
        public string ExtraItemsNames { get; set; } = "[]";
    }
}

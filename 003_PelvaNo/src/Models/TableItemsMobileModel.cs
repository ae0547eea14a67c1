/*
 * Holds one line item of a table's order: its names, quantities, prices, extras, kitchen state and
 * whether it is paid.
 */
namespace PelvaNo.Models
{
    public class TableItemsMobileModel
    {
        public int InventoryTransTempID { get; set; } = 0;
        /// <summary>
        /// Name and Extras have no default and stay null until set.
        /// </summary>
        public string Name { get; set; }
        public string Comments { get; set; } = "";
        public string Extras { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountPrice { get; set; }
        public int Situation { get; set; } = 0;
        public decimal SelectedQuantity { get; set; } = 0;
        public bool TableIsClosed { get; set; } = false;
        public decimal KitchenQuantity { get; set; } = 0;
        public string KitchenTime { get; set; } = "";
        public int InventoryItemID { get; set; } = 0;
        public bool IsPaid { get; set; } = false;
        public decimal RealPrice { get; set; } = 0;
        /// <summary>
        /// Defaults to the text "[]", an empty JSON array, rather than an empty string.
        /// </summary>
        public string ExtraItemsNames { get; set; } = "[]";
        public decimal ExtrasPrice { get; set; } = 0;
        public int CatalogID { get; set; } = 0;
        public int Family { get; set; } = 0;
        public decimal VatValue { get; set; } = 0;
    }
}

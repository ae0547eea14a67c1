/*
 * Describes one table on a mobile floor plan: its name, state, kitchen quantity, room and image
 * number, plus a separate size and position for horizontal and vertical layouts.
 */
namespace PelvaNo.Models
{
    public class TablesMobileModel
    {
        public string TableName { get; set; }
        public int Situation { get; set; }
        public decimal KitchenQuantity { get; set; } = 0;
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
        public int Bill { get; set; } = 0;
        /// <summary>
        /// Set explicitly to null rather than to an empty string.
        /// </summary>
        public string EcrTableName { get; set; } = null;
    }
}

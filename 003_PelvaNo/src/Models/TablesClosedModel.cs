/*
 * Describes one listed document of a table: a selection flag, document name and number, amounts,
 * provider identifier and card terminal.
 */
namespace PelvaNo.Models
{
    public class TablesClosedModel
    {
        public bool Checked { get; set; }
        public string TrnName { get; set; }
        public string TableName { get; set; }
        public int TrnNumber { get; set; }
        public decimal Amount { get; set; }
        public decimal NetValue { get; set; }
        public string ProviderUid { get; set; }
        public int EftPosID { get; set; }
    }
}

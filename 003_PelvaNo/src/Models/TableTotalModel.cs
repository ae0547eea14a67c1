/*
 * Pairs a table name with its total, table amount and net value.
 */
namespace PelvaNo.Models
{
    public class TableTotalModel
    {
        public string TableName { get; set; }
        public decimal Total { get; set; }
        public decimal TableAmount { get; set; }
        public decimal NetValue { get; set; }
    }
}

/*
 * Holds the fields for closing a table: payment and document type, user, customer, transaction
 * code, series and number, balance, card terminal and room. Most integer IDs default to 1 and most
 * strings to empty, so an object left unset still names the first user, customer, code and
 * terminal. The four terminal and payment identifier strings default to null.
 */
using PelvaNo.Classes;
namespace PelvaNo.Models
{
    public class TableCloseModel
    {
        public int PaymentMethod { get; set; } = 1;
        public int DocumentType { get; set; } = 1;
        public int UserID { get; set; } = 1;
        public string Username { get; set; } = "";
        public int CustomerID { get; set; } = 1;
        /// <summary>
        /// The default name pairs with CustomerID 1, so changing CustomerID alone leaves this name
        /// in place.
        /// </summary>
        public string CustomerName { get; set; } = "ΠΕΛΑΤΗΣ ΛΙΑΝΙΚΗΣ";
        public int CustomerAddressID { get; set; } = 1;
        public int TrnCodeID { get; set; } = 1;
        public string TrnSeries { get; set; } = "";
        public string TrnName { get; set; } = "";
        public string TrnCodeName { get; set; } = "";
        public int TrnNumber { get; set; } = 0;
        public string TableName { get; set; } = "";
        public decimal Balance { get; set; } = 0;
        public int TrnDocumentID { get; set; } = 0;
        public int EftPosID { get; set; } = 1;
        public string PmsRoomID2 { get; set; } = "";
        public string EftPosUid { get; set; }
        public string EftPosResult { get; set; }
        public string ProviderSignature { get; set; }
        public string PaymentUid { get; set; }
        public bool MyData { get; set; }
        public int RoomID { get; set; }
    }
}

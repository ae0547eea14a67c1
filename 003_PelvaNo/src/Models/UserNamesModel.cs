/*
 * Pairs a user name with its numeric user ID.
 */
namespace PelvaNo.Models
{
    public class UserNamesModel
    {
        public string UserName { get; set; }
        public int UserID { get; set; }
    }
}

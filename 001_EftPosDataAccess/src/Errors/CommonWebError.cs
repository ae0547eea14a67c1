/*
 * Maps an integer transaction result code to a Greek failure message, with a generic transaction
 * error for any unlisted code.
 */
namespace EftPosDataAccess.Errors
{
    public class CommonWebError
    {
        public static string Get(int error)
        {
            // Only 2, 3, 4, 6 and 7 are listed, so 0, 1, 5 and any other value return the generic
            // text. The texts for 6 and 7 embed CRLF breaks.
            switch (error)
            {
                case 2:
                    return "Η συναλλαγή ολοκληρώθηκε και απορρίφθηκε από το σύστημα εξουσιοδότησης.";
                case 3:
                    return "Η συναλλαγή ακυρώθηκε από τον χρήστη POS πριν ολοκληρωθεί.";
                case 4:
                    return "Η συναλλαγή απέτυχε να ολοκληρωθεί.";
                case 6:
                    return "Η συναλλαγή απέτυχε επειδή το POS δεν είναι προς το παρόν διαθέσιμο για συναλλαγές (είτε\r\nεπεξεργασία άλλης συναλλαγής ή υπό συντήρηση).";
                case 7:
                    return "Η συσκευή POS έχει φτάσει το όριο συναλλαγών της για τη συγκεκριμένη παρτίδα. Σύνολο παραγωγής\r\nΤο κλείσιμο θα πρέπει να πραγματοποιείται στη συσκευή πριν από τη συνέχιση των συναλλαγών.";
                default:
                    return "Σφάλμα συναλλαγής";
            }
        }
    }
}

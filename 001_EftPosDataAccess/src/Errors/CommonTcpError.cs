/*
 * Turns terminal error and result code strings into Greek messages shown for a failed transaction.
 * Get covers the three-digit header error codes and GetResult covers the two-digit transaction
 * result codes. Both fall back to the same generic transaction error text for any code they don't
 * list.
 */
namespace EftPosDataAccess.Errors
{
    public class CommonTcpError
    {
        public static string Get(string error)
        {
            // Matching is an exact string comparison, so "1" or "01" do not match "001", and a
            // null code matches no case and gets the generic text.
            switch (error)
            {
                case "001":
                    return "Μη υποστηριζόμενο πρωτόκολλο. Ωστόσο η απάντηση του EFTPOS χρησιμοποιεί στην κεφαλίδα τα ίδια version και variant του αιτήματος της ERP.";
                case "002":
                    return "Το session number είναι το ίδιο με αυτό της προηγούμενης σ/γής.";
                case "003":
                    return "Συντακτικό λάθος στο σώμα του μηνύματος";
                case "004":
                    return "Η ταμειακή στέλνει ποσό σε διαφορετικό νόμισμα από αυτό του EFTPOS.";
                case "100":
                    return "Εσωτερικό πρόβλημα του EFTPOS.";
                case "500":
                    return "Στέλνεται στην περίπτωση μη έγκυρου [CONTROL] μηνύματος.";
                // Codes 500 and 501 return the same text, so callers cannot tell them apart from
                // the message alone.
                case "501":
                    return "Στέλνεται στην περίπτωση μη έγκυρου [CONTROL] μηνύματος.";
                case "502":
                    return "Στο αίτημα ERP λείπει MAC πεδίο ενώ είναι υποχρεωτικό";
                case "503":
                    return "Το αίτημα ERP έχει λάθος MAC";
                case "504":
                    return "Το EFTPOS δεν μπορεί να υποστηρίξει MAC (π.χ. λείπουν κλειδιά)";
                case "505":
                    return "To id του παρόχου ειναι λανθασμένο";
                case "506":
                    return "Ο πάροχος δεν υποστηρίζεται";
                case "777":
                    return "Μη συνδεδεμένο EFTPOS (δεσμευμένος κωδικός για middleware)";
                // This message contains an embedded CRLF, so it spans two lines when displayed.
                case "999":
                    return "Το EFTPOS είναι κατειλημμένο (π.χ. εκτελούνται χειρισμοί από το μενού,\r\nεπικοινωνεί για παραμέτρους κλπ).";
                default:
                    return "Σφάλμα συναλλαγής";
            }
        }
        public static string GetResult(string error)
        {
            // Only 03, 04, 06 and 09 have their own text, so 05, for example, falls to the
            // default.
            switch (error)
            {
                case "03":
                    return "Η συναλλαγή ακυρώθηκε απο τον χρήστη.";
                case "04":
                    return "Το τερματικό απέρριψε την συναλλαγή.";
                case "06":
                    return "Σφάλμα επικοινωνίας.";
                case "09":
                    return "Η τράπεζα δεν είναι προσβάσιμη αυτή την στιγμή.";
                default:
                    return "Σφάλμα συναλλαγής";
            }
        }
    }
}

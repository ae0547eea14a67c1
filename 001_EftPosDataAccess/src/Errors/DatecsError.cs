/*
 * Maps a numeric status code to a fixed display string through one static switch, with no state
 * and no required call order. The codes are sparse: 1 to 23, then scattered values up to 54, then
 * 100. Any code that has no case returns a Greek fallback text. RbsAdimeError.Get and
 * RbsCashierError.Get return the same fallback, so two unlisted codes cannot be told apart by
 * their text.
 */
namespace EftPosDataAccess.Errors
{
    public class DatecsError
    {
        /// <summary>
        /// Gives back text only and has no path that throws. Zero, negative values and unlisted
        /// values such as 24 or 55 all reach the default branch rather than raising an exception.
        /// </summary>
        public static string Get(int error)
        {
            switch (error)
            {
                case 1:
                    return "ΛΑΘΟΣ";
                case 2:
                    return "ΥΠΕΡΒΑΣΗ";
                case 3:
                    return "ΛΑΘΟΣ ΦΠΑ";
                case 4:
                    return "ΔΕΝ ΕΠΙΤΡΕΠΕΤΑΙ";
                case 5:
                    return "ΜΕΓΑΛΗ ΠΟΣΟΤΗΤΑ";
                case 6:
                    return "ΜΕΓΑΛΟ ΠΟΣΟ";
                case 7:
                    return "ΛΑΘΟΣ ΠΟΣΟ";
                // Most texts here are Greek capitals, but 8 and 20 are English, so a caller
                // displaying them should not assume one language or script.
                case 8:
                    return "OVERFLOW";
                case 9:
                    return "ΛΑΘΟΣ ΠΕΡΙΓΡΑΦΗ";
                case 10:
                    return "ΔΕΝ ΥΠΑΡΧΕΙ";
                case 11:
                    return "ΓΕΜΙΣΜΑ ΑΘΡΟΙΣΤΗ";
                case 12:
                    return "ΟΧΙ ΔΙΚΑΙΩΜΑ";
                case 13:
                    return "ΥΠΟΧΡ . ΕΚΔΟΣΗ Ζ";
                case 14:
                    return "ΠΛΗΡΩΣΗ ΦΜ";
                case 15:
                    return "ΟΧΙ ΣΕ ΛΕΙΤΟΥΡΓΙΑ ΠΩΛΗΣΕΩΝ";
                case 16:
                    return "ΑΝΟΙΧΤΗ ΑΠΟΔΕΙΞΗ";
                case 17:
                    return "ΜΗΔΕΝΙΚΟ ΑΡΧΕΙΟ";
                case 18:
                    return "ΔΕΝ ΒΡΕΘΗΚΕ ΤΟ ΑΡΧΕΙΟ";
                case 19:
                    return "ΟΧΙ ΣΕ ΚΕΝΤΡΙΚΟ ΜΕΝΟΥ";
                case 20:
                    return "WRONG ADDRESS";
                case 21:
                    return "ΕΚΤΟΣ ΟΡΙΩΝ";
                case 22:
                    return "ΛΑΘΟΣ ΗΜΕΡΟΜΗΝΙΑ";
                case 23:
                    return "ΔΕΝ ΜΠΟΡΕΙ ΝΑ ΓΙΝΕΙ ΑΛΛΑΓΗ ΣΥΝΤΕΛΕΣΤΩΝ ΦΠΑ";
                // The switch skips 24, 26, 27, 29, 30, 32 and 33, so Get(24) returns the fallback
                // rather than the text for 23 or 25.
                case 25:
                    return "ΔΕΝ ΜΠΟΡΕΙ ΝΑ ΓΙΝΕΙ ΑΛΛΑΓΗ ΛΕΚΤΙΚΟΥ";
                case 28:
                    return "ΑΓΝΩΣΤΗ ΕΝΤΟΛΗ";
                case 31:
                    return "ΕΙΣΑΓΩΓΗ ΑΦΜ ?";
                case 34:
                    return "ΛΑΘΟΣ ΑΦΜ";
                case 35:
                    return "ΠΛΗΡΩΣΗ 50";
                case 36:
                    return "MYDATA ΕΣΟΔΟ";
                case 37:
                    return "MYDATA ΑΠΑΛΛΑΓΗ ΦΠΑ";
                case 38:
                    return "MYDATA ΠΟΛΛΟΙ ΧΑΡΑΚΤ .";
                case 39:
                    return "ΛΑΘΟΣ ΤΥΠΟΣ ΠΑΡΑΣΤΑΤΙΚΟΥ";
                case 40:
                    return "ΕΧΕΙ ΗΔΗ ΑΚΥΡΩΘΕΙ !";
                case 41:
                    return "ΕΙΝΑΙ ΕΙΔ.ΑΚΥΡΩΤΙΚΟ !";
                case 42:
                    return "ΑΠΑΙΤΕΙΤΑΙ ΑΠΟΣΤΟΛΗ Ζ";
                case 43:
                    return "ΑΓΝΩΣΤΗ ΚΑΤΑΣΤΑΣΗ ΠΑΡΑΣΤ .";
                case 44:
                    return "ΔΕΝ ΕΓΙΝΕ ΕΠΙΛΟΓΗ";
                case 45:
                    return "ΛΑΘΟΣ ΥΠΟΛΟΓΙΣΜΟΣ";
                case 46:
                    return "ΛΑΘΟΣ 1";
                case 47:
                    return "EFT - POS ΤΥΠΟΣ ΣΥΝΑΛΛΑΓΗΣ";
                case 48:
                    return "EFT - POS ΣΦΑΛΜΑ";
                case 50:
                    return "ΤΕΛΟΣ ΛΕΙΤΟΥΡΓΙΑΣ";
                case 51:
                    return "ΛΑΘΟΣ ΑΡΙΘΜΟΣ ΤΡΑΠΕΖΙΟΥ";
                case 52:
                    return "ΛΑΘΟΣ RESTDB";
                case 53:
                    return "ΤΟ ΤΡΑΠΕΖΙ ΕΙΝΑΙ ΚΛΕΙΣΤΟ";
                case 54:
                    return "ΛΑΘΟΣ REST 2";
                // 100 stands apart from the 1–54 block; every value from 55 to 99 returns the
                // fallback.
                case 100:
                    return "ΤΕΛΟΣ ΧΑΡΤΙΟΥ";
                // Reached for every code without a case, including 0 and negatives.
                default:
                    return  "Αγνωστο σφάλμα ανάγνωσης";
            }
        }
    }
}

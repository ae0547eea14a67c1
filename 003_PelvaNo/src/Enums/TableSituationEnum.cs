namespace PelvaNo.Enums;

/// <summary>
/// Table's situations <br/> 
/// ΠΡΟΣΟΧΗ.  ΜΗΝ  ΑΛΛΑΞΕΤΕ ΤΗ ΣΕΙΡΑ ΤΩΝ ΕΝΤΟΛΩΝ || Πρέπει η σειρά να είναι ίδια με αυτή στον εκτυπωτή READ ME!
/// </summary>
public enum TableSituationEnum
{
    /// <summary>
    /// Πώληση
    /// </summary>
    Sale = 0,
    
    /// <summary>
    /// Ακύρωση
    /// </summary>
    Cancellation,
    
    /// <summary>
    /// Values follow declaration order from Sale = 0, so inserting or reordering members shifts
    /// every later code and breaks the printer mapping.
    /// </summary>
    PartialPayment,
    
    Treat, 
    
    PartialDiscount, 
    
    FullDiscount,

    /// <summary>
    /// Οριστικοποίηση
    /// </summary>
    MarkTableAsClosed,
    
    /// <summary>
    ///  Αλλαγή ποσότητας
    /// </summary>
    UpdateQuantity,
    
    /// <summary>
    /// Keep this name as it stands; its position fixes its numeric code.
    /// </summary>
    Epanapostoli,
    
    /// <summary>
    /// Μετακίνηση επιλεγμένων
    /// </summary>
    PartialTransfer,
    
    /// <summary>
    /// Μετακίνηση όλων
    /// </summary>
    FullTransfer,
    
    UpdatePrice,
    
    /// <summary>
    /// Appended last so existing codes keep their values; add new situations after it.
    /// </summary>
    TreatCancellation,
}

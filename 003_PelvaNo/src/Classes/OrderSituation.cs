namespace PelvaNo.Classes;

/// <summary>
/// A table's situation as the floor plan colours it (TablesMobileModel.Situation, kept in the
/// LastTableSituation setting): 0 free, 1 new order, 2 served again; 3 is a printed receipt.
/// </summary>
public enum OrderSituation
{
    /// <summary>
    /// Ελεύθερο τραπέζι
    /// </summary>
    ZERO_REFERENCE = 0,

    /// <summary>
    /// Νέα παραγγελία
    /// </summary>
    NEW = 1,

    /// <summary>
    /// Σε εξέλιξη
    /// </summary>
    COOK = 2
}

namespace PelvaNo.Classes;

/// <summary>
/// The receipt type an order is sent with (OrderHeaderModel.FiscalSituation / PrintToFiscal):
/// 0 sends the order without a fiscal receipt, 1 also prints the receipt (table then shows 3).
/// </summary>
public enum SalesType
{
    /// <summary>
    /// Δελτίο παραγγελίας, χωρίς απόδειξη
    /// </summary>
    Greek = 0
}

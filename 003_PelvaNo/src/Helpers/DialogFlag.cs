/*
 * Names kinds of dialog; Empty comes first, so it takes 0, the enum's default value.
 */
using Android.App;
using AndroidX.Fragment.App;

namespace PelvaNo.Helpers;

public enum DialogFlag
{
    Empty,
    Discount,
    TransferTable,
    IntegerQuantity,
    DecimalQuantity,
    DecimalQuantity2,
    DecimalPrice,
    SelectCatalog, 
    SelectSituation,
    Change
}

/*
 * Names three payment methods, numbered explicitly from 1, so 0 matches none of them.
 */
namespace PelvaNo.Enums;

public enum PaymentMethodEnum
{
    Cash = 1,
    Card =2,
    Credit = 3
}

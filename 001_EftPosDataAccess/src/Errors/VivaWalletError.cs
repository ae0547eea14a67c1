/*
 * Declares an internal class with no members in the errors namespace.
 */
namespace EftPosDataAccess.Errors;

internal class VivaWalletError
{
}

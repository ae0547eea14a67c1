/*
 * Reports true only for register protocol numbers 1 and 2, and false for any other value.
 */
namespace EftPosDataAccess.General
{
    public class EcrTransaction
    {
        public static bool Get(int ecrProtocol)
        {
            return new List<int> { 1, 2 }.Contains(ecrProtocol);
        }
    }
}

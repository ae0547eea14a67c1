namespace EftPosDataAccess.General
{
    /// <summary>
    /// Register protocol numbers as EftPosHelper selects them (1 RbsCashier, 3 RbsProvider).
    /// </summary>
    public static class EcrProtocol
    {
        public const int NONE = 0;
        public const int TURBO_POS = 1;
        public const int BANKING_SYSTEM_3 = 3;
    }

    /// <summary>
    /// Terminal protocol numbers; 0 means no terminal.
    /// </summary>
    public static class EftPosProtocolEnum
    {
        public const int NONE = 0;
    }
}

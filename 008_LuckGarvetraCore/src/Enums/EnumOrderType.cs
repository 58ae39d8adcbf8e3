namespace Luck.Garvetra.Enums
{
    /// <summary>
    /// Order types that the turnover figures leave out of the order log (compared with the int
    /// OrderType column as they stand, hence constants): the advance payment is OrderTypeEnum's
    /// Deposit (26); the technician order kinds have no orders of their own here.
    /// </summary>
    public static class EnumOrderType
    {
        public const int Prepaid = 26;
        public const int Knock = 960;
        public const int Reward = 961;
        public const int Present = 962;
        public const int Renew = 963;
    }
}

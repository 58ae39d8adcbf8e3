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

        // the pending online orders' types (TodoOrder.OrderType), as OrderTypeEnum numbers them;
        // 910 the venue opening paid in advance
        public const int QUICKPAY = 1;
        public const int GOODSORDER = 2;
        public const int MALLORSER = 7;
        public const int VENUEOPENORDER = 9;
        public const int OILSORDER = 10;
        public const int THEORYRECHARGECARDORDER = 11;
        public const int RECHARGECOUNTORDER = 12;
        public const int PACKAGEPAY = 16;
        public const int MPGROUPORDER = 17;
        public const int MPQUICKPAY = 18;
        public const int MEMLEVELUOPAY = 19;
        public const int MPINDEPENDENTPAY = 21;
        public const int MPRESTAURANT = 22;
        public const int MEMLEVELUOLEVELPAY = 23;
        public const int EXCHANGEGIFTCARDWRITEOFF = 24;
        public const int WECHATCOUPON = 25;
        public const int PAYMENT_DEPOSIT = 26;
        public const int RESERVATIONORDER = 27;
        public const int NEWVENUEOPENORDER = 910;
    }
}

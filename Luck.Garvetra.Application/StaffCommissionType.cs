namespace Luck.Garvetra.Application
{
    /// <summary>
    /// AutomaticCommissionType entries of a staff member: 1 sales, 2 clock (the first two kinds of card-swipe commission).
    /// </summary>
    public enum StaffCommissionType
    {
        SalesPromoter = 1,
        ClockPromoter = 2
    }
}

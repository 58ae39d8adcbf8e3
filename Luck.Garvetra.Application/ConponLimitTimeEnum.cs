namespace Luck.Garvetra.Application
{
    /// <summary>LimitType of a coupon's blocked time (as CheckLimitDateTime reads it): 1 a date range, 2 weekdays, 3 days of the month.</summary>
    public enum ConponLimitTimeEnum
    {
        指定日期 = 1,
        每周 = 2,
        每月 = 3
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>LimitType of a coupon's blocked time: 1 weekdays, 2 days of the month, 3 dates.</summary>
    public enum ConponLimitTimeEnum
    {
        每周 = 1,
        每月 = 2,
        指定日期 = 3
    }
}

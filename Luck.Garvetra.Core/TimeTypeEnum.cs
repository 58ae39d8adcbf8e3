namespace Luck.Garvetra.Core
{
    /// <summary>A price-change rule TimeType: 0 a fixed period, 1 each day, 2 each week, 3 each month.</summary>
    public enum TimeTypeEnum
    {
        PERIOD = 0,
        DAY = 1,
        WEEK = 2,
        MONTH = 3
    }
}

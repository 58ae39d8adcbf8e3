namespace Luck.Garvetra.Application
{
    /// <summary>ValidType of a coupon: 1 forever, 2 between two dates, 3 ValidDays from the day it is sent, 4 from the day after.</summary>
    public enum ConponValidType
    {
        Forever = 1,
        Date = 2,
        SendDay = 3,
        DayAfterSend = 4,
        // the custom period, between two dates, as the WeChat coupon list names it
        自定义 = Date
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>ValidType of an activity: 1 between two dates, 2 weekdays, 3 days of the month (ValidDays), 4 the member's birthday.</summary>
    public enum ActValidTypeEnum
    {
        时间范围 = 1,
        星期范围 = 2,
        日期范围 = 3,
        生日期质保 = 4,
    /// <summary>
    /// ValidType of an activity: 4 the member's birthday (the valid type the activity checks treat as the birthday one).
    /// </summary>
        DateRangeBirthday = 4,
    }
}

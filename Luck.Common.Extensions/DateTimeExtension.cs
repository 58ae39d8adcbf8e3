using System;

namespace Luck.Common.Extensions
{
    /// <summary>
    /// Times are stored as numbers: yyyyMMddHHmmss (long value) and yyyyMMdd (short value).
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>2024-03-05 14:07:09 gives 20240305140709.</summary>
        public static long ToLongValue(this DateTime time)
        {
            return long.Parse(time.ToString("yyyyMMddHHmmss"));
        }

        /// <summary>2024-03-05 14:07:09 gives 20240305.</summary>
        public static long ToShortValue(this DateTime time)
        {
            return long.Parse(time.ToString("yyyyMMdd"));
        }

        /// <summary>The Sunday that begins the week of the date (weeks run Sunday to Saturday), at 00:00.</summary>
        public static DateTime GetFirstDayOfThisWeek(this DateTime time)
        {
            return time.Date.AddDays(-(int)time.DayOfWeek);
        }

        public static DateTime GetFirstDayOfThisMonth(this DateTime time)
        {
            return new DateTime(time.Year, time.Month, 1);
        }

        public static DateTime GetLastDayOfThisMonth(this DateTime time)
        {
            return time.GetFirstDayOfThisMonth().AddMonths(1).AddDays(-1);
        }
    }
}

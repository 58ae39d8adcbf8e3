using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Luck.Common.Extensions
{
    /// <summary>
    /// Conversions of text and of the numeric time forms (yyyyMMddHHmmss, yyyyMMdd), and the
    /// checks of mobile numbers, accounts and passwords.
    /// </summary>
    public static class StringExtension
    {
        public static int ToInt(this string str, int defaultValue = 0)
        {
            int value;
            return int.TryParse(str, out value) ? value : defaultValue;
        }

        public static long ToLong(this string str, long defaultValue = 0)
        {
            long value;
            return long.TryParse(str, out value) ? value : defaultValue;
        }

        public static decimal ToDecimal(this string str, decimal defaultValue = 0)
        {
            decimal value;
            return decimal.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static DateTime ToDateTime(this string str, DateTime defaultValue)
        {
            DateTime value;
            return DateTime.TryParse(str, out value) ? value : defaultValue;
        }

        /// <summary>
        /// A time number (yyyyMMddHHmmss; a shorter one is read as its leading fields) as a
        /// DateTime; 0 or less, the unset time, gives DateTime.MinValue.
        /// </summary>
        public static DateTime ToDateTimeByLong(this long value)
        {
            if (value <= 0)
            {
                return DateTime.MinValue;
            }
            return DateTime.ParseExact(value.ToString().PadRight(14, '0'), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        public static string ToDateTimeStrByLong(this long value, string format = "yyyy-MM-dd HH:mm:ss")
        {
            return value.ToDateTimeByLong().ToString(format);
        }

        /// <summary>"20240305140709" in the given format ("yyyy-MM-dd HH:mm:ss" by default); text that is no time number comes back unchanged.</summary>
        public static string NumberToDate(this string str, string format = "yyyy-MM-dd HH:mm:ss")
        {
            DateTime time;
            return TryParseNumber(str, out time) ? time.ToString(format) : str;
        }

        /// <summary>"20240305" or "20240305140709" as "2024-03-05".</summary>
        public static string NumberToShortDate(this string str)
        {
            return str.NumberToDate("yyyy-MM-dd");
        }

        /// <summary>"20240305140709" as "2024-03-05 14:07:09".</summary>
        public static string ToDate(this string str)
        {
            return str.NumberToDate("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>"20240305140709" as "2024-03-05".</summary>
        public static string ToShortDate(this string str)
        {
            return str.NumberToDate("yyyy-MM-dd");
        }

        /// <summary>yyyyMMddHHmmss as yyyyMMdd.</summary>
        public static int ToShortInt(this long value)
        {
            return (int)value.ToDateTimeByLong().ToShortValue();
        }

        /// <summary>A mainland mobile number: 11 digits beginning with 1.</summary>
        public static bool IsNullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool IsMobile(this string str)
        {
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^1\d{10}$");
        }

        /// <summary>An account: 4 to 20 letters, digits or underscores.</summary>
        public static bool IsAccount(this string str)
        {
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^[A-Za-z0-9_]{4,20}$");
        }

        /// <summary>A password: 6 to 20 visible ASCII characters, no spaces.</summary>
        public static bool IsPassword(this string str)
        {
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^[\x21-\x7E]{6,20}$");
        }

        /// <summary>The first length characters of the text (all of it when shorter).</summary>
        public static string HandleSubstring(this string str, int length)
        {
            if (string.IsNullOrEmpty(str) || str.Length <= length)
            {
                return str ?? string.Empty;
            }
            return str.Substring(0, length);
        }

        /// <summary>An amount cut (not rounded) to two decimals: "12.3456" gives "12.34".</summary>
        public static string GetSubDecmail(this string str)
        {
            int dot = str == null ? -1 : str.IndexOf('.');
            return dot < 0 || str.Length - dot <= 3 ? str : str.Substring(0, dot + 3);
        }

        /// <summary>The number padded on the left with zeros to length digits: 7 with 3 gives "007".</summary>
        public static string PushZero(this int value, int length)
        {
            return value.ToString().PadLeft(length, '0');
        }

        public static string ListToString<T>(this IEnumerable<T> list, string separator)
        {
            return list == null ? string.Empty : string.Join(separator, list);
        }

        public static string Join<T>(this IEnumerable<T> array, string separator = ",")
        {
            return string.Join(separator, array);
        }

        public static string[] SplitRemoveEmpty(this string str, string separator)
        {
            return (str ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static List<string> SplitToList(this string str, char separator = ',')
        {
            return (str ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static bool TryParseNumber(string str, out DateTime time)
        {
            time = DateTime.MinValue;
            if (string.IsNullOrEmpty(str) || !Regex.IsMatch(str, @"^\d{8}(\d{4}|\d{6})?$"))
            {
                return false;
            }
            return DateTime.TryParseExact(str.PadRight(14, '0'), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
        }
    }
}

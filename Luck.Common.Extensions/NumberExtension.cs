/*
 * Converts between decimal amounts and long integers scaled by 100, which is the scale both
 * ToMoney and ToPoint use, and formats decimals without trailing zeros. Scaling up multiplies and
 * then rounds. Scaling down divides as decimal, except in DiviOneHundred, which stays integral.
 */
using System;

namespace Luck.Common.Extensions
{
    public static class NumberExtension
    {
        public static long MulOneHundred(this decimal num)
        {
            // Convert.ToInt64 rounds to the nearest integer, with halves going to even: 12.345m
            // becomes 1234.5 and then 1234.
            return Convert.ToInt64(num * 100);
        }
        public static long MulOneHundred(this int num)
        {
            return Convert.ToInt64(num * 100);
        }

        public static long ToMoney(this decimal num)
        {
            return num.MulOneHundred();
        }

        public static long ToPoint(this decimal num)
        {
            return num.MulOneHundred();
        }

        public static decimal DivOneHundred(this long num)
        {
            return Convert.ToDecimal(num) / 100;
        }
        public static decimal DiviTenThousands(this long num)
        {
            return Convert.ToDecimal(num) / 10000;
        }

        public static decimal ToMoney(this long num)
        {
            return num.DivOneHundred();
        }

        public static decimal ToPoint(this long num)
        {
            return num.DivOneHundred();
        }

        /// <summary>
        /// Integer division truncates toward zero, so 199 gives 1 here, while DivOneHundred gives
        /// 1.99.
        /// </summary>
        public static long DiviOneHundred(this long num)
        {
            return num / 100;
        }

        /// <summary>
        /// 格式化小数位，去除末尾的0
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string RemoveZero(this decimal num)
        {
            // At most four decimals are kept and any further digits are rounded: 2.123456m gives
            // "2.1235", and 1.5000m gives "1.5".
            return num.ToString("0.####");
        }

        public static decimal RemoveZeroNum(this decimal num)
        {
            return num.ToString("0.####").ToDecimal(num);
        }
    }
}

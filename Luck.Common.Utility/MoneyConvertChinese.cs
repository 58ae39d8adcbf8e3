/*
 * Writes an amount in Chinese capital numerals. MoneyToChinese parses and rounds the text, splits
 * it into yuan, jiao and fen, and passes the yuan part to IntegerToChinese. IntegerToChinese walks
 * the digits from the left in groups of four, adding a place unit after each nonzero digit and a
 * group unit (万, 亿) after each group that holds a digit. A run of zeros between nonzero digits
 * becomes a single 零.
 */
using System;
using System.Globalization;
using System.Text;

namespace Luck.Common.Utility
{
    /// <summary>An amount written out in Chinese capital numerals, as a receipt's total in words (壹佰贰拾元伍角).</summary>
    public static class MoneyConvertChinese
    {
        /// <summary>
        /// Digits is indexed by a digit's value, Units by the digit's place within its group of
        /// four, and GroupUnits by the group's index counted from the right.
        /// </summary>
        private const string Digits = "零壹贰叁肆伍陆柒捌玖";
        private static readonly string[] Units = { "", "拾", "佰", "仟" };
        private static readonly string[] GroupUnits = { "", "万", "亿", "万亿" };

        /// <summary>
        /// "120.5" gives "壹佰贰拾元伍角", "10.05" "壹拾元零伍分", "0" "零元整"; the amount is rounded
        /// to the fen. Text that is no number gives an empty string.
        /// </summary>
        public static string MoneyToChinese(string money)
        {
            decimal value;
            // NumberStyles.Number with the invariant culture accepts a sign, a '.' point and ','
            // separators, so "1,234.5" parses as 1234.5.
            if (!decimal.TryParse(money, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            if (value < 0)
            {
                sb.Append("负");
                value = -value;
            }
            // Rounding happens after the sign is removed, so a half always rounds away from zero:
            // "-1.005" becomes 1.01 and gives 负壹元零壹分.
            value = Math.Round(value, 2, MidpointRounding.AwayFromZero);
            long integer = (long)Math.Truncate(value);
            // With two decimals left, the difference times 100 is a whole number from 0 to 99;
            // 120.5 gives a fraction of 50, so jiao is 5 and fen is 0.
            int fraction = (int)((value - integer) * 100);
            int jiao = fraction / 10, fen = fraction % 10;
            if (integer > 0)
            {
                sb.Append(IntegerToChinese(integer)).Append("元");
            }
            // With no jiao or fen the text ends in 整; "0.001" rounds to zero yuan, so it gets 零元
            // first and gives 零元整.
            if (jiao == 0 && fen == 0)
            {
                if (integer == 0)
                {
                    sb.Append("零元");
                }
                sb.Append("整");
                return sb.ToString();
            }
            // Jiao and fen are written without 元 when the yuan part is 0 ("0.5" gives 伍角); a zero
            // jiao between yuan and a fen is written as 零.
            if (jiao > 0)
            {
                sb.Append(Digits[jiao]).Append("角");
            }
            else if (integer > 0)
            {
                sb.Append("零");
            }
            if (fen > 0)
            {
                sb.Append(Digits[fen]).Append("分");
            }
            return sb.ToString();
        }

        private static string IntegerToChinese(long number)
        {
            string digits = number.ToString(CultureInfo.InvariantCulture);
            var sb = new StringBuilder();
            // pendingZero remembers skipped zeros so that one 零 is written before the next nonzero
            // digit; groupHasDigit keeps a group unit off a group of four zeros.
            bool pendingZero = false, groupHasDigit = false;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[i] - '0';
                // pos counts places from the right, so pos % 4 picks the place unit and pos / 4
                // the group.
                int pos = digits.Length - 1 - i;
                if (d == 0)
                {
                    pendingZero = true;
                }
                else
                {
                    if (pendingZero && sb.Length > 0)
                    {
                        sb.Append("零");
                    }
                    pendingZero = false;
                    groupHasDigit = true;
                    sb.Append(Digits[d]).Append(Units[pos % 4]);
                }
                // A group ends at pos % 4 == 0. For 100000000 the 万 group holds only zeros and
                // gets no unit, giving 壹亿. pendingZero is not reset at a group's end, so 10001
                // gives 壹万零壹.
                if (pos % 4 == 0)
                {
                    if (groupHasDigit)
                    {
                        sb.Append(GroupUnits[pos / 4]);
                    }
                    groupHasDigit = false;
                }
            }
            return sb.ToString();
        }
    }
}

using System.Text;

namespace Luck.Common.Utility
{
    /// <summary>
    /// The spelling code of a name: the first letter of each character's pinyin ("储值卡" gives
    /// "CZK"), Latin letters upper-cased, digits, punctuation and spaces left out. The initial is
    /// read from the character's GB2312 code, whose first level is ordered by pinyin, so it does not
    /// depend on the culture's sort order; characters outside that level give no letter.
    /// </summary>
    public static class PinYinHelper
    {
        private static readonly int[] Starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string Initials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string GetSpellCode(string text)
        {
            var sb = new StringBuilder();
            var gb2312 = Encoding.GetEncoding("gb2312");
            foreach (var c in text ?? string.Empty)
            {
                if (c < 128)
                {
                    if (char.IsLetter(c))
                    {
                        sb.Append(char.ToUpperInvariant(c));
                    }
                    continue;
                }
                var bytes = gb2312.GetBytes(c.ToString());
                if (bytes.Length != 2)
                {
                    continue;
                }
                int code = bytes[0] * 256 + bytes[1];
                for (int i = 0; i < Initials.Length; i++)
                {
                    if (code >= Starts[i] && code < Starts[i + 1])
                    {
                        sb.Append(Initials[i]);
                        break;
                    }
                }
            }
            return sb.ToString();
        }
    }
}

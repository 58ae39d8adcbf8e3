/*
 * Renders text or bytes as lowercase two-digit hex strings, and integers as uppercase hex.
 * StringToHexString goes through ByteToHexString, which adds a round trip through
 * Encoding.Default. Hex digits survive that round trip unchanged, so "A" becomes "41".
 */
using System.Text;

namespace Luck.Common.Print
{
    public class HexHelper
    {
        /// <summary>
        /// 字符串转化为16进制字符串
        /// </summary>
        public static string StringToHexString(string s)
        {
            return ByteToHexString(System.Text.Encoding.UTF8.GetBytes(s));
        }

        public static string TenToHexString(int value)
        {
            // X2 pads to at least two uppercase digits: 10 gives 0A and 300 gives 12C.
            return value.ToString("X2");
        }

        /// <summary>
        /// byte数组转字符串
        /// </summary>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public static string ByteToHexString(byte[] valueArr)
        {
            string returnStr = string.Empty;

            for (int i = 0; i < valueArr.Length; i++)
            {
                returnStr += valueArr[i].ToString("x2");
            }

            return StringToUTF8(returnStr); //安卓机一定要转utf8
        }

        public static string StringToUTF8(string s)
        {
            byte[] gb;
            gb = System.Text.Encoding.Default.GetBytes(s);
            return System.Text.Encoding.UTF8.GetString(gb);
        }
    }
}

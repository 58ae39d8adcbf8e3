/*
 * Builds hex text for the printer. Strings are UTF-8 encoded and each byte is written as two
 * lowercase hex digits, while a single integer is written in uppercase.
 */
using System;
using System.Text;

namespace Luck.Utils.Printer
{
    public class HexHelper
    {
        /// <summary>
        /// 需要打印的数据
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringToHexString(string s)
        {
            // "A" encodes to the byte 0x41 and comes back as "41"; a character that takes three
            // UTF-8 bytes gives six hex digits.
            return ByteToHexString(Encoding.UTF8.GetBytes(s));
        }
        /// <summary>
        /// 10进制转化成16进制字符串为位置值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string TenToHexString(int value)
        {
            // X2 pads to at least two uppercase digits: 10 gives "0A", while 300 gives "12C".
            return value.ToString("X2");
        }
        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public static string ByteToHexString(byte[] valueArr)
        {
            string str = string.Empty;
            for (int i = 0; i < valueArr.Length; i++)
            {
                str += valueArr[i].ToString("x2");
            }
            return StringToUTF8(str);
        }
        /// <summary>
        /// 输出十六进制
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringToUTF8(string s)
        {
            // The text is encoded with Encoding.Default and decoded as UTF-8; when
            // Encoding.Default writes it as the same bytes UTF-8 would, the string comes back
            // unchanged.
            Byte[] GBYTE = Encoding.Default.GetBytes(s);
            return Encoding.UTF8.GetString(GBYTE);
        }
    }
}

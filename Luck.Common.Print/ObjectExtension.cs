/*
 * Provides extension methods for receipt text and data. They cover GBK-width truncation and
 * padding, hex and UTF-8 conversion, and decimal formatting. They also cover Unix timestamps,
 * Bitmap/Base64 conversion and adding separators to a 14-character date-time string. Widths are
 * measured in code page 936 bytes, so a Chinese character counts as two and a letter as one.
 * Base64ToImage is the decoder ESCPOSCmd.SetBitmap relies on.
 */
using System;
using System.Drawing.Imaging;
using System.Text;

namespace Luck.Common.Print
{
    /// <summary>
    /// 小票拓展方法
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// 截取字符串（1汉字占2Byte 1字母占1Byte）
        /// </summary>
        /// <param name="RawString"></param>
        /// <param name="Length"></param>
        /// <param name="fill"></param>
        /// <returns></returns>
        public static string SubStringByByte(this string RawString, int Length, string fill = "...")
        {
            // Widths are counted in GBK bytes (code page 936), 2 per Chinese character and 1 per
            // letter. A string that fits is returned unchanged.
            // Otherwise fill is appended after the cut, so the result is longer than Length:
            // "abcdef" with 4 gives "abcd...".
            if (Encoding.GetEncoding(936).GetBytes(RawString.ToCharArray()).Length <= Length)
            {
                return RawString;
            }
            return Encoding.GetEncoding(936).GetString(Encoding.GetEncoding(936).GetBytes(RawString.ToCharArray()), 0, Length) + fill;
        }


        /// <summary>
        /// 左对齐一定位数并补齐(中文和半角字符对齐处理)
        /// </summary>
        /// <param name="str"></param>
        public static string PadLeftChar(this string str, int totalWidth, char paddingChar = ' ')
        {
            // Padding goes before the text. count turns the byte shortfall into a char count. For
            // example, 中文 (2 chars, 4 bytes) with totalWidth 8 gives count 6, adding four pad
            // chars for a total of 8 bytes. Strings already as wide or wider come back unchanged
            // and are never cut.
            int length = Encoding.GetEncoding(936).GetBytes(str.ToCharArray()).Length;
            if (totalWidth > length)
            {
                int count = str.Length + (totalWidth - length);
                return str.PadLeft(count, paddingChar);
            }
            return str;
        }

        /// <summary>
        /// 右对齐一定位数并补齐(中文和半角字符对齐处理)
        /// </summary>
        /// <param name="str"></param>
        public static string PadRightChar(this string str, int totalWidth, char paddingChar = ' ')
        {
            // This uses the same width calculation as PadLeftChar, but the padding goes after the
            // text.
            int length = Encoding.GetEncoding(936).GetBytes(str.ToCharArray()).Length;
            if (totalWidth > length)
            {
                int count = str.Length + (totalWidth - length);
                return str.PadRight(count, paddingChar);
            }
            return str;
        }
        /// <summary>
        /// 字符串转化为16进制字符串
        /// </summary>
        public static string ToHexString(this string s)
        {
            // Produces lowercase hex of the UTF-8 bytes, without the Encoding.Default step that
            // HexHelper.StringToHexString adds.
            return ToHexString(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// 字符串转化为Byte
        /// </summary>
        public static byte[] ToBytes(this string s, Encoding encoding)
        {
            return encoding.GetBytes(s);
        }

        /// <summary>
        /// GBK转UTF8
        /// </summary>
        public static string ToUTF8(this string s)
        {
            byte[] gb;
            // The string makes a round trip through Encoding.Default. Characters that encoding
            // cannot represent come back replaced, and all others come back unchanged.
            gb = Encoding.Default.GetBytes(s);
            return Encoding.UTF8.GetString(Encoding.Convert(Encoding.Default, Encoding.UTF8, gb));
        }

        /// <summary>
        /// byte数组转16进制字符串
        /// </summary>
        public static string ToHexString(this byte[] valueArr)
        {
            string returnStr = string.Empty;

            for (int i = 0; i < valueArr.Length; i++)
            {
                returnStr += valueArr[i].ToString("x2");
            }

            return returnStr;
        }

        /// <summary>
        /// byte数组转字符串
        /// </summary>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public static string ToUTF8(this byte[] valueArr)
        {
            return Encoding.UTF8.GetString(valueArr);
        }

        /// <summary>
        /// 去除小数多余0
        /// </summary>
        public static string RemoveZero(this decimal num)
        {
            // Formats to at most four decimals, rounded and without trailing zeros: 12.50 gives
            // 12.5, 3.00 gives 3 and 1.23456 gives 1.2346. The decimal separator follows the
            // current culture.
            string format = "0.####";

            return num.ToString(format);
        }

        /// <summary>
        /// 保留2位小数
        /// </summary>
        public static string ToF2(this decimal num)
        {
            // Always formats to exactly two decimals, rounded: 3 gives 3.00.
            string format = "f2";

            return num.ToString(format);
        }

        /// <summary>
        /// 计算时间戳
        /// </summary>
        public static int DateTimeToUnixInt(this DateTime time)
        {
            // TimeZone.ToLocalTime treats the unspecified epoch as UTC and shifts it to local
            // time. The subtraction ignores DateTime.Kind, so time must be local clock time. In
            // UTC+8 the local epoch is 08:00 on the epoch day, and 08:01 that day gives 60.
            DateTime unixTimeStamp = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            int timestamp = (int)(time - unixTimeStamp).TotalSeconds; // 相差秒数
            return timestamp;
        }
        /// <summary>
        /// Bitmap转 Base64
        /// </summary>
        /// <param name="bmp"></param>
        public static string BitmapToBase64(this System.Drawing.Bitmap bmp)
        {
            String result = "";

            try
            {
                // Uses the same JPEG encoding and empty-string fallback as
                // ImageHelper.BitmapToBase64.
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                result = Convert.ToBase64String(arr);
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Base64 转 Bitmap
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap Base64ToImage(this string base64Str)
        {
            System.Drawing.Bitmap bmp = null;
            try
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(base64Str));
                using (System.Drawing.Bitmap tmp = new System.Drawing.Bitmap(ms))
                {
                    // The image is copied so the stream can be closed. Invalid Base64 or image
                    // data makes this method return null.
                    bmp = new System.Drawing.Bitmap(tmp);
                }
                ms.Close();
            }
            catch (Exception)
            {
                bmp = null;
            }
            return bmp;

        }

        public static string NumberToDate(this string str)
        {
            // Expects 14 characters in the form yyyyMMddHHmmss. Each Insert index already counts
            // the separators added before it, so 12345678901234 becomes 1234-56-78 90:12:34. A
            // null string throws NullReferenceException at the length check.
            if (str.Length != 14)
            {
                throw new Exception("字符串格式不正确");
            }
            return str.Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");

        }
    }
}

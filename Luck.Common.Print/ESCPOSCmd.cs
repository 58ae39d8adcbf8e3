/*
 * Builds ESC/POS command byte sequences for receipt printers. Each method returns a fresh array
 * that callers append to the print buffer in order. Formatting set by these commands, such as
 * alignment, bold, underline and line spacing, stays in effect on the printer until it is changed
 * again or Init resets it. The image methods decode Base64, turn the bitmap into bands through
 * BytesHelper, and wrap the bands with zero line spacing and centring.
 */
using System.Drawing;

namespace Luck.Common.Print
{
    /// <summary>
    /// Esc指令
    /// </summary>
    public class ESCPOSCmd
    {
        /// <summary>
        /// These are the control byte values named after their ASCII meanings. The command builders
        /// below write the same values as literals.
        /// </summary>
        public const byte ESC = 0x1B; //Escape
        public const byte FS = 0x1C; //Text delimiter
        public const byte GS = 0x1D; //Group separator
        public const byte DLE = 0X10;//Data link escape
        public const byte EOT = 0x04;//End of transmission
        public const byte ENQ = 0x05;//Enquiry character
        public const byte SP = 0x20; //Spaces
        public const byte HT = 0x09; //Horizontal list
        public const byte LF = 0x0A; //Print and wreath
        public const byte CR = 0x0D; //Home key
        public const byte FF = 0x0C; //Carriage control
        public const byte CAN = 0x18;//Cancel the print data

        /// <summary>
        /// 初始化打印机
        /// </summary>
        public static byte[] Init()
        {
            byte[] bytes = new byte[] { 0x1b, 0x40 };
            return bytes;
        }

        /// <summary>
        /// 设置打印浓度
        /// </summary>
        /// <returns></returns>
        public static byte[] SetPrinterDarkness(int value)
        {
            // This is GS ( E with pL=4, pH=0 and two fixed parameter bytes, followed by value as a
            // 16-bit big-endian number: 300 becomes 0x01, 0x2C. Only the low 16 bits of value are
            // sent.
            byte[] bytes = new byte[] { 0x1D, 0x28, 0x45, 0x04, 0x00, 0x05, 0x05, (byte)(value >> 8), (byte)value };

            return bytes;
        }

        /// <summary>
        /// 走纸，换行  收据模式有效
        /// lineNum:行数
        /// </summary>
        public static byte[] NextLine(int lineNum)
        {
            // One LF byte is written per line. A count of zero gives an empty array, and a
            // negative count throws when the array is created.
            byte[] nextBytes = new byte[lineNum];
            for (int i = 0; i < lineNum; i++)
            {
                nextBytes[i] = (byte)0x0A;
            }
            return nextBytes;
        }

        /// <summary>
        /// 一行
        /// </summary>
        public static byte[] NextLine()
        {
            return NextLine(1);
        }

        /// <summary>
        /// 设置行间距
        /// </summary>
        public static byte[] SetLineSpace(int height)
        {
            // ESC 3 takes a single byte, so height is truncated modulo 256: a height of 300 sends
            // 44.
            byte[] lineHeightBytes = new byte[] { 0x1B, 0x33, (byte)height };
            return lineHeightBytes;
        }

        /// <summary>
        /// 恢复默认行间距
        /// </summary>
        public static byte[] SetDefaultLineSpace()
        {
            byte[] lineHeightBytes = new byte[] { 0x1B, 0x32 };
            return lineHeightBytes;
        }

        /// <summary>
        /// 字体下划线
        /// </summary>
        public static byte[] UnderlineWithOneDotWidthOn()
        {
            byte[] linToTwo = new byte[] { 0x1B, 0x2D, 0x01 };
            return linToTwo;
        }

        /// <summary>
        /// 字体下划线 大小
        /// </summary>
        public static byte[] UnderlineWithTwoDotWidthOn()
        {
            byte[] lin2 = new byte[] { 0x1B, 0x2D, 0x02 };
            return lin2;
        }

        /// <summary>
        /// 取消字体下划线
        /// </summary>
        public static byte[] UnderlineOff()
        {
            byte[] linOff = new byte[] { 0x1B, 0x2D, 0x00 };
            return linOff;
        }

        /// <summary>
        /// 粗体
        /// </summary>
        public static byte[] BoldOn()
        {
            // ESC E uses only the lowest bit of its argument, so 0x0F switches bold on just as
            // 0x01 would.
            byte[] boldOn = new byte[] { 0x1B, 0x45, 0X0F };
            return boldOn;
        }

        /// <summary>
        /// 普通字体
        /// </summary>
        public static byte[] BoldOff()
        {
            byte[] boldOff = new byte[] { 0x1B, 0x45, 0X00 };
            return boldOff;
        }

        /// <summary>
        /// 左对齐
        /// </summary>
        public static byte[] AlignLeft()
        {
            byte[] alignLeft = new byte[] { 0x1B, 0x61, 0x00 };
            return alignLeft;
        }

        /// <summary>
        /// 居中
        /// </summary>
        public static byte[] AlignCenter()
        {
            byte[] alignCenter = new byte[] { 0x1B, 0x61, 0x01 };
            return alignCenter;
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        public static byte[] AlignRight()
        {
            byte[] alignRight = new byte[] { 0x1B, 0x61, 0x02 };
            return alignRight;
        }

        /// <summary>
        /// 打印模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static byte[] PrintMode(int mode)
        {
            // ESC ! treats mode as a bit field that selects font, emphasis, double height, double
            // width and underline. Values above 255 keep only their low byte.
            byte[] printMode = new byte[] { 0x1B, 0x21, (byte)mode };
            return printMode;
        }

        /// <summary>
        /// 打印图片
        /// </summary>
        private static byte[] SetBitmap(Bitmap bitmap, int mode)
        {
            // The order of steps matters. ESC 3 0 removes the gap between bands so the image
            // prints without white stripes, centring applies to the bands, and the trailing LF
            // plus ESC 2 flush the last band and restore default line spacing. Alignment is left
            // centred afterwards.
            return BytesHelper.ConcatBytes(BytesHelper.ConcatBytes(BytesHelper.ConcatBytes(new byte[] { 0x1B, 0x33, 0x00 }, AlignCenter()), BytesHelper.GetBytesFromBitMap(bitmap, mode)), new byte[] { 0x0A, 0x1B, 0x32 });
        }

        /// <summary>
        /// 打印base64 图片
        /// </summary>
        /// <param name="base64"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static byte[] SetBitmap(string base64, int mode)
        {
            // Base64ToImage returns null for invalid Base64 or image data, and the Width access
            // inside BytesHelper then throws NullReferenceException.
            return SetBitmap(base64.Base64ToImage(), mode);
        }

        /// <summary>
        /// 打印图片（xprinter专用）
        /// </summary>
        private static byte[] SetBitmap2(Bitmap bitmap, int mode)
        {
            // This wraps the bands the same way as SetBitmap but uses GetBytesByBitMap, so the
            // last 24-dot band keeps the rows that do not fill a full band.
            return BytesHelper.ConcatBytes(BytesHelper.ConcatBytes(BytesHelper.ConcatBytes(new byte[] { 0x1B, 0x33, 0x00 }, AlignCenter()), BytesHelper.GetBytesByBitMap(bitmap, mode)), new byte[] { 0x0A, 0x1B, 0x32 });
        }

        /// <summary>
        /// 打印base64 图片(xprinter专用)
        /// </summary>
        /// <param name="base64"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static byte[] SetBitmap2(string base64, int mode)
        {
            return SetBitmap2(base64.Base64ToImage(), mode);
        }

        /// <summary>
        /// 切页 收据模式有效
        /// </summary>
        public static byte[] Cut()
        {
            // GS V with argument 1 selects a partial cut.
            byte[] cut = new byte[] { 0x1D, 0x56, 0x01 };
            return cut;
        }

        /// <summary>
        /// 左边界
        /// </summary>
        public static byte[] LeftMargin(int left)
        {
            // This is GS L with nH fixed at 0, so only left values from 0 to 255 dots are
            // represented; larger values wrap.
            byte[] left_margin = new byte[] { 0x1D, 0x4C, (byte)left, 0x00 };
            return left_margin;
        }

        /// <summary>
        /// 页模式下走纸
        /// </summary>
        public static byte[] Go()
        {
            byte[] go = new byte[] { 0x1C, 0x28, 0x4C, 0x02, 0x00, 0x42, 0x31 };
            return go;
        }
    }
}

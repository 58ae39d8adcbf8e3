/*
 * Builds raw ESC/POS command bytes for a receipt printer. Each static method returns a new byte
 * array, and callers concatenate the arrays in print order before sending them. Nothing is kept
 * between calls, but the printer keeps settings such as alignment, bold and line spacing until
 * another command changes them, so order matters. ESCPOSCommand in the same namespace wraps each
 * method as a hex string.
 */
using System.Drawing;
using Luck.Common.Extensions;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// ESC/POS命令集
    /// </summary>
    public class ESCPOSCmd
    {
        /// <summary>
        /// These are ASCII control codes that open or make up ESC/POS commands; ESC, GS and FS
        /// prefix most of the multi-byte commands below.
        /// </summary>
        public const byte ESC = 0x1B;
        public const byte FS = 0x1C;
        public const byte GS = 0x1D;
        public const byte DLE = 0x10;
        public const byte EOT = 0x04;
        public const byte ENQ = 0x05;
        public const byte SP = 0x20;
        public const byte HT = 0x09;
        public const byte LF = 0x0A;
        public const byte CR = 0x0D;
        public const byte FF = 0x0C;
        public const byte CAN = 0x18;

        /// <summary>
        /// 初始化打印机
        /// 命令已测试可用
        /// </summary>
        /// <returns></returns>
        public static byte[] Init()
        {
            // ESC @ clears formatting left by earlier jobs, so it belongs at the start of a job.
            return new byte[] { ESC, 0X40 };
        }

        /// <summary>
        /// 设置打印机浓度
        /// 命令已测试
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] SetPrinterDarkness(int value)
        {
            // The darkness value goes out as two bytes, high byte first: 300 becomes 0x01, 0x2C.
            // Only the low 16 bits survive.
            return new byte[] { 0x1D, 0x28, 0x45, 4, 0x00, 5, 0x05, (byte)(value >> 8), (byte)value };
        }
        /// <summary>
        /// 打印并将打印纸向前移动X行
        /// 命令已测试
        /// </summary>
        /// <param name="lineNum">打印机每次换行行数</param>
        /// <returns></returns>
        public static byte[] NextLine(int lineNum)
        {
            // One LF is written per line, e.g. 3 gives 0A 0A 0A. A count of 0 yields an empty
            // array, and a negative count throws OverflowException when the array is allocated.
            byte[] data = new byte[lineNum];
            for (int i = 0; i < lineNum; i++)
            {
                //0A 换行
                data[i] = 0x0A;
            }
            return data;
        }

        /// <summary>
        /// 打印并将打印纸向前移动 1  行
        /// </summary>
        /// <returns></returns>
        public static byte[] NextLine()
        {
            return NextLine(1);
        }

        #region 控制打印机打印格式
        /// <summary>
        /// 设置行间距为X点行
        /// 命令已测试
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        public static byte[] SetLineSpace(int height)
        {
            // ESC 3 n takes one byte, so only 0 to 255 dots fit, and 256 is cast to 0.
            // SetDefaultLineSpace undoes this setting.
            return new byte[] { ESC, 0x33, (byte)height };
        }

        /// <summary>
        /// 设置打印机使用标准1/6英寸的标准设置行间距
        /// 命令已测试可用
        /// </summary>
        /// <returns></returns>
        public static byte[] SetDefaultLineSpace()
        {
            return new byte[] { ESC, 0x32 };
        }

        /// <summary>
        /// 设置下划线单线
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] UnderlineWithOneDotWidthOn()
        {
            // ESC - n uses 1 for a single-dot underline and 2 for a double one; UnderlineOff sends
            // 0 to stop underlining.
            return new byte[] { ESC, 0x2D, 0x01 };
        }

        /// <summary>
        /// 设置下划线双线
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] UnderlineWithTwoDotWidthOn()
        {
            return new byte[] { ESC, 0x2D, 0x02 };
        }

        /// <summary>
        /// 取消使用下划线
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] UnderlineOff()
        {
            return new byte[] { ESC, 0x2D, 0x00 };
        }

        /// <summary>
        /// 加粗字体
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] BoldOn()
        {
            // ESC E acts on the lowest bit of n, so 0x0F turns bold on and BoldOff's 0x00 turns it
            // off.
            return new byte[] { ESC, 0x45, 0x0F };
        }

        /// <summary>
        /// 字体为常规效果
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] BoldOff()
        {
            return new byte[] { ESC, 0x45, 0x00 };
        }

        /// <summary>
        /// 内容左对齐
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] AlignLeft()
        {
            // ESC a n uses 0 for left, 1 for centre and 2 for right, and the setting holds for
            // later lines until changed.
            return new byte[] { ESC, 0x61, 0x00 };
        }

        /// <summary>
        /// 内容居中对齐
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] AlignCenter()
        {
            return new byte[] { ESC, 0x61, 0x01 };
        }

        /// <summary>
        /// 内容右对齐
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] AlignRight()
        {
            return new byte[] { ESC, 0x61, 0x02 };
        }

        /// <summary>
        /// 改变打印模式
        /// 命令已测试
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static byte[] PrintMode(int mode)
        {
            // mode is cast to a byte and sent as the ESC ! bit field; 0 restores the normal font.
            return new byte[] { ESC, 0x21, (byte)mode };
        }
        #endregion
        #region 图形设置等其他命令（重打印要写入缓冲区内容）
        /// <summary>
        /// 居中打印位图
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private static byte[] SetBitmap(Bitmap bitmap, int mode)
        {
            // Line spacing is set to 0 first so the image's rows print without gaps, and the image
            // is centred. After the image, an LF ends the last row and ESC 2 restores default
            // spacing. Alignment stays centred afterwards.
            return ByteHelper.ConcatBytes(ByteHelper.ConcatBytes(ByteHelper.ConcatBytes(
                new byte[] { ESC, 0X33, 0X00 }, AlignCenter()), ByteHelper.GetBytesFromBitMap(bitmap, mode)), new byte[] { 0x0A, ESC, 0X32 });
        }

        /// <summary>
        /// The Base64 text is decoded to a Bitmap by ObjectExtension.Base64ToImage before framing;
        /// mode is passed through to ByteHelper.
        /// </summary>
        public static byte[] SetBitmap(string base64, int mode)
        {
            return SetBitmap(ObjectExtension.Base64ToImage(base64), mode);
        }


        /// <summary>
        /// Uses the same framing as SetBitmap, but the image bytes come from
        /// ByteHelper.GetBytesByBitMap.
        /// </summary>
        private static byte[] SetBitmap2(Bitmap bitmap, int mode)
        {
            return ByteHelper.ConcatBytes(ByteHelper.ConcatBytes(ByteHelper.ConcatBytes(
                new byte[] { ESC, 0X33, 0X00 }, AlignCenter()), ByteHelper.GetBytesByBitMap(bitmap, mode)), new byte[] { 0x0A, ESC, 0X32 });
        }

        public static byte[] SetBitmap2(string base64, int mode)
        {
            return SetBitmap2(ObjectExtension.Base64ToImage(base64), mode);
        }

        /// <summary>
        /// 切纸
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static byte[] Cut()
        {
            // GS V with m = 1 is a partial cut in the ESC/POS command set.
            return new byte[] { GS, 0x56, 0x01 };
        }

        /// <summary>
        /// 设置左起始位置
        /// 命令已测试
        /// </summary>
        /// <param name="left"></param>
        /// <returns></returns>
        public static byte[] LeftMargin(int left)
        {
            // GS L sends the margin as a low and a high byte, with the high byte fixed at 0, so
            // margins above 255 wrap: 300 becomes 44.
            return new byte[] { GS, 0x4C, (byte)left, 0x00 };
        }

        /// <summary>
        /// 移动到标签纸开始打印位置 插入加速到阶段
        /// </summary>
        /// <returns></returns>
        public static byte[] Go()
        {

            return new byte[] { 0x1C, 0x28, 0x4C, 0x02, 0x00, 0x42, 0x31 };
        }
        #endregion

    }
}

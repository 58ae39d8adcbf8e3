using Luck.Common.Extensions;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// ESC/POS命令集 Hex方法
    /// </summary>
    public class ESCPOSCommand
    {
        /// <summary>
        /// 初始化打印机
        /// 命令已测试可用
        /// </summary>
        /// <returns></returns>
        public static string Init()
        {
            // Each method here returns the same bytes as the matching ESCPOSCmd method as hex
            // text, so both classes produce identical printer output.
            return ESCPOSCmd.Init().ToHexString();
        }

        /// <summary>
        /// 设置打印机浓度
        /// 命令已测试
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetPrinterDarkness(int value)
        {
            return ESCPOSCmd.SetPrinterDarkness(value).ToHexString();
        }
        /// <summary>
        /// 打印并将打印纸向前移动X行
        /// 命令已测试
        /// </summary>
        /// <param name="lineNum">打印机每次换行行数</param>
        /// <returns></returns>
        public static string NextLine(int lineNum)
        {
            return ESCPOSCmd.NextLine(lineNum).ToHexString();
        }

        /// <summary>
        /// 打印并将打印纸向前移动 1  行
        /// </summary>
        /// <returns></returns>
        public static string NextLine()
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
        public static string SetLineSpace(int height)
        {
            return ESCPOSCmd.SetLineSpace(height).ToHexString();
        }

        /// <summary>
        /// 设置打印机使用标准1/6英寸的标准设置行间距
        /// 命令已测试可用
        /// </summary>
        /// <returns></returns>
        public static string SetDefaultLineSpace()
        {
            return ESCPOSCmd.SetDefaultLineSpace().ToHexString();
        }

        /// <summary>
        /// 设置下划线单线
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string UnderlineWithOneDotWidthOn()
        {
            return ESCPOSCmd.UnderlineWithOneDotWidthOn().ToHexString();
        }

        /// <summary>
        /// 设置下划线双线
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string UnderlineWithTwoDotWidthOn()
        {
            return ESCPOSCmd.UnderlineWithTwoDotWidthOn().ToHexString();
        }

        /// <summary>
        /// 取消使用下划线
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string UnderlineOff()
        {
            return ESCPOSCmd.UnderlineOff().ToHexString();
        }

        /// <summary>
        /// 加粗字体
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string BoldOn()
        {
            return ESCPOSCmd.BoldOn().ToHexString();
        }

        /// <summary>
        /// 字体为常规效果
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string BoldOff()
        {
            return ESCPOSCmd.BoldOff().ToHexString();
        }

        /// <summary>
        /// 内容左对齐
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string AlignLeft()
        {
            return ESCPOSCmd.AlignLeft().ToHexString();
        }

        /// <summary>
        /// 内容居中对齐
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string AlignCenter()
        {
            return ESCPOSCmd.AlignCenter().ToHexString();
        }

        /// <summary>
        /// 内容右对齐
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string AlignRight()
        {
            return ESCPOSCmd.AlignRight().ToHexString();
        }

        /// <summary>
        /// Print modes for SetBigFont (ESC ! n): Font0 is the normal font, Font48 sets double
        /// height (0x10) and double width (0x20).
        /// </summary>
        public enum PosOutFont
        {
            Font0 = 0,
            Font48 = 48
        }

        /// <summary>
        /// 调整打印倍数
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static string SetBigFont(int mode)
        {
            // This maps to ESCPOSCmd.PrintMode, so the mode byte can set other print mode bits as
            // well as size.
            return ESCPOSCmd.PrintMode(mode).ToHexString();
        }
        #endregion
        #region 图形设置等其他命令（重打印要写入缓冲区内容）
        public static string SetBitmap(string base64)
        {
            // Mode 33 is fixed here for every image; use ESCPOSCmd.SetBitmap directly to pick a
            // different mode.
            return ESCPOSCmd.SetBitmap(base64, 33).ToHexString();
        }

        /// <summary>
        /// This goes through the second conversion routine with the same mode 33.
        /// </summary>
        public static string SetBitmap2(string base64)
        {
            return ESCPOSCmd.SetBitmap2(base64, 33).ToHexString();
        }

        /// <summary>
        /// 切纸
        /// 命令已测试
        /// </summary>
        /// <returns></returns>
        public static string Cut()
        {
            return ESCPOSCmd.Cut().ToHexString();
        }

        /// <summary>
        /// 设置左起始位置
        /// 命令已测试
        /// </summary>
        /// <param name="left"></param>
        /// <returns></returns>
        public static string LeftMargin(int left)
        {
            return ESCPOSCmd.LeftMargin(left).ToHexString();
        }

        /// <summary>
        /// 移动到标签纸开始打印位置 插入加速到阶段
        /// </summary>
        /// <returns></returns>
        public static string Go()
        {

            return ESCPOSCmd.Go().ToHexString();
        }
        #endregion

    }
}

/*
 * Produces ESC/POS printer commands as hex strings so a caller can concatenate them into one print
 * job. Most methods take a byte command from ESCPOSCmd, convert it with ToHexString, and share no
 * state. SetAlignment picks one of the three alignment helpers. SetImageFile builds an image
 * command by hand: it zeroes line spacing, then emits one ESC * column-image block per 24-dot band
 * of the decoded bitmap, each ending in a line feed, and finally appends a left-margin command and
 * a line feed.
 */
using System.Drawing;
using System.Text;
using YKPrintService;
using ESCPOSCmd = Luck.Utils.Printer.ESCPOSCmd;
using HexHelper = Luck.Utils.Printer.HexHelper;
using ImageHelper = Luck.Utils.Printer.ImageHelper;

namespace Luck.Common.Print
{
    public class ESCPOSCommand
    {
        public static string Init()
        {
            return ESCPOSCmd.Init().ToHexString();
        }
        public static string SetPrinterDarkness(int value)
        {
            return ESCPOSCmd.SetPrinterDarkness(value).ToHexString();
        }
        public static string NextLine(int lineNum)
        {
            return ESCPOSCmd.NextLine(lineNum).ToHexString() ;
        }
        /// <summary>
        /// Emits a single line feed by calling the counted overload with 1.
        /// </summary>
        public static string NextLine()
        {
            return NextLine(1);
        }
        public static string SetLineSpace(int height)
        {
            return ESCPOSCmd.SetLineSpace(height).ToHexString();
        }

        public static string SetDefaultLineSpace()
        {
            return ESCPOSCmd.SetDefaultLineSpace().ToHexString();
        }

        public static string UnderlineWithOneDotWidthOn()
        {
            return ESCPOSCmd.UnderlineWithOneDotWidthOn().ToHexString();
        }

        public static string UnderlineWithTwoDotWidthOn()
        {
            return ESCPOSCmd.UnderlineWithTwoDotWidthOn().ToHexString();
        }

        public static string UnderlineOff()
        {
            return ESCPOSCmd.UnderlineOff().ToHexString();
        }
        public static string BoldOn()
        {
            return ESCPOSCmd.BoldOn().ToHexString();
        }
        public static string BoldOff()
        {
            return ESCPOSCmd.BoldOff().ToHexString();
        }

        public static string AlignLeft()
        {
            return ESCPOSCmd.AlignLeft().ToHexString();
        }
        public static string AlignCenter()
        {
            return ESCPOSCmd.AlignCenter().ToHexString();
        }

        public static string AlignRight()
        {
            return ESCPOSCmd.AlignRight().ToHexString();
        }
        public static string SetBigFont(int mode)
        {
            return ESCPOSCmd.PrintMode(mode).ToHexString();
        }
        public static string SetBitmap(string base64)
        {
            return ESCPOSCmd.SetBitmap(base64, 33).ToHexString();
        }

        public static string SetBitmap2(string base64)
        {
            return ESCPOSCmd.SetBitmap2(base64, 33).ToHexString();
        }

        public static string Cut()
        {
            return ESCPOSCmd.Cut().ToHexString();
        }

        public static string LeftMargin(int left)
        {
            return ESCPOSCmd.LeftMargin(left).ToHexString();
        }
        
        public static string Go()
        {
            return ESCPOSCmd.Go().ToHexString();
        }
        /// <summary>
        /// Any enum value other than Left, Middle or Right falls back to left alignment, so the
        /// result is never empty.
        /// </summary>
        public static string SetAlignment(eTextAlignment alignment)
        {
            string result = string.Empty;
            switch (alignment)
            {
                case eTextAlignment.Left:
                    result = AlignLeft();
                    break;
                case eTextAlignment.Middle:
                    result = AlignCenter();
                    break;
                case eTextAlignment.Right:
                    result = AlignRight();
                    break;
                default:
                    result = AlignLeft();
                    break;
            }
            return result;
        }
        /// <summary>
        /// 增加易可寿杰打印机小票图片的打印函数
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static string SetImageFile(string inputStr)
        {
            // The base64 string must decode to an image because pixels are read with GetPixel. A
            // pixel counts as dark only when its red channel is exactly 0.
            StringBuilder sb = new StringBuilder();
            Bitmap Bmp=ImageHelper.Base64StringToImage(inputStr);

            // ESC 3 with n = 0 sets line spacing to zero, so consecutive 24-dot bands print
            // without gaps between them.
            byte[] bit = { 0x1B, 0x33, 0x00 };
            sb.Append(bit.ToHexString());
            // The same three-byte array is reused as the per-column bit buffer, so it must be
            // cleared once the spacing command has been appended.
            bit[0] = 0x00;
            bit[1] = 0x00;
            bit[2] = 0x00;

            byte[] prefix ={ 0x1B, 0x2A, 0x00, 0x00, 0x00 };
            prefix[2] = 33;
            // Width is split little-endian into nL and nH; for a 300-pixel-wide image, nL = 44 and
            // nH = 1.
            prefix[3] = (byte)(Bmp.Width % 256);
            prefix[4] = (byte)(Bmp.Width / 256);

            // Band count is Height / 24 + 1. A 50-pixel-high image gives 3 bands covering rows 0
            // to 71, and rows at or past 50 stay as zero bits.
            for (int top = 0; top < Bmp.Height / 24 + 1; top++)//top:每行 
            {
                sb.Append(HexHelper.ByteToHexString(prefix));

                for (int x = 0; x < Bmp.Width; x++)
                {
                    for (int n = 0; n < 24; n++)
                    {
                        System.Drawing.Color color;
                        if ((top * 24 + n) < Bmp.Height)
                        {
                            color = Bmp.GetPixel(x, (top * 24) + n);
                            if (color.R == 0)
                            {
                                // Row n of the band lands in byte n / 8, with the top row as the
                                // most significant bit; for example, n = 10 sets mask 0x20 in byte
                                // 1.
                                bit[n / 8] += (byte)(0x80 >> (n % 8));
                            }
                        }
                    }
                    sb.Append(HexHelper.ByteToHexString(bit));
                    // Bits are added with +=, so the buffer must be cleared before the next column
                    // or its bits would carry over.
                    bit[0] = 0x00;
                    bit[1] = 0x00;
                    bit[2] = 0x00;
                }
                // A line feed closes each band's column data before the next ESC * prefix is
                // written.
                byte[] next ={ 0x0A };
                sb.Append(HexHelper.ByteToHexString(next));
            }

            // The GS L left-margin command with its fixed parameter bytes is appended after all
            // bands.
            byte[] left ={ 0x1D, 0x4C, 0x1F, 0x00 };
            sb.Append(HexHelper.ByteToHexString(left));

            sb.Append(NextLine());
            return sb.ToString();
        }
    }
}

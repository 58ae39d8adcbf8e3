/*
 * Sends ESC/POS-style control bytes straight to a receipt printer over raw TCP. PrinterData reads
 * the host and port from NetworkPrinterModel.IpPort and opens one TcpClient. It then resets the
 * printer, writes a fixed test page through the private helpers, cuts the paper and reports "1" or
 * "0". Each helper writes directly to the NetworkStream it is given, so the order of calls is the
 * order on paper, and an alignment set by one helper stays in force until another helper changes
 * it. PrintPic opens its own Socket and streams a Bitmap as bit-image bands that are 24 dots high.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Luck.Common.Print
{
    /// <summary>
    /// Api 辅助类
    /// </summary>
    public static class NetworkFunc
    {
        /// <summary>
        /// 打印机打印数据
        /// </summary>
        public static string PrinterData(TicketTypeEnum ticketType, string ticketMsg, eTicketPageWidth pageWidth, NetworkPrinterModel model)
        {
            // This default port applies when IpPort has no ",port" part. For "host,9101" the split
            // yields two parts and the port becomes 9101. A bare "host", or text with three or
            // more parts, keeps 9100 and uses the first part as the host.
            int port = 9100;
            string[] ipPortArr = model.IpPort.Split(',');
            if(ipPortArr.Length == 2)
            {
                // This parse runs before the try block, so a non-numeric port throws to the caller
                // instead of producing "0".
                port = Convert.ToInt32(ipPortArr[1]);
            }
            string ip = ipPortArr[0];
            var client = new TcpClient();

            try
            {
                #region 链接
                // A connect or write failure goes to the catch and yields "0". The finally block
                // closes the client on both paths.
                client.Connect(ip, port);
                NetworkStream stream = client.GetStream();
                #endregion

                #region 初始化打印机
                // ESC @ resets the printer state before anything else is written, so alignment or
                // modes left over from an earlier job do not carry into this one.
                byte[] clearSetting = { 0x1b, 0x40 };
                stream.Write(clearSetting, 0, clearSetting.Length);
                #endregion

                #region 打印内容

                // Alignment stays in effect for the text that follows, so centre is switched on
                // for the title and set back to left before the second line.
                SetCenterAlignText(ref stream);
                var str = "打印机测试";
                var friendlyTipByte = Encoding.Default.GetBytes(str);
                stream.Write(friendlyTipByte, 0, friendlyTipByte.Length);
                NextLine(ref stream);
                PrintSplitLine(pageWidth, ref stream);
                NextLine(ref stream);
                SetLeftAlignText(ref stream);
                friendlyTipByte = Encoding.Default.GetBytes("我又来了");
                stream.Write(friendlyTipByte, 0, friendlyTipByte.Length);
                NextLine(ref stream);
                NextLine(ref stream);
                NextLine(ref stream);
                NextLine(ref stream);
                NextLine(ref stream);
                NextLine(ref stream);
                #endregion

                #region 切纸

                // The cut is written after the line feeds and before the stream is closed.
                CutPrint(ref stream);

                #endregion

                #region 关闭链接
                stream.Close();
                #endregion

                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// 打印购票份小票信息
        /// </summary>
        /// <param name="field"></param>
        /// <param name="pageWidth"></param>
        private static void PrintTicketField(TicketField field, eTicketPageWidth pageWidth, ref NetworkStream stream)
        {
            // If enable is not 1, or value is null or empty, nothing is written, not even
            // alignment bytes.
            if (field.enable == 1 && !string.IsNullOrEmpty(field.value))
            {
                // A full-width colon joins label and value, e.g. name "合计" and value "12.00" give
                // "合计：12.00". No line break is written, so the caller must add NextLine.
                var printValue = $"{field.name}：{field.value}";

                switch (field.align)
                {
                    case "center":
                        SetCenterAlignText(ref stream);
                        break;
                    case "right":
                        SetRightAlignText(ref stream);
                        break;
                    default:
                        SetLeftAlignText(ref stream);
                        break;
                }
                var moneyRow = Encoding.Default.GetBytes(printValue);
                stream.Write(moneyRow, 0, moneyRow.Length);
                // Alignment goes back to left after each field, so the next writer starts from
                // left whatever this field's align was.
                SetLeftAlignText(ref stream);
            }
        }

        /// <summary>
        /// 打印购票份小票信息
        /// </summary>
        /// <param name="field"></param>
        /// <param name="pageWidth"></param>
        private static void PrintNoTitleTicketField(TicketField field, eTicketPageWidth pageWidth, ref NetworkStream stream)
        {
            if (field.enable == 1 && !string.IsNullOrEmpty(field.value))
            {
                switch (field.align)
                {
                    case "center":
                        SetCenterAlignText(ref stream);
                        break;
                    case "right":
                        SetRightAlignText(ref stream);
                        break;
                    default:
                        SetLeftAlignText(ref stream);
                        break;
                }
                // Unlike PrintTicketField, only the value is printed, and it first goes through
                // SubStringByByte with the page width and "..." as arguments. Align values other
                // than "center" and "right", including null, fall to left.
                var moneyRow = Encoding.Default.GetBytes(field.value.SubStringByByte((int)pageWidth, "..."));
                stream.Write(moneyRow, 0, moneyRow.Length);
                SetLeftAlignText(ref stream);
            }
        }

        /// <summary>
        /// 文字居左对齐
        /// </summary>
        private static void SetLeftAlignText(ref NetworkStream stream)
        {
            // Builds the three characters ESC, 'a', n, with n = 0 here. The centre and right
            // variants differ only in n being 1 and 2.
            var mStream = Encoding.Default.GetBytes(((char)27).ToString() + 'a' + '\0');
            stream.Write(mStream, 0, mStream.Length);
        }

        /// <summary>
        /// 文字居中对齐
        /// </summary>
        private static void SetCenterAlignText(ref NetworkStream stream)
        {
            var mStream = Encoding.Default.GetBytes(((char)27).ToString() + 'a' + '\u0001');
            stream.Write(mStream, 0, mStream.Length);
        }

        /// <summary>
        /// 文字居右对齐
        /// </summary>
        private static void SetRightAlignText(ref NetworkStream stream)
        {
            var mStream = Encoding.Default.GetBytes(((char)27).ToString() + 'a' + '\u0002');
            stream.Write(mStream, 0, mStream.Length);
        }

        /// <summary>
        /// 打印分割线
        /// </summary>
        private static void PrintSplitLine(eTicketPageWidth pageWidth, ref NetworkStream stream)
        {
            // The numeric value of pageWidth is the length handed to PadRightChar, with '-' as the
            // fill.
            var ticketSplitStr = "".PadRightChar((int)pageWidth, '-');
            var splitStrByte = Encoding.Default.GetBytes(ticketSplitStr);
            stream.Write(splitStrByte, 0, splitStrByte.Length);
        }

        /// <summary>
        /// 换行
        /// </summary>
        private static void NextLine(ref NetworkStream stream)
        {
            var mStream = Encoding.Default.GetBytes("\n");
            stream.Write(mStream, 0, mStream.Length);
        }

        /// <summary>
        /// 切纸
        /// </summary>
        private static void CutPrint(ref NetworkStream stream)
        {
            // GS 'V' 0 is the cut sequence that the test page writes after its feeds.
            var mStream = Encoding.Default.GetBytes(((char)29).ToString() + 'V' + '\0');
            stream.Write(mStream, 0, mStream.Length);
        }

        /// <summary>
        /// 打印图片
        /// </summary>
        private static void PrintPic(Bitmap bmp, string ipPort)
        {
            // Unlike PrinterData, ipPort here is passed whole to IPAddress.Parse, so it must be a
            // bare address with no port part. The port is always 9100.
            IPEndPoint printEP = new IPEndPoint(IPAddress.Parse(ipPort), 9100);//9100端口固定
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);//建立Socket连接
            socket.Connect(printEP);

            // The control bytes here are encoded with gb18030 rather than Encoding.Default.
            byte[] intCmdNL = Encoding.GetEncoding("gb18030").GetBytes("\x1B" + "@");
            socket.Send(intCmdNL, intCmdNL.Length, SocketFlags.None);//重置打印机
            byte[] intCmdNL2 = { 0x1B, 0x33, 0x00 };
            socket.Send(intCmdNL2, intCmdNL2.Length, SocketFlags.None);//设置密度

            byte[] data = new byte[3];
            data[0] = 0;
            data[1] = 0;
            data[2] = 0;
            Color pixelColor;
            // This is the ESC * header: byte 2 is set to 33, and bytes 3 and 4 hold the width as
            // low and high byte, e.g. width 300 gives 44 and 1.
            byte[] intCmd = { 0x1B, 0x2A, 0x00, 0x00, 0x00 };
            intCmd[2] = 33;
            intCmd[3] = (byte)(bmp.Width % 256);
            intCmd[4] = (byte)(bmp.Width / 256);
            // There is one band per 24 rows plus one more. Height 50 gives j = 0..2, with the
            // third band holding rows 48 and 49. Height 48 also gives three bands, the last of
            // them all zero bits.
            for (int j = 0; j < bmp.Height / 24 + 1; j++)
            {
                socket.Send(intCmd, intCmd.Length, SocketFlags.None);
                for (int i = 0; i < bmp.Width; i++)
                {
                    for (int k = 0; k < 24; k++)
                    {
                        // Rows past the bitmap height leave their bits at 0, which prints as
                        // white.
                        if ((j * 24 + k) < bmp.Height) //如果高度小于24的倍数，把剩余的部分用白色填上
                        {
                            pixelColor = bmp.GetPixel(i, j * 24 + k);
                            // Only the red channel is tested: a pixel counts as dark when R is 0.
                            // Row k maps to byte k/8, bit 7 - k%8, so k = 10 adds 0x20 to data[1].
                            // The += acts as a bitwise OR because each bit is added at most once
                            // per column.
                            if (pixelColor.R == 0)  //如果是黑色的点
                                data[k / 8] += (byte)(0x80 >> (k % 8));  //把这一位置1
                        }

                    }
                    // Each column sends three bytes (24 dots), then the buffer is cleared for the
                    // next column.
                    socket.Send(data, 3, SocketFlags.None);
                    data[0] = 0;
                    data[1] = 0;
                    data[2] = 0;
                }
                // A newline ends the band, so the next band starts on a new line.
                intCmdNL = Encoding.GetEncoding("gb18030").GetBytes("\n");
                socket.Send(intCmdNL, intCmdNL.Length, SocketFlags.None);
            }
            intCmdNL = Encoding.GetEncoding("gb18030").GetBytes("\n");
            socket.Send(intCmdNL, intCmdNL.Length, SocketFlags.None);
            socket.Close();
        }
    }
}

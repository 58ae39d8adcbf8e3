using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Luck.Utils.Printer;
using Xunit;

namespace Luck.Tests.Print
{
    /// <summary>The ESC/POS bytes a Sunmi cloud printer is sent for a ticket.</summary>
    public class EscPosTicketTests
    {
        static byte[] Bytes(params object[] parts) => parts.SelectMany(p => p is string s ? Encoding.UTF8.GetBytes(s) : (byte[])p).ToArray();

        static int IndexOf(byte[] hay, byte[] needle, int from = 0)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
                if (!needle.Where((b, j) => hay[i + j] != b).Any()) return i;
            return -1;
        }

        [Fact]
        public void Title_is_centred_double_size_then_the_lines_and_the_split_line()
        {
            var sn = "SM" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var form = PrintTicket.Push(eCloudPrinter.Sunmi, "sunmi", sn, eTicketPageWidth.P58MM, PrintTicket.Json("Luck Tea", "Green tea", "Milk tea"));
            var hex = form["orderData"];
            var data = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

            // ESC ! 0x30 (double height and width), ESC a 1 (centre), the title, LF, ESC ! 0.
            int title = IndexOf(data, Bytes(new byte[] { 0x1B, 0x21, 0x30, 0x1B, 0x61, 0x01 }, "Luck Tea", new byte[] { 0x0A, 0x1B, 0x21, 0x00 }));
            Assert.True(title >= 0, "double-size centred title");
            // Each detail line is printed left aligned (ESC a 0) below the title, in order.
            int first = IndexOf(data, Bytes(new byte[] { 0x1B, 0x61, 0x00 }, "Green tea"), title);
            int second = IndexOf(data, Bytes(new byte[] { 0x1B, 0x61, 0x00 }, "Milk tea"), title);
            Assert.True(first > title && second > first, "detail lines after the title, in order");
            // The split line of a 58 mm ticket is 32 dashes on a line of its own.
            Assert.True(IndexOf(data, Bytes(new byte[] { 0x1B, 0x61, 0x00 }, new string('-', 32), new byte[] { 0x0A })) > 0);
            Assert.Equal(-1, IndexOf(data, Bytes(new string('-', 33))));
            Assert.Equal("1", form["orderCnt"]);
        }

        [Fact]
        public void A_24_dot_image_of_two_bands_prints_each_band_on_its_own_line()
        {
            using (var image = new Bitmap(2, 48))
            {
                using (var g = Graphics.FromImage(image)) g.Clear(Color.White);
                // ESC * 33 with width 2, two columns of three blank bytes, then LF, once per 24 rows
                var band = Bytes(new byte[] { 0x1B, 0x2A, 33, 2, 0 }, new byte[6], new byte[] { 0x0A });
                Assert.Equal(Bytes(band, band), Luck.Common.Print.BytesHelper.GetBytesFromBitMap(image, 33));
                Assert.Equal(Bytes(band, band), Luck.Utils.Printer.ByteHelper.GetBytesFromBitMap(image, 33));
            }
        }
    }
}

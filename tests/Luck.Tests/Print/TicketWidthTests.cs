using System;
using System.Linq;
using Luck.Utils.Printer;
using Xunit;

namespace Luck.Tests.Print
{
    /// <summary>The ticket text built from an order for 58 mm and 80 mm paper (Feie's text format).</summary>
    public class TicketWidthTests
    {
        /// <summary>Printed width of a line: a Chinese character takes two columns.</summary>
        static int Columns(string line) => line.Sum(c => c > 0x7F ? 2 : 1);

        static string[] Lines(eTicketPageWidth width)
        {
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var content = PrintTicket.Push(eCloudPrinter.Feie, "feie", sn, width, PrintTicket.Json("Luck Tea", "Green tea"))["content"];
            return Uri.UnescapeDataString(content).Split(new[] { "<BR>" }, StringSplitOptions.None);
        }

        [Fact]
        public void Split_lines_and_the_detail_title_fill_the_paper_width()
        {
            var narrow = Lines(eTicketPageWidth.P58MM);
            var wide = Lines(eTicketPageWidth.P80MM);

            Assert.Contains(new string('-', 32), narrow);
            Assert.DoesNotContain(narrow, l => l.Length > 32 && l.Trim('-').Length == 0);
            Assert.Contains(new string('-', 46), wide);

            // Goods, quantity and price columns are 14/6/6 wide on 58 mm and 24/8/8 on 80 mm.
            var narrowTitle = narrow.Single(l => l.StartsWith("商品") && l.EndsWith("小计"));
            var wideTitle = wide.Single(l => l.StartsWith("商品") && l.EndsWith("小计"));
            Assert.Equal(14 + 6 + 6 + 4, Columns(narrowTitle));
            Assert.Equal(24 + 8 + 8 + 4, Columns(wideTitle));
            Assert.Equal(14, narrowTitle.IndexOf("数量") + 2);
            Assert.Equal(24, wideTitle.IndexOf("数量") + 2);
        }
    }
}

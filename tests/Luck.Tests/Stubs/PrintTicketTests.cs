using System;
using Luck.Utils.Printer;
using Xunit;

namespace Luck.Tests.Stubs
{
    /// <summary>A ticket printed through the Feie cloud printer code (019), against the Feie stand-in.</summary>
    public class PrintTicketTests
    {
        public PrintTicketTests() => StandIns.Use();

        [Fact]
        public void A_ticket_reaches_the_printer_as_it_was_built()
        {
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var content = FeiePrinter.SetCenterTextByDoubleSize("消费小票") + FeiePrinter.NextLine()
                + FeiePrinter.SetLeftText("单号：XF0001 & 桌号 8") + FeiePrinter.SetLeftText("合计：100.00");

            var result = FeiePrinter.PushContent(new PrinterPushData { APPID = "feie-user", APPKEY = "feie-key", SN = sn, Copies = 2, Content = content, Voice = "" });

            Assert.Equal(1, result.status);
            Assert.Equal("000000", result.code);
            var kept = StandIns.Find("feie", sn);
            Assert.NotNull(kept);
            Assert.Equal(content, (string)kept["fields"]["content"]);
            Assert.Equal("2", (string)kept["fields"]["copies"]);
            Assert.Equal((string)kept["fields"]["orderId"], (string)result.data);
        }

        [Fact]
        public void A_ticket_the_printer_service_refuses_comes_back_with_its_code_and_no_success()
        {
            var result = FeiePrinter.PushContent(new PrinterPushData { APPID = "feie-user", APPKEY = "feie-key", SN = "", Copies = 1, Content = "x" });

            Assert.NotEqual(1, result.status);
            Assert.Equal("-2", result.code);
        }
    }
}

using System;
using Luck.Utils.Printer;
using Xunit;

namespace Luck.Tests.Stubs
{
    /// <summary>
    /// A ticket the Feie cloud printer service refuses (Luck.Utils.Printer's FeiePrinter), against the Feie stand-in;
    /// a delivered ticket is read back by Print/TicketWidthTests.
    /// </summary>
    public class PrintRefusalTests
    {
        public PrintRefusalTests() => StandIns.Use();

        [Fact]
        public void A_ticket_the_printer_service_refuses_comes_back_with_its_code_and_no_success()
        {
            var result = FeiePrinter.PushContent(new PrinterPushData { APPID = "feie-user", APPKEY = "feie-key", SN = "", Copies = 1, Content = "x" });

            Assert.NotEqual(1, result.status);
            Assert.Equal("-2", result.code);
        }
    }
}

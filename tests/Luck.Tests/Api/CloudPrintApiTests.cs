using System;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Tests.Print;
using Luck.Tests.Stubs;
using Luck.Utils.Printer;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Printing: NewCloudPrint finds the shop's printer among its restaurant equipment and
    /// sends the ticket to that printer's cloud service (the Feie stand-in); an unknown equipment
    /// id gets the action's own refusal; line spacing and cut may come as JSON numbers; an oil
    /// ticket whose fuel line has no measure unit is printed.
    /// </summary>
    public class CloudPrintApiTests
    {
        private const int CompId = 981326;
        private const string ShopId = "api-shop-26";

        public CloudPrintApiTests()
        {
            StandIns.Use();
            FeieUrl.USER = "feie-user";
            FeieUrl.UKEY = "feie-key";
        }

        [Fact]
        public void A_ticket_goes_to_the_printer_the_equipment_names_and_an_unknown_equipment_is_refused()
        {
            // A serial of "FE" plus ten hex digits is new on each run, so the record Find returns
            // belongs to this test and not to an earlier run.
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Deleting first leaves this equipment row as the company's only one.
                conn.Execute("DELETE FROM tbl_restaurant_equipment WHERE CompID=@CompId", new { CompId });
                conn.Execute("INSERT INTO tbl_restaurant_equipment (Id, ShopId, Name, Classify, Number, Brand, VoiceType, TicketSize, CompID) VALUES ('api-eq-1', @ShopId, '前台', 1, @Sn, '飞鹅', 0, 0, @CompId)", new { ShopId, Sn = sn, CompId });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                // the equipment list is cached per shop; saving equipment clears it the same way
                new RestaurantEquipmentService(context).RemoveCacheList();
                // The body is raw JSON, so ApiCall passes it unchanged; here num and type are sent
                // as strings.
                var body = "{\"num\":\"1\",\"type\":\"1\",\"equipmentId\":\"api-eq-1\",\"ticketMsg\":" + PrintTicket.Json("Api Tea", "Oolong") + "}";
                var printed = ApiCall.With(new GeneralInterfaceController(), body, context).NewCloudPrint(null);
                Assert.True(printed.status == 1, printed.code + " " + printed.msg);
                var kept = StandIns.Find("feie", sn);
                Assert.NotNull(kept);
                Assert.Contains("Oolong", Uri.UnescapeDataString((string)kept["form"]["content"]));

                // The body is identical except for an equipment id that was never seeded, which
                // must give status 0 and the code 009905.
                var unknown = ApiCall.With(new GeneralInterfaceController(), body.Replace("api-eq-1", "api-eq-x"), context).NewCloudPrint(null);
                Assert.Equal(0, unknown.status);
                Assert.Equal("009905", unknown.code);
            }
            finally
            {
                // The finally block removes the seeded row even when an assertion fails.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("DELETE FROM tbl_restaurant_equipment WHERE CompID=@CompId", new { CompId });
            }
        }

        [Fact]
        public void Line_spacing_and_cut_sent_as_json_numbers_are_printed()
        {
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("DELETE FROM tbl_restaurant_equipment WHERE CompID=@CompId", new { CompId });
                conn.Execute("INSERT INTO tbl_restaurant_equipment (Id, ShopId, Name, Classify, Number, Brand, VoiceType, TicketSize, CompID) VALUES ('api-eq-2', @ShopId, '后厨', 1, @Sn, '飞鹅', 0, 0, @CompId)", new { ShopId, Sn = sn, CompId });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                new RestaurantEquipmentService(context).RemoveCacheList();
                // Unlike the first test, num, linenum, cut and type are unquoted JSON numbers, and
                // they reach the action as such because string bodies are not re-serialised.
                var body = "{\"num\":1,\"linenum\":2,\"cut\":1,\"type\":1,\"equipmentId\":\"api-eq-2\",\"ticketMsg\":" + PrintTicket.Json("Api Tea", "Puer") + "}";
                var printed = ApiCall.With(new GeneralInterfaceController(), body, context).NewCloudPrint(null);
                Assert.True(printed.status == 1, printed.code + " " + printed.msg);
                // This test only checks that something reached the printer with that serial.
                Assert.NotNull(StandIns.Find("feie", sn));
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("DELETE FROM tbl_restaurant_equipment WHERE CompID=@CompId", new { CompId });
            }
        }

        [Fact]
        public void An_oil_ticket_whose_fuel_line_has_no_unit_is_printed()
        {
            // a fill whose oil has no measure unit set, as the cashier sends it
            var ticket = JsonConvert.SerializeObject(new
            {
                template = new { header = new object[0], top = new object[0] },
                order = new { TotalMoney = 300m, DiscountMoney = 300m, Payments = new[] { new { PaymentName = "微信", PayAmount = 300m } } },
                details = new[] { new { OilGunNum = "3", GoodsName = "92#", Price = 7.5m, DiscountPrice = 7.5m, Number = 40m, TotalMoney = 300m } }
            });
            // the shop's own printer gets the ticket's lines back
            var lines = LuckPrinter.PuchTicketMsg_Tag(new TagPrinterDto { ticketType = TicketTypeEnum.OilsConsume, ticketStr = ticket, pageWidth = eTicketPageWidth.P58MM });
            // With no unit set, the price line ends right after "元/", and the 7.5 comes from the
            // detail's Price.
            Assert.Contains(lines, l => l.Contains("单价:7.5元/"));
            // a cloud printer is sent it too
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // The same ticket goes through the cloud path to Feie, using the account set in the
            // constructor and a fresh serial.
            var printed = LuckPrinter.PuchTicketMsg(TicketTypeEnum.OilsConsume, ticket, new PrinterPushData { printer = eCloudPrinter.Feie, pageWidth = eTicketPageWidth.P58MM, APPID = FeieUrl.USER, APPKEY = FeieUrl.UKEY, SN = sn, Copies = 1 });
            Assert.True(printed.status == 1, printed.code + " " + printed.msg);
            // The cloud printer's form content must carry the same unit-less price line.
            Assert.Contains("单价:7.5元/", Uri.UnescapeDataString((string)StandIns.Find("feie", sn)["form"]["content"]));
        }
    }
}

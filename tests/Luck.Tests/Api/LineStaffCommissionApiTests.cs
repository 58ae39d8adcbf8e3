/*
 * Pays one goods line through GeneralInterfaceController.GoodsConsume with a staff attached to
 * that line. It then checks that tbl_staff_commission_log ties the staff to that order detail, and
 * that StatisticalReportController.GetStaffGoodsDetailPage reports the number sold. The company's
 * configs, guest card and account, goods with stock, and staff are inserted straight into the
 * tables in Tables. Clear deletes those rows and clears the cached system arguments before and
 * after the test.
 */
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Staff commission and its reports: a goods line paid with its own staff
    /// (GeneralInterfaceController.GoodsConsume) gives that staff a commission log of the line, so the staff goods
    /// report (GetStaffGoodsDetailPage) shows the goods and number sold.
    /// </summary>
    public class LineStaffCommissionApiTests
    {
        private const int CompId = 987503;
        /// <summary>
        /// Every table the test inserts into or the payment writes to; Clear deletes this company's
        /// rows from each.
        /// </summary>
        private static readonly string[] Tables = { "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_member_card", "tbl_member_account", "tbl_goods", "tbl_goods_stock", "tbl_staff",
            "tbl_order_log", "tbl_order_detail", "tbl_order_payment", "tbl_staff_commission_log" };

        private static void Clear()
        {
            ApiCall.DeleteRows(CompId, Tables);
            // Clearing SysArgumentService's cached list together with the rows keeps a list read
            // in an earlier run from standing in for the config rows inserted below.
            new SysArgumentService(ApiCall.Company(CompId, "api-shop-e3")).RemoveCacheList();
        }

        [Fact]
        public void A_lines_own_staff_are_paid_on_that_line()
        {
            ConfigureManager.Init();
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute(@"INSERT INTO sys_consume_config (Id, CompID) VALUES ('e3-c', @CompId);
                    INSERT INTO sys_member_config (Id, CompID) VALUES ('e3-m', @CompId);
                    INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('e3-p', @CompId, '[{""code"":""001"",""name"":""现金""}]');
                    INSERT INTO tbl_member_card (Id, CardID, CardName, CompID) VALUES ('e3-guest', '0000', '散客', @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('e3-acc', 'e3-guest', @CompId);
                    INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, CompID) VALUES ('e3-g', 'E3', '洗车', 1, 30, @CompId);
                    INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, StockNum, AveragePrice, ShopID, CreateTime, CompID) VALUES ('e3-s', 'e3-g', 'E3', '洗车', 10, 0, 'api-shop-e3', 0, @CompId);
                    INSERT INTO tbl_staff (Id, StaffName, ShopID, CreateTime, CompID) VALUES ('e3-staff', '小李', 'api-shop-e3', 20240101000000, @CompId);", new { CompId });
            }
            try
            {
                var context = ApiCall.Company(CompId, "api-shop-e3");
                context.User = new OnlineUser { UID = context.UID, CompID = CompId };
                // Worked bill: 2 of the goods at 30 come to 60, paid in full with payment code
                // 001, the only code in the payment config; the line's own Staffs list gives the
                // staff a commission of 6.
                var bill = new
                {
                    Order = new { MemID = "e3-guest", TotalMoney = 60m, DiscountMoney = 60m },
                    Details = new[] { new { GoodsID = "e3-g", GoodsType = 1, Number = 2m, DiscountPrice = 30m, TotalMoney = 60m, Staffs = new[] { new { StaffId = "e3-staff", CommissionMoney = 6m } } } },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 60m } }
                };
                var paid = ApiCall.With(new GeneralInterfaceController(), bill, context).GoodsConsume(null);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // QuerySingle requires exactly one detail row and exactly one commission row
                    // for the staff, and the two must match by detail id.
                    var detailId = conn.QuerySingle<string>("SELECT Id FROM tbl_order_detail WHERE CompID=@CompId", new { CompId });
                    Assert.Equal(detailId, conn.QuerySingle<string>("SELECT OrderDetailID FROM tbl_staff_commission_log WHERE CompID=@CompId AND StaffID='e3-staff'", new { CompId }));
                }
                // The report's single row must have Number 2, the quantity on the paid line.
                var report = Newtonsoft.Json.Linq.JObject.FromObject(ApiCall.With(new StatisticalReportController(), new { page = "1", rows = "10" }, context).GetStaffGoodsDetailPage(null).data);
                Assert.Equal(2, (int)report["list"].Single()["Number"]);
            }
            finally
            {
                Clear();
            }
        }
    }
}

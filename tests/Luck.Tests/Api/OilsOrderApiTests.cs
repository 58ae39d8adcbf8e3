/*
 * Seeds order, oil-detail, order-detail and payment rows straight into the business database, then
 * reads them back through member-facing and report endpoints, so these facts test the queries and
 * totals, not the sale itself. All three facts share one company id and clear its rows through
 * CountCardDeductApiTests.Clean before seeding and in finally. The first fact covers choosing the
 * latest order, the derived fields and leaving out revoked orders. The second covers amounts per
 * oil on a two-oil order. The third covers totals on an order that has two payment rows.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The oil station: a member's latest oil order (FindOilsConsumeOrderInfoByMember) gives
    /// its oil, class, gun, litres and what it took off; the member's oil orders page
    /// (GetOilsConsumeOrderInfoPageByMember) leaves revoked ones out; no member id gets 990001.
    /// The oil sales report (GetOilsDataAnalysisPage) gives each oil the money of its own lines.
    /// The oil records' totals (GetOilReportPage) count an order paid by WeChat and Alipay once.
    /// </summary>
    public class OilsOrderApiTests
    {
        private const int CompId = 986117;

        [Fact]
        public void A_members_latest_oil_order_and_its_oil_orders_page()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-17");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Three orders for one member: oil-rev is the newest but revoked (RevokeState
                    // 1), so the latest-order call must return oil-new and the page must count
                    // two.
                    conn.Execute(@"INSERT INTO tbl_order_log (Id, CreateTime, BillCode, OrderType, MemID, TotalMoney, DiscountMoney, TotalPoint, ShopID, IsResting, RevokeState, CompID) VALUES
                        ('oil-old', 20260101080000, 'OIL1', 10, 'oil-mem', 100, 100, 10, 'api-shop-17', 1, 0, @CompId),
                        ('oil-new', 20260102080000, 'OIL2', 10, 'oil-mem', 200, 190, 19, 'api-shop-17', 1, 0, @CompId),
                        ('oil-rev', 20260103080000, 'OIL3', 10, 'oil-mem', 50, 50, 5, 'api-shop-17', 1, 1, @CompId)", new { CompId });
                    // Only oil-new gets an oil-detail row and an order-detail row; the
                    // latest-order result combines the order, the oil detail and the detail line.
                    conn.Execute(@"INSERT INTO tbl_order_oils_detail (Id, OrderID, OilsClassName, GoodsName, OilGunNum, CompID, CreateTime) VALUES ('oil-new-o', 'oil-new', '汽油', '92#', '3', @CompId, 20260102080000)", new { CompId });
                    // The line's Number of 25.5 comes back as the string "25.5" in TotalNum.
                    conn.Execute(@"INSERT INTO tbl_order_detail (Id, CreateTime, OrderID, GoodsType, Number, Unit, CompID) VALUES ('oil-new-d', 20260102080000, 'oil-new', 6, 25.5, '升', @CompId)", new { CompId });
                }
                var latest = ApiCall.With(new GeneralInterfaceController(), new { MemID = "oil-mem" }, context).FindOilsConsumeOrderInfoByMember(null);
                Assert.True(latest.status == 1, latest.code + " " + latest.msg);
                var info = JObject.FromObject(latest.data);
                Assert.Equal("92#", (string)info["GoodsName"]);
                Assert.Equal("汽油", (string)info["OilsClassName"]);
                Assert.Equal("3", (string)info["OilGunNum"]);
                Assert.Equal("25.5", (string)info["TotalNum"]);
                // 10 is oil-new's TotalMoney minus its DiscountMoney: 200 - 190.
                Assert.Equal(10m, (decimal)info["DiscountMoney"]);

                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { MemID = "oil-mem", Page = "1", Rows = "10" }, context).GetOilsConsumeOrderInfoPageByMember(null).data);
                Assert.Equal(2, (int)page["total"]);
                Assert.Equal("OIL2", (string)page["rows"][0]["BillCode"]);
                // An empty body, without MemID, checks the error code only.
                Assert.Equal("990001", ApiCall.With(new GeneralInterfaceController(), new { }, context).FindOilsConsumeOrderInfoByMember(null).code);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        [Fact]
        public void A_fill_of_two_oils_counts_each_oils_own_line_in_the_oil_sales_report()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-17");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // One order of 300 has two oil-detail rows, and each order-detail line points
                    // to its oil row through IndustryObjectID: 10 litres for 100 on 92#, and 20
                    // litres for 200 on 0#. Each oil must show its own line's money, not the
                    // order's 300.
                    conn.Execute(@"INSERT INTO tbl_order_log (Id, CreateTime, BillCode, OrderType, TotalMoney, DiscountMoney, ShopID, IsResting, Status, RevokeState, CompID) VALUES
                        ('oil-two', 20260105080000, 'OIL5', 10, 300, 300, 'api-shop-17', 1, 4, 0, @CompId)", new { CompId });
                    conn.Execute(@"INSERT INTO tbl_order_oils_detail (Id, OrderID, OilsID, GoodsName, CompID) VALUES ('oil-two-92', 'oil-two', '92', '92#', @CompId), ('oil-two-0', 'oil-two', '0', '0#柴油', @CompId)", new { CompId });
                    conn.Execute(@"INSERT INTO tbl_order_detail (Id, CreateTime, OrderID, IndustryObjectID, Number, TotalMoney, CompID) VALUES
                        ('oil-two-d1', 20260105080000, 'oil-two', 'oil-two-92', 10, 100, @CompId), ('oil-two-d2', 20260105080000, 'oil-two', 'oil-two-0', 20, 200, @CompId)", new { CompId });
                }
                // This report takes dashed dates in sTime and eTime, while GetOilReportPage below
                // takes compact yyyyMMddHHmmss values in STime and ETime; either way the range
                // covers the whole day.
                var page = JObject.FromObject(ApiCall.With(new StatisticalReportController(), new { sTime = "2026-01-05", eTime = "2026-01-05 23:59:59" }, context).GetOilsDataAnalysisPage(null).data);
                // ToDictionary throws on a duplicate key, so this line also asserts that each oil
                // appears in only one row.
                var rows = page["rows"].ToDictionary(p => (string)p["OilsName"]);
                Assert.Equal(100m, (decimal)rows["92#"]["TotalMoney"]);
                Assert.Equal(200m, (decimal)rows["0#柴油"]["PayMoney"]);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        [Fact]
        public void An_oil_order_paid_by_wechat_and_alipay_counts_once_in_the_oil_records_totals()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-17");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    conn.Execute(@"INSERT INTO tbl_order_log (Id, CreateTime, BillCode, OrderType, TotalMoney, DiscountMoney, ShopID, IsResting, Status, RevokeState, CompID) VALUES
                        ('oil-mix', 20260106080000, 'OIL6', 10, 100, 100, 'api-shop-17', 1, 4, 0, @CompId)", new { CompId });
                    conn.Execute(@"INSERT INTO tbl_order_detail (Id, CreateTime, OrderID, Number, TotalMoney, CompID) VALUES ('oil-mix-d', 20260106080000, 'oil-mix', 10, 100, @CompId)", new { CompId });
                    // Two payments, 60 under code 010 and 40 under code 020, together make the
                    // order's 100; if each payment row repeated the order in the totals, they
                    // would read 200 and 20 instead of 100 and 10.
                    conn.Execute(@"INSERT INTO tbl_order_payment (Id, OrderID, PaymentCode, PayAmount, CompID) VALUES ('oil-mix-p1', 'oil-mix', '010', 60, @CompId), ('oil-mix-p2', 'oil-mix', '020', 40, @CompId)", new { CompId });
                }
                var result = ApiCall.With(new StatisticalReportController(), new { page = "1", STime = "20260106000000", ETime = "20260106235959" }, context).GetOilReportPage(null);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                var sum = JObject.FromObject(result.data)["SumData"];
                Assert.Equal(100m, (decimal)sum["totalTotalMoney"]);
                // 10 is the single detail line's Number, counted once.
                Assert.Equal(10m, (decimal)sum["totalNumber"]);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }
    }
}

/*
 * Seeds a member card, six orders, two payments and one goods line for a company, then checks the
 * sales report and order detail endpoints against them. Three orders are meant to be kept. The
 * other three each differ from them in one field: a revoked order, an OrderType 3 return and an
 * order under the next company id. Each exclusion is therefore tested by a single row. Clear runs
 * before seeding and again in finally, and it removes the neighbouring company's orders too.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Statistical reports: the sales detail page (GetRecordOrderPage) lists the company's
    /// settled sales orders a page at a time, newest first, with their payments, counts them all
    /// and totals them over the whole filter (a revoked order, a return and another company's
    /// order stay out); the order detail (FindRecordOrderDetail) shows one order with its goods.
    /// </summary>
    public class SalesReportApiTests
    {
        private const int CompId = 981423;
        private const string ShopId = "api-shop-423";

        private static void Clear(MySqlConnection conn)
        {
            // Order rows are deleted for both company ids because the seeding writes one order
            // under CompId + 1; the other tables only get rows for CompId.
            conn.Execute("DELETE FROM tbl_order_log WHERE CompID IN (@CompId, @Other); DELETE FROM tbl_order_detail WHERE CompID=@CompId; DELETE FROM tbl_order_payment WHERE CompID=@CompId; DELETE FROM tbl_member_card WHERE CompID=@CompId",
                new { CompId, Other = CompId + 1 });
        }

        [Fact]
        public void The_sales_report_pages_the_settled_sales_and_totals_them_all()
        {
            ConfigureManager.Init();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, ShopID, CompID) VALUES ('r423m', 'C423', 'Wang', '13900000423', @ShopId, @CompId)", new { CompId, ShopId });
                // Every order is written the same way (IsResting 1, Status 4) on the same member
                // card, so only OrderType, RevokeState, CompID and the amounts tell them apart.
                const string order = @"INSERT INTO tbl_order_log (Id, BillCode, OrderType, MemID, TotalMoney, DiscountMoney, ZeroAmount, IsResting, Status, RevokeState, ShopID, CreateTime, CompID)
                    VALUES (@Id, @Bill, @Type, 'r423m', @Total, @Discount, @Zero, 1, 4, @Revoked, @ShopId, @Time, @Comp)";
                conn.Execute(order, new[]
                {
                    new { Id = "r423-1", Bill = "XF1", Type = 2, Total = 100m, Discount = 90m, Zero = 0.5m, Revoked = 0, ShopId, Time = 20240301100000L, Comp = CompId },
                    new { Id = "r423-2", Bill = "XF2", Type = 1, Total = 50m, Discount = 50m, Zero = 0m, Revoked = 0, ShopId, Time = 20240302100000L, Comp = CompId },
                    new { Id = "r423-3", Bill = "XF3", Type = 2, Total = 70m, Discount = 70m, Zero = 0m, Revoked = 0, ShopId, Time = 20240303100000L, Comp = CompId },
                    new { Id = "r423-4", Bill = "XF4", Type = 2, Total = 30m, Discount = 30m, Zero = 0m, Revoked = 1, ShopId, Time = 20240304100000L, Comp = CompId },
                    new { Id = "r423-5", Bill = "TH5", Type = 3, Total = 20m, Discount = 20m, Zero = 0m, Revoked = 0, ShopId, Time = 20240305100000L, Comp = CompId },
                    new { Id = "r423-6", Bill = "XF6", Type = 2, Total = 99m, Discount = 99m, Zero = 0m, Revoked = 0, ShopId, Time = 20240306100000L, Comp = CompId + 1 }
                });
                // Only r423-3 and r423-1 get payment rows; r423-2 has none.
                conn.Execute("INSERT INTO tbl_order_payment (Id, OrderID, OrderType, PaymentCode, PayAmount, CompID, CreateTime) VALUES ('r423-p1', 'r423-3', 2, '001', 70, @CompId, 20240303100000), ('r423-p2', 'r423-1', 2, '001', 89.5, @CompId, 20240301100000)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_detail (Id, OrderID, GoodsCode, GoodsName, GoodsType, DiscountPrice, Number, TotalMoney, CompID, CreateTime) VALUES ('r423-d1', 'r423-1', 'G1', 'Tea', 1, 50, 2, 100, @CompId, 20240301100000)", new { CompId });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                // The page holds two rows while three orders qualify, so total counts beyond the
                // page.
                var page = ApiCall.With(new StatisticalReportController(), new { page = "1", rows = "2" }, context).GetRecordOrderPage(null);
                Assert.Equal(1, page.status);
                var data = JObject.FromObject(page.data);
                Assert.Equal(3, (int)data["total"]);
                Assert.Equal(2, ((JArray)data["rows"]).Count);
                // Newest first puts r423-3, the latest kept order, on top, with the card's CardID
                // joined in and its 70 payment in the Payments text.
                Assert.Equal("XF3", (string)data["rows"][0]["BillCode"]);
                Assert.Equal("C423", (string)data["rows"][0]["CardID"]);
                Assert.Equal("2024-03-03 10:00:00", (string)data["rows"][0]["CreateTime"]);
                Assert.Contains("70.00", (string)data["rows"][0]["Payments"]);
                // The totals cover all three kept orders, not just the page. Total money is 100 +
                // 50 + 70 = 220, and the rebate is (100 − 90) + 0 + 0 = 10. Pay money is 90 − 0.5
                // + 50 + 70 = 209.5, which counts r423-2's 50 even though it has no payment row.
                Assert.Equal(220m, (decimal)data["sumModel"]["totalTotalMoney"]);
                Assert.Equal(10m, (decimal)data["sumModel"]["totalRebateMoney"]);
                Assert.Equal(209.5m, (decimal)data["sumModel"]["totalPayMoney"]);

                // OrderType 1 narrows the page to the one OrderType 1 order, r423-2.
                var quick = JObject.FromObject(ApiCall.With(new StatisticalReportController(), new { page = "1", OrderType = "1" }, context).GetRecordOrderPage(null).data);
                Assert.Equal("XF2", (string)quick["rows"].Single()["BillCode"]);

                var detail = JObject.FromObject(ApiCall.With(new StatisticalReportController(), new { Id = "r423-1" }, context).FindRecordOrderDetail(null).data);
                // 90 discounted less the 0.5 zero amount gives 89.50, which is also the one
                // payment recorded for this order, shown with two decimals.
                Assert.Equal("89.50", (string)detail["PayMoney"]);
                Assert.Equal("Tea", (string)detail["OrderDetail"].Single()["GoodsName"]);

                // A page value that is not a number is refused.
                Assert.Equal("990001", ApiCall.With(new StatisticalReportController(), new { page = "x" }, context).GetRecordOrderPage(null).code);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }
    }
}

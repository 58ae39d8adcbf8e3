/*
 * Writes rows for one test company directly into the business database with Dapper, calls
 * OrderLogService, and checks the computed report fields. Clear runs before the inserts and again
 * in finally, so leftovers from an aborted run and from this run are both removed.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO.Order;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Reports
{
    /// <summary>
    /// The rules the report center's reports rest on: the payment-type report splits the money by
    /// shop, payment type, what it paid for and where the order came from, leaving revoked orders
    /// out, and a branch sees only its own shop; the timed-goods report tells each line's charged
    /// time and the time its clock stood stopped.
    /// </summary>
    public class ReportRuleTests
    {
        /// <summary>
        /// Every inserted and deleted row is scoped to this company id, so other data in the shared
        /// database is untouched.
        /// </summary>
        private const int CompId = 981425;

        /// <summary>
        /// Covers all five tables the two tests write, in one batch.
        /// </summary>
        private static void Clear(MySqlConnection conn)
        {
            conn.Execute(@"DELETE FROM tbl_order_log WHERE CompID=@CompId; DELETE FROM tbl_order_payment WHERE CompID=@CompId; DELETE FROM tbl_topup_log WHERE CompID=@CompId;
                DELETE FROM tbl_order_goodstime_detail WHERE CompID=@CompId; DELETE FROM tbl_clockstoprecordlog WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void The_payment_type_report_splits_by_shop_purpose_and_origin_and_holds_a_branch_to_its_shop()
        {
            ConfigureManager.Init();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // pt-1 is a plain goods order, pt-2 differs only in Source 5, pt-3 has a room,
                // pt-4 is revoked, and pt-5 is an order of type 1 at shop pt-b.
                conn.Execute(@"INSERT INTO tbl_order_log (Id, OrderType, Source, RoomID, RevokeState, ShopID, CreateTime, CompID) VALUES
                    ('pt-1', 2, 0, NULL, 0, 'pt-a', 20240301100000, @CompId), ('pt-2', 2, 5, NULL, 0, 'pt-a', 20240301100000, @CompId),
                    ('pt-3', 2, 0, 'room1', 0, 'pt-a', 20240301100000, @CompId), ('pt-4', 2, 0, NULL, 1, 'pt-a', 20240301100000, @CompId),
                    ('pt-5', 1, 0, NULL, 0, 'pt-b', 20240301100000, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_topup_log (Id, Source, RevokeState, ShopID, CreateTime, CompID) VALUES ('pt-t', 4, 0, 'pt-a', 20240301100000, @CompId)", new { CompId });
                // pp-7 belongs to a valid order but was created outside the searched period and
                // has a different payment code.
                conn.Execute(@"INSERT INTO tbl_order_payment (Id, OrderID, OrderType, OrderStatus, PaymentCode, PayAmount, ShopID, CreateTime, CompID) VALUES
                    ('pp-1', 'pt-1', 2, 0, '001', 10, 'pt-a', 20240301100000, @CompId), ('pp-2', 'pt-2', 2, 0, '001', 20, 'pt-a', 20240301100000, @CompId),
                    ('pp-3', 'pt-3', 2, 0, '001', 40, 'pt-a', 20240301100000, @CompId), ('pp-4', 'pt-4', 2, 0, '001', 80, 'pt-a', 20240301100000, @CompId),
                    ('pp-5', 'pt-t', 11, 0, '001', 100, 'pt-a', 20240301100000, @CompId), ('pp-6', 'pt-5', 1, 0, '001', 7, 'pt-b', 20240301100000, @CompId),
                    ('pp-7', 'pt-1', 2, 0, '002', 5, 'pt-a', 20230301100000, @CompId)", new { CompId });
            }
            try
            {
                var period = new PayTypeSearchDto { STime = 20240101000000, ETime = 20241231235959 };
                var head = ApiCall.Company(CompId, "pt-a");
                var rows = new OrderLogService(head).PayTypeList(period);
                // Only two rows come back: pp-7 falls outside the period, so no row for payment
                // code 002 appears.
                Assert.Equal(2, rows.Count);
                var cash = rows.Single(p => p.Id == "pt-a");
                Assert.Equal("001", cash.PayCode);
                // Per the asserts, pp-1 goes to OffGoods, pp-2 (Source 5) to OnGoods, pp-3 (room)
                // to OffRoom, the top-up to OnTopup, and pt-5 to OffQuick.
                Assert.Equal(10m, cash.OffGoods);
                Assert.Equal(20m, cash.OnGoods);
                Assert.Equal(40m, cash.OffRoom);
                Assert.Equal(100m, cash.OnTopup);
                // 10 + 20 + 40 + 100 = 170; the 80 on revoked pt-4 is left out.
                Assert.Equal("170.00", cash.AllSumS);
                Assert.Equal(7m, rows.Single(p => p.Id == "pt-b").OffQuick);

                var branch = ApiCall.Company(CompId, "pt-b");
                // A branch pointed at pt-a that asks for shop pt-a still gets only its own shop,
                // pt-b.
                branch.MShopID = "pt-a";
                period.ShopID = "pt-a";
                Assert.Equal("pt-b", new OrderLogService(branch).PayTypeList(period).Single().Id);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }

        [Fact]
        public void A_timed_line_tells_its_charged_time_and_its_stopped_time()
        {
            ConfigureManager.Init();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, OrderType, IsResting, Status, RevokeState, ShopID, CreateTime, CompID) VALUES ('tg-1', 'XF9', 2, 1, 4, 0, 'tg-shop', 20240301120000, @CompId)", new { CompId });
                // The line ran from 10:00 to 11:35, so it was charged 1 hour 35 minutes; its
                // discount amount 5 plus coupon 3 give PrefMoney 8, and 40 − 8 gives PaidMoney 32.
                conn.Execute("INSERT INTO tbl_order_goodstime_detail (Id, OrderID, GoodsName, StartTime, EndTime, DiscountMoney, DiscountAmount, CouponAmount, CompID) VALUES (981425, 'tg-1', 'Pool', 20240301100000, 20240301113500, 40, 5, 3, @CompId)", new { CompId });
                // The stops link to the detail Id as a string. 10:30–10:40 is 10 minutes and
                // 11:00–11:05 is 5; the third has EndTime 0 and adds nothing, giving 15 minutes.
                conn.Execute(@"INSERT INTO tbl_clockstoprecordlog (Id, CreateTime, GoodsTimeDetailID, StartTime, EndTime, CompID) VALUES
                    (1, 1, '981425', 20240301103000, 20240301104000, @CompId), (2, 2, '981425', 20240301110000, 20240301110500, @CompId), (3, 3, '981425', 20240301112000, 0, @CompId)", new { CompId });
            }
            try
            {
                int total = 0;
                // Page 1 with page size 10, and the matching row count comes back through the ref
                // argument.
                var line = new OrderLogService(ApiCall.Company(CompId, "tg-shop")).GetTimeGoodsReportList(1, 10, ref total, new OrderTimeGoodsReportSearchDto()).Single();
                Assert.Equal(1, total);
                Assert.Equal("1小时35分钟", line.ChargingDuration);
                Assert.Equal("15分钟", line.ClockStopChargingDuration);
                Assert.Equal("8.00", line.PrefMoney);
                Assert.Equal("32.00", line.PaidMoney);
                Assert.Equal("2024-03-01 10:00:00", line.StartTime);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }
    }
}

/*
 * Runs RechargeCountOrderService against a member seeded for company 982105. Each test first
 * resets the company's settings and member tables, then seeds a level, card, account and goods,
 * either through Seed or inline. Next it books a recharge bill of details and payments, and
 * sometimes revokes it by the order id read back from tbl_recharge_count_log. Every test ends by
 * reading tbl_member_account, tbl_member_count_card or tbl_order_payment and comparing the
 * numbers. Clear runs both before and in finally, so each test starts and leaves the company
 * without members, counts or payments.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.CountCards
{
    /// <summary>
    /// A count-card recharge paid partly from the stored value and its revoke
    /// (RechargeCountOrderService as RechargeCount and RevokeRechargeCountOrder call it, on
    /// luck_test): the member gets the card's counts and pays from the balance; the revoke deletes
    /// the card, takes the counts off and gives the balance back. Paid partly with points, the points
    /// go at the company's rate and only the share not paid with points earns points at the level's
    /// rate, which add to the lifetime points too; the points share does not count as bought. The
    /// same revoke sent several times at once is booked once, the others told 009906.
    /// </summary>
    public class CountCardRechargeTests
    {
        private const int CompId = 982105;
        private const string ShopId = "at-rc-shop";

        /// <summary>
        /// Deletes the company's rows from every table a recharge or revoke writes to, plus the
        /// seeded member tables. The rows carry fixed ids, so a leftover row would clash with the
        /// next Seed.
        /// </summary>
        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_goods", "tbl_recharge_count_log", "tbl_recharge_count_detail",
                "tbl_member_count_card", "tbl_member_count_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_point_log");
        }

        /// <summary>The member (level, card, an account holding money) and the goods its counts are for.</summary>
        private static void Seed(MySqlConnection conn, decimal money)
        {
            // A level with no point rate, so the tests that use Seed earn no points.
            conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-rc-lv', '普通', 0, @CompId)", new { CompId });
            conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-rc-mem', 'AT005', '充次', 'at-rc-lv', 0, 0, @CompId)", new { CompId });
            // The account starts with the given money. Counts, TotalBuy and points start at
            // whatever the table's defaults are.
            conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-rc-acc', 'at-rc-mem', @money, @CompId)", new { money, CompId });
            // One goods item at price 10, which the bills buy counts of.
            conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, Price, IsGift, IsDelete, CompID) VALUES ('at-rc-g1', 'RC1', '洗车', 10, 0, 0, @CompId)", new { CompId });
        }

        [Fact]
        public void A_recharge_gives_the_counts_for_the_balance_and_its_revoke_takes_them_back()
        {
            Clear();
            // Resets the company's configuration rows, which later tests change with UPDATE
            // statements.
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Seed(conn, 100m);
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Five counts of the goods at 10 each, 50 in total. Of that, 30 is paid under 002
                // and 20 under 001.
                var bill = new RechargeCountBillDto
                {
                    Order = new RechargeCountOrderDto { MemID = "at-rc-mem", TotalMoney = 50m, DiscountMoney = 50m },
                    Details = new List<MemRechargeCountDetailDto>
                    {
                        new MemRechargeCountDetailDto { GoodsID = "at-rc-g1", Number = 5, TotalMoney = 50m, DiscountPrice = 10m, Staffs = new List<OrderStaffCommissionDto>() }
                    },
                    Payments = new List<OrderPaymentDto>
                    {
                        new OrderPaymentDto { PaymentCode = "002", PayAmount = 30m },
                        new OrderPaymentDto { PaymentCode = "001", PayAmount = 20m }
                    }
                };
                var result = new RechargeCountOrderService(context).RechargeCount(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, TotalCount, RemainingCount, TotalBuy FROM tbl_member_account WHERE Id = 'at-rc-acc'");
                    // Only the 002 share comes off the balance: 100 − 30 = 70. TotalCount and
                    // RemainingCount both become the 5 bought, and TotalBuy counts the whole 50.
                    Assert.Equal(new[] { 70m, 5m, 5m, 50m }, new decimal[] { account.Money, account.TotalCount, account.RemainingCount, account.TotalBuy });
                    Assert.Equal(5m, conn.ExecuteScalar<decimal>("SELECT Number FROM tbl_member_count_card WHERE CompID = @CompId AND MemID = 'at-rc-mem' AND IsDelete = 0", new { CompId }));
                    // The order id is read from the log because RechargeCount's result isn't used
                    // for it. It is the only log row, since Clear emptied the table.
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_recharge_count_log WHERE CompID = @CompId", new { CompId });
                }

                var revoked = new RechargeCountOrderService(context).RevokeRechargeCountOrder(new MemRechargeCountRevokeDto { OrderID = orderId });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, TotalCount, RemainingCount, TotalBuy FROM tbl_member_account WHERE Id = 'at-rc-acc'");
                    // The revoke restores the balance to 100 and takes the 5 counts and the 50
                    // bought back to zero.
                    Assert.Equal(new[] { 100m, 0m, 0m, 0m }, new decimal[] { account.Money, account.TotalCount, account.RemainingCount, account.TotalBuy });
                    // No undeleted count card remains for the company, and the log row is marked
                    // RevokeState 1.
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_member_count_card WHERE CompID = @CompId AND IsDelete = 0", new { CompId }));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT RevokeState FROM tbl_recharge_count_log WHERE Id = @orderId", new { orderId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void Points_paid_go_at_the_rate_and_only_the_rest_earns_points()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Sets the company's points-to-cash rate to 0.1.
                conn.Execute("UPDATE sys_consume_config SET PointOffsetCashPrecent = 0.1 WHERE CompID = @CompId", new { CompId });
                // Sets the level's earn rate to 0.1. The member starts with 500 points, and the
                // goods are marked IsPoint 1.
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, PointPercent, IsDelete, CompID) VALUES ('at-rc-lv', '普通', 0.1, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-rc-mem', 'AT005', '充次', 'at-rc-lv', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Point, CompID) VALUES ('at-rc-acc', 'at-rc-mem', 500, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, Price, IsGift, IsPoint, PointType, IsDelete, CompID) VALUES ('at-rc-g1', 'RC1', '洗车', 10, 0, 1, 0, 0, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var bill = new RechargeCountBillDto
                {
                    Order = new RechargeCountOrderDto { MemID = "at-rc-mem", TotalMoney = 100m, DiscountMoney = 100m },
                    Details = new List<MemRechargeCountDetailDto>
                    {
                        new MemRechargeCountDetailDto { GoodsID = "at-rc-g1", Number = 10, TotalMoney = 100m, DiscountPrice = 10m, Staffs = new List<OrderStaffCommissionDto>() }
                    },
                    Payments = new List<OrderPaymentDto>
                    {
                        new OrderPaymentDto { PaymentCode = "003", PayAmount = 20m },
                        new OrderPaymentDto { PaymentCode = "001", PayAmount = 80m }
                    }
                };
                var result = new RechargeCountOrderService(context).RechargeCount(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Point, TotalPoint, TotalBuy FROM tbl_member_account WHERE Id = 'at-rc-acc'");
                    // Trace: the 20 paid with points at 0.1 costs 200 points. Only the remaining
                    // 80 earns points at the level's 0.1, giving 8. So Point is 500 − 200 + 8 =
                    // 308, TotalPoint holds just the 8 earned, and TotalBuy is 80, not 100.
                    Assert.Equal(new[] { 308m, 8m, 80m }, new decimal[] { account.Point, account.TotalPoint, account.TotalBuy });
                    // The recharge log records the same 8 earned points.
                    Assert.Equal(8m, conn.ExecuteScalar<decimal>("SELECT TotalPoint FROM tbl_recharge_count_log WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_free_recharge_without_payments_goes_through_with_the_security_password_on()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Turns the security password on before a bill that has no payments at all.
                // Payments is left null, not empty.
                conn.Execute("UPDATE sys_member_config SET IsEnableSecurityPwd = 1 WHERE CompID = @CompId", new { CompId });
                Seed(conn, 0m);
            }
            try
            {
                var bill = new RechargeCountBillDto
                {
                    Order = new RechargeCountOrderDto { MemID = "at-rc-mem", TotalMoney = 0m, DiscountMoney = 0m },
                    Details = new List<MemRechargeCountDetailDto>
                    {
                        new MemRechargeCountDetailDto { GoodsID = "at-rc-g1", Number = 2, TotalMoney = 0m, DiscountPrice = 0m, Staffs = new List<OrderStaffCommissionDto>() }
                    }
                };
                var result = new RechargeCountOrderService(AppCompany.Context(CompId, ShopId)).RechargeCount(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Both free counts reach the member's count card.
                    Assert.Equal(2m, conn.ExecuteScalar<decimal>("SELECT Number FROM tbl_member_count_card WHERE CompID = @CompId AND MemID = 'at-rc-mem' AND IsDelete = 0", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void Revoking_an_online_paid_recharge_to_the_balance_gives_the_money_back_to_the_balance()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Seed(conn, 100m);
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var bill = new RechargeCountBillDto
                {
                    Order = new RechargeCountOrderDto { MemID = "at-rc-mem", TotalMoney = 50m, DiscountMoney = 50m },
                    Details = new List<MemRechargeCountDetailDto>
                    {
                        new MemRechargeCountDetailDto { GoodsID = "at-rc-g1", Number = 5, TotalMoney = 50m, DiscountPrice = 10m, Staffs = new List<OrderStaffCommissionDto>() }
                    },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 50m } }
                };
                var result = new RechargeCountOrderService(context).RechargeCount(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The recharge as the online payment leaves it: paid by WeChat.
                    conn.Execute("UPDATE tbl_order_payment SET PaymentCode = '010' WHERE CompID = @CompId", new { CompId });
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_recharge_count_log WHERE CompID = @CompId", new { CompId });
                }

                // The revoke asks for the refund under 002 although the stored payment now reads
                // 010.
                var revoked = new RechargeCountOrderService(context).RevokeRechargeCountOrder(new MemRechargeCountRevokeDto { OrderID = orderId, PaymentCode = "002" });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The 50 is added to the untouched 100, giving 150.
                    Assert.Equal(150m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-rc-acc'"));
                    // The payment row written by the revoke, OrderStatus 1, carries the requested
                    // 002.
                    Assert.Equal("002", conn.ExecuteScalar<string>("SELECT PaymentCode FROM tbl_order_payment WHERE CompID = @CompId AND OrderStatus = 1", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void The_same_revoke_sent_several_times_at_once_is_booked_once()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Seed(conn, 100m);
            }
            try
            {
                var bill = new RechargeCountBillDto
                {
                    Order = new RechargeCountOrderDto { MemID = "at-rc-mem", TotalMoney = 50m, DiscountMoney = 50m },
                    Details = new List<MemRechargeCountDetailDto>
                    {
                        new MemRechargeCountDetailDto { GoodsID = "at-rc-g1", Number = 5, TotalMoney = 50m, DiscountPrice = 10m, Staffs = new List<OrderStaffCommissionDto>() }
                    },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "002", PayAmount = 50m } }
                };
                var result = new RechargeCountOrderService(AppCompany.Context(CompId, ShopId)).RechargeCount(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_recharge_count_log WHERE CompID = @CompId", new { CompId });

                const int sends = 8;
                // Each send gets its own service and context, so the attempts don't share any
                // in-memory state.
                var services = Enumerable.Range(0, sends).Select(i => new RechargeCountOrderService(AppCompany.Context(CompId, ShopId))).ToList();
                // The barrier holds all eight tasks until the last one arrives, so the revokes
                // start together.
                var start = new System.Threading.Barrier(sends);
                // The ToList before reading Result starts all eight tasks first. Without it, the
                // first task's Result would block while that task waited at the barrier for seven
                // tasks that were never started.
                var results = services.Select(service => System.Threading.Tasks.Task.Run(() =>
                {
                    start.SignalAndWait();
                    return service.RevokeRechargeCountOrder(new MemRechargeCountRevokeDto { OrderID = orderId });
                })).ToList().Select(t => t.Result).ToList();
                // Exactly one send succeeds. Every send that reports status 0 must carry code
                // 009906.
                Assert.Equal(1, results.Count(r => r.status == 1));
                Assert.All(results.Where(r => r.status == 0), r => Assert.Equal("009906", r.code));
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The database shows one booking: a single OrderStatus 1 payment row and a
                    // single money log row of ChangeType 5.
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_order_payment WHERE CompID = @CompId AND OrderStatus = 1", new { CompId }));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_member_money_log WHERE CompID = @CompId AND ChangeType = 5", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

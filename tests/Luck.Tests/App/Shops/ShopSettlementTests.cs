/*
 * Seeds a head office and two branch shops with sales, count-card top-ups, card top-ups, their
 * payments and gift-account changes, each row placed to land inside or outside the settlement. It
 * then reads the settlement per shop for one month's range and checks every total. The class's own
 * Clear deletes the six tables' rows by CompID before seeding and again in finally. The settlement
 * is read first as the head office, which sees both branches, then as branch B, which sees only
 * its own row. Times are yyyyMMddHHmmss numbers, written the same way as the filter's StartTime
 * and EndTime.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application.Statistics;
using Luck.Garvetra.DTO.Statistics;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Shops
{
    /// <summary>
    /// The head office's shop settlement (ShopSettlementService on luck_test): per branch shop, what
    /// was paid for settled sales and count-card top-ups less what was topped up to cards, the
    /// gift-account part (payment code 011, the give account's top-up gifts) kept apart; revoked,
    /// unsettled, given-up and out-of-range bills and the head office itself are left out.
    /// </summary>
    public class ShopSettlementTests
    {
        private const int CompId = 980401;

        private static string Business()
        {
            // Reads the GarvetraDbContext connection string from the application configuration.
            // The contexts below use it as write, read and log connection alike.
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static void Clear(MySqlConnection conn)
        {
            // Every table is cleared by CompID only, so rows of other companies in the database
            // are left in place.
            foreach (var table in new[] { "tbl_shop", "tbl_order_log", "tbl_order_payment", "tbl_recharge_count_log", "tbl_topup_log", "tbl_member_money_log" })
                conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void Each_branch_settles_its_sales_and_count_top_ups_less_its_card_top_ups()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                Clear(conn);
                // Only os-shop-m is marked IsMasterShop. The head office seeds no bills of its own
                // and is expected to be missing from the result.
                conn.Execute("INSERT INTO tbl_shop (Id, ShopName, IsMasterShop, IsDelete, CreateTime, CompID) VALUES (@Id, @Name, @Master, 0, @Time, @CompId)", new[]
                {
                    new { Id = "os-shop-m", Name = "总店", Master = 1, Time = 1L, CompId },
                    new { Id = "os-shop-a", Name = "A店", Master = 0, Time = 2L, CompId },
                    new { Id = "os-shop-b", Name = "B店", Master = 0, Time = 3L, CompId }
                });
                // TotalMoney is 0 on every bill, so the money checked below can only come from the
                // payment rows.
                const string order = "INSERT INTO tbl_order_log (Id, BillCode, TotalMoney, ShopID, IsResting, RevokeState, Status, CreateTime, CompID) VALUES (@Id, @Id, 0, @Shop, @Resting, @Revoked, @Status, @Time, @CompId)";
                // Only o1 and o6 are meant to count. o2 is revoked, o3 has Status 5, o4 has
                // IsResting 3, and o5 is dated before StartTime.
                conn.Execute(order, new[]
                {
                    new { Id = "os-o1", Shop = "os-shop-a", Resting = 1, Revoked = 0, Status = 1, Time = 20240105100000L, CompId },
                    new { Id = "os-o2", Shop = "os-shop-a", Resting = 1, Revoked = 1, Status = 1, Time = 20240105110000L, CompId },
                    new { Id = "os-o3", Shop = "os-shop-a", Resting = 1, Revoked = 0, Status = 5, Time = 20240105120000L, CompId },
                    new { Id = "os-o4", Shop = "os-shop-a", Resting = 3, Revoked = 0, Status = 1, Time = 20240105130000L, CompId },
                    new { Id = "os-o5", Shop = "os-shop-b", Resting = 1, Revoked = 0, Status = 1, Time = 20231231100000L, CompId },
                    new { Id = "os-o6", Shop = "os-shop-b", Resting = 1, Revoked = 0, Status = 1, Time = 20240110100000L, CompId }
                });
                // r1 counts. r2 is revoked, so the 99 paid on it stays out.
                conn.Execute("INSERT INTO tbl_recharge_count_log (Id, BillCode, ShopID, RevokeState, CreateTime, CompID) VALUES (@Id, @Id, @Shop, @Revoked, @Time, @CompId)", new[]
                {
                    new { Id = "os-r1", Shop = "os-shop-a", Revoked = 0, Time = 20240106100000L, CompId },
                    new { Id = "os-r2", Shop = "os-shop-a", Revoked = 1, Time = 20240106110000L, CompId }
                });
                const string payment = "INSERT INTO tbl_order_payment (Id, OrderID, PaymentCode, PayAmount, CompID) VALUES (@Id, @Order, @Code, @Amount, @CompId)";
                // Payments find their bill through OrderID, for sales and count top-ups alike; p9
                // and p10 belong to r1. For A's sales, p1's 100 is the ConsumeMoney, p2's 20 under
                // 011 is the Give_ConsumeMoney, and p3's 7 under 001 is in neither.
                conn.Execute(payment, new[]
                {
                    new { Id = "os-p1", Order = "os-o1", Code = "002", Amount = 100m, CompId },
                    new { Id = "os-p2", Order = "os-o1", Code = "011", Amount = 20m, CompId },
                    new { Id = "os-p3", Order = "os-o1", Code = "001", Amount = 7m, CompId },
                    new { Id = "os-p4", Order = "os-o2", Code = "002", Amount = 50m, CompId },
                    new { Id = "os-p5", Order = "os-o3", Code = "002", Amount = 51m, CompId },
                    new { Id = "os-p6", Order = "os-o4", Code = "002", Amount = 52m, CompId },
                    new { Id = "os-p7", Order = "os-o5", Code = "006", Amount = 30m, CompId },
                    new { Id = "os-p8", Order = "os-o6", Code = "007", Amount = 40m, CompId },
                    new { Id = "os-p9", Order = "os-r1", Code = "002", Amount = 60m, CompId },
                    new { Id = "os-p10", Order = "os-r1", Code = "011", Amount = 10m, CompId },
                    new { Id = "os-p11", Order = "os-r2", Code = "002", Amount = 99m, CompId }
                });
                // GiveMoney is 0 here, so the gift part of a top-up is taken from the member money
                // log below. t2's 500 is revoked and left out.
                conn.Execute("INSERT INTO tbl_topup_log (Id, BillCode, TotalMoney, GiveMoney, ShopID, RevokeState, CreateTime, CompID) VALUES (@Id, @Id, @Money, 0, @Shop, @Revoked, @Time, @CompId)", new[]
                {
                    new { Id = "os-t1", Money = 80m, Shop = "os-shop-a", Revoked = 0, Time = 20240107100000L, CompId },
                    new { Id = "os-t2", Money = 500m, Shop = "os-shop-a", Revoked = 1, Time = 20240107110000L, CompId }
                });
                // Gift rows are tied to top-ups by BillCode. g1 counts 15 for t1, g2 belongs to
                // the revoked t2, and g3 has AccountType 1 rather than 4, so only 15 reaches
                // Give_TopUpMoney.
                conn.Execute("INSERT INTO tbl_member_money_log (Id, BillCode, ChangeMoney, AccountType, ChangeType, ShopID, CreateTime, CompID) VALUES (@Id, @Bill, @Money, @Account, @Type, 'os-shop-a', @Time, @CompId)", new[]
                {
                    new { Id = "os-g1", Bill = "os-t1", Money = 15m, Account = 4, Type = 6, Time = 20240107100000L, CompId },
                    new { Id = "os-g2", Bill = "os-t2", Money = 150m, Account = 4, Type = 6, Time = 20240107110000L, CompId },
                    new { Id = "os-g3", Bill = "os-x", Money = 3m, Account = 1, Type = 6, Time = 20240107120000L, CompId }
                });
            }
            try
            {
                // ShopID equal to MShopID gives the head office's view, which lists every branch.
                var context = new ChainWorkContext { CompID = CompId, ShopID = "os-shop-m", MShopID = "os-shop-m", ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
                int total;
                // Asks for page 1 with 10 rows; total receives the number of shops found.
                var list = new ShopSettlementService(context).GetShopSettlementList(1, 10, new ShopSettlementFilterDto { StartTime = 20240101000000, EndTime = 20240131235959 }, out total);

                Assert.Equal(2, total);
                // Sorted before comparing so the check does not rest on the order the service
                // returns rows in.
                Assert.Equal(new[] { "os-shop-a", "os-shop-b" }, list.Select(p => p.Id).OrderBy(p => p).ToArray());
                var a = list.Single(p => p.Id == "os-shop-a");
                Assert.Equal(100m, a.ConsumeMoney);
                Assert.Equal(60m, a.RechargeCountMoney);
                Assert.Equal(80m, a.TopUpMoney);
                // A's settlement: sales 100 plus count top-ups 60 less card top-ups 80 = 80.
                Assert.Equal(80m, a.SettlementMoney);
                Assert.Equal(20m, a.Give_ConsumeMoney);
                Assert.Equal(10m, a.Give_RechargeCountMoney);
                Assert.Equal(15m, a.Give_TopUpMoney);
                // A's gift part by the same rule: 20 + 10 − 15 = 15.
                Assert.Equal(15m, a.Give_SettlementMoney);
                var b = list.Single(p => p.Id == "os-shop-b");
                Assert.Equal(40m, b.ConsumeMoney);
                // B has only o6's 40 and no top-ups, so its settlement equals its sales.
                Assert.Equal(40m, b.SettlementMoney);

                // Same company and head office, but ShopID is branch B's, so the list narrows to B
                // alone.
                var branch = new ChainWorkContext { CompID = CompId, ShopID = "os-shop-b", MShopID = "os-shop-m", ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
                var own = new ShopSettlementService(branch).GetShopSettlementList(1, 10, new ShopSettlementFilterDto { StartTime = 20240101000000, EndTime = 20240131235959 }, out total);
                Assert.Equal("os-shop-b", Assert.Single(own).Id);
            }
            finally
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    Clear(conn);
                }
            }
        }
    }
}

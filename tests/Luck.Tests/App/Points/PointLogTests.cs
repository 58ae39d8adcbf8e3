/*
 * Seeds two members and four point-change rows for one company straight into MySQL, then reads
 * them back through the paged point-log query under different shops and filters. Service takes the
 * shop to act as and always keeps MShopID at os-pt-head, so passing that id queries as head office
 * and any other id as a branch. Point rows and member cards are deleted by company id before
 * seeding and again in the finally block. Every query keeps the same January begin and end values,
 * so only the other filter fields change from case to case.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Points
{
    /// <summary>
    /// The point change records (GetPointLogByPaged, PointLogService on luck_test): a branch sees
    /// its own shop's only, the head office any shop it names; the card number, mobile or part of
    /// the name finds a member; the type and the time range (end left out) narrow the list, newest
    /// first.
    /// </summary>
    public class PointLogTests
    {
        /// <summary>
        /// Every seeded and deleted row is scoped by this company id.
        /// </summary>
        private const int CompId = 980404;

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static PointLogService Service(string shopId)
        {
            // The read, write and log connections all point at the same configured database, so
            // the rows seeded below are exactly what the service reads.
            return new PointLogService(new ChainWorkContext { CompID = CompId, ShopID = shopId, MShopID = "os-pt-head", ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() });
        }

        private static void Clear(MySqlConnection conn)
        {
            conn.Execute("DELETE FROM tbl_member_point_log WHERE CompID = @CompId", new { CompId });
            conn.Execute("DELETE FROM tbl_member_card WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void Point_records_are_found_by_shop_member_type_and_time()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                Clear(conn);
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, CompID) VALUES (@Id, @Card, @Name, @Mobile, @CompId)", new[]
                {
                    new { Id = "os-pt-m1", Card = "8001", Name = "张小明", Mobile = "13800000001", CompId },
                    new { Id = "os-pt-m2", Card = "8002", Name = "李四", Mobile = "13800000002", CompId }
                });
                // BillCode gets the same value as Id, which is why the assertions compare BillCode
                // with the row ids.
                const string insert = "INSERT INTO tbl_member_point_log (Id, BillCode, MemID, ChangePoint, PointType, ShopID, CreateTime, CompID) VALUES (@Id, @Id, @Mem, @Point, @Type, @Shop, @Time, @CompId)";
                // os-pt-4 is stamped exactly at 20240201000000, the ETime of every filter below,
                // and no query returns it.
                conn.Execute(insert, new[]
                {
                    new { Id = "os-pt-1", Mem = "os-pt-m1", Point = 10m, Type = 3, Shop = "os-pt-a", Time = 20240105100000L, CompId },
                    new { Id = "os-pt-2", Mem = "os-pt-m1", Point = -4m, Type = 4, Shop = "os-pt-a", Time = 20240106100000L, CompId },
                    new { Id = "os-pt-3", Mem = "os-pt-m2", Point = 7m, Type = 3, Shop = "os-pt-b", Time = 20240107100000L, CompId },
                    new { Id = "os-pt-4", Mem = "os-pt-m1", Point = 5m, Type = 3, Shop = "os-pt-a", Time = 20240201000000L, CompId }
                });
            }
            try
            {
                int total;
                var january = new PointLogFilterDto { BTime = 20240101000000, ETime = 20240201000000 };
                var all = Service("os-pt-head").GetPointLogByPaged(1, 10, out total, january);
                // Head office with no shop filter gets all three rows in range, newest CreateTime
                // first: 3 (os-pt-b), then 2 and 1 (os-pt-a).
                Assert.Equal(new[] { "os-pt-3", "os-pt-2", "os-pt-1" }, all.Select(p => p.BillCode).ToArray());

                // A branch that names shop os-pt-a still gets only its own os-pt-b row, so the
                // filter's ShopID does not widen a branch's view.
                var branch = Service("os-pt-b").GetPointLogByPaged(1, 10, out total, new PointLogFilterDto { BTime = 20240101000000, ETime = 20240201000000, ShopID = "os-pt-a" });
                Assert.Equal("os-pt-3", Assert.Single(branch).BillCode);

                // The spaces around 小明 do not stop the match, and part of the name finds card
                // 8001. Within shop a that gives os-pt-1 and os-pt-2, so total is 2.
                var named = Service("os-pt-head").GetPointLogByPaged(1, 10, out total, new PointLogFilterDto { BTime = 20240101000000, ETime = 20240201000000, ShopID = "os-pt-a", CardID = " 小明 " });
                Assert.Equal(2, total);
                Assert.All(named, p => Assert.Equal("8001", p.CardID));

                // The mobile number finds member os-pt-m1, and PointType 3 drops the type-4 row.
                // With os-pt-4 out of range, only the earn of 10 remains.
                var earned = Service("os-pt-head").GetPointLogByPaged(1, 10, out total, new PointLogFilterDto { BTime = 20240101000000, ETime = 20240201000000, CardID = "13800000001", PointType = 3 });
                Assert.Equal(10m, Assert.Single(earned).ChangePoint);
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

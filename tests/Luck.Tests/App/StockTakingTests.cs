/*
 * Runs the stocktaking path of the inventory service against the database named by the
 * GarvetraDbContext connection string. Each test deletes this company's rows from five tables and
 * seeds goods; the first test also seeds stock rows. It calls ProfitLoss with a hand-built context
 * whose three connection strings all point at that database, then reads stock, bills and change
 * logs back. Cleanup repeats in finally, so a failing assertion leaves no rows.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App
{
    /// <summary>
    /// A stocktaking (InventoryService.ProfitLoss on luck_test): each counted quantity becomes the
    /// shop's stock; a shortfall goes on the loss bill and a surplus on the overflow bill, each with
    /// its quantity and its value at the price given, and every goods line leaves a stock change
    /// log of the old, changed and new quantity.
    /// </summary>
    public class StockTakingTests
    {
        private const int CompId = 980321;
        private const string ShopId = "hm-inv-shop";

        public StockTakingTests()
        {
            Stubs.WeixinTests.ProjectTexts();
        }

        /// <summary>
        /// The seed, the service context and the read-back all use this one connection string from
        /// the test configuration.
        /// </summary>
        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static void Clean(MySqlConnection conn)
        {
            // tbl_goods is in the list because both tests insert goods rows under this company.
            foreach (var table in new[] { "tbl_goods", "tbl_goods_stock", "tbl_inventory_order", "tbl_inventory_order_detail", "tbl_goods_stock_change_log" })
            {
                conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
            }
        }

        [Fact]
        public void Counted_quantities_become_the_stock_and_the_differences_go_on_loss_and_overflow_bills()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                Clean(conn);
                // Dapper runs the insert once for each element of the array, which gives three
                // goods.
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, IsDelete, CompID) VALUES (@Id, @Code, @Name, 0, @CompId)", new[]
                {
                    new { Id = "hm-g-1", Code = "G1", Name = "可乐", CompId },
                    new { Id = "hm-g-2", Code = "G2", Name = "雪碧", CompId },
                    new { Id = "hm-g-3", Code = "G3", Name = "矿泉水", CompId }
                });
                // Stock before counting is 10, 4 and 6. The counted quantities below are 7, 9 and
                // 6, so one line goes down, one goes up and one stays.
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, StockNum, ShopID, CompID) VALUES (@Id, @GoodsId, @Code, @Num, @ShopId, @CompId)", new[]
                {
                    new { Id = "hm-s-1", GoodsId = "hm-g-1", Code = "G1", Num = 10m, ShopId, CompId },
                    new { Id = "hm-s-2", GoodsId = "hm-g-2", Code = "G2", Num = 4m, ShopId, CompId },
                    new { Id = "hm-s-3", GoodsId = "hm-g-3", Code = "G3", Num = 6m, ShopId, CompId }
                });
            }
            try
            {
                // The same database serves as main, read and log connection, so everything the
                // service writes is visible to the queries below.
                var context = new ChainWorkContext
                {
                    CompID = CompId, ShopID = ShopId, UID = "hm-user", CompCode = "HMTEST",
                    ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business(),
                    User = new OnlineUser { UID = "hm-user", CompID = CompId }
                };
                var goods = new List<StockInGoodListDto>
                {
                    new StockInGoodListDto { Id = "hm-g-1", GoodsCode = "G1", GoodsName = "可乐", Qty = 7, Price = 2.5m },
                    new StockInGoodListDto { Id = "hm-g-2", GoodsCode = "G2", GoodsName = "雪碧", Qty = 9, Price = 3m },
                    new StockInGoodListDto { Id = "hm-g-3", GoodsCode = "G3", GoodsName = "矿泉水", Qty = 6, Price = 1m }
                };
                var result = new InventoryService(context).ProfitLoss(new ProfitDto { Remark = "hm-stocktaking" }, goods);
                Assert.Equal(1, result.status);

                using (var conn = new MySqlConnection(Business()))
                {
                    // ToDictionary throws on a repeated key, so these checks also show the count
                    // added no second stock row for any goods.
                    var stock = conn.Query("SELECT GoodsID, StockNum FROM tbl_goods_stock WHERE CompID = @CompId", new { CompId }).ToDictionary(p => (string)p.GoodsID, p => (decimal)p.StockNum);
                    Assert.Equal(7m, stock["hm-g-1"]);
                    Assert.Equal(9m, stock["hm-g-2"]);
                    Assert.Equal(6m, stock["hm-g-3"]);

                    // Keying by BillType throws on a repeated type, so each bill type is written
                    // at most once. The lookup of 32 shows that bill is written even though its
                    // only line has no difference.
                    var orders = conn.Query("SELECT BillType, Number, TotalMoney FROM tbl_inventory_order WHERE CompID = @CompId", new { CompId }).ToDictionary(p => (int)p.BillType);
                    Assert.Equal(3m, (decimal)orders[2].Number);       // loss: 10 counted as 7
                    // The loss is valued at the line's given price: 3 × 2.5 = 7.5.
                    Assert.Equal(7.5m, (decimal)orders[2].TotalMoney);
                    Assert.Equal(5m, (decimal)orders[3].Number);       // overflow: 4 counted as 9
                    // 5 × 3 = 15.
                    Assert.Equal(15m, (decimal)orders[3].TotalMoney);
                    Assert.Equal(0m, (decimal)orders[32].Number);      // counted as it stood

                    var logs = conn.Query("SELECT GoodsID, OldQty, ChangeQty, NewQty FROM tbl_goods_stock_change_log WHERE CompID = @CompId", new { CompId }).ToDictionary(p => (string)p.GoodsID);
                    // Unlike the cargo flow's −4, the change is stored here as a positive size.
                    // The direction shows only in OldQty against NewQty: 10 − 3 = 7.
                    Assert.Equal(new[] { 10m, 3m, 7m }, new[] { (decimal)logs["hm-g-1"].OldQty, (decimal)logs["hm-g-1"].ChangeQty, (decimal)logs["hm-g-1"].NewQty });
                    Assert.Equal(new[] { 4m, 5m, 9m }, new[] { (decimal)logs["hm-g-2"].OldQty, (decimal)logs["hm-g-2"].ChangeQty, (decimal)logs["hm-g-2"].NewQty });
                    // A goods counted as it stood still gets a log, with a change of 0.
                    Assert.Equal(0m, (decimal)logs["hm-g-3"].ChangeQty);
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    Clean(conn);
                }
            }
        }

        [Fact]
        public void A_goods_line_without_stock_in_the_shop_is_refused_and_nothing_is_written()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                Clean(conn);
                // The goods exists, but no stock row is seeded for it in this shop.
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, IsDelete, CompID) VALUES ('hm-g-9', 'G9', '新品', 0, @CompId)", new { CompId });
            }
            try
            {
                var context = new ChainWorkContext
                {
                    CompID = CompId, ShopID = ShopId, UID = "hm-user", CompCode = "HMTEST",
                    ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business(),
                    User = new OnlineUser { UID = "hm-user", CompID = CompId }
                };
                var result = new InventoryService(context).ProfitLoss(new ProfitDto { Remark = "hm-no-stock" },
                    new List<StockInGoodListDto> { new StockInGoodListDto { Id = "hm-g-9", GoodsCode = "G9", GoodsName = "新品", Qty = 3, Price = 1m } });
                // Status 0 with the fixed text in msg marks the refusal. The count below shows no
                // bill of any type was written for the batch.
                Assert.Equal(0, result.status);
                Assert.Contains("没有入库记录", result.msg);
                using (var conn = new MySqlConnection(Business()))
                {
                    Assert.Equal(0L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_inventory_order WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    Clean(conn);
                }
            }
        }
    }
}

/*
 * Exercises the cargo flow service against the test database. Each test wipes this company's rows
 * from the four tables Clear names, then seeds one stock row of 10 for the first goods at the main
 * shop. It calls the service under a context logged in at the branch, with the main shop set as
 * MShopID. It then reads the tables back on fresh connections to check stock, change logs and
 * bills. The finally block clears the same rows again, so a failed assertion leaves no rows for
 * the next run.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Stock
{
    /// <summary>
    /// A delivery bill between shops (CargoFlowService as SaveCargoFlow and ApplyCargoFlow call it,
    /// on luck_test): creating it takes its goods off the sending shop's stock at once, with a stock
    /// change log, and refuses more than is there; rejecting it puts the goods back, once. A return
    /// bill changes no stock until it is confirmed, then adds its goods to the receiving shop, a goods
    /// the shop had no stock row for getting one.
    /// </summary>
    public class CargoFlowStockTests
    {
        private const int CompId = 982103;
        private const string MainShop = "at-cf-main";
        private const string Branch = "at-cf-branch";

        public CargoFlowStockTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test in the
            // class.
            Stubs.WeixinTests.ProjectTexts();
        }

        private static void Clear(MySqlConnection conn)
        {
            // Deletes by CompID only. Running it before the seed removes rows left by an earlier
            // run that stopped before its own cleanup.
            foreach (var table in new[] { "tbl_cargolist_log", "tbl_cargolist_detail", "tbl_goods_stock", "tbl_goods_stock_change_log" })
                conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
        }

        /// <summary>
        /// Builds a delivery (ListType 3) of one line of the seeded goods, from the main shop to
        /// the branch at 2.5 each. Only the quantity varies between calls.
        /// </summary>
        private static CargoFlowInputDto Delivery(decimal num)
        {
            return new CargoFlowInputDto
            {
                ListType = 3, OutShop = MainShop, InShop = Branch,
                Details = new List<CargoFlowDetail> { new CargoFlowDetail { GoodsID = "at-cf-g1", GoodsCode = "CF1", GoodsName = "可乐", Num = num, Price = 2.5m } }
            };
        }

        private static decimal Stock(MySqlConnection conn)
        {
            // Reads the seeded row by its fixed Id, so it sees only the main shop's stock of the
            // first goods and none of the rows a bill adds.
            return conn.ExecuteScalar<decimal>("SELECT StockNum FROM tbl_goods_stock WHERE Id = 'at-cf-s1'");
        }

        [Fact]
        public void A_delivery_takes_its_goods_off_the_sending_shop_and_a_rejection_puts_them_back_once()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, StockNum, ShopID, CompID) VALUES ('at-cf-s1', 'at-cf-g1', 'CF1', '可乐', 10, @MainShop, @CompId)", new { MainShop, CompId });
            }
            try
            {
                var context = ApiCall.Company(CompId, Branch);
                context.MShopID = MainShop;
                context.RolePermissions = "";
                context.User = new OnlineUser { UID = context.UID, CompID = CompId };
                var service = new CargoFlowService(context);

                // Asking for 11 against 10 in stock must be refused with this code. The
                // QuerySingle calls below throw unless exactly one row exists, so they also show
                // this refusal wrote no change log and no bill.
                Assert.Equal("300209", service.Create(Delivery(11m)).code);
                Assert.Equal(1, service.Create(Delivery(4m)).status);
                long id;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 10 less the 4 sent leaves 6, taken at creation before any rejection or
                    // confirmation.
                    Assert.Equal(6m, Stock(conn));
                    var log = conn.QuerySingle("SELECT OldQty, ChangeQty, NewQty FROM tbl_goods_stock_change_log WHERE CompID = @CompId", new { CompId });
                    // The removal is logged as a negative change: 10 + (−4) = 6.
                    Assert.Equal(new[] { 10m, -4m, 6m }, new decimal[] { log.OldQty, log.ChangeQty, log.NewQty });
                    var bill = conn.QuerySingle("SELECT Id, GoodsCount, GoodsAmount FROM tbl_cargolist_log WHERE CompID = @CompId", new { CompId });
                    Assert.Equal(4m, (decimal)bill.GoodsCount);
                    // The bill's amount is quantity times price: 4 × 2.5 = 10.
                    Assert.Equal(10m, (decimal)bill.GoodsAmount);
                    id = (long)bill.Id;
                }

                // ApplyStatus 2 rejects the bill. A new service is built for each Apply call.
                Assert.Equal(1, new CargoFlowService(context).Apply(new ApplyCargo { Id = id, ApplyStatus = 2 }).status);
                // Rejecting the same bill again must fail with this code. The stock check below
                // shows it gave nothing back a second time.
                Assert.Equal("330001", new CargoFlowService(context).Apply(new ApplyCargo { Id = id, ApplyStatus = 2 }).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 6 + 4 from the one rejection gives 10; a second give-back would show 14.
                    Assert.Equal(10m, Stock(conn));
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT Status FROM tbl_cargolist_log WHERE Id = @id", new { id }));
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }

        [Fact]
        public void A_confirmed_return_adds_its_goods_to_the_receiving_shop()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // Only the main shop has stock. The branch, which sends the return, has no row at
                // all, yet the bill is still accepted.
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, StockNum, ShopID, CompID) VALUES ('at-cf-s1', 'at-cf-g1', 'CF1', '可乐', 10, @MainShop, @CompId)", new { MainShop, CompId });
            }
            try
            {
                var context = ApiCall.Company(CompId, Branch);
                context.MShopID = MainShop;
                context.RolePermissions = "";
                context.User = new OnlineUser { UID = context.UID, CompID = CompId };
                // A return (ListType 4) from the branch to the main shop, with one goods the main
                // shop already stocks and one it has no row for.
                var bill = new CargoFlowInputDto
                {
                    ListType = 4, OutShop = Branch, InShop = MainShop,
                    Details = new List<CargoFlowDetail>
                    {
                        new CargoFlowDetail { GoodsID = "at-cf-g1", GoodsCode = "CF1", GoodsName = "可乐", Num = 3, Price = 2.5m },
                        new CargoFlowDetail { GoodsID = "at-cf-g2", GoodsCode = "CF2", GoodsName = "雪碧", Num = 2, Price = 3m }
                    }
                };
                Assert.Equal(1, new CargoFlowService(context).Create(bill).status);
                long id;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Creating the return leaves the main shop's 10 untouched.
                    Assert.Equal(10m, Stock(conn));
                    // Clear left this company no other bill, so the first row is the return just
                    // made.
                    id = conn.ExecuteScalar<long>("SELECT Id FROM tbl_cargolist_log WHERE CompID = @CompId", new { CompId });
                }

                // ApplyStatus 1 confirms the bill; only now do its goods arrive.
                Assert.Equal(1, new CargoFlowService(context).Apply(new ApplyCargo { Id = id, ApplyStatus = 1 }).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 10 + 3 from the first line.
                    Assert.Equal(13m, Stock(conn));
                    // The second goods had no row at the main shop; confirming creates one holding
                    // exactly the 2 returned.
                    Assert.Equal(2m, conn.ExecuteScalar<decimal>("SELECT StockNum FROM tbl_goods_stock WHERE CompID = @CompId AND GoodsID = 'at-cf-g2' AND ShopID = @MainShop", new { CompId, MainShop }));
                    // One change log per bill line, both credited to the main shop.
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_goods_stock_change_log WHERE CompID = @CompId AND ChangeShopID = @MainShop", new { CompId, MainShop }));
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }
    }
}

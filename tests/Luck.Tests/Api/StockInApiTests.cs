/*
 * Tests receiving goods into stock through GeneralInterfaceController.GoodsStockIn and reads the
 * result back with GetStockGoodsList, all against the business database for one company and shop.
 * Each test seeds one goods row and one supplier with Dapper and posts receipts as anonymous Order
 * and Details bodies. It removes the company's goods, supplier, stock and inventory order rows
 * before and after. The second test fires one identical receipt from eight tasks released together
 * by a Barrier. It then checks that a single send was booked, that each refused send carried
 * 009906, and that the database holds one inventory order.
 */
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Inventory: goods received from a supplier (GoodsStockIn) stand in the shop's stock
    /// list (GetStockGoodsList) with their quantity and price, a second receipt adds to them; a
    /// receipt from an unknown supplier gets 230101, one without lines 009901; the same receipt sent
    /// several times at once is booked once, the others get 009906.
    /// </summary>
    public class StockInApiTests
    {
        /// <summary>
        /// Company id that every delete and seed is scoped to.
        /// </summary>
        private const int CompId = 982509;
        private const string ShopId = "api-shop-9";

        /// <summary>
        /// xUnit builds the class again for each test, so configuration is loaded before any
        /// controller in that test is used.
        /// </summary>
        public StockInApiTests()
        {
            ConfigureManager.Init();
        }

        /// <summary>
        /// Deletes the seeded goods and supplier and every table a receipt writes to, in one batch
        /// of statements limited to CompId.
        /// </summary>
        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"DELETE FROM tbl_goods WHERE CompID = @CompId; DELETE FROM tbl_supplier WHERE CompID = @CompId; DELETE FROM tbl_goods_stock WHERE CompID = @CompId;
                    DELETE FROM tbl_inventory_order WHERE CompID = @CompId; DELETE FROM tbl_inventory_order_detail WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void Received_goods_stand_in_the_shops_stock()
        {
            var context = ApiCall.Company(CompId, ShopId);
            // Appending the clock ticks gives a company code unique to this run, so nothing cached
            // under an earlier code is found.
            context.CompCode = "apib9" + System.DateTime.Now.Ticks;
            // The receipt calls run with a User whose UID and company match the context.
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Goods G9001 is seeded on the shelf and not deleted in the test shop. The
                    // receipt lines refer to it by both Id and GoodsCode.
                    conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, SpecsType, Price, XPrice, IsShelf, IsGift, IsDelete, CompID, ShopID) VALUES ('apib9-tissue', 'G9001', '纸巾', 1, 0, 3, 1, 1, 0, 0, @CompId, @ShopId)", new { CompId, ShopId });
                    conn.Execute("INSERT INTO tbl_supplier (Id, Name, ShopID, IsDelete, CompID) VALUES ('apib9-sup', '纸品厂', @ShopId, 0, @CompId)", new { CompId, ShopId });
                }
                // A line of 20 units at 1 each, Money 20. It is reused below for the receipt from
                // an unknown supplier.
                var line = new { Id = "apib9-tissue", GoodsCode = "G9001", GoodsName = "纸巾", Qty = 20m, Price = 1m, Money = 20m };
                var received = ApiCall.With(new GeneralInterfaceController(), new { Order = new { SupplierNo = "apib9-sup", Remark = "入库" }, Details = new[] { line } }, context).GoodsStockIn(null);
                Assert.True(received.status == 1, received.code + " " + received.msg);
                var again = ApiCall.With(new GeneralInterfaceController(), new { Order = new { SupplierNo = "apib9-sup", Remark = "补货" }, Details = new[] { new { Id = "apib9-tissue", GoodsCode = "G9001", GoodsName = "纸巾", Qty = 5m, Price = 1m, Money = 5m } } }, context).GoodsStockIn(null);
                Assert.True(again.status == 1, again.code + " " + again.msg);

                // Type 0 and Code G9001 narrow the list to the seeded goods. A total of 1 shows
                // both receipts landed on one stock row, and StockNum 25 is the 20 received plus
                // the 5 restocked.
                var stock = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Type = "0", Code = "G9001", Page = "1", Rows = "10" }, context).GetStockGoodsList(null).data);
                Assert.Equal(1, (int)stock["total"]);
                Assert.Equal(25m, (decimal)stock["rows"][0]["StockNum"]);

                // The supplier id apib9-none is not seeded, so the receipt returns 230101. The
                // next call has an empty Details array and returns 009901.
                Assert.Equal("230101", ApiCall.With(new GeneralInterfaceController(), new { Order = new { SupplierNo = "apib9-none" }, Details = new[] { line } }, context).GoodsStockIn(null).code);
                Assert.Equal("009901", ApiCall.With(new GeneralInterfaceController(), new { Order = new { SupplierNo = "apib9-sup" }, Details = new object[0] }, context).GoodsStockIn(null).code);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void The_same_receipt_sent_several_times_at_once_is_booked_once()
        {
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, SpecsType, Price, XPrice, IsShelf, IsGift, IsDelete, CompID, ShopID) VALUES ('apib9-tissue', 'G9001', '纸巾', 1, 0, 3, 1, 1, 0, 0, @CompId, @ShopId)", new { CompId, ShopId });
                    conn.Execute("INSERT INTO tbl_supplier (Id, Name, ShopID, IsDelete, CompID) VALUES ('apib9-sup', '纸品厂', @ShopId, 0, @CompId)", new { CompId, ShopId });
                }
                // A random Remark keeps this receipt apart from those of other runs. All eight
                // sends share this one object, so they post the same receipt.
                var receipt = new { Order = new { SupplierNo = "apib9-sup", Remark = System.Guid.NewGuid().ToString("N") }, Details = new[] { new { Id = "apib9-tissue", GoodsCode = "G9001", GoodsName = "纸巾", Qty = 20m, Price = 1m, Money = 20m } } };
                const int sends = 8;
                // A barrier of eight. Each task builds its context and controller first and then
                // waits, so all the GoodsStockIn calls start together.
                var start = new System.Threading.Barrier(sends);
                var results = Enumerable.Range(0, sends).Select(i => System.Threading.Tasks.Task.Run(() =>
                {
                    var context = ApiCall.Company(CompId, ShopId);
                    context.User = new OnlineUser { UID = context.UID, CompID = CompId };
                    var api = ApiCall.With(new GeneralInterfaceController(), receipt, context);
                    start.SignalAndWait();
                    return api.GoodsStockIn(null);
                })).ToList().Select(t => t.Result).ToList();
                Assert.Equal(1, results.Count(r => r.status == 1));
                Assert.All(results.Where(r => r.status == 0), r => Assert.Equal("009906", r.code));
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_inventory_order WHERE CompID = @CompId", new { CompId }));
            }
            finally
            {
                Clean();
            }
        }
    }
}

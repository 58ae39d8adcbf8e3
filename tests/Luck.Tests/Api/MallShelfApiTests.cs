/*
 * Tests the WeChat mall through two paths on the company's business rows. The first path seeds two
 * goods and lists them through GetMallGoodList with a name filter. It puts one good on the shelf
 * with MallGoodShelf and checks that the full list shows only that good as shelved. The second
 * path calls WxMallOrderService.UpdateOrderBase directly to move a pending mini-program order to a
 * shop that lacks stock. It expects a refusal that lists each short good and leaves the stock
 * untouched. Each test deletes its rows before and after in a finally block, so the two tests
 * depend on no leftover state.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The mall (GeneralInterfaceController.GetMallGoodList and MallGoodShelf on luck_test): the shop's goods are listed for the mall (found by
    /// name), a good is put on the shelf and listed so; a shelf call without ids gets 990003.
    /// </summary>
    public class MallShelfApiTests
    {
        /// <summary>
        /// Company id that all seeded rows, cleanups and contexts in this class share.
        /// </summary>
        private const int CompId = 983318;
        /// <summary>
        /// The shop that the goods, the order and most stock rows belong to; api-shop-18n is the
        /// second shop used in the pickup test.
        /// </summary>
        private const string Shop = "api-shop-18m";

        /// <summary>
        /// Removes this company's goods, shelf entries and print templates, then drops the shelf
        /// service's cached list.
        /// </summary>
        private static void Clear()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                foreach (var table in new[] { "tbl_goods", "wx_mall_shelves_goods", "tbl_shop_print_template" })
                {
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
                }
            }
            // The shelf list is cached, so without this call a listing could report a
            // ShelvesStatus left over from an earlier run instead of the database rows.
            new WxMallShelvesGoodsService(ApiCall.Company(CompId, Shop)).RemoveCacheList();
        }

        /// <summary>The company as the token filter builds it, with its signed-in user (new rows take its company).</summary>
        private static GeneralInterfaceController Api(object body)
        {
            // Each call gets a new context and controller, so one call's body never leaks into the
            // next.
            var context = ApiCall.Company(CompId, Shop);
            context.User = new OnlineUser { CompID = CompId, UID = context.UID };
            return ApiCall.With(new GeneralInterfaceController(), body, context);
        }

        [Fact]
        public void A_shop_good_is_put_on_the_mall_shelf_and_listed_so()
        {
            ConfigureManager.Init();
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Seeds two goods in the shop; only the first contains 洗发 in its name, so the name
                // filter below must match exactly one.
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, ShopID, CompID) VALUES ('m18-a', 'M01', '洗发水', 1, 20, @Shop, @CompId), ('m18-b', 'M02', '毛巾', 1, 5, @Shop, @CompId)", new { Shop, CompId });
            }
            try
            {
                // Page 1 of 10 rows filtered by name: the count is 1, and ShelvesStatus 0 shows
                // the good is not yet on the shelf.
                var found = JObject.FromObject(Api(new { page = "1", rows = "10", GoodsName = "洗发" }).GetMallGoodList().data);
                Assert.Equal(1, (int)found["totalCount"]);
                Assert.Equal(0, (int)found["retList"][0]["ShelvesStatus"]);

                // With type 1 the call puts the listed id on the shelf.
                Assert.Equal(1, Api(new { ids = "m18-a", type = "1" }).MallGoodShelf().status);
                var all = JObject.FromObject(Api(new { page = "1", rows = "10" }).GetMallGoodList().data);
                // Without a filter both goods are listed, and only m18-a reports ShelvesStatus 1,
                // so the shelf call touched no other good.
                Assert.Equal(2, (int)all["totalCount"]);
                Assert.Equal(1, (int)all["retList"].Single(p => (string)p["Id"] == "m18-a")["ShelvesStatus"]);
                // A shelf call without ids is refused with 990003.
                Assert.Equal("990003", Api(new { type = "1" }).MallGoodShelf().code);
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_pickup_shop_change_to_a_shop_short_of_stock_is_refused_with_the_shortage()
        {
            ConfigureManager.Init();
            // Only these two tables are seeded and cleared by this test; DeleteRows clears them
            // for this company before and after.
            var tables = new[] { "tbl_order_log", "tbl_goods_stock" };
            ApiCall.DeleteRows(CompId, tables);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // The order awaits write-off, came from the WeChat mini program and has not been
                // received, and it is currently held by Shop.
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, ShopID, WriteOffStatus, Source, Status, CompID) VALUES ('m18-o', 'M18O', @Shop, @WriteOff, @Source, @Status, @CompId)",
                    new { Shop, WriteOff = (int)Luck.Garvetra.Data.CompanyEnum.WriteOffStatus.WaitWriteOff, Source = (int)Luck.Garvetra.Data.CompanyEnum.OrdersSource.WeChatSmartProgram, Status = (int)Luck.Garvetra.Data.CompanyEnum.OnlineOrderStatus.NotReceived, CompId });
                // m18-a has 5 at Shop but 1 at api-shop-18n, and m18-b has 5 at Shop with no row
                // at api-shop-18n.
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsName, StockNum, ShopID, CompID) VALUES ('m18-s1', 'm18-a', '洗发水', 5, @Shop, @CompId), ('m18-s2', 'm18-a', '洗发水', 1, 'api-shop-18n', @CompId), ('m18-s3', 'm18-b', '毛巾', 5, @Shop, @CompId)", new { Shop, CompId });
            }
            try
            {
                // Each detail asks for 2 units; at api-shop-18n m18-a has 1 (fewer than 2) and
                // m18-b has none, so both goods fall short.
                var details = new[] { "m18-a", "m18-b" }.Select(id => new Luck.Garvetra.DTO.ConsumeOrderDetailInputDto { GoodsID = id, GoodsType = 1, Number = 2 }).ToList();
                // Asks to move order m18-o to api-shop-18n.
                var result = new Luck.Garvetra.Application.WeChat.WxMallOrderService(ApiCall.Company(CompId, Shop)).UpdateOrderBase(details, "m18-o", "api-shop-18n");
                Assert.Equal("300209", result.code);
                // The refusal 300209 carries one entry per short good, which is 2 here.
                Assert.Equal(2, ((System.Collections.IList)result.data).Count);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The refused change deducted nothing: the target shop's stock of m18-a is
                    // still 1.
                    Assert.Equal(1m, conn.ExecuteScalar<decimal>("SELECT StockNum FROM tbl_goods_stock WHERE Id = 'm18-s2'"));
                }
            }
            finally
            {
                ApiCall.DeleteRows(CompId, tables);
            }
        }
    }
}

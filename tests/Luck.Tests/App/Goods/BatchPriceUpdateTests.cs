/*
 * The single test seeds three goods and two specs of the second goods for one company. It then
 * calls BatchPricesUpdate twice through fresh UpdatePricesOrderService instances that share a
 * context signed in at the main shop. The first batch carries one out-of-range price and must
 * change nothing. The second carries three valid lines, one per pricing kind, and the database is
 * read back to see where each price landed and that three detail lines were booked. Clear runs
 * before the seeding and in finally.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Goods
{
    /// <summary>
    /// The head office's batch price update (UpdatePricesOrderService.BatchPricesUpdate as
    /// BatchPricesUpdate calls it, on luck_test): a goods of one price for all shops gets the new
    /// price, a goods with specs the new price on the spec named, and a goods priced by shop a
    /// price of its own for the branch named; a price outside the goods' allowed range refuses the
    /// whole batch.
    /// </summary>
    public class BatchPriceUpdateTests
    {
        private const int CompId = 982112;
        private const string MainShop = "at-up-main";
        private const string Branch = "at-up-branch";

        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_goods", "tbl_goods_specs", "tbl_goods_shopsetting", "tbl_update_prices_order", "tbl_update_prices_order_detail");
        }

        /// <summary>
        /// Builds one batch line in which the goods id doubles as code and name. The shop defaults
        /// to MainShop, and a null SpecsId leaves the goods' own price as the target.
        /// </summary>
        private static UpdatePricesGoodListDto Line(string goodsId, decimal price, string shopId = MainShop, string specsId = null)
        {
            return new UpdatePricesGoodListDto { GoodsID = goodsId, GoodsCode = goodsId, GoodsName = goodsId, Price = price, ShopID = shopId, SpecsId = specsId };
        }

        [Fact]
        public void Prices_change_by_goods_spec_or_shop_and_a_price_out_of_range_refuses_the_batch()
        {
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Dapper runs the INSERT once per array element. g1 has a single price, g2 is
                // priced by spec, and g3 is priced by shop with an allowed range of 5 to 15.
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, SpecsType, SellingPriceType, LowSellingPrice, MaxSellingPrice, ShopID, IsShelf, IsDelete, CompID) VALUES (@Id, @Id, @Id, 1, @Price, @Specs, @Selling, @Low, @Max, @MainShop, 1, 0, @CompId)", new[]
                {
                    new { Id = "at-up-g1", Price = 10m, Specs = 1, Selling = 1, Low = 0m, Max = 0m, MainShop, CompId },
                    new { Id = "at-up-g2", Price = 20m, Specs = 2, Selling = 1, Low = 0m, Max = 0m, MainShop, CompId },
                    new { Id = "at-up-g3", Price = 10m, Specs = 1, Selling = 2, Low = 5m, Max = 15m, MainShop, CompId }
                });
                conn.Execute("INSERT INTO tbl_goods_specs (Id, GoodsId, SpecsNo, Price, IsDelete, ShopId, CompID) VALUES ('at-up-s1', 'at-up-g2', 'S1', 20, 0, @MainShop, @CompId), ('at-up-s2', 'at-up-g2', 'S2', 30, 0, @MainShop, @CompId)", new { MainShop, CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, MainShop);
                // MShopID is set to the same shop the context is signed in at.
                context.MShopID = MainShop;
                // 20 is above g3's maximum of 15, so the whole batch is refused, including g1's
                // valid 12.
                var refused = new UpdatePricesOrderService(context).BatchPricesUpdate(new List<UpdatePricesGoodListDto> { Line("at-up-g1", 12m), Line("at-up-g3", 20m, Branch) });
                Assert.Equal("009901", refused.code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // g1 still at 10 shows the refusal applied no line at all.
                    Assert.Equal(10m, conn.ExecuteScalar<decimal>("SELECT Price FROM tbl_goods WHERE Id = 'at-up-g1'"));
                }

                // 9 lies within g3's range of 5 to 15, so this batch is accepted.
                var result = new UpdatePricesOrderService(context).BatchPricesUpdate(new List<UpdatePricesGoodListDto> { Line("at-up-g1", 12m), Line("at-up-g2", 25m, specsId: "at-up-s1"), Line("at-up-g3", 9m, Branch) });
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(12m, conn.ExecuteScalar<decimal>("SELECT Price FROM tbl_goods WHERE Id = 'at-up-g1'"));
                    // Only spec at-up-s1 moves to 25; at-up-s2 keeps its 30.
                    Assert.Equal(new[] { 25m, 30m }, conn.Query<decimal>("SELECT Price FROM tbl_goods_specs WHERE GoodsId = 'at-up-g2' ORDER BY Id").AsList().ToArray());
                    // g3's branch price goes into a shop setting row, and the goods' own price
                    // stays 10.
                    Assert.Equal(10m, conn.ExecuteScalar<decimal>("SELECT Price FROM tbl_goods WHERE Id = 'at-up-g3'"));
                    var own = conn.QuerySingle("SELECT ShopID, Price FROM tbl_goods_shopsetting WHERE CompID = @CompId AND GoodsID = 'at-up-g3'", new { CompId });
                    Assert.Equal(Branch, (string)own.ShopID);
                    Assert.Equal(9m, (decimal)own.Price);
                    // Three lines from the accepted batch. The count of 3 also shows the refused
                    // batch booked no detail line joined to an order.
                    Assert.Equal(3, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_update_prices_order_detail d JOIN tbl_update_prices_order o ON o.BillCode = d.BillCode WHERE o.CompID = @CompId AND d.CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

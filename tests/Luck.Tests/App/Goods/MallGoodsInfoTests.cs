/*
 * Checks that the mall's goods details report the cheapest specification price for a goods with
 * two priced variants. The test seeds three linked rows under one company: a goods, its two
 * specifications and a shelf entry. It then reads the goods through the service and checks the
 * returned JSON, clearing the tables before and after so rows left by an earlier run cannot change
 * the result.
 */
using Dapper;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.App.Goods
{
    /// <summary>
    /// A goods of the mini-program mall (MPShoppingMallService.GetGoodsInfo on luck_test): goods
    /// with specifications show their cheapest variant's price, to a visitor without an openId too.
    /// </summary>
    public class MallGoodsInfoTests
    {
        private const int CompId = 980427;
        /// <summary>
        /// These tables are cleared for CompId both before the test and in finally, so a failed run
        /// leaves no rows for the next one.
        /// </summary>
        private static readonly string[] Tables = { "tbl_goods", "tbl_goods_specs", "mp_mall_shelves_goods" };

        [Fact]
        public void Goods_with_specifications_show_the_cheapest_variant_price_without_an_openid()
        {
            var context = AppCompany.Context(CompId, "ag-mall");
            // Runs before seeding so that leftover rows cannot add a third variant or a second
            // goods with the same Id.
            AppCompany.Clear(CompId, Tables);
            try
            {
                using (var conn = new MySqlConnection(Api.ApiCall.Business()))
                {
                    conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, SpecsType, ShopID, CompID) VALUES ('ag-mall-g', 'AGM1', '衬衫', 1, 10, 1, 'ag-mall', @CompId)", new { CompId });
                    // Two variants, priced 9 and 8. Both are below the goods' own Price of 10, so
                    // the expected 8 can only come from the cheaper variant.
                    conn.Execute("INSERT INTO tbl_goods_specs (Id, GoodsId, Price, Specials, CompID) VALUES ('ag-mall-s1', 'ag-mall-g', 9, 9, @CompId), ('ag-mall-s2', 'ag-mall-g', 8, 8, @CompId)", new { CompId });
                    // Puts the goods on the mall's shelves table with ShelvesStatus 1, linked by
                    // GoodsID to the goods seeded above.
                    conn.Execute("INSERT INTO mp_mall_shelves_goods (Id, ShelvesStatus, GoodsID, CompID) VALUES ('ag-mall-m', 1, 'ag-mall-g', @CompId)", new { CompId });
                }

                // Both trailing arguments are null, which is the visitor-without-openId case this
                // test covers.
                var result = new MPShoppingMallService(context).GetGoodsInfo("ag-mall-g", null, null);
                Assert.Equal(1, result.status);
                // The result data is turned into a JObject so that the goodsInfo fields can be
                // read by name.
                var goods = JObject.FromObject(result.data)["goodsInfo"];
                // 8 is the minimum of the variant prices 9 and 8, and it is chosen over the goods'
                // own price of 10.
                Assert.Equal(8m, (decimal)goods["Price"]);
                // Specials is expected to be 0, even though both variants carry a nonzero Specials
                // value (9 and 8).
                Assert.Equal(0m, (decimal)goods["Specials"]);
            }
            finally
            {
                AppCompany.Clear(CompId, Tables);
            }
        }
    }
}

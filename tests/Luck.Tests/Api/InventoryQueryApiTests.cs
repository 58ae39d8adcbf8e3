/*
 * Seeds two goods straight into tbl_goods, tbl_goods_specs and tbl_goods_stock, then queries
 * GeneralInterfaceController.GetInventoryQuery with TextInput. Q1 matches the plain goods by code,
 * Q2-L matches the spec goods through its spec's SpecsNo, and Z9 matches nothing. Query unwraps
 * the reply twice, because the rows sit under data.data with pageData and total.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Dashboards (GeneralInterfaceController.GetInventoryQuery on luck_test): the boss assistant's stock query
    /// finds a goods by its code, a spec goods by the number of its spec, and leaves out what
    /// matches neither.
    /// </summary>
    public class InventoryQueryApiTests
    {
        private const int CompId = 987202;
        private const string ShopId = "api-shop-7202";

        private static void Clear(MySqlConnection conn)
        {
            // Deletes the company's goods, specs and stock in one batch of three statements.
            conn.Execute("DELETE FROM tbl_goods WHERE CompID=@CompId; DELETE FROM tbl_goods_specs WHERE CompID=@CompId; DELETE FROM tbl_goods_stock WHERE CompID=@CompId", new { CompId });
        }

        private static JObject Query(string text)
        {
            // Asks for the first page of 10 rows in the test shop; the context has no User set.
            var reply = ApiCall.With(new GeneralInterfaceController(), new { ShopID = ShopId, page = "1", rows = "10", TextInput = text }, ApiCall.Company(CompId, ShopId)).GetInventoryQuery(null);
            Assert.True(reply.status == 1, reply.code + " " + reply.msg);
            return JObject.FromObject(JObject.FromObject(reply.data)["data"]);
        }

        [Fact]
        public void The_stock_query_finds_goods_by_code_and_by_spec_number()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // Goods g7202a has SpecsType 0 and a stock row with an empty SpecsId; g7202b has
                // SpecsType 1, and its stock row points at spec s7202b, numbered Q2-L.
                conn.Execute(@"INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, NameCode, GoodsType, SpecsType, IsDelete, CompID) VALUES ('g7202a', 'Q1', '毛巾', 'mj', 1, 0, 0, @CompId), ('g7202b', 'Q2', 'T恤', 'tx', 1, 1, 0, @CompId);
                    INSERT INTO tbl_goods_specs (Id, GoodsId, SpecsNo, IsDelete, CompID) VALUES ('s7202b', 'g7202b', 'Q2-L', 0, @CompId);
                    INSERT INTO tbl_goods_stock (Id, GoodsID, StockNum, AveragePrice, ShopID, SpecsId, CompID) VALUES ('k7202a', 'g7202a', 4, 2, @ShopId, '', @CompId), ('k7202b', 'g7202b', 3, 20, @ShopId, 's7202b', @CompId)", new { CompId, ShopId });
            }
            try
            {
                Assert.Equal("毛巾", (string)Query("Q1")["pageData"][0]["GoodsName"]);
                var bySpec = Query("Q2-L");
                // A total of 1 shows the spec number finds only the spec goods, not the plain one
                // as well.
                Assert.Equal(1, (int)bySpec["total"]);
                Assert.Equal("T恤", (string)bySpec["pageData"][0]["GoodsName"]);
                Assert.Equal(0, (int)Query("Z9")["total"]);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }
    }
}

/*
 * Tests the goods specs endpoints of GeneralInterfaceController for one company. The first test
 * saves a key and checks that a second key of the same name is refused. It then reads the key
 * through its page, adds, lists and deletes a value, and deletes the key. The second test saves a
 * key, writes one goods and its specs row holding the same specs JSON, renames the key, and
 * compares both stored strings with the expected text. Each test gives its context a CompCode made
 * from the clock's ticks and sets an operator, and Clean runs both before and after.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The goods catalogue: a specs key saved by SaveGoodsSpecsKeyInfo is paged, takes a
    /// value (SaveGoodsSpecsValue, listed by GetGoodsSpecsValueList) and is deleted with it; a second
    /// key of the same name gets 220404, a value list without a key 990003; renaming a key renames
    /// it in its goods' specs and in no other key or value that holds its name.
    /// </summary>
    public class GoodsSpecsApiTests
    {
        /// <summary>
        /// Company id used only here; Clean deletes by it.
        /// </summary>
        private const int CompId = 982508;

        /// <summary>
        /// Clears the four tables either test writes, values before keys, then the specs rows and
        /// the goods.
        /// </summary>
        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("DELETE FROM tbl_goods_specs_value WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_goods_specs_key WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_goods_specs WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_goods WHERE CompID = @CompId", new { CompId });
            }
        }

        [Fact]
        public void A_specs_key_takes_values_and_is_unique_by_name()
        {
            // Built fresh in each test, so the code and operator set below belong to that test
            // alone.
            var context = ApiCall.Company(CompId, "api-shop-8");
            // the specs keys are cached by company code: a code of this run's own
            context.CompCode = "apib8" + System.DateTime.Now.Ticks;
            // the operator the token filter finds among the online users
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            // Runs before the test too, so the page total of 1 counts only the key saved here.
            Clean();
            try
            {
                // A new key returns its id as data, and the value and delete calls below use that
                // id.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { SpecsName = "颜色", SpecsSort = 1 }, context).SaveGoodsSpecsKeyInfo(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                string keyId = (string)saved.data;
                // The same name again, even without a sort, gets 220404.
                Assert.Equal("220404", ApiCall.With(new GeneralInterfaceController(), new { SpecsName = "颜色" }, context).SaveGoodsSpecsKeyInfo(null).code);

                // Page and Rows are sent as strings; the data has a total and a rows array.
                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetGoodsSpecsKeyPage(null).data);
                Assert.Equal(1, (int)page["total"]);
                Assert.Equal("颜色", (string)page["rows"][0]["SpecsName"]);

                // The value is attached to the key by SpecsId; the new value's id comes back as
                // data.
                var value = ApiCall.With(new GeneralInterfaceController(), new { SpecsId = keyId, SpecsValue = "红", SpecsSort = 1 }, context).SaveGoodsSpecsValue(null);
                Assert.True(value.status == 1, value.code + " " + value.msg);
                // The list is read by SpecsID, and must hold exactly one value.
                var values = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { SpecsID = keyId }, context).GetGoodsSpecsValueList(null).data);
                Assert.Equal("红", (string)Assert.Single(values)["SpecsValue"]);
                // A list request with no key id gets 990003.
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGoodsSpecsValueList(null).code);

                // The value is deleted first, then the key.
                var deletedValue = ApiCall.With(new GeneralInterfaceController(), new { ID = (string)value.data }, context).DeleteGoodsSpecsValueInfo(null);
                Assert.True(deletedValue.status == 1, deletedValue.code + " " + deletedValue.msg);
                var deleted = ApiCall.With(new GeneralInterfaceController(), new { SpecsID = keyId }, context).DeleteGoodsSpecsKeyInfo(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                // With no paging fields, the page total is 0 once the key is gone.
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGoodsSpecsKeyPage(null).data)["total"]);
            }
            finally
            {
                // Runs even if an assert failed.
                Clean();
            }
        }

        [Fact]
        public void Renaming_a_specs_key_renames_only_that_key_in_the_goods()
        {
            var context = ApiCall.Company(CompId, "api-shop-8");
            // A different prefix from the first test's code, so the two tests never share a code.
            context.CompCode = "apib8r" + System.DateTime.Now.Ticks;
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                // The rename below must change this key's name inside the specs JSON.
                string keyId = (string)ApiCall.With(new GeneralInterfaceController(), new { SpecsName = "颜色", SpecsSort = 1 }, context).SaveGoodsSpecsKeyInfo(null).data;
                // a second key whose name, and whose value, hold the first key's name
                string specs = "[{\"SpecsKeyID\":\"" + keyId + "\",\"SpecsKeyName\":\"颜色\",\"SpecsValueName\":\"红\"},{\"SpecsKeyID\":\"k2\",\"SpecsKeyName\":\"边框颜色\",\"SpecsValueName\":\"浅颜色\"}]";
                // The same specs JSON is written to the goods' SpecsList and to its specs row's
                // SpecsDetail, so the rename can be checked in both places.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, SpecsType, SpecsList, CompID) VALUES ('b8-g', 'B8G', '衬衫', 1, @specs, @CompId)", new { specs, CompId });
                    conn.Execute("INSERT INTO tbl_goods_specs (Id, GoodsId, SpecsDetail, CompID) VALUES ('b8-s', 'b8-g', @specs, @CompId)", new { specs, CompId });
                }

                // Saving with the key's Id renames it instead of adding a new key.
                var renamed = ApiCall.With(new GeneralInterfaceController(), new { Id = keyId, SpecsName = "色彩", SpecsSort = 1 }, context).SaveGoodsSpecsKeyInfo(null);
                Assert.True(renamed.status == 1, renamed.code + " " + renamed.msg);
                // The Replace pattern includes the field name and both quotes, so only the first
                // entry changes; the second key's name and the value hold the old name inside
                // other text and do not match, which is the outcome the test requires.
                string expected = specs.Replace("\"SpecsKeyName\":\"颜色\"", "\"SpecsKeyName\":\"色彩\"");
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The whole stored string is compared, so the rename must keep the rest of the
                    // JSON text exactly as written.
                    Assert.Equal(expected, conn.ExecuteScalar<string>("SELECT SpecsList FROM tbl_goods WHERE Id = 'b8-g'"));
                    Assert.Equal(expected, conn.ExecuteScalar<string>("SELECT SpecsDetail FROM tbl_goods_specs WHERE Id = 'b8-s'"));
                }
            }
            finally
            {
                // Removes the key, the goods and its specs row.
                Clean();
            }
        }
    }
}

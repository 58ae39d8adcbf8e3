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
    /// key of the same name gets 220404, a value list without a key 990003.
    /// </summary>
    public class GoodsSpecsApiTests
    {
        private const int CompId = 982508;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("DELETE FROM tbl_goods_specs_value WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_goods_specs_key WHERE CompID = @CompId", new { CompId });
            }
        }

        [Fact]
        public void A_specs_key_takes_values_and_is_unique_by_name()
        {
            var context = ApiCall.Company(CompId, "api-shop-8");
            // the specs keys are cached by company code: a code of this run's own
            context.CompCode = "apib8" + System.DateTime.Now.Ticks;
            // the operator the token filter finds among the online users
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                var saved = ApiCall.With(new GeneralInterfaceController(), new { SpecsName = "颜色", SpecsSort = 1 }, context).SaveGoodsSpecsKeyInfo(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                string keyId = (string)saved.data;
                Assert.Equal("220404", ApiCall.With(new GeneralInterfaceController(), new { SpecsName = "颜色" }, context).SaveGoodsSpecsKeyInfo(null).code);

                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetGoodsSpecsKeyPage(null).data);
                Assert.Equal(1, (int)page["total"]);
                Assert.Equal("颜色", (string)page["rows"][0]["SpecsName"]);

                var value = ApiCall.With(new GeneralInterfaceController(), new { SpecsId = keyId, SpecsValue = "红", SpecsSort = 1 }, context).SaveGoodsSpecsValue(null);
                Assert.True(value.status == 1, value.code + " " + value.msg);
                var values = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { SpecsID = keyId }, context).GetGoodsSpecsValueList(null).data);
                Assert.Equal("红", (string)Assert.Single(values)["SpecsValue"]);
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGoodsSpecsValueList(null).code);

                var deletedValue = ApiCall.With(new GeneralInterfaceController(), new { ID = (string)value.data }, context).DeleteGoodsSpecsValueInfo(null);
                Assert.True(deletedValue.status == 1, deletedValue.code + " " + deletedValue.msg);
                var deleted = ApiCall.With(new GeneralInterfaceController(), new { SpecsID = keyId }, context).DeleteGoodsSpecsKeyInfo(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGoodsSpecsKeyPage(null).data)["total"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

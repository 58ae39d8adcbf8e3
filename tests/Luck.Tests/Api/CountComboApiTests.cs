/*
 * Tests the count-combo actions of GeneralInterfaceController for one company and shop. The
 * constructor loads configuration before each test, because xUnit builds a new instance for every
 * test. Clean deletes the company's goods, combo lines and combos, both before and after the test.
 * The test seeds one service goods, saves a combo over it, pages, reads and switches the combo
 * off, then checks the two save refusals.
 */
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
    /// Count cards: a count combo of a service saved by SaveGoodsCountCombo is paged, read
    /// with its lines and switched off; a second combo of the same name gets 220501, a combo without
    /// goods 009905.
    /// </summary>
    public class CountComboApiTests
    {
        private const int CompId = 982507;
        private const string ShopId = "api-shop-7";

        public CountComboApiTests()
        {
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_goods WHERE CompID = @CompId; DELETE FROM tbl_count_combo_detail WHERE CompID = @CompId; DELETE FROM tbl_count_combo WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void A_combo_is_saved_paged_read_and_switched_off_and_its_name_is_unique()
        {
            var context = ApiCall.Company(CompId, ShopId);
            // Gives the context a company code built from the current tick count, so it differs on
            // every run.
            context.CompCode = "apib7" + System.DateTime.Now.Ticks;
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, IsShelf, IsGift, IsDelete, CompID, ShopID) VALUES ('apib7-wash', 'S7001', '精洗', 2, 30, 1, 0, 0, @CompId, @ShopId)", new { CompId, ShopId });
                var body = new { ComboCode = "TC7001", ComboName = "洗车10次卡", Price = 250m, Number = 10, TotalNum = 10, IsEnable = 1, ComboDetail = new[] { new { GoodsID = "apib7-wash", GoodsName = "精洗", Qty = 10 } } };
                var saved = ApiCall.With(new GeneralInterfaceController(), body, context).SaveGoodsCountCombo(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);

                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetGoodsCountComboPage(null).data);
                Assert.Equal(1, (int)page["total"]);
                // The body carries no Id, so the combo's Id is taken from the page and used for
                // the read and the switch-off.
                string id = (string)page["rows"][0]["Id"];
                var found = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = id }, context).FindCountComboGoodsInfo(null).data);
                Assert.Equal("apib7-wash", (string)found["ComboDetail"][0]["GoodsID"]);

                // IsEnable is sent as the string "0", and the column read below must then be 0.
                var off = ApiCall.With(new GeneralInterfaceController(), new { Id = id, IsEnable = "0" }, context).SetCountComboByIsEnable(null);
                Assert.True(off.status == 1, off.code + " " + off.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT IsEnable FROM tbl_count_combo WHERE Id = @id", new { id }));

                // The code is new but the name repeats the first combo's, which is already
                // switched off. So the name check also sees disabled combos.
                Assert.Equal("220501", ApiCall.With(new GeneralInterfaceController(), new { ComboCode = "TC7002", ComboName = "洗车10次卡" }, context).SaveGoodsCountCombo(null).code);
                // A new name and code, but no ComboDetail.
                Assert.Equal("009905", ApiCall.With(new GeneralInterfaceController(), new { ComboCode = "TC7003", ComboName = "洗车5次卡" }, context).SaveGoodsCountCombo(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}

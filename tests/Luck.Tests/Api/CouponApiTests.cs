/*
 * Tests coupons through GeneralInterfaceController for one company: saving, paging and deleting a
 * coupon, and writing off a sent coupon code. The first test cleans only tbl_conpon. The second
 * clears the coupon, send-log and use-log tables through ApiCall.DeleteRows. Both clean before
 * running and again in finally, and the constructor loads configuration before each test.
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
    /// Coupons: a coupon saved by SaveConponData (50 off 10, valid for ever) is paged and
    /// deleted; a coupon without a title gets 009904, a fixed discount of 0 009904. WriteOffCoupon
    /// uses a sent code once; the used code again gets 990027.
    /// </summary>
    public class CouponApiTests
    {
        private const int CompId = 982511;

        public CouponApiTests()
        {
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_conpon WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void A_coupon_is_saved_paged_and_deleted()
        {
            var context = ApiCall.Company(CompId, "api-shop-11");
            // A company code built from the current tick count, so it differs on every run.
            context.CompCode = "apib11" + System.DateTime.Now.Ticks;
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                // DiscountWay 1 with WithUseAmount 50 and DiscountValue 10; Quota and SendCount
                // are both 100.
                var coupon = new { Title = "满50减10", Category = 1, Quota = 100, SendCount = 100, UseType = 1, WithUseAmount = 50m, DiscountWay = 1, DiscountValue = 10m, ValidType = 1, ReceiveMode = 1, LimitGoodsWay = 1 };
                var saved = ApiCall.With(new GeneralInterfaceController(), coupon, context).SaveConponData(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);

                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetConponListPage(null).data);
                Assert.Equal(1, (int)page["total"]);
                // This page returns its rows under data, not under rows.
                var row = page["data"][0];
                Assert.Equal("满50减10", (string)row["Title"]);
                Assert.Equal(10m, (decimal)row["DiscountValue"]);

                // Only Category is sent, so Title is missing.
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { Category = 1 }, context).SaveConponData(null).code);
                // The first save's fields are sent except Quota, SendCount and WithUseAmount, with
                // DiscountValue set to 0, and the save is refused.
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { Title = "零元券", Category = 1, UseType = 1, DiscountWay = 1, DiscountValue = 0m, ValidType = 1, ReceiveMode = 1, LimitGoodsWay = 1 }, context).SaveConponData(null).code);

                var deleted = ApiCall.With(new GeneralInterfaceController(), new { Id = (string)row["Id"] }, context).DeleteConpon(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                // After the delete, the same page query reports a total of 0.
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetConponListPage(null).data)["total"]);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_coupon_code_is_written_off_once_and_a_used_code_is_refused()
        {
            var context = ApiCall.Company(CompId, "api-shop-11");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            // The three coupon tables this test touches are cleared before the test and again in
            // finally.
            var tables = new[] { "tbl_conpon", "tbl_conpon_send_log", "tbl_conpon_use_log" };
            ApiCall.DeleteRows(CompId, tables);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute(@"INSERT INTO tbl_conpon (Id, Title, Category, LimitShopWay, DiscountWay, DiscountValue, ValidType, Quota, SendCount, CompID) VALUES ('api11-wo', '满50减10', 1, 1, 1, 10, 1, 100, 1, @CompId);
                        INSERT INTO tbl_conpon_send_log (Id, ConponCode, ConponID, MemID, State, StartTime, EndTime, Quota, CompID) VALUES ('api11-wo-s', 'WO110001', 'api11-wo', 'api11-mem', 0, 10101, 99991231, 10, @CompId)", new { CompId });
                var first = ApiCall.With(new GeneralInterfaceController(), new { ConponCode = "WO110001" }, context).WriteOffCoupon(null);
                Assert.True(first.status == 1, first.code + " " + first.msg);

                var again = ApiCall.With(new GeneralInterfaceController(), new { ConponCode = "WO110001" }, context).WriteOffCoupon(null);
                // The repeat returns status 0 together with its code.
                Assert.Equal(0, again.status);
                Assert.Equal("990027", again.code);
            }
            finally
            {
                ApiCall.DeleteRows(CompId, tables);
            }
        }
    }
}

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
    /// Job 11, coupons: a coupon saved by SaveConponData (50 off 10, valid for ever) is paged and
    /// deleted; a coupon without a title gets 009904, a fixed discount of 0 009904.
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
            context.CompCode = "apib11" + System.DateTime.Now.Ticks;
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                var coupon = new { Title = "满50减10", Category = 1, Quota = 100, SendCount = 100, UseType = 1, WithUseAmount = 50m, DiscountWay = 1, DiscountValue = 10m, ValidType = 1, ReceiveMode = 1, LimitGoodsWay = 1 };
                var saved = ApiCall.With(new GeneralInterfaceController(), coupon, context).SaveConponData(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);

                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetConponListPage(null).data);
                Assert.Equal(1, (int)page["total"]);
                var row = page["data"][0];
                Assert.Equal("满50减10", (string)row["Title"]);
                Assert.Equal(10m, (decimal)row["DiscountValue"]);

                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { Category = 1 }, context).SaveConponData(null).code);
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { Title = "零元券", Category = 1, UseType = 1, DiscountWay = 1, DiscountValue = 0m, ValidType = 1, ReceiveMode = 1, LimitGoodsWay = 1 }, context).SaveConponData(null).code);

                var deleted = ApiCall.With(new GeneralInterfaceController(), new { Id = (string)row["Id"] }, context).DeleteConpon(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetConponListPage(null).data)["total"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

/*
 * Checks the recharge setting actions of GeneralInterfaceController for one company's row in
 * wx_recharge_setting. Clean and the cache removal run first, so the first GetRechargeSetting
 * finds neither a stored nor a cached setting. That first read must answer 100,200,300,400,500,600
 * with IsOpen 1. SaveRechargeSetting then writes 50,100 with IsOpen 0, and the next read must show
 * these under the same Id, with exactly one row for the company.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Settings (GeneralInterfaceController): a company's first GetRechargeSetting stores the default top-up
    /// amounts (100 to 600, open, self-service), SaveRechargeSetting changes that one row and the
    /// next read shows it; a data initialisation asked without its texted code gets 990018.
    /// </summary>
    public class RechargeSettingApiTests
    {
        private const int CompId = 981304;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM wx_recharge_setting WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void The_default_top_up_amounts_are_stored_once_and_changed()
        {
            // The company context comes from CountCardDeductApiTests.Company, the helper other
            // tests here use as well.
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-4");
            Clean();
            new WxRechargeSettingService(context).RemoveCacheList();
            try
            {
                var first = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetRechargeSetting().data);
                Assert.Equal("100,200,300,400,500,600", (string)first["RechargeContent"]);
                Assert.Equal(1, (int)first["IsOpen"]);

                var saved = ApiCall.With(new GeneralInterfaceController(), new { RechargeContent = "50,100", IsOpen = 0, IsSelf = 1, IsMemShop = 1 }, context).SaveRechargeSetting();
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                var next = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetRechargeSetting().data);
                Assert.Equal("50,100", (string)next["RechargeContent"]);
                Assert.Equal(0, (int)next["IsOpen"]);
                // An unchanged Id shows that the save updated the stored row instead of adding a
                // new one. The COUNT below checks the same thing from the table.
                Assert.Equal((string)first["Id"], (string)next["Id"]);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM wx_recharge_setting WHERE CompID=@CompId", new { CompId }));

                // AddInitializationTask with a Mobile but no code in the body is refused with
                // 990018.
                Assert.Equal("990018", ApiCall.With(new GeneralInterfaceController(), new { Mobile = "13900000004" }, context).AddInitializationTask(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}

/*
 * Saves, reads and saves again the referral settings of one company through
 * GeneralInterfaceController, then counts the rows in sys_referer_config directly. The first save
 * has no Id, while the second sends the Id that was read back. A count of 1 therefore shows that
 * the second save changed the row rather than inserting another. The SysRefererConfigService cache
 * is removed before the test and again after the cleanup. This keeps an earlier cached setting out
 * of the first read and stops this test's setting from outliving its deleted row.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// System settings: the recommendation rules saved by SaveRecommendedSet are read back by
    /// GetRecommendedSet, and saved again with its id (as the settings page sends it) they change the one row; a way other than 0 or 1 gets
    /// 990016, a negative level count 990015.
    /// </summary>
    public class RecommendedSetApiTests
    {
        private const int CompId = 982504;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM sys_referer_config WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void The_rules_are_saved_read_back_and_changed_in_place()
        {
            var context = ApiCall.Company(CompId, "api-shop-4");
            // the operator the token filter finds among the online users
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            new SysRefererConfigService(context).RemoveCache();
            try
            {
                // The first save sets CkLevel 2 with Level1 10 and Level2 5. Only CkLevel, Level1
                // and Recommendedway are checked when the setting is read back.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { CkLevel = 2, Recommendedway = 1, Level1 = 10m, Level2 = 5m }, context).SaveRecommendedSet(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                var found = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetRecommendedSet().data);
                Assert.Equal(2, (int)found["CkLevel"]);
                Assert.Equal(10m, (decimal)found["Level1"]);
                Assert.Equal(1, (int)found["Recommendedway"]);

                // The Id from the read goes back in the body, while CkLevel, Recommendedway and
                // Level1 change. Level2 is left out here and is not checked afterwards.
                var changed = ApiCall.With(new GeneralInterfaceController(), new { Id = (string)found["Id"], CkLevel = 3, Recommendedway = 0, Level1 = 8m }, context).SaveRecommendedSet(null);
                Assert.True(changed.status == 1, changed.code + " " + changed.msg);
                found = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetRecommendedSet().data);
                Assert.Equal(3, (int)found["CkLevel"]);
                Assert.Equal(8m, (decimal)found["Level1"]);
                Assert.Equal(0, (int)found["Recommendedway"]);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM sys_referer_config WHERE CompID = @CompId", new { CompId }));

                // CkLevel 1 is accepted on its own, so the 990016 refusal comes from
                // Recommendedway 2, which is neither 0 nor 1.
                Assert.Equal("990016", ApiCall.With(new GeneralInterfaceController(), new { CkLevel = 1, Recommendedway = 2 }, context).SaveRecommendedSet(null).code);
                // A negative CkLevel is refused with 990015.
                Assert.Equal("990015", ApiCall.With(new GeneralInterfaceController(), new { CkLevel = -1 }, context).SaveRecommendedSet(null).code);
            }
            finally
            {
                Clean();
                // The cache is dropped after the row is deleted, so a later read cannot still be
                // served this test's setting.
                new SysRefererConfigService(context).RemoveCache();
            }
        }
    }
}

/*
 * Tests member levels through GeneralInterfaceController, using one company in the business
 * database. The first test saves a default level, finds it in the list, reads it by id and checks
 * the duplicate-name and space-in-name refusals. It then saves a second level and checks that the
 * default cannot be deleted while the other one can. The second test seeds two levels already
 * marked as online default and checks that a third online-default level still saves. Clean deletes
 * the company's levels and cards and drops the level service's cached list, so each test begins
 * empty and listings read the database.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Members: member levels saved by SaveMemLevel are listed newest first, read by id and
    /// deleted, but not the default level (210106); a second level of the same name is refused, a
    /// name with a space gets 990012. A new online default level is saved while two levels are
    /// online default.
    /// </summary>
    public class MemberLevelApiTests
    {
        // the print templates and settings the services read, loaded as the API's start loads them
        public MemberLevelApiTests()
        {
            ConfigureManager.Init();
        }

        /// <summary>
        /// Company id shared by both tests in this class and by every row they insert or delete.
        /// </summary>
        private const int CompId = 982505;

        /// <summary>
        /// Drops the level cache after the delete, so a list call cannot return levels from an
        /// earlier run.
        /// </summary>
        private static void Clean(Luck.Server.Application.ChainWorkContext context)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_member_level WHERE CompID = @CompId; DELETE FROM tbl_member_card WHERE CompID = @CompId", new { CompId });
            new MemberLevelService(context).RemoveCacheList();
        }

        [Fact]
        public void Levels_are_saved_listed_read_and_deleted_but_not_the_default_and_their_names_are_unique()
        {
            var context = ApiCall.Company(CompId, "api-shop-5");
            // Attaches a signed-in user of this company to the context that the save actions
            // receive.
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean(context);
            try
            {
                // the walk-in card every company is given at registration, left out of the level list
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, CompID, IsDelete) VALUES ('apib5-walkin', '0000', '散客', @CompId, 0)", new { CompId });
                // The first level is saved as the default, which is why deleting it later is
                // refused.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { LevelName = "金卡", DiscountPercent = 0.9m, PointPercent = 1m, IsDefault = 1 }, context).SaveMemLevel(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);

                var list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetMemLevelList(null).data);
                Assert.Equal(1, (int)list["total"]);
                // The id comes from the list, so the read and the delete below use the id that the
                // save generated.
                string id = (string)list["list"][0]["Id"];
                var found = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = id }, context).GetMemLevelByID(null).data);
                Assert.Equal("金卡", (string)found["LevelName"]);
                Assert.Equal(0.9m, (decimal)found["DiscountPercent"]);

                // A second level named 金卡 is refused with status 0.
                Assert.Equal(0, ApiCall.With(new GeneralInterfaceController(), new { LevelName = "金卡", DiscountPercent = 0.8m }, context).SaveMemLevel(null).status);
                // A name containing a space is refused with 990012.
                Assert.Equal("990012", ApiCall.With(new GeneralInterfaceController(), new { LevelName = "金 卡", DiscountPercent = 0.8m }, context).SaveMemLevel(null).code);

                System.Threading.Thread.Sleep(1100); // a level's CreateTime counts whole seconds
                var silver = ApiCall.With(new GeneralInterfaceController(), new { LevelName = "银卡", DiscountPercent = 0.95m }, context).SaveMemLevel(null);
                Assert.True(silver.status == 1, silver.code + " " + silver.msg);
                // The default level 金卡 cannot be deleted and gets 210106.
                Assert.Equal("210106", ApiCall.With(new GeneralInterfaceController(), new { Id = id }, context).DeleteMemLevel(null).code);
                list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetMemLevelList(null).data);
                // 银卡 is listed first because it is newest; the sleep above keeps its whole-second
                // CreateTime later than 金卡's.
                Assert.Equal("银卡", (string)list["list"][0]["LevelName"]);
                // The non-default 银卡 deletes successfully.
                var deleted = ApiCall.With(new GeneralInterfaceController(), new { Id = (string)list["list"][0]["Id"] }, context).DeleteMemLevel(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                // Only the default 金卡 remains, so the total is 1.
                Assert.Equal(1, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetMemLevelList(null).data)["total"]);
            }
            finally
            {
                Clean(context);
            }
        }

        [Fact]
        public void A_new_online_default_level_is_saved_while_two_levels_are_online_default()
        {
            var context = ApiCall.Company(CompId, "api-shop-5");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean(context);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsOnlineDefault, IsDelete, CompID) VALUES ('apib5-on1', '线上一', 1, 0, @CompId), ('apib5-on2', '线上二', 1, 0, @CompId); INSERT INTO tbl_member_card (Id, CardID, CardName, CompID, IsDelete) VALUES ('apib5-walkin', '0000', '散客', @CompId, 0)", new { CompId });
                // Both seeded levels are listed, so they count as live levels for this company.
                Assert.Equal(2, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetMemLevelList(null).data)["total"]);
                // The save still succeeds even though two levels already carry the online-default
                // flag.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { LevelName = "线上新", DiscountPercent = 1m, IsOnlineDefault = 1 }, context).SaveMemLevel(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
            }
            finally
            {
                Clean(context);
            }
        }
    }
}

/*
 * Round-trips the company settings through GetSysArgument and SaveSysArgument. It seeds the three
 * config tables, reads the merged settings as one JSON object, edits three fields, posts the whole
 * object back and reads again. Clean clears the same three tables before seeding and in finally,
 * and the settings cache is reset after seeding. Fields that were not edited, such as
 * OrderArchiveDays, must survive the round trip unchanged.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// System settings: the company's settings read by GetSysArgument are saved back
    /// changed by SaveSysArgument and read again as saved (the app's own settings only: the
    /// members' default password stays); an empty body is refused (009901).
    /// </summary>
    public class SysArgumentApiTests
    {
        private const int CompId = 980440;
        private const string Tables = "sys_payment_config,sys_consume_config,sys_member_config";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        /// <summary>
        /// Every read sends APIVersionNumber 400 and returns the action's data as a JObject, which
        /// the test then edits in place.
        /// </summary>
        private static JObject Read(Luck.Server.Application.ChainWorkContext context) =>
            JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { APIVersionNumber = "400" }, context).GetSysArgument().data);

        [Fact]
        public void Settings_saved_changed_are_read_back_as_saved()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-4");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig) VALUES ('api4-pay', @CompId, '002', '001', '[{""code"":""001"",""name"":""现金""},{""code"":""002"",""name"":""余额""}]');
                    INSERT INTO sys_consume_config (Id, CompID, IsAllowModifyGoodsPrice, OrderArchiveDays) VALUES ('api4-consume', @CompId, 1, 90);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd, IsEnableSecurityPwd) VALUES ('api4-member', @CompId, '123456', 0);", new { CompId });
            new SysArgumentService(context).RemoveCacheList();
            try
            {
                var settings = Read(context);
                Assert.Equal(1, (int)settings["IsAllowModifyGoodsPrice"]);
                // Three fields change: one from the consume config (1 to 0), one from the member
                // config (0 to 1), and MemberDefaultPwd, which the save is expected not to keep.
                settings["IsAllowModifyGoodsPrice"] = 0;
                settings["IsEnableSecurityPwd"] = 1;
                settings["MemberDefaultPwd"] = "654321";
                // The edited object is sent as JSON text through ToString, so the body is the full
                // settings object with the edits in it.
                var saved = ApiCall.With(new GeneralInterfaceController(), settings.ToString(), context).SaveSysArgument(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);

                var again = Read(context);
                Assert.Equal(0, (int)again["IsAllowModifyGoodsPrice"]);
                Assert.Equal(1, (int)again["IsEnableSecurityPwd"]);
                // MemberDefaultPwd reads back as the seeded 123456, not the 654321 that was sent.
                Assert.Equal("123456", (string)again["MemberDefaultPwd"]);
                // OrderArchiveDays was not touched and stays 90.
                Assert.Equal(90, (int)again["OrderArchiveDays"]);

                // A body holding the JSON literal null gets 009901.
                Assert.Equal("009901", ApiCall.With(new GeneralInterfaceController(), "null", context).SaveSysArgument(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}

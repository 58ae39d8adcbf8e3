/*
 * Sets up a company the way ClearSmsTemp finds it: a tbl_complist row in luck_server pointing at
 * database server 1, and in luck_business a master shop, an admin user and a custom SMS template.
 * One template of the next company id is added as well. The test then calls ClearSmsTemp with no
 * logged-in context, passing only a compCode parameter. It checks that the company's custom
 * templates are gone, the configured defaults are written as created by the admin user, and the
 * other company's template stays. Unknown and missing codes are checked last.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Maintenance: ClearSmsTemp, called with a company code, replaces that company's SMS
    /// templates (in its own database, luck_business, where database server 1 puts it) with the
    /// configured defaults and leaves other companies' alone; an unknown code gets 100001, a call
    /// without one 100013.
    /// </summary>
    public class MaintenanceToolsApiTests
    {
        private const int CompId = 982529;
        private const string CompCode = "APIB29";

        public MaintenanceToolsApiTests()
        {
            ConfigureManager.Init();
        }

        private static GeneralInterfaceController Anonymous(Dictionary<string, string> body)
        {
            // The controller is built with an empty JSON body and no context, then its action
            // parameters are replaced by the given dictionary, so each call carries only the keys
            // the test passes.
            var controller = ApiCall.With(new GeneralInterfaceController(), "{}", null);
            controller.Request.Properties["ApiActionParameters"] = body;
            return controller;
        }

        private static string Database(string db)
        {
            // Keeps the server and credentials of the business connection string and swaps only
            // the database name.
            return new MySqlConnectionStringBuilder(ApiCall.Business()) { Database = db }.ConnectionString;
        }

        private static void Clean()
        {
            using (var server = new MySqlConnection(Database("luck_server")))
                server.Execute("DELETE FROM tbl_complist WHERE Id = @CompId", new { CompId });
            // Templates are removed for both the company and CompId + 1, since the test seeds one
            // row for each.
            using (var conn = new MySqlConnection(Database("luck_business")))
                conn.Execute("DELETE FROM tbl_sms_msg_template WHERE CompID IN (@CompId, @Other); DELETE FROM tbl_shop WHERE CompID = @CompId; DELETE FROM tbl_user WHERE CompID = @CompId", new { CompId, Other = CompId + 1 });
        }

        [Fact]
        public void The_named_companys_sms_templates_are_reset_to_the_defaults()
        {
            Clean();
            try
            {
                using (var server = new MySqlConnection(Database("luck_server")))
                    server.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, CreateTime, EndTime) VALUES (@CompId, @CompCode, '维护测试店', 3, 1, 1, 1, 1, 20260101000000, 20991231000000)", new { CompId, CompCode });
                using (var conn = new MySqlConnection(Database("luck_business")))
                {
                    conn.Execute("INSERT INTO tbl_shop (Id, ShopName, IsMasterShop, CompID) VALUES ('apib29-shop', '总店', 1, @CompId)", new { CompId });
                    conn.Execute("INSERT INTO tbl_user (Id, UserAccount, UserName, ShopID, CompID) VALUES ('apib29-admin', 'admin', '管理员', 'apib29-shop', @CompId)", new { CompId });
                    conn.Execute("INSERT INTO tbl_sms_msg_template (Id, TempName, TempContent, TempType, IsAble, CompID) VALUES ('apib29-1', '自定义', '自定义内容', 2, 1, @CompId), ('apib29-2', '别家', '别家内容', 2, 1, @Other)", new { CompId, Other = CompId + 1 });
                }

                var reset = Anonymous(new Dictionary<string, string> { { "compCode", CompCode } }).ClearSmsTemp(null);
                Assert.True(reset.status == 1, reset.code + " " + reset.msg);
                using (var conn = new MySqlConnection(Database("luck_business")))
                {
                    Assert.Equal(0L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_sms_msg_template WHERE CompID = @CompId AND TempType = 2", new { CompId }));
                    // The expected count is the number of templates in
                    // ConfigureManager.TemplateConfig, each stored as TempType 1 with the admin
                    // user's id as CreateUid.
                    Assert.Equal(ConfigureManager.TemplateConfig.Templates.Count, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_sms_msg_template WHERE CompID = @CompId AND TempType = 1 AND CreateUid = 'apib29-admin'", new { CompId }));
                    // The neighbouring company's single template is left as it was.
                    Assert.Equal(1L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_sms_msg_template WHERE CompID = @Other", new { Other = CompId + 1 }));
                }

                Assert.Equal("100001", Anonymous(new Dictionary<string, string> { { "compCode", "APIB29X" } }).ClearSmsTemp(null).code);
                // An empty parameter set names no company and gets 100013 rather than 100001.
                Assert.Equal("100013", Anonymous(new Dictionary<string, string>()).ClearSmsTemp(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}

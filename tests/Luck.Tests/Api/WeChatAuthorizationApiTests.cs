/*
 * Checks the anonymous DeleteWeChat endpoint end to end against the luck_server database. It seeds
 * a company row, its wx info row and an access-token row, then calls the endpoint by company code.
 * It then reads the two authorisation tables and the WeChat call made with the seeded token. A
 * second call with the same code and a call with an unknown code must come back with their error
 * codes. Clean runs both before the test and in finally, so rows left by a failed run do not
 * collide with the inserts.
 */
using System;
using System.Collections.Generic;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Tests.Stubs;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The WeChat account: DeleteWeChat, called with a company code, takes away the
    /// company's official-account authorisation (its wx info and authorizer tokens in the server
    /// database, its menu at WeChat); called again the company has none (150407), and an unknown
    /// code gets 100001.
    /// </summary>
    public class WeChatAuthorizationApiTests
    {
        /// <summary>
        /// CompId and CompCode must name the same tbl_complist row: the endpoint finds the company
        /// by code, while the assertions count rows by id.
        /// </summary>
        private const int CompId = 982519;
        private const string CompCode = "APIB19";

        /// <summary>
        /// xUnit builds a new instance for every test, so configuration and StandIns are set up
        /// again before each one.
        /// </summary>
        public WeChatAuthorizationApiTests()
        {
            ConfigureManager.Init();
            StandIns.Use();
        }

        private static MySqlConnection Server()
        {
            // Keeps host and credentials from the business connection string and changes only its
            // Database to luck_server, where the company list and WeChat authorisation tables are
            // read.
            return new MySqlConnection(new MySqlConnectionStringBuilder(ApiCall.Business()) { Database = "luck_server" }.ConnectionString);
        }

        private static GeneralInterfaceController Anonymous(Dictionary<string, string> body)
        {
            // The controller gets an empty JSON body and no company context, so the parameters
            // DeleteWeChat reads are put straight into ApiActionParameters instead.
            var controller = ApiCall.With(new GeneralInterfaceController(), "{}", null);
            controller.Request.Properties["ApiActionParameters"] = body;
            return controller;
        }

        private static void Clean()
        {
            // One batch deletes by CompId from all three seeded tables; the company code is not
            // used here.
            using (var conn = Server())
                conn.Execute("DELETE FROM tbl_complist WHERE Id=@CompId; DELETE FROM tbl_v8_comp_wx_info WHERE CompID=@CompId; DELETE FROM tbl_v8_wx_authorizer WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void The_companys_authorisation_is_taken_away()
        {
            Clean();
            try
            {
                using (var conn = Server())
                {
                    conn.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, CreateTime, EndTime) VALUES (@CompId, @CompCode, '公众号测试店', 3, 1, 1, 1, 1, 20260101000000, 20991231000000)", new { CompId, CompCode });
                    conn.Execute("INSERT INTO tbl_v8_comp_wx_info (AuthorizerAppID, OriginalAppID, NickName, CompID, IsDelete, AuthType) VALUES ('wx-apib19', 'gh_apib19', '测试公众号', @CompId, 0, 0)", new { CompId });
                    // ExpirexIn of 7200 seconds matches the two hours added to AddTime, which
                    // ToLongValue stores as a long; AuthorizeInfo is the token StandIns.Find looks
                    // up below.
                    conn.Execute("INSERT INTO tbl_v8_wx_authorizer (InfoType, CompID, AuthorizeInfo, ExpirexIn, AddTime) VALUES ('authorizer_access_token', @CompId, 'ACCESS-APIB19', '7200', @expires)", new { CompId, expires = DateTime.Now.AddHours(2).ToLongValue() });
                }

                var deleted = Anonymous(new Dictionary<string, string> { { "compCode", CompCode } }).DeleteWeChat(null);
                // The message carries code and msg, so a refused call shows why it was refused.
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                using (var conn = Server())
                {
                    Assert.Equal(0L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_v8_comp_wx_info WHERE CompID=@CompId", new { CompId }));
                    Assert.Equal(0L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_v8_wx_authorizer WHERE CompID=@CompId", new { CompId }));
                }
                // The WeChat call is found by the seeded token, which shows the menu was removed
                // with this company's own authoriser token.
                var menu = StandIns.Find("weixin", "ACCESS-APIB19");
                Assert.Equal("menu-delete", (string)menu["what"]);

                // The rows are gone after the first call, so the same code now gets 150407; a code
                // with one extra character matches no company and gets 100001.
                Assert.Equal("150407", Anonymous(new Dictionary<string, string> { { "compCode", CompCode } }).DeleteWeChat(null).code);
                Assert.Equal("100001", Anonymous(new Dictionary<string, string> { { "compCode", "APIB19X" } }).DeleteWeChat(null).code);
            }
            finally
            {
                // Runs even when an assertion fails, so the next run starts without this company's
                // rows.
                Clean();
            }
        }
    }
}

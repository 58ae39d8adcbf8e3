/*
 * Logs a platform tools account in through GeneralInterfaceController.ToolsLogin with no company
 * context. The account is written straight into sys_user of the luck_server database, on the same
 * server as the business database, with its password stored through MySQL's MD5(). Anonymous
 * builds each controller with a null context and sets the action's parameters as a string
 * dictionary.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Login: ToolsLogin lets a platform tools account (luck_server's sys_user, password kept
    /// as its MD5) in and hands back its account; a wrong password gets 100003, a call without an
    /// account 100011.
    /// </summary>
    public class ToolsLoginApiTests
    {
        private const int UserId = 982502;

        private static GeneralInterfaceController Anonymous(Dictionary<string, string> body)
        {
            // The context is null here. The parameters the action reads come from the dictionary
            // set on the next line, under the ApiActionParameters request property.
            var controller = ApiCall.With(new GeneralInterfaceController(), "{}", null);
            controller.Request.Properties["ApiActionParameters"] = body;
            return controller;
        }

        private static void Clean(MySqlConnection server)
        {
            server.Execute("DELETE FROM sys_user WHERE Id = @UserId", new { UserId });
        }

        [Fact]
        public void A_tools_account_logs_in_with_its_password_only()
        {
            // Only the database name changes from the business connection string; the rest of the
            // connection string is kept.
            var db = new MySqlConnectionStringBuilder(ApiCall.Business()) { Database = "luck_server" }.ConnectionString;
            using (var server = new MySqlConnection(db))
            {
                // Clean runs first to drop any row with the same Id that an aborted run left
                // behind.
                Clean(server);
                server.Execute("INSERT INTO sys_user (Id, UserName, AgentID, IsDelete, UserAccount, UserPwd) VALUES (@UserId, '工具员', 0, 0, 'apibtools', MD5('tools123'))", new { UserId });
                try
                {
                    // The plain password tools123 is sent. It matches because the row holds the
                    // MD5 of the same text.
                    var login = Anonymous(new Dictionary<string, string> { { "userName", "apibtools" }, { "passWord", "tools123" } }).ToolsLogin(null);
                    Assert.True(login.status == 1, login.code + " " + login.msg);
                    Assert.Equal("工具员", (string)JObject.FromObject(login.data)["UserName"]);

                    Assert.Equal("100003", Anonymous(new Dictionary<string, string> { { "userName", "apibtools" }, { "passWord", "tools124" } }).ToolsLogin(null).code);
                    // With no userName the call gets 100011, even though the password is right.
                    Assert.Equal("100011", Anonymous(new Dictionary<string, string> { { "passWord", "tools123" } }).ToolsLogin(null).code);
                }
                finally
                {
                    Clean(server);
                }
            }
        }
    }
}

/*
 * Drives the company-code tools of GeneralInterfaceController against real MySQL databases, with
 * no company context. Anonymous builds each call from a string dictionary. Database points the
 * business connection string at luck_server, luck_business or luck_test. Company registers the
 * test company in luck_server before any call, and Clean removes every row the test writes. The
 * one test runs Clean, seeds rows, calls ResetMemPwd and GetCompShopListForSync, and runs Clean
 * again in finally, so a failed assertion leaves no rows behind.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The company tools of GeneralInterfaceController, called with a company code and no token (the company's own
    /// database: luck_business, where database server 1 puts it). Passwords: ResetMemPwd
    /// sets every member's password of the company back to 123456 (the guest card and other
    /// companies keep theirs); an unknown code gets 100001, a call without one 100013.
    /// Sync tasks: GetCompShopListForSync lists the company's shops for a sync task.
    /// </summary>
    [Collection("RST702")]
    public class CompanyToolsApiTests
    {
        /// <summary>
        /// Every cleanup is keyed on this id. CompId + 1 stands for a second company whose member
        /// card must stay untouched.
        /// </summary>
        internal const int CompId = 981702;
        internal const string CompCode = "RST702";

        /// <summary>
        /// Passes "{}" as the body and a null context, then puts the given dictionary under the
        /// request property ApiActionParameters. The tests supply compCode only through this
        /// dictionary; an empty dictionary stands for a call with no code.
        /// </summary>
        internal static GeneralInterfaceController Anonymous(Dictionary<string, string> body)
        {
            var controller = ApiCall.With(new GeneralInterfaceController(), "{}", null);
            controller.Request.Properties["ApiActionParameters"] = body;
            return controller;
        }

        internal static string Database(string db)
        {
            // Keeps the server, credentials and options of the business connection string and
            // changes only the database name.
            return new MySqlConnectionStringBuilder(ApiCall.Business()) { Database = db }.ConnectionString;
        }

        /// <summary>The company in the server database (operators allowed: userNum).</summary>
        internal static void Company(int userNum)
        {
            // DBServerID 1 ties the company to database server 1, and userNum goes into UserNum;
            // the test passes 5.
            using (var server = new MySqlConnection(Database("luck_server")))
                server.Execute(@"INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, UserNum, CreateTime, EndTime)
                    VALUES (@CompId, @CompCode, '房台测试店', 3, 1, 1, 1, 1, @userNum, 20260101000000, 20991231000000)", new { CompId, CompCode, userNum });
        }

        internal static void Clean()
        {
            using (var server = new MySqlConnection(Database("luck_server")))
                server.Execute("DELETE FROM tbl_complist WHERE Id = @CompId; DELETE FROM tbl_comp_marketingsms_log WHERE CompID = @CompId", new { CompId });
            // Member cards of both CompId and CompId + 1 are deleted in luck_business and
            // luck_test, so the other company's seeded card goes too. Clean runs before and after
            // the test, so rows left by an aborted run are removed first.
            foreach (var db in new[] { "luck_business", "luck_test" })
                using (var conn = new MySqlConnection(Database(db)))
                    conn.Execute("DELETE FROM tbl_member_card WHERE CompID IN (@CompId, @Other); DELETE FROM tbl_shop WHERE CompID = @CompId; DELETE FROM tbl_user WHERE CompID = @CompId; DELETE FROM user_shift_turnover_statistics WHERE CompID = @CompId",
                        new { CompId, Other = CompId + 1 });
        }

        [Fact]
        public void Member_passwords_are_reset_and_the_shops_listed_for_a_company_code()
        {
            Clean();
            try
            {
                Company(5);
                // Three cards are seeded. rt2-m1 is an ordinary member and rt2-g is the guest card
                // 0000. rt2-o has the same card number 7001 as rt2-m1, so only its company id sets
                // it apart.
                using (var conn = new MySqlConnection(Database("luck_business")))
                    conn.Execute(@"INSERT INTO tbl_member_card (Id, CardID, PassWord, CompID) VALUES ('rt2-m1', '7001', 'x1', @CompId), ('rt2-g', '0000', 'x2', @CompId), ('rt2-o', '7001', 'x3', @Other);
                        INSERT INTO tbl_shop (Id, ShopName, CompID) VALUES ('rt2-s1', '一店', @CompId)", new { CompId, Other = CompId + 1 });

                var reset = Anonymous(new Dictionary<string, string> { { "compCode", CompCode } }).ResetMemPwd(null);
                Assert.True(reset.status == 1, reset.code + " " + reset.msg);
                using (var conn = new MySqlConnection(Database("luck_business")))
                {
                    // The reset is checked by reading the stored column directly. x2 and x3 below
                    // show that the guest card and the other company's card were skipped.
                    Assert.Equal("e14fcd72fc01736928c70c08a0328de5", conn.ExecuteScalar<string>("SELECT PassWord FROM tbl_member_card WHERE Id = 'rt2-m1'"));
                    Assert.Equal("x2", conn.ExecuteScalar<string>("SELECT PassWord FROM tbl_member_card WHERE Id = 'rt2-g'"));
                    Assert.Equal("x3", conn.ExecuteScalar<string>("SELECT PassWord FROM tbl_member_card WHERE Id = 'rt2-o'"));
                }
                // Appending X gives a code that no company row has.
                Assert.Equal("100001", Anonymous(new Dictionary<string, string> { { "compCode", CompCode + "X" } }).ResetMemPwd(null).code);
                Assert.Equal("100013", Anonymous(new Dictionary<string, string>()).ResetMemPwd(null).code);

                var shops = Anonymous(new Dictionary<string, string> { { "compCode", CompCode } }).GetCompShopListForSync(null);
                Assert.True(shops.status == 1, shops.code + " " + shops.msg);
                // Single throws unless exactly one shop comes back, so a shop from another company
                // or a duplicate fails the test here.
                Assert.Equal("一店", (string)JArray.FromObject(shops.data).Single()["ShopName"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

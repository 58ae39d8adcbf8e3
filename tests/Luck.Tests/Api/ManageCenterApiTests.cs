/*
 * Tests the anonymous shop actions of WelrelixManageCenterController end to end. Requests go
 * through an in-memory HttpServer that is built from WebApiConfig.Register, so the API's own
 * routes and filters handle them. The test registers a company in the server database and points
 * it at the test database. It gives the company a head shop and an administrator in the business
 * database. It then posts JSON to create a second shop and list the company's shops by page and by
 * name, and it checks the two error codes. Clear removes the registry rows, the business rows and
 * the company's cached shops and operators before and after the test.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Dapper;
using Luck.Garvetra.API;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Manage center: the anonymous shop actions of WelrelixManageCenterController, called
    /// through the API's own configuration (the token filter hands them the body by company code):
    /// CreateShop adds a shop to the company, GetShopInfoList lists and counts its shops (by
    /// name too); a missing company code gets 100013, an unknown company 100001.
    /// </summary>
    public class ManageCenterApiTests
    {
        /// <summary>
        /// Registry id of the test company in tbl_complist and tbl_v8_database.
        /// </summary>
        private const int CompId = 981428;
        /// <summary>
        /// Company code that requests carry and that the cache keys start with.
        /// </summary>
        private const string CompCode = "api981428";

        private static void Clear()
        {
            // The company registry lives in the server database, which is a different connection
            // from the business database cleared below.
            using (var server = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString))
                server.Execute("DELETE FROM tbl_complist WHERE Id=@CompId; DELETE FROM tbl_v8_database WHERE Id=@CompId", new { CompId });
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_shop WHERE CompID=@CompId; DELETE FROM tbl_user WHERE CompID=@CompId", new { CompId });
            // the company's cached shops and operators
            LuckCache.CacheInstance.Remove(CompCode + ":Shop:All");
            LuckCache.CacheInstance.Remove(CompCode + ":Master:All");
        }

        private static JObject Post(HttpClient client, string action, string body)
        {
            // The HttpClient's handler is the in-memory server, so this address reaches
            // WebApiConfig's routes and never opens a network connection; .Result blocks until the
            // reply arrives.
            var reply = client.PostAsync("http://localhost/api/WelrelixManageCenter/" + action, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            // Error replies are parsed too, so their code fields can be asserted.
            return JObject.Parse(reply.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void A_shop_created_for_the_company_is_listed_with_its_shops()
        {
            Clear();
            using (var server = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString))
            {
                // the company's database is the tests' own, reached as registration places companies (tbl_v8_database)
                const string db = "127.0.0.1※3306※root※※luck_test";
                // The same database string serves as the write, log and read databases.
                server.Execute("INSERT INTO tbl_v8_database (Id, ServerName, IsDelete, DbInfo, LogDbInfo, ReadDbInfo, ReadLogDbInfo) VALUES (@CompId, 'api28', 0, @db, @db, @db, @db)", new { CompId, db });
                server.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, UserNum, CreateTime, EndTime) VALUES (@CompId, @CompCode, 'api28', 3, 1, @CompId, 1, 0, 5, 0, 20991231000000)", new { CompId, CompCode });
            }
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // the company as registration leaves it: its head shop and its administrator
                conn.Execute("INSERT INTO tbl_shop (Id, ShopName, IsMasterShop, State, CompID) VALUES ('api28-main', '总店', 1, 1, @CompId)", new { CompId });
                // The administrator belongs to the head shop, which matches the company as
                // registration leaves it.
                conn.Execute("INSERT INTO tbl_user (Id, UserName, UserAccount, RoleId, ShopID, State, CompID) VALUES ('api28-admin', 'admin', 'admin', 'admin', 'api28-main', 0, @CompId)", new { CompId });
            }
            try
            {
                var config = new HttpConfiguration();
                // Registers the API's routes and configuration on a fresh HttpConfiguration, so
                // requests pass through the same pipeline as the running API.
                WebApiConfig.Register(config);
                using (var server = new HttpServer(config))
                using (var client = new HttpClient(server))
                {
                    // Body values are sent as JSON strings, including the operator count.
                    var created = Post(client, "CreateShop", "{\"CompCode\":\"" + CompCode + "\",\"ShopName\":\"东门店\",\"OperatorNum\":\"2\",\"State\":\"1\"}");
                    Assert.Equal(1, (int)created["status"]);

                    var list = Post(client, "GetShopInfoList", "{\"CompCode\":\"" + CompCode + "\",\"Page\":\"1\",\"Rows\":\"10\"}");
                    Assert.Equal(1, (int)list["status"]);
                    // The count is 2: the seeded head shop plus the shop just created.
                    Assert.Equal(2, (int)list["data"]["TotallRecord"]);
                    Assert.Contains("东门店", list["data"]["List"].Select(p => (string)p["ShopName"]));

                    var named = Post(client, "GetShopInfoList", "{\"CompCode\":\"" + CompCode + "\",\"ShopName\":\"东门\"}");
                    // The name filter 东门 matches only the new shop, not 总店.
                    Assert.Equal("东门店", (string)named["data"]["List"].Single()["ShopName"]);

                    // A body without CompCode gets 100013.
                    Assert.Equal("100013", (string)Post(client, "GetShopInfoList", "{\"Page\":\"1\"}")["code"]);
                    // A company code that is not registered gets 100001.
                    Assert.Equal("100001", (string)Post(client, "GetShopInfoList", "{\"CompCode\":\"api-none\"}")["code"]);
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

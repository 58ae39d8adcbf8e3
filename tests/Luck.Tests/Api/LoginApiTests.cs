using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Dapper;
using Luck.Garvetra.API;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Garvetra.WindowsService;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Job 2, login: a company registered and initialised as a new one is (the trial company of
    /// the setting TrialCompCode, admin/123456) is logged into by LoginTrial, whose token the
    /// API's token filter accepts; a later login starts a new session and the earlier token is
    /// then refused (100015).
    /// </summary>
    public class LoginApiTests
    {
        private const int CompId = 980981;
        private const int DbServerId = 97;

        private static MySqlConnection Connect(string name)
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }

        private static void Clean()
        {
            using (var server = Connect("NakemanageDbContext"))
                server.Execute("DELETE FROM tbl_complist WHERE Id=@CompId; DELETE FROM tbl_v8_database WHERE Id=@DbServerId", new { CompId, DbServerId });
            using (var business = Connect("GarvetraDbContext"))
                foreach (var table in business.Query<string>("SELECT c.TABLE_NAME FROM information_schema.COLUMNS c JOIN information_schema.TABLES t ON t.TABLE_SCHEMA=c.TABLE_SCHEMA AND t.TABLE_NAME=c.TABLE_NAME WHERE c.TABLE_SCHEMA=DATABASE() AND c.COLUMN_NAME='CompID' AND t.TABLE_TYPE='BASE TABLE'"))
                    business.Execute($"DELETE FROM `{table}` WHERE CompID=@CompId", new { CompId });
        }

        private static string LoginTrial()
        {
            var controller = new GeneralInterfaceController { Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/LoginTrial") };
            controller.Request.Properties["ApiActionParameters"] = new Dictionary<string, string>();
            var login = controller.LoginTrial(null);
            Assert.True(login.status == 1, login.code + " " + login.msg);
            return (string)JObject.FromObject(login.data)["Token"];
        }

        private static JObject GetMasterInfo(HttpClient client, string token, string body = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/GetMasterInfo") { Content = new StringContent(body ?? "{\"t\":\"" + System.Guid.NewGuid().ToString("N") + "\"}", Encoding.UTF8, "application/json") };
            request.Headers.TryAddWithoutValidation("luck_api_token", token);
            return JObject.Parse(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void The_trial_login_gives_a_token_the_filter_accepts_until_the_next_login()
        {
            ApiCall.Business();
            Clean();
            var code = ConfigurationManager.AppSettings["TrialCompCode"];
            using (var server = Connect("NakemanageDbContext"))
            {
                server.Execute(@"INSERT INTO tbl_v8_database (Id, ServerName, IsDelete, IsCustomized, DbInfo, ReadDbInfo, LogDbInfo, ReadLogDbInfo)
                    VALUES (@DbServerId, 'test', 0, 1, '127.0.0.1※3306※root※※luck_test', '127.0.0.1※3306※root※※luck_test', '127.0.0.1※3306※root※※luck_test', '127.0.0.1※3306※root※※luck_test')", new { DbServerId });
                server.Execute(@"INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, DBServerID, CompStatus, State, VersionType, LinkName, LinkMobile, EndTime)
                    VALUES (@CompId, @code, '试用门店', 3, @DbServerId, 0, 1, 0, '李四', @code, 20991231235959)", new { CompId, DbServerId, code });
            }
            try
            {
                ConfigureManager.Init();
                var init = new ChainInitService();
                var company = init.GetChainInitList().Single(c => c.ID == CompId);
                Assert.Equal(1, init.InitChainBasicData(company, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig,
                    ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, init.ReadGoodsFlavorJson()).status);

                var first = LoginTrial();
                var config = new HttpConfiguration();
                WebApiConfig.Register(config);
                using (var server = new HttpServer(config))
                using (var client = new HttpClient(server))
                {
                    var master = GetMasterInfo(client, first);
                    Assert.True((int)master["status"] == 1, (string)master["code"] + " " + (string)master["msg"]);
                    Assert.Equal("admin", (string)master["data"]["MasterAccount"]);
                    // the filter hands the action the body as it came, and refuses one that is no JSON
                    Assert.Equal("009901", (string)GetMasterInfo(client, first, "t=1")["code"]);

                    var second = LoginTrial();
                    Assert.Equal("100015", (string)GetMasterInfo(client, first)["code"]);
                    Assert.Equal(1, (int)GetMasterInfo(client, second)["status"]);
                }
            }
            finally
            {
                Clean();
            }
        }
    }
}

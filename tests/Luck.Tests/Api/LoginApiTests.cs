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
    /// Login: a company registered and initialised as a new one is (the trial company of
    /// the setting TrialCompCode, admin/123456) is logged into by LoginTrial, whose token the
    /// API's token filter accepts; a later login starts a new session and the earlier token is
    /// then refused (100015). The filter hands on a string's escaped quote and line break as sent,
    /// and a body sent as the text of its JSON as that JSON.
    /// </summary>
    public class LoginApiTests
    {
        private const int CompId = 980981;
        private const int DbServerId = 97;

        private static void Clean()
        {
            ApiCall.RemoveCompany(CompId, DbServerId);
        }

        private static string LoginTrial()
        {
            var controller = new GeneralInterfaceController { Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/LoginTrial") };
            controller.Request.Properties["ApiActionParameters"] = new Dictionary<string, string>();
            var login = controller.LoginTrial(null);
            Assert.True(login.status == 1, login.code + " " + login.msg);
            return (string)JObject.FromObject(login.data)["Token"];
        }

        /// <summary>The trial company (TrialCompCode), registered and initialised as ChainInitWorker does.</summary>
        private static void InitTrialCompany()
        {
            ApiCall.Business();
            var code = ConfigurationManager.AppSettings["TrialCompCode"];
            ApiCall.AddNewCompany(CompId, DbServerId, code, "试用门店", "李四", code);
            ConfigureManager.Init();
            var init = new ChainInitService();
            var company = init.GetChainInitList().Single(c => c.ID == CompId);
            Assert.Equal(1, init.InitChainBasicData(company, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig,
                ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, init.ReadGoodsFlavorJson()).status);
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
            try
            {
                InitTrialCompany();

                var first = LoginTrial();
                // making the token leaves other code's Json defaults as they were
                Assert.Equal("{\"a\":null}", Newtonsoft.Json.JsonConvert.SerializeObject(new { a = (string)null }));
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

        [Fact]
        public void The_filter_hands_on_a_strings_escaped_quote_and_line_break()
        {
            try
            {
                InitTrialCompany();
                var config = new HttpConfiguration();
                WebApiConfig.Register(config);
                using (var server = new HttpServer(config))
                using (var client = new HttpClient(server))
                {
                    var token = LoginTrial();
                    var master = GetMasterInfo(client, token, "{\"t\":\"a \\\"quoted\\\" word\\nand a line\"}");
                    Assert.True((int)master["status"] == 1, (string)master["code"] + " " + (string)master["msg"]);
                    Assert.Equal(1, (int)GetMasterInfo(client, token, "\"{\\\"t\\\":\\\"as text\\\"}\"")["status"]);
                }
            }
            finally
            {
                Clean();
            }
        }
    }
}

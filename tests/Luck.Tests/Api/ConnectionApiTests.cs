using System.Net.Http;
using System.Text;
using System.Web.Http;
using Luck.Garvetra.API;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Start and connection test, through the API's own configuration (WebApiConfig): the
    /// connection test answers without a token, and a token that comes in under the name Mono's
    /// FastCGI host gives the header (Luck-Api-Token) reaches the token filter, which refuses a
    /// forged one as invalid (100009), not as missing (100008).
    /// </summary>
    public class ConnectionApiTests
    {
        private static JObject Post(HttpClient client, string action, string tokenHeader, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/" + action) { Content = new StringContent("{}", Encoding.UTF8, "application/json") };
            if (tokenHeader != null) request.Headers.TryAddWithoutValidation(tokenHeader, token);
            return JObject.Parse(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void The_connection_test_answers_and_a_token_under_the_hosts_header_name_reaches_the_filter()
        {
            ApiCall.Business(); // the reply texts, loaded as the start loads them
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            using (var server = new HttpServer(config))
            using (var client = new HttpClient(server))
            {
                Assert.Equal("000000", (string)Post(client, "ApiTest", null, null)["code"]);
                Assert.Equal("100008", (string)Post(client, "GetMasterInfo", null, null)["code"]);
                Assert.Equal("100009", (string)Post(client, "GetMasterInfo", "Luck-Api-Token", "forged.token.value")["code"]);
                Assert.Equal("100009", (string)Post(client, "GetMasterInfo", "luck_api_token", "forged.token.value")["code"]);
            }
        }
    }
}

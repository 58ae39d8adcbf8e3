/*
 * Checks two pieces of the API's start-up wiring: the JSON settings used to write replies, and the
 * full Web API pipeline built by WebApiConfig.Register answering a call that has no token.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Luck.Garvetra.API;
using Luck.Garvetra.API.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    public class StartPathTests
    {
        /// <summary>
        /// A row with a DateTime, a nullable DateTime and a string, which is enough to show both
        /// the date format and how null members are dropped.
        /// </summary>
        private class Row
        {
            public DateTime CreateTime { get; set; }
            public DateTime? PayTime { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void JsonFormatterWritesDatesInTheApiFormatAndLeavesNullsOut()
        {
            // With NullValueHandling.Ignore the null Name is left out entirely, even though
            // NullToEmptyStringResolver is set. Both dates come out as yyyy-MM-dd HH:mm:ss text
            // rather than ISO 8601.
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, ContractResolver = new NullToEmptyStringResolver() };
            var json = JsonConvert.SerializeObject(new Row { CreateTime = new DateTime(2024, 5, 6, 7, 8, 9), PayTime = new DateTime(2024, 1, 2, 3, 4, 5) }, settings);
            Assert.Equal("{\"CreateTime\":\"2024-05-06 07:08:09\",\"PayTime\":\"2024-01-02 03:04:05\"}", json);
        }

        [Fact]
        public void ACallWithoutATokenGetsTheTokenRefusalAsJson()
        {
            ApiCall.Business(); // the reply texts, loaded as the start loads them
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // HttpServer runs the configured pipeline in memory and HttpClient posts straight into
            // it, so filters, routing and formatters all take part without a network listener.
            using (var server = new HttpServer(config))
            using (var client = new HttpClient(server))
            {
                var reply = client.PostAsync("http://localhost/api/GeneralInterface/NewCloudPrint", new StringContent("{}", Encoding.UTF8, "application/json")).Result;
                var text = reply.Content.ReadAsStringAsync().Result;
                var json = JObject.Parse(text);
                // The refused call still answers with a body that parses as JSON, carrying code
                // 100008 and status 0.
                Assert.Equal("100008", (string)json["code"]);
                Assert.Equal(0, (int)json["status"]);
            }
        }
    }
}

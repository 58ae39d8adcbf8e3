using System.Linq;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Server.DTO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// SMS (GeneralInterfaceController): GetSmsProductJson offers the SMS packages of Configs/SMSProduct.config,
    /// only those priced 300 or more to a company, every one to a company whose agent account
    /// (with an agent tag) names the marker the code looks for.
    /// </summary>
    public class SmsProductApiTests
    {
        [Fact]
        public void Cheaper_sms_packages_are_offered_to_the_marked_agents_companies_only()
        {
            var plain = CountCardDeductApiTests.Company(981320, "api-shop-20");
            var agent = CountCardDeductApiTests.Company(981320, "api-shop-20");
            agent.CompCode = "api981320b";
            // the companies as the server caches them by company code
            LuckCache.CacheInstance.Add(plain.CompCode + ":CompInfo", new CompInfo { ID = 981320, CompCode = plain.CompCode }, 60);
            LuckCache.CacheInstance.Add(agent.CompCode + ":CompInfo", new CompInfo { ID = 981320, CompCode = agent.CompCode, AgentTag = "api", AgentAccount = "SunMi-Api" }, 60);
            try
            {
                var all = ConfigureManager.SmsProductConfig.List;
                Assert.Contains(all, p => decimal.Parse(p.Price) < 300);

                var offered = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, plain).GetSmsProductJson(null).data);
                Assert.Equal(all.Where(p => decimal.Parse(p.Price) >= 300).Select(p => p.Id), offered.Select(p => (string)p["Id"]));
                var offeredAll = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, agent).GetSmsProductJson(null).data);
                Assert.Equal(all.Select(p => p.Id), offeredAll.Select(p => (string)p["Id"]));
            }
            finally
            {
                LuckCache.CacheInstance.Remove(plain.CompCode + ":CompInfo");
                LuckCache.CacheInstance.Remove(agent.CompCode + ":CompInfo");
            }
        }
    }
}

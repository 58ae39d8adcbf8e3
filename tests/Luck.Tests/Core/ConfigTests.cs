/*
 * Checks the configuration files ConfigureManager loads; the constructor calls
 * ConfigureManager.Init before each test. It checks SMS templates against their allowed wildcards,
 * default payments and ticket layouts, built-in member fields against MemCardInputDto properties,
 * and the device function lookup.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Xunit;

namespace Luck.Tests.Core
{
    /// <summary>The config files the API ships, read the way Application_Start reads them.</summary>
    public class ConfigTests
    {
        public ConfigTests()
        {
            ConfigureManager.Init();
        }

        [Fact]
        public void EverySmsTemplateUsesOnlyThePlaceholdersItsSenderFills()
        {
            Assert.True(ConfigureManager.TemplateConfig.Templates.Count > 0);
            foreach (SysSMSTemplate template in ConfigureManager.TemplateConfig.Templates.Values)
            {
                // A template's allowed placeholders are the wildcard entry with the same code,
                // split on '|'.
                var allowed = ConfigureManager.WildcardConfig.Wildcards[template.Code].Value.Split('|');
                // The lazy pattern takes each bracketed name separately, so "[A] and [B]" yields A
                // and B, not one span from the first '[' to the last ']'.
                foreach (Match m in Regex.Matches(template.Value, @"\[(.+?)\]"))
                {
                    Assert.Contains(m.Groups[1].Value, allowed);
                }
            }
            Assert.Contains("HYZKXFZKTZ", ConfigureManager.TemplateConfig.Templates.Keys);
        }

        [Fact]
        public void NewCompaniesGetTheirDefaultPaymentsAndTicketLayout()
        {
            var codes = ConfigureManager.PaymentConfig.Payments.Select(p => p.code).ToList();
            Assert.Contains("001", codes);
            Assert.Contains("002", codes);
            // No payment code appears twice.
            Assert.Equal(codes.Count, codes.Distinct().Count());
            Assert.Contains(ConfigureManager.TicketConfig.header, f => f.key == "ShopName");
            Assert.NotEmpty(ConfigureManager.TicketCloudConfig.top);
            Assert.NotEmpty(ConfigureManager.TicketBackKitchenConfig.centre);
            Assert.NotEmpty(ConfigureManager.TriplicateConfig.center);
        }

        [Fact]
        public void BuiltInMemberFieldsNameMemberInputProperties()
        {
            // the required-field check looks each code up in MemCardInputDto.ConvertToDic()
            var properties = new MemCardInputDto().ConvertToDic();
            // These two member field codes are left out of the property check.
            var special = new[] { "Birthday", "RefererCardID" };
            foreach (var field in ConfigureManager.SystemFields.modules.Where(f => f.type == (int)CustomTypeEnum.Member && !special.Contains(f.code)))
            {
                Assert.True(properties.ContainsKey(field.code), field.code);
            }
        }

        [Fact]
        public void TheSwitchOfAVenueDeviceHasItsFunctionCode()
        {
            // A known device type gives switch_1; an unknown one gives an empty string rather than
            // an exception.
            Assert.Equal("switch_1", new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode("tuya-switch", ToyaIoTFunctionsType.Switch.ToString()));
            Assert.Equal("", new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode("unknown", ToyaIoTFunctionsType.Switch.ToString()));
        }
    }
}

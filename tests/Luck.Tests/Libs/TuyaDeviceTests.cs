/*
 * Seeds the shared LuckCache with an expired-looking token, then sends a command through
 * TuyaIoTApiHelper. Afterwards it reads the device status back to see that the command took effect
 * after a token renewal.
 */
using System;
using System.Collections.Generic;
using Luck.Garvetra.Core;
using Luck.Tests.Stubs;
using Luck.TuyaIoT;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>Venue device commands through the Tuya cloud API (Luck.TuyaIoT), against its local stand-in.</summary>
    public class TuyaDeviceTests
    {
        /// <summary>
        /// The cache key under which the helper looks for its access-token JSON.
        /// </summary>
        private const string TokenKey = "global:TuyaIoTToken:tuya";

        public TuyaDeviceTests() => StandIns.Use();

        [Fact]
        public void A_command_refused_for_a_stale_token_is_sent_again_with_a_new_token_and_reaches_the_device()
        {
            // The cached entry is still valid for five minutes, so the helper uses stale-token
            // first instead of fetching one; the receiving side refuses it, which forces the
            // renewal.
            LuckCache.CacheInstance.StringSet(TokenKey, "{\"access_token\":\"stale-token\"}", DateTime.Now.AddMinutes(5));
            var device = "dev" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var api = new TuyaIoTApiHelper();

            var sent = api.PostDeviceCommands(device, new List<TuyaDeviceCommand> { new TuyaDeviceCommand { code = "switch_1", value = true } });

            Assert.True(sent.success, sent.msg);
            // After the retry the cache holds the renewed token.
            Assert.DoesNotContain("stale-token", LuckCache.CacheInstance.StringGet(TokenKey));
            // FindDeviceStatus returns the status as a JSON array of code and value pairs.
            var status = JArray.Parse(api.FindDeviceStatus(device).resultjson);
            Assert.Contains(status, s => (string)s["code"] == "switch_1" && (bool)s["value"]);
        }
    }
}

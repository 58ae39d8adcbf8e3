using System;
using System.Collections.Generic;
using Luck.Garvetra.API.Controllers;
using Luck.Tests.Stubs;
using Luck.Utils.Printer;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Printing: a Feie printer given as "sn|key" is bound through AddFEPrinter (the Feie
    /// stand-in lists it as ok), one without a key is not; a Trendit printer is bound and unbound,
    /// and unbound twice it gets the cloud's refusal; a call without a device code gets 100013.
    /// </summary>
    public class PrinterRegistrationApiTests
    {
        public PrinterRegistrationApiTests()
        {
            StandIns.Use();
            FeieUrl.USER = "feie-user";
            FeieUrl.UKEY = "feie-key";
            TrenditUrl.APPID = "tr-app";
            TrenditUrl.APPSECRECT = "tr-secret";
        }

        // the anonymous actions read their body as the token filter hands it: a dictionary
        private static GeneralInterfaceController Anonymous(Dictionary<string, string> body)
        {
            var controller = ApiCall.With(new GeneralInterfaceController(), "{}", null);
            controller.Request.Properties["ApiActionParameters"] = body;
            return controller;
        }

        [Fact]
        public void Printers_are_bound_and_unbound_at_their_clouds()
        {
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var bound = Anonymous(new Dictionary<string, string> { { "DeviceCode", sn + "|fkey" } }).AddFEPrinter(null);
            Assert.True(bound.status == 1, bound.code + " " + bound.msg);
            Assert.NotNull(StandIns.Find("feie", sn));
            Assert.Equal("999999", Anonymous(new Dictionary<string, string> { { "DeviceCode", sn } }).AddFEPrinter(null).code);

            var tr = "TR" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var added = Anonymous(new Dictionary<string, string> { { "DeviceCode", tr + "|tkey" } }).AddTrenditPrinter(null);
            Assert.True(added.status == 1, added.code + " " + added.msg);
            var removed = Anonymous(new Dictionary<string, string> { { "DeviceCode", tr + "|tkey" } }).DelTrenditPrinter(null);
            Assert.True(removed.status == 1, removed.code + " " + removed.msg);
            Assert.Equal("999999", Anonymous(new Dictionary<string, string> { { "DeviceCode", tr + "|tkey" } }).DelTrenditPrinter(null).code);

            Assert.Equal("100013", Anonymous(new Dictionary<string, string>()).AddXYPrinter(null).code);
        }
    }
}

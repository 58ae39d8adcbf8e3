/*
 * Checks GeneralInterfaceController.CheckUpdate against an update list and release notes that each
 * test first uploads with Publish. Check calls the action with the cashier's version and its
 * updater's version and returns the data. In that data, isUpdate is itself a JSON string, or empty
 * when nothing is offered. StandIns.Use() runs at the start of each test, before anything is
 * published.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Luck.Garvetra.API.Controllers;
using Luck.Tests.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// CheckUpdate: the update list published on the cashier clients' download site (the
    /// OSS stand-in's bucket) offers its version and download to an older cashier with the
    /// published notes; a cashier on that version, or one whose updater alone is older, is offered
    /// nothing.
    /// </summary>
    public class UpdateCheckApiTests
    {
        /// <summary>
        /// PUTs the text under the update/ key with an OSS-style Authorization header; UTF-8
        /// encoding keeps the Chinese notes intact.
        /// </summary>
        private static void Publish(string key, string text)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.Authorization] = "OSS luck-tests:signature";
                client.UploadString("http://luck-tests.oss-cn-hangzhou.aliyuncs.com/update/" + key, "PUT", text);
            }
        }

        private static JObject Check(string versionExe, string versionAutoExe)
        {
            // The controller is built with a bare request instead of through ApiCall.With, and no
            // company context is set.
            var controller = new GeneralInterfaceController { Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/CheckUpdate") };
            // VersionExe and VersionAutoExe are passed as strings under the ApiActionParameters
            // request property.
            controller.Request.Properties["ApiActionParameters"] = new Dictionary<string, string> { ["VersionExe"] = versionExe, ["VersionAutoExe"] = versionAutoExe };
            var result = controller.CheckUpdate(null);
            // Status must be 1 even when nothing is offered, so the tests only inspect isUpdate to
            // tell the cases apart.
            Assert.True(result.status == 1, result.code + " " + result.msg);
            return JObject.FromObject(result.data);
        }

        [Fact]
        public void An_older_cashier_is_offered_the_published_version_and_a_current_one_nothing()
        {
            StandIns.Use();
            Publish("updatelist.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><UpdateList><Cashier><Verson>1.2.0</Verson><DownLoad>http://luck-tests.example/cashier-1.2.0.zip</DownLoad>"
                + "<VersonUpdate>1.0.1</VersonUpdate><DownLoadUpdateExe>http://luck-tests.example/autoupdate-1.0.1.exe</DownLoadUpdateExe></Cashier></UpdateList>");
            Publish("update.txt", "修复了交班打印。");

            var older = Check("1.1.0", "1.0.0");
            // isUpdate holds the offered Cashier entry as JSON text, which is parsed here a second
            // time.
            var offered = JObject.Parse((string)older["isUpdate"]);
            Assert.Equal("1.2.0", (string)offered["Verson"]);
            Assert.Equal("http://luck-tests.example/cashier-1.2.0.zip", (string)offered["DownLoad"]);
            Assert.Equal("1.0.1", (string)offered["VersonUpdate"]);
            Assert.Equal("修复了交班打印。", (string)older["updateExplain"]);

            // On the published 1.2.0 nothing is offered, whether the updater is current (1.0.1) or
            // older (1.0.0).
            Assert.Equal("", (string)Check("1.2.0", "1.0.1")["isUpdate"]);
            Assert.Equal("", (string)Check("1.2.0", "1.0.0")["isUpdate"]);
        }

        [Fact]
        public void A_cashier_with_a_two_digit_version_part_is_offered_a_newer_shorter_version()
        {
            StandIns.Use();
            Publish("updatelist.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><UpdateList><Cashier><Verson>1.2.0</Verson><DownLoad>http://luck-tests.example/cashier-1.2.0.zip</DownLoad>"
                + "<VersonUpdate>1.1.0</VersonUpdate><DownLoadUpdateExe>http://luck-tests.example/autoupdate-1.1.0.exe</DownLoadUpdateExe></Cashier></UpdateList>");

            // For 1.1.10 against 1.2.0 the second parts, 1 and 2, decide the result, so the update
            // is offered even though the cashier's version string is the longer one.
            var offered = JObject.Parse((string)Check("1.1.10", "1.0.10")["isUpdate"]);
            Assert.Equal("1.2.0", (string)offered["Verson"]);
            Assert.Equal("1.1.0", (string)offered["VersonUpdate"]);
        }
    }
}

/*
 * Registers a mini program for a company in tbl_v8_comp_mp_info, asks
 * WxCommService.GetWxaCodeUnlimit for the code for a page and scene, and checks both the returned
 * base64 PNG and what StandIns kept for the scene. A second test leaves the secret empty and
 * expects failure code 990201. ProjectTexts loads the result-code texts once per process so the
 * codes resolve outside a web host, and Dispose deletes the company's row after each test.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Stubs
{
    /// <summary>
    /// The mini-program code of a company (Luck.Weixin.Application's WxCommService.GetWxaCodeUnlimit), against the
    /// WeChat stand-in: the token for the company's own mini program, then the code for a page and
    /// scene, which the stand-in draws as a QR code of what it was sent.
    /// </summary>
    public class WeixinTests : IDisposable
    {
        private const int CompId = 980951;

        public WeixinTests()
        {
            StandIns.Use();
            ProjectTexts();
        }

        /// <summary>
        /// The texts of the result codes, as I18n.Init loads them from the API's Lan\ folder (here
        /// beside the tests: Init itself looks for it through the web host's path).
        /// </summary>
        internal static void ProjectTexts()
        {
            // Locking dataConfig and checking for "zh_CN" makes the load happen once, even when
            // several test classes call this at the same time.
            lock (I18n.dataConfig)
            {
                if (I18n.dataConfig.ContainsKey("zh_CN")) return;
                var lan = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lan");
                var texts = new XmlDocument();
                texts.Load(Path.Combine(lan, "zh_CN.xml"));
                var dic = new Dictionary<string, string>();
                foreach (XmlNode node in texts.DocumentElement.ChildNodes) I18n.SetXml(node, dic);
                var errors = new XmlDocument();
                errors.Load(Path.Combine(lan, "zh_CN.config"));
                var config = new ErrorCodeConfig(errors);
                // Error codes are added only when their type is missing, so a repeat load does not
                // fail on a duplicate key.
                if (!I18n.errorConfig.ContainsKey(config.Type)) I18n.errorConfig.Add(config.Type, config.Errors);
                // This is added last, so the ContainsKey check above only turns true once both
                // files are loaded.
                I18n.dataConfig.Add("zh_CN", dic);
            }
        }

        private static void MiniProgram(string appId, string secret)
        {
            using (var conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
            {
                // Deleting before inserting keeps one row for the company, even if an earlier run
                // left one behind.
                conn.Execute("DELETE FROM tbl_v8_comp_mp_info WHERE CompID=@CompId", new { CompId });
                // The row marks the mini program as independent and not needing authorization, and
                // carries its own AppID and secret.
                conn.Execute("INSERT INTO tbl_v8_comp_mp_info (CompID, AppID, AppSecret, IsIndependent, IsNeedAuthorize, IsAuthorize, AuditState) VALUES (@CompId, @appId, @secret, 1, 0, 0, 0)", new { CompId, appId, secret });
            }
        }

        public void Dispose()
        {
            using (var conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
            {
                conn.Execute("DELETE FROM tbl_v8_comp_mp_info WHERE CompID=@CompId", new { CompId });
            }
        }

        [Fact]
        public void The_code_asked_for_a_page_and_scene_is_made_from_them()
        {
            var appId = "wx" + Guid.NewGuid().ToString("N").Substring(0, 16);
            var scene = "shop=" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MiniProgram(appId, "secret-of-" + appId);

            var result = WxCommService.GetWxaCodeUnlimit(new CreateMpCodeInputDto { CompID = CompId.ToString(), page = "pages/index/index", scene = scene, width = 100 }, "luck", "");

            Assert.Equal(1, result.status);
            var image = Convert.FromBase64String((string)result.data);
            // These four bytes open the PNG file signature.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new[] { image[0], image[1], image[2], image[3] });
            var kept = StandIns.Find("weixin", scene);
            Assert.NotNull(kept);
            // The page and the scene are joined with "?".
            Assert.Equal("pages/index/index?" + scene, (string)kept["fields"]["text"]);
            Assert.Equal(appId, (string)kept["fields"]["account"]);
            // The request body carried 280 for the width, although 100 was asked for.
            Assert.Equal(280, (int)Newtonsoft.Json.Linq.JObject.Parse((string)kept["body"])["width"]);
        }

        [Fact]
        public void No_code_is_asked_for_when_the_mini_program_gets_no_token()
        {
            MiniProgram("wx" + Guid.NewGuid().ToString("N").Substring(0, 16), "");

            var result = WxCommService.GetWxaCodeUnlimit(new CreateMpCodeInputDto { CompID = CompId.ToString(), page = "pages/index/index", scene = "s", width = 300 }, "luck", "");

            // With an empty secret no token is obtained, so the call fails with status 0 and code
            // 990201.
            Assert.Equal(0, result.status);
            Assert.Equal("990201", result.code);
        }
    }
}

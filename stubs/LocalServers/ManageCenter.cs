// Stand-in for the product's management center (stand-in code, not the project's): the one call
// the API makes, POST WelrelixManageCenterAPIUrl + /api/RegComp/RegCompInfo, which opens a trial
// company. It does what the project's own code around registration does, with the project's own
// classes, under the API's Web.config: CompService.OpenCompInfo writes the company into
// tbl_complist (trial state 1, the fourteen days that method gives, the default business database
// server of sys_comp_default_config) and leaves it waiting (CompStatus 0) for the API's
// ChainInitWorker, which initialises its business data. Each registration is kept under
// DIR/managecenter/.
using System;
using Luck.SqlSugarOrm.Core;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using Luck.Server.DTO;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public static partial class Program
    {
        static partial void RegisterProjectServices()
        {
            Local["managecenter"] = ManageCenter.Handle;
            ManageCenter.Init();
        }
    }

    public static class ManageCenter
    {
        static readonly object Gate = new object();

        /// <summary>
        /// At the start: the texts of the refusals' codes, as the API's start loads them (I18n: Lan\
        /// under the application path a web host gives, here this domain's base, the API's folder).
        /// Under Mono the first use of System.Web (here, or later in any stand-in) puts the web
        /// configuration in place of this domain's, the API's Web.config, which the project's classes
        /// read on every call; so that is read first and put back (as the tests' TestSettings does).
        /// </summary>
        public static void Init()
        {
            System.Configuration.ConfigurationManager.GetSection("appSettings");
            var field = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var appConfig = field?.GetValue(null);
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            try { I18n.Init(); }
            finally
            {
                AppDomain.CurrentDomain.SetData(".appPath", null);
                if (appConfig != null) field.SetValue(null, appConfig);
            }
        }

        static StubResponse Answer(StubRequest req, int status, string code, string msg, object data = null)
        {
            var o = new JObject { ["status"] = status, ["code"] = code, ["msg"] = msg, ["data"] = data == null ? null : JToken.FromObject(data) };
            Store.Keep("managecenter", "RegCompInfo", req, o);
            return StubResponse.Json(o);
        }

        public static StubResponse Handle(StubRequest req)
        {
            if (!string.Equals(req.Path.TrimEnd('/'), "/api/RegComp/RegCompInfo", StringComparison.OrdinalIgnoreCase))
                return StubResponse.NotFound("the management center stand-in answers /api/RegComp/RegCompInfo only");
            var p = req.Json as JObject;
            string F(string n) => (string)p?[n] ?? "";
            var mobile = F("Mobiles");
            if (F("CompName").Length == 0) return Answer(req, 0, "100021", "商户名称不能为空");
            if (mobile.Length == 0) return Answer(req, 0, "990006", "注册手机号未填写");
            int.TryParse(F("SystemType"), out var systemType);
            int.TryParse(F("RegSource"), out var regSource);
            int.TryParse(F("VersionType"), out var versionType);
            lock (Gate)
            {
                var service = new CompService();
                if (versionType == 0)
                {
                    // No version named: the trial version of the calling application.
                    versionType = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<int>(
                        "SELECT Id FROM tbl_v8_version WHERE IsTest=1 AND IsDelete=0 AND (AgentTag=@AgentTag OR IFNULL(AgentTag,'')='') ORDER BY AgentTag=@AgentTag DESC, Id LIMIT 1", new { AgentTag = F("AgentTag") });
                }
                ToResultJson opened;
                try
                {
                    opened = service.OpenCompInfo(new CompInfoDto
                    {
                        CompCode = mobile,
                        CompName = F("CompName"),
                        LinkName = F("CompName"),
                        LinkMobile = mobile,
                        UserNum = 1,
                        Type = 1,
                        SystemType = systemType,
                        VersionType = versionType,
                        RegSource = regSource,
                        AgentAccount = F("AgentAccount"),
                        AgentTag = F("AgentTag"),
                        Content = "",
                    }, null);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(DateTime.Now.ToString("s") + " registration of " + mobile + ": " + ex);
                    return Answer(req, 0, "009902", "企业账户新增失败：" + ex.Message);
                }
                if (opened.status != 1) return Answer(req, 0, opened.code, opened.msg);
                return Answer(req, 1, "000000", "企业账户新增成功", opened.data);
            }
        }
    }
}

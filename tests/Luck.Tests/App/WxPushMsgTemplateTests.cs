using System;
using System.Configuration;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App
{
    /// <summary>
    /// A company's WeChat template messages (WxPushMsgTemplateService on luck_test): the shipped
    /// templates are written once for the company under its official account, a template is found by
    /// its key (an unknown key gives an empty one), and a template's code is set only for the
    /// caller's company.
    /// </summary>
    public class WxPushMsgTemplateTests
    {
        private const int CompId = 980411;

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context(int compId, string appId)
        {
            return new ChainWorkContext { CompID = compId, CompCode = "si" + compId, OriginalAppID = appId, ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
        }

        private static void Clear()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                conn.Execute("DELETE FROM wx_push_msg_template WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            }
        }

        [Fact]
        public void The_shipped_templates_are_written_once_and_found_by_key_for_the_company_only()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            try
            {
                I18n.Init();
            }
            finally
            {
                AppDomain.CurrentDomain.SetData(".appPath", null);
            }
            ConfigureManager.Init();
            Clear();
            try
            {
                var service = new WxPushMsgTemplateService(Context(CompId, "gh_first"));
                service.RemoveCacheList();
                Assert.Equal(1, service.InitSystemTemplate().status);
                int shipped = ConfigureManager.WxPushMsgTemplateConfig._wxpushmsg.Count;
                Assert.Equal(shipped, service.GetList().Count);

                // a second run (the account changed) writes nothing new and moves every template to the new account
                var again = new WxPushMsgTemplateService(Context(CompId, "gh_second"));
                again.InitSystemTemplate();
                var templates = again.GetList();
                Assert.Equal(shipped, templates.Count);
                Assert.All(templates, p => Assert.Equal("gh_second", p.Token));

                var coupon = again.GetTemplateMsg(CompId, "HYYHQZS");
                Assert.Equal("TM00001", coupon.TempId);
                Assert.Equal(1, coupon.State);
                Assert.Null(again.GetTemplateMsg(CompId, "NOSUCHKEY").Id);

                // another company cannot set this company's template
                var other = new WxPushMsgTemplateService(Context(CompId + 1, "gh_other"));
                Assert.Equal("151001", other.Update(new WxPushMsgTemplateInputDto { Id = coupon.Id, TempCode = "x", State = 1 }).code);

                Assert.Equal(1, again.Update(new WxPushMsgTemplateInputDto { Id = coupon.Id, TempCode = "  OPENTM1  ", Descript = "d", State = 0 }).status);
                var updated = new WxPushMsgTemplateService(Context(CompId, "gh_second")).GetTemplateMsg(CompId, "HYYHQZS");
                Assert.Equal("OPENTM1", updated.TempCode);
                Assert.Equal(0, updated.State);
            }
            finally
            {
                new WxPushMsgTemplateService(Context(CompId, "gh_second")).RemoveCacheList();
                Clear();
            }
        }
    }
}

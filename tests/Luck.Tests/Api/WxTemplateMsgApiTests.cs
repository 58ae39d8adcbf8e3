/*
 * Tests the template-message endpoints of GeneralInterfaceController against the business database
 * for one company and a neighbour at CompId + 1. The service clears its cached list and seeds the
 * system templates first. The test then switches one template off through the endpoint and checks
 * the result through both the list endpoint and a fresh read of the service list. Rows of both
 * companies are deleted before and after the test.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// WeChat account management: a company's template messages listed by
    /// GetWxTemplateMsgList, one of them switched off by EnableWxTempMsg (the others stay on, and
    /// another company's call changes nothing); a call without the template's id is refused.
    /// </summary>
    public class WxTemplateMsgApiTests
    {
        private const int CompId = 981319;

        [Fact]
        public void One_template_message_is_switched_off_for_the_company_and_a_call_without_id_is_refused()
        {
            ConfigureManager.Init();
            // other has a different company id, so its call with the same template Id must come
            // back with status 0.
            var context = ApiCall.Company(CompId, "api-shop-19");
            context.OriginalAppID = "gh_api19";
            var other = ApiCall.Company(CompId + 1, "api-shop-19b");
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM wx_push_msg_template WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            try
            {
                var service = new WxPushMsgTemplateService(context);
                // The cached list is dropped before seeding, so GetList reads the freshly inserted
                // templates and not a list kept from an earlier run.
                service.RemoveCacheList();
                service.InitSystemTemplate();
                // Ordering by TempKey picks the same template on every run; a seeded template
                // starts with State 1.
                var first = service.GetList().OrderBy(p => p.TempKey).First();
                Assert.Equal(1, first.State);

                Assert.Equal(0, ApiCall.With(new GeneralInterfaceController(), new { Id = first.Id, State = "0" }, other).EnableWxTempMsg(null).status);
                var off = ApiCall.With(new GeneralInterfaceController(), new { Id = first.Id, State = "0" }, context).EnableWxTempMsg(null);
                Assert.Equal(1, off.status);

                var listed = ApiCall.With(new GeneralInterfaceController(), new { page = "1", rows = "100" }, context).GetWxTemplateMsgList(null);
                Assert.Equal(1, listed.status);
                // A new service instance reads the states back after both calls; only the chosen
                // template must have 0, and every other one keeps 1.
                var states = new WxPushMsgTemplateService(context).GetList();
                Assert.Equal(0, states.Single(p => p.Id == first.Id).State);
                Assert.All(states.Where(p => p.Id != first.Id), p => Assert.Equal(1, p.State));

                // The body has no Id, so the call is refused with code 009901 and the message
                // asserted below.
                var refused = ApiCall.With(new GeneralInterfaceController(), new { State = "1" }, context).EnableWxTempMsg(null);
                Assert.Equal("009901", refused.code);
                Assert.Equal("数据ID不能为空", refused.msg);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("DELETE FROM wx_push_msg_template WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            }
        }
    }
}

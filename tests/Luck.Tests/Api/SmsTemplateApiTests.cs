/*
 * Runs one SMS template through save, list, rename and delete against tbl_sms_msg_template, each
 * call on a fresh controller with the same company context. The list supplies the Id that the
 * rename and delete need, so the steps must stay in this order. Clean removes the company's
 * templates before and after the run.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// SMS: a template saved by SaveSMSMsgTemplate is listed (the enabled templates of type
    /// 2), renamed and deleted; a template without a name or a delete without an id gets 009904.
    /// </summary>
    public class SmsTemplateApiTests
    {
        private const int CompId = 982520;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_sms_msg_template WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void A_template_is_saved_listed_renamed_and_deleted()
        {
            var context = ApiCall.Company(CompId, "api-shop-20");
            // the templates are cached by company code: a code of this run's own
            context.CompCode = "apib20" + System.DateTime.Now.Ticks;
            Clean();
            try
            {
                var saved = ApiCall.With(new GeneralInterfaceController(), new { TempName = "到店提醒", TempContent = "欢迎光临" }, context).SaveSMSMsgTemplate(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                // A save that has content but no TempName is refused.
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { TempContent = "无名" }, context).SaveSMSMsgTemplate(null).code);

                // Page and Rows are sent as strings; the later lists send no paging at all and
                // still read Data and totalCount.
                var list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetSMSMsgTemplateList(null).data);
                Assert.Equal(1, (int)list["totalCount"]);
                var row = list["Data"][0];
                string id = (string)row["Id"];
                Assert.Equal("欢迎光临", (string)row["TempContent"]);

                // Sending the listed Id makes this save rename that same template, which the next
                // list shows as its first row.
                var renamed = ApiCall.With(new GeneralInterfaceController(), new { Id = id, TempName = "生日祝福", TempContent = "生日快乐" }, context).SaveSMSMsgTemplate(null);
                Assert.True(renamed.status == 1, renamed.code + " " + renamed.msg);
                list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetSMSMsgTemplateList(null).data);
                Assert.Equal("生日祝福", (string)list["Data"][0]["TempName"]);

                // A delete without an Id is refused, and the template is left for the real delete.
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { }, context).DeleteSMSMsgTemplate(null).code);
                var deleted = ApiCall.With(new GeneralInterfaceController(), new { Id = id }, context).DeleteSMSMsgTemplate(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                // After the delete, the company has no templates left.
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetSMSMsgTemplateList(null).data)["totalCount"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

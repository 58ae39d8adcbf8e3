/*
 * Tests the freight template endpoints of GeneralInterfaceController for two companies built as
 * ids CompId and CompId + 1. The first test deletes both companies' templates, saves one, reads it
 * back through the list and by id, and saves it again with its Id to rename it. It then tries to
 * delete it from the other company and with no id, deletes it from its own company, and checks
 * that the list is empty. The second test saves a template whose CreateTime is sent as a number.
 * Both tests remove their rows in finally.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The WeChat mall: a freight template saved by SaveFreightTemplate (kind 2, the kind
    /// the list shows) is listed, renamed and deleted for its company; another company cannot delete
    /// it, and a delete without an id gets 990003.
    /// </summary>
    public class FreightTemplateApiTests
    {
        /// <summary>
        /// The second company is CompId + 1, so both ids belong to this file alone.
        /// </summary>
        private const int CompId = 981318;

        [Fact]
        public void A_freight_template_is_saved_listed_renamed_and_deleted_by_its_company_only()
        {
            var context = ApiCall.Company(CompId, "api-shop-18");
            var other = ApiCall.Company(CompId + 1, "api-shop-18b");
            // Deletes both companies' templates before the run, so the list total of 1 counts only
            // the template saved here.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM wx_freight_rules_template WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            // Dropped after the delete, so the service's cached list is rebuilt rather than
            // carried over.
            new WxFreightRulesTemplateService(context).RemoveCacheList();
            try
            {
                // One service area row, reused for both saves so that the second save changes only
                // the name.
                var area = new[] { new { Area = "浙江", First = 1, FirstFee = 8, Next = 1, NextFee = 2 } };
                // A body with no Id adds a new template.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { TemplateName = "省内", FreightTemplate = 2, ServiceArea = area }, context).SaveFreightTemplate();
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);

                // Page and Rows are sent as strings; the data has a total and a rows array.
                var list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetFreightTemplateList().data);
                Assert.Equal(1, (int)list["total"]);
                // With a total of 1, the first row is the template just saved, and its Id is
                // reused by every later call.
                var row = list["rows"][0];
                string id = (string)row["Id"];
                Assert.Equal("省内", (string)row["TemplateName"]);
                // ServiceArea comes back as text, so the check looks for the area name inside it.
                Assert.Contains("浙江", (string)row["ServiceArea"]);

                // The same body with the saved Id updates that template and gives it a new name.
                var renamed = ApiCall.With(new GeneralInterfaceController(), new { Id = id, TemplateName = "全国", FreightTemplate = 2, ServiceArea = area }, context).SaveFreightTemplate();
                Assert.True(renamed.status == 1, renamed.code + " " + renamed.msg);
                var found = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = id }, context).GetFreightTemplateByID().data);
                Assert.Equal("全国", (string)found["TemplateName"]);

                // The other company's delete reports 150501 inside data, not on the outer result,
                // so the code is read from data.
                var foreign = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = id }, other).DeleteFreightTemplate().data);
                Assert.Equal("150501", (string)foreign["code"]);
                // A delete body with no Id fails on the outer result with 990003.
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { }, context).DeleteFreightTemplate().code);

                // The company's own delete reports its status inside data as well.
                var deleted = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = id }, context).DeleteFreightTemplate().data);
                Assert.True((int)deleted["status"] == 1, deleted.ToString());
                // After the delete, a list call with no paging fields has a total of 0.
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetFreightTemplateList().data)["total"]);
            }
            finally
            {
                // Runs even if an assert failed, clearing both companies' templates.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("DELETE FROM wx_freight_rules_template WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            }
        }

        [Fact]
        public void A_template_whose_CreateTime_comes_as_a_JSON_number_is_saved()
        {
            var context = ApiCall.Company(CompId, "api-shop-18");
            try
            {
                // CreateTime is sent as a JSON number rather than a string, with an empty service
                // area; the save must still succeed.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { TemplateName = "省外", FreightTemplate = 2, ServiceArea = new object[0], CreateTime = 20261217120000 }, context).SaveFreightTemplate();
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
            }
            finally
            {
                // Deletes this company's templates, including the one saved here.
                ApiCall.DeleteRows(CompId, new[] { "wx_freight_rules_template" });
            }
        }
    }
}

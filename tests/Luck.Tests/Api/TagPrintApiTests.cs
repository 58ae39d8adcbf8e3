/*
 * Exercises per-operator tag print field values through GeneralInterfaceController against MySQL.
 * One template with two fields, both at FieldValue 1, is seeded for the company. Two contexts
 * share the company and the shop and differ only in UID. One operator saves GoodsName twice; the
 * test then reads the templates as that operator and as the other, reads the template itself, and
 * counts the stored per-operator rows.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Tag printing (GeneralInterfaceController): an operator's own field values saved by SaveUserTagPrint replace the
    /// ones saved before and show on that operator's GetTagPrint templates only (another operator
    /// sees the template's own), GetTagTemplet reads the template itself; a save without fields is
    /// refused.
    /// </summary>
    public class TagPrintApiTests
    {
        private const int CompId = 981326;

        private static void Clean()
        {
            // The per-operator table's filter column is written compId, unlike CompID in the other
            // two tables.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_tagprint WHERE CompID=@CompId; DELETE FROM tbl_tagprint_detail WHERE CompID=@CompId; DELETE FROM tbl_tagprint_detail_user WHERE compId=@CompId", new { CompId });
        }

        [Fact]
        public void An_operators_own_field_values_show_on_their_templates_only()
        {
            // Both contexts come from CountCardDeductApiTests.Company. other then gets a UID of
            // its own, so only the operator differs.
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-26");
            var other = CountCardDeductApiTests.Company(CompId, "api-shop-26");
            other.UID = "api-master-2";
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_tagprint (Id, TicketWidth, TicketHeigth, ShopID, TicketType, CompID) VALUES ('api26-tag', 40, 30, 'api-shop-26', 1, @CompId);
                    INSERT INTO tbl_tagprint_detail (Id, TagId, FieldCode, FieldName, FieldValue, FieldSort, CompID, TicketType) VALUES
                    ('api26-d1', 'api26-tag', 'GoodsName', '商品名', '1', 1, @CompId, 1), ('api26-d2', 'api26-tag', 'Price', '价格', '1', 2, @CompId, 1)", new { CompId });
            try
            {
                // Saving 1 and then 0 makes the second save visible only if it replaces the first.
                foreach (var value in new[] { "1", "0" })
                {
                    var saved = ApiCall.With(new GeneralInterfaceController(), new { TagId = "api26-tag", DetailList = new[] { new { TagId = "api26-tag", FieldCode = "GoodsName", FieldName = "商品名", FieldValue = value } } }, context).SaveUserTagPrint(null);
                    Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                }
                var mine = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { TicketType = "1" }, context).GetTagPrint(null).data);
                // Fields are keyed by FieldCode because their order in DetailList is not asserted.
                var fields = Assert.Single(mine)["DetailList"].ToDictionary(p => (string)p["FieldCode"], p => (string)p["FieldValue"]);
                Assert.Equal("0", fields["GoodsName"]);
                // The operator never saved Price, so it keeps the template's 1.
                Assert.Equal("1", fields["Price"]);
                var theirs = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { TicketType = "1" }, other).GetTagPrint(null).data);
                // The other operator sees every field at the template's 1, not at the first
                // operator's 0.
                Assert.All(theirs[0]["DetailList"], p => Assert.Equal("1", (string)p["FieldValue"]));
                var template = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = "api26-tag" }, context).GetTagTemplet(null).data);
                // GetTagTemplet returns the template's two fields whatever values an operator has
                // saved.
                Assert.Equal(2, template["DetailList"].Count());
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_tagprint_detail_user WHERE compId=@CompId", new { CompId }));

                // A save with an empty DetailList gets status 0.
                Assert.Equal(0, ApiCall.With(new GeneralInterfaceController(), new { TagId = "api26-tag", DetailList = new object[0] }, context).SaveUserTagPrint(null).status);
            }
            finally
            {
                Clean();
            }
        }
    }
}

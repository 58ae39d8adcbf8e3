/*
 * Tests a member's consumption record, paged through ModuleInfoForOrderLogById. Seven orders are
 * seeded. Each of the four excluded ones fails exactly one condition: it is unsettled, revoked, of
 * ticket type 960, or belongs to another member. The three remaining orders must come back newest
 * first, with the full count, joined to their shop and operator names. The test then requests page
 * 2 and page 1 of two rows each, and a blank member that must get an empty page. Clean deletes the
 * company's orders, shops and users before and after the test.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The member's consumption record (ModuleInfoForOrderLogById, through
    /// OrderLogService.GetMemOrderLogPage): only the member's settled, unrevoked orders, ticket
    /// collections left out, newest first, a page at a time over the full count, each with its shop
    /// and operator; a blank member gets an empty page.
    /// </summary>
    public class MemberOrderLogPageTests
    {
        // the print templates and settings the services read, loaded as the API's start loads them
        public MemberOrderLogPageTests()
        {
            ConfigureManager.Init();
        }

        /// <summary>
        /// Company id that every seeded order, shop and user here is scoped to.
        /// </summary>
        private const int CompId = 982515;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_order_log WHERE CompID = @CompId; DELETE FROM tbl_shop WHERE CompID = @CompId; DELETE FROM tbl_user WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void Only_settled_unrevoked_orders_of_the_member_are_paged_newest_first()
        {
            var context = ApiCall.Company(CompId, "api-shop-15");
            // Gives the context a company code that no earlier run used.
            context.CompCode = "apib15" + System.DateTime.Now.Ticks;
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The shop and user rows supply the ShopName and UserName that the page joins
                    // onto each order.
                    conn.Execute("INSERT INTO tbl_shop (Id, ShopName, CompID) VALUES ('api-shop-15', '一店', @CompId)", new { CompId });
                    conn.Execute("INSERT INTO tbl_user (Id, UserName, CompID) VALUES ('apib15-u', '收银员甲', @CompId)", new { CompId });
                    // BillCode is set equal to Id, so the assertions name orders by their
                    // BillCode.
                    const string insert = "INSERT INTO tbl_order_log (Id, BillCode, MemID, OrderType, IsResting, RevokeState, TotalMoney, ShopID, CreateUid, CreateTime, CompID) VALUES (@Id, @Id, @Mem, @Type, @Resting, @Revoked, @Money, 'api-shop-15', 'apib15-u', @Time, @CompId)";
                    // Settled (Resting 1), unrevoked, non-960 orders of apib15-m are only XF1, XF2
                    // and XF3; XF4 is unsettled, XF5 is revoked, XF6 is type 960 and XF7 belongs
                    // to another member.
                    conn.Execute(insert, new[]
                    {
                        new { Id = "XF1", Mem = "apib15-m", Type = 2, Resting = 1, Revoked = 0, Money = 30m, Time = 20260101100000L, CompId },
                        new { Id = "XF2", Mem = "apib15-m", Type = 1, Resting = 1, Revoked = 0, Money = 20m, Time = 20260102100000L, CompId },
                        new { Id = "XF3", Mem = "apib15-m", Type = 2, Resting = 1, Revoked = 0, Money = 10m, Time = 20260103100000L, CompId },
                        new { Id = "XF4", Mem = "apib15-m", Type = 2, Resting = 0, Revoked = 0, Money = 99m, Time = 20260104100000L, CompId },
                        new { Id = "XF5", Mem = "apib15-m", Type = 2, Resting = 1, Revoked = 1, Money = 99m, Time = 20260105100000L, CompId },
                        new { Id = "XF6", Mem = "apib15-m", Type = 960, Resting = 1, Revoked = 0, Money = 99m, Time = 20260106100000L, CompId },
                        new { Id = "XF7", Mem = "apib15-x", Type = 2, Resting = 1, Revoked = 0, Money = 99m, Time = 20260107100000L, CompId }
                    });
                }
                // Newest first gives XF3, XF2, XF1; with two rows per page, page 2 holds only XF1,
                // while totalrows still counts all 3.
                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { MemberId = "apib15-m", Page = "2", Rows = "2" }, context).ModuleInfoForOrderLogById(null).data);
                Assert.Equal(3, (int)page["totalrows"]);
                var row = Assert.Single((JArray)page["rows"]);
                Assert.Equal("XF1", (string)row["BillCode"]);
                Assert.Equal(30m, (decimal)row["TotalMoney"]);
                // The shop name comes from the order's ShopID and the operator name from
                // CreateUid.
                Assert.Equal("一店", (string)row["ShopName"]);
                Assert.Equal("收银员甲", (string)row["UserName"]);
                // Order type 2 is labelled 商品消费.
                Assert.Equal("商品消费", (string)row["TypeName"]);

                var first = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { MemberId = "apib15-m", Page = "1", Rows = "2" }, context).ModuleInfoForOrderLogById(null).data);
                // Page 1 holds the two newest orders, XF3 and then XF2.
                Assert.Equal("XF3", (string)first["rows"][0]["BillCode"]);
                Assert.Equal("XF2", (string)first["rows"][1]["BillCode"]);

                // A blank MemberId returns an empty page with a count of 0 rather than an error.
                var blank = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { MemberId = "" }, context).ModuleInfoForOrderLogById(null).data);
                Assert.Equal(0, (int)blank["totalrows"]);
                Assert.Empty((JArray)blank["rows"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

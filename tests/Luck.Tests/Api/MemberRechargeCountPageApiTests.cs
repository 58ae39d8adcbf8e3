/*
 * Tests GetMemRechargeCountOrderPage of StatisticalReportController for one member. The test seeds
 * two count-card orders, one of them revoked, and one payment row of order type 12 that points at
 * the unrevoked order. It also seeds the system config rows and clears their cache. The page must
 * list only the unrevoked order, with its payment attached. A call without memId must return
 * 009904. Clean removes the orders, payments and configs for the company before and after.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// A member's count-card orders in the report center (GetMemRechargeCountOrderPage):
    /// each unrevoked order is listed with the payments it was paid by (payment rows of order type
    /// 12, as RechargeCount writes them); a call without a member gets 009904.
    /// </summary>
    public class MemberRechargeCountPageApiTests
    {
        /// <summary>
        /// Company id that every seeded row and the cleanup are scoped to.
        /// </summary>
        private const int CompId = 987501;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_recharge_count_log WHERE CompID = @CompId; DELETE FROM tbl_order_payment WHERE CompID = @CompId; DELETE FROM sys_payment_config WHERE CompID = @CompId; DELETE FROM sys_consume_config WHERE CompID = @CompId; DELETE FROM sys_member_config WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void A_members_count_card_orders_are_listed_with_their_payments()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-e1");
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // e1-rc1 is unrevoked (90 for 3 counts), and e1-rc2 has RevokeState 1, so it
                    // should be left out of the page.
                    conn.Execute(@"INSERT INTO tbl_recharge_count_log (Id, BillCode, MemID, TotalNum, TotalMoney, DiscountMoney, RevokeState, ShopID, CreateTime, CompID) VALUES
                        ('e1-rc1', 'XFe1-rc1', 'e1-mem', 3, 90, 90, 0, 'api-shop-e1', 20260101100000, @CompId), ('e1-rc2', 'XFe1-rc2', 'e1-mem', 1, 30, 30, 1, 'api-shop-e1', 20260102100000, @CompId)", new { CompId });
                    // Seeds the payment, consume and member config rows for the company.
                    conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('e1-pay', @CompId, '[{\"code\":\"001\",\"name\":\"现金\"}]'); INSERT INTO sys_consume_config (Id, CompID) VALUES ('e1-consume', @CompId); INSERT INTO sys_member_config (Id, CompID) VALUES ('e1-member', @CompId)", new { CompId });
                    // One cash payment of 90 of order type 12, linked to e1-rc1 through OrderID.
                    conn.Execute(@"INSERT INTO tbl_order_payment (Id, OrderID, OrderType, OrderStatus, PaymentCode, PayAmount, OrderTime, CreateTime, CompID) VALUES
                        ('e1-p1', 'e1-rc1', 12, 0, '001', 90, 20260101100000, 20260101100000, @CompId)", new { CompId });
                }
                // Clears the cached settings so the report reads the config rows just inserted.
                new SysArgumentService(context).RemoveCacheList();
                var page = ApiCall.With(new StatisticalReportController(), new { memId = "e1-mem", page = "1", rows = "10" }, context).GetMemRechargeCountOrderPage(null);
                Assert.True(page.status == 1, page.code + " " + page.msg);
                var data = JObject.FromObject(page.data);
                // Only the unrevoked e1-rc1 is counted, so the total is 1.
                Assert.Equal(1, (int)data["totals"]);
                Assert.Equal("XFe1-rc1", (string)data["list"][0]["BillCode"]);
                // The order's Payments holds exactly the one payment row of 90.
                Assert.Equal(90m, (decimal)data["list"][0]["Payments"].Single()["PayAmount"]);

                // A request without memId is refused with 009904.
                Assert.Equal("009904", ApiCall.With(new StatisticalReportController(), new { page = "1" }, context).GetMemRechargeCountOrderPage(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}

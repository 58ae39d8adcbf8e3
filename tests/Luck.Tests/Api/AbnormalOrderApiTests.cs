/*
 * Seeds three temporary orders for one test company, plus one order payment whose PayContent
 * equals the second order's OutTradeNo. It then lists abnormal orders through ApiCall and expects
 * only the first order to remain. A second call, filtered by the paid order's bill code, expects
 * nothing. The company's rows are cleaned before the test and again in finally.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Checkout: GetAbnormalOrderList lists the temporary orders whose online payment was
    /// begun but that no order payment carries, not those written as orders, nor deleted ones.
    /// </summary>
    public class AbnormalOrderApiTests
    {
        private const int CompId = 986110;

        [Fact]
        public void Only_online_bills_never_written_as_orders_are_abnormal()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-10");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 'ab-done' is matched by the payment inserted below through its OutTradeNo.
                    // 'ab-gone' differs from 'ab-lost' only in having State 3. Both are expected
                    // to drop out of the list.
                    conn.Execute(@"INSERT INTO tbl_order_temp (Id, CompID, CreateTime, BillCode, OutTradeNo, State, Money, ShopID, OrderType) VALUES
                        ('ab-lost', @CompId, 20260101100000, 'AB1', 'T-LOST', 1, 12, 'api-shop-10', 1),
                        ('ab-done', @CompId, 20260101100100, 'AB2', 'T-DONE', 1, 13, 'api-shop-10', 1),
                        ('ab-gone', @CompId, 20260101100200, 'AB3', 'T-GONE', 3, 14, 'api-shop-10', 1)", new { CompId });
                    conn.Execute(@"INSERT INTO tbl_order_payment (Id, OrderID, PaymentCode, PayAmount, PayContent, CompID, CreateTime) VALUES ('ab-pay', 'ab-order', '010', 13, 'T-DONE', @CompId, 20260101100100)", new { CompId });
                }
                var list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10", IsAdmin = "1" }, context).GetAbnormalOrderList(null).data);
                Assert.Equal(1, (int)list["total"]);
                Assert.Equal("T-LOST", (string)list["rows"][0]["OutTradeNo"]);
                // Filtering on AB2, the paid bill, must still give total 0, so a filter cannot
                // bring back an order that a payment carries. This call also sends no IsAdmin.
                var filtered = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { FilterKey = "AB2", Page = "1", Rows = "10" }, context).GetAbnormalOrderList(null).data);
                Assert.Equal(0, (int)filtered["total"]);
            }
            finally
            {
                // Cleaning up in finally removes the seeded rows even when an assertion above
                // fails, so a rerun does not start with leftovers.
                CountCardDeductApiTests.Clean(CompId);
            }
        }
    }
}

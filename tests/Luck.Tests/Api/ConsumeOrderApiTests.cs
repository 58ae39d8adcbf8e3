/*
 * Exercises the consume-order actions of GeneralInterfaceController for one company on the
 * business database. Clear wipes the company's rows in the listed tables and clears its cached
 * system arguments. It runs both before seeding and in finally. Api builds each call with the
 * company context of shop api-shop-10. The test seeds configuration, a guest card with an account,
 * and one paid order, then lists, reads and twice revokes that order, checking the revoke in the
 * database.
 */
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
    /// Checkout (GeneralInterfaceController.GetConsumeOrderList on luck_test): a cash goods order is found in the consume order
    /// list by its bill code, read back, and revoked once (a second revoke gets 300903); a read
    /// without an order id gets 900102.
    /// </summary>
    public class ConsumeOrderApiTests
    {
        private const int CompId = 983310;
        /// <summary>
        /// Every table the test seeds; ApiCall.DeleteRows removes this company's rows from each
        /// one.
        /// </summary>
        private static readonly string[] Tables = { "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_member_card", "tbl_member_account", "tbl_order_log", "tbl_order_detail", "tbl_order_payment", "tbl_shop_print_template" };

        private static void Clear()
        {
            ApiCall.DeleteRows(CompId, Tables);
            // The configuration rows are deleted above, so the cached list for this company is
            // cleared along with them.
            new SysArgumentService(ApiCall.Company(CompId, "api-shop-10")).RemoveCacheList();
        }

        private static GeneralInterfaceController Api(object body)
        {
            return ApiCall.With(new GeneralInterfaceController(), body, ApiCall.Company(CompId, "api-shop-10"));
        }

        [Fact]
        public void A_consume_order_is_listed_read_and_revoked_once()
        {
            ConfigureManager.Init();
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO sys_consume_config (Id, CompID) VALUES ('c10-c', @CompId)", new { CompId });
                conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES ('c10-m', @CompId)", new { CompId });
                // One payment method, code 001, which matches the PaymentCode of the seeded
                // payment row.
                conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('c10-p', @CompId, '[{\"code\":\"001\",\"name\":\"现金\"}]')", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, CompID) VALUES ('c10-guest', '0000', '散客', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, TotalBuy, CompID) VALUES ('c10-acc', 'c10-guest', 25, @CompId)", new { CompId });
                // The order belongs to the guest card, has OrderType 2 and a total of 25, with one
                // line and one payment of 25 to match.
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, OrderType, MemID, TotalMoney, DiscountMoney, TotalNum, Status, IsResting, ShopID, CreateTime, CompID) VALUES ('c10-o', 'XF1001', 2, 'c10-guest', 25, 25, 1, 1, 1, 'api-shop-10', 20240105100000, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_detail (Id, OrderID, OrderCode, GoodsID, GoodsType, GoodsName, Number, DiscountPrice, TotalMoney, RefundableQty, CompID) VALUES ('c10-d', 'c10-o', 'XF1001', 'c10-g', 0, '洗车', 1, 25, 25, 1, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_payment (Id, OrderID, OrderType, PaymentCode, PayAmount, OrderStatus, CompID) VALUES ('c10-p', 'c10-o', 2, '001', 25, 0, @CompId)", new { CompId });
            }
            try
            {
                // Filters by the bill code and order type of the seeded order. records is the
                // match count, so exactly one row is expected.
                var list = JObject.FromObject(Api(new { BillCode = "XF1001", OrderType = 2 }).GetConsumeOrderList(null).data);
                Assert.Equal(1, (int)list["records"]);
                Assert.Equal("c10-o", (string)list["rows"][0]["Id"]);

                var read = Api(new { OrderID = "c10-o" }).GetConsumeOrderData(null);
                Assert.True(read.status == 1, read.code + " " + read.msg);
                Assert.Equal("900102", Api(new { }).GetConsumeOrderData(null).code);

                var revoked = Api(new { OrderID = "c10-o", Remark = "客户取消" }).RevokeConsumeOrder(null);
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                // The second revoke of the same order is refused; RevokeState 1 below shows that
                // the first revoke was stored.
                Assert.Equal("300903", Api(new { OrderID = "c10-o", Remark = "再撤" }).RevokeConsumeOrder(null).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(1, conn.QueryFirst<int>("SELECT RevokeState FROM tbl_order_log WHERE Id = 'c10-o'"));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

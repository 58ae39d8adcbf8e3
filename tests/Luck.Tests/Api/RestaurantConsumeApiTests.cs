/*
 * Settles a cash bill through RestaurantConsume for desk A9, with an empty OrderId, and checks
 * that a restaurant order was opened for it. The seed is consume and member configs, a payment
 * config that lists only 001, a card with CardID 0000 and its account, and one type 0 goods priced
 * 30. The reply's order Id must match the OrderId stored in tbl_restaurant_order_log for that
 * desk. Clear runs before seeding and in finally.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The restaurant (GeneralInterfaceController.RestaurantConsume on luck_test): a bill settled at the cashier
    /// for no restaurant order yet opens one with its dishes and answers the ticket of that order.
    /// </summary>
    public class RestaurantConsumeApiTests
    {
        private const int CompId = 987401;
        /// <summary>
        /// These are the tables the seed writes or the consume may write. ApiCall.DeleteRows clears
        /// this company's rows from each one.
        /// </summary>
        private static readonly string[] Tables = { "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_member_card", "tbl_member_account", "tbl_goods", "tbl_order_log", "tbl_order_detail", "tbl_order_payment", "tbl_shop_print_template", "tbl_restaurant_order_log", "tbl_restaurant_order_detail" };

        private static void Clear()
        {
            ApiCall.DeleteRows(CompId, Tables);
            // The cache is dropped after the deletes, so configs cached in an earlier run are not
            // read in place of the new seed.
            new SysArgumentService(ApiCall.Company(CompId, "api-shop-9874")).RemoveCacheList();
        }

        [Fact]
        public void A_bill_for_a_new_restaurant_order_opens_it_and_answers_its_ticket()
        {
            ConfigureManager.Init();
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO sys_consume_config (Id, CompID) VALUES ('rc-c', @CompId)", new { CompId });
                conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES ('rc-m', @CompId)", new { CompId });
                conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('rc-p', @CompId, '[{\"code\":\"001\",\"name\":\"现金\"}]')", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, CompID) VALUES ('rc-guest', '0000', '散客', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('rc-acc', 'rc-guest', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, CompID) VALUES ('rc-g', 'C74', '麻婆豆腐', 0, 30, @CompId)", new { CompId });
            }
            try
            {
                // The amounts agree: one dish at 30 gives a line total of 30, the order total and
                // discount are 30, and the payment under 001 is 30.
                var bill = new
                {
                    Order = new { OrderId = "", TotalMoney = 30m, DiscountMoney = 30m, DeskNo = "A9" },
                    Details = new[] { new { GoodsID = "rc-g", GoodsType = 0, Number = 1m, DiscountPrice = 30m, TotalMoney = 30m } },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 30m } }
                };
                var context = ApiCall.Company(CompId, "api-shop-9874");
                context.User = new OnlineUser { UID = context.UID, CompID = CompId };
                var paid = ApiCall.With(new GeneralInterfaceController(), bill, context).RestaurantConsume(null);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // QueryFirst takes the first restaurant order of this company for desk A9. Its
                    // OrderId must equal the Id in the reply's order.
                    var orderId = conn.QueryFirst<string>("SELECT OrderId FROM tbl_restaurant_order_log WHERE CompID = @CompId AND DeskNo = 'A9'", new { CompId });
                    Assert.Equal(orderId, (string)JObject.FromObject(paid.data)["order"]["Id"]);
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

/*
 * Checks the restaurant cash settlement from end to end against the business database. The test
 * seeds one company's consume, member and payment settings, a walk-in card, a card with State 9
 * and one dish. It then posts bills through the controller and reads the written order back with
 * Dapper. Clear runs before seeding and again in finally, so each run starts and ends with the
 * company's rows and cached settings gone. Every request goes through Api, which binds the
 * anonymous body and the company context to a fresh controller.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The restaurant (GeneralInterfaceController.RestaurantGoodsConsume on luck_test): a walk-in's dishes
    /// paid in cash become a goods consume order with its lines; a bill whose payments do not
    /// cover it is refused (300032), and a card not yet activated cannot order (009001).
    /// </summary>
    public class RestaurantGoodsConsumeApiTests
    {
        private const int CompId = 983315;
        /// <summary>
        /// Every table the test seeds or the settlement may write for the company; Clear deletes
        /// the company's rows from each of them.
        /// </summary>
        private static readonly string[] Tables = { "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_member_card", "tbl_member_account", "tbl_goods", "tbl_order_log", "tbl_order_detail", "tbl_order_payment", "tbl_shop_print_template" };

        private static void Clear()
        {
            ApiCall.DeleteRows(CompId, Tables);
            // Settings are also cached per company, and dropping that cache keeps the controller
            // from serving settings cached before this run's rows were seeded.
            new SysArgumentService(ApiCall.Company(CompId, "api-shop-15")).RemoveCacheList();
        }

        private static GeneralInterfaceController Api(object body)
        {
            return ApiCall.With(new GeneralInterfaceController(), body, ApiCall.Company(CompId, "api-shop-15"));
        }

        [Fact]
        public void A_walk_ins_dishes_paid_in_cash_become_a_consume_order()
        {
            ConfigureManager.Init();
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // These are bare config rows keyed only by company; the payment config lists code
                // 001, the code that every bill's payment uses below.
                conn.Execute("INSERT INTO sys_consume_config (Id, CompID) VALUES ('r15-c', @CompId)", new { CompId });
                conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES ('r15-m', @CompId)", new { CompId });
                conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('r15-p', @CompId, '[{\"code\":\"001\",\"name\":\"现金\"}]')", new { CompId });
                // There are two cards: the walk-in card 0000 with State 0, which also gets the
                // account row below, and card 1501 with State 9, which the second refusal names.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, CompID) VALUES ('r15-guest', '0000', '散客', 0, @CompId), ('r15-new', '1501', '新卡', 9, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('r15-acc', 'r15-guest', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, CompID) VALUES ('r15-g', 'C15', '宫保鸡丁', 0, 30, @CompId)", new { CompId });
            }
            try
            {
                // One dish line, 1 × 30 = 30, agreeing with the order totals that each bill sends.
                var dish = new[] { new { GoodsID = "r15-g", GoodsType = 0, Number = 1m, DiscountPrice = 30m, TotalMoney = 30m } };
                // Cash pays 20 of the 30 due, so the payments fall 10 short of the bill.
                var unpaid = new { Order = new { TotalMoney = 30m, DiscountMoney = 30m }, Details = dish, Payments = new[] { new { PaymentCode = "001", PayAmount = 20m } } };
                Assert.Equal("300032", Api(unpaid).RestaurantGoodsConsume(null).code);
                // This order names the State 9 card and sends no payments at all.
                Assert.Equal("009001", Api(new { Order = new { MemID = "r15-new" }, Details = dish }).RestaurantGoodsConsume(null).code);

                var bill = new { Order = new { TotalMoney = 30m, DiscountMoney = 30m }, Details = dish, Payments = new[] { new { PaymentCode = "001", PayAmount = 30m } } };
                // The same dish is paid with 30 in cash, and the order names no member.
                var paid = Api(bill).RestaurantGoodsConsume(null);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The settled order is found under the walk-in card's id although the bill
                    // named no member, stored as OrderType 2 with the 30 discounted total.
                    Assert.Equal(30m, conn.QueryFirst<decimal>("SELECT o.DiscountMoney FROM tbl_order_log o WHERE o.CompID = @CompId AND o.OrderType = 2 AND o.MemID = 'r15-guest'", new { CompId }));
                    Assert.Equal("宫保鸡丁", conn.QueryFirst<string>("SELECT GoodsName FROM tbl_order_detail WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

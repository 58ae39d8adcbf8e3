/*
 * Drives a quick consume through GeneralInterfaceController for a member seeded in one company.
 * The seed is a member level, a card with CardID 0000, the member's own card, an account row
 * holding only its ids, and payment, consume and member configs. In the payment config, 002 is the
 * member default payment and 001 the other default. The same 25 bill is sent first with payment
 * 002, which must be refused with 300033, then with 001. After the second call, tbl_order_log and
 * tbl_order_payment are read directly. Clean runs before seeding and in finally.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Checkout: a quick consume (GeneralInterfaceController.QuickConsume) by a member paid from a balance the member does
    /// not have is refused (300033) and writes nothing; paid in cash it is saved as a quick
    /// consume order of that member with its payment.
    /// </summary>
    public class QuickConsumeApiTests
    {
        private const int CompId = 981010;
        /// <summary>
        /// Clean splits this comma-separated list and deletes this company's rows from each table.
        /// The list also holds tbl_order_log and tbl_order_payment, which the cash call writes.
        /// </summary>
        private const string Tables = "tbl_member_level,tbl_member_card,tbl_member_account,tbl_order_log,tbl_order_payment,sys_payment_config,sys_consume_config,sys_member_config";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        /// <summary>
        /// Both calls send this bill of 25 for member api10-mem and differ only in the payment
        /// code. A refusal can therefore be traced to the payment and not to the order.
        /// </summary>
        private static object Bill(string paymentCode) => new
        {
            Order = new { MemID = "api10-mem", TotalMoney = 25, DiscountMoney = 25, Source = 3, Remark = "api10" },
            Payments = new[] { new { PaymentCode = paymentCode, PayAmount = 25 } }
        };

        [Fact]
        public void A_quick_consume_beyond_the_balance_is_refused_and_paid_in_cash_is_saved()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-10");
            // The context's user is an online user of this company with the context's own UID.
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, DiscountPercent, PointPercent, CompID, StartCount, Remark, TopUpRules, PointInfo, ClassDiscountRules) VALUES ('api10-level', '银卡', 1, 1, @CompId, '', '', '', '1|1', '');
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID) VALUES ('api10-walkin', '0000', '散客', '', 'api10-level', 'api-shop-10', @CompId);
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID) VALUES ('api10-mem', 'A1010', '王五', '13900000010', 'api10-level', 'api-shop-10', @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('api10-mem', 'api10-mem', @CompId);
                    INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig) VALUES ('api10-pay', @CompId, '002', '001', '[{""code"":""001"",""name"":""现金""},{""code"":""002"",""name"":""余额""}]');
                    INSERT INTO sys_consume_config (Id, CompID) VALUES ('api10-consume', @CompId);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd) VALUES ('api10-member', @CompId, '123456');", new { CompId });
            // The cache is dropped after the inserts, so the payment, consume and member configs
            // are read as just seeded and not from a copy cached earlier.
            new SysArgumentService(context).RemoveCacheList();
            try
            {
                var refused = ApiCall.With(new GeneralInterfaceController(), Bill("002"), context).QuickConsume(null);
                // The refusal must leave nothing behind. The QuerySingle below needs exactly one
                // order for the company, and only the cash call may have added it.
                Assert.Equal("300033", refused.code);

                var paid = ApiCall.With(new GeneralInterfaceController(), Bill("001"), context).QuickConsume(null);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // QuerySingle throws unless exactly one order row exists for CompId. This
                    // proves the refused call saved no order.
                    var order = conn.QuerySingle("SELECT Id, MemID, OrderType, DiscountMoney FROM tbl_order_log WHERE CompID=@CompId", new { CompId });
                    Assert.Equal("api10-mem", (string)order.MemID);
                    // The saved order must carry OrderType 1 and the billed DiscountMoney of 25.
                    Assert.Equal(1, (int)order.OrderType);
                    Assert.Equal(25m, (decimal)order.DiscountMoney);
                    // The payment row is found through the order's Id and code 001. This ties the
                    // 25 paid with that code to this very order.
                    Assert.Equal(25m, conn.ExecuteScalar<decimal>("SELECT PayAmount FROM tbl_order_payment WHERE CompID=@CompId AND OrderID=@Id AND PaymentCode='001'", new { CompId, Id = (string)order.Id }));
                }
            }
            finally
            {
                Clean();
            }
        }
    }
}

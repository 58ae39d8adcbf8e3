/*
 * Buys coupon at-cb-coupon for company 982133 across three databases and a cache list. The
 * business database holds the member and coupon, the server database the company and its merchant
 * row, and the payment database the quick-pay log. The cache list under StockKey holds the
 * coupon's stock. The first test starts a purchase through OrderBusinessService and checks the
 * stock list afterwards. The second books an already-paid purchase through ConponService, with the
 * coupon's SendCount already at its Quota, and checks the balance and top-up log. Clear empties
 * all four stores before and after each test.
 */
using System.Configuration;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Coupons
{
    /// <summary>
    /// A coupon bought by WeChat pay (OrderBusinessService.WxReceiveCompVolumeByJsPay, on
    /// luck_test): the coupon's stock is checked before the payment is asked for and left whole;
    /// a purchase whose payment cannot start (here a shop without payment settings) keeps it. A paid
    /// purchase whose coupon is then all given (ConponService.WxReceiveCompVolumePay) keeps the
    /// payment on the member's balance.
    /// </summary>
    public class CouponPurchaseTests
    {
        private const int CompId = 982133;
        private const string ShopId = "at-cb-shop";
        /// <summary>
        /// The key joins the company code api982133, seeded into tbl_complist, with the coupon id.
        /// </summary>
        private const string StockKey = "SendConponMQ:api982133:at-cb-coupon";

        /// <summary>
        /// Besides the business tables, this deletes the company and merchant rows, the quick-pay
        /// log rows and the stock list. All of them are keyed by CompId or by this one coupon.
        /// </summary>
        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_conpon", "tbl_topup_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_balance_changesrecord");
            using (var server = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                server.Execute("DELETE FROM tbl_complist WHERE ID = @CompId; DELETE FROM tbl_merchant_manage WHERE Id = @CompId", new { CompId });
            using (var payment = new MySqlConnection(ConfigurationManager.ConnectionStrings["LuckPaymentDbContext"].ConnectionString))
                payment.Execute("DELETE FROM tbl_quickpaylog WHERE CompID = @CompId", new { CompId });
            LuckCache.CacheInstance.KeyDelete(StockKey);
        }

        [Fact]
        public void A_purchase_whose_payment_cannot_start_leaves_the_coupon_stock_whole()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var server = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                server.Execute(@"INSERT INTO tbl_merchant_manage (Id, IsDelete, MerchantCodeStr, SignKey) VALUES (@CompId, 0, 'at-cb-m|at-cb-t|02', 'at-cb-key');
                    INSERT INTO tbl_complist (ID, CompCode, IsEnableQuickPayment, MerchantManageID) VALUES (@CompId, 'api982133', 1, @CompId)", new { CompId });
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"UPDATE sys_payment_config SET PaymentConfig = '[{""code"":""001"",""name"":""现金""},{""code"":""010"",""name"":""微信""}]' WHERE CompID = @CompId;
                    INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-cb-lv', '普通', 0, @CompId);
                    INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-cb-mem', 'AT033', '买券', 'at-cb-lv', 0, 0, @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-cb-acc', 'at-cb-mem', @CompId);
                    INSERT INTO tbl_conpon (Id, Title, Quota, ValidType, IsAllowWechatShow, SendCount, IsDelete, CompID) VALUES ('at-cb-coupon', '10元券', 5, 1, 1, 0, 0, @CompId);", new { CompId });
            // The stock list gets one element, 5.
            LuckCache.CacheInstance.ListRightPush(StockKey, 5);
            try
            {
                var bought = new OrderBusinessService(AppCompany.Context(CompId, ShopId)).WxReceiveCompVolumeByJsPay(new CouponWechatDto { MemID = "at-cb-mem", ConponID = "at-cb-coupon", OpenID = "at-cb-open", WXPayMoney = 9.9m });
                // With no payment settings for at-cb-shop, the purchase returns code 009901.
                Assert.Equal("009901", bought.code);
                // The list's head is still the 5 that was pushed, so the failed purchase left the
                // stock as it found it.
                Assert.Equal("5", LuckCache.CacheInstance.ListLeftPop(StockKey));
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_paid_purchase_whose_coupon_is_all_given_keeps_the_payment_on_the_balance()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var payment = new MySqlConnection(ConfigurationManager.ConnectionStrings["LuckPaymentDbContext"].ConnectionString))
                payment.Execute("INSERT INTO tbl_quickpaylog (CompID, FlowNo, Ammount) VALUES (@CompId, 'at-cb-flow', '990')", new { CompId });
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-cb-lv', '普通', 0, @CompId);
                    INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-cb-mem', 'AT033', '买券', 'at-cb-lv', 0, 0, @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-cb-acc', 'at-cb-mem', @CompId);
                    INSERT INTO tbl_conpon (Id, Title, Quota, ValidType, IsAllowWechatShow, SendCount, IsDelete, CompID) VALUES ('at-cb-coupon', '10元券', 5, 1, 1, 5, 0, @CompId);", new { CompId });
                try
                {
                    var bought = new ConponService(AppCompany.Context(CompId, ShopId)).WxReceiveCompVolumePay(new CouponWechatDto { MemID = "at-cb-mem", ConponID = "at-cb-coupon", OutTradeNo = "at-cb-flow", WXPayMoney = 9.9m });
                    // The purchase is refused with the message that the coupon's issue has ended.
                    Assert.Equal("优惠券发放已结束", bought.msg);
                    // The 9.9 paid lands on the member's balance, which was seeded with no money,
                    // and one top-up log row records exactly 9.9.
                    Assert.Equal(9.9m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-cb-acc'"));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_topup_log WHERE CompID = @CompId AND MemID = 'at-cb-mem' AND TotalMoney = 9.9", new { CompId }));
                }
                finally
                {
                    // Clear runs while conn is still open inside the using block. It works through
                    // its own connections.
                    Clear();
                }
            }
        }
    }
}

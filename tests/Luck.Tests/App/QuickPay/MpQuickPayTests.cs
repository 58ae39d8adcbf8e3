/*
 * Runs the mini-program quick-pay save for one seeded company and checks both its result and the
 * rows it leaves in the account, order and money-log tables. Each test clears the company's
 * member, activity, order, payment, log and referrer-config rows and the referrer config cache. It
 * then applies company settings with AppCompany.Settings, seeds its own level, member and account
 * rows, and pays with code 002, which the balance assertions show is taken from the member's
 * balance. One test revokes the saved order through OrderLogService to check that the referral
 * points and balance are restored.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.QuickPay
{
    /// <summary>
    /// The mini program's quick pay (MpQuickPayService.SaveMpQuickPay, as the WeChat payment
    /// callback hands it a paid bill, on luck_test): a repeatable reduction activity takes its
    /// amount once per full threshold and a bill claiming another amount is refused; the balance
    /// pays the rest, the member earns points on what was paid at the level's rate, and the bill is
    /// saved with the amounts. The member who recommended the payer earns the company's first-level
    /// share of what was paid as points, and loses them when the quick pay is revoked. What a member pays from the balance in a day stays within the
    /// company's daily limit, the day's earlier quick pays included.
    /// </summary>
    public class MpQuickPayTests
    {
        /// <summary>
        /// Every seeded and cleared row is scoped by this company id.
        /// </summary>
        private const int CompId = 982107;
        private const string ShopId = "at-qp-shop";

        private static void Clear()
        {
            // Lists every table the quick pay or its revocation is seen to write or read here.
            // RemoveCache follows, so a referrer config cached by an earlier test cannot carry
            // into the next.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_activity", "tbl_activity_log",
                "tbl_order_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_point_log", "sys_referer_config", "tbl_member_balance_changesrecord");
            new SysRefererConfigService(ApiCall.Company(CompId, ShopId)).RemoveCache();
        }

        /// <summary>
        /// Builds a 120 bill for the seeded member that names the one activity and claims the given
        /// reduction. The balance payment is always 120 minus that claim, so bill and payment agree
        /// and only the claimed amount decides the outcome.
        /// </summary>
        private static QuickConsumeBillDto Bill(decimal activityAmount)
        {
            return new QuickConsumeBillDto
            {
                Order = new ConsumeOrderInputDto { MemID = "at-qp-mem", TotalMoney = 120m, DiscountMoney = 120m, ActivityAmount = activityAmount },
                Activities = new List<OrderUseActivityDto> { new OrderUseActivityDto { ActId = "at-qp-act" } },
                Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "002", PayAmount = 120m - activityAmount } }
            };
        }

        [Fact]
        public void A_quick_pay_takes_the_repeated_reduction_and_pays_the_rest_from_the_balance()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, PointPercent, IsDelete, CompID) VALUES ('at-qp-lv', '银卡', 0.1, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-qp-mem', 'AT007', '买单', 'at-qp-lv', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-qp-acc', 'at-qp-mem', 150, @CompId)", new { CompId });
                // The activity sets a threshold of 50 and a reduction of 10, with SubIsDouble 1,
                // which the assertions below show repeats the reduction per full 50. Its valid
                // period spans any run date.
                conn.Execute("INSERT INTO tbl_activity (Id, ActName, ActType, LimitUsedAmount, IsReduceAmount, ReduceAmount, SubIsDouble, ValidType, ValidStartTime, ValidEndTime, LimitShopWay, LimitLevelWay, IsEnable, IsDelete, CompID) VALUES ('at-qp-act', '满50减10', 1, 50, 1, 10, 1, 1, 20200101000000, 29991231235959, 1, 1, 1, 0, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // 120 holds two full 50s, so the expected reduction is 2 × 10 = 20. A bill
                // claiming 10 is refused with 300211.
                Assert.Equal("300211", new MpQuickPayService(context).SaveMpQuickPay(Bill(10m)).code);

                // Claiming 20 matches, which leaves 120 - 20 = 100 to pay from the balance.
                var result = new MpQuickPayService(context).SaveMpQuickPay(Bill(20m));
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, Point, TotalBuy FROM tbl_member_account WHERE Id = 'at-qp-acc'");
                    // Balance goes from 150 to 150 - 100 = 50. Points are 100 × 0.1 = 10 at the
                    // level's PointPercent. TotalBuy grows by the 100 actually paid, not the 120
                    // before the reduction.
                    Assert.Equal(new[] { 50m, 10m, 100m }, new decimal[] { account.Money, account.Point, account.TotalBuy });
                    var order = conn.QuerySingle("SELECT ActivityAmount, TotalPoint, CurrentMoney FROM tbl_order_log WHERE CompID = @CompId", new { CompId });
                    // The order keeps the 20 reduction, the 10 points and the balance left after
                    // paying (50) as CurrentMoney.
                    Assert.Equal(new[] { 20m, 10m, 50m }, new decimal[] { order.ActivityAmount, order.TotalPoint, order.CurrentMoney });
                    // The money log records the balance payment as a negative change of the amount
                    // paid.
                    Assert.Equal(-100m, conn.ExecuteScalar<decimal>("SELECT ChangeMoney FROM tbl_member_money_log WHERE CompID = @CompId AND MemID = 'at-qp-mem'", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void The_recommending_member_earns_the_first_level_share_of_the_payment_as_points()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Level1 is 10 and Level2 is 5. The payer's ExtTree below holds at-qp-ref, the
                // member who receives the share.
                conn.Execute("INSERT INTO sys_referer_config (Id, CkLevel, Level1, Level2, Recommendedway, CompID) VALUES ('at-qp-rc', 1, 10, 5, 1, @CompId)", new { CompId });
                // PointPercent 0 means the payer earns no points of their own, so any points seen
                // come only from the referral.
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, PointPercent, IsDelete, CompID) VALUES ('at-qp-lv', '银卡', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, ExtTree, State, IsDelete, CompID) VALUES ('at-qp-mem', 'AT007', '买单', 'at-qp-lv', 'at-qp-ref', 0, 0, @CompId), ('at-qp-ref', 'AT018', '推荐人', 'at-qp-lv', '', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, Point, CompID) VALUES ('at-qp-acc', 'at-qp-mem', 150, 0, @CompId), ('at-qp-acc2', 'at-qp-ref', 0, 0, @CompId)", new { CompId });
            }
            try
            {
                var bill = new QuickConsumeBillDto
                {
                    Order = new ConsumeOrderInputDto { MemID = "at-qp-mem", TotalMoney = 100m, DiscountMoney = 100m },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "002", PayAmount = 100m } }
                };
                var result = new MpQuickPayService(AppCompany.Context(CompId, ShopId)).SaveMpQuickPay(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The referrer earns 10 points, 10% of the 100 paid at Level1, while the
                    // payer's balance falls from 150 to 50.
                    Assert.Equal(10m, conn.ExecuteScalar<decimal>("SELECT Point FROM tbl_member_account WHERE Id = 'at-qp-acc2'"));
                    Assert.Equal(50m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-qp-acc'"));
                }

                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Only one order exists for the company, so this picks the quick pay just
                    // saved.
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_order_log WHERE CompID = @CompId", new { CompId });
                }
                var revoked = new OrderLogService(AppCompany.Context(CompId, ShopId)).RevokeConsumeOrder(new RevokeOrderBillDto { OrderID = orderId });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // After revocation the referrer's 10 points are gone and the payer's 100 is
                    // back, giving 150.
                    Assert.Equal(0m, conn.ExecuteScalar<decimal>("SELECT Point FROM tbl_member_account WHERE Id = 'at-qp-acc2'"));
                    Assert.Equal(150m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-qp-acc'"));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void The_balance_paid_in_a_day_stays_within_the_daily_limit()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // An UPDATE changes nothing when the company has no sys_member_config row, so it
                // runs after AppCompany.Settings.
                conn.Execute("UPDATE sys_member_config SET DailyMoneyUseLimit = 100 WHERE CompID = @CompId", new { CompId });
                // PointPercent 0 keeps points out of this test, which only checks the balance.
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, PointPercent, IsDelete, CompID) VALUES ('at-qp-lv', '银卡', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-qp-mem', 'AT007', '买单', 'at-qp-lv', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-qp-acc', 'at-qp-mem', 500, @CompId)", new { CompId });
            }
            try
            {
                // Builds a bill of the given amount paid entirely from the balance, with no
                // activity.
                System.Func<decimal, QuickConsumeBillDto> pay = money => new QuickConsumeBillDto
                {
                    Order = new ConsumeOrderInputDto { MemID = "at-qp-mem", TotalMoney = money, DiscountMoney = money },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "002", PayAmount = money } }
                };
                var context = AppCompany.Context(CompId, ShopId);
                Assert.Equal(1, new MpQuickPayService(context).SaveMpQuickPay(pay(60m)).status);
                // 60 already paid plus 50 would make 110 for the day, above 100, so this save is
                // refused with 300060.
                Assert.Equal("300060", new MpQuickPayService(context).SaveMpQuickPay(pay(50m)).code);
                // 60 + 40 makes exactly 100, which is accepted, so reaching the limit is allowed.
                Assert.Equal(1, new MpQuickPayService(context).SaveMpQuickPay(pay(40m)).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Only the 60 and the 40 were taken: 500 - 100 = 400, so the refused 50
                    // changed nothing.
                    Assert.Equal(400m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-qp-acc'"));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

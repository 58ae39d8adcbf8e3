/*
 * Drives top-ups and their revocation through the top-up order service. Each test clears this
 * company's member, activity, log and payment rows, applies the company settings, and seeds a
 * level, a member card whose account holds 10 with a total paid of 50, and one top-up activity. It
 * then tops up and checks the account, logs and level. Finally it revokes the order, by the Id
 * read back from tbl_topup_log, and checks the account is back where it started.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.TopUps
{
    /// <summary>
    /// A member's top-up (TopUpOrderService.TopUp as the top-up action calls it, on luck_test): the
    /// amount paid goes on the balance and on the total paid, a doubling top-up activity gives its
    /// gift once for each full threshold, each change leaves a money log, and a total paid that
    /// reaches the level's upgrade rule moves the member up a level.
    /// </summary>
    public class TopUpGiftTests
    {
        private const int CompId = 982104;
        private const string ShopId = "at-tu-shop";

        private static void Clear()
        {
            // Both tests seed rows with the same fixed Ids, so this Clear must run before each
            // seed as well as in finally.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_member_level_upgrade", "tbl_activity", "tbl_activity_log",
                "tbl_topup_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_balance_changesrecord");
        }

        [Fact]
        public void A_top_up_adds_the_paid_money_and_the_doubled_gift_and_lifts_the_member_a_level()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES (@Id, @Id, 0, @CompId)", new[] { new { Id = "at-tu-lv1", CompId }, new { Id = "at-tu-lv2", CompId } });
                // Upgrade rule: move from the first level to the second when the total paid
                // reaches 150, with IsConditionAnd set.
                conn.Execute("INSERT INTO tbl_member_level_upgrade (Id, LevelID, UpLevelID, IsTotalPay, TotalPayValue, IsConditionAnd, CompID) VALUES ('at-tu-up1', 'at-tu-lv1', 'at-tu-lv2', 1, 150, 1, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-tu-mem', 'AT004', '充值', 'at-tu-lv1', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, TotalPay, CompID) VALUES ('at-tu-acc', 'at-tu-mem', 10, 50, @CompId)", new { CompId });
                // Gift rule: 10 for each 50 paid (LimitUsedAmount), with ActIsDouble on so the
                // gift repeats for each full 50.
                conn.Execute("INSERT INTO tbl_activity (Id, ActName, ActType, AccountType, LimitUsedAmount, IsGiveMoney, GiveMoney, ActIsDouble, LimitShopWay, LimitLevelWay, IsEnable, IsDelete, CompID) VALUES ('at-tu-act', '充100送', 2, 0, 50, 1, 10, 1, 1, 1, 1, 0, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // 120 paid holds two full 50s, so the gift is 2 × 10 = 20. The order carries it as
                // GiveMoney, with RealMoney 120 + 20 = 140.
                var bill = new TopupBillDto
                {
                    Order = new TopUpOrderDto { MemID = "at-tu-mem", TotalMoney = 120m, GiveMoney = 20m, RealMoney = 140m, Remark = System.Guid.NewGuid().ToString("N") },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 120m } },
                    Activitys = new List<OrderActivityLogDto> { new OrderActivityLogDto { ActivityId = "at-tu-act" } }
                };
                var result = new TopUpOrderService(context).TopUp(bill);
                // The failure message carries the service's code and text, so a failing run shows
                // why it was refused.
                Assert.True(result.status == 1, result.code + " " + result.msg);

                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, TotalPay, TotalGiveMoney FROM tbl_member_account WHERE Id = 'at-tu-acc'");
                    // Balance is 10 + 120 + 20 = 150. The total paid counts only money paid, 50 +
                    // 120 = 170, and the gift goes to TotalGiveMoney.
                    Assert.Equal(new[] { 150m, 170m, 20m }, new decimal[] { account.Money, account.TotalPay, account.TotalGiveMoney });
                    var order = conn.QuerySingle("SELECT TotalMoney, GiveMoney, ActivityGiveMoney, RealMoney, CurrentMoney FROM tbl_topup_log WHERE CompID = @CompId", new { CompId });
                    // CurrentMoney is the balance after the top-up, 150, and the activity's share
                    // of the gift is the whole 20.
                    Assert.Equal(new[] { 120m, 20m, 20m, 140m, 150m }, new decimal[] { order.TotalMoney, order.GiveMoney, order.ActivityGiveMoney, order.RealMoney, order.CurrentMoney });
                    // Ordering by EndMoney puts the payment log, which ends at 130, before the
                    // gift log, which ends at 150.
                    var logs = conn.Query<decimal>("SELECT ChangeMoney FROM tbl_member_money_log WHERE CompID = @CompId AND MemID = 'at-tu-mem' ORDER BY EndMoney", new { CompId }).ToArray();
                    Assert.Equal(new[] { 120m, 20m }, logs);
                    // 170 reaches the rule's 150, so the card moves up to the second level in the
                    // same call.
                    Assert.Equal("at-tu-lv2", conn.ExecuteScalar<string>("SELECT LevelID FROM tbl_member_card WHERE Id = 'at-tu-mem'"));
                }

                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_topup_log WHERE CompID = @CompId", new { CompId });
                }
                var revoked = new TopUpOrderService(context).RevokeTopUpOrder(new RevokeTopUpOrderDto { OrderID = orderId });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, TotalPay, TotalGiveMoney FROM tbl_member_account WHERE Id = 'at-tu-acc'");
                    // Revoking takes back the paid 120 and the gift 20, and lowers the total paid
                    // by 120. The level is not checked after revoking.
                    Assert.Equal(new[] { 10m, 50m, 0m }, new decimal[] { account.Money, account.TotalPay, account.TotalGiveMoney });
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void Revoking_a_top_up_whose_gift_went_to_the_gift_account_takes_back_only_the_paid_part_from_the_total_paid()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Turns on the gift account for this company; the checks below show the gift then
                // lands in GiveMoney instead of the balance.
                conn.Execute("UPDATE sys_consume_config SET IsOpenGiveAccount = 1 WHERE CompID = @CompId", new { CompId });
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-tu-lv1', 'at-tu-lv1', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-tu-mem', 'AT004', '充值', 'at-tu-lv1', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, TotalPay, CompID) VALUES ('at-tu-acc', 'at-tu-mem', 10, 50, @CompId)", new { CompId });
                // This activity gives 20 per 50 with ActIsDouble off, so it gives once however
                // many 50s are paid.
                conn.Execute("INSERT INTO tbl_activity (Id, ActName, ActType, AccountType, LimitUsedAmount, IsGiveMoney, GiveMoney, ActIsDouble, LimitShopWay, LimitLevelWay, IsEnable, IsDelete, CompID) VALUES ('at-tu-act', '充100送', 2, 0, 50, 1, 20, 0, 1, 1, 1, 0, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Puts a module list naming the gift-account module into the cache under this
                // company's code, with a lifetime of 60.
                LuckCache.CacheInstance.Add("CompModule:" + context.CompCode + ":All", "[\"member.account.giveaccount\"]", 60);
                var bill = new TopupBillDto
                {
                    Order = new TopUpOrderDto { MemID = "at-tu-mem", TotalMoney = 100m, GiveMoney = 20m, RealMoney = 120m, Remark = System.Guid.NewGuid().ToString("N") },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 100m } },
                    Activitys = new List<OrderActivityLogDto> { new OrderActivityLogDto { ActivityId = "at-tu-act" } }
                };
                var result = new TopUpOrderService(context).TopUp(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, GiveMoney, TotalPay FROM tbl_member_account WHERE Id = 'at-tu-acc'");
                    // Balance is 10 + 100 = 110, the 20 gift is held apart in GiveMoney, and total
                    // paid is 50 + 100 = 150.
                    Assert.Equal(new[] { 110m, 20m, 150m }, new decimal[] { account.Money, account.GiveMoney, account.TotalPay });
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_topup_log WHERE CompID = @CompId", new { CompId });
                }
                var revoked = new TopUpOrderService(context).RevokeTopUpOrder(new RevokeTopUpOrderDto { OrderID = orderId });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var account = conn.QuerySingle("SELECT Money, GiveMoney, TotalPay FROM tbl_member_account WHERE Id = 'at-tu-acc'");
                    // Revoking removes the 100 from balance and total paid and the 20 from the
                    // gift account, leaving 10, 0 and 50.
                    Assert.Equal(new[] { 10m, 0m, 50m }, new decimal[] { account.Money, account.GiveMoney, account.TotalPay });
                }
            }
            finally
            {
                LuckCache.CacheInstance.Remove("CompModule:api" + CompId + ":All");
                Clear();
            }
        }
    }
}

/*
 * Tests of WithdrawalOrderService. Each test seeds members and accounts, plus balance records or
 * balance reminders, then makes one request that is refused with code 210013 and one that
 * succeeds. The tests then read balances, money logs, orders, balance records and reminder logs
 * back with Dapper. AppCompany.Clear runs before and in finally over every table these calls
 * write. AppCompany.Settings prepares the company before seeding.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Members
{
    /// <summary>
    /// A member's cash withdrawal from the balance (WithdrawalOrderService.MemberMoneyWithdrawal as
    /// the MemberMoneyWithdrawal action calls it, on luck_test): the deducted amount leaves the
    /// balance with a money log and a withdrawal order, and is taken off the member's settled
    /// balance records one after another; more than the balance is refused. A transfer moves money
    /// from one member's balance to another's, a money log on each side, within the payer's balance,
    /// and a balance reminder whose threshold the payee's new balance reaches is logged for the payee.
    /// </summary>
    public class WithdrawalTests
    {
        /// <summary>
        /// Clear deletes every row of this company in the listed tables.
        /// </summary>
        private const int CompId = 982110;
        private const string ShopId = "at-wd-shop";

        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_withdrawal_order", "tbl_member_balance_changesrecord", "tbl_member_money_log",
                "tbl_marketing_remind", "tbl_marketing_remind_reward_log");
        }

        [Fact]
        public void A_withdrawal_takes_the_deduction_off_the_balance_and_its_records_and_no_more_than_the_balance()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, IsDelete, CompID) VALUES ('at-wd-mem', 'AT010', '提现', 0, 0, @CompId)", new { CompId });
                // The balance starts at 100.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-wd-acc', 'at-wd-mem', 100, @CompId)", new { CompId });
                // There are two balance records, 50 at shop at-wd-a and 30 at shop at-wd-b.
                conn.Execute("INSERT INTO tbl_member_balance_changesrecord (Id, MemId, PayShop, VestInShop, Money, AccountType, CreateTime, CompID) VALUES (@Id, 'at-wd-mem', @Shop, @Shop, @Money, 0, 20240101000000, @CompId)", new[]
                {
                    new { Id = "at-wd-r1", Shop = "at-wd-a", Money = 50m, CompId },
                    new { Id = "at-wd-r2", Shop = "at-wd-b", Money = 30m, CompId }
                });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // 60 is deducted from the balance, and 54, which is 60 × 0.9, is the withdrawn
                // amount.
                var result = new WithdrawalOrderService(context).MemberMoneyWithdrawal(new WithdrawalOrderInputDto { MemID = "at-wd-mem", DeductQuota = 60m, WithdrawQuota = 54m, WithdrawPrecent = 0.9m, APIVersionNumber = 1 });
                Assert.True(result.status == 1, result.code + " " + result.msg);
                // After the first withdrawal the balance is 40, so a deduction of 41 is refused
                // with 210013.
                Assert.Equal("210013", new WithdrawalOrderService(context).MemberMoneyWithdrawal(new WithdrawalOrderInputDto { MemID = "at-wd-mem", DeductQuota = 41m, WithdrawQuota = 36.9m, APIVersionNumber = 1 }).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(40m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-wd-acc'"));
                    // QuerySingle throws on more than one row, so this also shows the refused
                    // request wrote no money log.
                    var log = conn.QuerySingle("SELECT StartMoney, ChangeMoney, EndMoney FROM tbl_member_money_log WHERE CompID = @CompId", new { CompId });
                    // 100 − 60 leaves 40.
                    Assert.Equal(new[] { 100m, -60m, 40m }, new decimal[] { log.StartMoney, log.ChangeMoney, log.EndMoney });
                    // Likewise, a single withdrawal order means the refused request created none.
                    var order = conn.QuerySingle("SELECT DeductQuota, WithdrawQuota, BillCode FROM tbl_withdrawal_order WHERE CompID = @CompId", new { CompId });
                    Assert.Equal(new[] { 60m, 54m }, new decimal[] { order.DeductQuota, order.WithdrawQuota });
                    // Cut rows carry the order's BillCode and are sorted by shop, so their order
                    // does not depend on insertion.
                    var cuts = conn.Query("SELECT PayShop, Money FROM tbl_member_balance_changesrecord WHERE CompID = @CompId AND BillCode = @Bill ORDER BY PayShop", new { CompId, Bill = (string)order.BillCode }).ToList();
                    // The 60 is taken from the records in turn: all 50 from shop a, then the
                    // remaining 10 from shop b. The "0.##" format drops trailing zeros.
                    Assert.Equal(new[] { "at-wd-a:-50", "at-wd-b:-10" }, cuts.Select(p => (string)p.PayShop + ":" + ((decimal)p.Money).ToString("0.##")).ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_transfer_moves_money_between_two_balances_within_the_payers_balance()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // at-wd-mem pays and at-wd-mem2 receives.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, IsDelete, CompID) VALUES ('at-wd-mem', 'AT010', '转出', 0, 0, @CompId), ('at-wd-mem2', 'AT011', '转入', 0, 0, @CompId)", new { CompId });
                // The payer starts with 100 and the payee with 5.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-wd-acc', 'at-wd-mem', 100, @CompId), ('at-wd-acc2', 'at-wd-mem2', 5, @CompId)", new { CompId });
                // Two reminders on the same custom field hold thresholds of 30 and 50 in
                // RemindInfo.
                conn.Execute("INSERT INTO tbl_marketing_remind (Id, Title, CustomFieldsID, RemindInfo, RemindType, RemindTime, LimitLevelWay, IsDelete, CompID) VALUES (@Id, @Id, '-101', @Info, 1, 0, 1, 0, @CompId)", new[]
                {
                    new { Id = "at-wd-remind30", Info = "30", CompId },
                    new { Id = "at-wd-remind50", Info = "50", CompId }
                });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // 100.01 is one cent over the payer's balance, so the transfer is refused with the
                // same code used for an over-large withdrawal.
                Assert.Equal("210013", new WithdrawalOrderService(context).MoneyTransfer(new MoneyTransferInputDto { ZCMemID = "at-wd-mem", ZRMemID = "at-wd-mem2", Money = 100.01m, APIVersionNumber = 1 }).code);
                var result = new WithdrawalOrderService(context).MoneyTransfer(new MoneyTransferInputDto { ZCMemID = "at-wd-mem", ZRMemID = "at-wd-mem2", Money = 30m, APIVersionNumber = 1 });
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Sorted by account id the balances are payer then payee: 100 − 30 = 70 and 5
                    // + 30 = 35. This also shows the refused transfer moved nothing.
                    Assert.Equal(new[] { 70m, 35m }, conn.Query<decimal>("SELECT Money FROM tbl_member_account WHERE CompID = @CompId ORDER BY Id", new { CompId }).ToArray());
                    var logs = conn.Query("SELECT MemID, StartMoney, ChangeMoney, EndMoney FROM tbl_member_money_log WHERE CompID = @CompId ORDER BY MemID", new { CompId }).ToList();
                    // Each side gets one log with start, change and end, sorted by member id.
                    Assert.Equal(new[] { "at-wd-mem:100:-30:70", "at-wd-mem2:5:30:35" },
                        logs.Select(p => string.Format("{0}:{1:0.##}:{2:0.##}:{3:0.##}", p.MemID, p.StartMoney, p.ChangeMoney, p.EndMoney)).ToArray());
                    // The payee's new 35 reaches 30 but not 50, so only remind30 is logged. The
                    // payer's 70 gets no reminder log.
                    Assert.Equal(new[] { "at-wd-mem2:at-wd-remind30" }, conn.Query<string>("SELECT CONCAT(MemID, ':', RemindID) FROM tbl_marketing_remind_reward_log WHERE CompID = @CompId", new { CompId }).ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

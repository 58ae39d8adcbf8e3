/*
 * Runs AdvanceChargeService on the business database for one member who pays a deposit on a
 * resting order from stored value. It checks the account, order and log rows after paying,
 * returning and revoking. PayDeposit clears the company's rows, seeds a member with 100 on the
 * account and a resting order of 200, pays 30 through HandleHangingOrderDeposit, and returns the
 * context for later calls. Each test finds the deposit's tbl_AdvanceChargeLog row by query because
 * the service makes its Id. Each test clears all listed tables in finally.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Deposits
{
    /// <summary>
    /// A deposit on a hanging order paid from the member's stored value (AdvanceChargeService as
    /// AddAdvanceChargeLog and RegressionDeposit call it, on luck_test): the balance goes down by
    /// the deposit with a money log of it and the order carries the deposit; returning it to the
    /// balance puts the money back and takes it off the order, in parts no more than was paid.
    /// Revoking the deposit (RevokeAdvanceCharge) does the same once; a revoked deposit is not
    /// revoked again.
    /// </summary>
    public class DepositBalanceTests
    {
        private const int CompId = 982102;
        private const string ShopId = "at-dp-shop";

        public DepositBalanceTests()
        {
            ConfigureManager.Init();
            Stubs.WeixinTests.ProjectTexts();
        }

        private static void Clear(MySqlConnection conn)
        {
            // Besides the seeded tables, the deposit and money logs are removed too, since the
            // assertions read rows the service writes there.
            foreach (var table in new[] { "tbl_member_card", "tbl_member_account", "tbl_order_log", "tbl_AdvanceChargeLog", "tbl_member_money_log", "tbl_user_log", "tbl_shop_print_template" })
                conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
        }

        /// <summary>A member with 100 on the balance pays 30 of a resting order's deposit from it.</summary>
        private static ChainWorkContext PayDeposit()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, IsDelete, CompID) VALUES ('at-dp-mem', 'AT002', '定金', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-dp-acc', 'at-dp-mem', 100, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, MemID, ShopID, IsResting, TotalMoney, CreateTime, CompID) VALUES ('at-dp-order', 'AT-DP-1', 'at-dp-mem', @ShopId, 1, 200, 20240101100000, @CompId)", new { CompId, ShopId });
            }
            var context = ApiCall.Company(CompId, ShopId);
            // The user carries the context's UID and the company id, so the service sees a
            // signed-in user of this company.
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            // One deposit line of 30 with payment code 002 for the seeded order and member; the
            // assertions then see the 30 come off tbl_member_account.
            var deposit = new AddAdvanceChargeListDto
            {
                AddAdvanceChargeList = new List<AddAdvanceChargeDto>
                {
                    new AddAdvanceChargeDto { HangingOrderID = "at-dp-order", MemberID = "at-dp-mem", PaymentCode = "002", PaymentAmount = 30m, ShopID = ShopId }
                }
            };
            // Asserted here, so a failed payment stops the test before any return or revoke is
            // tried.
            Assert.Equal(1, new AdvanceChargeService(context).HandleHangingOrderDeposit(deposit).status);
            return context;
        }

        [Fact]
        public void A_deposit_from_the_balance_leaves_the_balance_and_returning_it_puts_it_back()
        {
            try
            {
                var context = PayDeposit();
                string logId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Worked: 100 less the 30 deposit leaves 70 on the account, and the order
                    // records 30 as AdvanceChargeAmount.
                    Assert.Equal(70m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-dp-acc'"));
                    Assert.Equal(30m, conn.ExecuteScalar<decimal>("SELECT AdvanceChargeAmount FROM tbl_order_log WHERE Id = 'at-dp-order'"));
                    // Dapper's QuerySingle throws unless exactly one row comes back, so the
                    // payment must write exactly one money log for the company; its start, change
                    // and end are 100, -30 and 70.
                    var log = conn.QuerySingle("SELECT StartMoney, ChangeMoney, EndMoney FROM tbl_member_money_log WHERE CompID = @CompId", new { CompId });
                    Assert.Equal(new[] { 100m, -30m, 70m }, new decimal[] { log.StartMoney, log.ChangeMoney, log.EndMoney });
                    // The deposit log is picked by bill code and amount; its Id is what
                    // RegressionDeposit and RevokeAdvanceCharge take.
                    logId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_AdvanceChargeLog WHERE CompID = @CompId AND BillCode = 'AT-DP-1' AND PaymentAmount = 30", new { CompId });
                }

                var back = new AdvanceChargeService(context).RegressionDeposit(new List<RegressionDepositDto>
                {
                    new RegressionDepositDto { Id = logId, BillCode = "AT-DP-1", MemID = "at-dp-mem", RefundAmount = 30m, RefundCode = "002", ShopID = ShopId }
                }, 0, 2, "");
                // Returning the full 30 puts the balance back to 100, sets the order's deposit to
                // 0 and records 30 as refunded on the log.
                Assert.Equal(1, back.status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(100m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-dp-acc'"));
                    Assert.Equal(0m, conn.ExecuteScalar<decimal>("SELECT AdvanceChargeAmount FROM tbl_order_log WHERE Id = 'at-dp-order'"));
                    Assert.Equal(30m, conn.ExecuteScalar<decimal>("SELECT RefundAmount FROM tbl_AdvanceChargeLog WHERE Id = @logId", new { logId }));
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }

        [Fact]
        public void A_deposit_given_back_in_parts_gives_back_no_more_than_was_paid()
        {
            try
            {
                var context = PayDeposit();
                string logId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    logId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_AdvanceChargeLog WHERE CompID = @CompId", new { CompId });
                }
                var part = new List<RegressionDepositDto>
                {
                    new RegressionDepositDto { Id = logId, BillCode = "AT-DP-1", MemID = "at-dp-mem", RefundAmount = 20m, RefundCode = "002", ShopID = ShopId }
                };

                // The first return of 20 succeeds. The same 20 again would make 40 of a 30
                // deposit, so it is refused with 360007 and changes nothing: 70 plus 20 gives 90,
                // and RefundAmount stays 20.
                Assert.Equal(1, new AdvanceChargeService(context).RegressionDeposit(part, 0, 1, "").status);
                Assert.Equal("360007", new AdvanceChargeService(context).RegressionDeposit(part, 0, 1, "").code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(90m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-dp-acc'"));
                    Assert.Equal(20m, conn.ExecuteScalar<decimal>("SELECT RefundAmount FROM tbl_AdvanceChargeLog WHERE Id = @logId", new { logId }));
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }

        [Fact]
        public void A_revoked_deposit_goes_back_to_the_balance_once()
        {
            try
            {
                var context = PayDeposit();
                string logId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    logId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_AdvanceChargeLog WHERE CompID = @CompId", new { CompId });
                }

                // The first revoke succeeds; the second meets an already revoked log and gets
                // 360006. Afterwards the balance is 100 again, the order's deposit is 0 and the
                // log's Status is 2.
                Assert.Equal(1, new AdvanceChargeService(context).RevokeAdvanceCharge(logId).status);
                Assert.Equal("360006", new AdvanceChargeService(context).RevokeAdvanceCharge(logId).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(100m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-dp-acc'"));
                    Assert.Equal(0m, conn.ExecuteScalar<decimal>("SELECT AdvanceChargeAmount FROM tbl_order_log WHERE Id = 'at-dp-order'"));
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT Status FROM tbl_AdvanceChargeLog WHERE Id = @logId", new { logId }));
                }
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }
    }
}

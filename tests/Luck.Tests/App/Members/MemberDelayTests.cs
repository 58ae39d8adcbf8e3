/*
 * Tests extending a member card's expiry and revoking that renewal against the test database. Each
 * test clears the member, account, log, order and payment tables for the company, seeds cards and
 * account balances, and builds a service context for the shop. It then checks the return codes
 * together with the rows the service wrote: expiry, balance, delay log, renewal order and payment.
 * The revoke test depends on the renewal order written by MemberDelay, whose Id it reads back
 * before revoking.
 */
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Members
{
    /// <summary>
    /// Extending a member's card (MemCardService.MemberDelay as the MemberDelay action calls it, on
    /// luck_test): the card's expiry moves to the date asked with a delay log; a fee paid from the
    /// balance leaves it and is booked as a renewal order with its payment; a fee above the balance
    /// is refused and nothing moves, and a card without an expiry is not extended. Revoking the
    /// renewal order (RevokeMemCardOrder) gives the fee back to the balance and the old expiry back
    /// to the card, once. The member list (GetMemberListData) filtered by an expiry range finds the
    /// card that expires in it.
    /// </summary>
    public class MemberDelayTests
    {
        private const int CompId = 982117;
        private const string ShopId = "at-md-shop";

        private static void Clear()
        {
            // Covers every table the delay and revoke paths write to, so the single-row reads
            // below only find rows from the current test.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_delay_log", "tbl_member_sellingcard_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_balance_changesrecord");
        }

        [Fact]
        public void The_expiry_moves_and_the_fee_leaves_the_balance_within_the_balance()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // One card expires on 20240630. The other has PassDate 0, which is the no-expiry
                // card. Each card gets an account holding 100.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, PassDate, State, IsDelete, CompID) VALUES ('at-md-mem', 'AT015', '延期', 20240630, 0, 0, @CompId), ('at-md-ever', 'AT016', '永久', 0, 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-md-acc', 'at-md-mem', 100, @CompId), ('at-md-acc2', 'at-md-ever', 100, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // The no-expiry card is refused with 210012 before any fee is considered.
                Assert.Equal("210012", new MemCardService(context).MemberDelay(new MemCardDelayInputDto { Id = "at-md-ever", PassDate = "2025-06-30", APIVersionNumber = 1 }).code);
                // A fee of 120 against a balance of 100 is refused with 210013. The balance of 70
                // checked later shows this refused call took nothing.
                Assert.Equal("210013", new MemCardService(context).MemberDelay(new MemCardDelayInputDto { Id = "at-md-mem", PassDate = "2025-06-30", Money = 120m, MoneyType = 1, APIVersionNumber = 1 }).code);

                // The same card with a fee of 30, which is within the balance. This is the call
                // whose effects the following reads check.
                var result = new MemCardService(context).MemberDelay(new MemCardDelayInputDto { Id = "at-md-mem", PassDate = "2025-06-30", Money = 30m, MoneyType = 1, DelayNum = 1, DelayType = 1, APIVersionNumber = 1 });
                // On failure, the message carries the service's code and text.
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The requested date "2025-06-30" is stored as the number 20250630.
                    Assert.Equal(20250630L, conn.ExecuteScalar<long>("SELECT PassDate FROM tbl_member_card WHERE Id = 'at-md-mem'"));
                    // 100 minus the fee of 30 leaves 70.
                    Assert.Equal(70m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-md-acc'"));
                    var log = conn.QuerySingle("SELECT PassDate, DelayTime FROM tbl_member_delay_log WHERE CompID = @CompId", new { CompId });
                    // The single delay log row keeps the old expiry as PassDate and the new one as
                    // DelayTime.
                    Assert.Equal(new[] { 20240630L, 20250630L }, new long[] { log.PassDate, log.DelayTime });
                    Assert.Equal(30m, conn.ExecuteScalar<decimal>("SELECT CardMoney FROM tbl_member_sellingcard_log WHERE CompID = @CompId AND MemID = 'at-md-mem'", new { CompId }));
                    // FORMAT with 0 decimals turns the stored 30 into "30". The payment is
                    // expected under code 002 for the full fee.
                    Assert.Equal("002:30", conn.ExecuteScalar<string>("SELECT CONCAT(PaymentCode, ':', FORMAT(PayAmount, 0)) FROM tbl_order_payment WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void The_member_list_filtered_by_expiry_finds_the_card_expiring_in_the_range()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Three cards: June 2024 (inside the filter), June 2025 (after it), and a '0000'
                // card with PassDate 0.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, PassDate, State, IsDelete, CompID) VALUES ('at-md-mem', 'AT015', '六月', '13900000015', 20240630, 0, 0, @CompId), ('at-md-late', 'AT017', '明年', '13900000017', 20250630, 0, 0, @CompId), ('at-md-tourist', '0000', '散客', '', 0, 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-md-acc', 'at-md-mem', 0, @CompId), ('at-md-acc3', 'at-md-late', 0, @CompId)", new { CompId });
            }
            try
            {
                int records;
                // Range from 2024-06-01 to 2024-06-30, which 20240630 falls within.
                var filter = new MemberFilterDto { PassDate_BTime = new System.DateTime(2024, 6, 1), PassDate_ETime = new System.DateTime(2024, 6, 30) };
                // Page 1 of size 10 with empty search strings. Only the out count is checked, and
                // it must be 1: the June 2024 card.
                new MemCardService(AppCompany.Context(CompId, ShopId)).GetMemberListData(1, 10, "", "", filter, "", out records);
                Assert.Equal(1, records);
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void Revoking_the_renewal_gives_the_fee_and_the_old_expiry_back_once()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, PassDate, State, IsDelete, CompID) VALUES ('at-md-mem', 'AT015', '延期', 20240630, 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-md-acc', 'at-md-mem', 100, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var delayed = new MemCardService(context).MemberDelay(new MemCardDelayInputDto { Id = "at-md-mem", PassDate = "2025-06-30", Money = 30m, MoneyType = 1, APIVersionNumber = 1 });
                Assert.Equal(1, delayed.status);
                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The renewal order is the only selling-card log row for the company after
                    // Clear, so ExecuteScalar picks it out.
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_member_sellingcard_log WHERE CompID = @CompId", new { CompId });
                }

                var revoked = new MemCardService(context).RevokeMemCardOrder(new RevokeMemCardOrderDto { OrderID = orderId });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                // A second revoke of the same order, with a different remark, is refused with
                // 300903.
                Assert.Equal("300903", new MemCardService(context).RevokeMemCardOrder(new RevokeMemCardOrderDto { OrderID = orderId, Remark = "again" }).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The balance is back to 100, not 130, and the expiry is back to 20240630.
                    // Together these show the fee and the date were restored only once.
                    Assert.Equal(100m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-md-acc'"));
                    Assert.Equal(20240630L, conn.ExecuteScalar<long>("SELECT PassDate FROM tbl_member_card WHERE Id = 'at-md-mem'"));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.GiftCards
{
    /// <summary>
    /// The write-off of a stored-value gift card's code (MarketingGiftcardService.ExchangeGiftCardWriteOff
    /// as the gift-card write-off action calls it, on luck_test): the card's amount goes on the
    /// member's balance with a money log, the code is marked written off to that member with a
    /// write-off log, and the same code is refused a second time.
    /// </summary>
    public class GiftCardWriteOffTests
    {
        private const int CompId = 982106;
        private const string ShopId = "at-gc-shop";

        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_marketing_giftcard", "tbl_marketing_giftcard_log",
                "tbl_marketing_giftcard_section", "tbl_marketing_giftcard_writeoff_log", "tbl_member_money_log");
        }

        [Fact]
        public void A_stored_value_code_puts_its_amount_on_the_balance_once()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-gc-mem', 'AT006', '礼品卡', '', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-gc-acc', 'at-gc-mem', 5, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard (Id, GiftCardName, GiftCardType, GiftCardAmount, GiftCardState, StartTime, EndTime, IsSankeGet, IsDelete, CompID) VALUES ('at-gc-card', '储值卡', 1, 88, 1, 20200101000000, 29991231235959, 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard_log (Id, GiftCardID, GiftCardCode, GiftCardState, GiftNo, CompID) VALUES ('at-gc-log', 'at-gc-card', 'GC0001', 0, 1, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var input = new ExchangeGiftCardWriteOffInputDto { GiftCardLogID = "at-gc-log", MemID = "at-gc-mem", ShopID = ShopId };
                var result = new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(input);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(93m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-gc-acc'"));
                    var log = conn.QuerySingle("SELECT StartMoney, ChangeMoney, EndMoney FROM tbl_member_money_log WHERE CompID = @CompId AND MemID = 'at-gc-mem'", new { CompId });
                    Assert.Equal(new[] { 5m, 88m, 93m }, new decimal[] { log.StartMoney, log.ChangeMoney, log.EndMoney });
                    var code = conn.QuerySingle("SELECT GiftCardState, WriteOffMemID FROM tbl_marketing_giftcard_log WHERE Id = 'at-gc-log'");
                    Assert.Equal(1, (int)code.GiftCardState);
                    Assert.Equal("at-gc-mem", (string)code.WriteOffMemID);
                    Assert.Equal(88m, conn.ExecuteScalar<decimal>("SELECT GiftCardAmount FROM tbl_marketing_giftcard_writeoff_log WHERE CompID = @CompId AND GiftCardLogID = 'at-gc-log'", new { CompId }));
                }

                var again = new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(input);
                Assert.Equal("140402", again.code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(93m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-gc-acc'"));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

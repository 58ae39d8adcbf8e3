/*
 * Each test clears the company's rows in the listed gift-card, member, goods and stock tables. It
 * then seeds a member, an account, a card and one code row by SQL, calls ExchangeGiftCardWriteOff
 * through a fresh MarketingGiftcardService, and reads the database back to check the balance,
 * stock, code state and logs. Within a test, the service calls share one context built for CompId
 * and the signed-in ShopId. Every database read opens its own MySqlConnection on
 * ApiCall.Business(). Clear runs before the seeding and again in finally, so fixed ids such as
 * 'at-gc-log' never meet rows left by another run.
 */
using System.Collections.Generic;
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
    /// write-off log, and the same code is refused a second time. A goods card's code gives its gift
    /// out of the shop's stock a part at a time, never more than the card holds, and is written off
    /// once all of it is taken; taken at another shop than the signed-in one, a missing stock row is made
    /// in that shop. Codes in a range the company has voided are refused until the range is
    /// switched off again.
    /// </summary>
    public class GiftCardWriteOffTests
    {
        /// <summary>
        /// Every seeded row carries this CompID, and the reads that can return many rows filter on
        /// it, so they count only this test's rows.
        /// </summary>
        private const int CompId = 982106;
        /// <summary>
        /// The context always signs in at this shop. The first, second and fourth tests also pass
        /// it as the input's ShopID, while the third passes another shop.
        /// </summary>
        private const string ShopId = "at-gc-shop";

        /// <summary>
        /// The table list covers the seeded tables and also those the service writes to: money log,
        /// write-off log and details, log details, sections and stock change log. A test therefore
        /// leaves no row that the next one would count.
        /// </summary>
        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_marketing_giftcard", "tbl_marketing_giftcard_log",
                "tbl_marketing_giftcard_section", "tbl_marketing_giftcard_writeoff_log", "tbl_member_money_log",
                "tbl_marketing_giftcard_gift", "tbl_marketing_giftcard_log_detail", "tbl_marketing_giftcard_writeoff_detail", "tbl_goods", "tbl_goods_stock", "tbl_goods_stock_change_log");
        }

        [Fact]
        public void A_stored_value_code_puts_its_amount_on_the_balance_once()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-gc-mem', 'AT006', '礼品卡', '', 0, 0, @CompId)", new { CompId });
                // The opening balance is 5, so the card's 88 must end the balance at 93. The money
                // log's start, change and end fields record the same three figures.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-gc-acc', 'at-gc-mem', 5, @CompId)", new { CompId });
                // A type 1 card worth 88, with start and end times wide enough that the current
                // time lies inside them.
                conn.Execute("INSERT INTO tbl_marketing_giftcard (Id, GiftCardName, GiftCardType, GiftCardAmount, GiftCardState, StartTime, EndTime, IsSankeGet, IsDelete, CompID) VALUES ('at-gc-card', '储值卡', 1, 88, 1, 20200101000000, 29991231235959, 0, 0, @CompId)", new { CompId });
                // The code row starts at GiftCardState 0 with no member. The write-off is expected
                // to set it to 1 and fill WriteOffMemID.
                conn.Execute("INSERT INTO tbl_marketing_giftcard_log (Id, GiftCardID, GiftCardCode, GiftCardState, GiftNo, CompID) VALUES ('at-gc-log', 'at-gc-card', 'GC0001', 0, 1, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var input = new ExchangeGiftCardWriteOffInputDto { GiftCardLogID = "at-gc-log", MemID = "at-gc-mem", ShopID = ShopId };
                var result = new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(input);
                // The assertion message joins code and msg, so a failing run shows the service's
                // reason.
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(93m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-gc-acc'"));
                    var log = conn.QuerySingle("SELECT StartMoney, ChangeMoney, EndMoney FROM tbl_member_money_log WHERE CompID = @CompId AND MemID = 'at-gc-mem'", new { CompId });
                    // 5 + 88 = 93: the log must hold the balance before, the amount added and the
                    // balance after.
                    Assert.Equal(new[] { 5m, 88m, 93m }, new decimal[] { log.StartMoney, log.ChangeMoney, log.EndMoney });
                    var code = conn.QuerySingle("SELECT GiftCardState, WriteOffMemID FROM tbl_marketing_giftcard_log WHERE Id = 'at-gc-log'");
                    Assert.Equal(1, (int)code.GiftCardState);
                    Assert.Equal("at-gc-mem", (string)code.WriteOffMemID);
                    // The write-off log for this code carries the card's amount of 88.
                    Assert.Equal(88m, conn.ExecuteScalar<decimal>("SELECT GiftCardAmount FROM tbl_marketing_giftcard_writeoff_log WHERE CompID = @CompId AND GiftCardLogID = 'at-gc-log'", new { CompId }));
                }

                // The same input and context again. The code is now in state 1, so the call must
                // be refused with the pinned code. The check after it shows the balance stayed at
                // 93 rather than 181.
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

        [Fact]
        public void A_goods_code_gives_its_gift_from_stock_in_parts_up_to_what_the_card_holds()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-gc-mem', 'AT006', '礼品卡', '', 0, 0, @CompId)", new { CompId });
                // No Money is seeded because the goods card is never checked against the balance.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-gc-acc', 'at-gc-mem', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, IsDelete, CompID) VALUES ('at-gc-g1', 'GC1', '茶叶', 0, @CompId)", new { CompId });
                // Stock of 5 at the signed-in shop is more than the card's 3, so only the card's
                // limit can refuse a take.
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, StockNum, ShopID, CompID) VALUES ('at-gc-s1', 'at-gc-g1', 'GC1', '茶叶', 5, @ShopId, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard (Id, GiftCardName, GiftCardType, GiftCardState, StartTime, EndTime, GoodsIds, ExtractType, GetQuanity, IsSankeGet, IsDelete, CompID) VALUES ('at-gc-card', '茶叶卡', 2, 1, 20200101000000, 29991231235959, 'at-gc-g1', 1, 1, 0, 0, @CompId)", new { CompId });
                // The card's gift row allows 3 of at-gc-g1 in all. Every take below is measured
                // against this Quanity.
                conn.Execute("INSERT INTO tbl_marketing_giftcard_gift (Id, GiftCardID, GoodsID, GoodsName, GoodsCode, GoodsType, Quanity, IsDelete, CompID) VALUES (982106001, 'at-gc-card', 'at-gc-g1', '茶叶', 'GC1', 1, 3, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard_log (Id, GiftCardID, GiftCardCode, GiftCardState, GiftNo, CompID) VALUES ('at-gc-log', 'at-gc-card', 'GC0002', 0, 2, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Builds the same request for any quantity, so the three calls differ only in how
                // much of the gift they take.
                System.Func<decimal, ExchangeGiftCardWriteOffInputDto> take = qty => new ExchangeGiftCardWriteOffInputDto
                {
                    GiftCardLogID = "at-gc-log", MemID = "at-gc-mem", ShopID = ShopId, LogisticsType = 2,
                    GiftList = new List<ExchangeGiftCardWriteOffGiftInputDto> { new ExchangeGiftCardWriteOffGiftInputDto { GoodsID = "at-gc-g1", GoodsName = "茶叶", GoodsCode = "GC1", GoodsType = 1, Quanity = qty } }
                };
                // First take of 2: stock goes from 5 to 3, and the code moves to state 7 rather
                // than 1, because 1 of the 3 is still owed.
                var first = new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(take(2m));
                Assert.True(first.status == 1, first.code + " " + first.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(3m, conn.ExecuteScalar<decimal>("SELECT StockNum FROM tbl_goods_stock WHERE Id = 'at-gc-s1'"));
                    Assert.Equal(7, conn.ExecuteScalar<int>("SELECT GiftCardState FROM tbl_marketing_giftcard_log WHERE Id = 'at-gc-log'"));
                }

                // Another 2 would make 4 taken against the card's 3, so this call is refused. The
                // following take of 1 brings the total to exactly 3.
                Assert.Equal("140417", new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(take(2m)).code);
                Assert.Equal(1, new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(take(1m)).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 5 − 2 − 1 = 2 left in stock, and with all 3 taken the code's state is 1.
                    Assert.Equal(2m, conn.ExecuteScalar<decimal>("SELECT StockNum FROM tbl_goods_stock WHERE Id = 'at-gc-s1'"));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT GiftCardState FROM tbl_marketing_giftcard_log WHERE Id = 'at-gc-log'"));
                    // The code's detail row holds the running total, 2 + 1 = 3.
                    Assert.Equal(3m, conn.ExecuteScalar<decimal>("SELECT WriteOffQty FROM tbl_marketing_giftcard_log_detail WHERE GiftCardLogID = 'at-gc-log'"));
                    // There is one write-off detail row per accepted take, sorted as 1 and 2. The
                    // refused take of 2 adds none, or a third row would show here.
                    Assert.Equal(new[] { 1m, 2m }, conn.Query<decimal>("SELECT Quanity FROM tbl_marketing_giftcard_writeoff_detail WHERE CompID = @CompId ORDER BY Quanity", new { CompId }).AsList().ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_goods_code_taken_at_another_shop_books_the_new_stock_row_there_and_names_its_member()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Negative stock is allowed so the take can go below zero at a shop that has no
                // stock row. The UPDATE runs after Settings because it only changes a config row
                // that already exists.
                conn.Execute("UPDATE sys_consume_config SET IsAallowNegativeInventory = 1 WHERE CompID = @CompId", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-gc-mem', 'AT006', '礼品卡', '', 0, 0, @CompId)", new { CompId });
                // No stock row is seeded for either shop.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-gc-acc', 'at-gc-mem', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, IsDelete, CompID) VALUES ('at-gc-g1', 'GC1', '茶叶', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard (Id, GiftCardName, GiftCardType, GiftCardState, StartTime, EndTime, GoodsIds, ExtractType, GetQuanity, IsSankeGet, IsDelete, CompID) VALUES ('at-gc-card', '茶叶卡', 2, 1, 20200101000000, 29991231235959, 'at-gc-g1', 1, 1, 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard_gift (Id, GiftCardID, GoodsID, GoodsName, GoodsCode, GoodsType, Quanity, IsDelete, CompID) VALUES (982106001, 'at-gc-card', 'at-gc-g1', '茶叶', 'GC1', 1, 3, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_marketing_giftcard_log (Id, GiftCardID, GiftCardCode, GiftCardState, GiftNo, CompID) VALUES ('at-gc-log', 'at-gc-card', 'GC0004', 0, 4, @CompId)", new { CompId });
            }
            try
            {
                // The request names at-gc-shop2 while the context below signs in at ShopId. The
                // full 3 is taken in one call.
                var input = new ExchangeGiftCardWriteOffInputDto
                {
                    GiftCardLogID = "at-gc-log", MemID = "at-gc-mem", ShopID = "at-gc-shop2", LogisticsType = 2,
                    GiftList = new List<ExchangeGiftCardWriteOffGiftInputDto> { new ExchangeGiftCardWriteOffGiftInputDto { GoodsID = "at-gc-g1", GoodsName = "茶叶", GoodsCode = "GC1", GoodsType = 1, Quanity = 3m } }
                };
                var result = new MarketingGiftcardService(AppCompany.Context(CompId, ShopId)).ExchangeGiftCardWriteOff(input);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 0 − 3 = −3: exactly one stock row of the company holds −3, and it belongs to
                    // at-gc-shop2, not the signed-in shop.
                    Assert.Equal(new[] { "at-gc-shop2" }, conn.Query<string>("SELECT ShopID FROM tbl_goods_stock WHERE CompID = @CompId AND StockNum = -3", new { CompId }).AsList().ToArray());
                    // The write-off is booked to the member named in the request.
                    Assert.Equal("at-gc-mem", conn.ExecuteScalar<string>("SELECT WriteOffMemID FROM tbl_marketing_giftcard_log WHERE Id = 'at-gc-log'"));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_code_in_a_voided_range_is_refused_until_the_range_is_switched_off()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-gc-mem', 'AT006', '礼品卡', '', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('at-gc-acc', 'at-gc-mem', 0, @CompId)", new { CompId });
                // A card worth 50 on a zero balance, so success shows as a balance of exactly 50.
                conn.Execute("INSERT INTO tbl_marketing_giftcard (Id, GiftCardName, GiftCardType, GiftCardAmount, GiftCardState, StartTime, EndTime, IsSankeGet, IsDelete, CompID) VALUES ('at-gc-card', '储值卡', 1, 50, 1, 20200101000000, 29991231235959, 0, 0, @CompId)", new { CompId });
                // GiftNo 3 lies inside the section from 1 to 5 that is saved below.
                conn.Execute("INSERT INTO tbl_marketing_giftcard_log (Id, GiftCardID, GiftCardCode, GiftCardState, GiftNo, CompID) VALUES ('at-gc-log', 'at-gc-card', 'GC0003', 0, 3, @CompId)", new { CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Saves a section over numbers 1 to 5 with State 1, which covers this code's
                // GiftNo 3. The save must succeed for the refusal that follows to prove anything.
                Assert.Equal(1, new MarketingGiftcardService(context).SaveSectionNo(new Luck.Garvetra.Domain.Entities.MarketingGiftcardSection { GiftCardID = "at-gc-card", StartNum = 1, EndNum = 5, State = 1, CompID = CompId }).status);
                var input = new ExchangeGiftCardWriteOffInputDto { GiftCardLogID = "at-gc-log", MemID = "at-gc-mem", ShopID = ShopId };
                Assert.Equal("140409", new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(input).code);

                string sectionId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The section's id is read back from the table. Clear left no other section
                    // for the company, so this row is the one just saved.
                    sectionId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_marketing_giftcard_section WHERE CompID = @CompId", new { CompId });
                }
                // Setting State 0 switches the range off, and the same input then succeeds.
                Assert.Equal(1, new MarketingGiftcardService(context).UpdateSectionNo(new SectionStateDto { Id = sectionId, State = 0 }).status);
                Assert.Equal(1, new MarketingGiftcardService(context).ExchangeGiftCardWriteOff(input).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // 0 + 50 = 50: the refused call added nothing, and the accepted one added the
                    // card amount once.
                    Assert.Equal(50m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id = 'at-gc-acc'"));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

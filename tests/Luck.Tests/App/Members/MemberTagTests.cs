/*
 * Tests that seed one member, top it up through TopUpOrderService, and then read what the top-up's
 * follow-up logic wrote: tag assignments in one test and lucky-draw counts in the other. Each test
 * clears the company's tables with AppCompany.Clear, writes settings with AppCompany.Settings, and
 * clears again in finally. The cleared list covers both the seeded tables and the rows a top-up
 * produces.
 */
using System.Collections.Generic;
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
    /// The tags a member earns by themselves (OrderTaskQueueService.OrderLogicDealwithAsync as a
    /// top-up runs it when orders are not queued, on luck_test): a top-up that brings the member's
    /// total topped up to a tag's threshold gives the member that tag, once; a tag whose threshold
    /// is not reached is not given. A top-up lucky-draw game gives the member a draw for each full
    /// threshold topped up when it doubles.
    /// </summary>
    public class MemberTagTests
    {
        /// <summary>
        /// Every row seeded or produced here is removed by Clear through this company id.
        /// </summary>
        private const int CompId = 982118;
        private const string ShopId = "at-tg-shop";

        private static void Clear()
        {
            // Besides the seeded tables, this clears the top-up log, payments, money logs, balance
            // records and game draw counts that top-ups leave behind.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_marketing_memtag", "tbl_member_memtag",
                "tbl_topup_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_balance_changesrecord", "tbl_marketing_game", "tbl_marketing_game_memnum");
        }

        private static void TopUp(decimal money)
        {
            // Each bill tops up the same member, pays the full amount with code 001, and carries a
            // fresh GUID remark.
            var bill = new TopupBillDto
            {
                Order = new TopUpOrderDto { MemID = "at-tg-mem", TotalMoney = money, RealMoney = money, Remark = System.Guid.NewGuid().ToString("N") },
                Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = money } }
            };
            var result = new TopUpOrderService(AppCompany.Context(CompId, ShopId)).TopUp(bill);
            // The failure message shows the service's code and msg.
            Assert.True(result.status == 1, result.code + " " + result.msg);
        }

        [Fact]
        public void A_top_up_reaching_a_tags_total_gives_the_member_that_tag_once()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-tg-lv', '普通', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-tg-mem', 'AT017', '标签', 'at-tg-lv', 0, 0, @CompId)", new { CompId });
                // The account starts with 50 on record, which counts toward the member's total in
                // the tag test.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, TotalPay, CompID) VALUES ('at-tg-acc', 'at-tg-mem', 50, @CompId)", new { CompId });
                // Both tags test only the cumulative recharge condition, with thresholds of 100
                // and 500.
                conn.Execute("INSERT INTO tbl_marketing_memtag (Id, TagName, IsCumulativeAmount, IsSingleAmount, IsCumulativeRecharge, IsCumulativeNumber, CumulativeRecharge, IsDelete, CompID) VALUES (@Id, @Id, 0, 0, 1, 0, @Total, 0, @CompId)", new[]
                {
                    new { Id = "at-tg-100", Total = 100m, CompId },
                    new { Id = "at-tg-500", Total = 500m, CompId }
                });
            }
            try
            {
                // The seeded 50 plus this 60 gives 110, which passes the 100 threshold.
                TopUp(60m);
                // After the second top-up the total is 120: the member already holds the 100 tag,
                // and 500 is still far off.
                TopUp(10m);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // A single row shows the tag was given once despite two qualifying top-ups,
                    // and the 500 tag was never given.
                    Assert.Equal(new[] { "at-tg-100" }, conn.Query<string>("SELECT MemTagID FROM tbl_member_memtag WHERE CompID = @CompId AND MemID = 'at-tg-mem'", new { CompId }).ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_top_up_game_gives_a_draw_for_each_full_threshold_topped_up()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-tg-lv', '普通', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-tg-mem', 'AT017', '抽奖', 'at-tg-lv', 0, 0, @CompId)", new { CompId });
                // The account starts with no totals, so only these top-ups count.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-tg-acc', 'at-tg-mem', @CompId)", new { CompId });
                // The game runs from 2020 to 2999 with LuckDrawType 2, LuckDrawLimit 50 and
                // IsDouble on.
                conn.Execute("INSERT INTO tbl_marketing_game (Id, GameName, GameState, StartTime, EndTime, LuckDrawType, LuckDrawLimit, IsDouble, IsDelete, CompID) VALUES ('at-tg-game', '充值抽奖', 1, 20200101000000, 29991231235959, 2, 50, 1, 0, @CompId)", new { CompId });
            }
            try
            {
                // The three top-ups give 120 → 2 full 50s, 60 → 1 and 40 → 0, for 3 draws. Counted
                // on the 220 total the answer would be 4, so leftovers are not carried between
                // top-ups.
                TopUp(120m);
                TopUp(60m);
                TopUp(40m);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Qty is read as a single value, so the member has one count row for this
                    // game.
                    Assert.Equal(3, conn.ExecuteScalar<int>("SELECT Qty FROM tbl_marketing_game_memnum WHERE CompID = @CompId AND MemID = 'at-tg-mem' AND GameID = 'at-tg-game'", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

/*
 * Tests that run a real top-up through TopUpOrderService and read the member card's LevelID
 * afterwards, so the level check the top-up triggers decides the outcome. Each test clears the
 * company's rows with AppCompany.Clear and writes its settings with AppCompany.Settings. It then
 * seeds levels, upgrade rules, cards and accounts with Dapper. The TopUp helper fails the test
 * when the top-up is refused, and otherwise returns the level it finds.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Members
{
    /// <summary>
    /// A member level that drops by itself (BusinessService.MemberUpgrade as a top-up runs it, on
    /// luck_test): when the member fails the next level's rule and the rule lets the level drop,
    /// the member goes down to the level below unless that level's own rule still holds. A rule whose
    /// conditions are alternatives lifts the member when any one of them holds.
    /// </summary>
    public class LevelRuleTests
    {
        /// <summary>
        /// Clear removes this company's rows in the listed tables, so the id must not be shared
        /// with other data.
        /// </summary>
        private const int CompId = 982115;
        private const string ShopId = "at-lv-shop";

        private static void Clear()
        {
            // The list includes the tables a top-up writes (top-up log, payments, money log) as
            // well as the seeded ones, so the next run starts empty.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_member_level_upgrade", "tbl_topup_log", "tbl_order_payment", "tbl_member_money_log");
        }

        private static string TopUp(string memId, decimal money)
        {
            // Total and real money are equal, and one payment with code 001 covers the whole
            // amount. Each bill gets a fresh GUID as its remark, so no two top-ups in a run share
            // one.
            var bill = new TopupBillDto
            {
                Order = new TopUpOrderDto { MemID = memId, TotalMoney = money, RealMoney = money, Remark = System.Guid.NewGuid().ToString("N") },
                Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = money } }
            };
            var result = new TopUpOrderService(AppCompany.Context(CompId, ShopId)).TopUp(bill);
            // The failure message carries the service's code and msg.
            Assert.True(result.status == 1, result.code + " " + result.msg);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Reads the level straight from the card after the top-up.
                return conn.ExecuteScalar<string>("SELECT LevelID FROM tbl_member_card WHERE Id = @memId", new { memId });
            }
        }

        [Fact]
        public void A_member_failing_the_next_levels_rule_drops_unless_the_level_below_still_holds()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES (@Id, @Id, 0, @CompId)", new[] { new { Id = "at-lv-1", CompId }, new { Id = "at-lv-2", CompId }, new { Id = "at-lv-3", CompId } });
                // Level 1 moves to level 2 at a total pay of 150 with no drop. Level 2 moves to
                // level 3 at 1000 and lets the level drop. Both rules use IsConditionAnd 1.
                conn.Execute("INSERT INTO tbl_member_level_upgrade (Id, LevelID, UpLevelID, IsTotalPay, TotalPayValue, IsAutoDown, IsConditionAnd, CompID) VALUES (@Id, @Level, @Up, 1, @Pay, @Down, 1, @CompId)", new[]
                {
                    new { Id = "at-lv-up1", Level = "at-lv-1", Up = "at-lv-2", Pay = 150m, Down = 0, CompId },
                    new { Id = "at-lv-up2", Level = "at-lv-2", Up = "at-lv-3", Pay = 1000m, Down = 1, CompId }
                });
                // Both members start at level 2.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-lv-m1', 'AT012', '降级', 'at-lv-2', 0, 0, @CompId), ('at-lv-m2', 'AT013', '保级', 'at-lv-2', 0, 0, @CompId)", new { CompId });
                // at-lv-m1 has a total pay of 50 and at-lv-m2 has 200.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, TotalPay, CompID) VALUES ('at-lv-a1', 'at-lv-m1', 50, @CompId), ('at-lv-a2', 'at-lv-m2', 200, @CompId)", new { CompId });
            }
            try
            {
                // m1 fails the 1000 rule, which allows a drop. Whether or not the 20 counts, 50 or
                // 70 is below level 1's 150, so m1 falls to at-lv-1.
                Assert.Equal("at-lv-1", TopUp("at-lv-m1", 20m));
                // m2 also fails the 1000 rule, but 200 or 220 still meets level 1's 150, so m2
                // keeps at-lv-2.
                Assert.Equal("at-lv-2", TopUp("at-lv-m2", 20m));
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_rule_of_alternative_conditions_lifts_the_member_when_one_holds()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES (@Id, @Id, 0, @CompId)", new[] { new { Id = "at-lv-1", CompId }, new { Id = "at-lv-2", CompId } });
                // A single rule lifts level 1 to 2 on 500 points or a total pay of 1000;
                // IsConditionAnd 0 makes these alternatives.
                conn.Execute("INSERT INTO tbl_member_level_upgrade (Id, LevelID, UpLevelID, IsPoint, PointValue, IsTotalPay, TotalPayValue, IsConditionAnd, CompID) VALUES ('at-lv-up1', 'at-lv-1', 'at-lv-2', 1, 500, 1, 1000, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-lv-m1', 'AT012', '积分多', 'at-lv-1', 0, 0, @CompId), ('at-lv-m2', 'AT013', '积分少', 'at-lv-1', 0, 0, @CompId)", new { CompId });
                // Both members have a total pay of 0. m1 holds 600 points and m2 holds 100.
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, Point, TotalPay, CompID) VALUES ('at-lv-a1', 'at-lv-m1', 600, 0, @CompId), ('at-lv-a2', 'at-lv-m2', 100, 0, @CompId)", new { CompId });
            }
            try
            {
                // m1 meets the points alternative even though its total pay is far below 1000, so
                // m1 is lifted.
                Assert.Equal("at-lv-2", TopUp("at-lv-m1", 20m));
                // m2 meets neither condition and stays at level 1.
                Assert.Equal("at-lv-1", TopUp("at-lv-m2", 20m));
            }
            finally
            {
                Clear();
            }
        }
    }
}

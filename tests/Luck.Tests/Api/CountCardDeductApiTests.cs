/*
 * Tests count-card deductions, and what a used count card blocks or reports, against the business
 * database. Company loads configuration and builds a company context with a signed-in user. Clean
 * deletes the company's rows from every table the actions may write and drops its cached system
 * arguments. Member seeds configuration, a level, a member card and a guest card, each with an
 * account. UsedOnce combines these with a recharge and one deduction; the last two tests share it,
 * and each cleans up in finally.
 */
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Count cards: a time of a goods taken off the member's count card by member id
    /// (SaveDeductFixedCountOrder) and by card number (SaveSpeedCountOrder), each as a "quick
    /// deduction" order listed by GetDeductFixedCountOrderList; the card that runs out first is
    /// used, and a goods the member has no time left of is refused (300046). A use is logged with its
    /// positive count, so its card's recharge is not revoked (300046) and the count goods summary counts it.
    /// </summary>
    public class CountCardDeductApiTests
    {
        private const int CompId = 986107;

        /// <summary>
        /// Adds an OnlineUser carrying the context's UID and the company id, so the actions run
        /// with a user of this company.
        /// </summary>
        internal static ChainWorkContext Company(int compId, string shopId)
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(compId, shopId);
            context.User = new OnlineUser { UID = context.UID, CompID = compId };
            return context;
        }

        internal static void Clean(int compId)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                foreach (var table in new[] { "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_member_count_card", "tbl_member_count_log",
                    "tbl_order_log", "tbl_order_detail", "tbl_order_payment", "tbl_member_point_log", "tbl_goods", "tbl_order_temp", "tbl_reservation_order",
                    "tbl_reservation_item", "tbl_order_oils_detail", "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_recharge_count_log" })
                {
                    // Table names come from the fixed array above, so only the company id is
                    // passed as a parameter.
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @compId", new { compId });
                }
            }
            // The cache key is built from the company id; for 986107 it is api986107:SysArguments.
            LuckCache.CacheInstance.Remove("api" + compId + ":SysArguments");
        }

        /// <summary>A member (card 88001, password-less, level with no discount) and the guest card.</summary>
        internal static void Member(MySqlConnection conn, int compId, string memId, string cardId)
        {
            // Row ids are memId plus a suffix (-cc, -mc, -pc, -lv, -guest, -acc, -gacc), so they
            // follow the member passed in. MoneyPrecision is 2.
            conn.Execute("INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision) VALUES (@id, @compId, 2)", new { id = memId + "-cc", compId });
            conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES (@id, @compId)", new { id = memId + "-mc", compId });
            conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES (@id, @compId, @config)",
                new { id = memId + "-pc", compId, config = "[{\"code\":\"001\",\"name\":\"现金\"},{\"code\":\"002\",\"name\":\"余额\"},{\"code\":\"005\",\"name\":\"扫码\"}]" });
            conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, CompID, IsDelete, PointPercent, DiscountPercent) VALUES (@lv, 'L', @compId, 0, 0, 1)", new { lv = memId + "-lv", compId });
            // Both cards have IsDelete 0, State 0 and PassDate 0. The guest card has the fixed
            // number 0000 and no level.
            conn.Execute(@"INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, CompID, IsDelete, State, PassDate) VALUES (@memId, @cardId, 'M', @lv, @compId, 0, 0, 0),
                (@guest, '0000', '散客', '', @compId, 0, 0, 0)", new { memId, cardId, lv = memId + "-lv", guest = memId + "-guest", compId });
            conn.Execute(@"INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES (@a, @memId, @compId), (@g, @guest, @compId)",
                new { a = memId + "-acc", memId, g = memId + "-gacc", guest = memId + "-guest", compId });
        }

        [Fact]
        public void A_count_is_taken_off_the_card_that_runs_out_first_by_member_id_and_by_card_number()
        {
            var context = Company(CompId, "api-shop-7");
            Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Member(conn, CompId, "cd-mem", "88001");
                    // Two cards for the same goods: cd-late with 5 counts and PassDate 0, and
                    // cd-soon with 1 count and a nonzero PassDate.
                    conn.Execute(@"INSERT INTO tbl_member_count_card (Id, MemID, GoodsID, GoodsName, Number, TotalNum, PassDate, IsLimit, IsDelete, ShopID, CompID) VALUES
                        ('cd-late', 'cd-mem', 'cd-g', '洗车', 5, 5, 0, 1, 0, 'api-shop-7', @CompId),
                        ('cd-soon', 'cd-mem', 'cd-g', '洗车', 1, 1, 29991231, 1, 0, 'api-shop-7', @CompId)", new { CompId });
                }
                // The first deduction looks the member up by id; the second, below, uses card
                // number 88001 of the same member.
                var byId = ApiCall.With(new GeneralInterfaceController(), new { MemID = "cd-mem", GoodsID = "cd-g", APIVersionNumber = 1 }, context).SaveDeductFixedCountOrder(null);
                Assert.True(byId.status == 1, byId.code + " " + byId.msg);
                var byCard = ApiCall.With(new GeneralInterfaceController(), new { CardID = "88001", GoodsID = "cd-g", APIVersionNumber = 1 }, context).SaveSpeedCountOrder(null);
                Assert.True(byCard.status == 1, byCard.code + " " + byCard.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // After two deductions of one each, cd-soon is at 1 − 1 = 0 and cd-late at 5 −
                    // 1 = 4, so each card gave exactly one count.
                    Assert.Equal(0m, conn.ExecuteScalar<decimal>("SELECT Number FROM tbl_member_count_card WHERE Id = 'cd-soon'"));
                    Assert.Equal(4m, conn.ExecuteScalar<decimal>("SELECT Number FROM tbl_member_count_card WHERE Id = 'cd-late'"));
                }
                var list = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = 1, Rows = 10, CardCode = "88001" }, context).GetDeductFixedCountOrderList(null).data);
                // Both deductions are listed under the card number, including the one made by
                // member id.
                Assert.Equal(2, (int)list["total"]);
                Assert.Equal("洗车", (string)list["rows"][0]["GoodsName"]);

                // The member has no count card for cd-other.
                var none = ApiCall.With(new GeneralInterfaceController(), new { MemID = "cd-mem", GoodsID = "cd-other" }, context).SaveDeductFixedCountOrder(null);
                Assert.Equal("300046", none.code);
            }
            finally
            {
                Clean(CompId);
            }
        }

        /// <summary>A count goods recharged 5 times (bill cd-rc-bill) and used once by a quick deduction.</summary>
        private static ChainWorkContext UsedOnce()
        {
            var context = Company(CompId, "api-shop-7");
            Clean(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Member(conn, CompId, "cd-mem", "88001");
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, IsDelete, CompID) VALUES ('cd-g', 'CD1', '洗车', 2, 0, @CompId)", new { CompId });
                // The recharge log and the count card share the bill code cd-rc-bill, which links
                // the card to recharge cd-rc; both start at 5 counts.
                conn.Execute("INSERT INTO tbl_recharge_count_log (Id, BillCode, MemID, TotalNum, RevokeState, ShopID, CompID) VALUES ('cd-rc', 'cd-rc-bill', 'cd-mem', 5, 0, 'api-shop-7', @CompId)", new { CompId });
                conn.Execute(@"INSERT INTO tbl_member_count_card (Id, BillCode, MemID, GoodsID, GoodsName, Number, TotalNum, PassDate, IsLimit, IsDelete, ShopID, CompID) VALUES
                    ('cd-card', 'cd-rc-bill', 'cd-mem', 'cd-g', '洗车', 5, 5, 0, 1, 0, 'api-shop-7', @CompId)", new { CompId });
            }
            // One deduction of cd-g uses the card once.
            var used = ApiCall.With(new GeneralInterfaceController(), new { MemID = "cd-mem", GoodsID = "cd-g", APIVersionNumber = 1 }, context).SaveDeductFixedCountOrder(null);
            Assert.True(used.status == 1, used.code + " " + used.msg);
            return context;
        }

        [Fact]
        public void A_recharge_whose_card_was_used_is_not_revoked()
        {
            // UsedOnce runs inside try, so the Clean in finally also covers a failure while
            // seeding or deducting.
            try
            {
                var context = UsedOnce();
                // Revokes recharge cd-rc, passing its Id as OrderID, with an empty payment code.
                var revoked = ApiCall.With(new GeneralInterfaceController(), new { OrderID = "cd-rc", PaymentCode = "" }, context).RevokeRechargeCountOrder(null);
                Assert.Equal("300046", revoked.code);
            }
            finally
            {
                Clean(CompId);
            }
        }

        [Fact]
        public void The_count_goods_summary_shows_the_use_as_a_positive_count()
        {
            try
            {
                var context = UsedOnce();
                // The summary comes from StatisticalReportController and takes page and rows as
                // strings.
                var page = ApiCall.With(new StatisticalReportController(), new { page = "1", rows = "10" }, context).GetMemberCountGoodsSummaryPage(null);
                Assert.True(page.status == 1, page.code + " " + page.msg);
                // Single picks the one row for goods cd-g and throws if there is none or more than
                // one. The single use must show as 1, not −1.
                Assert.Equal(1m, (decimal)JObject.FromObject(page.data)["rows"].Single(r => (string)r["Id"] == "cd-g")["TotalUseCount"]);
            }
            finally
            {
                Clean(CompId);
            }
        }
    }
}

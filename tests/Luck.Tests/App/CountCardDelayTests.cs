/*
 * Runs MemberCountCardService directly against the GarvetraDbContext database, using a hand-built
 * company context whose user and three connection strings are set. Each test seeds count-card
 * rows, and the first test also seeds a consume config row with GoodsIsSharedBetweenShop 0. Each
 * test then checks the service result and the stored row. Clean deletes the company's count cards
 * and consume config, then removes the cached system arguments under the lower-cased company code,
 * so a sharing setting cached in one test does not carry into the next.
 */
using System.Configuration;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App
{
    /// <summary>
    /// Extending a member's count card (MemberCountCardService.DelayMemberCountCard on luck_test):
    /// the card's expiry becomes the date asked; a card of another member is unknown, and where
    /// goods are not shared between shops only the card's own shop may extend it. A member's card
    /// list (GetMemberCountCardPage) with a state other than 0, 1 or 2 holds that member's cards only.
    /// </summary>
    public class CountCardDelayTests
    {
        private const int CompId = 980331;
        private const string CompCode = "HMCOUNT";

        /// <summary>
        /// xUnit builds a new instance per test, so ProjectTexts runs before each one.
        /// </summary>
        public CountCardDelayTests()
        {
            Stubs.WeixinTests.ProjectTexts();
        }

        private static string Business()
        {
            // If the named connection string is missing from the test configuration, the indexer
            // returns null and reading ConnectionString throws.
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context(string shopId)
        {
            // The read, write and log connections all point at one database, so the rows the test
            // seeds are the ones the service reads and updates.
            return new ChainWorkContext
            {
                CompID = CompId, CompCode = CompCode, ShopID = shopId, UID = "hm-user",
                ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business(),
                User = new OnlineUser { UID = "hm-user", CompID = CompId }
            };
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                conn.Execute("DELETE FROM tbl_member_count_card WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM sys_consume_config WHERE CompID = @CompId", new { CompId });
            }
            // The key is the lower-cased code plus :SysArguments, so for HMCOUNT it is
            // hmcount:SysArguments; it must match the key the service caches under for the removal
            // to take effect.
            LuckCache.CacheInstance.Remove(CompCode.ToLower() + ":SysArguments");
        }

        [Fact]
        public void The_expiry_moves_to_the_date_asked_and_only_the_cards_shop_may_move_it_when_goods_are_not_shared()
        {
            Clean();
            using (var conn = new MySqlConnection(Business()))
            {
                // GoodsIsSharedBetweenShop 0 makes the shop of the card matter, and the card
                // belongs to hm-shop-a.
                conn.Execute("INSERT INTO sys_consume_config (Id, CompID, GoodsIsSharedBetweenShop) VALUES ('hm-cfg', @CompId, 0)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_count_card (Id, MemID, GoodsID, PassDate, ShopID, IsDelete, CompID) VALUES ('hm-cc-1', 'hm-mem', 'hm-g', 20240131, 'hm-shop-a', 0, @CompId)", new { CompId });
            }
            try
            {
                // hm-shop-b asks for a card of hm-shop-a and gets status 0 with the shop message;
                // this runs before the successful call, so the card is still unchanged.
                var other = new MemberCountCardService(Context("hm-shop-b")).DelayMemberCountCard(new DelayMemberCountCardInputDto { MemID = "hm-mem", MemberCountCardID = "hm-cc-1", PassDate = 20241231 });
                Assert.Equal(0, other.status);
                Assert.Equal("当前门店不存在该计次项目", other.msg);

                // The shop is right but the member is not: the card does not belong to hm-other,
                // so it is not found and the code is 009905.
                var unknown = new MemberCountCardService(Context("hm-shop-a")).DelayMemberCountCard(new DelayMemberCountCardInputDto { MemID = "hm-other", MemberCountCardID = "hm-cc-1", PassDate = 20241231 });
                Assert.Equal(0, unknown.status);
                Assert.Equal("009905", unknown.code);

                // Owner and shop both match, so this call moves PassDate, and the stored value is
                // read back to check it.
                var own = new MemberCountCardService(Context("hm-shop-a")).DelayMemberCountCard(new DelayMemberCountCardInputDto { MemID = "hm-mem", MemberCountCardID = "hm-cc-1", PassDate = 20241231 });
                Assert.Equal(1, own.status);
                using (var conn = new MySqlConnection(Business()))
                {
                    Assert.Equal(20241231L, conn.ExecuteScalar<long>("SELECT PassDate FROM tbl_member_count_card WHERE Id = 'hm-cc-1'"));
                }
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_state_other_than_0_1_or_2_lists_only_the_members_own_cards()
        {
            Clean();
            using (var conn = new MySqlConnection(Business()))
            {
                // Two cards of the same company and shop but different members, so a list not
                // filtered by member would give a total of 2.
                conn.Execute("INSERT INTO tbl_member_count_card (Id, MemID, GoodsID, PassDate, ShopID, IsDelete, CompID) VALUES ('hm-cc-1', 'hm-mem', 'hm-g', 0, 'hm-shop-a', 0, @CompId), ('hm-cc-2', 'hm-other', 'hm-g', 0, 'hm-shop-a', 0, @CompId)", new { CompId });
            }
            try
            {
                int total;
                // The final 3 is a state outside 0, 1 and 2; page 1 of 20 must then hold hm-mem's
                // card alone, with total 1.
                var list = new MemberCountCardService(Context("hm-shop-a")).GetMemberCountCardPage(1, 20, "hm-mem", out total, 3);
                Assert.Equal(1, total);
                Assert.Equal("hm-mem", list[0].MemID);
            }
            finally
            {
                Clean();
            }
        }
    }
}

/*
 * Tests of the oil-station discount services against the business database and their caches. The
 * static constructor loads the operation-log texts once before any test runs. Clear deletes the
 * company's levels, discounts and special rules, then removes both services' cached lists, so
 * every test reads from the tables. One test checks that listing discounts creates a default row
 * for each live level. The other checks that Create and Update refuse a second special rule with
 * the same key.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Oils
{
    /// <summary>
    /// The oil station's discounts by member level (OilsDiscountService and
    /// OilsDiscountSpecruleSpecruleService on luck_test and the local Redis).
    /// </summary>
    public class OilsDiscountTests
    {
        /// <summary>
        /// Clear deletes every row of this company in the three tables.
        /// </summary>
        private const int CompId = 980402;
        private const string CompCode = "os-oils-980402";

        static OilsDiscountTests()
        {
            // the texts of the operation logs, as the API loads them from its Lan\ folder
            System.AppDomain.CurrentDomain.SetData(".appPath", System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            // .appPath is set only for the Init call, and finally resets it even if Init throws.
            try
            {
                Luck.Garvetra.Core.I18n.Init();
            }
            finally
            {
                System.AppDomain.CurrentDomain.SetData(".appPath", null);
            }
        }

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context()
        {
            // Besides the company and connect strings, this context carries a shop, main shop and
            // online user.
            return new ChainWorkContext { CompID = CompId, CompCode = CompCode, ShopID = "os-oil-shop", MShopID = "os-oil-shop", UID = "os-oil-user", User = new Luck.Common.Core.OnlineUser { UID = "os-oil-user", CompID = CompId }, ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
        }

        private static void Clear()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                // Table names come only from this fixed list.
                foreach (var table in new[] { "tbl_member_level", "tbl_oils_discount", "tbl_oils_discount_specrule" })
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
            }
            // The cached lists are dropped after the rows are deleted, so a list cached by an
            // earlier run is not served.
            new OilsDiscountService(Context()).RemoveCacheList();
            new OilsDiscountSpecruleSpecruleService(Context()).RemoveCacheList();
        }

        [Fact]
        public void Every_live_member_level_is_listed_with_a_discount_setting_a_new_one_starting_at_zero()
        {
            Clear();
            try
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    // os-level-3 is marked deleted.
                    conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES (@Id, @Name, @Deleted, @CompId)", new[]
                    {
                        new { Id = "os-level-1", Name = "普通会员", Deleted = 0, CompId },
                        new { Id = "os-level-2", Name = "金卡", Deleted = 0, CompId },
                        new { Id = "os-level-3", Name = "停用", Deleted = 1, CompId }
                    });
                    // Only os-level-2 has a discount row: ConsumType 2, ConsumMoney 0.5.
                    conn.Execute("INSERT INTO tbl_oils_discount (Id, LevelID, ConsumType, ConsumMoney, PointType, Point, CompID) VALUES ('os-disc-2', 'os-level-2', 2, 0.5, 1, 3, @CompId)", new { CompId });
                }

                int total;
                var list = new OilsDiscountService(Context()).GetByPaged(1, 10, out total);

                // The total of 2 counts the live levels, leaving out the deleted one.
                Assert.Equal(2, total);
                var plain = list.Single(p => p.LevelID == "os-level-1");
                Assert.Equal("普通会员", plain.LevelName);
                // A level with no discount row is listed with ConsumMoney 0 and ConsumType 1.
                Assert.Equal(0m, plain.ConsumMoney);
                Assert.Equal(1, plain.ConsumType);
                // A level that already has a row keeps its id and values.
                var gold = list.Single(p => p.LevelID == "os-level-2");
                Assert.Equal("os-disc-2", gold.Id);
                Assert.Equal(0.5m, gold.ConsumMoney);
                Assert.Equal(2, gold.ConsumType);
                using (var conn = new MySqlConnection(Business()))
                {
                    // Listing wrote a row for os-level-1 and none for the deleted os-level-3.
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_oils_discount WHERE CompID = @CompId AND LevelID = 'os-level-1'", new { CompId }));
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_oils_discount WHERE CompID = @CompId AND LevelID = 'os-level-3'", new { CompId }));
                }
                // A second listing creates no further rows, so the table still holds 2.
                new OilsDiscountService(Context()).GetByPaged(1, 10, out total);
                using (var conn = new MySqlConnection(Business()))
                {
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_oils_discount WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_shop_level_oil_and_threshold_hold_one_special_rule()
        {
            Clear();
            try
            {
                // A rule is keyed by shop, level, oil, threshold and threshold type.
                var rule = new OilsDiscountSpecruleInputDto { LevelID = "os-level-1", ShopID = "os-oil-shop", OilGoodID = "os-oil-92", ConsumThreshold = 200m, ThresholdType = 1, ConsumType = 1, ConsumMoney = 0.3m };
                Assert.Equal(1, new OilsDiscountSpecruleSpecruleService(Context()).Create(rule).status);

                var again = new OilsDiscountSpecruleSpecruleService(Context()).Create(rule);
                // The identical rule is refused with code 009902.
                Assert.Equal(0, again.status);
                Assert.Equal("009902", again.code);

                // Changing only ThresholdType gives a different key, so the rule is accepted.
                rule.ThresholdType = 2;
                Assert.Equal(1, new OilsDiscountSpecruleSpecruleService(Context()).Create(rule).status);

                var saved = new OilsDiscountSpecruleSpecruleService(Context()).GetAll().Single(p => p.ThresholdType == 1);
                var edit = new OilsDiscountSpecruleInputDto { Id = saved.Id, LevelID = "os-level-1", ShopID = "os-oil-shop", OilGoodID = "os-oil-92", ConsumThreshold = 200m, ThresholdType = 1, ConsumType = 1, ConsumMoney = 0.4m };
                // Updating a rule while keeping its own key is allowed, even though that key
                // matches its own row.
                Assert.Equal(1, new OilsDiscountSpecruleSpecruleService(Context()).Update(edit).status);
                edit.ThresholdType = 2;
                // Switching to type 2 would collide with the other rule, so the update is refused.
                Assert.Equal(0, new OilsDiscountSpecruleSpecruleService(Context()).Update(edit).status);

                // The refused update left the 0.4 set by the accepted one.
                Assert.Equal(0.4m, new OilsDiscountSpecruleSpecruleService(Context()).GetByID(saved.Id).ConsumMoney);
            }
            finally
            {
                Clear();
            }
        }
    }
}

/*
 * Tests, against the MySQL test database, which new price-change rules the rule service accepts or
 * refuses for a shop's oils. Each test first wipes the company's goods and rule rows and both
 * services' cached lists. It then seeds oil goods directly with Dapper and calls the service
 * through a fresh instance per call, all sharing one context for the company and shop. Results are
 * checked from the returned status or code and from the rows left in the rules table. The finally
 * block wipes everything again, so a failed assertion leaves no rows behind for the next run.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Oils
{
    /// <summary>
    /// The oil price-change rules of a shop's oil (OilsPriceChangeRulesService as the oil price
    /// rule save calls it, on luck_test): limited-time prices of one oil may not share a time of
    /// day, a weekday or a scheduled change time; another oil keeps its own rules, and an oil the
    /// shop does not sell gets none (290005). A deleted rule is gone (a second delete: 009905) and
    /// its time is free again.
    /// </summary>
    public class OilsPriceChangeRuleTests
    {
        /// <summary>
        /// Every seeded and deleted row is scoped by this company id. If another test class used
        /// the same id, one class's Clear would wipe the other's rows.
        /// </summary>
        private const int CompId = 982111;
        private const string ShopId = "at-op-shop";

        /// <summary>
        /// Deletes the rows first and then calls each service's RemoveCacheList. Otherwise a later
        /// read could be answered from a list held over from before the delete.
        /// </summary>
        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_oils_goods", "tbl_oils_pricechange_rules");
            var context = ApiCall.Company(CompId, ShopId);
            new OilsGoodsService(context).RemoveCacheList();
            new OilsPriceChangeRulesService(context).RemoveCacheList();
        }

        /// <summary>
        /// Builds a rule for the test shop, always at a special price of 6.5. The tests use it in
        /// three shapes: rulesType 1 with timeType 1 takes a start and end, timeType 2 takes a
        /// comma-separated day list, and rulesType 2 takes a single change moment in at.
        /// </summary>
        private static OilsPriceChangeRulesInfoDto Rule(string oil, int rulesType, int timeType, long start = 0, long end = 0, string days = null, long at = 0)
        {
            return new OilsPriceChangeRulesInfoDto { ShopID = ShopId, OilGoodID = oil, RulesType = rulesType, TimeType = timeType, StartTime = start, EndTime = end, WeekOrMonth = days, PriceChangeTime = at, OilsSpecial = 6.5m };
        }

        [Fact]
        public void Limited_time_prices_of_one_oil_do_not_overlap_and_an_unsold_oil_gets_none()
        {
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Only oil-92 and oil-95 are seeded as goods of the shop. oil-98 is left out,
                // which the unsold-oil case below relies on.
                conn.Execute("INSERT INTO tbl_oils_goods (Id, ShopID, OilGoodID, UnitPrice, State, CompID) VALUES (@Id, @ShopId, @Oil, 7, 1, @CompId)", new[]
                {
                    new { Id = "at-op-g92", ShopId, Oil = "oil-92", CompId },
                    new { Id = "at-op-g95", ShopId, Oil = "oil-95", CompId }
                });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // 1000-1200 is stored, and 1100-1300 shares 1100-1200 with it, so it is refused
                // with 290002.
                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 1, 1, 1000, 1200)).status);
                Assert.Equal("290002", new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 1, 1, 1100, 1300)).code);
                // 1201-1300 starts one past the stored end of 1200 and is accepted, so ranges that
                // share no value do not clash.
                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 1, 1, 1201, 1300)).status);
                // The same 1100-1300 that oil-92 refused is accepted for oil-95, because overlap
                // is only checked against the same oil's rules.
                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-95", 1, 1, 1100, 1300)).status);

                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 1, 2, days: "1,3")).status);
                // Days 1,3 are stored; 3,5 shares day 3 and is refused, even though day 5 is new.
                Assert.Equal("290002", new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 1, 2, days: "3,5")).code);

                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 2, 0, at: 20300101080000)).status);
                // A scheduled change at exactly the same moment as a stored one is refused.
                Assert.Equal("290002", new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 2, 0, at: 20300101080000)).code);

                // oil-98 has no goods row for the shop, so its rule is refused with 290005 even
                // though it has nothing to overlap.
                Assert.Equal("290005", new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-98", 1, 1, 1000, 1200)).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Rows are reduced to oil:rulesType:timeType and sorted, so insert order does
                    // not matter. The two oil-92:1:1 entries are 1000-1200 and 1201-1300, and none
                    // of the refused rules left a row.
                    var rules = conn.Query<string>("SELECT CONCAT(OilGoodID, ':', RulesType, ':', TimeType) FROM tbl_oils_pricechange_rules WHERE CompID = @CompId ORDER BY 1", new { CompId }).ToArray();
                    Assert.Equal(new[] { "oil-92:1:1", "oil-92:1:1", "oil-92:1:2", "oil-92:2:0", "oil-95:1:1" }, rules);
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_deleted_rule_is_gone_and_its_time_free_again()
        {
            Clear();
            // Only oil-92 is needed here, because every call below uses that oil.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("INSERT INTO tbl_oils_goods (Id, ShopID, OilGoodID, UnitPrice, State, CompID) VALUES ('at-op-g92', @ShopId, 'oil-92', 7, 1, @CompId)", new { ShopId, CompId });
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 2, 0, at: 20300101080000)).status);
                long id;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    id = conn.ExecuteScalar<long>("SELECT Id FROM tbl_oils_pricechange_rules WHERE CompID = @CompId", new { CompId });
                Assert.Equal(1, new OilsPriceChangeRulesService(context).DeleteOilsPriceChangeRulesInfo(id).status);
                // A second delete of the same id finds nothing and answers 009905 instead of
                // succeeding again.
                Assert.Equal("009905", new OilsPriceChangeRulesService(context).DeleteOilsPriceChangeRulesInfo(id).code);
                Assert.Null(new OilsPriceChangeRulesService(context).FindOilsPriceChangeRulesInfo(id).Id);
                // Recreating the identical scheduled moment now succeeds, so the deleted rule no
                // longer blocks its time.
                Assert.Equal(1, new OilsPriceChangeRulesService(context).CreateOilsPriceChangeRulesInfo(Rule("oil-92", 2, 0, at: 20300101080000)).status);
            }
            finally
            {
                Clear();
            }
        }
    }
}

/*
 * Four tests seed orders and member cards for one company with CountCardDeductApiTests' helpers.
 * They then call report actions of GeneralInterfaceController and StatisticalReportController and
 * compare the answers with sums worked from the seeded rows. Each test runs Clean before seeding
 * and in finally. Order times are literal yyyyMMddHHmmss numbers, while card times are set
 * relative to now through ToLongValue.
 */
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Dashboards (GeneralInterfaceController): GetCustomerConsumeAnalysisData splits the settled sales of the
    /// day asked (the whole day, to 23:59:59) between members and walk-ins, with their averages;
    /// revoked, unsettled and later sales stay out; GetMemberAnalysisData of the orders' shop counts
    /// the members' ones. GetMemberStatisticsByShopByDate
    /// without a shop gets 990003; of a shop it counts a card opened there ten days ago among the month's new ones,
    /// and one opened three days ago among the five days' new ones; a deleted card is not counted.
    /// StatisticalReportController.GetPCMemSexAnalysisData takes a member's return off the sale and leaves a revoked sale out.
    /// </summary>
    public class ConsumeAnalysisApiTests
    {
        private const int CompId = 981322;

        [Fact]
        public void Member_and_walk_in_sales_are_summed_and_averaged_per_day()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-22");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    CountCardDeductApiTests.Member(conn, CompId, "api22-mem", "22001");
                    // The statement runs once per object below; Rest fills IsResting and Revoked
                    // fills RevokeState.
                    const string insert = "INSERT INTO tbl_order_log (Id, BillCode, MemID, ShopID, DiscountMoney, Profit, IsResting, RevokeState, Status, OrderType, CreateTime, CompID) VALUES (@Id, @Id, @Mem, 'api-shop-22', @Money, @Profit, @Rest, @Revoked, 1, 1, @Time, @CompId)";
                    // o1 and o2 are member sales on 2024-01-06, and o3 is under a MemID that
                    // Member gives no card. o4 is revoked, o5 has IsResting 0, and o6 falls one
                    // second into 2024-01-07, so these three stay out.
                    conn.Execute(insert, new[]
                    {
                        new { Id = "api22-o1", Mem = "api22-mem", Money = 100m, Profit = 40m, Rest = 1, Revoked = 0, Time = 20240106000000L, CompId },
                        new { Id = "api22-o2", Mem = "api22-mem", Money = 60m, Profit = 20m, Rest = 1, Revoked = 0, Time = 20240106235000L, CompId },
                        new { Id = "api22-o3", Mem = "api22-mem-guest", Money = 30m, Profit = 10m, Rest = 1, Revoked = 0, Time = 20240106120000L, CompId },
                        new { Id = "api22-o4", Mem = "api22-mem-guest", Money = 500m, Profit = 1m, Rest = 1, Revoked = 1, Time = 20240106120000L, CompId },
                        new { Id = "api22-o5", Mem = "api22-mem", Money = 700m, Profit = 1m, Rest = 0, Revoked = 0, Time = 20240106120000L, CompId },
                        new { Id = "api22-o6", Mem = "api22-mem", Money = 900m, Profit = 1m, Rest = 1, Revoked = 0, Time = 20240107000001L, CompId }
                    });
                }
                var data = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { sDate = "2024-01-06", eDate = "2024-01-06" }, context).GetCustomerConsumeAnalysisData(null).data);
                Assert.Equal(160m, (decimal)data["MemConsumeTotalAmount"]);
                Assert.Equal(2, (int)data["MemConsumeCount"]);
                // Members have 100 + 60 = 160 over 2 sales, yet the average is 160, not 80, so it
                // is taken per day of the range, and the range holds one day.
                Assert.Equal(160m, (decimal)data["MemConsumeAvgAmount"]);
                // Profit is 40 + 20 = 60 over the same single day.
                Assert.Equal(60m, (decimal)data["MemProfitAvgAmount"]);
                // Walk-ins have only o3: 30 from one sale.
                Assert.Equal(30m, (decimal)data["ConsumeTotalAmount"]);
                Assert.Equal(1, (int)data["ConsumeCount"]);
                Assert.Equal(30m, (decimal)data["ConsumeAvgAmount"]);
                // The end time 23:59:59 takes in o2 at 23:50:00, so o1 and o2 give 2 orders and
                // 160.
                var members = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { ShopID = "api-shop-22", sTime = "2024-01-06", eTime = "2024-01-06 23:59:59" }, context).GetMemberAnalysisData(null).data)["data"]["data"];
                Assert.Equal(2, (int)members["totalCount"]);
                Assert.Equal(160m, (decimal)members["totalMoney"]);

                // A body with no shop answers code 990003 instead of data.
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { }, context).GetMemberStatisticsByShopByDate(null).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("UPDATE tbl_member_card SET ShopID='api-shop-22', CreateTime=@Time WHERE Id='api22-mem'", new { Time = System.DateTime.Now.AddDays(-10).ToLongValue() });
                var cards = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { ShopId = "api-shop-22" }, context).GetMemberStatisticsByShopByDate(null).data);
                Assert.Equal(1, (int)cards["MemCount"]);
                Assert.Equal(1, (int)cards["MemCountMonth"]);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        [Fact]
        public void The_sex_analysis_nets_a_return_against_the_sale_and_leaves_a_revoked_sale_out()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-22");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    CountCardDeductApiTests.Member(conn, CompId, "api22-mem", "22001");
                    // All three orders share one time: s1 is a sale of 100 with profit 40, r1
                    // (OrderType 3) is a return of 30 with profit 10, and s2 is a revoked sale of
                    // 500.
                    conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, MemID, ShopID, DiscountMoney, Profit, IsResting, RevokeState, Status, OrderType, CreateTime, CompID) VALUES (@Id, @Id, 'api22-mem', 'api-shop-22', @Money, @Profit, 1, @Revoked, 4, @Type, 20240106120000, @CompId)", new[]
                    {
                        new { Id = "api22-s1", Money = 100m, Profit = 40m, Revoked = 0, Type = 1, CompId },
                        new { Id = "api22-r1", Money = 30m, Profit = 10m, Revoked = 0, Type = 3, CompId },
                        new { Id = "api22-s2", Money = 500m, Profit = 90m, Revoked = 1, Type = 1, CompId }
                    });
                }
                var data = JObject.FromObject(ApiCall.With(new StatisticalReportController(), new { sDate = "2024-01-06", eDate = "2024-01-06 23:59:59" }, context).GetPCMemSexAnalysisData(null).data);
                // 100 − 30 = 70; s2's 500 is left out.
                Assert.Equal(70m, (decimal)data["FemaleConsumeTotalAmount"]);
                // 40 − 10 = 30.
                Assert.Equal(30m, (decimal)data["FemaleProfitAvgAmount"]);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        [Fact]
        public void A_card_opened_three_days_ago_counts_among_the_five_days_new_ones()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-22");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    CountCardDeductApiTests.Member(conn, CompId, "api22-mem", "22001");
                    // The card is dated three days back, inside the five days MemCountFive covers.
                    conn.Execute("UPDATE tbl_member_card SET ShopID='api-shop-22', CreateTime=@Time WHERE Id='api22-mem'", new { Time = System.DateTime.Now.AddDays(-3).ToLongValue() });
                }
                var cards = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { ShopId = "api-shop-22" }, context).GetMemberStatisticsByShopByDate(null).data);
                Assert.Equal(1, (int)cards["MemCountFive"]);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        [Fact]
        public void A_deleted_card_is_not_counted_among_the_shops_members()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-22");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    CountCardDeductApiTests.Member(conn, CompId, "api22-mem", "22001");
                    // A second card in the same shop with the same date, but with IsDelete 1.
                    conn.Execute("UPDATE tbl_member_card SET ShopID='api-shop-22', CreateTime=@Time WHERE Id='api22-mem'; INSERT INTO tbl_member_card (Id, CardID, CardName, ShopID, IsDelete, CreateTime, CompID) VALUES ('api22-gone', '22002', 'G', 'api-shop-22', 1, @Time, @CompId)", new { Time = System.DateTime.Now.AddDays(-10).ToLongValue(), CompId });
                }
                var cards = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { ShopId = "api-shop-22" }, context).GetMemberStatisticsByShopByDate(null).data);
                // Both counts stay at 1: the deleted card adds nothing.
                Assert.Equal(1, (int)cards["MemCount"]);
                Assert.Equal(1, (int)cards["MemCountMonth"]);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }
    }
}

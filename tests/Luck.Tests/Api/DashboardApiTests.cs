/*
 * Checks the sales board totals, reusing the Company, Clean, Member and Goods helpers of
 * GiftRedeemApiTests. One sale order is written directly with the current time, and one gift is
 * redeemed through RedeemGift, both in the same shop. The board is then asked for today only and
 * must count the sale but not the redemption.
 */
using System;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Dashboards: the sales board of a period (GetAppReportIndexDailyStatementStatisticsData)
    /// counts the settled sales and their amount; a gift redeemed for points in the same period is
    /// no sale. A call without its period is refused (009901).
    /// </summary>
    public class DashboardApiTests
    {
        private const int CompId = 981722;
        private const string ShopId = "api-shop-22";

        [Fact]
        public void The_sales_board_counts_the_periods_sales_and_not_its_redemptions()
        {
            var context = GiftRedeemApiTests.Company(CompId, ShopId);
            // MShopID is set to the same shop as the seeded rows.
            context.MShopID = ShopId;
            GiftRedeemApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    GiftRedeemApiTests.Member(conn, CompId, "rsd-mem", 50m);
                    GiftRedeemApiTests.Goods(conn, CompId, ShopId, "rsd-pen", 2, 5m, 10m, 0m);
                    // TotalMoney is 60 and DiscountMoney 50. CreateTime is now, so the order falls
                    // inside today's period.
                    conn.Execute(@"INSERT INTO tbl_order_log (Id, BillCode, OrderType, MemID, TotalMoney, DiscountMoney, IsResting, ShopID, CreateTime, CompID)
                        VALUES ('rsd-sale', 'XF1', 2, 'rsd-mem', 60, 50, 1, @ShopId, @Now, @CompId)", new { ShopId, Now = DateTime.Now.ToLongValue(), CompId });
                }
                var redeemed = ApiCall.With(new GeneralInterfaceController(), new { Order = new { MemID = "rsd-mem" }, Details = new[] { new { GoodsID = "rsd-pen", Number = 1 } } }, context).RedeemGift(null);
                Assert.True(redeemed.status == 1, redeemed.code + " " + redeemed.msg);

                var today = DateTime.Now.ToString("yyyy-MM-dd");
                // Start and end are the same day, so the period covers today only.
                var board = ApiCall.With(new GeneralInterfaceController(), new { StartTime = today, EndTime = today }, context).GetAppReportIndexDailyStatementStatisticsData(null);
                Assert.True(board.status == 1, board.code + " " + board.msg);
                var data = JObject.FromObject(board.data);
                Assert.Equal(1, (int)data["ConsumeCount"]);
                // The board reports 50, which is the sale's DiscountMoney, not its TotalMoney of
                // 60.
                Assert.Equal(50m, (decimal)data["ConsumeTotalAmount"]);

                // EndTime is left out of the period.
                Assert.Equal("009901", ApiCall.With(new GeneralInterfaceController(), new { StartTime = today }, context).GetAppReportIndexDailyStatementStatisticsData(null).code);
            }
            finally
            {
                GiftRedeemApiTests.Clean(CompId);
            }
        }
    }
}

/*
 * One test seeds a company with two shops, three goods and four orders. It then reads
 * GetShopIDList and GetGrossProfitSummaryDataPage and checks their figures against sums of the
 * seeded rows. Clear runs before seeding and in finally. Each order other than o422-1 is set apart
 * by one thing: an old time, RevokeState 1 or the second shop. So each assertion shows what the
 * reports leave out.
 */
using System;
using System.Linq;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Dashboards: the boss assistant's goods page (GetShopIDList) ranks the goods sold in
    /// the last 7 days by quantity, a page at a time, with a total row when asked, beside the
    /// shop's income of today, the week and the month; an order outside the period, a
    /// revoked one and a gift stay out; the gross profit of the shop asked (GetGrossProfitSummaryDataPage)
    /// is that shop's row with the takings of those goods, and of every shop each shop's own takings
    /// of a goods sold in both.
    /// </summary>
    public class BossDashboardApiTests
    {
        private const int CompId = 981422;
        private const string ShopId = "api-shop-422";

        private static void Clear(MySqlConnection conn)
        {
            // Deletes the company's rows from every table the test writes.
            conn.Execute(@"DELETE FROM tbl_order_log WHERE CompID=@CompId; DELETE FROM tbl_order_detail WHERE CompID=@CompId; DELETE FROM tbl_order_payment WHERE CompID=@CompId; DELETE FROM tbl_goods WHERE CompID=@CompId;
                DELETE FROM sys_payment_config WHERE CompID=@CompId; DELETE FROM sys_consume_config WHERE CompID=@CompId; DELETE FROM sys_member_config WHERE CompID=@CompId; DELETE FROM tbl_member_card WHERE CompID=@CompId; DELETE FROM tbl_shop WHERE CompID=@CompId", new { CompId });
            // The cached SysArguments of the company go too, so a later read can't return values
            // taken from deleted rows.
            LuckCache.CacheInstance.Remove("api" + CompId + ":SysArguments");
        }

        [Fact]
        public void The_goods_sold_this_week_are_ranked_by_quantity()
        {
            ConfigureManager.Init();
            // old is 30 days back, outside the 7-day ranking window.
            long now = DateTime.Now.ToLongValue(), old = DateTime.Now.AddDays(-30).ToLongValue();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // the company's settings, payment types and walk-in card, as its initialisation writes them
                conn.Execute(@"INSERT INTO tbl_member_card (Id, CardID, CardName, CompID) VALUES ('api422-walkin', '0000', '散客', @CompId);
                    INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision) VALUES ('api422', @CompId, 2); INSERT INTO sys_member_config (Id, CompID) VALUES ('api422', @CompId);
                    INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('api422', @CompId, '[{""code"":""001"",""name"":""现金"",""sort"":1}]');
                    INSERT INTO tbl_shop (Id, ShopName, CompID, CreateTime) VALUES (@ShopId, 'Shop422', @CompId, 1), ('api-shop-422b', 'Shop422b', @CompId, 2)", new { CompId, ShopId });
                // Gift has IsGift 1, so its line of 5 stays out of the ranking and the total row.
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, NameCode, GoodsType, IsGift, CompID) VALUES ('g422a', 'A1', 'Tea', 'tea', 1, 0, @CompId), ('g422b', 'B1', 'Cake', 'cake', 1, 0, @CompId), ('g422c', 'C1', 'Gift', 'gift', 1, 1, @CompId)", new { CompId });
                conn.Execute(@"INSERT INTO tbl_order_log (Id, BillCode, OrderType, TotalMoney, DiscountMoney, IsResting, Status, RevokeState, ShopID, CreateTime, CompID) VALUES
                    ('o422-1', 'XF1', 2, 30, 30, 1, 4, 0, @ShopId, @now, @CompId), ('o422-2', 'XF2', 2, 9, 9, 1, 4, 0, @ShopId, @old, @CompId), ('o422-3', 'XF3', 2, 9, 9, 1, 4, 1, @ShopId, @now, @CompId), ('o422-4', 'XF4', 2, 10, 10, 1, 4, 0, 'api-shop-422b', @now, @CompId)", new { CompId, ShopId, now, old });
                // o422-1 sells Tea 1 for 10, Cake 2 for 16 and Gift 5 for 0; every other line
                // belongs to an order the ranking leaves out.
                conn.Execute(@"INSERT INTO tbl_order_detail (Id, OrderID, GoodsID, GoodsCode, GoodsName, GoodsType, Number, RefundableQty, TotalMoney, CompID, CreateTime) VALUES
                    ('d422-1', 'o422-1', 'g422a', 'A1', 'Tea', 1, 1, 1, 10, @CompId, @now), ('d422-2', 'o422-1', 'g422b', 'B1', 'Cake', 1, 2, 2, 16, @CompId, @now),
                    ('d422-3', 'o422-1', 'g422c', 'C1', 'Gift', 1, 5, 5, 0, @CompId, @now), ('d422-4', 'o422-2', 'g422a', 'A1', 'Tea', 1, 9, 9, 90, @CompId, @old),
                    ('d422-5', 'o422-3', 'g422a', 'A1', 'Tea', 1, 9, 9, 90, @CompId, @now), ('d422-6', 'o422-4', 'g422a', 'A1', 'Tea', 1, 1, 1, 10, @CompId, @now)", new { CompId, now, old });
                // Only o422-1 has a payment, 30 under code 001; this is the income read for the
                // day, the week and the month.
                conn.Execute("INSERT INTO tbl_order_payment (Id, OrderID, PaymentCode, PayAmount, ShopID, CreateTime, CompID) VALUES ('p422-1', 'o422-1', '001', 30, @ShopId, @now, @CompId)", new { CompId, ShopId, now });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                var reply = ApiCall.With(new GeneralInterfaceController(), new { ShopID = ShopId, page = "1", rows = "10", SortId = "0", Sum = "1" }, context).GetShopIDList(null);
                Assert.Equal(1, reply.status);
                var data = JObject.FromObject(reply.data);
                // RecordCount counts ranked goods, Cake and Tea, and not the total row.
                Assert.Equal(2, (int)data["RecordCount"]);
                var list = data["list"].ToList();
                // Cake (2) ranks above Tea (1); the total row has no GoodsName.
                Assert.Equal(new[] { "Cake", "Tea", null }, list.Select(p => (string)p["GoodsName"]));
                Assert.Equal("合计", (string)list[2]["GoodsCode"]);
                // In the total row, SalesNum is 2 + 1 = 3 and ConsumeAmount is 16 + 10 = 26.
                Assert.Equal(3m, (decimal)list[2]["SalesNum"]);
                Assert.Equal(26m, (decimal)list[2]["ConsumeAmount"]);
                Assert.Equal(new[] { 30m, 30m, 30m }, new[] { (decimal)data["CurrentDayIncome"], (decimal)data["SevenDayIncome"], (decimal)data["CurrentMonthIncome"] });

                // With shopId, the list holds only that shop's row: its takings are 16 + 10 = 26.
                var profit = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { shopId = ShopId }, context).GetGrossProfitSummaryDataPage(null).data);
                Assert.Equal("26", (string)Assert.Single(profit["data"]["list"])["sumDiscountPrice"]);
                var shops = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGrossProfitSummaryDataPage(null).data)["data"]["list"];
                // Without shopId, each shop has its own row: Shop422 has 26, and Shop422b has 10
                // from its single Tea line, though Tea sold in both shops.
                Assert.Equal(new[] { "26", "10" }, shops.Select(p => (string)p["sumDiscountPrice"]));
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }
    }
}

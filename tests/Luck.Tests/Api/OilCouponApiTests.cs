/*
 * Builds an oil station across two databases: the server's oil class and oil in the
 * NakemanageDbContext database, and the company's class, the shop's oil, a gun, a coupon
 * definition and one or two issued coupons in the business database. The first fact takes one
 * coupon through listing, amount calculation and a paid sale, then checks that the issued coupon's
 * remaining Quota is zero. The second fact checks that two coupons whose quotas together exceed
 * the order total are capped at that total. Both facts run Clean before seeding and again in
 * finally. Clean also removes the company's cached coupon list, so a list cached by an earlier run
 * is not reused.
 */
using System;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The oil station: the oil coupon a member holds (category 6, listed by
    /// GetMemOilsConpon) is taken off the fill by CalculateOilsConponAmount and used by OilsConsume.
    /// Two such coupons on a fill without lines take off no more than the fill.
    /// </summary>
    public class OilCouponApiTests
    {
        /// <summary>
        /// Both facts use this id and the same fixed coupon ids, so each depends on Clean having
        /// removed the other's rows first.
        /// </summary>
        private const int CompId = 987317;
        private const string Shop = "api-shop-987317";

        private static void Clean()
        {
            CountCardDeductApiTests.Clean(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"DELETE FROM tbl_oils_class WHERE CompID=@CompId; DELETE FROM tbl_oils_goods WHERE CompID=@CompId; DELETE FROM tbl_oils_gun WHERE CompID=@CompId;
                    DELETE FROM tbl_conpon WHERE CompID=@CompId; DELETE FROM tbl_conpon_send_log WHERE CompID=@CompId", new { CompId });
            // The server-level oil tables are not scoped by company, so only the exact ids this
            // class inserts are deleted.
            using (var conn = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                conn.Execute("DELETE FROM sys_oils_class WHERE Id=987317; DELETE FROM sys_oils_goods WHERE Id=987392");
            LuckCache.CacheInstance.Remove("api" + CompId + ":ConponInfo:All");
        }

        [Fact]
        public void A_members_oil_coupon_is_listed_and_taken_off_the_fill()
        {
            var context = CountCardDeductApiTests.Company(CompId, Shop);
            Clean();
            // A yyyyMMdd number for the day of the run, used as both StartTime and EndTime of the
            // issued coupon, whatever day the test runs on.
            var today = long.Parse(DateTime.Now.ToString("yyyyMMdd"));
            using (var conn = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                conn.Execute("INSERT INTO sys_oils_class (Id, ClassName, IsDelete) VALUES ('987317', '汽油', 0); INSERT INTO sys_oils_goods (Id, OilsName, ClassID, IsDelete) VALUES ('987392', '95#', '987317', 0)");
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                CountCardDeductApiTests.Member(conn, CompId, "oc-mem", "17301");
                // Worked numbers: the issued coupon row carries Quota 5 and the fill below is 10
                // litres at a unit price of 8, a total of 80, so the expected deduction is 5.
                conn.Execute(@"INSERT INTO tbl_oils_class (Id, ClassID, LimitLevelWay, CompID) VALUES ('oc-cc', '987317', 1, @CompId);
                    INSERT INTO tbl_oils_goods (Id, ShopID, OilGoodID, ClassID, UnitPrice, Unit, PurchasePrice, State, CompID) VALUES ('oc-og', @Shop, '987392', '987317', 8, '升', 6, 1, @CompId);
                    INSERT INTO tbl_oils_gun (Id, OilsGunNumber, OilGoodID, State, ShopID, CompID) VALUES ('oc-gun', '5号枪', '987392', 1, @Shop, @CompId);
                    INSERT INTO tbl_conpon (Id, Title, Category, Quota, UseType, WithUseAmount, DiscountWay, DiscountValue, DiscountStartValue, DiscountEndValue, ValidType, ValidStartTime, ValidEndTime, ValidDays,
                        ReceiveMode, ReceiveCost, IsLimitReceiveTotal, LimitReceiveTotal, IsLimitUse, LimitUseDays, LimitUseCount, IsLimitReceive, LimitReceiveDays, LimitReceiveCount, LimitGoodsWay,
                        LimitShopWay, LimitDateTimeWay, LimitMemLevelWay, IsAllowManyTimesUse, IsAllowWechatShow, SendCount, UsedCount, IsNeedUpdate, IsTransfer, ExchangeType, BillType, IsDelete, CreateTime, CompID, ShopID)
                        VALUES ('987317001', '油券', 6, 100, 1, 50, 1, 5, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 1, 0, 0, 100, 0, 0, 0, 0, 0, 0, 0, @CompId, @Shop);
                    INSERT INTO tbl_conpon_send_log (Id, ConponCode, ConponID, Category, MemID, State, StartTime, EndTime, SendTime, UseTime, ShopID, GetConpunWay, IsCardTicket, Quota, OriginalQuota, IsTransferred, CreateTime, CompID, OutDate)
                        VALUES ('987317002', 'OC9873170', '987317001', 6, 'oc-mem', 0, @today, @today, 0, 0, @Shop, 0, 0, 5, 5, 0, 0, @CompId, 0);", new { CompId, Shop, today });
            }
            try
            {
                // Assert.Single fails if the issued category-6 coupon is missing or listed twice;
                // its Id is the send-log row's id, not the coupon definition's.
                var held = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { MemID = "oc-mem" }, context).GetMemOilsConpon(null).data);
                Assert.Equal("987317002", (string)Assert.Single(held)["Id"]);
                var fill = new
                {
                    Order = new { MemID = "oc-mem", TotalMoney = 80, DiscountMoney = 80 },
                    Details = new[] { new { GoodsID = "987392", Number = 10, TotalMoney = 80, OilGunID = "oc-gun" } },
                    Conpons = new[] { new { ConponSendId = "987317002", ConponCode = "OC9873170" } }
                };
                // The request sends only the coupon's send id and code, with no amount, so the 5
                // in the response must come from the stored coupon.
                var taken = ApiCall.With(new GeneralInterfaceController(), fill, context).CalculateOilsConponAmount(null);
                Assert.True(taken.status == 1, taken.code + " " + taken.msg);
                Assert.Equal(5m, (decimal)JObject.FromObject(taken.data)["Order"]["CouponAmount"]);

                // The payment body repeats the 5 on the order, the detail line and the coupon, and
                // pays the rest in cash: 80 - 5 = 75.
                var paid = new
                {
                    Order = new { MemID = "oc-mem", TotalMoney = 80, DiscountMoney = 80, CouponAmount = 5 },
                    Details = new[] { new { GoodsID = "987392", GoodsName = "95#", Number = 10, TotalMoney = 80, DiscountPrice = 8, OilGunID = "oc-gun", OilGunNum = "5号枪", CouponAmount = 5 } },
                    Conpons = new[] { new { ConponSendId = "987317002", ConponCode = "OC9873170", CouponAmount = 5 } },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 75 } }
                };
                var sold = ApiCall.With(new GeneralInterfaceController(), paid, context).OilsConsume(null);
                Assert.True(sold.status == 1, sold.code + " " + sold.msg);
                // A Quota of 0 after the sale means the coupon's full 5 was used up by
                // OilsConsume.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(0m, conn.ExecuteScalar<decimal>("SELECT Quota FROM tbl_conpon_send_log WHERE Id='987317002'"));
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void Two_oil_coupons_on_a_fill_without_lines_take_off_no_more_than_the_fill()
        {
            var context = CountCardDeductApiTests.Company(CompId, Shop);
            Clean();
            // Same day-based validity as in the first fact; this fact seeds no server-level oil
            // rows and sends no detail lines.
            var today = long.Parse(DateTime.Now.ToString("yyyyMMdd"));
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                CountCardDeductApiTests.Member(conn, CompId, "oc-mem", "17301");
                // Sets IsAllowUseManyOilConpon on the company's consume config so the request may
                // carry two oil coupons, then issues two coupons with Quota 50 each.
                conn.Execute(@"UPDATE sys_consume_config SET IsAllowUseManyOilConpon=1 WHERE CompID=@CompId;
                    INSERT INTO tbl_conpon (Id, Title, Category, Quota, UseType, LimitGoodsWay, LimitShopWay, LimitDateTimeWay, IsLimitUse, IsDelete, CompID, ShopID) VALUES ('987317001', '油券', 6, 100, 1, 1, 1, 0, 0, 0, @CompId, @Shop);
                    INSERT INTO tbl_conpon_send_log (Id, ConponCode, ConponID, Category, MemID, State, StartTime, EndTime, ShopID, Quota, OriginalQuota, IsTransferred, CompID) VALUES
                        ('987317002', 'OC9873170', '987317001', 6, 'oc-mem', 0, @today, @today, @Shop, 50, 50, 0, @CompId), ('987317003', 'OC9873171', '987317001', 6, 'oc-mem', 0, @today, @today, @Shop, 50, 50, 0, @CompId);", new { CompId, Shop, today });
            }
            try
            {
                // Worked example: two quotas of 50 add up to 100 against an order total of 80 with
                // no Details, so the expected CouponAmount is 80, not 100.
                var fill = new
                {
                    Order = new { MemID = "oc-mem", TotalMoney = 80, DiscountMoney = 80 },
                    Conpons = new[] { new { ConponSendId = "987317002", ConponCode = "OC9873170" }, new { ConponSendId = "987317003", ConponCode = "OC9873171" } }
                };
                var taken = ApiCall.With(new GeneralInterfaceController(), fill, context).CalculateOilsConponAmount(null);
                Assert.True(taken.status == 1, taken.code + " " + taken.msg);
                Assert.Equal(80m, (decimal)JObject.FromObject(taken.data)["Order"]["CouponAmount"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

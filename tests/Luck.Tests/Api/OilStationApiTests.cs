/*
 * Seeds a server-level oil class and oil in the management database, then the company's class, the
 * shop's oil with a unit price and a gun in the business database, and drives
 * GeneralInterfaceController the way a till would: list the classes, list the guns, sell a fill,
 * then send two malformed requests. The sale is checked through the stored order and oil-detail
 * rows rather than through the response alone. The second fact seeds a walk-in card with a level
 * and an oil discount for that level, clears three service caches, and asks for a discount with
 * only the oil id.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The oil station (GeneralInterfaceController): the company's oil class (named from the server's oil
    /// classes) and the shop's gun with its oil's price are listed by GetOilsClass and
    /// GetOilsGunList, and a walk-in's fill is sold by OilsConsume (through the member consume
    /// limit), its oil detail naming the gun and the class; a fill without lines gets 300049 and a coupon calculation
    /// without coupons 300102. GetOilsDiscount without a level gives the walk-in (guest card) level's discount.
    /// </summary>
    public class OilStationApiTests
    {
        /// <summary>
        /// Both facts share this id, the shop and the api17-og row id, and each runs Clean before
        /// seeding and in finally.
        /// </summary>
        private const int CompId = 981317;
        private const string Shop = "api-shop-17";

        private static void Clean()
        {
            CountCardDeductApiTests.Clean(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_oils_class WHERE CompID=@CompId; DELETE FROM tbl_oils_goods WHERE CompID=@CompId; DELETE FROM tbl_oils_gun WHERE CompID=@CompId; DELETE FROM tbl_oils_discount WHERE CompID=@CompId", new { CompId });
            // These server-level tables have no company column in the deletes, so only the two ids
            // this class inserts are removed.
            using (var conn = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                conn.Execute("DELETE FROM sys_oils_class WHERE Id=981701; DELETE FROM sys_oils_goods WHERE Id=981792");
        }

        [Fact]
        public void A_walk_in_fills_up_at_a_listed_gun_at_the_oils_price()
        {
            var context = CountCardDeductApiTests.Company(CompId, Shop);
            Clean();
            using (var conn = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                conn.Execute("INSERT INTO sys_oils_class (Id, ClassName, IsDelete) VALUES ('981701', '汽油', 0); INSERT INTO sys_oils_goods (Id, OilsName, ClassID, IsDelete) VALUES ('981792', '92#', '981701', 0)");
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                CountCardDeductApiTests.Member(conn, CompId, "api17-mem", "17001");
                conn.Execute(@"INSERT INTO tbl_oils_class (Id, ClassID, LimitLevelWay, CompID) VALUES ('api17-cc', '981701', 1, @CompId);
                    INSERT INTO tbl_oils_goods (Id, ShopID, OilGoodID, ClassID, UnitPrice, Unit, PurchasePrice, State, CompID) VALUES ('api17-og', @Shop, '981792', '981701', 7.5, '升', 6, 1, @CompId);
                    INSERT INTO tbl_oils_gun (Id, OilsGunNumber, OilGoodID, State, ShopID, CompID) VALUES ('api17-gun', '1号枪', '981792', 1, @Shop, @CompId);", new { CompId, Shop });
            }
            try
            {
                var classes = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetOilsClass(null).data);
                Assert.Equal("汽油", (string)Assert.Single(classes)["ClassName"]);
                var guns = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetOilsGunList(null).data);
                var gun = Assert.Single(guns["data"]);
                Assert.Equal("92#", (string)gun["OilGoodName"]);
                Assert.Equal(7.5m, (decimal)gun["UnitPrice"]);

                // Fill numbers: 20 litres at 7.5 is 150, the order TotalMoney, and one payment
                // with code 001 for 150 covers it; there is no member or coupon.
                var fill = new
                {
                    Order = new { TotalMoney = 150, DiscountMoney = 150 },
                    Details = new[] { new { GoodsID = "981792", GoodsName = "92#", Number = 20, TotalMoney = 150, DiscountPrice = 7.5, OilGunID = "api17-gun", OilGunNum = "1号枪" } },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 150 } }
                };
                var sold = ApiCall.With(new GeneralInterfaceController(), fill, context).OilsConsume(null);
                Assert.True(sold.status == 1, sold.code + " " + sold.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // QuerySingle requires exactly one oil detail row for the company. OilGunNum
                    // is sent in the request, but OilsClassName is not, so the class name must be
                    // looked up from the oil id through the seeded class rows.
                    var detail = conn.QuerySingle("SELECT OilGunNum, OilsClassName FROM tbl_order_oils_detail WHERE CompID=@CompId", new { CompId });
                    Assert.Equal("1号枪", (string)detail.OilGunNum);
                    Assert.Equal("汽油", (string)detail.OilsClassName);
                    Assert.Equal(150m, conn.ExecuteScalar<decimal>("SELECT TotalMoney FROM tbl_order_log WHERE CompID=@CompId", new { CompId }));
                }

                // Details is empty, yet a total and a payment are present; the sale must still be
                // refused with 300049.
                var empty = ApiCall.With(new GeneralInterfaceController(), new { Order = new { TotalMoney = 10 }, Details = new object[0], Payments = new[] { new { PaymentCode = "001", PayAmount = 10 } } }, context).OilsConsume(null);
                Assert.Equal("300049", empty.code);
                // Reuses the valid detail lines with an empty coupon list; this check is on the
                // message text, not on a code.
                var noCoupon = ApiCall.With(new GeneralInterfaceController(), new { Order = new { MemID = "api17-mem", TotalMoney = 150 }, Details = fill.Details, Conpons = new object[0] }, context).CalculateOilsConponAmount(null);
                Assert.Equal("请选择优惠券", noCoupon.msg);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_discount_asked_without_a_level_is_the_walk_in_levels()
        {
            var context = CountCardDeductApiTests.Company(CompId, Shop);
            Clean();
            // The guest card's LevelID ties it to the discount row; that row's ConsumMoney of 0.9
            // is what the response must return.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, CompID, IsDelete, State, PassDate) VALUES ('api17-guest', '0000', '散客', 'api17-glv', @CompId, 0, 0, 0);
                    INSERT INTO tbl_oils_goods (Id, ShopID, OilGoodID, ClassID, UnitPrice, Unit, PurchasePrice, State, CompID) VALUES ('api17-og', @Shop, '981792', '981701', 7.5, '升', 6, 1, @CompId);
                    INSERT INTO tbl_oils_discount (Id, LevelID, ConsumType, ConsumMoney, CompID) VALUES ('api17-od', 'api17-glv', 2, 0.9, @CompId);", new { CompId, Shop });
            // Clears the cached oil goods, discount and special-rule lists so the lookup reads the
            // rows just inserted rather than lists cached by the first fact or an earlier run.
            new OilsGoodsService(context).RemoveCacheList();
            new OilsDiscountService(context).RemoveCacheList();
            new OilsDiscountSpecruleSpecruleService(context).RemoveCacheList();
            try
            {
                // No LevelID is sent, so the level must come from the walk-in card; the UnitPrice
                // of 7.5 comes from the shop's oil row.
                var discount = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OilGoodID = "981792" }, context).GetOilsDiscount(null).data);
                Assert.Equal(7.5m, (decimal)discount["UnitPrice"]);
                Assert.Equal(0.9m, (decimal)discount["ConsumMoney"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

/*
 * Drives a table's order through the restaurant endpoints against the business database. Data is
 * seeded through GiftRedeemApiTests helpers, and each step is checked both in the controller's
 * reply and in the rows it wrote. The first test is one ordered sequence: open the order, read its
 * round, give up a dish, add a second round, then settle. Each step's expected numbers depend on
 * the steps before it. The second test seeds two rounds of one group directly and checks how
 * locking for more dishes treats their statuses. Both tests wipe the company with Clean before and
 * after, since several lookups filter only by company.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Restaurant: a table's order taken at the cashier (SaveRestaurantRestingOrder) sends
    /// its dishes to the kitchen as a round; the round is read with its dishes
    /// (GetRestaurantOrderDetail); a dish given up (OperateRestaurantOrderRefundGoods) leaves the
    /// round and the table's bill (its line and totals), more than the dish holds is refused
    /// (009904); dishes added later come as a second round under the first, the table's order
    /// keeping its table. Once the table's bill is settled at the cashier (RestaurantGoodsConsume)
    /// its rounds are closed, no dish is given up any more (990301) and the table is free (0).
    /// </summary>
    public class RestaurantOrderApiTests
    {
        private const int CompId = 981715;
        private const string ShopId = "api-shop-15";

        /// <summary>The table's status as the room list (PCGetRoomInfoList) reads it.</summary>
        private static int TableStatus(ChainWorkContext context)
        {
            // Filters the room list to T1; Single fails the test unless exactly one room matches,
            // so the company must hold only the seeded table.
            return (int)JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { RoomName = "T1" }, context).PCGetRoomInfoList(null).data).Single()["RoomStatus"];
        }

        [Fact]
        public void A_tables_dishes_go_to_the_kitchen_in_rounds_and_a_dish_given_up_leaves_the_bill()
        {
            var context = GiftRedeemApiTests.Company(CompId, ShopId);
            GiftRedeemApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    GiftRedeemApiTests.Member(conn, CompId, "rso-mem", 0m);
                    GiftRedeemApiTests.Goods(conn, CompId, ShopId, "rso-fish", 1, 38m, 0m, 10m);
                    // The table is written with RoomStatus 0; once the order is open, the check
                    // just before settling expects 1.
                    conn.Execute("INSERT INTO tbl_room (Id, ShopID, RoomName, RoomStatus, CompID, IsDelete) VALUES ('rso-t1', @ShopId, 'T1', 0, @CompId, 0)", new { ShopId, CompId });
                }
                // Two portions at 38 make the 76 that the order totals and the round's TotalPrice
                // carry.
                var fish = new OpenDetailInputDto { GoodsID = "rso-fish", GoodsType = 1, Number = 2, DiscountPrice = 38m, TotalMoney = 76m };
                var ordered = ApiCall.With(new GeneralInterfaceController(), new RestaurantRestingOrderDto
                {
                    Order = new RestingOrderInputDto { RoomID = "rso-t1", TotalMoney = 76m, DiscountMoney = 76m },
                    Details = new List<OpenDetailInputDto> { fish }
                }, context).SaveRestaurantRestingOrder(null);
                Assert.True(ordered.status == 1, ordered.code + " " + ordered.msg);
                var orderId = (string)JObject.FromObject(ordered.data)["OrderID"];
                string roundId, dishId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Both lookups take the first row for the company, which at this point is the
                    // only round and the only dish.
                    roundId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_restaurant_order_log WHERE CompID = @CompId", new { CompId });
                    dishId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_restaurant_order_detail WHERE CompID = @CompId", new { CompId });
                }

                var round = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OrderId = roundId }, context).GetRestaurantOrderDetail(null).data);
                Assert.Equal(76m, (decimal)round["TotalPrice"]);
                Assert.Equal("rso-fish", (string)round["Items"][0]["GoodsID"]);

                // Gives up one of the two portions; RefundQty is sent as a string.
                var givenUp = ApiCall.With(new GeneralInterfaceController(), new { OrderDetailID = dishId, RefundQty = "1" }, context).OperateRestaurantOrderRefundGoods(null);
                Assert.True(givenUp.status == 1, givenUp.code + " " + givenUp.msg);
                // Only one portion is left after the first give-up, so asking for 5 is more than
                // the dish holds.
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { OrderDetailID = dishId, RefundQty = "5" }, context).OperateRestaurantOrderRefundGoods(null).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(1m, conn.ExecuteScalar<decimal>("SELECT RefundedQty FROM tbl_restaurant_order_detail WHERE Id = @dishId", new { dishId }));
                    Assert.Equal(1m, conn.ExecuteScalar<decimal>("SELECT Number FROM tbl_order_detail WHERE CompID = @CompId AND OrderID = @orderId", new { CompId, orderId }));
                    // The bill follows the give-up: 76 − 38 = 38 for both money totals, and 2 − 1
                    // = 1 portion.
                    var totals = conn.QuerySingle("SELECT TotalMoney, DiscountMoney, TotalNum FROM tbl_order_log WHERE Id = @orderId", new { orderId });
                    Assert.Equal(new[] { 38m, 38m, 1m }, new decimal[] { totals.TotalMoney, totals.DiscountMoney, totals.TotalNum });
                }

                // The later dish goes as an operate line with OperateType 1, and naming the order
                // by OrderID sends it to the existing bill.
                var more = new RestaurantRestingOrderDetailDto { OperateType = 1, GoodsID = "rso-fish", GoodsType = 1, Number = 1, DiscountPrice = 38m, TotalMoney = 38m };
                var added = ApiCall.With(new GeneralInterfaceController(), new RestaurantRestingOrderDto
                {
                    Order = new RestingOrderInputDto { OrderID = orderId, TotalMoney = 76m, DiscountMoney = 76m },
                    OperateDetails = new List<RestaurantRestingOrderDetailDto> { more }
                }, context).SaveRestaurantRestingOrder(null);
                Assert.True(added.status == 1, added.code + " " + added.msg);
                var rounds = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId }, context).GetRoomRestingOrderDetailList(null).data);
                // There are now two rounds: the first, and the one just added, whose TotalPrice is
                // its single 38 portion.
                Assert.Equal(2, rounds.Count);
                Assert.Equal(38m, (decimal)rounds[1]["TotalPrice"]);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The later round points back to the first through UnionOrderId, and the bill
                    // holds 1 + 1 = 2 portions and keeps its table.
                    Assert.Equal(roundId, conn.ExecuteScalar<string>("SELECT UnionOrderId FROM tbl_restaurant_order_log WHERE CompID = @CompId AND Id <> @roundId", new { CompId, roundId }));
                    Assert.Equal(2m, conn.ExecuteScalar<decimal>("SELECT SUM(Number) FROM tbl_order_detail WHERE CompID = @CompId AND OrderID = @orderId", new { CompId, orderId }));
                    Assert.Equal("rso-t1", conn.ExecuteScalar<string>("SELECT RoomID FROM tbl_order_log WHERE Id = @orderId", new { orderId }));
                }

                var bill = new
                {
                    Order = new { OrderID = orderId, RoomID = "rso-t1", TotalMoney = 76m, DiscountMoney = 76m },
                    Details = new[] { new { GoodsID = "rso-fish", GoodsType = 1, Number = 2, DiscountPrice = 38m, TotalMoney = 76m } },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 76m } },
                    APIVersionNumber = 1
                };
                // The table reads as occupied before settling; the same check after settling
                // expects it free.
                Assert.Equal(1, TableStatus(context));
                var settled = ApiCall.With(new GeneralInterfaceController(), bill, context).RestaurantGoodsConsume(null);
                Assert.True(settled.status == 1, settled.code + " " + settled.msg);
                // After settling, a further give-up on the same dish is refused.
                Assert.Equal("990301", ApiCall.With(new GeneralInterfaceController(), new { OrderDetailID = dishId, RefundQty = "1" }, context).OperateRestaurantOrderRefundGoods(null).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(1) FROM tbl_restaurant_order_log WHERE CompID = @CompId AND Status <> 8", new { CompId }));
                Assert.Equal(0, TableStatus(context));
            }
            finally
            {
                GiftRedeemApiTests.Clean(CompId);
            }
        }

        /// <summary>
        /// A scan order's rounds (OrderFlag 2): locking for more dishes (LockRestaurantAddFoodOrder)
        /// and unlocking leave a round sent to the kitchen (Status 2) as it is, and a group whose
        /// main round was sent is not locked (500016).
        /// </summary>
        [Fact]
        public void A_lock_for_more_dishes_leaves_rounds_sent_to_the_kitchen_as_they_are()
        {
            var context = GiftRedeemApiTests.Company(CompId, ShopId);
            GiftRedeemApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("INSERT INTO tbl_restaurant_order_log (Id, BillCode, OrderFlag, ShopID, Status, UnionOrderId, OrderId, CreateTime, CompID) VALUES (@Id, @Id, 2, @ShopId, @Status, 'rso-s1', 'rso-x', 20240101100000, @CompId)", new[]
                    {
                        new { Id = "rso-s1", ShopId, Status = 0, CompId },
                        new { Id = "rso-s2", ShopId, Status = 2, CompId }
                    });
                // Lock and unlock both succeed while the main round is still unsent.
                Assert.Equal("000000", ApiCall.With(new GeneralInterfaceController(), new { OrderID = "rso-x" }, context).LockRestaurantAddFoodOrder(null).code);
                Assert.Equal("000000", ApiCall.With(new GeneralInterfaceController(), new { OrderID = "rso-x" }, context).UnLockRestaurantAddFoodOrder(null).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT Status FROM tbl_restaurant_order_log WHERE Id = 'rso-s2'"));
                    // Marking the main round as sent is the only change before the next lock,
                    // which is then refused.
                    conn.Execute("UPDATE tbl_restaurant_order_log SET Status = 2 WHERE Id = 'rso-s1'");
                }
                Assert.Equal("500016", ApiCall.With(new GeneralInterfaceController(), new { OrderID = "rso-x" }, context).LockRestaurantAddFoodOrder(null).code);
            }
            finally
            {
                GiftRedeemApiTests.Clean(CompId);
            }
        }
    }
}

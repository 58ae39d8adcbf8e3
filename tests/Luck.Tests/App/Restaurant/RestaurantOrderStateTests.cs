/*
 * Seeds one bill for the company's shop straight into luck_test through Dapper, with rounds of
 * dishes and their bill lines. It then drives those rounds through RestaurantService and
 * RestaurantOrderDetailService and reads the rows back to check what each call changed. Every test
 * clears the same tables before seeding and again in its finally block, so the fixed at-ro ids
 * never meet rows left by an earlier run. The CompId and ShopId constants tie the seeded rows to
 * the context the services run in. The State helper reads a round's stored status between calls.
 */
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Restaurant
{
    /// <summary>
    /// The states of a table's rounds of dishes (RestaurantService.OperateRestaurantOrderStatus as
    /// the cashier's accept, serve and cancel call it, on luck_test): a shop without kitchen
    /// settings serves as it accepts, so a served round is not served again; a cancelled round's
    /// dishes leave the table's bill, and the bill is revoked with its last round.
    /// </summary>
    public class RestaurantOrderStateTests
    {
        /// <summary>
        /// Every seeded row and every service context uses this company id, so rows are written and
        /// looked up under the same company.
        /// </summary>
        private const int CompId = 982113;
        private const string ShopId = "at-ro-shop";

        /// <summary>
        /// The kitchen settings table is in the list so the shop has no kitchen settings left,
        /// which the first test relies on when an accepted round goes straight to served.
        /// </summary>
        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_order_log", "tbl_order_detail", "tbl_restaurant_order_log", "tbl_restaurant_order_detail", "tbl_restaurant_backkitchen_config",
                "tbl_restaurant_backkitchen_printlog", "tbl_room", "tbl_goods_stock", "tbl_goods_stock_change_log");
        }

        /// <summary>
        /// Looks the round up by its Id alone, without CompID; only the distinct at-ro ids keep it
        /// to this test's rows.
        /// </summary>
        private static int State(MySqlConnection conn, string round)
        {
            return conn.ExecuteScalar<int>("SELECT RestaurantStatus FROM tbl_restaurant_order_log WHERE Id = @round", new { round });
        }

        [Fact]
        public void Rounds_are_accepted_once_and_cancelled_rounds_take_their_dishes_and_at_last_the_bill_with_them()
        {
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // The bill's 35 is the sum of the two lines below, 2 × 10 = 20 and 1 × 15 = 15.
                // RevokeState starts at 0 and is expected to turn 1 only once the last round is
                // cancelled.
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, ShopID, IsResting, TotalMoney, RevokeState, CreateTime, CompID) VALUES ('at-ro-x', 'AT-RO-1', @ShopId, 3, 35, 0, 20240101100000, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_order_detail (Id, OrderID, GoodsID, Number, RefundableQty, DiscountPrice, TotalMoney, CompID) VALUES (@Id, 'at-ro-x', @Id, @Num, @Num, @Price, @Total, @CompId)", new[]
                {
                    new { Id = "at-ro-od1", Num = 2m, Price = 10m, Total = 20m, CompId },
                    new { Id = "at-ro-od2", Num = 1m, Price = 15m, Total = 15m, CompId }
                });
                // Two rounds on the same bill, both at Status 0 and RestaurantStatus 0, so every
                // transition below starts from the same state.
                conn.Execute("INSERT INTO tbl_restaurant_order_log (Id, BillCode, OrderFlag, ShopID, Status, RestaurantStatus, OrderId, CreateTime, CompID) VALUES (@Id, @Id, 1, @ShopId, 0, 0, 'at-ro-x', 20240101100000, @CompId)", new[]
                {
                    new { Id = "at-ro-r1", ShopId, CompId },
                    new { Id = "at-ro-r2", ShopId, CompId }
                });
                // Each round holds one dish linked to one bill line: r1 holds the 2 of od1 and r2
                // the 1 of od2. These links are how a cancelled round finds the bill line it takes
                // away.
                conn.Execute("INSERT INTO tbl_restaurant_order_detail (Id, RestaurantOrderId, OrderDetailID, GoodsID, GoodsType, Quanity, RefundedQty, CompID) VALUES (@Id, @Round, @Detail, @Detail, 1, @Num, 0, @CompId)", new[]
                {
                    new { Id = "at-ro-d1", Round = "at-ro-r1", Detail = "at-ro-od1", Num = 2m, CompId },
                    new { Id = "at-ro-d2", Round = "at-ro-r2", Detail = "at-ro-od2", Num = 1m, CompId }
                });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Accepting r1 succeeds with status 1. The repeat serve (type 2) and repeat accept
                // just after are both answered with code 990302, as the accepted round is already
                // served.
                Assert.Equal(1, new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r1", "1").status);
                Assert.Equal("990302", new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r1", "2").code);
                Assert.Equal("990302", new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r1", "1").code);

                // Cancelling r2 (type 3) while r1 still holds its dishes.
                Assert.Equal(1, new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r2", "3").status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Accepting wrote 2 rather than 1 to r1, while cancelling wrote 3 to r2.
                    Assert.Equal(2, State(conn, "at-ro-r1"));
                    Assert.Equal(3, State(conn, "at-ro-r2"));
                    // Only od2, the line behind r2's dish, has left the bill; od1 stays because r1
                    // was not cancelled.
                    Assert.Equal(new[] { "at-ro-od1" }, conn.Query<string>("SELECT Id FROM tbl_order_detail WHERE OrderID = 'at-ro-x'").AsList().ToArray());
                    var dish = conn.QuerySingle("SELECT Quanity, RefundedQty FROM tbl_restaurant_order_detail WHERE Id = 'at-ro-d2'");
                    // The cancelled dish moves its whole quantity into RefundedQty: Quanity 1 → 0
                    // and RefundedQty 0 → 1.
                    Assert.Equal(new[] { 0m, 1m }, new decimal[] { dish.Quanity, dish.RefundedQty });
                    // The bill is not revoked yet because r1 still has a dish on it.
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT RevokeState FROM tbl_order_log WHERE Id = 'at-ro-x'"));
                }

                // Cancelling r1 after it was served is accepted with status 1. A second cancel of
                // the same round gets 990302 again.
                Assert.Equal(1, new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r1", "3").status);
                Assert.Equal("990302", new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r1", "3").code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(3, State(conn, "at-ro-r1"));
                    // With r1 cancelled no lines of the bill remain. With its last round gone, the
                    // bill's RevokeState turns from 0 to 1.
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_order_detail WHERE OrderID = 'at-ro-x'"));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT RevokeState FROM tbl_order_log WHERE Id = 'at-ro-x'"));
                }
            }
            finally
            {
                Clear();
            }
        }

        /// <summary>
        /// Rejecting a round (operate type 4) while another round of the table's bill still holds
        /// dishes leaves the bill and the table taken; rejecting the last round voids the bill and
        /// frees the table (0).
        /// </summary>
        [Fact]
        public void A_rejected_round_voids_the_bill_and_frees_the_table_only_with_the_last_round()
        {
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // The table starts taken, at RoomStatus 1, and the bill below points at it through
                // RoomID.
                conn.Execute("INSERT INTO tbl_room (Id, ShopID, RoomName, RoomStatus, CompID, IsDelete) VALUES ('at-ro-t1', @ShopId, 'T1', 1, @CompId, 0)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, ShopID, RoomID, IsResting, OpenType, TotalMoney, RevokeState, CreateTime, CompID) VALUES ('at-ro-x', 'AT-RO-1', @ShopId, 'at-ro-t1', 3, 2, 35, 0, 20240101100000, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_restaurant_order_log (Id, BillCode, OrderFlag, ShopID, Status, RestaurantStatus, OrderId, CreateTime, CompID) VALUES (@Id, @Id, 1, @ShopId, 0, 0, 'at-ro-x', 20240101100000, @CompId)", new[]
                {
                    new { Id = "at-ro-r1", ShopId, CompId },
                    new { Id = "at-ro-r2", ShopId, CompId }
                });
                // Each round holds a single dish of quantity 1. No bill lines are seeded here, as
                // the checks are on the bill's RevokeState and the table's RoomStatus only.
                conn.Execute("INSERT INTO tbl_restaurant_order_detail (Id, RestaurantOrderId, OrderDetailID, GoodsID, GoodsType, Quanity, RefundedQty, CompID) VALUES (@Id, @Round, @Id, @Id, 1, 1, 0, @CompId)", new[]
                {
                    new { Id = "at-ro-d1", Round = "at-ro-r1", CompId },
                    new { Id = "at-ro-d2", Round = "at-ro-r2", CompId }
                });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Rejecting r2 first: r1 still holds a dish, so the bill stays at RevokeState 0
                // and the table at 1.
                Assert.Equal(1, new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r2", "4").status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT RevokeState FROM tbl_order_log WHERE Id = 'at-ro-x'"));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT RoomStatus FROM tbl_room WHERE Id = 'at-ro-t1'"));
                }
                // Rejecting r1, now the bill's last round with a dish: RevokeState 0 → 1 and
                // RoomStatus 1 → 0.
                Assert.Equal(1, new RestaurantService(context).OperateRestaurantOrderStatus("at-ro-r1", "4").status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT RevokeState FROM tbl_order_log WHERE Id = 'at-ro-x'"));
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT RoomStatus FROM tbl_room WHERE Id = 'at-ro-t1'"));
                }
            }
            finally
            {
                Clear();
            }
        }

        /// <summary>
        /// Giving back 2 of an open round's 5 stocked dishes (RestaurantOrderDetailService's
        /// RestaurantOrderRefund) puts those 2 back into stock.
        /// </summary>
        [Fact]
        public void Dishes_given_back_from_an_open_round_go_back_into_stock_by_the_number_given_back()
        {
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Stock starts at 10 for the goods the dish is made of, in the same shop as the
                // round.
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, ShopID, StockNum, CompID) VALUES ('at-ro-st', 'at-ro-g', 'at-ro-g', 'at-ro-g', @ShopId, 10, @CompId)", new { ShopId, CompId });
                // The round is open at RestaurantStatus 1 with 5 dishes worth 50, that is 5 × 10
                // at the detail's price.
                conn.Execute("INSERT INTO tbl_restaurant_order_log (Id, BillCode, OrderFlag, ShopID, Status, RestaurantStatus, TotalNum, TotalMoney, OrderId, CreateTime, CompID) VALUES ('at-ro-r1', 'at-ro-r1', 1, @ShopId, 0, 1, 5, 50, 'at-ro-x', 20240101100000, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_restaurant_order_detail (Id, RestaurantOrderId, GoodsID, GoodsType, Quanity, Price, RefundedQty, ShopID, CompID) VALUES ('at-ro-d1', 'at-ro-r1', 'at-ro-g', 1, 5, 10, 0, @ShopId, @CompId)", new { ShopId, CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Giving back 2 of the line's 5 should give stock 10 + 2 = 12 and leave the line's
                // Quanity at 5 − 2 = 3.
                Assert.Equal(1, new RestaurantOrderDetailService(context).RestaurantOrderRefund(new RestaurantOrderRefundDto { OrderItemId = "at-ro-d1", Quanity = 2 }).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(12m, conn.ExecuteScalar<decimal>("SELECT StockNum FROM tbl_goods_stock WHERE Id = 'at-ro-st'"));
                    Assert.Equal(3m, conn.ExecuteScalar<decimal>("SELECT Quanity FROM tbl_restaurant_order_detail WHERE Id = 'at-ro-d1'"));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

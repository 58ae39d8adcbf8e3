/*
 * Follows one room from creation through opening, reading and saving again, all through the
 * controller against the business database. A room is made by name, and its Id is read back with
 * SQL. The order is opened on it with a goods line that carries a commission and a timed line
 * started 61 minutes earlier. The same OpenRestingDto is then sent again with the order's Id and a
 * single goods line, so the later checks compare the replaced lines with the first save. Clean
 * clears the company before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Rooms and tables: a room made at the PC (PCSaveRoomInfo) is opened with a goods line,
    /// a timed line and its serving staff (SaveRestingOrder): the room is occupied, the order
    /// stands on it with its lines and staff, and read back its timed line runs from its start to
    /// the time asked. Saved again the order keeps its bill and has its lines replaced (the timed
    /// line no longer sent goes). A room that is not there is refused (009905).
    /// </summary>
    public class RoomRestingApiTests
    {
        private const int CompId = 981714;
        private const string ShopId = "api-shop-14";

        [Fact]
        public void A_room_is_opened_with_its_lines_and_staff_and_read_back_and_saved_again()
        {
            var context = GiftRedeemApiTests.Company(CompId, ShopId);
            GiftRedeemApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    GiftRedeemApiTests.Member(conn, CompId, "rsr-mem", 0m);
                    GiftRedeemApiTests.Goods(conn, CompId, ShopId, "rsr-tea", 1, 10m, 0m, 0m);
                    // This second goods becomes the timed line (GoodsType 3) in the order below.
                    GiftRedeemApiTests.Goods(conn, CompId, ShopId, "rsr-pool", 3, 0m, 0m, 0m);
                    conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ShopID, CompID) VALUES ('rsr-staff', '小王', @ShopId, @CompId)", new { ShopId, CompId });
                }
                var made = ApiCall.With(new GeneralInterfaceController(), new { RoomName = "A1" }, context).PCSaveRoomInfo(null);
                Assert.True(made.status == 1, made.code + " " + made.msg);
                string roomId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    roomId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_room WHERE CompID = @CompId AND RoomName = 'A1'", new { CompId });

                // The start is 61 minutes ago as a long time value, so the read below, taken at
                // the current time, should find about an hour on the timed line.
                long start = DateTime.Now.AddMinutes(-61).ToLongValue();
                var open = new OpenRestingDto
                {
                    Order = new RestingOrderInputDto { RoomID = roomId, HandCode = "H7", OpenStaffID = "rsr-staff", TotalMoney = 20m, DiscountMoney = 20m },
                    Details = new List<OpenDetailInputDto>
                    {
                        new OpenDetailInputDto { GoodsID = "rsr-tea", GoodsType = 1, Number = 2, DiscountPrice = 10m, TotalMoney = 20m,
                            ComList = new List<OrderCommissionLog> { new OrderCommissionLog { StaffID = "rsr-staff", StaffName = "小王", AssignType = 1 } } },
                        new OpenDetailInputDto { GoodsID = "rsr-pool", GoodsType = 3, Number = 1, StartTime = start }
                    }
                };
                var saved = ApiCall.With(new GeneralInterfaceController(), open, context).SaveRestingOrder(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                var orderId = (string)JObject.FromObject(saved.data)["OrderID"];

                // SearchStr is the hand code H7 set on the order, and Single requires exactly one
                // order on the room.
                var onRoom = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { RoomID = roomId, SearchStr = "H7" }, context).GetRoomRestingOrderList(null).data);
                Assert.Equal(orderId, (string)onRoom.Single()["Id"]);
                Assert.Equal(2, ((JArray)onRoom[0]["detailList"]).Count);
                Assert.Equal("小王", (string)onRoom[0]["comList"][0]["StaffName"]);

                // TakeOrderTime is the current time as a long value, the end that the timed line
                // is measured to.
                var read = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId, Resting = "4", TakeOrderTime = DateTime.Now.ToLongValue().ToString() }, context).GetRestingOpenOrderData(null).data);
                Assert.Equal("A1", (string)read["RoomName"]);
                Assert.Equal("小王", (string)read["OpenStaffName"]);
                var timed = read["Details"].Single(p => (int)p["GoodsType"] == 3);
                Assert.Equal(start, (long)timed["StartTime"]);
                // The start lies 61 minutes before a clock reading taken a moment earlier; the 60
                // to 62 range leaves room for the seconds between the two readings and for how
                // minutes are counted.
                Assert.InRange((decimal)timed["TotalMinutes"], 60m, 62m);

                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT RoomStatus FROM tbl_room WHERE Id = @roomId", new { roomId }));

                // Naming the saved order makes the second save update that bill, and the count of
                // one order row below checks it.
                open.Order.OrderID = orderId;
                // Only three teas are sent and the timed line is left out, so the save is expected
                // to drop it.
                open.Details = new List<OpenDetailInputDto> { new OpenDetailInputDto { GoodsID = "rsr-tea", GoodsType = 1, Number = 3, DiscountPrice = 10m, TotalMoney = 30m } };
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), open, context).SaveRestingOrder(null).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(3m, conn.ExecuteScalar<decimal>("SELECT SUM(Number) FROM tbl_order_detail WHERE CompID = @CompId AND OrderID = @orderId", new { CompId, orderId }));
                    // No timed-line rows remain for the company once the second save leaves the
                    // pool line out.
                    Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(1) FROM tbl_order_goodstime_detail WHERE CompID = @CompId", new { CompId }));
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(1) FROM tbl_order_log WHERE CompID = @CompId", new { CompId }));
                }

                // The order names a room id that has no row in tbl_room and carries no lines.
                var nowhere = ApiCall.With(new GeneralInterfaceController(), new { Order = new { RoomID = "no-room" } }, context).SaveRestingOrder(null);
                Assert.Equal("009905", nowhere.code);
            }
            finally
            {
                GiftRedeemApiTests.Clean(CompId);
            }
        }
    }
}

/*
 * Opens a seeded reservation through GeneralInterfaceController and checks the order it produces.
 * CountCardDeductApiTests supplies the company context, the member row and the cleanup. The test
 * adds a type 2 goods, a reservation item pointing at that goods and a room, and a reservation
 * with Status 0 and bill code YY16001. After opening, the reservation must have Status 5, and an
 * order under the same bill code with IsResting 0 must carry the item's room.
 * GetReservationOpenOrder must then return data naming the goods, and a second opening must get
 * 250507.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Reservations: ReservationOpenOrder opens a reservation as a resting order under its
    /// bill code, with the booked item's goods and room, and marks it consumed; GetReservationOpenOrder
    /// reads that order back, and a second opening is refused (250507).
    /// </summary>
    public class ReservationOpenOrderApiTests
    {
        private const int CompId = 986116;

        [Fact]
        public void A_reservation_opens_once_as_a_resting_order_of_its_bill_code()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-16");
            // The shared cleanup runs before seeding as well as in finally. Rows from a failed run
            // therefore do not collide with the fixed ids inserted below.
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    CountCardDeductApiTests.Member(conn, CompId, "ro-mem", "16001");
                    conn.Execute(@"INSERT INTO tbl_goods (Id, GoodsName, GoodsCode, Price, ShopID, IsDelete, GoodsType, CompID) VALUES ('ro-g', '包间', 'R1', 88, 'api-shop-16', 0, 2, @CompId)", new { CompId });
                    conn.Execute(@"INSERT INTO tbl_reservation_item (Id, GoodsID, RoomID, RoomName, CompID) VALUES ('ro-item', 'ro-g', 'ro-room', 'A1', @CompId)", new { CompId });
                    // ProjectID links the reservation to ro-item. The item's GoodsID and RoomID
                    // are what the opened order is expected to carry.
                    conn.Execute(@"INSERT INTO tbl_reservation_order (Id, BillCode, MemID, ProjectID, Status, BillMode, IsNoProject, ShopID, TotalMoney, OldMoney, CreateTime, ResDate, TimeSlot, CompID)
                        VALUES ('ro-res', 'YY16001', 'ro-mem', 'ro-item', 0, 1, 0, 'api-shop-16', 88, 88, 20260101100000, 20260102, '10:00-11:00', @CompId)", new { CompId });
                }
                var opened = ApiCall.With(new GeneralInterfaceController(), new { OrderID = "ro-res" }, context).ReservationOpenOrder(null);
                Assert.True(opened.status == 1, opened.code + " " + opened.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // After a successful opening, the reservation's Status must read 5.
                    Assert.Equal(5, conn.ExecuteScalar<int>("SELECT Status FROM tbl_reservation_order WHERE Id = 'ro-res'"));
                    // The room is checked on the order log row under the reservation's bill code.
                    // It comes from the reservation item, since the reservation row itself has no
                    // room.
                    Assert.Equal("ro-room", conn.ExecuteScalar<string>("SELECT RoomID FROM tbl_order_log WHERE BillCode = 'YY16001' AND IsResting = 0"));
                }
                var read = ApiCall.With(new GeneralInterfaceController(), new { OrderID = "ro-res" }, context).GetReservationOpenOrder(null);
                Assert.True(read.status == 1, read.code + " " + read.msg);
                Assert.Contains("包间", JObject.FromObject(read.data).ToString());

                // Opening the same reservation a second time, now at Status 5, is refused with
                // 250507.
                Assert.Equal("250507", ApiCall.With(new GeneralInterfaceController(), new { OrderID = "ro-res" }, context).ReservationOpenOrder(null).code);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }
    }
}

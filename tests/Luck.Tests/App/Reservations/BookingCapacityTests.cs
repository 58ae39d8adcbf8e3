/*
 * Checks which bookings of tomorrow's slots the reservation service accepts for one bookable item.
 * The test seeds a walk-in member, shop settings with every day's hours at 09:00-18:00, and an
 * item with AvailableTimes 3 and 60-minute slots. It books five slots in order through a helper
 * that builds a new service on a shared context each time, then checks the result codes and the
 * rows stored.
 */
using System;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Reservations
{
    /// <summary>
    /// The bookings a service's time slots take (ReservationOrderService.AddReservationOrderInfo as
    /// the booking save calls it, on luck_test): with no staff member chosen, the people booked in
    /// slots that overlap a new booking's slot and the new party together stay within what the
    /// service may serve at once, slots that only touch do not count, and a slot outside the day's
    /// opening hours is refused.
    /// </summary>
    public class BookingCapacityTests
    {
        private const int CompId = 982114;
        private const string ShopId = "at-rv-shop";

        private static void Clear()
        {
            // Deletes the company's member, settings, item and order rows, which are all this test
            // seeds or writes.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_reservation_settings", "tbl_reservation_item", "tbl_reservation_order");
        }

        private static PayReservationOrderInputDto Booking(string slot, int people)
        {
            // The date is taken from the clock as a yyyyMMdd number one day ahead, so it is always
            // in the future and inside the 30-day advance window seeded below.
            var tomorrow = long.Parse(DateTime.Now.AddDays(1).ToString("yyyyMMdd"));
            return new PayReservationOrderInputDto
            {
                Order = new ReservationOrderInfoInputDto { ProjectID = "at-rv-item", TimeSlot = slot, ResDate = tomorrow, CustomerNum = people, Source = 1, Mobile = "13100000000", CustomerName = "客" }
            };
        }

        [Fact]
        public void Overlapping_bookings_stay_within_what_the_service_serves_at_once_and_within_opening_hours()
        {
            Clear();
            // Builds the JSON array stored in ReservationTime: seven entries, 周一 to 周日, each
            // running 09:00 to 18:00.
            var days = "[" + string.Join(",", new[] { "周一", "周二", "周三", "周四", "周五", "周六", "周日" }.Select(d => "{\"Cycle\":\"" + d + "\",\"IsEnable\":0,\"StartTime\":\"09:00\",\"EndTime\":\"18:00\"}")) + "]";
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, IsDelete, CompID) VALUES ('at-rv-guest', '0000', '散客', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_reservation_settings (Id, ShopID, ReservationTime, TimeInterval, WithMostAdvanceDays, WithLeastAdvanceHour, WithMostTimes, CompID) VALUES ('at-rv-set', @ShopId, @days, 30, 30, 0, 0, @CompId)", new { ShopId, days, CompId });
                // AvailableTimes 3 is the limit the bookings below test: 2 + 2 = 4 is refused and
                // 2 + 1 = 3 is accepted.
                conn.Execute("INSERT INTO tbl_reservation_item (Id, AvailableTimes, BillMode, GoodsName, IsDelete, State, ShopID, TimeInterval, CompID) VALUES ('at-rv-item', 3, 0, '按摩', 0, 0, @ShopId, 60, @CompId)", new { ShopId, CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                // Each booking builds a new service on the shared context, and the bookings run in
                // order, each seeing the ones stored before it.
                Func<string, int, ToResultJson> book = (slot, people) => new ReservationOrderService(context).AddReservationOrderInfo(Booking(slot, people));

                var first = book("10:00-11:00", 2);
                Assert.True(first.status == 1, first.code + " " + first.msg);
                // 10:30-11:30 overlaps the stored 10:00-11:00 party of 2. Adding 2 more would make
                // 4, above 3, so it is refused with 250013; adding 1 makes 3 and is accepted.
                Assert.Equal("250013", book("10:30-11:30", 2).code);
                Assert.Equal(1, book("10:30-11:30", 1).status);
                // 11:00-12:00 only touches 10:00-11:00 at 11:00, so only the 10:30-11:30 party
                // overlaps: 1 + 1 = 2, accepted.
                Assert.Equal(1, book("11:00-12:00", 1).status);
                // The slot ends at 18:30, past the 18:00 closing time, and is refused with the
                // same code 250013 despite having room for people.
                Assert.Equal("250013", book("17:30-18:30", 1).code);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var saved = conn.Query<string>("SELECT CONCAT(TimeSlot, '/', CustomerNum) FROM tbl_reservation_order WHERE CompID = @CompId ORDER BY TimeSlot", new { CompId }).ToArray();
                    Assert.Equal(new[] { "10:00-11:00/2", "10:30-11:30/1", "11:00-12:00/1" }, saved);
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

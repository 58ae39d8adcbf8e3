/*
 * Calls the static venue charge calculation directly, with rules built in memory and no database.
 * Times are 14-digit year-to-second numbers, and each test checks the charged money, the
 * full-price total or the time segments the result lists.
 */
using System.Linq;
using Luck.Garvetra.Application;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Xunit;

namespace Luck.Tests.App.Venue
{
    /// <summary>
    /// The time charge of a venue (OrderLogService.CalculateVenueTimeMoney): the minutes run,
    /// at least the starting minutes, rounded up to the billing unit, each minute at the hour price
    /// of its slot, the member price for members only, held between the rule's least and most.
    /// </summary>
    public class VenueTimeChargeTests
    {
        private static VenueTimeMoney Charge(VenueTimeRule rule, long start, long end, bool isMember = false)
        {
            // The rule's Price is per hour, and isMember chooses member or normal pricing.
            return OrderLogService.CalculateVenueTimeMoney(rule, new VenueTimeDto { StartTime = start, EndTime = end, MainID = "s1" }, isMember);
        }

        [Fact]
        public void The_minutes_are_rounded_up_to_the_unit_and_raised_to_the_starting_minutes()
        {
            var rule = new VenueTimeRule { Price = 60m, MinCalculateMinutes = 30 };
            // 61 minutes round up to the 30-minute unit, giving 90 minutes, and 1.5 hours at 60
            // make 90. Exactly 60 minutes stay 60.
            Assert.Equal(90m, Charge(rule, 20240105100000, 20240105110100).DiscountMoney);
            Assert.Equal(60m, Charge(rule, 20240105100000, 20240105110000).DiscountMoney);
            // A zero-length run charges nothing rather than one unit.
            Assert.Equal(0m, Charge(rule, 20240105100000, 20240105100000).DiscountMoney);

            var started = new VenueTimeRule { Price = 60m, StartMinutes = 60 };
            var shortRun = Charge(started, 20240105100000, 20240105101000);
            Assert.Equal(60m, shortRun.DiscountMoney);
            // 10 minutes are raised to the 60 starting minutes, and the segment's end moves to one
            // hour after the start.
            Assert.Equal(20240105110000, shortRun.VenueTimeList.Single().EndTime);
        }

        [Fact]
        public void A_member_pays_the_member_price_where_one_is_set()
        {
            var rule = new VenueTimeRule { Price = 60m, Specials = 40m };
            var member = Charge(rule, 20240105100000, 20240105113000, true);
            // 90 minutes cost 1.5 × 40 = 60 at the member price, while TotalMoney keeps the full
            // 1.5 × 60 = 90.
            Assert.Equal(60m, member.DiscountMoney);
            Assert.Equal(90m, member.TotalMoney);
            Assert.Equal(90m, Charge(rule, 20240105100000, 20240105113000).DiscountMoney);
            Assert.Equal(90m, Charge(new VenueTimeRule { Price = 60m }, 20240105100000, 20240105113000, true).DiscountMoney);
        }

        [Fact]
        public void Each_minute_takes_the_price_of_its_special_slot_on_the_slots_weekdays()
        {
            // 2024-01-05 is a Friday (5), 2024-01-06 a Saturday (6).
            var rule = new VenueTimeRule { Price = 60m, SpecialTimeSlot = "[{\"Weeks\":\"5\",\"StartTime\":\"22:00\",\"EndTime\":\"02:00\",\"Price\":120}]" };
            var friday = Charge(rule, 20240105213000, 20240105223000);
            // The first half hour falls before 22:00 at 60, costing 30, and the second falls
            // inside the slot at 120, costing 60: 90 over two segments.
            Assert.Equal(90m, friday.DiscountMoney);
            Assert.Equal(new[] { 60m, 120m }, friday.VenueTimeList.Select(p => p.Price).ToArray());
            Assert.Equal(20240105220000, friday.VenueTimeList[1].StartTime);
            // The same hours on the next day fall outside weekday 5, so the whole hour is charged
            // at 60.
            Assert.Equal(60m, Charge(rule, 20240106213000, 20240106223000).DiscountMoney);
        }

        [Fact]
        public void The_charge_is_held_between_the_rules_least_and_most_on_its_last_segment()
        {
            var rule = new VenueTimeRule { Price = 60m, Specials = 30m, LimitMinAmount = 50m, LimitMaxAmount = 100m, LimitMinMemberAmount = 20m };
            // Half an hour at 60 comes under the least of 50 and is raised to it. Three hours at
            // 60, 180, are cut to 100, and the segment totals carry the cut.
            Assert.Equal(50m, Charge(rule, 20240105100000, 20240105103000).DiscountMoney);
            var capped = Charge(rule, 20240105100000, 20240105130000);
            Assert.Equal(100m, capped.DiscountMoney);
            Assert.Equal(100m, capped.VenueTimeList.Sum(p => p.TotalPrice));
            var member = Charge(rule, 20240105100000, 20240105101000, true);
            // A member's 10 minutes at 30 an hour come under the member least of 20, which applies
            // instead of the normal 50.
            Assert.Equal(20m, member.DiscountMoney);
            Assert.Equal(20m, member.VenueTimeList.Single().TotalSpecials);
        }
    }
}

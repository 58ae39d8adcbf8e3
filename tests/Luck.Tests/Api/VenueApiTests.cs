/*
 * Tests the time-billed venue flows of GeneralInterfaceController, and VenueSettingService,
 * against the business database for one company, mostly in shop api-shop-13. Helpers clear every
 * table the flows touch for CompId, seed rows with Dapper and read single values back. Another
 * helper builds a new controller with a fresh company context for each call. Times are stored as
 * yyyyMMddHHmmss numbers, and MinutesAgo backdates a session's start so the billed span is known.
 * The tests of repeated bill submits remove a cache key named after the bill in finally, so a
 * rerun starts without it.
 */
using System;
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Venues billed by time (GeneralInterfaceController on luck_test): a venue is opened
    /// (not twice), its session moved to another venue (the time run on the first kept at its
    /// rule's price), another venue's session with goods joined to its bill (the bill's sum is
    /// both time charges and the goods), the pre-bill tickets (the same sum), the bill settled; a
    /// settled venue bill is refunded once, back the way it was paid; a bill of a card not yet
    /// activated is refused each time it is submitted, not held as in progress, and so is a bill
    /// whose submit fails; a timed line's clock is stopped once and recovered; a shop saving its
    /// open notice (VenueSettingService.Save) sets the reminder of its own open sessions, not of
    /// another shop's.
    /// </summary>
    public class VenueApiTests
    {
        private const int CompId = 983313;
        /// <summary>
        /// Every table the venue flows write for this company. Clear deletes CompId's rows from all
        /// of them, so a flow that writes a new table needs that table added here.
        /// tbl_venue_setting is not listed and is cleared separately by the notice test.
        /// </summary>
        private static readonly string[] Tables = { "tbl_venue", "tbl_venue_time_rule", "tbl_order_venue_detail", "tbl_order_venue_time", "tbl_order_detail", "tbl_order_log", "tbl_order_payment", "tbl_goods", "tbl_member_card", "tbl_member_account", "tbl_shop_print_template", "sys_payment_config", "sys_consume_config", "sys_member_config", "tbl_order_goodstime_detail", "tbl_clockstoprecordlog" };

        public VenueApiTests()
        {
            ConfigureManager.Init();
        }

        /// <summary>
        /// Deletes rows only. Cached settings and venue data are dropped separately through the
        /// services' RemoveCacheList.
        /// </summary>
        private static void Clear()
        {
            ApiCall.DeleteRows(CompId, Tables);
        }

        /// <summary>
        /// Runs one statement on a new connection. When values is an array, Dapper runs the
        /// statement once per element, which the rule and venue seeds rely on.
        /// </summary>
        private static void Seed(string sql, object values)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute(sql, values);
            }
        }

        /// <summary>
        /// Returns the first column of the first row converted to T, or default(T) when no row
        /// comes back.
        /// </summary>
        private static T Read<T>(string sql, object values)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                return conn.QueryFirstOrDefault<T>(sql, values);
            }
        }

        /// <summary>The settings and walk-in card a registered company has (db/business_seed.sql), cash on.</summary>
        private static void SeedCompany()
        {
            // Drops the cached system settings so the flows read the rows seeded below, not
            // settings cached by an earlier test.
            new SysArgumentService(ApiCall.Company(CompId, "api-shop-13")).RemoveCacheList();
            Seed("INSERT INTO sys_consume_config (Id, CompID, IsEnableRevokePwd, PointOffsetCashPrecent) VALUES ('v13-c', @CompId, 0, 1)", new { CompId });
            Seed("INSERT INTO sys_member_config (Id, CompID) VALUES ('v13-m', @CompId)", new { CompId });
            // The only payment method is code 001, which the settle and refund bodies pay with.
            Seed("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('v13-p', @CompId, '[{\"code\":\"001\",\"name\":\"现金\"}]')", new { CompId });
            Seed("INSERT INTO tbl_member_card (Id, CardID, CardName, CompID) VALUES ('v13-guest', '0000', '散客', @CompId)", new { CompId });
            // The walk-in account starts with TotalBuy 40, equal to the refund test's order total,
            // so a full refund brings it to 0.
            Seed("INSERT INTO tbl_member_account (Id, MemID, TotalBuy, CompID) VALUES ('v13-acc', 'v13-guest', 40, @CompId)", new { CompId });
        }

        /// <summary>
        /// Subtracts the minutes from local time and returns the result as a yyyyMMddHHmmss number,
        /// the form the venue tables store.
        /// </summary>
        private static long MinutesAgo(int minutes)
        {
            return long.Parse(DateTime.Now.AddMinutes(-minutes).ToString("yyyyMMddHHmmss"));
        }

        /// <summary>
        /// Each call gets a new controller and context, so only database rows and cache entries
        /// carry over between calls.
        /// </summary>
        private static GeneralInterfaceController Api(object body)
        {
            return ApiCall.With(new GeneralInterfaceController(), body, ApiCall.Company(CompId, "api-shop-13"));
        }

        [Fact]
        public void A_venue_is_opened_moved_joined_to_a_bill_and_ticketed()
        {
            Clear();
            SeedCompany();
            new VenueInfoService(ApiCall.Company(CompId, "api-shop-13")).RemoveCacheList();
            Seed("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, CompID) VALUES ('v13-g', 'G13', '可乐', 0, 6, @CompId)", new { CompId });
            // Both rules have a 30-minute minimum. v13-r60 is priced 60 and v13-r0 is priced 0.
            const string rule = "INSERT INTO tbl_venue_time_rule (Id, Title, ShopID, Price, MinCalculateMinutes, CompID) VALUES (@Id, @Id, 'api-shop-13', @Price, 30, @CompId)";
            Seed(rule, new[] { new { Id = "v13-r60", Price = 60m, CompId }, new { Id = "v13-r0", Price = 0m, CompId } });
            const string venue = "INSERT INTO tbl_venue (Id, ShopID, VenueName, VenueStatus, RuleID, CompID) VALUES (@Id, 'api-shop-13', @Id, 1, @Rule, @CompId)";
            // Venues a and c use the rule priced 60 and venue b uses the one priced 0. All three
            // start with VenueStatus 1.
            Seed(venue, new[] { new { Id = "v13-a", Rule = "v13-r60", CompId }, new { Id = "v13-b", Rule = "v13-r0", CompId }, new { Id = "v13-c", Rule = "v13-r60", CompId } });
            try
            {
                var opened = Api(new { VenueID = "v13-a" }).OpenVenue(null);
                Assert.True(opened.status == 1, opened.code + " " + opened.msg);
                string first = ((OrderVenueDetail)opened.data).Id;
                // Opening the same venue a second time returns 260205, and opening an unknown
                // venue returns 260202.
                Assert.Equal("260205", Api(new { VenueID = "v13-a" }).OpenVenue(null).code);
                Assert.Equal("260202", Api(new { VenueID = "v13-none" }).OpenVenue(null).code);

                // Backdates the first session by 25 minutes. Moving it to b then leaves venue a's
                // time rows summing to 30 under its rule priced 60.
                Seed("UPDATE tbl_order_venue_detail SET StartTime = @Start WHERE Id = @first", new { Start = MinutesAgo(25), first });
                var moved = Api(new { CurrentVenueID = first, ChangedVenueID = "v13-b" }).ChangeVenue(null);
                Assert.True(moved.status == 1, moved.code + " " + moved.msg);
                // After the move, a has status 3 and b status 2. The session id first is kept and
                // now runs on b.
                Assert.Equal(3, Read<int>("SELECT VenueStatus FROM tbl_venue WHERE Id = 'v13-a' AND CompID = @CompId", new { CompId }));
                Assert.Equal(2, Read<int>("SELECT VenueStatus FROM tbl_venue WHERE Id = 'v13-b' AND CompID = @CompId", new { CompId }));
                Assert.Equal(30m, Read<decimal>("SELECT SUM(TotalPrice) FROM tbl_order_venue_time WHERE VenueDetailID = @first", new { first }));

                string second = ((OrderVenueDetail)Api(new { VenueID = "v13-c" }).OpenVenue(null).data).Id;
                // Backdates the second session, on venue c, by 50 minutes. The goods added next
                // are 2 at 6, so 12.
                Seed("UPDATE tbl_order_venue_detail SET StartTime = @Start WHERE Id = @second", new { Start = MinutesAgo(50), second });
                var goods = new { Venue = new { Id = second }, Details = new[] { new { GoodsID = "v13-g", GoodsName = "可乐", Number = 2m, DiscountPrice = 6m, TotalMoney = 12m } } };
                Assert.Equal(1, Api(goods).SaveVenueRestingGoods(null).status);

                // Joins the second session into the first's bill. TimeMoney 90 is the 30 carried
                // from a plus 60 for c, and b's rule priced 0 adds nothing. TotalMoney 102 adds
                // the 12 of goods.
                var joined = Api(new { MainVenueID = first, UnionVenueID = second }).VenueUnionBill(null);
                Assert.True(joined.status == 1, joined.code + " " + joined.msg);
                var bill = JObject.FromObject(joined.data);
                Assert.Equal(2, bill["Sessions"].Count());
                Assert.Equal(90m, (decimal)bill["TimeMoney"]);
                Assert.Equal(102m, (decimal)bill["TotalMoney"]);
                // An unknown venue to join returns 260208. Joining the other way round, with
                // second as main, returns 009901. Moving the second session, which is now joined,
                // returns 260205.
                Assert.Equal("260208", Api(new { MainVenueID = first, UnionVenueID = "v13-none" }).VenueUnionBill(null).code);
                Assert.Equal("009901", Api(new { MainVenueID = second, UnionVenueID = first }).VenueUnionBill(null).code);
                Assert.Equal("260205", Api(new { CurrentVenueID = second, ChangedVenueID = "v13-b" }).ChangeVenue(null).code);

                // Both ticket calls report the same 102: one asked by venue c's id, the other by
                // the first session's id with an end time of now.
                var ticket = JObject.FromObject(Api(new { VenueID = "v13-c" }).GetVenueCreateTicketMsg(null).data);
                Assert.Equal(102m, (decimal)ticket["order"]["TotalMoney"]);
                var preBill = JObject.FromObject(Api(new { Id = first, EndTime = MinutesAgo(0) }).NewGetVenueCreateTicketMsg(null).data);
                Assert.Equal(102m, (decimal)preBill["order"]["TotalMoney"]);
                Assert.Equal(1, Api(new { VenueID = "v13-b" }).GetVenueMemberAndGoodsInfoByVenueID(null).status);

                // The settle body repeats the bill: 30 for the first session, 60 for the second
                // and 12 of goods, paid as 102 in cash code 001.
                var settle = new
                {
                    MainID = first,
                    Order = new { TotalMoney = 102m, DiscountMoney = 102m },
                    Details = new object[]
                    {
                        new { IndustryObjectID = first, GoodsID = "v13-b", GoodsName = "v13-b", Number = 1m, TotalMoney = 30m },
                        new { IndustryObjectID = second, GoodsID = "v13-c", GoodsName = "v13-c", Number = 1m, TotalMoney = 60m },
                        new { IndustryObjectID = second, GoodsID = "v13-g", GoodsType = 0, Number = 2m, DiscountPrice = 6m, TotalMoney = 12m }
                    },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 102m } }
                };
                var settled = Api(settle).VenueConsume(null);
                Assert.True(settled.status == 1, settled.code + " " + settled.msg);
                // The venue details of the order totalling 102 sum to 90, the time charges without
                // the goods. Venue c then ends at status 3, as venue a did when it was left.
                Assert.Equal(90m, Read<decimal>("SELECT SUM(v.TotalMoney) FROM tbl_order_venue_detail v JOIN tbl_order_log o ON o.Id = v.OrderID WHERE v.CompID = @CompId AND o.TotalMoney = 102", new { CompId }));
                Assert.Equal(3, Read<int>("SELECT VenueStatus FROM tbl_venue WHERE Id = 'v13-c' AND CompID = @CompId", new { CompId }));
            }
            finally
            {
                Clear();
                new VenueInfoService(ApiCall.Company(CompId, "api-shop-13")).RemoveCacheList();
            }
        }

        [Fact]
        public void A_bill_refused_for_a_card_not_yet_activated_is_refused_the_same_again()
        {
            Clear();
            // A card with State 9, the not-yet-activated state the test name refers to.
            Seed("INSERT INTO tbl_member_card (Id, CardID, CardName, State, CompID) VALUES ('v13-new', 'V1309', '未激活', 9, @CompId)", new { CompId });
            try
            {
                // Both calls use the same MainID. The second must return the same 009001 as the
                // first, not a refusal for a bill still in progress.
                var bill = new { MainID = "v13-new-bill", Order = new { MemID = "v13-new" } };
                Assert.Equal("009001", Api(bill).VenueConsume(null).code);
                Assert.Equal("009001", Api(bill).VenueConsume(null).code);
            }
            finally
            {
                Clear();
                // Removes the cache key named after this bill in case the calls left it set.
                LuckCache.CacheInstance.DeleteStringNX("VenueConsume:v13-new-bill");
            }
        }

        [Fact]
        public void A_bill_whose_submit_fails_fails_the_same_again()
        {
            // A bill with only a MainID. Both calls must throw CustomValidException, so the failed
            // first submit does not block the second.
            var bill = new { MainID = "v13-failed-bill" };
            try
            {
                Assert.Throws<CustomValidException>(() => Api(bill).VenueConsume(null));
                Assert.Throws<CustomValidException>(() => Api(bill).VenueConsume(null));
            }
            finally
            {
                LuckCache.CacheInstance.DeleteStringNX("VenueConsume:v13-failed-bill");
            }
        }

        [Fact]
        public void A_settled_venue_bill_is_refunded_once_the_way_it_was_paid()
        {
            Clear();
            SeedCompany();
            // A paid venue order of type 9 totalling 40 for the walk-in member. It has one detail
            // with RefundableQty 1 and one cash payment of 40.
            Seed("INSERT INTO tbl_order_log (Id, BillCode, OrderType, MemID, TotalMoney, DiscountMoney, ShopID, CompID) VALUES ('v13-o', 'XF13', 9, 'v13-guest', 40, 40, 'api-shop-13', @CompId)", new { CompId });
            Seed("INSERT INTO tbl_order_venue_detail (Id, OrderID, OrderCode, VenueID, VenueName, TotalMoney, RefundableQty, IsPay, CompID) VALUES ('v13-s', 'v13-o', 'XF13', 'v13-a', 'A', 40, 1, 1, @CompId)", new { CompId });
            Seed("INSERT INTO tbl_order_payment (Id, OrderID, OrderType, PaymentCode, PayAmount, OrderStatus, CompID) VALUES ('v13-p', 'v13-o', 9, '001', 40, 0, @CompId)", new { CompId });
            try
            {
                // extend carries the refundable total of 40, and data lists the single way it was
                // paid.
                var payments = Api(new { Id = "v13-o" }).GetReturnVenueConsumePayments(null);
                Assert.True(payments.status == 1, payments.code + " " + payments.msg);
                Assert.Equal(40m, (decimal)payments.extend);
                var way = JArray.FromObject(payments.data).Single();
                Assert.Equal("001", (string)way["PaymentCode"]);

                // Refunding 30 of a 40 payment returns 300005. The full 40 goes through.
                var wrong = new { Id = "v13-o", RefundPayments = new[] { new { PaymentCode = "001", PayAmount = 30m } } };
                Assert.Equal("300005", Api(wrong).RefundVenueConsume(null).code);
                var refund = new { Id = "v13-o", RefundPayments = new[] { new { PaymentCode = "001", PayAmount = 40m } } };
                var done = Api(refund).RefundVenueConsume(null);
                Assert.True(done.status == 1, done.code + " " + done.msg);
                // After the refund the detail has nothing left to refund, and a new order of type
                // 13 with SourceBillCode XF13 holds 40. The walk-in member's TotalBuy drops from
                // 40 to 0.
                Assert.Equal(0m, Read<decimal>("SELECT RefundableQty FROM tbl_order_venue_detail WHERE Id = 'v13-s'", null));
                Assert.Equal(40m, Read<decimal>("SELECT TotalMoney FROM tbl_order_log WHERE CompID = @CompId AND OrderType = 13 AND SourceBillCode = 'XF13'", new { CompId }));
                Assert.Equal(0m, Read<decimal>("SELECT TotalBuy FROM tbl_member_account WHERE Id = 'v13-acc'", null));
                // Sending the same refund again returns 000001.
                Assert.Equal("000001", Api(refund).RefundVenueConsume(null).code);
            }
            finally
            {
                Clear();
                new SysArgumentService(ApiCall.Company(CompId, "api-shop-13")).RemoveCacheList();
            }
        }

        [Fact]
        public void A_timed_line_stops_once_and_is_billed_again_when_recovered()
        {
            Clear();
            SeedCompany();
            // A timed goods line started 30 minutes ago, with a numeric id that the calls send as
            // a string.
            Seed("INSERT INTO tbl_order_goodstime_detail (Id, OrderID, GoodsID, GoodsName, StartTime, CompID) VALUES (983313001, 'v13-o', 'v13-g', '计时', @Start, @CompId)", new { Start = MinutesAgo(30), CompId });
            try
            {
                // Logs a stop that began 10 minutes ago with a duration of 20.
                var line = new { GoodsTimeDetailID = "983313001", StartTime = MinutesAgo(10).ToString(), ClockStopDuration = "20" };
                var stopped = Api(line).SaveClockStopRecordLog(null);
                Assert.True(stopped.status == 1, stopped.code + " " + stopped.msg);
                // Stopping the same line again returns 350004, and so does a line id that was not
                // seeded.
                Assert.Equal("350004", Api(line).SaveClockStopRecordLog(null).code);
                Assert.Equal("350004", Api(new { GoodsTimeDetailID = "1", StartTime = "20240105100000" }).SaveClockStopRecordLog(null).code);
                // ClockStopState is 2 while the line is stopped and 1 after it is recovered.
                Assert.Equal(2, (int)JObject.FromObject(Api(new { GoodsTimeDetailID = "983313001" }).GetClockStopRecordLog(null).data)["ClockStopState"]);

                // Ends the stop 5 minutes ago. With the stop begun 10 minutes ago, the stored
                // duration becomes 5, replacing the 20 that was sent.
                var recovered = Api(new { GoodsTimeDetailID = "983313001", EndTime = MinutesAgo(5).ToString() }).RecoveryClockStop(null);
                Assert.True(recovered.status == 1, recovered.code + " " + recovered.msg);
                var state = JObject.FromObject(Api(new { GoodsTimeDetailID = "983313001", r = 1 }).GetClockStopRecordLog(null).data);
                Assert.Equal(1, (int)state["ClockStopState"]);
                Assert.Equal(5, (int)state["ClockStopDuration"]);
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_shops_open_notice_sets_the_reminders_of_its_own_open_sessions_only()
        {
            Clear();
            // The venue settings table is not in Tables, so it is cleared here and again in
            // finally, along with its cache.
            ApiCall.DeleteRows(CompId, new[] { "tbl_venue_setting" });
            var context = ApiCall.Company(CompId, "api-shop-13");
            new VenueSettingService(context).RemoveCacheList();
            // Two open sessions with the same start, EndTime 0 and NoticeTime 0. One is in this
            // shop and the other in api-shop-13-b.
            Seed("INSERT INTO tbl_order_venue_detail (Id, StartTime, EndTime, NoticeTime, ShopID, CompID) VALUES ('v13-own', 20260101100000, 0, 0, 'api-shop-13', @CompId), ('v13-other', 20260101100000, 0, 0, 'api-shop-13-b', @CompId)", new { CompId });
            try
            {
                // Saving the notice with RrueMin 30 sets the own session's NoticeTime to its
                // StartTime plus 30 minutes. The other shop's session keeps NoticeTime 0.
                Assert.Equal(1, new VenueSettingService(context).Save(new VenueSetting { IsOpenNotice = 1, RrueMin = 30, CompID = CompId, ShopID = "api-shop-13" }).status);
                Assert.Equal(20260101103000L, Read<long>("SELECT NoticeTime FROM tbl_order_venue_detail WHERE Id='v13-own'", null));
                Assert.Equal(0L, Read<long>("SELECT NoticeTime FROM tbl_order_venue_detail WHERE Id='v13-other'", null));
            }
            finally
            {
                Clear();
                ApiCall.DeleteRows(CompId, new[] { "tbl_venue_setting" });
                new VenueSettingService(context).RemoveCacheList();
            }
        }
    }
}

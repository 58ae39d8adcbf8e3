/*
 * Tests the shift sums the statistics service computes and stores for an operator's shift, against
 * the test database. Seed writes a walk-in card and a member card, an open shift row, four sales,
 * two top-ups and their payments. These are split between the given operator and "other-master"
 * and timestamped five minutes ago, after the shift's start. Each test calls the service and
 * checks either the returned DTO or the sums written back to the shift row. The admin tests first
 * turn on IsAdminWork in the company's settings. Clear runs before each test and in finally so
 * rows from one test never reach another.
 */
using System;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Shifts
{
    /// <summary>
    /// The sums of an operator's shift (DataStatisticsService.GetUserShiftTurnoverStatistics, as
    /// GetShiftTurnOverData calls it, on luck_test): the settled sales the operator made in the
    /// shop since the shift opened, at their full amount with the discounts apart, member and
    /// walk-in visits, the payments by type and what of them came in as money, and the top-ups
    /// with their gifts; another operator's sales and top-ups are left out, unless the company lets
    /// its admin take the shift of the whole company. The open shift keeps the sums. An admin who
    /// recounts another operator's handed-over shift (SaveMGShiftTurnOverDataAgain) gets that
    /// operator's sums only. The payments of a venue session that has no order (OrderID NULL) are
    /// counted in.
    /// </summary>
    public class ShiftTurnoverTests
    {
        private const int CompId = 982109;
        private const string ShopId = "at-st-shop";

        private static void Clear()
        {
            // Covers every table Seed and the venue test write to.
            AppCompany.Clear(CompId, "tbl_member_card", "user_shift_turnover_statistics", "tbl_order_log", "tbl_order_payment", "tbl_topup_log", "tbl_order_venue_detail");
        }

        private static void Seed(string uid)
        {
            // Timestamps are stored as yyyyMMddHHmmss numbers. Five minutes ago is later than the
            // shift's start of 20240101000000 and earlier than the TurnOverTime set to now in the
            // recount test.
            var now = long.Parse(DateTime.Now.AddMinutes(-5).ToString("yyyyMMddHHmmss"));
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Card '0000' is the walk-in card used by sale o2. Card at-st-mem is the member
                // card used by the other sales.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, IsDelete, CompID) VALUES ('at-st-guest', '0000', '散客', 0, 0, @CompId), ('at-st-mem', 'AT009', '交班', 0, 0, @CompId)", new { CompId });
                // TurnOverStatus 0 leaves this shift open, and its sums are written back to this
                // row.
                conn.Execute("INSERT INTO user_shift_turnover_statistics (Id, CompID, ShopID, OperatorUid, StatisticalTime, TurnOverStatus) VALUES ('at-st-shift', @CompId, @ShopId, @uid, 20240101000000, 0)", new { CompId, ShopId, uid });
                // o1 and o2 are the operator's sales, with IsResting 1. o3 is another operator's.
                // o4 has IsResting 0 and is never counted, not even in the admin total of 3. o1's
                // TotalMoney of 100 is its full amount, kept apart from the discount and coupon.
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, MemID, ShopID, IsResting, OrderType, TotalMoney, DiscountMoney, CouponAmount, RevokeState, CreateUid, CreateTime, CompID) VALUES (@Id, @Id, @Mem, @ShopId, @Resting, 2, @Total, @Discount, @Coupon, 0, @Uid, @now, @CompId)", new[]
                {
                    new { Id = "at-st-o1", Mem = "at-st-mem", ShopId, Resting = 1, Total = 100m, Discount = 90m, Coupon = 10m, Uid = uid, now, CompId },
                    new { Id = "at-st-o2", Mem = "at-st-guest", ShopId, Resting = 1, Total = 40m, Discount = 40m, Coupon = 0m, Uid = uid, now, CompId },
                    new { Id = "at-st-o3", Mem = "at-st-mem", ShopId, Resting = 1, Total = 70m, Discount = 70m, Coupon = 0m, Uid = "other-master", now, CompId },
                    new { Id = "at-st-o4", Mem = "at-st-mem", ShopId, Resting = 0, Total = 60m, Discount = 60m, Coupon = 0m, Uid = uid, now, CompId }
                });
                // Each top-up gives 20: t1 of 200 by the operator and t2 of 50 by the other
                // operator.
                conn.Execute("INSERT INTO tbl_topup_log (Id, BillCode, MemID, ShopID, TotalMoney, GiveMoney, RevokeState, CreateUid, CreateTime, CompID) VALUES (@Id, @Id, 'at-st-mem', @ShopId, @Money, 20, 0, @Uid, @now, @CompId)", new[]
                {
                    new { Id = "at-st-t1", ShopId, Money = 200m, Uid = uid, now, CompId },
                    new { Id = "at-st-t2", ShopId, Money = 50m, Uid = "other-master", now, CompId }
                });
                // Property uid feeds @uid, so p4 and p6 are written by "other-master". The top-up
                // payments (type 11, code 004) reference the top-up ids as their OrderID.
                conn.Execute("INSERT INTO tbl_order_payment (Id, OrderID, OrderType, OrderStatus, PaymentCode, PayAmount, ShopID, CreateUid, CreateTime, CompID) VALUES (@Id, @Order, @Type, 0, @Code, @Amount, @ShopId, @uid, @now, @CompId)", new[]
                {
                    new { Id = "at-st-p1", Order = "at-st-o1", Type = 2, Code = "002", Amount = 30m, ShopId, uid, now, CompId },
                    new { Id = "at-st-p2", Order = "at-st-o1", Type = 2, Code = "001", Amount = 50m, ShopId, uid, now, CompId },
                    new { Id = "at-st-p3", Order = "at-st-o2", Type = 2, Code = "001", Amount = 40m, ShopId, uid, now, CompId },
                    new { Id = "at-st-p4", Order = "at-st-o3", Type = 2, Code = "001", Amount = 70m, ShopId, uid = "other-master", now, CompId },
                    new { Id = "at-st-p5", Order = "at-st-t1", Type = 11, Code = "004", Amount = 200m, ShopId, uid, now, CompId },
                    new { Id = "at-st-p6", Order = "at-st-t2", Type = 11, Code = "004", Amount = 50m, ShopId, uid = "other-master", now, CompId }
                });
            }
        }

        [Fact]
        public void A_shift_sums_the_operators_sales_payments_and_top_ups_since_it_opened()
        {
            Clear();
            AppCompany.Settings(CompId);
            var context = AppCompany.Context(CompId, ShopId);
            Seed(context.UID);
            try
            {
                var result = new DataStatisticsService(context).GetUserShiftTurnoverStatistics();
                Assert.True(result.status == 1, result.code + " " + result.msg);
                var data = (UserShiftTurnoverStatisticsDto)result.data;
                // Only the operator's sale payments count: 001 is 50 + 40 = 90, and 002 is 30. p4
                // and the top-up payments do not appear. The format "0.##" drops trailing zeros,
                // giving "90" rather than "90.00".
                Assert.Equal(new[] { "001:90", "002:30" }, data.ConsumeDetail.OrderBy(p => p.code).Select(p => p.code + ":" + p.amount.ToString("0.##")).ToArray());
                // 90 equals the 001 payments alone. The 30 under 002 is not part of it.
                Assert.Equal(90m, data.ConsumeInCome);
                // Only t1's 200. t2 was made by another operator.
                Assert.Equal(200m, data.TopUpInCome);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var shift = conn.QuerySingle("SELECT ConsumeCount, MemberConsumeNum, SankeConsumeNum, ConsumeTotalAmount, TopUpTotalAmount, TopUpGiveAmount, MemberTopUpCount FROM user_shift_turnover_statistics WHERE Id = 'at-st-shift'");
                    // Two counted sales: o1 with a member card and o2 with the walk-in card.
                    Assert.Equal(new[] { 2, 1, 1 }, new int[] { shift.ConsumeCount, shift.MemberConsumeNum, shift.SankeConsumeNum });
                    // 140 is the sum of TotalMoney for o1 and o2 (100 + 40), not what was paid.
                    // The 200 and 20 come from t1 alone.
                    Assert.Equal(new[] { 140m, 200m, 20m }, new decimal[] { shift.ConsumeTotalAmount, shift.TopUpTotalAmount, shift.TopUpGiveAmount });
                    Assert.Equal(1, (int)shift.MemberTopUpCount);
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_shift_counts_the_payments_of_a_venue_session_with_no_order()
        {
            Clear();
            AppCompany.Settings(CompId);
            var context = AppCompany.Context(CompId, ShopId);
            Seed(context.UID);
            // One minute ago, later than the shift's start.
            var now = long.Parse(DateTime.Now.AddMinutes(-1).ToString("yyyyMMddHHmmss"));
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // A venue session with a NULL OrderID.
                conn.Execute("INSERT INTO tbl_order_venue_detail (Id, OrderID, StartTime, EndTime, CompID) VALUES ('at-st-v1', NULL, @now, @now, @CompId)", new { now, CompId });
                // The payment has an empty OrderID and reaches the session only through
                // IndustryObjectID.
                conn.Execute("INSERT INTO tbl_order_payment (Id, OrderID, IndustryObjectID, OrderType, OrderStatus, PaymentCode, PayAmount, ShopID, CreateUid, CreateTime, CompID) VALUES ('at-st-p7', '', 'at-st-v1', 2, 0, '001', 25, @ShopId, @uid, @now, @CompId)", new { ShopId, uid = context.UID, now, CompId });
            }
            try
            {
                var result = new DataStatisticsService(context).GetUserShiftTurnoverStatistics();
                Assert.True(result.status == 1, result.code + " " + result.msg);
                var data = (UserShiftTurnoverStatisticsDto)result.data;
                // 001 grows from 90 to 115 by the session's 25. 002 stays at 30.
                Assert.Equal(new[] { "001:115", "002:30" }, data.ConsumeDetail.OrderBy(p => p.code).Select(p => p.code + ":" + p.amount.ToString("0.##")).ToArray());
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void An_admin_shift_of_the_whole_company_sums_every_operators_sales_and_top_ups()
        {
            Clear();
            AppCompany.Settings(CompId);
            var context = AppCompany.Context(CompId, ShopId);
            // With UserCode "admin" and the IsAdminWork setting below, the whole company's shift
            // is summed.
            context.UserCode = "admin";
            Seed(context.UID);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // UPDATE only changes an existing row, so it has to follow AppCompany.Settings.
                conn.Execute("UPDATE sys_consume_config SET IsAdminWork = 1 WHERE CompID = @CompId", new { CompId });
            }
            try
            {
                var result = new DataStatisticsService(context).GetUserShiftTurnoverStatistics();
                Assert.True(result.status == 1, result.code + " " + result.msg);
                var data = (UserShiftTurnoverStatisticsDto)result.data;
                // 3 counts o1, o2 and o3. o4 is still resting.
                Assert.Equal(3, data.ConsumeCount);
                // 160 is the 001 payments of the three sales: 50 + 40 + 70.
                Assert.Equal(160m, data.ConsumeInCome);
                // Both top-ups now count, 200 + 50 = 250.
                Assert.Equal(2, data.MemberTopUpCount);
                Assert.Equal(250m, data.TopUpTotalAmount);
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void An_admin_recounting_an_operators_handed_over_shift_sums_that_operators_sales_and_top_ups_only()
        {
            Clear();
            // Cleared before and after, since this test inserts a user row.
            AppCompany.Clear(CompId, "tbl_user");
            AppCompany.Settings(CompId);
            var context = AppCompany.Context(CompId, ShopId);
            context.UserCode = "admin";
            // The shift and its sales belong to at-st-op, who is not the admin running the
            // recount.
            Seed("at-st-op");
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("UPDATE sys_consume_config SET IsAdminWork = 1 WHERE CompID = @CompId", new { CompId });
                // Handing the shift over with TurnOverTime set to now keeps the seeded rows,
                // timestamped five minutes ago, inside the shift.
                conn.Execute("UPDATE user_shift_turnover_statistics SET TurnOverStatus = 1, TurnOverTime = @end WHERE Id = 'at-st-shift'", new { end = long.Parse(DateTime.Now.ToString("yyyyMMddHHmmss")) });
                conn.Execute("INSERT INTO tbl_user (Id, UserName, ShopID, CompID) VALUES ('at-st-op', '收银员', @ShopId, @CompId)", new { ShopId, CompId });
            }
            // Called after the tbl_user insert and again in finally after that row is removed.
            new MasterService(context).RemoveCacheList();
            try
            {
                var result = new DataStatisticsService(context).SaveMGShiftTurnOverDataAgain("at-st-shift");
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var shift = conn.QuerySingle("SELECT ConsumeCount, TopUpTotalAmount FROM user_shift_turnover_statistics WHERE Id = 'at-st-shift'");
                    // 2 and 200 are the operator's own sums. The company-wide 3 and 250 do not
                    // apply, even with IsAdminWork on and an admin context.
                    Assert.Equal(2, (int)shift.ConsumeCount);
                    Assert.Equal(200m, (decimal)shift.TopUpTotalAmount);
                }
            }
            finally
            {
                Clear();
                AppCompany.Clear(CompId, "tbl_user");
                new MasterService(context).RemoveCacheList();
            }
        }
    }
}

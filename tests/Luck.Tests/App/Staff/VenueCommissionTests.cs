/*
 * Runs the staff-commission consumer of OrderTaskQueueService for a venue order against the
 * business database, then reads back the commission log rows for the bill code. Clear is called
 * before and after, so the seeded venue, staff member and earlier log row are the company's only
 * rows in those tables. The test seeds those rows and calls the consumer with one venue line, one
 * staff entry and one payment. It then expects exactly one log row for the bill, naming that staff
 * member with Project 5 where the seeded row had 3.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Staff
{
    /// <summary>
    /// A venue sale's staff commission worked out again for its bill
    /// (OrderTaskQueueService.ConsumeCalculateStaffCommissionSynchro for a venue order, on
    /// luck_test): the staff member named with an amount gets that amount for the timed venue line,
    /// in place of the bill's earlier entry.
    /// </summary>
    public class VenueCommissionTests
    {
        /// <summary>
        /// Every seeded row, query and cleanup is scoped to this company id, which keeps the test's
        /// rows apart from any other company's.
        /// </summary>
        private const int CompId = 982131;
        private const string ShopId = "at-vc-shop";

        /// <summary>
        /// RemoveCacheList runs on both services so that any staff or venue lists they hold for
        /// this company are dropped along with the rows.
        /// </summary>
        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_venue", "tbl_staff", "tbl_staff_commission_log");
            var context = ApiCall.Company(CompId, ShopId);
            new StaffInfoService(context).RemoveCacheList();
            new VenueInfoService(context).RemoveCacheList();
        }

        [Fact]
        public void The_named_staff_member_gets_the_amount_in_place_of_the_bills_earlier_entry()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_venue (Id, ShopID, VenueName, VenueStatus, IsDelete, CompID) VALUES ('at-vc-venue', @ShopId, '一号台', 1, 0, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ClassID, ShopID, IsDelete, CompID) VALUES ('at-vc-staff', '陪练', 'at-vc-class', @ShopId, 0, @CompId)", new { ShopId, CompId });
                // The earlier entry shares the bill code AT-VC-1 with the order below. The final
                // Single() passes only if this row is gone or rewritten, not joined by a second
                // row.
                conn.Execute("INSERT INTO tbl_staff_commission_log (Id, StaffID, StaffType, ShopID, OrderCode, Project, CreateTime, CompID) VALUES ('at-vc-old', 'at-vc-staff', 10, @ShopId, 'AT-VC-1', 3, 20240101100000, @CompId)", new { ShopId, CompId });
            }
            try
            {
                // DiscountMoney, the detail's TotalMoney and the payment's PayAmount are all 30,
                // so the order, its line and its payment agree.
                var order = new OrderLog { Id = "at-vc-o", BillCode = "AT-VC-1", ShopID = ShopId, DiscountMoney = 30, CreateTime = 20240101100000, CompID = CompId };
                var details = new List<VenueOrderDetailInputDto> { new VenueOrderDetailInputDto { IndustryObjectID = "at-vc-venue", GoodsID = "at-vc-venue", GoodsType = 3, Number = 1, TotalMoney = 30 } };
                // The 5 given here is the value the log's Project must hold afterwards.
                var staffs = new List<OrderStaffCommissionDto> { new OrderStaffCommissionDto { StaffId = "at-vc-staff", CommissionMoney = 5 } };
                var payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 30 } };
                // Only the details, staff and payment lists are given; every other list argument
                // is null, and the member card has an empty LevelID.
                new OrderTaskQueueService(AppCompany.Context(CompId, ShopId)).ConsumeCalculateStaffCommissionSynchro((int)OrderTypeEnum.Venue, order, null, null, null, details, null, staffs, null, payments, new MemCard { Id = "at-vc-mem", LevelID = "" });
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Single() throws on zero rows or on two, so this fails both when nothing is
                    // written and when the old entry survives beside the new one.
                    var log = conn.Query("SELECT StaffID, Project FROM tbl_staff_commission_log WHERE CompID = @CompId AND OrderCode = 'AT-VC-1'", new { CompId }).Single();
                    Assert.Equal("at-vc-staff", (string)log.StaffID);
                    Assert.Equal(5m, (decimal)log.Project);
                }
            }
            finally
            {
                // Cleanup sits in finally, so a failed assertion still removes the seeded rows and
                // cached lists.
                Clear();
            }
        }
    }
}

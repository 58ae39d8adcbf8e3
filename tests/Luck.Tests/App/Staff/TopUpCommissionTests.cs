/*
 * Seeds a member, two staff members of different classes and two top-up plans, one for class1 and
 * one with an empty staff class. It tops up 100 through TopUpOrderService with both staff named
 * and reads back the commission rows. Seed clears first and then writes the company settings, and
 * Bill builds a new top-up on every call. The first test then revokes its top-up and checks that
 * the rows add up to nothing. The second switches the company to shared commissions before topping
 * up.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Staff
{
    /// <summary>
    /// The staff commission of a top-up by plan (TopUpOrderService.TopUp with its staff, as the
    /// top-up action calls it, on luck_test): each staff member is paid the "other" rate of the
    /// top-up plan that fits their staff class best, else of the company-wide plan, on the amount
    /// topped up; revoking the top-up books the opposite of each commission. Where the company shares
    /// a sale's commission among its staff, each gets the highest commission divided among them.
    /// </summary>
    public class TopUpCommissionTests
    {
        private const int CompId = 982108;
        private const string ShopId = "at-sc-shop";

        private static void Clear()
        {
            // Also drops the staff and plan services' cached lists, so the plans seeded next are
            // the ones read.
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_staff", "tbl_staff_commission_plan", "tbl_staff_commission_log",
                "tbl_topup_log", "tbl_order_payment", "tbl_member_money_log", "tbl_member_balance_changesrecord");
            var context = ApiCall.Company(CompId, ShopId);
            new StaffInfoService(context).RemoveCacheList();
            new StaffCommissionPlanService(context).RemoveCacheList();
        }

        private static void Seed()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-sc-lv', '普通', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-sc-mem', 'AT008', '提成', 'at-sc-lv', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-sc-acc', 'at-sc-mem', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ClassID, ShopID, IsDelete, CompID) VALUES (@Id, @Id, @Class, @ShopId, 0, @CompId)", new[]
                {
                    new { Id = "at-sc-staff1", Class = "at-sc-class1", ShopId, CompId },
                    new { Id = "at-sc-staff2", Class = "at-sc-class2", ShopId, CompId }
                });
                // Both plans have ComissionModel 2 and OtherUnit 0, with no shop, level or goods
                // limits. plan1 pays 5 to class1; plan0, with an empty StaffClassID, is where
                // staff2 falls, as class2 has no plan of its own.
                conn.Execute("INSERT INTO tbl_staff_commission_plan (Id, ComissionModel, ShopID, MemLevelID, StaffClassID, GoodsID, Other, OtherUnit, IsDelete, CompID) VALUES (@Id, 2, '', '', @Class, '', @Rate, 0, 0, @CompId)", new[]
                {
                    new { Id = "at-sc-plan1", Class = "at-sc-class1", Rate = 5m, CompId },
                    new { Id = "at-sc-plan0", Class = "", Rate = 2m, CompId }
                });
            }
        }

        /// <summary>
        /// The Remark gets a new Guid on every call, so no two bills built here carry the same
        /// remark.
        /// </summary>
        private static TopupBillDto Bill()
        {
            return new TopupBillDto
            {
                Order = new TopUpOrderDto { MemID = "at-sc-mem", TotalMoney = 100m, RealMoney = 100m, Remark = System.Guid.NewGuid().ToString("N") },
                Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 100m } },
                Staffs = new List<OrderStaffCommissionDto> { new OrderStaffCommissionDto { StaffId = "at-sc-staff1" }, new OrderStaffCommissionDto { StaffId = "at-sc-staff2" } }
            };
        }

        [Fact]
        public void Each_staff_member_earns_the_rate_of_the_plan_for_their_class()
        {
            Seed();
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var result = new TopUpOrderService(context).TopUp(Bill());
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var logs = conn.Query("SELECT StaffID, Other FROM tbl_staff_commission_log WHERE CompID = @CompId ORDER BY StaffID", new { CompId }).ToList();
                    Assert.Equal(new[] { "at-sc-staff1", "at-sc-staff2" }, logs.Select(p => (string)p.StaffID).ToArray());
                    // staff1 gets plan1's 5% of 100 = 5. staff2 gets plan0's 2% of 100 = 2.
                    Assert.Equal(new[] { 5m, 2m }, logs.Select(p => (decimal)p.Other).ToArray());
                }

                string orderId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Seed cleared the table, so the top-up just made is the only one of this
                    // company.
                    orderId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_topup_log WHERE CompID = @CompId", new { CompId });
                }
                var revoked = new TopUpOrderService(context).RevokeTopUpOrder(new RevokeTopUpOrderDto { OrderID = orderId });
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var sums = conn.Query("SELECT StaffID, SUM(Other) AS Other, COUNT(*) AS Logs FROM tbl_staff_commission_log WHERE CompID = @CompId GROUP BY StaffID ORDER BY StaffID", new { CompId }).ToList();
                    // After the revoke, each staff member has 2 rows, the commission and its
                    // opposite, whose Other sums to 0.
                    Assert.Equal(new[] { "at-sc-staff1:0:2", "at-sc-staff2:0:2" }, sums.Select(p => string.Format("{0}:{1:0.##}:{2}", p.StaffID, p.Other, p.Logs)).ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void A_shared_commission_gives_each_staff_member_the_highest_divided_among_them()
        {
            Seed();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // Turned on after Seed has run AppCompany.Settings, as the shared way has to be
                // set before the top-up below.
                conn.Execute("UPDATE sys_consume_config SET ManyStaffCommissionWay = 1 WHERE CompID = @CompId", new { CompId });
            }
            try
            {
                var result = new TopUpOrderService(AppCompany.Context(CompId, ShopId)).TopUp(Bill());
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The highest commission is staff1's 5. Shared between the 2 staff, that gives
                    // 5 / 2 = 2.5 each, so staff2's own 2 is not used.
                    Assert.Equal(new[] { 2.5m, 2.5m }, conn.Query<decimal>("SELECT Other FROM tbl_staff_commission_log WHERE CompID = @CompId ORDER BY StaffID", new { CompId }).ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

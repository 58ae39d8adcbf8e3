/*
 * Seeds a member with card and account, two goods at price 10, one staff member and a per-time
 * plan for only one of the goods. It sells a count-card recharge of both goods through
 * RechargeCountOrderService and reads back the staff member's commission rows. The staff member is
 * named once on the bill, not on the detail lines, yet every line gets a row. Clearing runs before
 * seeding and in finally, and also resets the staff and plan services' cached lists.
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
    /// The staff commission of a count-card recharge (RechargeCountOrderService.RechargeCount with
    /// its staff, as RechargeCount calls it, on luck_test): by a per-time plan of the goods the staff
    /// member earns the plan's amount for each time sold; with no plan of the goods' model the
    /// line earns nothing.
    /// </summary>
    public class CountRechargeCommissionTests
    {
        private const int CompId = 982121;
        private const string ShopId = "at-cc-shop";

        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_goods", "tbl_staff", "tbl_staff_commission_plan", "tbl_staff_commission_log",
                "tbl_recharge_count_log", "tbl_recharge_count_detail", "tbl_member_count_card", "tbl_member_count_log", "tbl_order_payment", "tbl_member_point_log");
            // The staff and plan lists are dropped from cache after the tables are cleared, so the
            // services do not answer from lists built before the rows were removed.
            var context = ApiCall.Company(CompId, ShopId);
            new StaffInfoService(context).RemoveCacheList();
            new StaffCommissionPlanService(context).RemoveCacheList();
        }

        [Fact]
        public void A_per_time_plan_pays_its_amount_for_each_time_sold()
        {
            Clear();
            // Settings are written after Clear, so the recharge runs with the company's settings
            // in place.
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-cc-lv', '普通', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-cc-mem', 'AT019', '充次', 'at-cc-lv', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('at-cc-acc', 'at-cc-mem', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsClass, Price, IsGift, IsDelete, CompID) VALUES (@Id, @Id, @Id, '', 10, 0, 0, @CompId)", new[] { new { Id = "at-cc-wash", CompId }, new { Id = "at-cc-wax", CompId } });
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ClassID, ShopID, IsDelete, CompID) VALUES ('at-cc-staff', '洗车工', 'at-cc-class', @ShopId, 0, @CompId)", new { ShopId, CompId });
                // The plan names at-cc-wash by GoodsID, with empty level, staff class and goods
                // class, ComissionModel 3 and Project 3 for each time. at-cc-wax has no plan at
                // all.
                conn.Execute("INSERT INTO tbl_staff_commission_plan (Id, ComissionModel, ComissionType, ShopID, MemLevelID, StaffClassID, GoodsID, GoodsClassID, Project, ProjectUnit, IsDelete, CompID) VALUES ('at-cc-plan', 3, 1, @ShopId, '', '', 'at-cc-wash', '', 3, 1, 0, @CompId)", new { ShopId, CompId });
            }
            try
            {
                // The bill's 80 is 5 × 10 for wash plus 3 × 10 for wax, paid in full by one
                // payment under code 001.
                var bill = new RechargeCountBillDto
                {
                    Order = new RechargeCountOrderDto { MemID = "at-cc-mem", TotalMoney = 80m, DiscountMoney = 80m },
                    Details = new List<MemRechargeCountDetailDto>
                    {
                        new MemRechargeCountDetailDto { GoodsID = "at-cc-wash", Number = 5, TotalMoney = 50m, DiscountPrice = 10m, Staffs = new List<OrderStaffCommissionDto>() },
                        new MemRechargeCountDetailDto { GoodsID = "at-cc-wax", Number = 3, TotalMoney = 30m, DiscountPrice = 10m, Staffs = new List<OrderStaffCommissionDto>() }
                    },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 80m } },
                    Staffs = new List<OrderStaffCommissionDto> { new OrderStaffCommissionDto { StaffId = "at-cc-staff" } }
                };
                var result = new RechargeCountOrderService(AppCompany.Context(CompId, ShopId)).RechargeCount(bill);
                Assert.True(result.status == 1, result.code + " " + result.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var logs = conn.Query("SELECT GoodsID, Project FROM tbl_staff_commission_log WHERE CompID = @CompId AND StaffID = 'at-cc-staff' ORDER BY GoodsID", new { CompId }).ToList();
                    // Wash earns 5 × 3 = 15. Wax, without a plan, still has a row, but at 0. The
                    // 0.## format drops trailing zeros, so a stored 15.00 reads as 15.
                    Assert.Equal(new[] { "at-cc-wash:15", "at-cc-wax:0" }, logs.Select(p => string.Format("{0}:{1:0.##}", p.GoodsID, p.Project)).ToArray());
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

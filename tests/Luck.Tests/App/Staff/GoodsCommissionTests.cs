/*
 * Seeds a member's settled goods bill of 100 with one line and two payments, one staff member
 * named in the line's Staff JSON and a plan for that goods. It runs GoodsConsumeCalculateStaff on
 * the bill twice, each time with a fresh service and context, then checks the commission rows
 * left. The check expects exactly one row, with the rates applied to the two payment shares.
 * Clearing before seeding and in finally also resets the staff and plan services' cached lists.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Staff
{
    /// <summary>
    /// A goods sale's staff commission worked out again for its order
    /// (OrderTaskQueueService.GoodsConsumeCalculateStaff as the GoodsConsumeCalculateStaff action
    /// calls it, on luck_test): the staff member named on a line earns by the goods' plan, the
    /// "money" rate on the share paid from the stored value and the "other" rate on the share paid
    /// otherwise; working it out a second time replaces the bill's entries.
    /// </summary>
    public class GoodsCommissionTests
    {
        private const int CompId = 982116;
        private const string ShopId = "at-gs-shop";

        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_member_card", "tbl_member_level", "tbl_goods", "tbl_staff", "tbl_staff_commission_plan", "tbl_staff_commission_log",
                "tbl_order_log", "tbl_order_detail", "tbl_order_payment");
            var context = ApiCall.Company(CompId, ShopId);
            new StaffInfoService(context).RemoveCacheList();
            new StaffCommissionPlanService(context).RemoveCacheList();
        }

        [Fact]
        public void The_lines_staff_earn_the_goods_plan_rates_on_the_shares_paid_by_balance_and_otherwise()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, IsDelete, CompID) VALUES ('at-gs-lv', '普通', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, State, IsDelete, CompID) VALUES ('at-gs-mem', 'AT014', '提成', 'at-gs-lv', 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsClass, Price, IsGift, SpecsType, IsDelete, CompID) VALUES ('at-gs-g1', 'GS1', '洗剪吹', '', 50, 0, 0, 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ClassID, ShopID, IsDelete, CompID) VALUES ('at-gs-staff', '理发师', 'at-gs-class', @ShopId, 0, @CompId)", new { ShopId, CompId });
                // The plan is for the goods itself: Money 10 and Other 5, both with unit 0. With
                // the numbers below, unit 0 works as a percentage of the share paid.
                conn.Execute("INSERT INTO tbl_staff_commission_plan (Id, ComissionModel, ComissionType, ShopID, MemLevelID, StaffClassID, GoodsID, GoodsClassID, Money, MoneyUnit, Other, OtherUnit, IsDelete, CompID) VALUES ('at-gs-plan', 5, 0, @ShopId, '', '', 'at-gs-g1', '', 10, 0, 5, 0, 0, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, MemID, ShopID, IsResting, OrderType, TotalMoney, DiscountMoney, CreateTime, CompID) VALUES ('at-gs-o', 'AT-GS-1', 'at-gs-mem', @ShopId, 1, 2, 100, 100, 20240101100000, @CompId)", new { ShopId, CompId });
                // The line is 2 × 50 = 100. It names its staff in the Staff column as JSON,
                // carrying StaffId and the line's own OrderDetailID.
                conn.Execute("INSERT INTO tbl_order_detail (Id, OrderID, GoodsID, GoodsCode, GoodsName, GoodsType, Number, DiscountPrice, TotalMoney, Staff, CompID) VALUES ('at-gs-d1', 'at-gs-o', 'at-gs-g1', 'GS1', '洗剪吹', 1, 2, 50, 100, '[{\"StaffId\":\"at-gs-staff\",\"OrderDetailID\":\"at-gs-d1\"}]', @CompId)", new { CompId });
                // The 100 is paid as 60 under code 002 and 40 under code 001, the two shares the
                // plan's rates apply to.
                conn.Execute("INSERT INTO tbl_order_payment (Id, OrderID, OrderType, OrderStatus, PaymentCode, PayAmount, ShopID, CompID) VALUES ('at-gs-p1', 'at-gs-o', 2, 0, '002', 60, @ShopId, @CompId), ('at-gs-p2', 'at-gs-o', 2, 0, '001', 40, @ShopId, @CompId)", new { ShopId, CompId });
            }
            try
            {
                new OrderTaskQueueService(AppCompany.Context(CompId, ShopId)).GoodsConsumeCalculateStaff("at-gs-o");
                // The second run over the same bill.
                new OrderTaskQueueService(AppCompany.Context(CompId, ShopId)).GoodsConsumeCalculateStaff("at-gs-o");
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Single() fails if the second run added a row rather than replacing the
                    // first.
                    var log = conn.Query("SELECT StaffID, OrderCode, Money, Other FROM tbl_staff_commission_log WHERE CompID = @CompId", new { CompId }).Single();
                    Assert.Equal("at-gs-staff", (string)log.StaffID);
                    Assert.Equal("AT-GS-1", (string)log.OrderCode);
                    // Money is 10% of 60 = 6 and Other is 5% of 40 = 2.
                    Assert.Equal(new[] { 6m, 2m }, new decimal[] { log.Money, log.Other });
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

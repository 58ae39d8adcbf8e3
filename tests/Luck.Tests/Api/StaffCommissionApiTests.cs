/*
 * Drives the staff commission endpoints of GeneralInterfaceController and
 * StatisticalReportController, and StaffCommissionLogService directly, against the business MySQL
 * database for one test company. Each test seeds rows with Dapper, calls the API through
 * ApiCall.With with an anonymous body and a company context, and reads the JSON result back
 * through JArray or JObject. The staff ids are reused across tests, so every test clears the
 * company's staff rows, and the log tables it uses, both before seeding and again in finally.
 * Without that cleanup a fixed id such as api21-s1 would collide with rows left by another test or
 * an aborted run.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Staff commission (GeneralInterfaceController): GetStaffAutomaticCommissionType lists the operator's
    /// staff of the shop whose automatic commission types hold the type asked, narrowed by the role
    /// flags sent, and only for a company with the automatic commission module (the trial version
    /// has it); an operator left out gets 990038, a commission plan sync without shops 990003.
    /// </summary>
    public class StaffCommissionApiTests
    {
        /// <summary>
        /// Company id shared by every test here. Clean and DeleteRows scope their deletes to it, so
        /// it must not be used by another test class.
        /// </summary>
        private const int CompId = 981321;

        /// <summary>
        /// Deletes only the tbl_staff rows of CompId. The commission and order logs are removed
        /// separately through ApiCall.DeleteRows with each test's table list.
        /// </summary>
        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_staff WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void The_operators_staff_with_an_automatic_commission_type_are_listed()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-21");
            // the company's modules: the trial version's, as the server reads them
            context.SystemType = 3;
            context.VersionType = 1;
            // Flushes the module cache for system type 3 and version 1, and then the company's
            // cached module list, so the module check reads the trial version's modules again
            // instead of a list cached by an earlier run.
            new Luck.Server.Application.SoftModuleService().FlushCache("3", "1");
            LuckCache.CacheInstance.Remove("CompModule:" + context.CompCode + ":All");
            Clean();
            // Four staff cover the filters. s1 and s2 belong to operator api21-op in api-shop-21
            // and carry type 2, s1 inside the list '1,2' and s2 as '2'. s3 belongs to another
            // operator and s4 to another shop, and the first assertion shows both are left out. s1
            // has IsReg 1 and IsPay 0, and s2 the reverse.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_staff (Id, StaffName, ShopID, AscriptionUserID, AutomaticCommissionType, IsReg, IsPay, CompID) VALUES
                    ('api21-s1', '开卡员', 'api-shop-21', 'api21-op', '1,2', 1, 0, @CompId),
                    ('api21-s2', '理疗师', 'api-shop-21', 'api21-op', '2', 0, 1, @CompId),
                    ('api21-s3', '别人的', 'api-shop-21', 'api21-other', '2', 1, 1, @CompId),
                    ('api21-s4', '别店的', 'api-shop-21b', 'api21-op', '2', 1, 1, @CompId)", new { CompId });
            try
            {
                // Type 2 matches s1 through its comma list as well as s2's single value. The ids
                // are sorted before comparing because the order of the response is not part of the
                // check.
                var all = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { userid = "api21-op", type = "2" }, context).GetStaffAutomaticCommissionType(null).data);
                Assert.Equal(new[] { "api21-s1", "api21-s2" }, all.Select(p => (string)p["Id"]).OrderBy(p => p).ToArray());
                // Adding IsReg=1 narrows the list to staff with that flag set, so s1 (IsReg 1)
                // stays and s2 (IsReg 0) drops out.
                var reg = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { userid = "api21-op", type = "2", IsReg = "1" }, context).GetStaffAutomaticCommissionType(null).data);
                Assert.Equal("api21-s1", (string)Assert.Single(reg)["Id"]);

                // A second context with the same CompId but a different company code. Its module
                // list is put in the cache by hand and holds only staff.commission, so the call
                // finds no automatic commission module and returns null data.
                var without = CountCardDeductApiTests.Company(CompId, "api-shop-21");
                without.CompCode = "api981321b";
                LuckCache.CacheInstance.Add("CompModule:" + without.CompCode + ":All", "[\"staff.commission\"]", 60);
                Assert.Null(ApiCall.With(new GeneralInterfaceController(), new { userid = "api21-op", type = "1" }, without).GetStaffAutomaticCommissionType(null).data);
                Assert.Equal("990038", ApiCall.With(new GeneralInterfaceController(), new { type = "2" }, context).GetStaffAutomaticCommissionType(null).code);
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { CommissionPlanIds = "p1", SyncType = "1", Priority = "0" }, context).BatchSyncCommissionPlan(null).code);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void The_commission_report_sums_the_commission_of_staff_with_text_ids()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-21");
            // The report reads both the commission log and the order log, so both tables are
            // cleared along with the staff before and after the test.
            var tables = new[] { "tbl_staff_commission_log", "tbl_order_log" };
            Clean();
            ApiCall.DeleteRows(CompId, tables);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // One staff with a text id, one order with RevokeState 0, and one commission log
                // of 10 that points to the order by OrderCode and to the staff by StaffID.
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ShopID, CompID) VALUES ('api21-s1', '技师', 'api-shop-21', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, ShopID, RevokeState, CompID) VALUES ('api21-o1', 'api21-o1', 'api-shop-21', 0, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_staff_commission_log (Id, StaffID, StaffType, ShopID, OrderCode, Money, CreateTime, CompID) VALUES ('api21-c1', 'api21-s1', 5, 'api-shop-21', 'api21-o1', 10, 20240106120000, @CompId)", new { CompId });
            }
            try
            {
                // The start and end bracket the seeded CreateTime. Both are yyyyMMddHHmmss values
                // sent as strings.
                var result = ApiCall.With(new StatisticalReportController(), new { shopId = "api-shop-21", startCreateTime = "20240106000000", endCreateTime = "20240106235959" }, context).StaffCommissionReport(null);
                Assert.Equal("000000", result.code);
                // dic must hold exactly one row, because Assert.Single fails on zero rows or on
                // several.
                var row = (JObject)Assert.Single(JObject.FromObject(result.data)["dic"]);
                Assert.Equal("技师", (string)row["StaffName"]);
                // SumCommission comes back as text with two decimals, so the single log of 10
                // reads as "10.00".
                Assert.Equal("10.00", (string)row["SumCommission"]);
            }
            finally
            {
                Clean();
                ApiCall.DeleteRows(CompId, tables);
            }
        }

        [Fact]
        public void The_top_three_staff_sum_each_staffs_commission()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-21");
            var tables = new[] { "tbl_staff_commission_log" };
            Clean();
            ApiCall.DeleteRows(CompId, tables);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ShopID, CompID) VALUES ('api21-s1', '技师', 'api-shop-21', @CompId), ('api21-s2', '店长', 'api-shop-21', @CompId)", new { CompId });
                // s1 has two logs of 10 and s2 has one of 15. Summed per staff, s1 leads with 20
                // over 15, even though each of its single logs is smaller than s2's.
                conn.Execute(@"INSERT INTO tbl_staff_commission_log (Id, StaffID, StaffType, ShopID, OrderCode, Money, CreateTime, CompID) VALUES
                    ('api21-c1', 'api21-s1', 5, 'api-shop-21', 'api21-o1', 10, 20240106120000, @CompId),
                    ('api21-c2', 'api21-s1', 5, 'api-shop-21', 'api21-o2', 10, 20240106130000, @CompId),
                    ('api21-c3', 'api21-s2', 5, 'api-shop-21', 'api21-o3', 15, 20240106140000, @CompId)", new { CompId });
            }
            try
            {
                // Calls the service directly with only the shop id set. The other arguments are
                // passed as null or 0.
                var top = new Luck.Garvetra.Application.StaffCommissionLogService(context).GetByStaffName("api-shop-21", null, null, 0, null, null);
                // The order of the pairs is checked, with the highest sum first. Commission is
                // formatted to two decimals so it compares as text.
                Assert.Equal(new[] { "技师:20.00", "店长:15.00" }, top.Select(p => p.StaffName + ":" + p.Commission.ToString("0.00")).ToArray());
            }
            finally
            {
                Clean();
                ApiCall.DeleteRows(CompId, tables);
            }
        }

        [Fact]
        public void The_app_commission_summary_counts_the_sales_of_oil_orders()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-21");
            var tables = new[] { "tbl_staff_commission_log", "tbl_order_log" };
            Clean();
            ApiCall.DeleteRows(CompId, tables);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_staff (Id, StaffName, ShopID, CompID) VALUES ('api21-s1', '加油员', 'api-shop-21', @CompId), ('api21-s2', '收银员', 'api-shop-21', @CompId)", new { CompId });
                // o1 has OrderType 10 and DiscountMoney 200, and o2 has OrderType 1 and
                // DiscountMoney 50. Both have IsResting 1 and Status 1 and are not revoked.
                conn.Execute(@"INSERT INTO tbl_order_log (Id, BillCode, ShopID, IsResting, OrderType, Status, RevokeState, DiscountMoney, CreateTime, CompID) VALUES
                    ('api21-o1', 'api21-o1', 'api-shop-21', 1, 10, 1, 0, 200, 20240106120000, @CompId), ('api21-o2', 'api21-o2', 'api-shop-21', 1, 1, 1, 0, 50, 20240106130000, @CompId)", new { CompId });
                // s1's commission of 4 (StaffType 8) sits on o1, and s2's commission of 5
                // (StaffType 5) sits on o2.
                conn.Execute(@"INSERT INTO tbl_staff_commission_log (Id, StaffID, StaffType, ShopID, OrderCode, Money, CreateTime, CompID) VALUES
                    ('api21-c1', 'api21-s1', 8, 'api-shop-21', 'api21-o1', 4, 20240106120000, @CompId), ('api21-c2', 'api21-s2', 5, 'api-shop-21', 'api21-o2', 5, 20240106130000, @CompId)", new { CompId });
            }
            try
            {
                // Both type 8 and type 0 must name s1 as the top seller with SalesMoney 200. That
                // figure is the DiscountMoney of its order o1, not its commission of 4. Here
                // StartTime and EndTime are sent as numbers.
                foreach (var type in new[] { 8, 0 })
                {
                    var result = ApiCall.With(new StatisticalReportController(), new { ComissionType = type, ShopId = "api-shop-21", StartTime = 20240106000000, EndTime = 20240106235959 }, context).GetTotalStaffCommissionData(null);
                    var top = JObject.FromObject(result.data)["TopOneSalesStaff"];
                    Assert.Equal("加油员", (string)top["Name"]);
                    Assert.Equal(200m, (decimal)top["SalesMoney"]);
                }
            }
            finally
            {
                Clean();
                ApiCall.DeleteRows(CompId, tables);
            }
        }
    }
}

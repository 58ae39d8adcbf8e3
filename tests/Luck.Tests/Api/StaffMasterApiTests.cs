/*
 * Runs the operator-to-staff link actions of GeneralInterfaceController against the MySQL business
 * database, under a company id not used by the other classes shown here. Rows are first written
 * with direct SQL and the two services' caches are reset. Each action is then called through
 * ApiCall.With, with a fresh controller, an anonymous body and the shared context. Clean removes
 * the rows before seeding and again in finally, so a failed assertion leaves nothing behind for
 * the next run.
 */
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Staff and operators: an operator linked to a staff member by GeneralInterfaceController.AddStaffMaster
    /// leaves the unlinked operators' list, is found by GetStaffMaster and listed with the staff's
    /// name by GetStaffMasterList; linking the same operator again gets 990108 and a link without
    /// an operator 009902.
    /// </summary>
    public class StaffMasterApiTests
    {
        private const int CompId = 981303;

        /// <summary>
        /// Deletes the company's operators, staff and links in one multi-statement command. It runs
        /// before seeding, to clear what an aborted run left, and again in finally.
        /// </summary>
        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_user WHERE CompID=@CompId; DELETE FROM tbl_staff WHERE CompID=@CompId; DELETE FROM tbl_staff_master WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void An_operator_is_linked_to_one_staff_member_once()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-3");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_user (Id, UserName, UserAccount, ShopID, CompID) VALUES ('api3-u1', '收银甲', 'a1', 'api-shop-3', @CompId), ('api3-u2', '收银乙', 'a2', 'api-shop-3', @CompId);
                    INSERT INTO tbl_staff (Id, StaffName, Mobile, ShopID, CompID) VALUES ('api3-s1', '技师一', '13900000003', 'api-shop-3', @CompId);", new { CompId });
            // The seed rows were written past the services with SQL, so both RemoveCacheList calls
            // come after the inserts and before the first read.
            new MasterService(context).RemoveCacheList();
            new StaffMasterService(context).RemoveCacheList();
            try
            {
                // Before any link is made, both seeded operators are free. The ids are sorted
                // because the list's own order is not asserted.
                var free = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetMasterNoUseList(null).data);
                Assert.Equal(new[] { "api3-u1", "api3-u2" }, free.Select(p => (string)p["Id"]).OrderBy(p => p).ToArray());

                var linked = ApiCall.With(new GeneralInterfaceController(), new { MasterId = "api3-u1", StaffId = "api3-s1", Role = 1 }, context).AddStaffMaster(null);
                Assert.True(linked.status == 1, linked.code + " " + linked.msg);
                // Repeating the exact same link gets 990108, and a body with no MasterId gets
                // 009902; the free list checked below shows neither call added a link.
                Assert.Equal("990108", ApiCall.With(new GeneralInterfaceController(), new { MasterId = "api3-u1", StaffId = "api3-s1", Role = 1 }, context).AddStaffMaster(null).code);
                Assert.Equal("009902", ApiCall.With(new GeneralInterfaceController(), new { StaffId = "api3-s1", Role = 1 }, context).AddStaffMaster(null).code);

                // After the one successful link only api3-u2 is still free.
                free = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetMasterNoUseList(null).data);
                Assert.Equal("api3-u2", (string)Assert.Single(free)["Id"]);
                // GetStaffMaster is looked up by the operator's id (Id is the MasterId), not by
                // the staff id.
                var link = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = "api3-u1" }, context).GetStaffMaster(null).data);
                Assert.Equal("api3-s1", (string)link["StaffId"]);

                // The list pages with lowercase page and rows, and each row carries the staff's
                // StaffName and the operator's UserAccount.
                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { page = 1, rows = 10 }, context).GetStaffMasterList(null).data);
                Assert.Equal(1, (int)page["count"]);
                Assert.Equal("技师一", (string)page["result"][0]["StaffName"]);
                Assert.Equal("a1", (string)page["result"][0]["UserAccount"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

/*
 * Tests one shop's shift groups and staff assignments through two services built on the same kind
 * of context, each of which also keeps a cached list. Clear deletes both tables' rows for the
 * company and then removes each service's cached list, so later reads start from the database. The
 * test creates two groups, assigns and moves staff, and deletes a group, checking result codes and
 * what GetAll returns. Every call builds a new service on a new context, so nothing is shared
 * between calls but the stored rows and cached lists.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO.Reservation;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Reservations
{
    /// <summary>
    /// The technicians' shift groups of the reservations (ReservationSchedulingGroupService and
    /// ReservationStaffSchedulingService on luck_test and the local Redis): a group name stands
    /// once, a staff member sits in one group at a time, and a group that still holds staff is not
    /// deleted.
    /// </summary>
    public class SchedulingGroupTests
    {
        private const int CompId = 980405;

        /// <summary>
        /// .appPath is set only around I18n.Init and cleared in finally, so the value never
        /// outlives that call.
        /// </summary>
        static SchedulingGroupTests()
        {
            // the texts of the operation logs, as the API loads them from its Lan\ folder
            System.AppDomain.CurrentDomain.SetData(".appPath", System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            try
            {
                Luck.Garvetra.Core.I18n.Init();
            }
            finally
            {
                System.AppDomain.CurrentDomain.SetData(".appPath", null);
            }
        }

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context()
        {
            // Builds a new context on each call, with company, shop, main shop and user fixed to
            // test values and all three connection strings on the configured database.
            return new ChainWorkContext { CompID = CompId, CompCode = "os-sch-980405", ShopID = "os-sch-shop", MShopID = "os-sch-shop", UID = "os-sch-user", User = new OnlineUser { UID = "os-sch-user", CompID = CompId }, ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
        }

        private static void Clear()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                conn.Execute("DELETE FROM tbl_reservation_scheduling_group WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_reservation_staff_scheduling WHERE CompID = @CompId", new { CompId });
            }
            new ReservationSchedulingGroupService(Context()).RemoveCacheList();
            new ReservationStaffSchedulingService(Context()).RemoveCacheList();
        }

        [Fact]
        public void Staff_move_between_shift_groups_and_a_group_holding_staff_stays()
        {
            Clear();
            try
            {
                var groups = new ReservationSchedulingGroupService(Context());
                Assert.Equal(1, groups.Create(new ReservationSchedulingGroupDto { GroupName = "早班", ShopID = "os-sch-shop" }).status);
                Assert.Equal(1, new ReservationSchedulingGroupService(Context()).Create(new ReservationSchedulingGroupDto { GroupName = "晚班", ShopID = "os-sch-shop" }).status);
                // A second 早班 in the same shop is refused with 240201.
                var twice = new ReservationSchedulingGroupService(Context()).Create(new ReservationSchedulingGroupDto { GroupName = "早班", ShopID = "os-sch-shop" });
                Assert.Equal("240201", twice.code);

                var all = new ReservationSchedulingGroupService(Context()).GetAll();
                var early = all.Single(p => p.GroupName == "早班").Id;
                var late = all.Single(p => p.GroupName == "晚班").Id;

                // The trailing comma adds no staff member: only two links exist after the next
                // save.
                Assert.Equal(1, new ReservationStaffSchedulingService(Context()).Save("os-staff-1,os-staff-2,", early).status);
                // Saving os-staff-2 under 晚班 moves its link instead of adding one, so the count
                // stays 2 and its GroupID becomes the late group's.
                Assert.Equal(1, new ReservationStaffSchedulingService(Context()).Save("os-staff-2", late).status);
                var links = new ReservationStaffSchedulingService(Context()).GetAll();
                Assert.Equal(2, links.Count);
                Assert.Equal(late, links.Single(p => p.StaffID == "os-staff-2").GroupID);

                var refused = new ReservationSchedulingGroupService(Context()).Delete(early);
                // 早班 still holds os-staff-1, so its deletion is refused with 240301.
                Assert.Equal("240301", refused.code);
                Assert.Equal(1, new ReservationStaffSchedulingService(Context()).Save("os-staff-1", late).status);
                // Once os-staff-1 has moved to 晚班, 早班 is empty and deleting it succeeds.
                Assert.Equal(1, new ReservationSchedulingGroupService(Context()).Delete(early).status);
                // Only 晚班 is left in the group list.
                Assert.Equal(new[] { "晚班" }, new ReservationSchedulingGroupService(Context()).GetAll().Select(p => p.GroupName).ToArray());
            }
            finally
            {
                Clear();
            }
        }
    }
}

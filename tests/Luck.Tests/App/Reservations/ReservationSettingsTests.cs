/*
 * Drives one shop's reservation settings through a first find, a rules update, a reminder update
 * and a clearing update. Each step checks what FindInfoByShopID returns, and at the end the count
 * of stored rows. The static constructor loads the operation-log texts once before any test runs.
 * Service builds a new instance for every call, on a context whose company, shop, main shop and
 * user are fixed test values.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Xunit;

namespace Luck.Tests.App.Reservations
{
    /// <summary>
    /// A shop's bookable time slots (ReservationSettingsService on luck_test): a shop without
    /// settings gets one row of seven closed day slots, Monday to Sunday, in 30-minute steps; the
    /// booking rules replace the stored slots (an empty list clears them) and the reminder settings
    /// leave them alone.
    /// </summary>
    public class ReservationSettingsTests
    {
        private const int CompId = 980403;

        /// <summary>
        /// .appPath is set to the test output folder only around I18n.Init and reset to null in
        /// finally, so the temporary value never outlives that call, even if Init throws.
        /// </summary>
        static ReservationSettingsTests()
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

        private static ReservationSettingsService Service()
        {
            var context = new ChainWorkContext { CompID = CompId, CompCode = "os-res-980403", ShopID = "os-res-shop", MShopID = "os-res-shop", UID = "os-res-user", User = new OnlineUser { UID = "os-res-user", CompID = CompId }, ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
            return new ReservationSettingsService(context);
        }

        /// <summary>
        /// Deletes the company's settings rows, so the first find below starts with no row for the
        /// shop.
        /// </summary>
        private static void Clear()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                conn.Execute("DELETE FROM tbl_reservation_settings WHERE CompID = @CompId", new { CompId });
            }
        }

        [Fact]
        public void A_new_shop_gets_seven_closed_day_slots_that_the_booking_rules_replace()
        {
            Clear();
            try
            {
                // With no row present after Clear, this first find returns a newly created one.
                // Finding again with the shop id passed explicitly gives the same Id, so no second
                // row is made.
                var created = Service().FindInfoByShopID();
                Assert.Equal(30, created.TimeInterval);
                var days = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(created.ReservationTime);
                Assert.Equal(new[] { "周一", "周二", "周三", "周四", "周五", "周六", "周日" }, days.Select(p => p.Cycle).ToArray());
                // Every default day has IsEnable 0 and runs from 00:00 to 24:00.
                Assert.All(days, p => { Assert.Equal(0, p.IsEnable); Assert.Equal("00:00", p.StartTime); Assert.Equal("24:00", p.EndTime); });
                Assert.Equal(created.Id, Service().FindInfoByShopID("os-res-shop").Id);

                // Carries the created Id so the update targets that row, with an interval of 60
                // and a single 周六 slot.
                var rules = new ReservationSettingsDto
                {
                    Id = created.Id,
                    ShopID = "os-res-shop",
                    TimeInterval = 60,
                    WithMostTimes = 2,
                    ReservationTimeList = new List<ReservationTimeDto> { new ReservationTimeDto { Cycle = "周六", IsEnable = 1, StartTime = "09:00", EndTime = "18:00" } }
                };
                Assert.Equal(1, Service().Update(rules).status);
                var saved = Service().FindInfoByShopID();
                Assert.Equal(60, saved.TimeInterval);
                // The seven stored days are replaced by the one 周六 entry, not merged with it.
                var slot = Assert.Single(JsonConvert.DeserializeObject<List<ReservationTimeDto>>(saved.ReservationTime));
                Assert.Equal("09:00", slot.StartTime);

                var notice = new ReservationSettingsDto { Id = created.Id, IsSuccessRemind = 1, TimeInterval = 15 };
                // Passing true saves reminder settings only: IsSuccessRemind becomes 1, while the
                // DTO's TimeInterval of 15 is ignored and the slots stay.
                Assert.Equal(1, Service().Update(notice, true).status);
                saved = Service().FindInfoByShopID();
                Assert.Equal(60, saved.TimeInterval);
                Assert.Equal(1, saved.IsSuccessRemind);
                Assert.NotNull(saved.ReservationTime);

                rules.ReservationTimeList = new List<ReservationTimeDto>();
                // An empty slot list clears ReservationTime to null rather than storing an empty
                // array.
                Assert.Equal(1, Service().Update(rules).status);
                Assert.Null(Service().FindInfoByShopID().ReservationTime);
                using (var conn = new MySqlConnection(Business()))
                {
                    // Every update reused the single row and none inserted another.
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_reservation_settings WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}

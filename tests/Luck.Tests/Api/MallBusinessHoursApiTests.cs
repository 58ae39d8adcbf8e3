/*
 * Runs the mall business-hours actions of GeneralInterfaceController against the test business
 * database for one company. The test clears the company's hours and home-setting rows first. It
 * then checks that a save fails with 009905 while no hours row exists, lets the first find create
 * the default hours, and saves a weekday schedule that must read back unchanged. Each call builds
 * a fresh controller through ApiCall.With over the same context. The finally block clears the rows
 * again, so the next run also starts with no hours.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The WeChat mall: the mall's business hours are made on the first
    /// FindMPMallBusinessHoursInfo (every day, open), then saved by SaveMPMallBusinessHoursInfo and
    /// read back; a save before they exist gets 009905.
    /// </summary>
    public class MallBusinessHoursApiTests
    {
        /// <summary>
        /// Company id that every insert and delete here is scoped to; no other test class shown
        /// here uses it, so their cleanups never remove these rows.
        /// </summary>
        private const int CompId = 982518;

        public MallBusinessHoursApiTests()
        {
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            // Deleting the hours row is what makes the save refuse with 009905 and the first find
            // create the default; without this, a row left by an earlier run would break both
            // assertions.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM mp_mall_business_hours WHERE CompID = @CompId; DELETE FROM mp_home_setting WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void The_hours_are_made_saved_and_read_back()
        {
            var context = ApiCall.Company(CompId, "api-shop-18m");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                var hours = new { BusinessValidDate = "1,2,3,4,5", BusinessStartTime = "09:00", BusinessEndTime = "21:00", IsClosed = 0 };
                // No hours row exists yet, so the save is refused instead of inserting one.
                Assert.Equal("009905", ApiCall.With(new GeneralInterfaceController(), hours, context).SaveMPMallBusinessHoursInfo(null).code);

                var made = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).FindMPMallBusinessHoursInfo(null).data);
                // The first find creates the default: the days 1 to 6 followed by 0, which is all
                // seven days.
                Assert.Equal("1,2,3,4,5,6,0", (string)made["BusinessValidDate"]);

                var saved = ApiCall.With(new GeneralInterfaceController(), hours, context).SaveMPMallBusinessHoursInfo(null);
                // The message carries the code and msg, so a failed save shows the reason.
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                var read = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).FindMPMallBusinessHoursInfo(null).data);
                // The read returns the saved five days rather than the seven-day default, which
                // proves the save replaced the row that the find created.
                Assert.Equal("1,2,3,4,5", (string)read["BusinessValidDate"]);
                Assert.Equal("09:00", (string)read["BusinessStartTime"]);
                Assert.Equal("21:00", (string)read["BusinessEndTime"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}

using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Job 29, maintenance: ClearShiftTurn, called with a company code, removes that company's shift
    /// statistics from its own database (luck_business, where database server 1 puts it) and no
    /// other company's; an unknown code gets 100001, a call without one 100013.
    /// </summary>
    public class MaintenanceToolsApiTests
    {
        private const int CompId = 982529;
        private const string CompCode = "APIB29";

        private static GeneralInterfaceController Anonymous(Dictionary<string, string> body)
        {
            var controller = ApiCall.With(new GeneralInterfaceController(), "{}", null);
            controller.Request.Properties["ApiActionParameters"] = body;
            return controller;
        }

        private static string Business(string db)
        {
            return new MySqlConnectionStringBuilder(ApiCall.Business()) { Database = db }.ConnectionString;
        }

        private static void Clean()
        {
            using (var server = new MySqlConnection(Business("luck_server")))
                server.Execute("DELETE FROM tbl_complist WHERE Id = @CompId", new { CompId });
            using (var conn = new MySqlConnection(Business("luck_business")))
                conn.Execute("DELETE FROM user_shift_turnover_statistics WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
        }

        [Fact]
        public void The_shift_statistics_of_the_named_company_are_cleared()
        {
            Clean();
            try
            {
                using (var server = new MySqlConnection(Business("luck_server")))
                    server.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, CreateTime, EndTime) VALUES (@CompId, @CompCode, '维护测试店', 3, 1, 1, 1, 1, 20260101000000, 20991231000000)", new { CompId, CompCode });
                using (var conn = new MySqlConnection(Business("luck_business")))
                    conn.Execute("INSERT INTO user_shift_turnover_statistics (Id, CompID, ShopID) VALUES ('apib29-1', @CompId, 's'), ('apib29-2', @Other, 's')", new { CompId, Other = CompId + 1 });

                var cleared = Anonymous(new Dictionary<string, string> { { "compCode", CompCode } }).ClearShiftTurn(null);
                Assert.True(cleared.status == 1, cleared.code + " " + cleared.msg);
                using (var conn = new MySqlConnection(Business("luck_business")))
                {
                    Assert.Equal(0L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM user_shift_turnover_statistics WHERE CompID = @CompId", new { CompId }));
                    Assert.Equal(1L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM user_shift_turnover_statistics WHERE CompID = @Other", new { Other = CompId + 1 }));
                }

                Assert.Equal("100001", Anonymous(new Dictionary<string, string> { { "compCode", "APIB29X" } }).ClearShiftTurn(null).code);
                Assert.Equal("100013", Anonymous(new Dictionary<string, string>()).ClearShiftTurn(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}

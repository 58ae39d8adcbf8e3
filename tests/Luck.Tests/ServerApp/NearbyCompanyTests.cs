using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.ServerApp
{
    /// <summary>
    /// The collect-money mini program's nearby merchants (CompService.GetNearbyCompShop): each
    /// company in service with its distance from the database's getDistance, in the unit of the
    /// code's own computation (tenths of a metre); a company whose service has ended is left out.
    /// </summary>
    public class NearbyCompanyTests
    {
        private static MySqlConnection Server() => new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString);

        private static void Clean(MySqlConnection conn) => conn.Execute("DELETE FROM tbl_complist WHERE Id IN (980934, 980935); DELETE FROM tbl_v8_comp_mp_info WHERE CompID IN (980934, 980935)");

        [Fact]
        public void Companies_in_service_come_with_their_distance()
        {
            using (var conn = Server())
            {
                Clean(conn);
                conn.Execute(@"INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, DBServerID, CompStatus, State, EndTime) VALUES
                    (980934, 'SANEAR01', '近店', 3, 1, 1, 1, 20991231235959), (980935, 'SANEAR02', '过期店', 3, 1, 1, 1, 20200101000000)");
                conn.Execute("INSERT INTO tbl_v8_comp_mp_info (CompID, longitude, latitude, IsIndependent) VALUES (980934, 1, 1.001, 0), (980935, 1, 1.002, 0)");
            }
            try
            {
                var found = new CompService().GetNearbyCompShop("1", "1", 1, 1000, out var total).Where(c => c.CompID == 980934 || c.CompID == 980935).ToList();
                Assert.Equal(980934, found.Single().CompID);
                Assert.Equal(1113, found.Single().idx);
                Assert.Equal(1.001m, found.Single().latitude);
            }
            finally
            {
                using (var conn = Server())
                {
                    Clean(conn);
                }
            }
        }
    }
}

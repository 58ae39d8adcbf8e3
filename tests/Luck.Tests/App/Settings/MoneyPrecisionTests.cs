using Dapper;
using Luck.Garvetra.Application;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Settings
{
    /// <summary>
    /// A company's money precision of the older settings (SysArgumentService.GetCacheByCompID, as
    /// every service reads its settings, on luck_test): the old codes 1 and 3 are read as 2 (two
    /// decimals) and 7 (one decimal) and written back so, the other settings read as stored.
    /// </summary>
    public class MoneyPrecisionTests
    {
        private const int CompId = 982119;

        [Fact]
        public void Old_precision_codes_are_read_and_stored_as_the_new_ones()
        {
            AppCompany.Clear(CompId);
            AppCompany.Settings(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    conn.Execute("UPDATE sys_consume_config SET MoneyPrecision = 3, ZeroErasingUnit = 5 WHERE CompID = @CompId", new { CompId });
                }
                var settings = new SysArgumentService(AppCompany.Context(CompId, "at-mp-shop")).GetCacheByCompID();
                Assert.Equal(7, settings.MoneyPrecision);
                Assert.Equal(5, settings.ZeroErasingUnit);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(7, conn.ExecuteScalar<int>("SELECT MoneyPrecision FROM sys_consume_config WHERE CompID = @CompId", new { CompId }));
                    conn.Execute("UPDATE sys_consume_config SET MoneyPrecision = 1 WHERE CompID = @CompId", new { CompId });
                }
                new SysArgumentService(AppCompany.Context(CompId, "at-mp-shop")).RemoveCacheList();
                Assert.Equal(2, new SysArgumentService(AppCompany.Context(CompId, "at-mp-shop")).GetCacheByCompID().MoneyPrecision);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT MoneyPrecision FROM sys_consume_config WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                AppCompany.Clear(CompId);
            }
        }
    }
}

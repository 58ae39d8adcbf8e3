/*
 * Writes one company row straight into the tbl_complist table through the NakemanageDbContext
 * connection and reads it back through CompService. The first test clears the cache entry up
 * front, changes the row underneath, and checks that GetCompInfoByCode keeps serving the cached
 * copy until RefreshCompInfoByCode rereads it. The second test checks how the payment fields are
 * split out of the stored merchant string. Each test deletes its row before inserting and again in
 * finally.
 */
using System.Configuration;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.ServerApp
{
    /// <summary>
    /// CompService's company lookup, the one WebApiTokenAttribute makes on every request: the
    /// row of tbl_complist joined with its database server, then kept in the cache under the
    /// lower-cased company code until it is refreshed.
    /// </summary>
    public class CompServiceTests
    {
        private const int CompId = 980901;
        private const string Code = "SATEST01";

        /// <summary>
        /// The server-level database, not a company's business database.
        /// </summary>
        private static MySqlConnection Server()
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString);
        }

        [Fact]
        public void The_company_is_read_once_then_served_from_the_cache_until_refreshed()
        {
            using (var conn = Server())
            {
                // Deleting first lets a run that failed before its cleanup be repeated without a
                // key clash.
                conn.Execute("DELETE FROM tbl_complist WHERE Id=@Id", new { Id = CompId });
                conn.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, DBServerID, CompStatus, EndTime) VALUES (@Id, @Code, '甲店', 3, 1, 1, 20991231235959)", new { Id = CompId, Code });
            }
            // Without this, an entry cached by an earlier run would answer the first lookup and
            // the database read would go untested.
            LuckCache.CacheInstance.Remove(Code.ToLower() + ":CompInfo");
            try
            {
                var service = new CompService();
                var first = service.GetCompInfoByCode(Code);
                Assert.Equal(CompId, first.ID);
                Assert.Equal("甲店", first.CompName);
                Assert.Equal(20991231235959, first.ExpiryAt);
                // DbInfo comes from the joined server row (DBServerID 1).
                Assert.Contains("luck_business", first.DbInfo);

                using (var conn = Server())
                {
                    conn.Execute("UPDATE tbl_complist SET CompName='乙店' WHERE Id=@Id", new { Id = CompId });
                }
                // A lower-cased code hits the same cache entry, so the renamed row is not yet
                // visible.
                Assert.Equal("甲店", service.GetCompInfoByCode(Code.ToLower()).CompName);
                // Refresh reads the row again and replaces the cached copy, so the next Get sees
                // 乙店.
                Assert.Equal("乙店", service.RefreshCompInfoByCode(Code).CompName);
                Assert.Equal("乙店", service.GetCompInfoByCode(Code).CompName);
            }
            finally
            {
                LuckCache.CacheInstance.Remove(Code.ToLower() + ":CompInfo");
                using (var conn = Server())
                {
                    conn.Execute("DELETE FROM tbl_complist WHERE Id=@Id", new { Id = CompId });
                }
            }
        }

        [Fact]
        public void A_channel_01_merchant_code_with_instalments_on_and_no_count_is_read()
        {
            const int payCompId = 980936;
            const string payCode = "R36G7-PAY01";
            using (var conn = Server())
            {
                conn.Execute("DELETE FROM tbl_complist WHERE Id=@Id", new { Id = payCompId });
                // From "M3601$1|T3601|01", MerchantCode is taken as the text before "$" and
                // TerminalID as the second "|" field.
                conn.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, DBServerID, CompStatus, EndTime, IsEnableQuickPayment, MerchantCode, SignKey) VALUES (@Id, @Code, '支付店', 3, 1, 1, 20991231235959, 1, 'M3601$1|T3601|01', 'key36')", new { Id = payCompId, Code = payCode });
            }
            try
            {
                var payment = new CompService().GetCompPaymentInfo(payCode);
                Assert.Equal("M3601", payment.MerchantCode);
                Assert.Equal("T3601", payment.TerminalID);
                Assert.Equal(1, payment.IsEnablePayFenQi);
            }
            finally
            {
                using (var conn = Server())
                {
                    conn.Execute("DELETE FROM tbl_complist WHERE Id=@Id", new { Id = payCompId });
                }
            }
        }
    }
}

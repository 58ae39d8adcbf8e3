/*
 * Seeds SmsHis with three rows for one company and one row for another company, then checks that
 * SmsService pages the company's rows newest first and gives their total, through both
 * GetChildPageList and GetSendPageList. The constructor and Dispose share the SmsNumber 'T980931',
 * so one delete removes every row the test adds, both before seeding and after the test.
 */
using System;
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.ServerApp
{
    /// <summary>
    /// The SMS history pages of the reports (SmsService over the server database's paging
    /// procedures CP_Page2 and QueryDataByPaging): one company's rows, a page at a time, newest
    /// first, with the count of them all.
    /// </summary>
    public class SmsLogTests : IDisposable
    {
        private const int CompId = 980931;

        private static MySqlConnection Server() => new MySqlConnection(ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString);

        public SmsLogTests()
        {
            // Calling Dispose first clears rows left by an earlier run that stopped before
            // cleaning up, which keeps the total at three.
            Dispose();
            using (var conn = Server())
            {
                foreach (var n in new[] { 1, 2, 3 })
                {
                    // CreateTime rises with n, from 20240101000001 to 20240101000003, so newest
                    // first puts the mobile ending in 3 ahead of the one ending in 2.
                    conn.Execute("INSERT INTO SmsHis (SmsNumber, Mobile, MobileCount, SmsCount, Content, State, CreateTime, uCompID, uShopID) VALUES ('T980931', @Mobile, 1, 1, '您的积分已到账', 1, @Time, @CompId, @CompId)",
                        new { Mobile = "1310000000" + n, Time = 20240101000000L + n, CompId = CompId.ToString() });
                }
                // This row belongs to company 980932 and has the latest time. It must stay out of
                // both the count and the pages, or the total would be 4.
                conn.Execute("INSERT INTO SmsHis (SmsNumber, Mobile, MobileCount, SmsCount, Content, State, CreateTime, uCompID) VALUES ('T980931', '13100000009', 1, 1, '其他企业', 1, 20240101000009, '980932')");
            }
        }

        public void Dispose()
        {
            using (var conn = Server())
            {
                conn.Execute("DELETE FROM SmsHis WHERE SmsNumber='T980931'");
            }
        }

        [Fact]
        public void A_companys_history_comes_a_page_at_a_time_newest_first_with_its_count()
        {
            var service = new SmsService();
            var first = service.GetChildPageList(1, 2, out var total, null, null, CompId, null, null);
            Assert.Equal(3, total);
            Assert.Equal(new[] { "13100000003", "13100000002" }, first.Select(s => s.Mobile));

            // With 3 rows and a page size of 2, page 2 holds only the oldest row. The filter is
            // raw SQL text that quotes the id, because uCompID is stored as a string.
            var last = service.GetSendPageList(2, 2, out total, $"uCompID='{CompId}'");
            Assert.Equal(3, total);
            Assert.Equal(20240101000001L, last.Single().CreateTime);
        }
    }
}

/*
 * Puts six money-log rows straight into the table, pages through one member's January history with
 * MoneyLogService.GetBalanceChangeLogByMemID, and deletes the rows in finally. Each extra row is
 * built to be excluded by one filter: a date before the range, another member, or another company.
 * Both company ids are cleared before and after, because one row is written under the second
 * company.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App
{
    /// <summary>
    /// A member's balance history as the WeChat member page reads it (MoneyLogService over the EF
    /// repository on luck_test): only that member's logs of the caller's company, within the dates
    /// asked, newest first, the total counted before the page is cut.
    /// </summary>
    public class MemberBalanceLogTests
    {
        /// <summary>
        /// CompId + 1 serves as the second company, and the row under it must never be returned.
        /// </summary>
        private const int CompId = 980311;
        private const string MemId = "hm-member-1";

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context()
        {
            // The service here needs only the company and the connect strings.
            return new ChainWorkContext { CompID = CompId, ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business() };
        }

        [Fact]
        public void The_balance_history_pages_one_members_logs_in_the_date_range_newest_first()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                // Deleting first removes leftovers from a run that stopped before its finally
                // block.
                conn.Execute("DELETE FROM tbl_member_money_log WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
                const string insert = "INSERT INTO tbl_member_money_log (Id, StartMoney, ChangeMoney, EndMoney, ChangeInfo, AccountType, CreateTime, MemID, ShopID, CompID, ChangeType) VALUES (@Id, 0, @Money, @Money, @Info, 1, @Time, @Mem, 's1', @Comp, 1)";
                // ml-4 dates from 2023, ml-5 belongs to hm-member-2 and ml-6 to the other company.
                // That leaves ml-1 to ml-3 in the January range for this member.
                conn.Execute(insert, new[]
                {
                    new { Id = "hm-ml-1", Money = 10m, Info = "充值", Time = 20240101100000L, Mem = MemId, Comp = CompId },
                    new { Id = "hm-ml-2", Money = -3m, Info = "消费", Time = 20240102100000L, Mem = MemId, Comp = CompId },
                    new { Id = "hm-ml-3", Money = 5m, Info = "赠送", Time = 20240103100000L, Mem = MemId, Comp = CompId },
                    new { Id = "hm-ml-4", Money = 7m, Info = "去年", Time = 20231231100000L, Mem = MemId, Comp = CompId },
                    new { Id = "hm-ml-5", Money = 9m, Info = "他人", Time = 20240102120000L, Mem = "hm-member-2", Comp = CompId },
                    new { Id = "hm-ml-6", Money = 11m, Info = "他店", Time = 20240102130000L, Mem = MemId, Comp = CompId + 1 }
                });
            }
            try
            {
                var service = new MoneyLogService(Context());
                int total;
                // The total of 3 is counted over all matches before the page is cut. Newest first,
                // page 1 of size 2 holds ml-3 (Jan 3) and ml-2 (Jan 2).
                var first = service.GetBalanceChangeLogByMemID(1, 2, out total, MemId, 20240101000000, 20240131235959);
                Assert.Equal(3, total);
                Assert.Equal(new[] { "赠送", "消费" }, first.Select(p => p.ChangeInfo).ToArray());
                // The spending entry keeps its negative sign.
                Assert.Equal(-3m, first[1].ChangeMoney);

                // Page 2 holds the single remaining, oldest entry, ml-1.
                var second = service.GetBalanceChangeLogByMemID(2, 2, out total, MemId, 20240101000000, 20240131235959);
                Assert.Equal("充值", Assert.Single(second).ChangeInfo);

                // With start and end both 0 the total becomes 4, so zeros place no date bound: the
                // 2023 row ml-4 is counted. The other member's and the other company's rows are
                // still left out.
                service.GetBalanceChangeLogByMemID(1, 10, out total, MemId, 0, 0);
                Assert.Equal(4, total);
            }
            finally
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    conn.Execute("DELETE FROM tbl_member_money_log WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
                }
            }
        }
    }
}

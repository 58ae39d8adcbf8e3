/*
 * Runs MemberBalanceChangesrecordRepository on a UowOfAllowRW whose write connection is the test
 * database and whose read connection is a luck_test_read copy. The static constructor creates that
 * copy's table from the write table. Each test instance picks a random company id, prefixes record
 * ids with it and deletes its rows from both databases in Dispose. Commits land only in the write
 * database, so what a read returns shows which connection served it.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Domain
{
    /// <summary>
    /// A business repository as the services build it: a unit of work on a company's write and
    /// read connections. The read connection stands for the read replica: a second database
    /// holding the same table, which the tests fill themselves.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        private const string Table = "tbl_member_balance_changesrecord";
        private static readonly string WriteConn = ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        /// <summary>
        /// Same server and credentials as WriteConn, with only the database name changed.
        /// </summary>
        private static readonly string ReadConn = new MySqlConnectionStringBuilder(WriteConn) { Database = "luck_test_read" }.ConnectionString;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own nine-digit CompID
        /// and cannot see another's rows.
        /// </summary>
        private readonly int _compId = new Random().Next(100000000, 999999999);

        static RepositoryTests()
        {
            Database.SetInitializer<GarvetraDbContext>(null);
            var db = new MySqlConnectionStringBuilder(WriteConn).Database;
            // Dropped and recreated with CREATE TABLE LIKE on each run, so the read copy has the
            // write table's columns and starts with no rows.
            Execute(WriteConn, $"CREATE DATABASE IF NOT EXISTS luck_test_read; DROP TABLE IF EXISTS luck_test_read.{Table}; CREATE TABLE luck_test_read.{Table} LIKE `{db}`.{Table}");
        }

        private static void Execute(string conn, string sql, object compId = null)
        {
            using (var connection = new MySqlConnection(conn))
            using (var command = new MySqlCommand(sql, connection))
            {
                // The parameter is added even when compId is null; statements without @CompID just
                // ignore it.
                command.Parameters.AddWithValue("@CompID", compId);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs after each test, clearing this company's rows in both databases.
        /// </summary>
        public void Dispose()
        {
            Execute(WriteConn, $"DELETE FROM {Table} WHERE CompID = @CompID", _compId);
            Execute(ReadConn, $"DELETE FROM {Table} WHERE CompID = @CompID", _compId);
        }

        /// <summary>
        /// The Id is the company id followed by the given letter, so ids are unique per instance
        /// and easy to compare.
        /// </summary>
        private MemberBalanceChangesRecord Record(string id, string memId, int accountType, decimal money, long time)
        {
            return new MemberBalanceChangesRecord
            {
                Id = _compId + id, MemId = memId, AccountType = accountType, Money = money, CreateTime = time,
                CompID = _compId, PayShop = "s1", VestInShop = "s1", BillCode = "B" + id, MoneyInType = 1
            };
        }

        [Fact]
        public void Balance_records_of_an_account_are_drawn_oldest_first_and_drained_ones_skipped()
        {
            using (var uow = new UowOfAllowRW<GarvetraDbContext>(WriteConn, ReadConn))
            {
                var repository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                // Rows are created out of time order: b is created first, but a, created second,
                // is the oldest.
                repository.Create(Record("b", "m1", 0, 30m, 20240102080000));
                repository.Create(Record("a", "m1", 0, -50m, 20240101080000));
                repository.Create(Record("c", "m1", 0, 0m, 20240103080000));
                repository.Create(Record("d", "m1", 1, 70m, 20240101070000));
                repository.Create(Record("e", "m2", 0, 90m, 20240101060000));
                Assert.True(uow.Commit());

                var compId = _compId;
                // The final false reads from the write context, where the committed rows are. The
                // filter drops d (account 1), e (member m2) and c (zero money).
                var records = repository.Get(p => p.MemId == "m1" && p.CompID == compId && p.AccountType == 0 && p.Money != 0, o => o.OrderBy(x => x.CreateTime), false);

                // Ordered by CreateTime, a comes before b; a's negative amount is kept because
                // only zero is filtered out.
                Assert.Equal(new[] { _compId + "a", _compId + "b" }, records.Select(r => r.Id).ToArray());
                Assert.Equal(-50m, records[0].Money);
            }
        }

        [Fact]
        public void Default_reads_go_to_the_read_connection_and_writes_to_the_write_one()
        {
            var compId = _compId;
            using (var uow = new UowOfAllowRW<GarvetraDbContext>(WriteConn, ReadConn))
            {
                var repository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                repository.Create(Record("w", "m1", 0, 10m, 20240101080000));
                Assert.True(uow.Commit());

                // Default reads see nothing, because the record was committed to the write
                // database only.
                Assert.Empty(repository.Get(p => p.CompID == compId));
                Assert.Null(repository.Single(p => p.CompID == compId));
                Assert.Equal(_compId + "w", repository.Single(p => p.CompID == compId, false).Id);
                // Find sees the written row without a flag, so it reads the write database.
                Assert.NotNull(repository.Find(p => p.Id == compId + "w"));
            }

            // A row inserted only into the read database, id company id plus r, to tell the two
            // connections apart.
            Execute(ReadConn, $"INSERT INTO {Table} (Id, MemId, PayShop, VestInShop, Money, MoneyInType, AccountType, CreateTime, BillCode, CompID) VALUES (CONCAT(@CompID, 'r'), 'm1', 's1', 's1', 5, 1, 0, 20240101090000, 'Br', @CompID)", _compId);
            using (var uow = new UowOfAllowRW<GarvetraDbContext>(WriteConn, ReadConn))
            {
                var repository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);

                // GetAll with no flag sees only the read row; with false, only the written one.
                Assert.Equal(new[] { _compId + "r" }, repository.GetAll().Where(p => p.CompID == compId).Select(p => p.Id).ToArray());
                Assert.Equal(new[] { _compId + "w" }, repository.GetAll(false).Where(p => p.CompID == compId).Select(p => p.Id).ToArray());
            }
        }
    }
}

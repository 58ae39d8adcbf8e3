/*
 * Exercises GoodsClassRepository over the read/write unit of work against the database named by
 * the GarvetraDbContext connection string, along with SqlDbTool's insert SQL and
 * GarvetraDapperHelper. xUnit builds a new instance per test, so each test gets its own random
 * company id. The rows a test makes can then be found and deleted by CompID alone. Rows are
 * written in one unit of work and read in a fresh one, so a read goes to the database rather than
 * to an entity already tracked. Each test that writes rows deletes them by CompID when it
 * finishes.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Xunit;

namespace Luck.Tests.Data
{
    /// <summary>
    /// A company's business data on the local MariaDB (luck_test, made by scripts/db.sh), through
    /// the unit of work and repositories the services use and through GarvetraDapperHelper.
    /// Each test works on rows of a company id of its own.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// One connection string serves as both the write and the read connection of every unit of
        /// work here.
        /// </summary>
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;

        /// <summary>
        /// Drawn once per test instance, from 100000 up to but not including int.MaxValue.
        /// </summary>
        private readonly int _compId = new Random().Next(100000, int.MaxValue);

        public DatabaseTests()
        {
            // A null initializer stops Entity Framework from creating or checking the database
            // when the context is first used.
            Database.SetInitializer<GarvetraDbContext>(null);
        }

        private static UowOfAllowRW<GarvetraDbContext> UnitOfWork()
        {
            // With both arguments the same, the ReadContext reads the database that Context
            // commits to.
            return new UowOfAllowRW<GarvetraDbContext>(Connection, Connection);
        }

        private GoodsClass NewClass(string name, int sort)
        {
            // Only these fields are set. CreateTime gets DateTime ticks rather than the
            // yyyyMMddHHmmss form, and every class sits in shop S1.
            return new GoodsClass { Id = Guid.NewGuid().ToString("N"), ClassName = name, ShopID = "S1", Sort = sort, CompID = _compId, CreateTime = DateTime.Now.Ticks };
        }

        [Fact]
        public void AGoodsClassIsCreatedReadUpdatedAndDeletedThroughItsRepository()
        {
            var goodsClass = NewClass("饮料", 1);
            using (var uow = UnitOfWork())
            {
                new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext).Create(goodsClass);
                Assert.True(uow.Commit());
            }

            using (var uow = UnitOfWork())
            {
                var repository = new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                var read = repository.Single(c => c.Id == goodsClass.Id);
                Assert.Equal("饮料", read.ClassName);
                // IsShelf is never set by NewClass, so the 1 read back is a default, not a value
                // written by the test.
                Assert.Equal(1, read.IsShelf);
                read.ClassName = "酒水";
                repository.Update(read);
                Assert.True(uow.Commit());
            }

            using (var uow = UnitOfWork())
            {
                var repository = new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                var read = repository.Find(goodsClass.Id);
                Assert.Equal("酒水", read.ClassName);
                repository.Delete(read);
                Assert.True(uow.Commit());
            }

            using (var uow = UnitOfWork())
            {
                Assert.False(new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext).Contains(c => c.Id == goodsClass.Id));
            }
        }

        [Fact]
        public void APageOfFilteredRowsComesInOrderWithTheCountOfAllThatMatch()
        {
            using (var uow = UnitOfWork())
            {
                var repository = new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                for (int sort = 1; sort <= 5; sort++)
                    repository.Create(NewClass("分类" + sort, sort));
                var deleted = NewClass("已删除", 0);
                // The deleted row matches the name filter below except for IsDelete, so it shows
                // that rows are filtered before counting.
                deleted.IsDelete = 1;
                repository.Create(deleted);
                Assert.True(uow.Commit());
            }

            using (var uow = UnitOfWork())
            {
                var repository = new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                int total;
                // Sort descending gives 5,4,3,2,1, and the second page of two is 3 and 2. The
                // total of 5 counts every match, not the page, and leaves out the deleted row.
                var page = repository.GetPaged(out total, 2, 2, c => c.CompID == _compId && c.IsDelete == 0 && c.ClassName.Contains("分类"),
                    q => q.OrderByDescending(c => c.Sort)).ToList();
                Assert.Equal(5, total);
                Assert.Equal(new[] { "分类3", "分类2" }, page.Select(c => c.ClassName).ToArray());

                repository.Delete(c => c.CompID == _compId);
                Assert.True(uow.Commit());
            }
        }

        [Fact]
        public void ALaterPageComesWithoutAnOrderGiven()
        {
            using (var uow = UnitOfWork())
            {
                var repository = new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                for (int sort = 1; sort <= 3; sort++)
                    repository.Create(NewClass("分类" + sort, sort));
                Assert.True(uow.Commit());
            }

            using (var uow = UnitOfWork())
            {
                var repository = new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext);
                int total;
                // With three rows and pages of two, the second page holds one row even though no
                // ordering is passed.
                var page = repository.GetPaged(out total, 2, 2, c => c.CompID == _compId).ToList();
                Assert.Equal(3, total);
                Assert.Single(page);

                repository.Delete(c => c.CompID == _compId);
                Assert.True(uow.Commit());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AFailedSaveOfTheServerOrSingleContextUnitOfWorkDropsWhatItAddedAndPutsBackWhatItEdited(bool server)
        {
            var stored = NewClass("饮料", 1);
            using (var uow = UnitOfWork())
            {
                new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext).Create(stored);
                Assert.True(uow.Commit());
            }

            // The flag picks the server unit of work or the single-context one. Casting to
            // IUnitOfWork lets one using block dispose whichever was made.
            var serverUow = server ? new ServerUowOfAllowRW<GarvetraDbContext>(Connection, Connection) : null;
            var singleUow = server ? null : new UnitOfWork<GarvetraDbContext>(new EFContextFactory<GarvetraDbContext>(Connection));
            using (IUnitOfWork uow = (IUnitOfWork)serverUow ?? singleUow)
            {
                var context = server ? serverUow.Context : singleUow.Context;
                var repository = new GoodsClassRepository<GarvetraDbContext>(context, context);
                var read = repository.Find(stored.Id);
                read.ClassName = "酒水";
                repository.Update(read);
                var added = NewClass("零食", 2);
                repository.Create(added);
                // Creating the already stored entity again reuses its Id, which makes the save
                // fail. Commit is expected to report that by returning false.
                repository.Create(stored);
                Assert.False(uow.Commit());

                // Find returns the tracked entity, so this checks that the failed commit put the
                // edited name back in memory.
                Assert.Equal("饮料", repository.Find(stored.Id).ClassName);
                Assert.DoesNotContain(context.ChangeTracker.Entries(), e => e.Entity == added);
            }

            using (var uow = UnitOfWork())
            {
                // A separate unit of work removes the stored row, since the failed one above wrote
                // nothing.
                new GoodsClassRepository<GarvetraDbContext>(uow.Context, uow.ReadContext).Delete(c => c.CompID == _compId);
                Assert.True(uow.Commit());
            }
        }

        private class Remark
        {
            public int Id { get; set; }
            public string Text { get; set; }
        }

        [Fact]
        public void TheSqlServerInsertKeepsABackslashAsItIsWhileMySqlDoublesIt()
        {
            // The text holds both a backslash and an apostrophe. Both builders double the
            // apostrophe, and only the MySQL one doubles the backslash. The Id property appears in
            // neither column list.
            var remark = new Remark { Id = 1, Text = @"C:\log\it's" };
            Assert.Equal(@"insert into tbl_remark ([Text]) values ('C:\log\it''s')", SqlDbTool.GetInsertSqlForMSSQL(remark, "tbl_remark"));
            Assert.Equal(@"insert into tbl_remark (`Text`) values ('C:\\log\\it''s')", SqlDbTool.GetInsertSql(remark, "tbl_remark"));
        }

        [Fact]
        public void GarvetraDapperHelperRunsSqlOnTheConfiguredDatabase()
        {
            var dapper = new GarvetraDapperHelper().Instance;
            var goodsClass = NewClass("零食", 3);
            // Update returns the affected row count, 1 for this insert. IsDelete is not inserted,
            // so the IsDelete=0 query below finds the row only through the column's default.
            Assert.Equal(1, dapper.Update("INSERT INTO tbl_goods_class (Id, ClassName, ShopID, Sort, CompID) VALUES (@Id, @ClassName, @ShopID, @Sort, @CompID)", goodsClass));

            var rows = dapper.Get<GoodsClass>("SELECT * FROM tbl_goods_class WHERE CompID=@CompID AND IsDelete=0", new { CompID = _compId });
            Assert.Single(rows);
            Assert.Equal(goodsClass.Id, rows[0].Id);
            Assert.Equal("零食", rows[0].ClassName);
            Assert.Equal(3, rows[0].Sort);

            // Removes the inserted row by company id.
            dapper.Update("DELETE FROM tbl_goods_class WHERE CompID=@CompID", new { CompID = _compId });
        }
    }
}

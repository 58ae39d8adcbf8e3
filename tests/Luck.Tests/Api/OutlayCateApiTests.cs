/*
 * Exercises the outlay category actions of GeneralInterfaceController against the business
 * database for one company. Clear deletes the company's category and print template rows and drops
 * the service's cached list. It runs both before and after the test, so rows left by a failed run
 * cannot trip the duplicate-name check or the single-row assertion. Every call goes through Api,
 * which hands a fresh controller the request body and the company context.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Expenses (GeneralInterfaceController on luck_test): an outlay category is added (not twice under one
    /// name), listed beside the system's default ones (Default 1 leaves those out), read by its id
    /// and renamed.
    /// </summary>
    public class OutlayCateApiTests
    {
        /// <summary>
        /// Every delete in Clear and the CompID filter on the listing key on this id.
        /// </summary>
        private const int CompId = 983325;

        private static void Clear()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("DELETE FROM tbl_outlay_cate WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_shop_print_template WHERE CompID = @CompId", new { CompId });
            }
            // RemoveCacheList runs after the deletes, so a list cached before them cannot be read
            // back as if the rows were still there.
            new OutlayCateService(ApiCall.Company(CompId, "api-shop-25")).RemoveCacheList();
        }

        private static GeneralInterfaceController Api(object body)
        {
            return ApiCall.With(new GeneralInterfaceController(), body, ApiCall.Company(CompId, "api-shop-25"));
        }

        [Fact]
        public void An_outlay_category_is_added_once_listed_read_and_renamed()
        {
            ConfigureManager.Init();
            Clear();
            try
            {
                var added = Api(new { Name = "房租", Icon = "rent.png" }).AddOutLayCate(null);
                Assert.True(added.status == 1, added.code + " " + added.msg);
                // A second add under the same name is refused with 220301, which also shows that
                // the first add stored its row.
                Assert.Equal("220301", Api(new { Name = "房租" }).AddOutLayCate(null).code);

                // Default = 1 in the body asks for the list without the default categories. The
                // reply's data is cast to IEnumerable<OutlayCate>, so only this company's
                // categories are expected.
                var mine = ((System.Collections.Generic.IEnumerable<OutlayCate>)Api(new { Default = 1 }).GetOutLayCateList(null).data).ToList();
                var rent = Assert.Single(mine, p => p.CompID == CompId);
                Assert.Equal("房租", rent.Name);
                Assert.DoesNotContain(mine, p => p.Default == 1);

                Assert.Equal("房租", ((OutlayCate)Api(new { Id = rent.Id }).GetOutLayCate(null).data).Name);
                // A read whose body carries no Id is refused with 990003 rather than answered with
                // a category.
                Assert.Equal("990003", Api(new { }).GetOutLayCate(null).code);
                var renamed = Api(new { Id = rent.Id, Name = "水电" }).UpdateOutLayCate(null);
                Assert.True(renamed.status == 1, renamed.code + " " + renamed.msg);
                Assert.Equal("水电", ((OutlayCate)Api(new { Id = rent.Id }).GetOutLayCate(null).data).Name);
            }
            finally
            {
                Clear();
            }
        }
    }
}

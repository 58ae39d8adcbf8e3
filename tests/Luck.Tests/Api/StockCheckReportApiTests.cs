/*
 * Seeds inventory detail rows for the test company and for one neighbouring company straight into
 * MySQL. It then calls StatisticalReportController.GetStockCheckReportPage with a context whose
 * role permissions include seeing prices, and checks the page, the count and four totals. The
 * neighbouring company's row shares the shop and a time with the test company's rows, so a count
 * or total that leaked across companies would show. Rows of both companies are deleted before
 * seeding and in finally.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Statistical reports: the stock-check report page (GetStockCheckReportPage) lists the
    /// company's loss and gain rows a page at a time, counts them all, and totals losses and gains
    /// over the whole filter; a page number that is not a number gets 990001.
    /// </summary>
    public class StockCheckReportApiTests
    {
        private const int CompId = 981323;
        private const string ShopId = "api-shop-23";

        [Fact]
        public void The_report_pages_the_companys_rows_and_totals_losses_and_gains_over_all_of_them()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // CompId + 1 is cleared as well, because a row for it is inserted below.
                conn.Execute("DELETE FROM tbl_inventory_order_detail WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
                const string insert = "INSERT INTO tbl_inventory_order_detail (Id, ManType, BillCode, GoodsID, Number, GoodsPrice, CreateTime, CompID, ShopID) VALUES (@Id, @Man, @Bill, 'g1', @Number, @Price, @Time, @Comp, @ShopId)";
                // Dapper runs the insert once for each element of the array. Of the company's
                // three rows, PD1 and PD2 are ManType 2 and PD3 is ManType 3; PD4 belongs to the
                // other company.
                conn.Execute(insert, new[]
                {
                    new { Id = "api23-1", Man = 2, Bill = "PD1", Number = 2m, Price = 5m, Time = 20240301100000L, Comp = CompId, ShopId },
                    new { Id = "api23-2", Man = 2, Bill = "PD2", Number = 1m, Price = 3m, Time = 20240302100000L, Comp = CompId, ShopId },
                    new { Id = "api23-3", Man = 3, Bill = "PD3", Number = 4m, Price = 2m, Time = 20240303100000L, Comp = CompId, ShopId },
                    new { Id = "api23-4", Man = 2, Bill = "PD4", Number = 9m, Price = 9m, Time = 20240303100000L, Comp = CompId + 1, ShopId }
                });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                // the operator's role permissions, as WebApiTokenAttribute lists them: this one sees prices
                context.RolePermissions = "inventory.manager.stock.xprice";
                // page and rows are sent as strings. rows = 2 leaves one of the three rows off
                // this page.
                var page = ApiCall.With(new StatisticalReportController(), new { page = "1", rows = "2" }, context).GetStockCheckReportPage(null);
                Assert.Equal(1, page.status);
                var data = JObject.FromObject(page.data);
                // recordCount is 3, not 2: it counts every matching row rather than just the page,
                // and it leaves out the other company's PD4.
                Assert.Equal(3, (int)data["recordCount"]);
                Assert.Equal(2, ((JArray)data["lstReports"]).Count);
                // PD3 has the largest Time of the three rows, and it comes first.
                Assert.Equal("PD3", (string)data["lstReports"][0]["BillCode"]);
                // The four totals cover all three rows, not just the page: ManType 2 quantity 2 +
                // 1 = 3, ManType 3 quantity 4, ManType 3 amount 4 × 2 = 8, and ManType 2 amount 2
                // × 5 + 1 × 3 = 13. Counting PD4 would add 9 and 81.
                Assert.Equal(3m, (decimal)data["reportmanTypeForManageSumQuantity"]);
                Assert.Equal(4m, (decimal)data["reportmanTypeForManageSumQuantity2"]);
                Assert.Equal(8m, (decimal)data["reportmanTypeForManageSumQuantity3"]);
                Assert.Equal(13m, (decimal)data["reportmanTypeForManageSumQuantity4"]);

                // A page value that does not parse as a number gets 990001.
                var refused = ApiCall.With(new StatisticalReportController(), new { page = "x" }, context).GetStockCheckReportPage(null);
                Assert.Equal("990001", refused.code);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("DELETE FROM tbl_inventory_order_detail WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            }
        }
    }
}

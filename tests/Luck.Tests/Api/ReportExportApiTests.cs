/*
 * Tests that the export actions of StatisticalReportController queue their query as a row of
 * tbl_do_task_log instead of returning rows. The first test seeds two orders and exports with a
 * start time and a bill code that holds a quote. It runs the queued MainCloumns SQL itself,
 * expects only the second order, and checks that a repeat export is refused while the task row
 * remains. The second test writes SMS history for two shops into the server database and queues
 * the summary export of the second shop. It then selects from the queued SQL as a derived table.
 * Both tests clear the company's orders and tasks.
 */
using System;
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Common.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Exports: a report export (ExportRecordOrder_Plan) queues one export task of the
    /// company (tbl_do_task_log) whose SQL, run as the export worker runs it, gives the rows of
    /// the report's filter; while that task waits, a second export of the report is refused. The
    /// head office's SMS summary export of one shop (ExportDxjlCommodity_Plan) holds that shop only.
    /// </summary>
    public class ReportExportApiTests
    {
        private const int CompId = 981424;
        private const string ShopId = "api-shop-424";

        private static void Clear(MySqlConnection conn)
        {
            // Both deletes run in one Execute. Task rows must go too, or a task left waiting would
            // make the next run's first export be refused.
            conn.Execute("DELETE FROM tbl_order_log WHERE CompID=@CompId; DELETE FROM tbl_do_task_log WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void An_export_queues_the_reports_sql_once()
        {
            ConfigureManager.Init();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // The second order's CreateTime is one day after the first's. Its bill code holds
                // a quote, written doubled inside the SQL literal so that XF'2 is stored.
                conn.Execute(@"INSERT INTO tbl_order_log (Id, BillCode, OrderType, TotalMoney, DiscountMoney, IsResting, Status, RevokeState, ShopID, CreateTime, CompID)
                    VALUES ('r424-1', 'XF1', 2, 10, 10, 1, 4, 0, @ShopId, 20240301100000, @CompId), ('r424-2', 'XF''2', 2, 20, 20, 1, 4, 0, @ShopId, 20240302100000, @CompId)", new { CompId, ShopId });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                context.User = new OnlineUser { CompID = CompId, UID = context.UID, CreateTime = DateTime.Now };
                // STime lies after the first order's CreateTime and before the second's. The quote
                // in BillCode tests that the filter still matches once it is written into the
                // queued SQL text.
                var body = new { STime = "20240302000000", BillCode = "XF'2" };
                var queued = ApiCall.With(new StatisticalReportController(), body, context).ExportRecordOrder_Plan(null);
                Assert.Equal(1, queued.status);

                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Single() requires exactly one task row for the company, so the export queued
                    // one task and no more.
                    var task = conn.Query("SELECT MainCloumns, ChildCloumns, ReportType, TaskState FROM tbl_do_task_log WHERE CompID=@CompId", new { CompId }).Single();
                    Assert.Equal((int)ExportType.ExportOrderLog, (int)task.ReportType);
                    // ChildCloumns holds the filter as text, starting with the start time.
                    Assert.StartsWith("消费时间：2024年03月02日", (string)task.ChildCloumns);
                    // The stored SQL is run as it stands on the business connection. Only r424-2
                    // passes both the start time and the bill code.
                    var rows = conn.Query((string)task.MainCloumns).ToList();
                    Assert.Equal("r424-2", (string)rows.Single().Id);
                }

                var refused = ApiCall.With(new StatisticalReportController(), body, context).ExportRecordOrder_Plan(null);
                // Nothing in this test runs the queued task, so it is still there. The second
                // export of the same report is refused with status 0 and this message.
                Assert.Equal(0, refused.status);
                Assert.Equal("已存在进行中的任务，请等待完成", refused.msg);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }

        [Fact]
        public void The_head_offices_sms_summary_export_of_one_shop_holds_that_shop_only()
        {
            // SMS history is read and written through the ServerDbContext connection string, not
            // the business one.
            var server = System.Configuration.ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString;
            // The SmsNumber T981424 marks this test's rows, so the delete before and after removes
            // only them. One row belongs to ShopId and the other to api-shop-424b, and uCompID is
            // written as the company id in text.
            using (var conn = new MySqlConnection(server))
                conn.Execute(@"DELETE FROM SmsHis WHERE SmsNumber='T981424';
                    INSERT INTO SmsHis (SmsNumber, Mobile, MobileCount, SmsCount, Content, State, CreateTime, uCompID, uShopID) VALUES
                    ('T981424', '13100000001', 1, 1, '总店', 1, 20240301100000, @CompId, @ShopId), ('T981424', '13100000002', 1, 2, '分店', 1, 20240301100000, @CompId, 'api-shop-424b')", new { CompId = CompId.ToString(), ShopId });
            // Old tasks are cleared so the export below is not refused because of a task already
            // waiting.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                Clear(conn);
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                context.User = new OnlineUser { CompID = CompId, UID = context.UID, CreateTime = DateTime.Now };
                // The context is ShopId's, while the body asks for api-shop-424b.
                var queued = ApiCall.With(new StatisticalReportController(), new { ShopID = "api-shop-424b" }, context).ExportDxjlCommodity_Plan(null);
                Assert.Equal(1, queued.status);
                string sql;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    sql = conn.ExecuteScalar<string>("SELECT MainCloumns FROM tbl_do_task_log WHERE CompID=@CompId", new { CompId });
                using (var conn = new MySqlConnection(server))
                    Assert.Equal("api-shop-424b", conn.Query<string>("SELECT uShopID FROM " + sql + " t").Single());
            }
            finally
            {
                using (var conn = new MySqlConnection(server))
                    conn.Execute("DELETE FROM SmsHis WHERE SmsNumber='T981424'");
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }
    }
}

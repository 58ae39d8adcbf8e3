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
    /// Job 24, exports: a report export (ExportRecordOrder_Plan) queues one export task of the
    /// company (tbl_do_task_log) whose SQL, run as the export worker runs it, gives the rows of
    /// the report's filter; while that task waits, a second export of the report is refused.
    /// </summary>
    public class ReportExportApiTests
    {
        private const int CompId = 981424;
        private const string ShopId = "api-shop-424";

        private static void Clear(MySqlConnection conn)
        {
            conn.Execute("DELETE FROM tbl_order_log WHERE CompID=@CompId; DELETE FROM tbl_do_task_log WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void An_export_queues_the_reports_sql_once()
        {
            ConfigureManager.Init();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                conn.Execute(@"INSERT INTO tbl_order_log (Id, BillCode, OrderType, TotalMoney, DiscountMoney, IsResting, Status, RevokeState, ShopID, CreateTime, CompID)
                    VALUES ('r424-1', 'XF1', 2, 10, 10, 1, 4, 0, @ShopId, 20240301100000, @CompId), ('r424-2', 'XF''2', 2, 20, 20, 1, 4, 0, @ShopId, 20240302100000, @CompId)", new { CompId, ShopId });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                context.User = new OnlineUser { CompID = CompId, UID = context.UID, CreateTime = DateTime.Now };
                var body = new { STime = "20240302000000", BillCode = "XF'2" };
                var queued = ApiCall.With(new StatisticalReportController(), body, context).ExportRecordOrder_Plan(null);
                Assert.Equal(1, queued.status);

                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var task = conn.Query("SELECT MainCloumns, ChildCloumns, ReportType, TaskState FROM tbl_do_task_log WHERE CompID=@CompId", new { CompId }).Single();
                    Assert.Equal(ExportType.ExportOrderLog, (int)task.ReportType);
                    Assert.StartsWith("消费时间：2024年03月02日", (string)task.ChildCloumns);
                    var rows = conn.Query((string)task.MainCloumns).ToList();
                    Assert.Equal("r424-2", (string)rows.Single().Id);
                }

                var refused = ApiCall.With(new StatisticalReportController(), body, context).ExportRecordOrder_Plan(null);
                Assert.Equal(0, refused.status);
                Assert.Equal("已存在进行中的任务，请等待完成", refused.msg);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Clear(conn);
            }
        }
    }
}

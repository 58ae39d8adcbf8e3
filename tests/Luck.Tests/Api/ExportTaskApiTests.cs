/*
 * Drives GeneralInterfaceController.ExportSwingCardLog_Plan for one test company and checks the
 * task row it writes to tbl_do_task_log. The first call returns the new task's Id and leaves that
 * row in state 1. A second call, made while the row is still there, is refused with 009901. Clean
 * runs before and after the test, so each run starts with no task rows for the company.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Exports: ExportSwingCardLog_Plan queues the swing-card log export as a waiting task of
    /// the company, and while that task waits a second export is refused.
    /// </summary>
    public class ExportTaskApiTests
    {
        private const int CompId = 982524;

        public ExportTaskApiTests()
        {
            // Each test instance loads the configuration before the test builds its context, as
            // the other API tests here do.
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_do_task_log WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void An_export_is_queued_once()
        {
            var context = ApiCall.Company(CompId, "api-shop-24");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                var queued = ApiCall.With(new GeneralInterfaceController(), new { STime = 20260101000000L, ETime = 20260131235959L }, context).ExportSwingCardLog_Plan(null);
                Assert.True(queued.status == 1, queued.code + " " + queued.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // QuerySingle fails unless exactly one task row exists, so this also proves
                    // the call queued just one task.
                    var task = conn.QuerySingle("SELECT Id, TaskState FROM tbl_do_task_log WHERE CompID = @CompId", new { CompId });
                    Assert.Equal((string)queued.data, (string)task.Id);
                    Assert.Equal(1, (int)task.TaskState);
                }

                // A different time range is still refused, since the first task is still waiting.
                var refused = ApiCall.With(new GeneralInterfaceController(), new { STime = 20260201000000L }, context).ExportSwingCardLog_Plan(null);
                Assert.Equal("009901", refused.code);
                Assert.Equal("已存在进行中的任务，请等待完成", refused.msg);
            }
            finally
            {
                Clean();
            }
        }
    }
}

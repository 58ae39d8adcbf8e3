namespace Luck.Garvetra.Core
{
    /// <summary>The task type and report types (TaskReportTypeEnum values) the member-analysis and count-goods exports check tbl_do_task_log with.</summary>
    public static class DoTaskService
    {
        public enum DoTaskType
        {
            export = 1
        }

        public enum TaskName
        {
            运维_会员分析报告 = 107,
            会员卡_商品消耗汇总表 = 156
        }
    }
}

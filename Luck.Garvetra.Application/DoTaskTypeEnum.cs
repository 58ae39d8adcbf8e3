namespace Luck.Garvetra.Application
{
    /// <summary>
    /// TaskType of tbl_do_task_log under the names the exports and batch jobs write: 1 is a report
    /// export (what HasTask looks for with its report type); the batch member-level adjustment is a
    /// task type of its own.
    /// </summary>
    public enum DoTaskTypeEnum
    {
        ORDER = 1,
        导出 = 1,
        ExportPending = 1,
        AdjustPrice = 9
    }
}

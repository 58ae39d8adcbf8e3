namespace Luck.Garvetra.Application
{
    /// <summary>TaskType of tbl_do_task_log: 1 a report export.</summary>
    public enum AsyncTaskType
    {
        ReportExport = 1
    }
}

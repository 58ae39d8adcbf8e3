namespace Luck.Garvetra.Application
{
    /// <summary>TaskState of tbl_do_task_log: 1 for a new task, 4 while it runs, 5 when partly done.</summary>
    public enum DoTaskStateEnum
    {
        WaitExport = 1,
        Created = 1,
        Processing = 4,
        PartlyCompleted = 5
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>TaskState of tbl_do_task_log: a new task is written with 1.</summary>
    public enum DoTaskLogStateEnum
    {
        Wait = 1
    }
}

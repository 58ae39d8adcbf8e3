namespace Luck.Garvetra.Application
{
    /// <summary>
    /// TaskState of tbl_do_task_log: a new task is written with 1; 4 is a task being run (the
    /// states that the batch services wait on are 1, 4 and 5).
    /// </summary>
    public enum DoTaskLogState
    {
        Pending = 1,
        TaskDoing = 4
    }
}

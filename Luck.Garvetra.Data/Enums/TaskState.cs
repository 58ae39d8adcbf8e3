namespace Luck.Garvetra.Data.Enums
{
    /// <summary>TaskState of tbl_do_task_log: a new task is written with 1, waiting to be run.</summary>
    public enum TaskState
    {
        Waiting = 1
    }
}

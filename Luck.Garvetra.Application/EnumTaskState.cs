namespace Luck.Garvetra.Application
{
    /// <summary>TaskState an export task is written with (tbl_do_task_log): 1, waiting for the export worker, as the other export callers write it.</summary>
    public enum EnumTaskState
    {
        TaskSuccess = 1
    }
}

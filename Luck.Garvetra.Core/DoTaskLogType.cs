namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType of an export.</summary>
    public enum DoTaskLogType
    {
        Export = 1
    }
}

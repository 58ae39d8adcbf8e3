namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskState of a new task.</summary>
    public enum TaskStateTypeEnum
    {
        Wait = 1
    }
}

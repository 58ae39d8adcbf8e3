namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskState of a new task.</summary>
    public static class TaskStateTypeEnum
    {
        public const int Wait = 1;
    }
}

namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType of an export.</summary>
    public static class DoTaskLogType
    {
        public const int Export = 1;
    }
}

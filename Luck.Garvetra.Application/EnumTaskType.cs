namespace Luck.Garvetra.Application
{
    /// <summary>TaskType of an export task (tbl_do_task_log): 1, as the other export callers write it.</summary>
    public enum EnumTaskType
    {
        ManualTask = 1
    }
}

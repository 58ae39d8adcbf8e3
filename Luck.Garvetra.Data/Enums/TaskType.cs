namespace Luck.Garvetra.Data.Enums
{
    /// <summary>TaskType of tbl_do_task_log as the count-card export names it: 1 is a report export.</summary>
    public enum TaskType
    {
        Plan = 1
    }
}

namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType of an export.</summary>
    public enum DoTaskLogTaskType
    {
        Export_OrderExcel = 1
    }
}

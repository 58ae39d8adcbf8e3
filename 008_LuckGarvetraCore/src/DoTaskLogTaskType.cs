namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType of an export.</summary>
    public static class DoTaskLogTaskType
    {
        public const int Export_OrderExcel = 1;
    }
}

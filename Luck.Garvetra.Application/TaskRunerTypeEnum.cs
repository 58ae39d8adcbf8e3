namespace Luck.Garvetra.Application
{
    /// <summary>TaskType of tbl_do_task_log: 1 a report export.</summary>
    public enum TaskRunerTypeEnum
    {
        ExcelExport = 1
    }
}

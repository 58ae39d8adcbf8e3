namespace Luck.Garvetra.Application
{
    /// <summary>TaskType of tbl_do_task_log under the names the exports write: 1, a report export.</summary>
    public enum TaskTypeEnum
    {
        Export = 1,
        Daochu = 1,
        task = 1,
        ExcelExport = 1,
        QUERY = 1
    }
}

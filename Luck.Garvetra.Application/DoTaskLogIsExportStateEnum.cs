namespace Luck.Garvetra.Application
{
    /// <summary>IsExportDetail of tbl_do_task_log: 0 when no detail sheet is exported.</summary>
    public enum DoTaskLogIsExportStateEnum
    {
        No = 0
    }
}

namespace Luck.Garvetra.Data.Enums
{
    /// <summary>IsExportDetail of tbl_do_task_log: 0 when only the main list is exported.</summary>
    public enum IsExportDetailState
    {
        Not = 0
    }
}

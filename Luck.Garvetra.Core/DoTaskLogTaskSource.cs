namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType the settlement exports check with.</summary>
    public enum DoTaskLogTaskSource
    {
        Web = 0
    }
}

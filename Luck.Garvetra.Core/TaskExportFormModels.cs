namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the swing-card log export.</summary>
    public enum TaskExportFormModels
    {
        MemberSwingCardLogList = 155
    }
}

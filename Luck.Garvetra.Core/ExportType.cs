namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the order exports: sales detail 108, goods sales detail 117, timed goods 137.</summary>
    public enum ExportType
    {
        ExportOrderLog = 108,
        ExportOrderGoods = 117,
        ExportOrderTimeGoods = 137
    }
}

namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the order exports: sales detail 108, goods sales detail 117, timed goods 137.</summary>
    public static class ExportType
    {
        public const int ExportOrderLog = 108;
        public const int ExportOrderGoods = 117;
        public const int ExportOrderTimeGoods = 137;
    }
}

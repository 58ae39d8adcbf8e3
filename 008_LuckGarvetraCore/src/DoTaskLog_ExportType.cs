namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the goods exports: goods list 101, stock 103, giveaway list 138.</summary>
    public static class DoTaskLog_ExportType
    {
        public const int GoodsManageList = 101;
        public const int CspRapidExport = 103;
        public const int GiveawayInfo = 138;
        public const int GiveawayInfoReport = 138;
    }
}

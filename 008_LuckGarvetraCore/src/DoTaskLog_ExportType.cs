namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) the goods exports write: goods list 101 and gift goods 102 (GoodsInfoService.GetGoodsListByExport_Plan), stock 103, giveaway report 138.</summary>
    public static class DoTaskLog_ExportType
    {
        public const int GoodsManageList = 101;
        public const int CspRapidExport = 103;
        public const int GiveawayInfo = 102;
        public const int GiveawayInfoReport = 138;
    }
}

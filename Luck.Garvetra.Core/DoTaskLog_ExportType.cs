namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) the goods exports write: goods list 101 and gift goods 102 (GoodsInfoService.GetGoodsListByExport_Plan), stock 103, giveaway report 138.</summary>
    public enum DoTaskLog_ExportType
    {
        GoodsManageList = 101,
        CspRapidExport = 103,
        GiveawayInfo = 102,
        GiveawayInfoReport = 138
    }
}

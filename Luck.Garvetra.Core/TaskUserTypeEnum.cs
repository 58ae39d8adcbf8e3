namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the member report exports: top-ups 123, count top-ups 130 (what TopUpOrderService writes), points 125, daughter cards 129, oil giveaways 139.</summary>
    public enum TaskUserTypeEnum
    {
        TopupReport = 123,
        RechargeCountReport = 130,
        PointChangeReport = 125,
        DaughterCardDetailReport = 129,
        OilGiveawayLogReport = 139
    }
}

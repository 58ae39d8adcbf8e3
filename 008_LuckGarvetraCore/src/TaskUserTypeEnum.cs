namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the member report exports: top-ups 123, count top-ups 130 (what TopUpOrderService writes), points 125, daughter cards 129, oil giveaways 139.</summary>
    public static class TaskUserTypeEnum
    {
        public const int TopupReport = 123;
        public const int RechargeCountReport = 130;
        public const int PointChangeReport = 125;
        public const int DaughterCardDetailReport = 129;
        public const int OilGiveawayLogReport = 139;
    }
}

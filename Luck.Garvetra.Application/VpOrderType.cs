namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The order types the daily consume statistics keep apart, by the numbers of its SQL twin
    /// (DataStatisticsService.GetDailyConsumeStatisticsByDate): 6, 3, 8 and 13 are left out of consumption and 10 (oil) is the
    /// split-off part.
    /// </summary>
    public enum VpOrderType
    {
        Refund = 3,
        WeChatRefund = 6,
        Transfer = 8,
        Rejected = 10,
        CashingWriteOff = 13
    }
}

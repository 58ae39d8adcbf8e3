namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of a temporary order: 1 the PC cashier, then the WeChat mall and group-buy cashiers.
    /// </summary>
    public enum PosSource
    {
        Diannao = 1,
        WechatMallCashier = 3,
        MpGroupCashier = 4
    }
}

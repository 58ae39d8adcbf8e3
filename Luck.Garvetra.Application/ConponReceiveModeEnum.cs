namespace Luck.Garvetra.Application
{
    /// <summary>ReceiveMode of a coupon: 1 free, 2 for points, 3 for balance (ReceiveCost is the points or the money).</summary>
    public enum ConponReceiveModeEnum
    {
        免费领取 = 1,
        积分领取 = 2,
        余额领取 = 3
    }
}

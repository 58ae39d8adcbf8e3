namespace Luck.Garvetra.Application
{
    /// <summary>GetConpunWay of a coupon send log: coupons won in the marketing game.</summary>
    public enum ConponSendType
    {
        游戏抽奖赠送优惠券 = 9
    }
}

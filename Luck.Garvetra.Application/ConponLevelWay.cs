namespace Luck.Garvetra.Application
{
    /// <summary>LimitMemLevelWay of a coupon: 1 every level, 2 only the levels listed.</summary>
    public enum ConponLevelWay
    {
        指定会员可领取 = 2
    }
}

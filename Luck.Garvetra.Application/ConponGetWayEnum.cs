namespace Luck.Garvetra.Application
{
    /// <summary>
    /// GetConpunWay of a sent coupon: 1 taken by the member.
    /// </summary>
    public enum ConponGetWayEnum
    {
        自主领取 = 1
    }
}

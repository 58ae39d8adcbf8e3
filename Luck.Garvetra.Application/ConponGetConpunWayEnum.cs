namespace Luck.Garvetra.Application
{
    /// <summary>GetConpunWay of a sent coupon: 0 sent by the shop, 1 taken by the member.</summary>
    public enum ConponGetConpunWayEnum
    {
        商家发放 = 0,
        会员手动领取 = 1
    }
}

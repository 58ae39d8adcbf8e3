namespace Luck.Garvetra.Application
{
    /// <summary>LimitShopWay of a coupon: 1 all shops, 2 only the shops named, 3 all but the shops named.</summary>
    public enum LimitShopWayEnum
    {
        全部门店可用 = 1,
        指定门店可用 = 2,
        指定门店不可用 = 3
    }
}

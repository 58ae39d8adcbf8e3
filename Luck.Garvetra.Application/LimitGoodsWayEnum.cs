namespace Luck.Garvetra.Application
{
    /// <summary>LimitGoodsWay of a coupon: 1 all goods, 2 only the goods named, 3 all but the goods named.</summary>
    public enum LimitGoodsWayEnum
    {
        全部商品可用 = 1,
        指定商品可用 = 2,
        指定商品不可用 = 3
    }
}

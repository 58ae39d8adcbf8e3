namespace Luck.Garvetra.Enums
{
    /// <summary>LimitShopWay of a coupon: 1 all shops, 2 only the shops named, 3 all but the shops named, 4 a partner's coupon usable in every shop.</summary>
    public enum EConponLimitShopWay
    {
        不限门店 = 1,
        指定门店可用 = 2,
        指定门店优惠券不可用 = 3,
        异业优惠券 = 4
    }
}

namespace Luck.Garvetra.Enums
{
    /// <summary>
    /// LimitShopWay of a coupon: 1 every shop (a partner's coupon is usable in any shop), 2 only
    /// the shops named, 3 all but the shops named.
    /// </summary>
    public enum EConponLimitShopWay
    {
        不限门店 = 1,
        异业优惠券 = 1,
        指定门店可用 = 2,
        指定门店优惠券不可用 = 3
    }
}

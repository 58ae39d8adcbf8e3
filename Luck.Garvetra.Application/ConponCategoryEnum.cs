namespace Luck.Garvetra.Application
{
    /// <summary>Category of a coupon: 1 cash, 2 discount, 3 goods (exchange, DiscountGoodsCode names the goods), 6 oil.</summary>
    public enum ConponCategoryEnum
    {
        代金券 = 1,
        // a cash coupon with a spending threshold (WithUseAmount)
        满减券 = 1,
        折扣券 = 2,
        折扣商品 = 3,
        油品优惠券 = 6
    }
}

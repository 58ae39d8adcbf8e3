namespace Luck.Garvetra.Application
{
    /// <summary>GoodsType of a gift-card gift: 1 goods, 2 a coupon.</summary>
    public enum MarketingGiftGoodsType
    {
        Goods = 1
    }
}

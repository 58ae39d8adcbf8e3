namespace Luck.Garvetra.Application
{
    /// <summary>SellingPriceType of a goods item: 2, a price of its own within a low and a high selling price (1 none).</summary>
    public enum GoodsSellingPriceTypeEnum
    {
        Independent = 2
    }
}

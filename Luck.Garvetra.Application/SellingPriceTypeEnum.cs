namespace Luck.Garvetra.Application
{
    /// <summary>SellingPriceType of a goods row: 1 when each shop sets its own price (goods.manager.goodsshopsetting), 0 one price.</summary>
    public enum SellingPriceTypeEnum
    {
        Unified = 0,
        Custom = 1,
        ByStoreSetting = 1
    }
}

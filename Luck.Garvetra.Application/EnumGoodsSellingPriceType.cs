namespace Luck.Garvetra.Application
{
    /// <summary>SellingPriceType of a goods row: 1 when each shop sets its own price, 0 one price.</summary>
    public enum EnumGoodsSellingPriceType
    {
        Unified = 0,
        SetForProduct = 1
    }
}

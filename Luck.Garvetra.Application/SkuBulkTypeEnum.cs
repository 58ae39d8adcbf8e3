namespace Luck.Garvetra.Application
{
    /// <summary>
    /// GoodsType of an order line counted by number: 1 goods.
    /// </summary>
    public enum SkuBulkTypeEnum
    {
        Number = 1
    }
}

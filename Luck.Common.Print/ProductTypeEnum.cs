namespace Luck.Common.Print
{
    /// <summary>
    /// Goods type of an order detail line as the Sunmi tickets group them: the GoodsType numbers
    /// CommonTool labels (1 normal, 2 service, 3 timed, 4 count card, 5 combo).
    /// </summary>
    public enum ProductTypeEnum
    {
        Commodity = 1,
        Package = 2,
        Time = 3,
        GiftCard = 4,
        Combination = 5
    }
}

namespace Luck.Common.Print
{
    /// <summary>
    /// Goods type of an order detail line as the Xprinter tickets group them: the GoodsType
    /// numbers CommonTool labels (1 normal, 2 service, 3 timed, 4 count card, 5 combo).
    /// </summary>
    public enum GoodsTypeEnum
    {
        GoodsClass = 1,
        Recharge = 2,
        TimeBilling = 3,
        Card = 4,
        TopUp = 5
    }
}

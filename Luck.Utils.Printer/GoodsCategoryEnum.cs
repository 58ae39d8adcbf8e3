namespace Luck.Utils.Printer
{
    /// <summary>
    /// Goods type of an order detail line, as the ticket builders group the lines: the values are
    /// the GoodsType numbers the tag builders test (1, 2, 5 goods table; 3 duration; 4 counts).
    /// </summary>
    public enum GoodsCategoryEnum
    {
        Goods = 1,
        ScoreGoods = 2,
        Stored = 3,
        ChargingTime = 3,
        RechargeCount = 4,
        Combo = 5
    }
}

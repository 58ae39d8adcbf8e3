namespace Luck.Utils.Printer
{
    /// <summary>
    /// Goods type of an order detail line under the names the tag builders use; the values are
    /// the GoodsType numbers of their plain twins (1 goods, 2 service, 3 timed/venue, 4 count
    /// card, 5 combo). The restaurant ticket lists the same five types as its tag twin.
    /// </summary>
    public enum eGoodsType
    {
        Goods = 1,
        BaseGoods = 1,
        Service = 2,
        RealValueCard = 2,
        Venue = 3,
        VirtualValueCard = 3,
        TimeCard = 4,
        VIP = 4,
        Group = 5,
        Combo = 5
    }
}

namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// Goods type of an order detail line (OrderDetailGoodsTypeEnum's numbers), under the names
    /// the ticket printer labels the goods with.
    /// </summary>
    public enum GoodsTypeEnum
    {
        Normal = 1,
        Service = 2,
        Time = 3,
        Count = 4,
        SetMeal = 5,
        Combo = SetMeal,
        // the same types under the names the goods and report services use
        NormalGoods = Normal,
        Services = Service,
        ProjectGoods = Service,
        TimeProduct = Time,
        TimeGoods = Time,
        ItemCardGoods = Count,
        ComboGoods = SetMeal,
        // timed goods, billed from a start to an end time
        LeibieLvYuan = Time,
        // the names the price-change orders label goods with,
        Meal = SetMeal,
        Number = Count,
        Timing = Time,
        // the names the WeChat mall order shows goods types by
        Ordinary = Normal,
        Package = SetMeal,
        TimeCharge = Count,
        TimeLimit = Time,
    }
}

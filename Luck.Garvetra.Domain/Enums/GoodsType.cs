namespace Luck.Garvetra.Domain.Enums
{
    /// <summary>
    /// Goods type of an order line as the count-card and redeem-gift details read it: a count card
    /// is GoodsType.Count's number; tasks, points and gift cards have their own numbers.
    /// </summary>
    public enum GoodsType
    {
        TimesCard = 4,
        Task = 7,
        INTEGRAL = 8,
        GiftCard = 9
    }
}

namespace Luck.Garvetra.Data.Enums
{
    /// <summary>OrderType of a card sale order and its payment: a card opened (sold).</summary>
    public enum TradingType
    {
        OpenTheCard = OrderTypeEnum.SellingCard
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>GiftCardType of a gift card: 1 stored value (the balance goes to the member's account), 2 goods to exchange.</summary>
    public enum MarketingGiftCardType
    {
        StoredValueCard = 1,
        GoodsExchangeCard = 2
    }
}

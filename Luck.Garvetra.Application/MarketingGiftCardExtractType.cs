namespace Luck.Garvetra.Application
{
    /// <summary>ExtractType of a gift card: 1 a batch pick-up with an upper limit per gift.</summary>
    public enum MarketingGiftCardExtractType
    {
        ExtractUpperLimitPerGift = 1
    }
}

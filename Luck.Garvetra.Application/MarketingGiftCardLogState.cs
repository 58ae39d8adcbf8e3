namespace Luck.Garvetra.Application
{
    /// <summary>GiftCardState of a gift card code (tbl_marketing_giftcard_log): 0 not written off, 1 written off, 7 part of its gifts taken.</summary>
    public enum MarketingGiftCardLogState
    {
        NotCollected = 0,
        Finish = 1,
        PartialCollection = 7
    }
}

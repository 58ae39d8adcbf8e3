namespace Luck.Garvetra.Application
{
    /// <summary>State of a gift-card number section: 1 in use.</summary>
    public enum MarketingGiftcardSectionState
    {
        Enable = 1
    }
}

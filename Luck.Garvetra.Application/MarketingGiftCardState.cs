namespace Luck.Garvetra.Application
{
    /// <summary>GiftCardState of a write-off record as the shipping step reads it: 2 waiting to be sent, 1 sent to the member.</summary>
    public enum MarketingGiftCardState
    {
        DaiShouHuo = 1,
        DaiFaHuo = 2
    }
}

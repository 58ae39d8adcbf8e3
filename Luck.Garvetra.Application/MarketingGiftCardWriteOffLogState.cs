namespace Luck.Garvetra.Application
{
    /// <summary>GiftCardState of a write-off record: 1 done, 2 waiting to be sent, 6 waiting to be picked up in the shop.</summary>
    public enum MarketingGiftCardWriteOffLogState
    {
        Finish = 1,
        WaitSend = 2,
        WaitPickUp = 6
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>LogisticsType of a write-off: 1 sent by post, 2 picked up in the shop.</summary>
    public enum MarketingGiftCardWriteOffSendMode
    {
        Delivery = 1,
        PickUp = 2
    }
}

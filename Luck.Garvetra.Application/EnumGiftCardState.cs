namespace Luck.Garvetra.Application
{
    /// <summary>GiftCardState of a write-off record as the delivery steps read it: 2 waiting to be sent, 6 waiting to be picked up, 1 handed over.</summary>
    public enum EnumGiftCardState
    {
        Delivered = 1,
        WaitDeliver = 2,
        WaitTake = 6
    }
}

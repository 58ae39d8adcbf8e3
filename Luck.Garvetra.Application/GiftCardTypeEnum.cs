namespace Luck.Garvetra.Application
{
    /// <summary>GiftCardType of a write-off record: 2 the goods cards that carry a write-off id.</summary>
    public enum GiftCardTypeEnum
    {
        GiftCardType_LY = 2
    }
}

namespace Luck.Garvetra.Enums
{
    /// <summary>UseType of a coupon: 1 usable on any amount, 2 only from WithUseAmount up.</summary>
    public enum EConponUseType
    {
        无门槛 = 1,
        消费满金额可用 = 2
    }
}

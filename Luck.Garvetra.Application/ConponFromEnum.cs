namespace Luck.Garvetra.Application
{
    /// <summary>Category of a coupon that an order can use: 1 and 2 (the categories the coupon service offers at checkout).</summary>
    public enum ConponFromEnum
    {
        SELF = 1,
        ORDER = 2
    }
}

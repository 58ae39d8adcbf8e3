namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of a pending online order, as OrderTypeEnum numbers them: 17 a group-buy order, 22
    /// a restaurant order.
    /// </summary>
    public enum TodoOrderTypeEnum
    {
        BusinessMpGroup = 17,
        Restaurant = 22
    }
}

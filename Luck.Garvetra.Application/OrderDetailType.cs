namespace Luck.Garvetra.Application
{
    /// <summary>
    /// GoodsType of a restaurant order line that is no goods of the catalogue (1 to 5): a locked
    /// dish, carried at its stored total.
    /// </summary>
    public enum OrderDetailType
    {
        VirganLockDish = 9
    }
}

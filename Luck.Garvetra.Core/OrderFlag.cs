namespace Luck.Garvetra.Core
{
    /// <summary>Order flags: a payment row OrderStatus (0 paid, 1 revoked) and a restaurant order OrderFlag (0 the base order, 1 dishes added, 2 dishes changed).</summary>
    public enum OrderFlag
    {
        BaseOrder = 0,
        Payment = 0,
        Revoked = 1,
        加菜 = 1,
        退菜 = 2
    }
}

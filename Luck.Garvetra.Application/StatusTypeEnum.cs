namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Status of a restaurant order: 5 cancelled, 7 revoked, 8 closed, 9 refunded.
    /// </summary>
    public enum StatusTypeEnum
    {
        cancled = 5,
        revoked = 7,
        closed = 8,
        refunded = 9
    }
}

namespace Luck.Common.Print
{
    /// <summary>
    /// MoneyType of a member-delay order: 0 paid in cash (1 is the member's balance).
    /// </summary>
    public enum PayTypeEnum
    {
        Cash = 0
    }
}

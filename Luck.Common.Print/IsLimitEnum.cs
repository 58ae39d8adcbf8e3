namespace Luck.Common.Print
{
    /// <summary>
    /// IsLimit of a count-card line: 1 when the times are limited (the remaining count prints).
    /// </summary>
    public enum IsLimitEnum
    {
        Yes = 1
    }
}

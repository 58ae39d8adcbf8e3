namespace Luck.Garvetra.Core
{
    /// <summary>The IsDelete column under the names other callers use: 0 while the row stands.</summary>
    public enum DeleteEnum
    {
        Normal = 0,
        Unremoved = 0,
        Deleted = 1
    }
}

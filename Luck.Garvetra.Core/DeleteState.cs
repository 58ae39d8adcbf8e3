namespace Luck.Garvetra.Core
{
    /// <summary>The IsDelete column: 0 while the row stands.</summary>
    public enum DeleteState
    {
        UnDelete = 0,
        Deleted = 1
    }
}

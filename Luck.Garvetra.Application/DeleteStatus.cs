namespace Luck.Garvetra.Application
{
    /// <summary>The IsDelete column: 0 while the row stands, 1 once deleted.</summary>
    public enum DeleteStatus
    {
        Normal = 0,
        Delete = 1
    }
}

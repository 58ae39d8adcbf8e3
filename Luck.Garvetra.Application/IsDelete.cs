namespace Luck.Garvetra.Application
{
    /// <summary>The IsDelete column: 0 standing, 1 deleted.</summary>
    public enum IsDelete
    {
        No = 0,
        NoDelete = 0,
        Yes = 1
    }
}

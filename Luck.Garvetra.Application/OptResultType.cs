namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Result status: 1 success, 0 failure.
    /// </summary>
    public enum OptResultType
    {
        Success = 1,
        Error = 0
    }
}

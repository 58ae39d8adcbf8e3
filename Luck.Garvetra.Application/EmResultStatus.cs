namespace Luck.Garvetra.Application
{
    /// <summary>The status of a ToResultJson reply: 1 success.</summary>
    public enum EmResultStatus
    {
        Successful = 1
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>The status of a ToResultJson reply as the clearing tools set it: 1 done, 0 failed.</summary>
    public enum StatusType
    {
        error = 0,
        success = 1
    }
}

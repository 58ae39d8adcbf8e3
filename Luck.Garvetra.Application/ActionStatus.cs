namespace Luck.Garvetra.Application
{
    /// <summary>The status of a ToResultJson reply as the gift-card pieces set it: 1 done, 0 refused.</summary>
    public enum ActionStatus
    {
        Error = 0,
        OK = 1
    }
}

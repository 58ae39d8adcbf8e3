namespace Luck.Garvetra.Application
{
    /// <summary>The ToResultJson status of a save as the unit and member-binding callers set it: 1 normal (success), 0 failed (error).</summary>
    public enum DataStatus
    {
        Deleted = 0,
        Normal = 1,
        Success = 1,
        Error = 0
    }
}

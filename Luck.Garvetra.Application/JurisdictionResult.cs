namespace Luck.Garvetra.Application
{
    /// <summary>The ToResultJson status of a save: 1 done, 0 failed.</summary>
    public enum JurisdictionResult
    {
        Failure = 0,
        Success = 1
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>The status of a ToResultJson reply as the member-card pieces set it: 1 success, 0 failure.</summary>
    public enum FunctionStatus
    {
        Fail = 0,
        Success = 1
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>TurnOverStatus of a shift record: 0 open, 1 handed over.</summary>
    public enum TurnoverStatus
    {
        未交班 = 0,
        交班 = 1
    }
}

namespace Luck.Garvetra.Core
{
    /// <summary>A shift turnover's TurnOverStatus: 0 not handed over yet, 1 handed over.</summary>
    public enum StatisticalStatus
    {
        Failure = 0,
        Success = 1
    }
}

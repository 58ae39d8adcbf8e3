namespace Luck.Garvetra.Application
{
    /// <summary>RewardState of an activity reward log: 0 written, the reward not yet given.</summary>
    public enum RewardStateType
    {
        Ready = 0
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// RewardState of an activity reward: 0 not yet given.
    /// </summary>
    public enum ReceiveGiftStateEnum
    {
        NotReceive = 0
    }
}

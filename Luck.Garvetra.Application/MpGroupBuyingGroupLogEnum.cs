namespace Luck.Garvetra.Application
{
    /// <summary>
    /// GroupState of a group-buy group: 1 formed, 2 failed.
    /// </summary>
    public enum MpGroupBuyingGroupLogEnum
    {
        success = 1,
        fail = 2
    }
}

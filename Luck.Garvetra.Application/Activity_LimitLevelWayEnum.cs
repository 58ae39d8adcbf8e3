namespace Luck.Garvetra.Application
{
    /// <summary>LimitLevelWay of an activity: 1 every level (2 the levels in LimitLevel).</summary>
    public enum Activity_LimitLevelWayEnum
    {
        All = 1
    }
}

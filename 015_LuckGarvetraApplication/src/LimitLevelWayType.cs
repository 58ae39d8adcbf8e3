namespace Luck.Garvetra.Application
{
    /// <summary>LimitLevelWay of a card-swipe points rule: 0 every level.</summary>
    public enum LimitLevelWayType
    {
        StarAll = 0
    }
}

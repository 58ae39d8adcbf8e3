namespace Luck.Garvetra.Application
{
    /// <summary>LimitLevelWay of a card-swipe points rule: 1 every level, 2 the levels it names (as SaveSwingCardSetting checks it).</summary>
    public enum LimitLevelWayType
    {
        StarAll = 1
    }
}

namespace Luck.Garvetra.Application
{
    /// <summary>LimitLevelWay of a setting: 1 every member level, 2 only the levels it lists.</summary>
    public enum LevelRangeEnum
    {
        All = 1,
        AllLevel = 1,
        Appoint = 2,
        AppointLevel = 2
    }
}

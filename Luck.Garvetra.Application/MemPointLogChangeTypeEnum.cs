namespace Luck.Garvetra.Application
{
    /// <summary>
    /// PointType of a point log: 8 the points an activity gives.
    /// </summary>
    public enum MemPointLogChangeTypeEnum
    {
        赠送积分 = 8
    }
}

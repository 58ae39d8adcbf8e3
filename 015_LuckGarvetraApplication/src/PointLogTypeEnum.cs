namespace Luck.Garvetra.Application
{
    /// <summary>
    /// PointType of a point log: 8 the points an activity gives.
    /// </summary>
    public enum PointLogTypeEnum
    {
        赠送 = 8
    }
}

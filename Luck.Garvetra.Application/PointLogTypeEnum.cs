using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>PointType of a points log (tbl_point_log) under the names the point adjustment and count orders use.</summary>
    public enum PointLogTypeEnum
    {
        PointAdjust = (int)PointChangeTypeEnum.ManualAddPoint,
        PointConsume = (int)PointChangeTypeEnum.ManualDeductPoint,
        赠送 = (int)PointChangeTypeEnum.ActivityGive,
    /// <summary>
    /// PointType of a point log: 8 the points an activity gives.
    /// </summary>
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>PointType of a point log written for a sign-in (PointChangeTypeEnum.SignGave).</summary>
    public enum PointTypeEnum
    {
        SIGN = (int)PointChangeTypeEnum.SignGave
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>PointType of the points a member earns signing in from the card package (PointChangeTypeEnum.SignGave).</summary>
    public enum WxCardPackagePointLogTypeEnum
    {
        MemSignGetPoint = (int)PointChangeTypeEnum.SignGave
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>PointType of a points log (tbl_point_log): points given for swiping the member card.</summary>
    public enum PointEnum
    {
        MemberSwingCard = (int)PointChangeTypeEnum.MemSwingCardGivePoint
    }
}

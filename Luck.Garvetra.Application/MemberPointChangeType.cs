using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>PointType of a points log (tbl_point_log) for the new-member and referral gifts.</summary>
    public enum MemberPointChangeType
    {
        NewUserGiveActPoint = (int)PointChangeTypeEnum.RegisterGave,
        RecommendGiveActPoint = (int)PointChangeTypeEnum.RegisterReferGave
    }
}

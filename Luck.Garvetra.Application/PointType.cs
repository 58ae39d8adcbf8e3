using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>PointType of a points log (tbl_point_log): 0 the opening points of a new member; the marketing game's draws.</summary>
    public enum PointType
    {
        发放 = 0,
        游戏抽奖赠送积分 = (int)PointChangeTypeEnum.GameGivePoint,
        游戏抽奖扣减积分 = (int)PointChangeTypeEnum.GameReducePoint
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log) as the marketing game writes it.</summary>
    public enum MoneyType
    {
        游戏抽奖赠送余额 = (int)MoneyChangeTypeEnum.GameGiveMoney
    }
}

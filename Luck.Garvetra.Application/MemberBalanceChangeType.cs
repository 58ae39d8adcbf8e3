using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log) for the new-member and referral gifts.</summary>
    public enum MemberBalanceChangeType
    {
        NewUserGiveActMoney = (int)MoneyChangeTypeEnum.RegisterGaveMoney,
        RecommendGiveActMoney = (int)MoneyChangeTypeEnum.RegisterReferGaveMoney
    }
}

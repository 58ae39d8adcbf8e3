using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log): the opening balance of a new member.</summary>
    public enum MerchantRechageType
    {
        会员注册初始余额 = (int)MoneyChangeTypeEnum.RegisterInitialMoney
    }
}

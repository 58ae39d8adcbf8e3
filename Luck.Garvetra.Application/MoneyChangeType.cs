using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log) under the names the card pieces use.</summary>
    public enum MoneyChangeType
    {
        InitialDeposit = (int)MoneyChangeTypeEnum.RegisterInitialMoney,
        DelayCard = (int)MoneyChangeTypeEnum.ExtensionMoney,
        BackInMemCard = (int)MoneyChangeTypeEnum.RefundMoney
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log): the balance charged for extending a card.</summary>
    public enum MoneyTypeEnum
    {
        续期变更 = (int)MoneyChangeTypeEnum.ExtensionMoney
    }
}

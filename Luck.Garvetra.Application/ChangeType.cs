using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log): a stored-value gift card exchanged into the balance.</summary>
    public enum ChangeType
    {
        GiftCardExchange = (int)MoneyChangeTypeEnum.GiftCardMoney
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log (tbl_money_log): a stored-value gift card exchanged into the balance.</summary>
    public enum EnumMoneyLogType
    {
        储值礼品卡兑换增加余额 = (int)MoneyChangeTypeEnum.GiftCardMoney
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>OrderType of card sale orders and their payments (the twin OrderTypeEnum).</summary>
    public enum OrderType
    {
        SellingCardOrder = (int)OrderTypeEnum.SellingCard,
        BuyMemCard = (int)OrderTypeEnum.SellingCard,
        DelayMemCard = (int)OrderTypeEnum.MemDelay
    }
}

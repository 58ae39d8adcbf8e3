using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ActionType of a stock change log under the names its writers use: the gift-card write-off's
    /// exchange, and the goods import's opening stock (a stock-in).
    /// </summary>
    public enum EnumActionType
    {
        领取兑换 = (int)StockChangeTypeEnum.GiftExchangeOut,
        ChangeOut = StockChangeTypeEnum.StockInInto,
    /// <summary>ActionType of a stock change log under the names the goods import's opening stock (StockChangeTypeEnum's stock-in) and the gift-card write-off use.</summary>
    }
}

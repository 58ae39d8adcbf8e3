using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ActionType of a stock change log under the names the goods import's opening stock (StockChangeTypeEnum's stock-in) and the gift-card write-off use.</summary>
    public enum EnumActionType
    {
        ChangeOut = StockChangeTypeEnum.StockInInto,
        领取兑换 = (int)StockChangeTypeEnum.GiftExchangeOut
    }
}

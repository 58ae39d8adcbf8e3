using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ActionType of a stock change log under the names the gift-card write-off uses.</summary>
    public enum EnumActionType
    {
        领取兑换 = (int)StockChangeTypeEnum.GiftExchangeOut
    }
}

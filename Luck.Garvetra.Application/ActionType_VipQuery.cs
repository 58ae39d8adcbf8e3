using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ActionType of a stock change log: goods taken out by a gift-card exchange.</summary>
    public enum ActionType_VipQuery
    {
        TuiKa = (int)StockChangeTypeEnum.GiftExchangeOut
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ActionType of the stock change log a purchase writes: StockChangeTypeEnum's stock-in.</summary>
    public enum ActionTypeEnum
    {
        Purchase = StockChangeTypeEnum.StockInInto
    }
}

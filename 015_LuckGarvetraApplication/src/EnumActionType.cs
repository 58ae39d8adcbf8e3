using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ActionType of the stock change log the goods import's opening stock writes: StockChangeTypeEnum's stock-in.</summary>
    public enum EnumActionType
    {
        ChangeOut = StockChangeTypeEnum.StockInInto
    }
}

using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ActionType of the stock change log as the game prizes write it: goods handed out as a game prize.</summary>
    public enum StockActionType
    {
        GameRedeem = StockChangeTypeEnum.GameGift
    }
}

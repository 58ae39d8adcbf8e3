namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ActionType of a stock movement log written offline: the revoked order's goods back in stock (StockChangeTypeEnum.CancelOrderInto).
    /// </summary>
    public enum OfflineActionsType
    {
        撤单 = 9
    }
}

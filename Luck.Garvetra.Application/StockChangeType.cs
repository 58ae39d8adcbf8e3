namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ActionType of a stock movement: 7 goods out for an order, 9 back for a revoked one (StockChangeTypeEnum).
    /// </summary>
    public enum StockChangeType
    {
        点餐出库 = 7,
        点餐入库 = 9
    }
}

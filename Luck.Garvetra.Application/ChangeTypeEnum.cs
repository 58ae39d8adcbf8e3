using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ActionType of the stock change log under the names the inventory service writes it with,
    /// each the StockChangeTypeEnum value of the same movement.
    /// </summary>
    public enum ChangeTypeEnum
    {
        StockWarningIn = StockChangeTypeEnum.StockInInto,
        ReturnOut = StockChangeTypeEnum.StockReturnOut,
        TransferIn = StockChangeTypeEnum.StockTransferInto,
        TransferOut = StockChangeTypeEnum.StockTransferOut,
        InventoryHappyTreasure = StockChangeTypeEnum.StockOverflowInto,
        InventoryDefol = StockChangeTypeEnum.StockLossOut,
        StockWarningInventoryNormal = StockChangeTypeEnum.StockInventory,
        // ChangeType of a count-card change log under the app report's names (CountChangeTypeEnum):
        // counts bought, given with a top-up, and taken back by a revoke
        Buy = CountChangeTypeEnum.RechargeCount,
        Reset = CountChangeTypeEnum.TopUpGiveRechargeCount,
        Extend = CountChangeTypeEnum.RevokeRechargeCount
    }
}

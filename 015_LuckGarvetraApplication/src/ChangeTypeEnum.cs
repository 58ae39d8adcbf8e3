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
        StockWarningInventoryNormal = StockChangeTypeEnum.StockInventory
    }
}

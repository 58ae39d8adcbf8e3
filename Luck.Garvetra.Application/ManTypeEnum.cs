using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ManType of an inventory order's detail: the BillTypeEnum value of the order it belongs to.
    /// </summary>
    public enum ManTypeEnum
    {
        Warehousing = BillTypeEnum.StockIn,
        PurchaseInWare = BillTypeEnum.StockIn,
        AssignGoods = BillTypeEnum.Allot,
        InventoryAdjustments = BillTypeEnum.Loss,
        OverflowAdjustments = BillTypeEnum.Overflow,
        ReturnGoods = BillTypeEnum.ReturnGoods,
        ProfitAndLossNormally = BillTypeEnum.Inventory
    }
}

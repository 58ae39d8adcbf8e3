using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>ActionType of a stock change log for a mall order: taken out as a sale, put back as a cancelled order.</summary>
    public enum ChangeStockType
    {
        Mall = (int)StockChangeTypeEnum.GoodsConsumeOut,
        MPSaleCancel = (int)StockChangeTypeEnum.CancelOrderInto
    }
}

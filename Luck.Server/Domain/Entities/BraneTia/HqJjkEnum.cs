/*
 * Declares three int-backed enums: export report kinds, order sources and stock change kinds. Each
 * starts at 1, so a zero value matches no member.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// 报表类型
    /// </summary>
    public enum ReportTypeEnum
    {
        CspOrderExport = 1,
        ProductConsumptionExport = 2,
        RgMemExport = 3,
        ProductsalesrankingExport = 4,
        MemPayExport = 5,
        PayCountDetailExport = 6,
        MemPointsChangeExport = 7,
        MemBalanceChangeExport = 8,
        MemTopUpStatisticalExport = 9,
        JcjlCommodityExport = 10,
        WeChatOrderExport = 11,
    }

    /// <summary>
    /// 订单来源
    /// </summary>
    public enum SourceTypeEnum
    {
        /// <summary>
        /// JJK_OrderLogInfo.OrderSource stores these values as a plain int, and its constructor
        /// sets 0, which names no source; renumbering would change the meaning of stored orders.
        /// </summary>
        APP = 1,
        POS = 2,
        HD = 3,
        CASHER = 4,
        PC = 5,
    }

    /// <summary>
    /// 库存变动类型
    /// </summary>
    public enum StockChangeType
    {
        StockInInto = 1,
        StockReturnOut = 2,
        StockTransferInto = 3,
        StockTransferOut = 4,
        StockOverflowInto = 5,
        StockLossOut = 6,
        GoodsConsumeOut = 7,
        ReturnGoodsInto = 8,
        CancelOrderInto = 9,
        GiftExchangeOut = 10,
    }

}

using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 每日商品库存统计
    /// </summary>	
    public class DailyGoodsStockStatistics : EntityBase<string>
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 采购入库数量
        /// </summary>
        public decimal StockInNumber { get; set; }
        /// <summary>
        /// 采购入库总金额
        /// </summary>
        public decimal StockInAmount { get; set; }
        /// <summary>
        /// 调拨入库数量
        /// </summary>
        public decimal TransferInNumber { get; set; }
        /// <summary>
        /// 调拨入库总金额
        /// </summary>
        public decimal TransferInAmount { get; set; }
        /// <summary>
        /// 调拨出库数量
        /// </summary>
        public decimal TransferOutNumber { get; set; }
        /// <summary>
        /// 调拨出库总金额
        /// </summary>
        public decimal TransferOuntAmount { get; set; }
        /// <summary>
        /// 盘亏数量
        /// </summary>
        public decimal TakingLossNumber { get; set; }
        /// <summary>
        /// 盘亏总金额
        /// </summary>
        public decimal TakingLossAmount { get; set; }
        /// <summary>
        /// 盘盈数量
        /// </summary>
        public decimal TakingOverflowNumber { get; set; }
        /// <summary>
        /// 盘盈总金额
        /// </summary>
        public decimal TakingOverflowAmount { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal ReturnNumber { get; set; }
        /// <summary>
        /// 退货总金额
        /// </summary>
        public decimal ReturnAmount { get; set; }
        /// <summary>
        /// 统计日期
        /// </summary>
        public long StatisticalDate { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public DailyGoodsStockStatistics()
        {
        }
        #endregion
    }
}

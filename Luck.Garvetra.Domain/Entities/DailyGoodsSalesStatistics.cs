using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 每日商品销售统计
    /// </summary>	
    public class DailyGoodsSalesStatistics : EntityBase<string>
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
        /// 统计日期
        /// </summary>
        public long StatisticalDate { get; set; }
        /// <summary>
        /// 销售总数量
        /// </summary>
        public decimal TotalNumber { get; set; }
        /// <summary>
        /// 销售总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 销售总利润
        /// </summary>
        public decimal TotalProfit { get; set; }
        /// <summary>
        /// 退货总数量
        /// </summary>
        public decimal ReturnNumber { get; set; }
        /// <summary>
        /// 退货总金额
        /// </summary>
        public decimal ReturnMoney { get; set; }
        /// <summary>
        /// 退货总利润
        /// </summary>
        public decimal ReturnProfit { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public DailyGoodsSalesStatistics()
        {
        }
        #endregion
    }
}

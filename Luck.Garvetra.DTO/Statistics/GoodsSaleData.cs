/*
 * A per-goods sales statistics row holding walk-in and member sale counts, quantity, amount,
 * profit and a daily average, together with a small total row for card items. For example, sales
 * totalling 3000 over a 30-day range give a ProfitDayAvg of 100.
 */
namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// 卡项商品-销售统计
    /// </summary>
    public class GoodsSaleData
    {
        public string GoodsID { get; set; }
        public string GoodsCode { get; set; }
        /// <summary>
        /// 1卡项/2商品
        /// </summary>
        public int GoodsType { get; set; }
        public string GoodsName { get; set; }
        /// <summary>
        /// SankeCount and MemCount are ints while Number is a decimal, so counts are whole but
        /// quantities may be fractional.
        /// </summary>
        public int SankeCount { get; set; }
        public int MemCount { get; set; }
        public decimal Number { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal Profit { get; set; }
        /// <summary>
        /// 卡项+商品 每日平均销量=（累计时间内该门店商品/卡项销售总金额/累计时间内天数）
        /// </summary>
        public decimal ProfitDayAvg { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        [Luck.Common.Core.Ignore]
        public int ProDelStatus { get; set; }
    }

    /// <summary>
    /// 卡项-销售统计
    /// </summary>
    public class GoodsAnalysisTotalShowDto
    {
        public int SalesCount { get; set; }
        public decimal SalesAmount { get; set; }
        public decimal Profit { get; set; }
        public string GoodsName { get; set; }
    }
}

/*
 * Row shapes for goods statistics: one keyed by goods and member, with quantity, amount and
 * profit, and one keyed by goods and order. Both use GoodsType to tell card items from goods.
 */
namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// 统计查询
    /// </summary>
    public class GoodsAnalysisDto
    {
        public string GoodsID { get; set; }
        /// <summary>
        /// 1卡项/2商品
        /// </summary>
        public int GoodsType { get; set; }
        public string MemID { get; set; }
        public decimal Number { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal Profit { get; set; }
    }

    /// <summary>
    /// 昨日数据
    /// </summary>
    public class GoodsOrderAnalysisDto
    {
        public string GoodsID { get; set; }
        /// <summary>
        /// 1卡项/2商品
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// This row carries an OrderID in place of a member and quantity, so it ties goods to an
        /// order rather than to a member.
        /// </summary>
        public string OrderID { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal Profit { get; set; }
    }
}

using System;

namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// Filter for goods analysis; StartTime and EndTime bound the period.
    /// </summary>
    public class GoodsAnalysisInputDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 查询分类ID
        /// </summary>
        public string GoodsClassId { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 商品性质
        /// </summary>
        public string SortId { get; set; }
        /// <summary>
        /// 查询条件
        /// </summary>
        public string Searchstr { get; set; }
        /// <summary>
        /// 门店权限
        /// </summary>
        public string dataLimitShopIdList { get; set; }
    }
    public class AnalysisInputDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 门店权限
        /// </summary>
        public string dataLimitShopIdList { get; set; }
    }

    /// <summary>
    /// Filter for member recharge rows; IsZerolines is an int flag and its values are set by the
    /// query code.
    /// </summary>
    public class GetMemberAnalysisWhere
    {
        /// <summary>
        /// 会员信息查询条件
        /// </summary>
        public string MemMsg { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        public int IsZerolines { get; set; }
    }

    /// <summary>
    /// Paired sums returned next to the member analysis.
    /// </summary>
    public class GetMemberSum
    {
        public decimal PayMoney { get; set; }
        public decimal Money { get; set; }
    }

    /// <summary>
    /// Filter for fuel sales; an empty OilsGoodID can mean all fuels, as decided by the query.
    /// </summary>
    public class OilsAnalysisInputDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 油品ID
        /// </summary>
        public string OilsGoodID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 商品性质
        /// </summary>
        public string SortId { get; set; }
    }
}

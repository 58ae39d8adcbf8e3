using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城评价信息表*/
    /// </summary>
    public class WxMallEvaluation : EntityBase<string>
    {
        /// <summary>
        /// BillCode links the review to an order.
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        ///商品质量
        /// </summary>
        public int CommodityQuality { get; set; }
        /// <summary>
        /// 物流服务
        /// </summary>
        public int LogisticsService { get; set; }
        /// <summary>
        /// 服务态度
        /// </summary>
        public int ServiceAttitude { get; set; }
        /// <summary>
        /// 是否匿名评价0是 1否
        /// </summary>
        public int AnonymousEvaluation { get; set; }
        /// <summary>
        /// MemID identifies the reviewer even when AnonymousEvaluation is 0, so hiding the name is
        /// left to display code.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// CreateTime is a long timestamp.
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// GoodsID names the item reviewed; one bill can yield reviews for several goods.
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// CompID scopes the review to one account.
        /// </summary>
        public int CompID { get; set; }
    }
}

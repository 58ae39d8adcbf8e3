/*
 * Carries an evaluation submitted for one order. It holds order-level scores for service and
 * delivery, the submitter's OpenID, and a list of per-goods entries, each with its own text,
 * images and score.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 评价
    /// </summary>
    public class MPEvaluateLogInputDto
    {
        public string OrderID { get; set; }
        public int ServiceAttitude { get; set; }
        /// <summary>
        /// 配送服务
        /// </summary>
        public int LogisticsService { get; set; }
        public string OpenID { get; set; }
        /// <summary>
        /// 评价列表
        /// </summary>
        public List<MpGoodsEvaluateDto> GoodsEvaluate { get; set; }
    }
    /// <summary>
    /// 商品评价
    /// </summary>
    public class MpGoodsEvaluateDto
    {
        public string GoodsID { get; set; }
        public string EvaluateImgs { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// The overall score sits on each goods entry, not on the order.
        /// </summary>
        public int OverallScore { get; set; }
    }
}

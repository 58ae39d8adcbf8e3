/*
 * Evaluation models for mall orders. The input holds one order's service and logistics scores
 * once, plus a list with quality, anonymity and text for each evaluated goods item. The output row
 * flattens one goods evaluation together with the order-level scores, the evaluation time and the
 * evaluator's card details, and the filter selects evaluations by goods id.
 */
using System.Collections.Generic;
using Luck.Server.Filter;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 用户评价结果数据传输对象
    /// </summary>
    public class WxMallEvaluationInputDto
    {
        public string BillCode { get; set; }
        /// <summary>
        /// Order-level scores appear once here, while CommodityQuality and Content repeat per item
        /// in GoodsEvals.
        /// </summary>
        public int ServiceAttitude { get; set; }
        public int LogisticsService { get; set; }
        public string MemId { get; set; }
        /// <summary>
        /// One entry per evaluated goods item; when null there are no per-goods entries to read.
        /// </summary>
        public List<WxMallGoodsEvaluationDto> GoodsEvals { get; set; }
    }

    /// <summary>
    /// 用户评价结果数据传输对象
    /// </summary>
    public class WxMallGoodsEvaluationDto
    {
        /// <summary>
        /// Int flag, matching the int AnonymousEvaluation field on the output row.
        /// </summary>
        public int AnonymousEvaluation { get; set; }
        public int CommodityQuality { get; set; }
        public string Content { get; set; }
        public string GoodsID { get; set; }
    }

    /// <summary>
    /// 商品评价输出dto
    /// </summary>
    public class WxMallEvaluationOutputDto
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 评价内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 商品质量
        /// </summary>
        public int CommodityQuality { get; set; }
        /// <summary>
        /// 物流满意度
        /// </summary>
        public int LogisticsService { get; set; }
        /// <summary>
        /// 服务态度
        /// </summary>
        public int ServiceAttitude { get; set; }
        /// <summary>
        /// 匿名评价
        /// </summary>
        public int AnonymousEvaluation { get; set; }

        /// <summary>
        /// 评价时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// Card id, card name and avatar describe the member who wrote the evaluation.
        /// </summary>
        public string CardID { get; set; }

        public string CardName { get; set; }

        public string Avatar { get; set; }
    }

    /// <summary>
    /// 商品评价筛选dto
    /// </summary>
    public class WxMallEvaluationFilterDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
    }
}

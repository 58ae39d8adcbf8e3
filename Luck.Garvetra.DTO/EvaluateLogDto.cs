using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One review row as listed in the back office. It carries the reviewer's card name and mobile,
    /// so lookups by member name or phone can be answered from this shape.
    /// </summary>
    public class EvaluateLogListDto
    {
        /// <summary>
        /// Review key as a string. The input DTO uses the same key when a review is edited.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 评价内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 综合评分
        /// </summary>
        public int OverallScore { get; set; }

        /// <summary>
        /// 服务态度评分
        /// </summary>
        public int ServiceAttitude { get; set; }

        /// <summary>
        /// 物流服务评分
        /// </summary>
        public int LogisticsService { get; set; }

        /// <summary>
        /// 评价时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 评价图片多个用逗号隔开
        /// </summary>
        public string EvaluateImgs { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public string MemID { get; set; }


        /// <summary>
        /// 会员
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 状态（0=未回复，1=已回复）默认0
        /// </summary>
        public int State { get; set; }
    }

    /// <summary>
    /// Search criteria for the review list. Type picks which field Key is matched against: 1 goods
    /// name, 2 bill code, 3 member name, 4 member mobile.
    /// </summary>
    public class EvaluateLogListFilterDto
    {
        /// <summary>
        /// 1=商品名称  2=订单编号  3=会员名称 4=会员手机号
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 关键词
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long BTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 综合评分
        /// </summary>
        public int OverallScore { get; set; }

        /// <summary>
        /// 状态（0=未回复，1=已回复）
        /// </summary>
        public int State { get; set; }
    }

    /// <summary>
    /// Data a member submits for a review. It has no State, member or bill fields, so those must be
    /// filled in elsewhere.
    /// </summary>
    public class EvaluateLogInputDto
    {
        /// <summary>
        /// Empty for a new review, or the key of an existing review when editing.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 评价内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 综合评分
        /// </summary>
        public int OverallScore { get; set; }

        /// <summary>
        /// 服务态度评分
        /// </summary>
        public int ServiceAttitude { get; set; }

        /// <summary>
        /// 物流服务评分
        /// </summary>
        public int LogisticsService { get; set; }

        /// <summary>
        /// 评价时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 评价图片多个用逗号隔开
        /// </summary>
        public string EvaluateImgs { get; set; }
    }

    /// <summary>
    /// A goods/specification pair that a review can be attached to. SpecsId and SpecsName separate
    /// variants of the same GoodsID.
    /// </summary>
    public class EvaluationGoodsDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsId { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string SpecsName { get; set; }
    }
}

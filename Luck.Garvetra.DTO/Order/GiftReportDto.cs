using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 赠送统计搜索Dto
    /// </summary>
    public class GiftReportSearchDto
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 单据类型：
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 赠送类型
        /// </summary>
        public string GoodsType { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long STime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }
    }

    /// <summary>
    /// 赠送统计Dto
    /// </summary>
    public class GiftReportDto
    {
        /// <summary>
        /// Id
        /// </summary>
        [Description("订单编号")]
        public string Id { get; set; }
        
        /// <summary>
        /// 单据编码
        /// </summary>
        [Description("单据编码")]
        public string BillCode { get; set; }
        
        /// <summary>
        /// 单据类型：
        /// </summary>
        [Description("单据类型")]
        public string OrderType { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }

        /// <summary>
        /// 卡姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Description("礼品编码")]
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Description("礼品名称")]
        public string GoodsName { get; set; }
        
        /// <summary>
        /// 赠送类型
        /// </summary>
        [Description("礼品类型")]
        public string GoodsType { get; set; }

        /// <summary>
        /// 兑换单品积分
        /// </summary>
        [Description("单品积分")]
        public string DiscountPrice { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        [Ignore]
        public int Number { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Description("兑换数量")]
        public string NumberS { get; set; }
        
        /// <summary>
        /// 总金额
        /// </summary>
        [Ignore]
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        [Description("兑换积分")]
        public string TotalMoneyS { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string UserName { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [Description("兑换时间")]
        public string CreateTime { get; set; }
        
        /// <summary>
        /// 会员删除状态(0-正常，1-卡已删除）
        /// </summary>
        [Description("会员删除状态")]
        [Ignore]
        public int MemDelStatus { get; set; }
        
        /// <summary>
        /// 产品删除状态(0-正常，1-商品已删除）
        /// </summary>
        [Description("产品删除状态")]
        [Ignore]
        public int ProDelStatus { get; set; }
    }
}

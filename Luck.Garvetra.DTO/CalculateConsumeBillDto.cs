using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 消费优惠券计算类
    /// </summary>
    public class CalculateConsumeBillDto
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// 订单商品信息
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// 优惠券信息
        /// </summary>
        public List<OrderUseConponDto> Conpons { get; set; }
        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
    /// <summary>
    /// 消费优惠券计算类
    /// </summary>
    public class CalculateOrderDetailConponDataDto
    {

        /// <summary>
        /// 物料Id
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型（0-交易项目；1-产品；2-套餐；3-油品）
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 优惠券ids
        /// </summary>
        public List<string> ConponIds { get; set; }
        /// <summary>
        /// 计算优惠券金额的大分类ID
        /// </summary>
        public string IndustryObjectID { get; set; }
        /// <summary>
        /// 主表ID
        /// </summary>
        public string GID { get; set; }
    }
}

using Luck.Garvetra.DTO.Restaurant;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 商品消费返回值DTO类
    /// </summary>
    public class GoodsConsumeBillOutputDto
    {
        /// <summary>
        /// 商品订单
        /// </summary>
        public ConsumeOrderOutputDto Order { get; set; }
        /// <summary>
        /// 点餐订单总价
        /// </summary>
        public decimal RestaurantDetailsTotalPrice { get; set; }
        /// <summary>
        /// 美容师开单记录列表
        /// </summary>
        public List<RestaurantOrderDetailDto> RestaurantDetails { get; set; }
        /// <summary>
        /// 其他员工开单记录
        /// </summary>
        public List<RestaurantOrderItemDto> OtherRestaurantDetails { get; set; }
        /// <summary>
        /// 订单明细集合
        /// </summary>
        public List<ConsumeOrderDetailOutputDto> Details { get; set; }
        /// <summary>
        /// 支付信息集合
        /// </summary>
        public List<OrderPayOutputDto> Payments { get; set; }
        /// <summary>
        /// 场地信息集合
        /// </summary>
        public List<OrderVenueDetailOutputDto> VenueDetails { get; set; }
        /// <summary>
        /// 活动参与记录
        /// </summary>
        public List<OrderActivityDto> ActInfo { get; set; }

        /// <summary>
        /// 油品订单信息
        /// </summary>
        public List<OilsOrderDetailOutputDto> OilDetails { get; set; }
        /// <summary>
        /// 油品赠品信息
        /// </summary>
        public List<OilsGiveawayInfoOutputDto> OilGiveawayDetails { get; set; }

        /// <summary>
        /// 分时产品订单信息
        /// </summary>
        public List<TimGoodsOrderDetailOutputDto> TimDetails { get; set; }
    }
    /// <summary>
    /// 分时产品订单返回值DTO
    /// </summary>
    public class TimGoodsOrderDetailOutputDto
    {
        /// <summary>
        /// Id主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品类型（0-交易项目；1-产品；2-套餐；3-油品）
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string GoodsTypeName { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 剩余数量
        /// </summary>
        public int RefundableQty { get; set; }
        /// <summary>
        /// 累计时长
        /// </summary>
        public string ChargingDuration { get; set; }

        /// <summary>
        /// 订单明细状态（0：正常；1：未启动；2：被替换；3：退款中；4：退款成功）
        /// </summary>
        public int ProDelStatus { get; set; }
        /// <summary>
        /// 是否时钟
        /// 0:否 1：是
        /// </summary>
        public int HaveTimeLog { get; set; }
        /// <summary>
        /// 时钟时长
        /// </summary>
        public string ClockStopChargingDuration { get; set; }
        /// <summary>
        /// 收费规则名称
        /// </summary>
        public string ChargeRuleName { get; set; }
    }
    /// <summary>
    /// 分时产品订单返回值DTO(小票打印使用)
    /// </summary>
    public class TimGoodsOrderDetailReportDto
    {
        /// <summary>
        /// 商品类型名称
        /// </summary>
        [System.ComponentModel.Description("商品类型")]
        public string GoodsTypeName { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [System.ComponentModel.Description("商品编号")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [System.ComponentModel.Description("商品名称")]
        public string GoodsName { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        [System.ComponentModel.Description("开始时间")]
        public string StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [System.ComponentModel.Description("结束时间")]
        public string EndTime { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        [System.ComponentModel.Description("总金额")]
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 累计时长
        /// </summary>
        [System.ComponentModel.Description("总时长")]
        public string ChargingDuration { get; set; }

    }
}

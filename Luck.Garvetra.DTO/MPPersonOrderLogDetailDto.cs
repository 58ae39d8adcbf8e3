using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 我的订单列表详情 Output
    /// </summary>
    public class MPPersonOrderLogDetailDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 母单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 订单类型 0常规销售 1换货销售 2退货单(原单) 3临时销售 4续单 5盘亏入库单 6盘盈出库单 7配方入库单 8配方出库单 9批量加工单 11委托代销
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 订单状态（订单状态（0待提交 ，1待确认，2已拒绝，3待配送，4配送中，5待自提，6已完成，7已关闭，8已取消，9）已退款 10已取消）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 优惠金额（优惠金额=合计金额-营业额（应收金额））
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 核销状态（0待核销，1已核销）
        /// </summary>
        public int WriteOffStatus { get; set; }

        /// <summary>
        /// 配送方式 0到店自提  1 物流配送 2门店派送 3同城急送 4门店自提  WayOfDelivery
        /// </summary>
        public int LogisticsWay { get; set; }

        /// <summary>
        ///  邮费
        /// </summary>
        public decimal Postage { get; set; }

        /// <summary>
        ///  优惠券折扣金额
        /// </summary>
        public decimal CouponAmount { get; set; }

        /// <summary>
        ///  零售价金额
        /// </summary>
        public decimal ZeroAmount { get; set; }

        /// <summary>
        ///  单店折扣金额
        /// </summary>
        public decimal SingleAmount { get; set; }

        /// <summary>
        ///  活动折扣金额
        /// </summary>
        public decimal ActivityAmount { get; set; }

        /// <summary>
        ///  下单时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public long PayTime { get; set; }

        /// <summary>
        /// 订单详优惠券
        /// </summary>
        public List<OrderConponNameDto> ConponName { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 团购ID
        /// </summary>
        public string GroupID { get; set; }

        /// <summary>
        /// 支付类型明细
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }

        /// <summary>
        /// 配送信息
        /// </summary>
        public OrderDeliveryAddressDto DeliveryAddress { get; set; }

        /// <summary>
        /// 订单详情List
        /// </summary>
        public List<MPPersonOrderDetailDto> OrderDetailList { get; set; }

        /// <summary>
        /// 我的团购参团状态 参团状态：无特殊要求：0，拼团中：1拼团失败：2，拼团成功：3
        /// </summary>
        public int GroupState { get; set; }
        /// <summary>
        /// 我的团购参团人数
        /// </summary>
        public int GroupNumber { get; set; }
    }
    /// <summary>
    /// 订单配送信息
    /// </summary>
    public class OrderDeliveryAddressDto
    {
        /// <summary>
        /// 收件人
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>  
        /// 要求配送时间  
        /// </summary>  
        public long? ConsignorTime { get; set; }
        /// <summary>
        /// 配送开始时间
        /// </summary>
        public long? DeliveryStartTime { get; set; }
        /// <summary>
        /// 配送结束时间
        /// </summary>
        public long? DeliveryEndTime { get; set; }
        /// <summary>
        /// 核销开始时间
        /// </summary>
        public long? WriteOffStartTime { get; set; }

        /// <summary>
        /// 核销结束时间
        /// </summary>
        public long? WriteOffEndTime { get; set; }

        /// <summary>
        /// 提货码
        /// </summary>
        public string DeliveryCode { get; set; }

        /// <summary> 
        /// 门店名称 
        /// </summary> 
        public string ShopName { get; set; }

        /// <summary> 
        /// 门店联系电话 
        /// </summary> 
        public string ShopLinkMobile { get; set; }
    }

    /// <summary>
    /// 订单详细优惠券
    /// </summary>
    public class OrderConponNameDto
    {
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string ConponName { get; set; }
    }
}

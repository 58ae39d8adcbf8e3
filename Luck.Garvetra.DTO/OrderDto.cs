using System;
using System.Collections.Generic;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单基本类
    /// </summary>
    public class OrderBaseDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 订单金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 订单优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 订单备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 开单员工ID
        /// </summary>
        public string OpenStaffID { get; set; }
        /// <summary>
        /// 包厢ID
        /// </summary>
        public string RoomID { get; set; }

        /// <summary>
        /// 开单类型
        /// </summary>
        public int OpenType { get; set; }

        /// <summary>
        /// 水牌订单号 ，不带入仍然生成的流水单号
        /// </summary>
        public string WaterBillCode { get; set; }

        /// <summary>
        /// 预约订单ID
        /// </summary>
        public string ReservationOrderID { get; set; }
        /// <summary>
        /// 叫号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 预约金折价(用于楼盘)
        /// </summary>
        public decimal Price { get; set; }
    }
    /// <summary>
    /// 订单详情基类
    /// </summary>
    public class OrderDetailBaseDto
    {
        /// <summary>
        /// 生产批次号
        /// </summary>
        public string BatchCode { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string GoodsTypeName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品最终售价（折后价）
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量（如果不使用次卡，则为消费的数量，否则为抵扣的次卡数量）
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// (折后)金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsId { get; set; }

        /// <summary>
        /// 订单明细ID（TMPOrderDetail ID）
        /// </summary>
        public string OrderDetailID { get; set; }

        /// <summary>
        /// 商品口味明细
        /// </summary>
        public List<OrderDetailGoodsFlavorValueDto> GoodsFlavorList { get; set; }
        /// <summary>
        /// 订单明细备注
        /// </summary>
        public string Remark { get; set; }
    }


    /// <summary>
    /// 订单基类（包含订单总表，订单明细及优惠信息）
    /// </summary>
    public class OrderInputBaseDto: OrderBaseDto
    {
        /// <summary>
        /// 交易开台方式
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
    }
    /// <summary>
    /// 消费订单基类
    /// </summary>
    public class ConsumeOrderInputDto: OrderInputBaseDto
    {
        /// <summary>
        /// 活动优惠
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        ///优惠券优惠
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零优惠
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠
        /// </summary>
        public decimal SingleAmount { get; set; }

    }

    /// <summary>
    /// 订单数据输出对象
    /// </summary>
    public class OrderOutputBaseDto: OrderBaseDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// Member avatar for display.
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }
    }
    /// <summary>
    /// 订单输出对象
    /// </summary>
    public class OrderOutputDto : OrderOutputBaseDto
    {
        /// <summary>
        /// 订单类型名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 实际支付金额
        /// </summary>
        public decimal ActualPayAmount { get; set; }

        /// <summary>
        /// 活动优惠
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零优惠
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 计数折扣优惠
        /// </summary>
        public decimal CountAmount { get; set; }
        /// <summary>
        /// 商品优惠折扣
        /// </summary>
        public decimal RebateMoney { get; set; }
        /// <summary>
        /// 支付单号
        /// </summary>
        public string PayContent { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public long PayTime { get; set; }
    }
    /// <summary>
    /// 计次卡抵扣订单输出对象
    /// </summary>
    public class DeductFixedCountOrderOutputDto : OrderOutputDto
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
    }

    /// <summary>
    /// 消费订单输出对象
    /// </summary>
    public class ConsumeOrderOutputDto:OrderOutputDto
    {
        /// <summary>
        /// 订单标记    （下单 返回对应订单的提醒天数和要团提醒天数）
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 子卡ID
        /// </summary>
        public string DaughterID { get; set; }
        /// <summary>
        /// 子卡号
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// 子卡名称
        /// </summary>
        public string DauCardName { get; set; }

        /// <summary>
        /// 子卡车牌号
        /// </summary>
        public string DauPlateNumber { get; set; }

        /// <summary>
        /// 子卡标记：0无子卡，1子卡
        /// </summary>
        public int IsDaughterCard { get; set; }

        /// <summary>
        /// 撤销消费状态：0正常 1撤销
        /// </summary>
        public int RevokeState { get; set; }
        /// <summary>
        /// 撤销时间
        /// </summary>
        public long RevokeTime { get; set; }
        /// <summary>
        /// 撤销操作员ID
        /// </summary>
        public string RevokeUid { get; set; }
        /// <summary>
        /// 撤销操作员名称
        /// </summary>
        public string RevokeUserName { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 撤销备注
        /// </summary>
        public string RevokeRemark { get; set; }
        /// <summary>
        /// 总优惠
        /// </summary>
        public decimal TotalDiscount { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 订单申请退款原因
        /// </summary>
        public string RefundReason { get; set; }
        /// <summary>
        /// 订单申请退款说明
        /// </summary>
        public string RefundRemark { get; set; }
        /// <summary>
        /// 订单申请退款凭证
        /// </summary>
        public string RefundVoucher { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public byte LogisticsWay { get; set; }
        /// <summary>
        /// 快递单号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 快递名称
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 快递公司ID-编码
        /// </summary>
        public string ExpressCode { get; set; }
        /// <summary>
        /// 配送费用
        /// </summary>   
        public decimal Postage { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string ConsigneeMobile { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        ///  发货时间
        /// </summary>
        public long ConsignorTime { get; set; }
        /// <summary>
        /// 配送完成时间
        /// </summary>
        public long DeliveryTime { get; set; }
        /// <summary>
        /// 配送方式名称
        /// </summary>
        public string DeliveryName { get; set; }
        /// <summary>
        /// 同城配送开始配送时间
        /// </summary>  
        public long CityExpressStartTime { get; set; }
        /// <summary>
        /// 同城配送送达时间
        /// </summary>
        public long CityExpressEndTime { get; set; }
        /// <summary>
        /// 核销开始付款时间
        /// </summary>
        public long WriteOffStartTime { get; set; }
        /// <summary>
        /// 核销截止时间
        /// </summary>
        public long WriteOffEndTime { get; set; }
        /// <summary>
        /// 拼团状态：0无团，1正在拼团，2拼团成功 3拼团成功退款
        /// </summary>
        public int GroupState { get; set; }
        /// <summary>
        /// 拼团几人
        /// </summary>
        public int GroupNumber { get; set; }


        /// <summary>
        /// 团内成员订单
        /// </summary>
        public List<GroupMemberDto> GroupMember { get; set; }
        /// <summary>
        /// 包厢名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 开单员工名称
        /// </summary>
        public string OpenStaffName { get; set; }
        
        /// <summary>
        /// Table number for dine-in orders.
        /// </summary>
        public string DeskNo { get; set; }

        /// <summary>
        /// 叫号
        /// </summary>

        public string CallNo { get; set; }

        /// <summary>
        /// Restaurant-side status code, kept separate from Status.
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// Both OrderId here and OrderID from OrderBaseDto exist on this type; serializers matching
        /// without regard to case may treat them as the same name.
        /// </summary>
        public string UnionOrderId { get; set; }
        /// <summary>
        /// Lowercase-d twin of the inherited OrderID; the two are set independently.
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// OpenID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// OpenID tied to the order, kept apart from the OpenID field above.
        /// </summary>
        public string OrderOpenID { get; set; }

        /// <summary>
        /// 等级信息
        /// </summary>
        public MemberLevelInputDto MemberLevel { get; set; }
    }

    /// <summary>
    /// 订单明细输出对象
    /// </summary>
    public class OrderDetailOutputBaseDto : OrderDetailBaseDto
    {
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 是否限时 0 不限时 1按时付费 2按时计费 3定时鸡蛋
        /// </summary>
        public int IsLimit { get; set; }
    }
    /// <summary>
    /// 消费订单明细输出对象
    /// </summary>
    public class ConsumeOrderDetailOutputDto : OrderDetailOutputBaseDto
    {
        /// <summary>
        /// 剩余退费额度
        /// </summary>
        public decimal DiscountQuota { get; set; }

        /// <summary>
        /// 可退数量
        /// </summary>
        public decimal RefundableQty { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 商品规格Name
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 商品规格编码
        /// </summary>
        public string SpecsNo { get; set; }
        /// <summary>
        /// 是否称重商品
        /// </summary>
        public int IsWeighable { get; set; }

        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
    }

    /// <summary>
    /// 消费订单明细输入对象
    /// </summary>
    public class ConsumeOrderDetailInputDto : OrderDetailBaseDto
    {
        /// <summary>
        /// Each new line gets a fresh GID and starts unmodified with IsModify set to 0; values set
        /// later by a deserializer override both.
        /// </summary>
        public ConsumeOrderDetailInputDto()
        {

            // GUID string, so lines with identical goods and amounts stay distinguishable.
            GID = Guid.NewGuid().ToString();
            // 0 means unmodified; 1 marks an edited line.
            IsModify = 0;
        }
        /// <summary>
        /// 正常结算的商品，商品详情表ID
        /// </summary>
        public string ClockStopGoodsTimeDetailID { get; set; }
        /// <summary>
        /// 会员折扣优惠 
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 优惠券折扣优惠
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 提成信息
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }

        /// <summary>
        /// 是否修改（1，修改）
        /// </summary>
        public int IsModify { get; set; }

        /// <summary>
        /// 明细唯一标识
        /// </summary>
        public string GID { get; set; }

        /// <summary>
        /// 次卡ID
        /// </summary>
        public string MemberCountCardID { get; set; }

        /// <summary>
        /// 行业对象ID
        /// </summary>
        public string IndustryObjectID { get; set; }

        /// <summary>
        /// 是否已付款
        /// </summary>
        public int IsPay { get; set; }
        //不用修改也不用送到后台
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// Discount and price helpers held for client-side calculation, like MinDiscount above.
        /// </summary>
        public decimal ClsDiscount { get; set; }
        public decimal LevelDiscount { get; set; }
        public decimal Specials { get; set; }
        /// <summary>
        /// Timing range for timed goods, as long timestamps.
        /// </summary>
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        /// <summary>
        /// Amount before discounts, for comparison with TotalMoney.
        /// </summary>
        public decimal OriginalMoney { get; set; }
    }

    /// <summary>
    /// Detail line for opening an order, with commission log entries attached.
    /// </summary>
    public class OpenDetailInputDto: ConsumeOrderDetailInputDto
    {
        /// <summary>
        /// Commission entries tied to this line.
        /// </summary>
        public List<OrderCommissionLog> ComList { get; set; }
    }


    /// <summary>
    /// 消费单基类
    /// </summary>
    public class ConsumeBillBaseDto
    {
        /// <summary>
        /// Payments that settle the bill. The split among several methods is chosen by the caller.
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }

        /// <summary>
        /// Staff commission for the whole bill, separate from the per-line Staffs in the detail
        /// objects.
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }

        /// <summary>
        /// Activities applied to the bill.
        /// </summary>
        public List<OrderUseActivityDto> Activities { get; set; }

        /// <summary>
        /// Coupons applied; spelled Conpons throughout, so binding needs that exact spelling.
        /// </summary>
        public List<OrderUseConponDto> Conpons { get; set; }
    }

    /// <summary>
    /// 订单明细商品数据
    /// </summary>
    public class OrderDetailGoodsDataDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string  GoodsCode {get;set;}
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsId { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }

    /// <summary>
    /// 优惠券信息
    /// </summary>
    public class OrderDetailConponDataDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 优惠券金额
        /// </summary>
        public decimal CouponAmount { get; set; }
    }
    /// <summary>
    /// 消费类单据查询条件
    /// </summary>
    public class OrderFilterBaseDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardCode { get; set; }
        /// <summary>
        /// 订单备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 撤销消费状态：0正常 1撤销
        /// </summary>
        public int RevokeState { get; set; }

        /// <summary>
        /// 消费起始金额
        /// </summary>
        public Decimal? PayMinQuota { get; set; }
        /// <summary>
        /// 消费结束金额
        /// </summary>
        public Decimal? PayMaxQuota { get; set; }
        /// <summary>
        /// 消费起始时间
        /// </summary>
        public long OptMinTime { get; set; }
        /// <summary>
        /// 消费结束时间
        /// </summary>
        public long OptMaxTime { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 开单员工ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string FlowNo { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 水牌订单号
        /// </summary>
        public string WaterBillCode { get; set; }
        /// <summary>
        /// 叫号
        /// </summary>
        public string CallNo { get; set; }
    }

    /// <summary>
    /// Consume order filter with paging.
    /// </summary>
    public class ConsumeOrderFilterDto: OrderFilterBaseDto
    {
        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// Page number and page size; how zero or negative values are handled is left to the query.
        /// </summary>
        public int Page { get; set; }

        public int Rows { get; set; }
    }

    /// <summary>
    /// 计次卡抵扣记录查询
    /// </summary>
    public class DeductFixedCountFilterDto
    {
        /// <summary>
        /// Page, page size and card filter.
        /// </summary>
        public int Page { get; set; }
        public int Rows { get; set; }
        public string CardCode { get; set; }
        /// <summary>
        /// 消费起始时间
        /// </summary>
        public long OptMinTime { get; set; }
        /// <summary>
        /// 消费结束时间
        /// </summary>
        public long OptMaxTime { get; set; }
    }

    /// <summary>
    /// 消费单分页输出类
    /// </summary>
    public class ConsumeOrderPageOutputDto: OrderOutputDto
    {
        /// <summary>
        /// 子卡ID
        /// </summary>
        public string DaughterID { get; set; }
        /// <summary>
        /// 子卡号
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// 子卡名称
        /// </summary>
        public string DauCardName { get; set; }
        /// <summary>
        /// 子卡手机
        /// </summary>
        public string DauMobile { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }
        /// <summary>
        /// 子单车牌
        /// </summary>
        public string OPlateNumber { get; set; }

        /// <summary>
        /// 子卡标记：0无子卡，1子卡
        /// </summary>
        public int IsDaughterCard { get; set; }
    }


    /// <summary>
    /// 订单活动使用对象
    /// </summary>
    public class OrderUseActivityDto
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public string ActId { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActName { get; set; }
       /// <summary>
       /// 活动总金额
       /// </summary>
        public decimal ActivityAmount { get; set; }
    }
    /// <summary>
    /// 优惠券使用类
    /// </summary>
    public class OrderUseConponDto
    {
        /// <summary>
        /// 优惠卷发送表ID
        /// </summary>
        public string ConponSendId { get; set; }
        /// <summary>
        /// 优惠卷编号
        /// </summary>
        public string ConponCode { get; set; }
        /// <summary>
        /// 优惠卷优惠金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 使用范围类别
        /// </summary>
        public int Category { get; set; }
        /// <summary>
        /// 优惠卷优惠金额
        /// </summary>
        public decimal DiscountValue { get; set; }
    }
    /// <summary>
    /// 支付方式展示（用于单据显示）
    /// </summary>
    public class OrderPayOutputDto
    {
        /// <summary>
        /// Payment method code, paired with its display name.
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public string PaymentName { get; set; }
        /// <summary>
        ///支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 支付内容
        /// </summary>
        public string PayContent { get; set; }
    }

    /// <summary>
    /// Printable detail line. IsLimit follows the timing codes on OrderDetailOutputBaseDto, and
    /// PassDate is a long timestamp.
    /// </summary>
    public class OrderDetailPrintOutputDto
    {
        public int GoodsType { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsClassID { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal Number { get; set; }
        public decimal TotalMoney { get; set; }
        public string SpecsName { get; set; }
        public string IndustryObjectID { get; set; }
        public decimal OverCount { get; set; }
        public string MeasureUnit { get; set; }
        public int IsWeighable { get; set; }
        public long PassDate { get; set; }
        public int IsLimit { get; set; }
        public string ChargingDuration { get; set; }
        /// <summary>
        /// 订单明细关联的口味，逗号分割
        /// </summary>
        public string GoodsFlavorStr { get; set; } 
        /// <summary>
        /// 明细关联的组合子商品
        /// </summary>
        public List<PrinterComboGoodsDetailDto> ComboGoodsDetail { get; set; }

    }
    /// <summary>
    /// Printable order header. Both IsRest, a bool, and IsResting, an int, are carried; they are
    /// set independently.
    /// </summary>
    public class OrderLogPrintOutputDto
    {
        /// <summary>
        /// Hand code shown on the receipt.
        /// </summary>
        public string HandCode { get; set; }
        public string WaterBillCode { get; set; }
        public string Id { get; set; }
        public string BillCode { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal DiscountMoney { get; set; }
        public decimal TotalPoint { get; set; }
        public decimal ActivityAmount { get; set; }
        public decimal CouponAmount { get; set; }
        public decimal ZeroAmount { get; set; }
        public decimal SingleAmount { get; set; }
        public decimal Postage { get; set; }
        /// <summary>
        /// Payment lines printed below the totals.
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        public decimal TotalNum { get; set; }
        public int Type { get; set; }
        public decimal RebateMoney { get; set; }
        public string MemID { get; set; }
        public int CompID { get; set; }
        public int OrderType { get; set; }
        public int OrderMain { get; set; }
        public string Remark { get; set; }
        public string ShopName { get; set; }
        /// <summary>
        /// Bool flag; IsResting below is a separate int.
        /// </summary>
        public bool IsRest { get; set; }
        
        public int IsResting { get; set; }


    }
    /// <summary>
    /// One printed payment line.
    /// </summary>
    public class OrderPaymentPrintOutputDto
    {
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }
        /// <summary>
        /// Amount paid by this method.
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// Payment reference shown beside the amount.
        /// </summary>
        public string PayContent { get; set; }
    }

    /// <summary>
    /// 订单包厢计时对象
    /// </summary>
    public class OrderVenueDetailPrintOutputDto
    {
        /// <summary>
        /// 包厢计时主键id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Room timing details for printing.
        /// </summary>
        public string VenueID { get; set; }
        public string VenueName { get; set; }
        public decimal Price { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Points earned on this timing record.
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        ///  订单明细
        /// </summary>
        public List<OrderDetailPrintOutputDto> Details { get; set; }

        /// <summary>
        /// Int flag marking the timing as not charged.
        /// </summary>
        public int NoCharge { get; set; }

        /// <summary>
        /// 是否付款0 已付，1 未付
        /// </summary>
        public int IsPay { get; set; }
        /// <summary>
        /// 订单火锅的id
        /// </summary>
        public string OrderVenueId { get; set; }
        /// <summary>
        /// 本订单存在多条包台时间和超期计费通过，计时间隔分割
        /// </summary>
        public string TimeLength { get; set; }
        /// <summary>
        /// 本订单存在多条包台时间和超期计费通过，毛估金额隔分割
        /// </summary>
        public string OutTotalMoney { get; set; }
        /// <summary>
        /// 本订单存在多条超期时间和超期计费通过，超期时间间隔分割
        /// </summary>
        public string OutTimeLength { get; set; }
        /// <summary>
        /// 本订单存在多条超期总包台时间和超期计费通过，超期总包台时间间隔分割
        /// </summary>
        public string TotalTimeLength { get; set; }
        /// <summary>
        /// Total of all segments, whose separate amounts sit in OutTotalMoney as a delimited
        /// string.
        /// </summary>
        public decimal SumTotalMoney { get; set; }
        /// <summary>
        /// 支付明细
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
    }
}

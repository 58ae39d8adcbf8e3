using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    #region  充次开卡下单
    /// <summary>
    /// 充次开卡单据
    /// </summary>
    public class RechargeCountBillDto
    {
        #region 批量新增充次单据
        /// <summary>
        /// 充次开卡订单信息
        /// </summary>
        public RechargeCountOrderDto Order { get; set; }
        /// <summary>
        /// 充次开卡订单子表信息
        /// </summary>
        public List<MemRechargeCountDetailDto> Details { get; set; }
        /// <summary>
        /// 支付订单信息
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }
        /// <summary>
        /// 优惠活动
        /// </summary>
        public List<OrderUseActivityDto> Activities { get; set; }
        /// <summary>
        /// 员工提成
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 优惠券使用
        /// </summary>
        public List<OrderUseConponDto> Conpons { get; set; }
        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 版本号[v3.3]
        /// </summary>
        public int APIVersionNumber { get; set; }
        /// <summary>
        /// 小票打印配置 - Iot机器打印回执 0：打 1：不打
        /// /// </summary>
        public string IotReceiptSend { get; set; }

        /// <summary>
        /// 小票打印配置 - Iot机器打印设备ID
        /// /// </summary>
        public string IotDeviceID { get; set; }
        /// <summary>
        /// 小票打印配置 - Iot机器打印ftoken
        /// /// </summary>
        public string IotFtoken { get; set; }
        /// <summary>
        /// 小票打印配置 - Iot机器打印支付宝服务窗UID
        /// /// </summary>
        public string IotAlipayUID { get; set; }
        #endregion
    }
    #endregion
    #region 充次订单模型
    /// <summary>
    /// Order header for a count-card recharge. It is carried in RechargeCountBillDto.Order, and its
    /// per-item lines arrive separately in that bill's Details.
    /// </summary>
    public class RechargeCountOrderDto
    {
        /// <summary>
        /// Member the purchased counts are credited to. The bill-level MemberPwd is sent alongside
        /// it.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// Count quantity for the whole order. Decimal, matching the decimal Number on each detail
        /// line.
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// Order amount before discounts. Each detail line carries its own TotalMoney subtotal
        /// (price*number).
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Discount for the whole order, kept apart from the ActivityAmount, CouponAmount,
        /// ZeroAmount and SingleAmount breakdown below.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// Points total for the order. Decimal, so fractional points can be carried.
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// Free-text remark for the order.
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 1：POS机 2：掌柜宝 3：微信点餐 4：智能设备
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 优惠活动金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 下单时间[时间戳，精确到毫秒]
        /// </summary>
        public Int64 CreateTime { get; set; }
    }
    #endregion
    #region 充次订单输出模型
    /// <summary>
    /// 会员充次订单
    /// </summary>
    public class MemRechargeCountOrderDto
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Bill code returned for the recharge order.
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// Count quantity for the order. Decimal, the same as on the input model.
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// Order amount before discounts.
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Discount applied to the whole order.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// Remark entered when the order was placed.
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// Order time as an Int64 timestamp, in the same form as RechargeCountOrderDto.CreateTime.
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// 优惠活动金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 订单支付信息
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
    }
    #endregion
    #region 充次下单明细
    /// <summary>
    /// 充次产品
    /// </summary>
    public class MemRechargeCountDetailDto
    {
        /// <summary>
        /// A new line defaults to a limited-count card, so a client that omits IsLimit sends 1
        /// rather than 0.
        /// </summary>
        public MemRechargeCountDetailDto()
        {
            // 1 means limited. 0 is not listed in the IsLimit comment, so this default keeps an
            // unset line within the documented values.
            this.IsLimit = 1;
        }
        /// <summary>
        /// 1：限次 2：不限次
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 是否允许修改次数 0:允许 1:不允许
        /// </summary>
        public int IsModify { get; set; }
        /// <summary>
        /// 1：次卡项目 2：套餐项目[卡项充值专用]
        /// </summary>
        public int IsCombo { get; set; }
        /// <summary>
        /// 次卡项目ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 原价小计[price*number]
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 员工提成
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public Int64 PassDate { get; set; }
        /// <summary>
        /// 优惠价格
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 购买次数
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 主子表关系键
        /// </summary>
        public string OrderDetailID { get; set; }
    }
    #endregion
    #region 卡项充值小票
    /// <summary>
    /// 卡项充值小票输出模型
    /// </summary>
    public class MemRechargeCountDetailPrintOutputDto
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 现价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 购买次数
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 购买金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 1-限定次卡
        /// 2-不限定次卡
        /// 3-不限时卡
        /// </summary>
        public int IsLimit { get; set; }

        /// <summary>
        /// 套餐信息
        /// </summary>
        public List<Luck.Garvetra.DTO.Goods.PrinterComboGoodsDetailDto> ComboGoodsDetail { get; set; }
    }
    #endregion

    /// <summary>
    /// Input for revoking a count-card recharge order, identified by OrderID and checked with
    /// RevokePwd.
    /// </summary>
    public class MemRechargeCountRevokeDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 撤销密码
        /// </summary>
        public string RevokePwd { get; set; }
        /// <summary>
        /// [v3.3新增][1:现金支付 2:微信支付 3:支付宝 4:余额支付 5:会员次卡6:POS刷卡 7:支票支付 8:积分抵现 9:赊账支付 10:免收款 99:其他支付方式]
        /// </summary>
        public string PaymentCode { get; set; }
    }
    #region 充次开卡列表接口 
    /// <summary>
    /// Filter for the count-card recharge list. The money range fields are nullable, so a null
    /// bound applies no limit on that side.
    /// </summary>
    public class MemRechargeCountFilterDto
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public Int64 BTime { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public Int64 ETime { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 开始金额
        /// </summary>
        public decimal? TotalMoney_Start { get; set; }
        /// <summary>
        /// 结束金额
        /// </summary>
        public decimal? TotalMoney_End { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 操作员[登陆员工ID]
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 撤销状态[0：全部 1：为撤销 2已撤销]
        /// </summary>
        public int RevokeState { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string FlowNo { get; set; }
    }
    /// <summary>
    /// 充次开卡查询输出模型
    /// </summary>
    public class MemRechargeCountOutputDto
    {
        /// <summary>
        /// 记录表主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Bill code shown in the list.
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// Order type code. The values are not listed in this model.
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 充值日期
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// Member card number.
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// Member avatar.
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 会员电话
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// Recharge amount. Profit is documented as this amount minus the card cost.
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Discount on the whole order.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// Points total for the order.
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 优惠活动金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 充值备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 撤销备注
        /// </summary>
        public string RevokeRemark { get; set; }
        /// <summary>
        /// 利润[充值金额-卡成本]
        /// </summary>
        public decimal Profit { get; set; }
        /// <summary>
        /// 充值总件次
        /// </summary>
        public decimal TotalCount { get; set; }
        /// <summary>
        /// 充值总件次
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 撤销日期
        /// </summary>
        public Int64 RevokeTime { get; set; }
        /// <summary>
        /// 撤销操作员
        /// </summary>
        public string RevokeUserName { get; set; }
        /// <summary>
        /// 1-未撤销 2-已撤销
        /// </summary>
        public int RevokeState { get; set; }
        /// <summary>
        /// 撤销应返还
        /// </summary>
        public decimal RebateMoney { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public string PayContent { get; set; }
    }
    /// <summary>
    /// 充次开卡所有信息
    /// </summary>
    public class MemRechargeCountOrderDetailOutputDto
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public MemRechargeCountOutputDto Order { get; set; }
        /// <summary>
        /// 订单明细
        /// </summary>
        public List<MemRechargeCountDetailOutputDto> Details { get; set; }
        /// <summary>
        /// 支付信息
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }
        /// <summary>
        /// 优惠活动使用记录
        /// </summary>
        public List<OrderActivityDto> ActInfo { get; set; }
    }
    /// <summary>
    /// 充次明细
    /// </summary>
    public class MemRechargeCountDetailOutputDto
    {
        /// <summary>
        /// 1-限次
        /// 2-不限次
        /// 3-不限时
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 1 marks a count-card item and 2 a combo item, as on the input detail.
        /// </summary>
        public int IsCombo { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 截止日期
        /// </summary>
        public Int64 PassDate { get; set; }
        /// <summary>
        /// 优惠价格
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 购买次数
        /// </summary>
        public decimal Number { get; set; }
    }
    #endregion
}

using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    #region 下单数据来源输入输出对象
    #region 订单基类
    /// <summary>
    /// 下单接口基类[输出模型也共用]
    /// </summary>
    public class RestingOrderBaseDto : OrderBaseDto
    {
        /// <summary>
        /// 手牌号
        /// </summary>
        public string HandCode { get; set; }
    }
    /// <summary>
    /// 寄存下单输入模型
    /// </summary>
    public class RestingOrderInputDto : RestingOrderBaseDto
    {
        /// <summary>
        /// 来源
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 是否寄存
        /// </summary>
        public int IsResting { get; set; }
        /// <summary>
        /// 预付金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; }
    }
    /// <summary>
    /// 寄存消费总订单
    /// </summary>
    public class RestingConsumeBillDto
    {
        #region 下单数据来源输入输出对象
        #region 餐饮款下单

        /// <summary>
        /// 消费订单信息
        /// </summary>
        public RestingOrderInputDto Order { get; set; }
        /// <summary>
        /// 消费订单子表信息
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }
        /// <summary>
        /// 独立客Id ：有值表示是独立客下单，没传表示为非独立客下单
        /// </summary>
        public string DaughterID { get; set; }
        /// <summary>
        /// 版本号[v3.3]
        /// </summary>
        public int APIVersionNumber { get; set; }
        #endregion
        #endregion
    }
    #endregion
    #endregion
    #region 寄存开台下单
    /// <summary>
    /// 寄存寄存开台下单
    /// </summary>
    public class OpenRestingDto
    {
        #region 下单数据来源输入输出对象
        #region 餐饮款下单
        /// <summary>
        /// 寄存开台下单信息
        /// </summary>
        public RestingOrderInputDto Order { get; set; }
        /// <summary>
        /// 寄存开台订单子表信息
        /// </summary>
        public List<OpenDetailInputDto> Details { get; set; }
        /// <summary>
        /// 版本号[v3.3]
        /// </summary>
        public int APIVersionNumber { get; set; }
        #endregion
        #endregion
    }
    #endregion

    #region 寄存开台订单
    /// <summary>
    /// 寄存开台订单（含点餐记录）
    /// </summary>
    public class RestaurantRestingOrderDto
    {
        /// <summary>
        /// 寄存企台订单信息
        /// </summary>
        public RestingOrderInputDto Order { get; set; }
        /// <summary>
        /// 寄存企台订单子表信息
        /// </summary>
        public List<OpenDetailInputDto> Details { get; set; }
        /// <summary>
        /// 寄存就餐单记录
        /// </summary>
        public List<RestaurantRestingOrderDetailDto> OperateDetails { get; set; }
        /// <summary>
        /// APi版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
    /// <summary>
    /// 寄存企台订单子表（增加点餐方式字段）
    /// </summary>
    public class RestaurantRestingOrderDetailDto : OpenDetailInputDto
    {
        /// <summary>
        /// 点餐方式
        /// </summary>
        public int OperateType { get; set; }
    }
    #endregion


    #region 订单输出模型
    /// <summary>
    /// 寄存订单输出模型
    /// </summary>
    public class RestingOrderOutputDto : RestingOrderBaseDto
    {
        /// <summary>
        /// 房间号
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 房间名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 服务员名称
        /// </summary>
        public string OpenStaffName { get; set; }
        /// <summary>
        /// 会员信息
        /// </summary>
        public DaughterCardMemberQuickDto MemberInfo { get; set; }
        /// <summary>
        /// 产品明细
        /// </summary>
        public List<RestingOrderDetailOutputDto> Details { get; set; }
        /// <summary>
        /// 开台时间[yyyy-MM-dd HH:mm]
        /// </summary>
        public string OpenOrderDate { get; set; }
        #region 预付金额
        /// <summary>
        /// 预付金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; }
        #endregion
        /// <summary>
        /// 会员是否被删除（寄存转卡用）
        /// </summary>
        public bool IsDeleteMember { get; set; }
        #region v3.4新增预付卡充值次数
        /// <summary>
        /// 预付卡充值次数
        /// </summary>
        public int AdvanceChargeNum { get; set; }
        #endregion
    }
    /// <summary>
    /// 寄存订单输出模型基类
    /// </summary>
    public class RestingOrderOutputBaseDto : OrderOutputBaseDto
    {
        /// <summary>
        /// 手牌号
        /// </summary>
        public string HandCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 独立客卡号
        /// </summary>
        public string DaughterID { get; set; }
        /// <summary>
        /// 独立客卡号
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string DauCardName { get; set; }
        /// <summary>
        /// 是否独立客卡 0:否 1:是
        /// </summary>
        public int IsDaughterCard
        {
            // This is computed on every read and has no setter, so it always follows DaughterID.
            get
            {
                // A null, empty or whitespace-only DaughterID counts as not a daughter card.
                if (!string.IsNullOrWhiteSpace(this.DaughterID))
                    return 1;
                // Returns 0 in every case where DaughterID is blank.
                return 0;
            }
        }
    }
    /// <summary>
    /// 寄存订单产品输出基类
    /// </summary>
    public class RestingOrderDetailOutputDto : OrderDetailOutputBaseDto
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 是否允许修改[当为1时数量固定不允许修改]
        /// </summary>
        public int IsModify { get; set; }
        /// <summary>
        /// 单品零售价
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 是否可享受积分倍数
        /// </summary>
        public int IsPoint { get; set; }
        /// <summary>
        /// 积分抵现百分比
        /// </summary>
        public decimal PointPercent { get; set; }
        /// <summary>
        /// 最低折扣率[10->1折 9->0.9折]
        /// </summary>
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// 是否允许享受折扣 1允许 0不允许
        /// </summary>
        public int IsDiscount { get; set; }
        /// <summary>
        /// 特价[特价时才有值]
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 是否称重 1：计重商品 0：固定数量商品
        /// </summary>
        public int IsWeighable { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 商品图片地址
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClass { get; set; }
        /// <summary>
        /// 父级商品分类
        /// </summary>
        public string ParentGoodsClassID { get; set; }
        /// <summary>
        /// 剩余库存
        /// </summary>
        public decimal StockNum { get; set; }
        /// <summary>
        /// 非次卡及套餐商品才判断：套餐商品时判断后续判断。如无规格属一律判断为商品  0 不含 1 含
        /// </summary>
        public int HasNormalGoods { get; set; }
        /// <summary>
        /// 商品规格类型 0:商品 1:规格商品 2:规格
        /// </summary>
        public int SpecsType { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 计次商品使用的次卡ID
        /// </summary>
        public string MemberCountCardID { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 EndTime { get; set; }
        /// <summary>
        /// 消费时长
        /// </summary>
        public decimal TotalMinutes { get; set; }
        /// <summary>
        /// 美容师工号[多个以英文逗号分隔["WY001","WY002"]]
        /// </summary>
        public string Staff { get; set; }
        /// <summary>
        /// 是否允许定制做法["1":是 "2":否]
        /// </summary>
        public int IsEnableGoodsFlavor { get; set; }
        /// <summary>
        /// 员工提成
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 商品提成[商品消耗]
        /// </summary>
        public List<OrderCommissionLogDto> ComList { get; set; }
        /// <summary>
        /// 点钟停钟信息
        /// </summary>
        public ClockStopInfoDto ClockStopInfo { get; set; }
        /// <summary>
        /// 计次商品是否使用会员次卡
        /// </summary>
        public bool IsCardCount { get; set; }

    }
    /// <summary>
    /// 临时订单基类[共用]
    /// </summary>
    public class TempOrderOutputBaseDto
    {
        /// <summary>
        /// Key of the temporary order.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 本地生成编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string CompID { get; set; }
        /// <summary>
        /// [1:现金支付 2:微信支付 3:支付宝 4:余额支付 5:会员次卡  6:POS刷卡 7:支票支付 8:积分支付 99:其他支付方式]
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 下单时间[时间戳，精确到毫秒]
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 支付方式-001:条码支付 002：扫码支付
        /// </summary>
        public string PayType { get; set; }
        /// <summary>
        /// ChannelType 渠道号
        /// </summary>
        public string ChannelType { get; set; }
        /// <summary>
        /// MerchantNo 商户号
        /// </summary>
        public string MerchantNo { get; set; }
        /// <summary>
        ///  终端号
        /// </summary>
        public string Terminalid { get; set; }
        /// <summary>
        /// Terminalid 终端流水号
        /// </summary>
        public string TerminalTrace { get; set; }
        /// <summary>
        /// 1：POS机 2：掌柜宝 3：微信点餐 4：智能设备
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 公司编码
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 订单状态 1下单2完成微信在线支付3完成POS支付4订单撤销
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 异常消息
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
    }
    /// <summary>
    /// 寄存计时计费模型
    /// </summary>
    public class TimeGoodsMoneyDto
    {
        /// <summary>
        /// 总分钟
        /// </summary>
        public decimal TotalMinutes { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 计时计费计算明细列表
        /// </summary>
        public List<OrderRestingGoodsTimePriceTimeDto> OrderGoodsTimePriceTimeList { get; set; }
        /// <summary>
        /// 点钟停钟明细列表
        /// </summary>
        public List<ClockStopPriceTimeDto> ClockStopPriceTimeList { get; set; }
    }
    /// <summary>
    /// 寄存计时计费入账表模型
    /// </summary>
    public class OrderRestingGoodsTimePriceTimeDto
    {
        /// <summary>
        /// 计时商品时间明细ID
        /// </summary>
        public Int64 GoodsTimeDetailID { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 EndTime { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// 是否首小时 0:否 1:是
        /// </summary>
        public int IsFirst { get; set; }
    }
    /// <summary>
    /// 点钟停钟模型
    /// </summary>
    public class ClockStopInfoDto
    {
        /// <summary>
        /// ClockStopState 0:未启用 1:已启用 2:暂停中
        /// </summary>
        public int ClockStopState { get; set; }
        /// <summary>
        /// ClockStopDuration 已暂停时长
        /// </summary>
        public int ClockStopDuration { get; set; }
        /// <summary>
        /// IsAutoRecovery 是否自动恢复 0:否 1:是
        /// </summary>
        public int IsAutoRecovery { get; set; }
        /// <summary>
        /// 消费明细金额
        /// </summary>
        public TimeGoodsMoneyDto timeMoney { get; set; }
        /// <summary>
        /// 停钟结束时间计算为自动计时
        /// </summary>
        public string ClockStopEndTime { get; set; }
    }
    /// <summary>
    /// 点钟计时计费停钟入账表模型
    /// </summary>
    public class ClockStopPriceTimeDto : OrderRestingGoodsTimePriceTimeDto
    {
        /// <summary>
        /// 总分钟
        /// </summary>
        public decimal TotalMinutes { get; set; }
    }
    /// <summary>
    /// 点钟计时计费入库使用规则
    /// </summary>
    public class GoodsTimePriceTimeRuleDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 EndTime { get; set; }
        /// <summary>
        /// 收费金额
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 使用规则：是否为点钟商品，0否1是
        /// </summary>
        public int IsClockStop { get; set; }
    }
    #endregion
    #region 退货
    /// <summary>
    /// 消费订单产品退款单
    /// </summary>
    public class ReturnGoodsBillDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// [v2.8新增][自增加后的枚举值]
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 退款数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 1:pos机 2.掌柜宝
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// [v3.3新增][1:现金支付 2:微信支付 3:支付宝 4:余额支付 5:会员次卡6:POS刷卡 7:支票支付 8:积分支付 99:其他支付方式]
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// [V3.7新增]退款支付明细[多种支付方式金额]
        /// </summary>
        public List<OrderRefundPayInputDto> RefundPayments { get; set; }
        /// <summary>
        /// [v3.7新增][主子表关键]
        /// </summary>
        public string OrderDetailID { get; set; }
        /// <summary>
        /// [v3.7新增][会员密码]
        /// </summary>
        public string RevokePwd { get; set; }
        /// <summary>
        /// 版本号[v3.3]
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
    #region 模型
    /// <summary>
    /// 退款支付方式
    /// </summary>
    public class RefundPaymentDto
    {
        /// <summary>
        /// 支付方式编码
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal PayAmount { get; set; }
    }
    #endregion
    #endregion
    #region 撤销
    /// <summary>
    /// 撤销订单[寄存|转卡消费通用]
    /// </summary>
    public class RevokeOrderBillDto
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
        /// [v3.3新增][1:现金支付 2:微信支付 3:支付宝 4:余额支付 5:会员次卡6:POS刷卡 7:支票支付 8:积分支付 99:其他支付方式]
        /// </summary>
        public string PaymentCode { get; set; }
    }
    #endregion
    #region 退补货
    /// <summary>
    /// 餐饮退补货下单
    /// </summary>
    public class ReturnGoodsPayMentDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 产详情ID
        /// </summary>
        public string OrderDetailID { get; set; }
        /// <summary>
        /// [v2.8新增][自增加后的枚举值]
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
    }
    #endregion

    #region 2022-11-24 停钟入库  地址ClockStop/SaveClockStopRecordLog
    /// <summary>
    /// Input for saving a clock-stop record. Every time-related and flag value arrives as a string,
    /// while the two amounts are decimal.
    /// </summary>
    public class SaveClockStopRecordLogInputDto
    {
        /// <summary>
        /// ID of the timed-goods detail line. Here it is a string, whereas
        /// OrderRestingGoodsTimePriceTimeDto holds it as Int64.
        /// </summary>
        public string GoodsTimeDetailID { get; set; }
        /// <summary>
        /// Start time as a string, where the billing models use Int64.
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// End time as a string, where the billing models use Int64.
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        /// Unit price.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// Total price for the period.
        /// </summary>
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// Paused duration as a string. ClockStopInfoDto holds this as an int.
        /// </summary>
        public string ClockStopDuration { get; set; }
        /// <summary>
        /// Auto-recovery flag as a string. ClockStopInfoDto uses 0 for no and 1 for yes.
        /// </summary>
        public string IsAutoRecovery { get; set; }
    }
    #endregion
}

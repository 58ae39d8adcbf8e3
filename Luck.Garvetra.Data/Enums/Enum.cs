using Luck.Common.Enum;
using System;

namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// 卡余额变化类型
    /// </summary>
    [Serializable]
    public enum MoneyChangeTypeEnum
    {
        /// <summary>
        /// 会员充值增加余额
        /// </summary>
        [Description("会员充值增加余额")]
        Recharge = 1,

        /// <summary>
        /// 会员消费减少余额
        /// </summary>
        [Description("会员消费减少余额")]
        UseMoney = 2,

        /// <summary>
        /// 会员提现余额变动
        /// </summary>
        [Description("会员提现余额变动")]
        ToCash = 3,

        /// <summary>
        /// 退货增加余额
        /// </summary>
        [Description("退货增加余额")]
        Returned = 4,

        /// <summary>
        /// 撤单变动余额
        /// </summary>
        [Description("撤单变动余额")]
        Revoke = 5,

        /// <summary>
        /// 充值有礼、消费有礼赠送
        /// </summary>
        [Description("充值有礼、消费有礼赠送")]
        ActivityGive = 6,

        /// <summary>
        /// 注册初始余额
        /// </summary>
        [Description("注册初始余额")]
        RegisterInitialMoney = 7,

        /// <summary>
        /// 延期余额收费
        /// </summary>
        [Description("延期余额收费")]
        ExtensionMoney = 8,

        /// <summary>
        /// 充值手动赠送
        /// </summary>
        [Description("充值手动赠送")]
        TopUpManualGive = 9,

        /// <summary>
        /// 在线支付退还为余额
        /// </summary>
        [Description("在线支付退还为余额")]
        RefundMoney = 10,

        /// <summary>
        /// 积分兑换优惠券扣除余额
        /// </summary>
        [Description("积分兑换优惠券扣除余额")]
        ReceiveConpon = 11,

        /// <summary>
        /// 微预约订单余额支付
        /// </summary>
        [Description("微预约订单余额支付")]
        AppointPay = 12,

        /// <summary>
        /// 注册新人有礼
        /// </summary>
        [Description("注册新人有礼")]
        RegisterGaveMoney=13,

        /// <summary>
        /// 注册推荐有礼
        /// </summary>
        [Description("注册推荐有礼")]
        RegisterReferGaveMoney = 14,

        /// <summary>
        /// 储值礼品卡兑换
        /// </summary>
        [Description("储值礼品卡兑换")]
        GiftCardMoney = 15,

        /// <summary>
        /// 游戏抽奖赠送余额
        /// </summary>
        [Description("游戏抽奖赠送余额")]
        GameGiveMoney = 16,

        /// <summary>
        /// 手动增加余额
        /// </summary>
        [Description("手动增加余额")]
        ManualAddMoney = 17,

        /// <summary>
        /// 手动扣减余额
        /// </summary>
        [Description("手动扣减余额")]
        ManualDeductMoney = 18,

        /// <summary>
        /// 智能提醒赠送余额
        /// </summary>
        [Description("智能提醒赠送余额")]
        RemindGiveMoney = 19,
        /// <summary>
        /// 预付款使用余额
        /// </summary>
        [Description("预付款使用余额")]
        AdvanceChargeMoney = 20,

        /// <summary>
        /// 预付款退还余额
        /// </summary>
        [Description("预付款退还余额")]
        AdvanceChargeRefundMoney = 21,
        /// <summary>
        /// 预付款撤销余额
        /// </summary>
        [Description("预付款撤销余额")]
        AdvanceChargeRevokeMoney = 22,
        // The balance changes BusinessService's balance updates switch on: the ones above where one
        // stands there (top-up, consume, gifts), else their own number.
        储值充值 = Recharge, Topup = Recharge, 消费扣减 = UseMoney, 赠送充值 = TopUpManualGive, Give = ActivityGive,
        OfflineGiveMoney = TopUpManualGive,
        储值扣减 = 101, 充值返现 = 102, 上门充值 = 103, 赠送扣减 = 104, 余额转储值 = 105, 修改明细扣款 = 106, 修改明细充值 = 107,
        // the same changes under the names the advance-charge and coupon services use
        预付款支付余额变动 = AdvanceChargeMoney,
        DepositSettlement = AdvanceChargeMoney,
        预付款退还余额变动 = AdvanceChargeRefundMoney,
        ReturnAdvanceCharge = AdvanceChargeRefundMoney,
        OrderReturnDeposit = AdvanceChargeRefundMoney,
        ReactiveDeposit = AdvanceChargeRefundMoney,
        PrepaymentRefund = AdvanceChargeRevokeMoney,
        会员兑换优惠券 = ReceiveConpon,
        会员充值 = Recharge,

        RegisterInitial = RegisterInitialMoney,
        // the balance changes under the names the quick-pay pieces use
        会员消费 = UseMoney,
        会员余额支付 = UseMoney,
        有奖消费赠送 = ActivityGive,
        赠送金额活动 = ActivityGive,
        // the changes under the names the order services write them by
        TopUpAdd = Recharge,
        Consume = UseMoney,
        ConsumeReduce = UseMoney,
        撤单 = Revoke,
        ActGift = ActivityGive,
        TopUpGiveAdd = ActivityGive,
        RevAccount = RefundMoney,
        // the balance changes of a top-up,
        Charge = Recharge,
        GiveMoney = TopUpManualGive,
        ActivityGiveMoney = ActivityGive,
    }
	/// <summary>
	/// 会员积分变化类型
	/// </summary>
	[Serializable]
	public enum PointChangeTypeEnum
	{
		/// <summary>
		/// 手动增加积分
		/// </summary>
		[Description("手动增加积分")]
		ManualAddPoint = 1,

		/// <summary>
		/// 手动扣减积分
		/// </summary>
		[Description("手动扣减积分")]
		ManualDeductPoint = 2,

		/// <summary>
		/// 消费获得积分
		/// </summary>
		[Description("消费获得积分")]
		Order = 3,

		/// <summary>
		/// 积分支付扣减
		/// </summary>
		[Description("积分支付扣减")]
		UsePoint = 4,

		/// <summary>
		/// 撤单变动积分
		/// </summary>
		[Description("撤单变动积分")]
		Revoke = 5,

		/// <summary>
		/// 退货变动积分
		/// </summary>
		[Description("退货变动积分")]
		Returned = 6,

		/// <summary>
		/// 礼品兑换扣减积分
		/// </summary>
		[Description("礼品兑换扣减积分")]
		RedeemGift = 7,

		/// <summary>
		/// 充值有礼、消费有礼赠送
		/// </summary>
		[Description("充值有礼、消费有礼赠送")]
		ActivityGive = 8,

		/// <summary>
		/// 推荐消费获得积分
		/// </summary>
		[Description("推荐消费获得积分")]
		RefererPoint = 9,

		/// <summary>
		/// 礼品兑换撤单增加积分
		/// </summary>
		[Description("礼品兑换撤单增加积分")]
		RedeemGiftRevoke = 10,

		/// <summary>
		/// 在线支付退还为积分
		/// </summary>
		[Description("在线支付退还为积分")]
		RefundPoint = 12,

		/// <summary>
		/// 积分兑换优惠券扣除积分
		/// </summary>
		[Description("积分兑换优惠券扣除积分")]
		ReceiveConpon = 13,

		/// <summary>
		/// 会员注册新人有礼积分变动
		/// </summary>
		[Description("会员注册新人有礼积分变动")]
		RegisterGave = 14,

		/// <summary>
		/// 会员注册推荐有礼积分变动
		/// </summary>
		[Description("会员注册推荐有礼积分变动")]
		RegisterReferGave = 15,

		/// <summary>
		/// 签到获得积分
		/// </summary>
		[Description("签到获得积分")]
		SignGave = 16,

		/// <summary>
		/// 游戏抽奖获得积分
		/// </summary>
		[Description("游戏抽奖获得积分")]
		GameGivePoint = 17,

		/// <summary>
		/// 游戏抽奖扣减积分
		/// </summary>
		[Description("游戏抽奖扣减积分")]
		GameReducePoint = 18,

		/// <summary>
		/// 商城消费获得积分
		/// </summary>
		[Description("商城消费获得积分")]
		MpOrder = 19,

		/// <summary>
		/// 快速买单获得积分
		/// </summary>
		[Description("快速买单获得积分")]
		MpBuy = 20,

		/// <summary>
		/// 拼团消费获得积分
		/// </summary>
		[Description("拼团消费获得积分")]
		MpGroup = 21,

		/// <summary>
		/// 扫码点餐消费获得积分
		/// </summary>
		[Description("扫码点餐消费获得积分")]
		MpRestaurant = 22,

		/// <summary>
		/// 智能提醒赠送积分
		/// </summary>
		[Description("智能提醒赠送积分")]
		RemindGivePoint = 23,

		/// <summary>
		/// 会员刷卡获得积分
		/// </summary>
		[Description("会员刷卡获得积分")]
		MemSwingCardGivePoint = 24,
		会员兑换优惠券 = ReceiveConpon,
        // the point changes under the names the quick-pay pieces use
        积分支付 = UsePoint,
        消费获得 = Order,
        有奖消费赠送 = ActivityGive,
        // the changes under the names the order services write them by
        Normal = Order,
        Needer = Order,
        UsedPint = UsePoint,
        抵扣消费 = UsePoint,
        RevokeCount = Revoke,
        撤单 = Revoke,
        ActGift = ActivityGive,
        优惠卷赠送 = ActivityGive,
        OtherPoint = RefererPoint,
        获赠退回 = Returned,
        优惠劵消费 = ReceiveConpon,
        交易返券 = ReceiveConpon,
        点餐训赠 = MpRestaurant,
		// The point changes BusinessService.UpdateMemberPoint switches on: the ones above where one
		// stands there, else their own number.
		赠送积分 = ActivityGive, 消费抵扣积分 = UsePoint, 扣减积分 = ManualDeductPoint, 推荐人消费奖励积分 = RefererPoint,
		取消订单返还积分 = Revoke, 储值积分 = Order, 推广会员消费赠送积分 = RefererPoint, 推广会员储值赠送积分 = 103, 推荐奖励积分 = 104,
		推荐人储值奖励积分 = 105, 修改明细获得积分 = 106, 修改明细扣除积分 = 107,
	}

    /// <summary>
    /// 提醒类型
    /// </summary>
    public enum RemindEnum
    {
        /// <summary>
        /// 会员积分
        /// </summary>
        MemPoint = -100,
        /// <summary>
        /// 会员余额
        /// </summary>
        MemMoney = -101,
        /// <summary>
        /// 会员累计消费
        /// </summary>
        MemTotalConsume = -102,
        /// <summary>
        /// 会员累计充值
        /// </summary>
        MemTotalRecharge = -103,
        /// <summary>
        /// 会员累计积分
        /// </summary>
        MemTotalPoint = -104,
        /// <summary>
        /// 会员最大单次消费
        /// </summary>
        MemSingleConsume = -105,
        /// <summary>
        /// 会员最大单次充值
        /// </summary>
        MemSingleRecharge = -106,
        /// <summary>
        /// 会员消费商品(7天内非服务商品)
        /// </summary>
        MemConsumeGood = -107
    }
    /// <summary>
    /// 提成类型
    /// </summary>
    public enum ComissionType
    {
        /// <summary>
        /// 支付方式
        /// </summary>
        PaymentType=0,
        /// <summary>
        /// 消费项目
        /// </summary>
        ConsumeItem=1,
        // the same two kinds under the names the commission reckonings use
        MultiMethod = PaymentType,
        Fixed = PaymentType,
        GroupMethod = ConsumeItem,
        Scale = ConsumeItem
    }
    /// <summary>
    /// 订单状态
    /// </summary>
    public enum OrderStatusEnum
    {
        /// <summary>
        /// The numeric values are stored and compared, so existing members must not be renumbered.
        /// </summary>
        Unpaid = 0,
        Paid = 1,
        Delivered = 2,
        Recived = 3,
        Completed = 4,
        Cancelled= 5,
        Refunding= 6,
        Refunded=7,
        /// <summary>
        /// 未核销
        /// </summary>
        NoWriteOff = 8,
        // on the payment row of a coupon bought on WeChat: the standing payment (0)
        待配送 = 0,
        // OrderStatus of a payment (tbl_order_payment): 0 while the payment stands
        UnAccount = Unpaid,
        Normal = Unpaid,
        // a quick-pay piece's finished order, and the consumption order a quick payment is booked
        // with, which stays out of the order lists as a cancelled one does
        已完成 = Completed,
        已失效 = Cancelled,
        // a payment row (tbl_order_payment): 0 it stands, 1 revoked
        正常 = 0,
        已支付 = 0,
        已撤单 = 1,
        // OrderStatus of a payment that stands,
        DefaultPay = Unpaid,
        // a paid mall order being made up for sending, one to be picked up (written off), and a
        // restaurant order just placed (已创建)
        Distributing = Paid,
        WriteOff = NoWriteOff,
        Requested = Unpaid,
    }

    public enum StaffType
    {
        /// <summary>
        /// 快速
        /// </summary>
        QuickConsume = 1,
        /// <summary>
        /// 售卡
        /// </summary>
        SaleCard = 2,
        /// <summary>
        /// 充值充次
        /// </summary>
        CZCC = 3,
        /// <summary>
        /// 商品
        /// </summary>
        GoodsConsume = 4,
        ComboConsume = 5,
        // the staff who brought in a new member (StaffType 1 of the commission log)
        FirstStaff = 1
    }

    public enum StaffTypeEnum
    {
        [Description("售卡提成")]
        IsReg = 0,
        [Description("快速消费提成")]
        IsSales = 1,
        [Description("消费提成")]
        IsPay = 2,
        [Description("充值充次提成")]
        IsCount = 3,
        [Description("油品消费提成")]
        IsOils = 4,
        // the staff lists by role name: each picks the staff of its commission type
        前台 = IsReg,
        消费 = IsSales,
        售卡 = IsPay,
        市场 = IsCount,
        结算人 = 5,
        全部员工 = -1
    }

    public enum LogicOperators
    {
        glt = 1,
        less = 2,
        equal = 3,
        gltequal = 4,
        lessequal = 5,
        // the same operators under the names the member filters compare with
        大于 = glt,
        Greater = glt,
        More = glt,
        GreaterThan = glt,
        GreatThan = glt,
        GREATER_THAN = glt,
        小于 = less,
        Less = less,
        LessThan = less,
        LESS_THAN = less,
        等于 = equal,
        Equals = equal,
        Equal = equal,
        EqualTo = equal,
        EqualThan = equal,
        EQUAL_TO = equal,
        大于等于 = gltequal,
        GreaterOrEquals = gltequal,
        MoreOrEquals = gltequal,
        GreaterOrEqual = gltequal,
        GreaterThanOrEqual = gltequal,
        GreaterThanOrEquelTo = gltequal,
        GreaterThanOrEqualTo = gltequal,
        GREATER_THAN_EQUAL_TO = gltequal,
        小于等于 = lessequal,
        LessOrEquals = lessequal,
        LessOrEqual = lessequal,
        LessThanOrEqual = lessequal,
        LessThanOrEquelTo = lessequal,
        LessThanOrEqualTo = lessequal,
        LESS_THAN_EQUAL_TO = lessequal
    }

    public enum ReturnClassifyEnum
    {
        [Description("邮件")]
        Email = 1,
        [Description("电话")]
        Phone = 2,
        [Description("微信")]
        Wechat = 3,
        [Description("短信")]
        Smss = 4
    }
    /// <summary>
    /// 物流方式
    /// </summary>
    public enum LogisticsWayEnum
    {
        Express = 0,
        PickedUp = 1,
        WriteOff = 2,
        自提 = PickedUp,
        // an order written off at the shop, not sent
        None = WriteOff,
    }
    /// <summary>
    /// 积分调整类型
    /// </summary>
    public enum PointAdjustEnum
    {
        /// <summary>
        /// 积分增加
        /// </summary>
        Increase = 0,
        /// <summary>
        /// 积分扣减
        /// </summary>
        Deduction = 1,
        /// <summary>
        /// 积分清空
        /// </summary>
        Clear = 2,
        Add = Increase,
        Zero = Clear
    }
    /// <summary>
    /// 提成类型
    /// </summary>
    public enum ComissionModel
    {
        /// <summary>
        /// 售卡提成
        /// </summary>
        [Description("售卡提成")]
        SaleCard = 1,
        /// <summary>
        /// 充值提成
        /// </summary>
        [Description("充值提成")]
        TopUp = 2,
        /// <summary>
        /// 充次提成
        /// </summary>
        [Description("充次提成")]
        RechargeCount = 3,
        /// <summary>
        /// 快速消费提成
        /// </summary>
        [Description("快速消费提成")]
        QuickConsume = 4,
        /// <summary>
        /// 商品消费提成
        /// </summary>
        [Description("商品消费提成")]
        GoodsConsume = 5,
        /// <summary>
        /// 计次消费提成
        /// </summary>
        [Description("计次消费提成")]
        CountConsume = 6,
        /// <summary>
        /// 套餐消费提成
        /// </summary>
        [Description("套餐消费提成")]
        ComboConsume = 7,
        /// <summary>
        /// 油品消费提成
        /// </summary>
        [Description("油品消费提成")]
        OilsConsume = 8,
        /// <summary>
        /// 充次套餐提成
        /// </summary>
        [Description("充次套餐提成")]
        CountComboConsume = 9,
        /// <summary>
        /// 场馆消费提成
        /// </summary>
        [Description("场馆消费提成")]
        VenueConsume = 10,
        [Description("房台消费提成")]
        RoomConsume = 11,
        // the card-sale commission under the names the member-card pieces use
        售卡提成 = SaleCard,
        NewCardCommission = SaleCard,
        Card = SaleCard,
        快速消费 = QuickConsume,
        // the plan kinds under the names the commission queue and the order services use (0 all kinds)
        全部 = 0,
        HYCC = RechargeCount,
        CountService = RechargeCount,
        CPHZ = CountComboConsume,
        Combo = CountComboConsume,
        CountCard = CountConsume,
        ConsumeProject = CountConsume,
        计次项目消费提成 = CountConsume,
        ProductPackage = ComboConsume,
        ConsumeCombo = ComboConsume,
        项目套餐消费提成 = ComboConsume,
        GoodsSale = GoodsConsume,
        ConsumeGoods = GoodsConsume,
        商品零售提成 = GoodsConsume,
        OillsConsume = OilsConsume,
        油品 = OilsConsume,
        RechargePresent = TopUp,
        Venue = VenueConsume,
        OperationRevenue = VenueConsume,
        // the plan templates by number, as the commission-plan service names them
        Model1 = 1,
        Model2 = 2,
        Model3 = 3,
        Model4 = 4,
        Model5 = 5,
        Model6 = 6,
        Model7 = 7,
        Model8 = 8,
        Model9 = 9,
        Model10 = 10,
    }
}

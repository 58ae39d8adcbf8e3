using Luck.Common.Enum;

namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// The numeric values identify the edition. Renaming a member changes its string form, not its
    /// stored value.
    /// </summary>
    public enum SystemTypeEnum
    {
        企业版 = 0,
        久久客 = 1,
        加油站 = 2,
        新纳客 = 3
    }

    /// <summary>
    /// 支付渠道枚举
    /// </summary>
    public enum PaymentChannelEnum
    {
        /// <summary>
        /// Channel numbers start at 1, so 0 is not a valid channel.
        /// </summary>
        扫呗 = 1,
        新大陆 = 2
    }

    /// <summary>
    /// 提成类型
    /// </summary>
    public enum CommissionModelEnum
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
        RoomConsume = 11
    }

    public enum ComboTypeEnum
    {
        Goods = 1,
        Count = 2
    }
    /// <summary>
    /// 储值卡次变化类型
    /// </summary>
    public enum CountChangeTypeEnum
    {
        /// <summary>
        /// 会员充次
        /// </summary>
        RechargeCount = 1,

        /// <summary>
        /// 会员充次撤销
        /// </summary>
        RevokeRechargeCount = 2,

        /// <summary>
        /// 商品消费扣次
        /// </summary>
        GoodsConsume = 3,

        /// <summary>
        /// 商品消费撤销
        /// </summary>
        RevokeGoodsConsume = 4,

        /// <summary>
        /// 退货
        /// </summary>
        ReturnGoods = 5,

        /// <summary>
        /// 充次时赠送次数
        /// </summary>
        TopUpGiveRechargeCount = 6,

        /// <summary>
        /// 充次时赠送次数撤销
        /// </summary>
        RevokeTopUpGiveRecharge = 7

    }

    /// <summary>
    /// 活动类型
    /// </summary>
    public enum ActivityTypeEnum
    {
        /// <summary>
        /// 充值送金额
        /// </summary>
        [Description("充值送金额")]
        RechargePoint = 0,
        /// <summary>
        /// 充值送积分
        /// </summary>
        [Description("充值送积分")]
        RechargeMoney = 1,
        /// <summary>
        /// 消费满减金额
        /// </summary>
        [Description("消费满就减金额")]
        OrderDeductMoney = 2,
        /// <summary>
        /// 消费满就送余额
        /// </summary>
        [Description("消费满就送余额")]
        OrderGiftMoney = 3,
        /// <summary>
        /// 消费满就送积分
        /// </summary>
        [Description("消费满就送积分")]
        OrderGiftPoint = 4,
        /// <summary>
        /// 积分翻倍
        /// </summary>
        [Description("积分翻倍")]
        OrderGavePoint = 5,
        // ActType of an activity (tbl_activity) as the member and order services pass it: 1 a
        // consumption activity, 2 a top-up activity, 3 the new-member gift, 4 the referral gift
        充值优惠 = 2,
        TopUp = 2,
        CardingGift = 3,
        ConsumptionGift = 4,
        BirthDayGift = 6,
        // the gifts of a card opened and of a member recommended
        // ActType of a top-up activity (the oil top-up reads 2 too),
    }

    /// <summary>
    /// 客户类型 1会员、2商品
    /// </summary>
    public enum CustomTypeEnum
    {
        /// <summary>
        /// 会员
        /// </summary>
        [Description("会员")]
        Member = 1,

        /// <summary>
        /// 商品
        /// </summary>
        [Description("商品")]
        Goods = 2,

        /// <summary>
        /// 礼品
        /// </summary>
        [Description("礼品")]
        Gift = 3,
        // the member fields under the names the member-card pieces use
        CustomMem = Member,
        会员 = Member,

        // the names the controllers use
        MemberCustom = Member,
        MEMBER_FIELDS = Member,
        货品档案信息 = Goods,
        GoodsInfo = Goods,
    }

    /// <summary>
    /// 自定义字段类型 1文本、2数字、3日期、4选择项
    /// </summary>
    public enum CustomFieldTypeEnum
    {
        /// <summary>
        /// 文本
        /// </summary>
        [Description("文本")]
        Text = 1,

        /// <summary>
        /// 数字
        /// </summary>
        [Description("数字")]
        Number = 2,

        /// <summary>
        /// 日期
        /// </summary>
        [Description("日期")]
        Date = 3,

        /// <summary>
        /// 选择项
        /// </summary>
        [Description("选择项")]
        Select = 4,
        Radio = Select,
        // the custom field values' CustomType (CustomTypeEnum) under the goods service's names
        CommodityInformationActual = 2,
        CommodityInformationGift = 3,
        // under the names the card opening reads them by
        Data = Date,
        DropDown = Select,
        text = Text,
        number = Number,
        date = Date,
        select = Select,

        // the names the controllers use
        文本 = Text,
        _文本 = Text,
        Varchar = Text,
        INPUT = Text,
        数字 = Number,
        _数值 = Number,
        NUMBERIC = Number,
        日期 = Date,
        _日期 = Date,
        DATEPICKER = Date,
        选择 = Select,
        _单选多选 = Select,
        Option = Select,
        SELECT = Select,
    }
    /// <summary>
    /// 客户端按钮
    /// 微信支付请求类型
    /// PC:Native支付、Client:Native支付、App:App支付、Other:Web端H5支付
    /// </summary>
    public enum ClientTypeEnum
    {
		/// <summary>
		/// Native
		/// </summary>
        PC,
	  /// <summary>
	  /// Native
	  /// </summary>
		Client,
	  /// <summary>
	  /// App
	  /// </summary>
		App,
		/// <summary>
		/// WebH5
		/// </summary>
        Other,
        API,
        OA,
        WECHAT,
        Manager,
        // the same client types under the names other callers use
        ShopDesk = PC,
        H5 = Client,
        MobieWeiXin = Client,
        Phone = Client,
        APP = App,
        MobieApp = App,
        Pad = App,
        ApiOrPOS = Other,
    }

    public enum MenuTypeEnum
    {
        click = 0,
        scancode_push = 1,
        scancode_waitmsg = 2,
        pic_sysphoto = 3,
        pic_photo_or_album = 4,
        pic_weixin = 5,
        location_select = 6,
        card_pass_check = 7,
        card_not_pass_check = 8,
        user_del_card = 9,
        user_view_card = 10,
        user_consume_card = 11,
        view = 12,
        miniprogram = 13,
        text = 14,
        /// <summary>
        /// 图片
        /// </summary>
        img = 15,
        video = 16,
        voice = 17,
        news = 18,
        // the names the menu builder uses
        KeyClick = click,
        ScanPrompt = view,
        MiniprogramProgram = miniprogram,
        ScanCodePush = scancode_push,
        ScanCodeWaitMsg = scancode_waitmsg,
        PicSysPhoto = pic_sysphoto,
        PicPhotoOrAlbum = pic_photo_or_album,
        PicWexinPhoto = pic_weixin,
        LocationSelect = location_select
    }
    /// <summary>
    /// 延期支付方式
    /// </summary>
    public enum DelayPayWayEnum {
        /// <summary>
        /// 现金
        /// </summary>
        Cash=0,
        /// <summary>
        /// 余额
        /// </summary>
        Money=1
    }

    /// <summary>
    /// 会员状态
    /// </summary>
    public enum MemberStateEnum
    {

        /// <summary>
        /// 正常
        /// </summary>
        [Description("em.normal")]
        Normal = 0,

        /// <summary>
        /// 锁定
        /// </summary>
        [Description("em.locked")]
        Locked = 1,

        /// <summary>
        /// 已挂失
        /// </summary>
        [Description("em.loss")]
        Loss = 2
    }
    /// <summary>
    /// 订单总额类型
    /// </summary>
    public enum OrderAmountTypeEnum
    {
        /// <summary>
        /// 优惠活动
        /// </summary>
        [Description("优惠活动")]
        ActivityAmount = 1,

        /// <summary>
        /// 优惠券
        /// </summary>
        [Description("优惠券")]
        CouponAmount = 2,

        /// <summary>
        /// 抹零金额
        /// </summary>
        [Description("抹零金额")]
        ZeroAmount = 3,

        /// <summary>
        /// 整单优惠
        /// </summary>
        [Description("整单优惠")]
        SingleAmount = 4,
    }

    /// <summary>
    /// 商品项目类型
    /// </summary>
    public enum OrderDetailGoodsTypeEnum
    {
        /// <summary>
        /// 普通
        /// </summary>
        [Description("普通商品")]
        Ordinary = 1,

        /// <summary>
        /// 服务
        /// </summary>
        [Description("服务商品")]
        Service = 2,

        /// <summary>
        /// 计时
        /// </summary>
        [Description("计时商品")]
        Timing = 3,

        /// <summary>
        /// 计次
        /// </summary>
        [Description("计次商品")]
        Count = 4,

        /// <summary>
        /// 商品套餐
        /// </summary>
        [Description("商品套餐")]
        Combo = 5,

        /// <summary>
        /// 油品
        /// </summary>
        [Description("油品")]
        Oils = 6,
        // the line kinds under the names the commission queue uses
        GoodsTimes = Timing,
        CountCard = Count,
        CountClass = Count,
        计次商品 = Count,
        Collocation = Combo,
        Package = Combo,
        套餐商品 = Combo,
    }

    /// <summary>
    /// 订单来源(0pc端、1客户端、2收银机、3App、4微传、5小程序)
    /// </summary>
    public enum OrderSourceEnum
    {
        /// <summary>
        /// Values follow the summary above: 0 PC through 5 mini program.
        /// </summary>
        PC = 0,

        Client = 1,

        Cashier = 2,

        APP = 3,

        WeChat = 4,

        MP = 5,
        WeChatMiniProgram = MP
    }
    /// <summary>
    /// 订单类型
    /// </summary>
    public enum OrderTypeEnum
    {
        /// <summary>
        /// 快速消费
        /// </summary>
        [Description("快速消费")]
        QuickConsume = 1,

        /// <summary>
        /// 商品消费
        /// </summary>    
        [Description("商品消费")]
        GoodsConsume = 2,
        /// <summary>
        /// 会员退货
        /// </summary>
        [Description("会员退货")]
        ReturnGoods = 3,

        /// <summary>
        /// 消费固额
        /// </summary>
        [Description("固额消费")]
        DeductFixedMoney = 4,

        /// <summary>
        /// 快速扣次
        /// </summary>
        [Description("快速扣次")]
        DeductFixedCount = 5,

        /// <summary>
        /// 线下礼品兑换
        /// </summary>
        [Description("线下礼品兑换")]
        RedeemGift = 6,

        /// <summary>
        /// 微商城消费
        /// </summary>
        [Description("微商城消费")]
        WxMallConsume = 7,

        /// <summary>
        /// 线上礼品兑换
        /// </summary>
        [Description("线上礼品兑换")]
        WxRedeemGift = 8,
        /// <summary>
        /// 场地消费
        /// </summary>
        [Description("场地消费")]
        VenueConsume = 9,

        /// <summary>
        /// 油品消费
        /// </summary>
        [Description("油品消费")]
        OilsConsume = 10,
        /// <summary>
        /// 会员充值
        /// </summary>
        [Description("会员充值")]
        TopUp = 11,

        /// <summary>
        /// 会员充次
        /// </summary>
        [Description("会员充次")]
        RechargeCount = 12,

        /// <summary>
        /// 消费退款
        /// </summary>
        [Description("消费退款")]
        VenueRefund = 13,

        /// <summary>
        /// 微预约支付
        /// </summary>
        [Description("微预约支付")]
        AppointOrder = 14,

        /// <summary>
        /// 微预约退余额
        /// </summary>
        [Description("微预约退余额")]
        UnAppointOrder = 15,

        /// <summary>
        /// 商城消费
        /// </summary>
        [Description("商城消费")]
        MpConsume = 16,

        /// <summary>
        /// 拼团消费
        /// </summary>
        [Description("拼团消费")]
        MpGroup = 17,

        /// <summary>
        /// 快速买单
        /// </summary>
        [Description("快速买单")]
        QuickPay = 18,

        /// <summary>
        /// 会员延期
        /// </summary>
        [Description("会员延期")]
        MemDelay = 19,

        /// <summary>
        /// 会员售卡
        /// </summary>
        [Description("会员售卡")]
        SellingCard = 20,

        /// <summary>
        /// 自助买单
        /// </summary>
        [Description("自助买单")]
        MPIndependentPay = 21,
        /// <summary>
        /// 点餐订单单
        /// </summary>
        [Description("点餐订单")]
        Restaurant = 22,

        /// <summary>
        /// 会员自助升级等级
        /// </summary>
        [Description("会员自助升级等级")]
        MemLevelUp = 23,

        /// <summary>
        /// 礼品卡兑换支付运费
        /// </summary>
        [Description("礼品卡兑换支付运费")]
        ExchangeGiftCard = 24,


        /// <summary>
        /// 在线支付优惠券购买
        /// </summary>
        [Description("微信支付优惠券购买")]
        WxPayVolume = 25,


        /// <summary>
        /// 预付款
        /// </summary>
        [Description("预付款")]
        Deposit = 26,


        /// <summary>
        /// 预约预付款
        /// </summary>
        [Description("预约预付款")]
        AppointmentDeposit = 27,
       
        #region 状态值非实际
        /// <summary>
        /// 自助充值短信
        /// </summary>
        [Description("自助充值短信")]
        SelfRechargeSms = 905,
        /// <summary>
        /// 积分调整
        /// </summary>
        [Description("积分变动")]
        PointAdjust = 906,
        /// <summary>
        /// 会员延期
        /// </summary>
        [Description("会员延期")]
        MemberDelay = 907,
        /// <summary>
        /// 余额提现
        /// </summary>
        [Description("余额提现")]
        MemberMoneyWithdrawal = 908,
        /// <summary>
        /// 余额转账
        /// </summary>
        [Description("余额转账")]
        MoneyTransfer = 909,

        /// <summary>
        /// 场馆开台预付款
        /// </summary>
        [Description("场馆开台预付款")]
        VenueDeposit = 910,

        /// <summary>
        /// 场馆打印清单
        /// </summary>
        [Description("场馆打印清单")]
        VenueInventory = 911,

        /// <summary>
        /// 商品消费挂单
        /// </summary>
        [Description("商品消费挂单")]
        ConsumeResting = 912,

        /// <summary>
        /// 交班
        /// </summary>
        [Description("交班")]
        ShiftTurnOver = 913,

        /// <summary>
        /// Despite sitting in the non-real status block, 30 is a plain order type value and does
        /// not follow the 9xx numbering.
        /// </summary>
        [Description("房台消费")]
        RoomConsume = 30,
		/// <summary>
		/// 会员自助激活
		/// </summary>
		[Description("会员自助激活")]
		VerificationAccount = 201,

		#endregion

        // The names the ticket printer's order-type conversion uses: the same order types under
        // their other names, and the order types that have no stored value here.
        Quick = QuickConsume,
        Goods = GoodsConsume,
        GoodsReturn = ReturnGoods,
        Gift = RedeemGift,
        Venue = VenueConsume,
        OilGun = OilsConsume,
        ConsumeRest = ConsumeResting,
        VenuePledge = VenueInventory,
        MemberDelayAdd = MemDelay,
        QuickTime = 950,
        QuickCount = 951,
        KeRuYun = 952,
        Eos = 953,
        SelfPay = 954,
        GoodsRefund = 955,
        BrandMemberDel = 956,
        TopUpSchoolCard = 957,
        CheckInAccountCharge = 958,
        AggregatePay = 959,
        // the ticket-collection order the member's own order list leaves out; no stored order has it
        收票 = 960,
        // the online level-up and renewal orders of the member-level service
        MemLevelUpPaymentOnline = MemLevelUp,
        MemContinuationOnline = MemDelay,
        // the order types under the names the member-card pieces use
        DelayTime = MemDelay,
        MemberRegister = SellingCard,
        CleanAccount = GoodsConsume,
        ConsumeSellingCard = RechargeCount,
        // the mini-program orders under the names the mall pieces use
        SHOP = MpConsume,
        GROUPBUYING = MpGroup,
        INTEGRALGOODS = WxRedeemGift,
        // the order types the app report leaves out of consumption
        TopUpOrder = TopUp,
        RechargeOrder = RechargeCount,
        GrantOrder = RedeemGift,
        CardOpenOrder = SellingCard,
        CardDelayOrder = MemDelay,
        // a coupon bought on WeChat: its temporary order, and the top-up it is booked as
        微信购买优惠券 = WxPayVolume,
        购买优惠券 = TopUp,
        // the paid online orders (TodoOrder.OrderType) under the names the order business
        // handles them by
        QuickConsumption = QuickConsume,
        GoodsConsumption = GoodsConsume,
        WxMallConsumption = WxMallConsume,
        VenueFee = VenueConsume,
        OilConsumption = OilsConsume,
        OrderOilCost = OilsConsume,
        SelfOils = OilsConsume,
        OnlineRecharge = TopUp,
        RechargeCountCard = RechargeCount,
        RechargeCountOrder = RechargeCount,
        充次单 = RechargeCount,
        会员销次 = RechargeCount,
        MPIndependentReservationDeposit = AppointOrder,
        WxMallMpConsumption = MpConsume,
        WxMallGroupBuyConsumption = MpGroup,
        WxMallMpQuickPay = QuickPay,
        WxMemTimeExtended = MemDelay,
        MemberManagement = SellingCard,
        MPIndependentPayPublicOrder = MPIndependentPay,
        WxMemLevelUP = MemLevelUp,
        ExchangeGiftCardWriteOff = ExchangeGiftCard,
        CouponWehchat = WxPayVolume,
        PaymentDeposit = Deposit,
        ReservationDeposit = AppointmentDeposit,
        PrepaidCardPhoneSelfService = SelfRechargeSms,
        OpenInverseVenue = VenueDeposit,
        ActivateCardSelfService = VerificationAccount,
        OrderSelfPay = SelfPay,
        // the order kinds the staff-commission, tag and draw queue tells apart
        Consume = GoodsConsume,
        Topup = TopUp,
        Oil = OilsConsume,
        OnlineQuick = QuickPay,
        OnlineConsume = MpConsume,
        Mall = WxMallConsume,
        GroupBuy = MpGroup,
        GeneralOrder = GoodsConsume,
        Member = SellingCard,
        MemRechargeCount = RechargeCount,
        TopUpDeduction = TopUp,
        GiftOrder = RedeemGift,
        BackBill = ReturnGoods,
        GeneralOrderTransfer = MoneyTransfer,
        Package = 970,
        Coupon = 971,
        LightningQuick = 972,
        LightningConsume = 973,
        TopupConsume = 974,
        ProjectCusts = 975,
        ProjectRecharge = 976,
        PointForTopUp = 977,
        ProjectOrderTransfer = 978,
        CustomerOrderTransfer = 979,
        CustomerTransfer = 980,
        // the quick payment under the names the quick-pay pieces use
        纳钱小程序 = QuickPay,
        快速买单 = QuickPay,
        会员充值 = TopUp,
        // The order types BusinessService's ticket builders switch on, as the orders above where one
        // stands there (goods sale, quick cashier, top-up, count recharge, oil, venue...), else their own number.
        Cashier = QuickConsume, Retail = GoodsConsume, Refund = ReturnGoods, Oils = OilsConsume,
        Rest = ConsumeResting, MemberBiling = ConsumeResting, MPReal = MpConsume, ConsumeVenueEarnestMoney = VenueDeposit,
        GoodsSale = GoodsConsume, MemCardPay = TopUp, MemCountCardPay = RechargeCount, MemIntegral = RedeemGift,
        OilsOilFilling = OilsConsume, ConsumeVenue = VenueConsume, CheckingRefundOrder = ReturnGoods,
        商品销售 = GoodsConsume, 快速收银 = QuickConsume, 餐饮销售 = Restaurant, 场地销售 = VenueConsume, 加油 = OilsConsume,
        实体卡销售 = SellingCard,
        WaiMai = 960, CateringReturnTickets = 961, CateringEndReturnTickets = 962, CateringAdditional = 963, SessionBilled = 964,
        Profit = 965, PointPay = 966, MemCouponPay = 967, PromotionPay = 968, 商品销售_点餐 = 969, 电子卡销售 = 970,
        进销退_销售 = 971, 通用场景_商品销售 = 972, 通用场景_电子卡交易 = 973, 场地卡销售 = 974, ConsumeVenueWithConsume = 975,
        MemberSettlement = 976, Takethings = 977,
        // the order types the app report leaves out of consumption
        // a coupon bought on WeChat: its temporary order, and the top-up it is booked as
        // the order types under the names the member-card pieces use
        Recharge = TopUp,
    }

    /// <summary>
    /// 提醒类型
    /// </summary>
    public enum SmsOptionTypeEnum
    {
        CZ = 1,
        KC = 2
    }
    /// <summary>
    /// 库存变动类型
    /// </summary>
    public enum StockChangeTypeEnum
    {
        StockInInto=1,
        StockReturnOut=2,
        StockTransferInto=3,
        StockTransferOut=4,
        StockOverflowInto=5,
        StockLossOut=6,
        GoodsConsumeOut=7,
        ReturnGoodsInto=8,
        CancelOrderInto=9,
        GiftExchangeOut=10,
        GameGift=11,
        ConponGave=12,
        DeliveryOut=13,
        DeliveryIn=14,
        LaidupIn=15,
        GiveawayOut=16,
        GoodsShopIn =17,
        StockInventory=18
    }
    /// <summary>
    /// 单据类型
    /// </summary>
    public enum BillTypeEnum
    {
        /// <summary>
        /// 入库/进货
        /// </summary>
        StockIn = 0,
        /// <summary>
        /// 仓库调拨
        /// </summary>
        Allot = 1,
        /// <summary>
        /// 损耗
        /// </summary>
        Loss = 2,
        /// <summary>
        /// 盘盈
        /// </summary>
        Overflow = 3,
        /// <summary>
        /// 入库/退货
        /// </summary>
        ReturnGoods = 4,
        /// <summary>
        /// 余额操作日志
        /// </summary>
        PayLog = 5,
        /// <summary>
        /// 积分操作日志
        /// </summary>
        PointLog = 6,
        /// <summary>
        /// 次数操作日志
        /// </summary>
        PayCountLog = 7,
        /// <summary>
        /// 订单操作日志
        /// </summary>
        OrderLog = 8,
        /// <summary>
        /// 礼品兑换
        /// </summary>
        GiftLog = 9,
        /// <summary>
        /// 订单操作回退日志
        /// </summary>
        OrderLogReturn = 10,
        /// <summary>
        /// 进货中
        /// </summary>
        Stocking = 11,//进货中
        /// <summary>
        /// 订单可核销商品核销日志
        /// </summary>
        RecOrder = 12,
        /// <summary>
        /// 常规商城核销日志
        /// </summary>
        MpMall=13,
        /// <summary>
        /// 拼团商城核销日志
        /// </summary>
        MpGroup=14,
        /// <summary>
        /// 快速买单核销日志
        /// </summary>
        QuickPay = 15,
        /// <summary>
        /// 油品消费核销日志
        /// </summary>
        OilOrder = 16,
        /// <summary>
        /// 场地预约订单
        /// </summary>
        AreaOrder = 17,
        /// <summary>
        /// 会员售卡日志
        /// </summary>
        SellingCard = 18,
        /// <summary>
        /// Value 19 has no summary.
        /// </summary>
        DelayDate = 19,
        /// <summary>
        /// 微商城消费日志
        /// </summary>
        WxMall= 20,
        /// <summary>
        /// 自助买单日志
        /// </summary>
        MPIndependentPay =21,
        /// <summary>
        /// 自助点餐日志
        /// </summary>
        MPRestaurantPay=22,
        /// <summary>
        /// 要货
        /// </summary>
        WantCargo= 23,
        /// <summary>
        /// 配送
        /// </summary>
        Allocation=24,
        /// <summary>
        /// 送货上门
        /// </summary>
        Delivery=25,
        /// <summary>
        /// 领货
        /// </summary>
        Laidup=26,
        /// <summary>
        /// 领用单
        /// </summary>
        Chowline=27,
        /// <summary>
        /// 批量改价
        /// </summary>
        BatchPricesUp = 28,
        /// <summary>
        /// 盘点单
        /// </summary>
        Inventory = 32,
        // the bill types under the names the inventory and member-card services use
        PurchaseInWare = StockIn,
        AssignGoods = Allot,
        InventoryAdjustments = Loss,
        OverflowAdjustments = Overflow,
        ProfitAndLossNormally = Inventory,
        BuyCard_Online = SellingCard,
        MemLevelUpPaymentOnline = SellingCard,
        MemContinuationOnline = DelayDate,
        Purchase = StockIn,
        PurchaseOrder = StockIn,
        进货单 = StockIn,
        // the bill types under the names the member-card, evaluation and gift-card pieces use
        会员续期 = DelayDate,
        激活单 = SellingCard,
        SellingCardOrder = SellingCard,
        Card = SellingCard,
        SKD = SellingCard,
        TopUp = Recharge,
        TopUpOrder = Recharge,
        CZD = Recharge,
        Point = PointLog,
        PointTransfer = PointLog,
        CountCard = PayCountLog,
        RechargeCount = PayCountLog,
        RechargeCountOrder = PayCountLog,
        ProjectCountRecharge = PayCountLog,
        AG = WxMall,
        // BillType 24 of a pre-payment log: the freight of a gift-card exchange (the payment
        // callback matches 24)
        TempOrder_H5Exchange_GiftCard = 24,

        // the quick payment's consumption order (its code falls to the XF prefix), and BillType 9
        // of the quick payment's pre-payment log (the payment callback matches 9)
        Consume = OrderLog,
        SalesBill = OrderLog,
        TC4 = 9,
        // The bill types SingleNumGenerator gives a code prefix (入库单 JH, 退货 TH... ); the same bill as above where one stands there.
        Instock = StockIn,
        Return = ReturnGoods,
        Display = 40, Sales = 41, SalesOrder = 42, Outorder = 43, EditCamera = 44, Recharge = 45, BindingMember = 46,
        CardConsume = 47, Exchange = 48, InitialSales = 49, IntegralGiveout = 50, IntegralGift = 51, CheckGoods = 52,
        AllocateGoods = 53, CardReChange = 54, AccountInfoSurplus = 55, AccountInfoCost = 56, AccountInfoDebt = 57,
        AllotInventory = 58, SellChannelExchange = 59, StockStorageExchange = 60, Stockout = 61, Waybill = 62,
        Stockin = 63, BatchGoodsAppend = 64,
        会员充值 = Recharge,
        // the bill types under the names the top-up, count, oil and reservation orders use
        SelfOils = OilOrder,
        预约 = RecOrder,
        预约单 = RecOrder,
        F_YYZXDZD = RecOrder,
        // a top-up's bill code (CZ) and, as the client sends it, a top-up that asks for its ticket back,
        TopUpCloudPrinting = 5,
        POINTCHANGE = PointLog,
        GoodsPriceUpdate = BatchPricesUp,
    }
}

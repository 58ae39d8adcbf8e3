/*
 * Gives each table a fixed number from 1 to 87 and a Chinese label read through the Description
 * attribute of Luck.Common.Enum, then ends with second names that reuse existing numbers. Because
 * every number is written out, reordering members leaves the values unchanged. Only the alias
 * block at the end depends on other members, and it depends on them by name.
 */
using Luck.Common.Enum;


namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// 需要订阅消息的表名
    /// </summary>
    public enum TableEnum
    {
        /// <summary>
        /// Numbers start at 1, so the default value 0 of this enum names no table. A new table
        /// needs the next unused number, because reusing a number turns the new name into an alias
        /// of the older member.
        /// </summary>
        [Description("套餐")]
        ComboGoods = 1,

        [Description("商品分类")]
        GoodsClass = 2,

        [Description("副码")]
        GoodsSecondaryCode = 3,

        [Description("多规格键")]
        GoodsSpecsKey = 4,

        [Description("多规格值")]
        GoodsSpecsValue = 5,

        [Description("供应商")]
        SupplierInfo = 6,

        [Description("活动")]
        Activity = 7,

        [Description("优惠券")]
        ConponInfo = 8,

        [Description("游戏奖品")]
        MarketingGamePrize = 9,

        [Description("游戏")]
        MarketingGame = 10,

        [Description("礼品卡")]
        MarketingGiftcard = 11,

        [Description("标签")]
        MarketingMemTag = 12,

        [Description("智能提醒")]
        MarketingRemind = 13,

        [Description("会员等级")]
        MemberLevel = 14,

        [Description("会员升降级")]
        MemberLevelUpgrade = 15,

        [Description("会员提货")]
        MPDeliveryInfo = 16,

        [Description("小程序配送规则")]
        MPDeliveryRuleSetting = 17,

        [Description("小程序配送模版")]
        MPFreightRulesTemplate = 18,

        [Description("小程序首页公告")]
        MpHomeSettingNotice = 19,

        [Description("小程序订单设置")]
        MpMallOrderSetting = 20,

        [Description("公告")]
        MpNotice = 21,

        [Description("签到规则")]
        MpSignRule = 22,

        [Description("油品分类")]
        OilsClass = 23,

        [Description("油品折扣")]
        OilsDiscount = 24,

        [Description("油品特殊折扣")]
        OilsDiscountSpecrule = 25,

        [Description("油品")]
        OilsGoods = 26,

        [Description("油枪")]
        OilsGun = 27,

        [Description("预约项目")]
        ReservationItem = 28,

        [Description("预约班组")]
        ReservationSchedulingGroup = 29,

        [Description("班次")]
        ReservationSchedulingShift = 30,

        [Description("排班")]
        ReservationStaffScheduling = 31,

        [Description("技师")]
        ReservationTechnician = 32,

        /// <summary>
        /// The label 广告 is also on WxMallAdvert (62), so a label does not pick out one member; look
        /// members up by name or number.
        /// </summary>
        [Description("广告")]
        CashierAdvert = 33,

        [Description("广告设置")]
        CashierSetting = 34,

        [Description("自定义字段")]
        CustomFields = 35,

        [Description("自定义支付方式")]
        CustomPaymentType = 36,

        [Description("门店")]
        Shop = 37,

        [Description("打印模版")]
        ShopPrintTemplate = 38,

        [Description("短信变动")]
        ShopSmsChangeLog = 39,

        [Description("员工分类")]
        StaffClass = 40,

        [Description("提成方案")]
        CommissionPlan = 41,

        [Description("员工")]
        Staff = 42,

        [Description("自定义提醒")]
        CustomRemind = 43,

        [Description("任务")]
        DoTaskLog = 44,

        [Description("八级推荐")]
        SysRefererConfig = 45,

        [Description("系统参数")]
        SysArguments = 46,

        [Description("短信模版")]
        SMSMsgTemplate = 47,

        [Description("用户角色")]
        MasterRole = 48,

        [Description("用户")]
        Master = 49,

        [Description("场馆")]
        VenueInfo = 50,

        [Description("区域")]
        VenueRegion = 51,

        [Description("计时规则")]
        VenueTimeRule = 52,

        [Description("收货地址")]
        MPConsigneeAddress = 53,

        [Description("文章类别")]
        WxArticleCategory = 54,

        [Description("文章")]
        WxArticle = 55,

        [Description("自动发券规则")]
        WxAutoSendTicketRule = 56,

        [Description("卡包")]
        WxCardPackage = 57,

        [Description("卡券")]
        WxCardTicket = 58,

        [Description("自定义菜单")]
        WxCustomMenu = 59,

        [Description("运费规则模版")]
        WxFreightRulesTemplate = 60,

        [Description("群发消息")]
        WxGroupSendMsg = 61,

        [Description("广告")]
        WxMallAdvert = 62,

        [Description("收藏")]
        WxMallCollection = 63,

        [Description("联系地址")]
        WxMallConsigneeAddress = 64,

        [Description("上架商品")]
        WxMallShelvesGoods = 65,

        [Description("购物车")]
        WxMallShoppingCart = 66,

        [Description("注册配置")]
        WxMemRegConfig = 67,

        [Description("回复消息")]
        WxReplyMsg = 68,

        [Description("粉丝")]
        WxUserFans = 69,

        [Description("云打印设置")]
        MpPrintSetting = 70,

        [Description("订单提醒")]
        MpOrderNotice = 71,

        [Description("子母卡")]
        MemberDaughterCard = 72,

        [Description("油品套餐")]
        VenueCombo = 73,

        [Description("油品设置")]
        VenueSetting = 74,

        [Description("会员标签")]
        MemTag = 75,

        /// <summary>
        /// The label 智能提醒 is also on MarketingRemind (13), though the two are separate members with
        /// different numbers.
        /// </summary>
        [Description("智能提醒")]
        Remind = 76,

        [Description("图文素材")]
        WxReplyMaterial = 77,

        [Description("自动回复")]
        WxAutoReply = 78,

        [Description("自动回复详情")]
        WxAutoReplyDetail = 79,

        [Description("微信会员卡设置")]
        WxCardSetting = 80,

        [Description("商城评价")]
        WxMallEvaluation = 81,

        [Description("商城订单收货方式")]
        WxMallOrderReceivingWay = 82,

        [Description("微信会员")]
        WxMember = 83,

        [Description("模版消息")]
        WxPushMsgTemplate = 84,

        [Description("规则")]
        Rule = 85,

        [Description("货架")]
        Shelves = 86,

        /// <summary>
        /// 87 is the highest number; the alias block below reuses numbers and adds none.
        /// </summary>
        [Description("提成记录")]
        StaffCommissionLog = 87,

        // the tables under the names the mini tools use
        CashierAdvertise = CashierAdvert,
        /// <summary>
        /// Each alias equals its target's number, for example Combo is 1 like ComboGoods. So
        /// Enum.Parse of either name gives the same value, Enum.GetValues lists that value twice,
        /// and turning 1 back into a name may return either name.
        /// </summary>
        Combo = ComboGoods,
        Conpon = ConponInfo,
        GoodsSecondary = GoodsSecondaryCode,
        ShopInfo = Shop,
        StaffInfo = Staff,
        SysArgument = SysArguments,
        MemberTag = MemTag,
        MemberRemind = Remind,
        /// <summary>
        /// The alias fields carry no Description attribute of their own, so an attribute lookup
        /// done on an alias field finds none, even though its value equals the target's.
        /// </summary>
        WxCard = WxCardSetting,
    }
}

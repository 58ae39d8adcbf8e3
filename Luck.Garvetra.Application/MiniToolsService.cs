/*
 * Gathers the shared state of `MiniToolsService`, a `ServiceBase` subclass: two database helper
 * fields and a long list of repository references. Nothing here runs any logic, so every method of
 * the class works against these same fields. The repository fields are `protected readonly`:
 * derived types can read them, and only this class's constructors or field initializers can assign
 * them. The two helper fields are private and writable, so any member of the class may replace
 * them at any time. Because the class is declared `partial`, all of its declarations share this
 * one set of fields.
 */
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;

namespace Luck.Garvetra.Application
{
	public partial class MiniToolsService : ServiceBase
	{
		/// <summary>
		/// No access modifier makes this field private, and it is not `readonly`. Any member of
		/// `MiniToolsService` may assign it at any point, not only during construction. With no
		/// initializer, it holds its type's default value until something assigns it. The
		/// `_SmsDapperHelper` field below follows the same rules.
		/// </summary>
		GarvetraDapperHelper _GarvetraDapperHelper;

		/// <summary>
		/// 短信数据库访问
		/// </summary>
		ServerDapperHelper _SmsDapperHelper;

		/// <summary>
		/// 订单日志仓储
		/// </summary>
		protected readonly IOrderLogRepository _OrderLogRepository;

		/// <summary>
		/// 会员订单收益日志仓储
		/// </summary>
		protected readonly IOrderCommissionLogRepository _OrderCommissionLogRepository;

		/// <summary>
		/// 订单详情仓储
		/// </summary>
		protected readonly IOrderDetailRepository _OrderDetailRepository;

		/// <summary>
		/// 订单场馆详情仓储
		/// </summary>
		protected readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;

		/// <summary>
		/// 订单场馆时间表仓储
		/// </summary>
		protected readonly IOrderVenueTimeRepository _OrderVenueTimeRepository;

		/// <summary>
		/// 门店订单日志仓储
		/// </summary>
		protected readonly IRestaurantOrderLogRepository _RestaurantOrderLogRepository;

		/// <summary>
		/// 餐饮详情仓储
		/// </summary>
		protected readonly IRestaurantOrderDetailRepository _RestaurantOrderDetailRepository;

		/// <summary>
		/// 计次卡充值订单仓储
		/// </summary>
		protected readonly IRechargeCountOrderRepository _RechargeCountOrderRepository;

		/// <summary>
		/// 计次卡充值订单详情仓储
		/// </summary>
		protected readonly IRechargeCountDetailRepository _RechargeCountDetailRepository;

		/// <summary>
		/// 会员充值订单仓储
		/// </summary>
		protected readonly ITopUpOrderRepository _TopUpOrderRepository;

		/// <summary>
		/// 预约订单仓储
		/// </summary>
		protected readonly IReservationOrderRepository _ReservationOrderRepository;

		/// <summary>
		/// 加油订单仓储
		/// </summary>
		protected readonly IOilsOrderRepository _OilsOrderRepository;

		/// <summary>
		/// This field has no summary, but the rule for every `protected readonly` field here still
		/// holds. Only a constructor or initializer of `MiniToolsService` itself can assign it. A
		/// derived class can read it but cannot set it, not even in its own constructor.
		/// </summary>
		protected readonly IOilsOrderDetailRepository _OilsOrderDetailRepository;

		/// <summary>
		/// 订单支付信息仓储
		/// </summary>
		protected readonly IOrderPaymentRepository _OrderPaymentRepository;

		/// <summary>
		/// 微信文章仓储
		/// </summary>
		protected readonly IWxArticleRepository _WxArticleRepository;

		/// <summary>
		/// 微信文章分类仓储
		/// </summary>
		protected readonly IWxArticleCategoryRepository _WxArticleCategoryRepository;

		/// <summary>
		/// 自动发券规则库
		/// </summary>
		protected readonly IWxAutoSendTicketRuleRepository _WxAutoSendTicketRuleRepository;

		/// <summary>
		///微信优惠券包裹仓储
		/// </summary>
		protected readonly IWxCardPackageRepository _WxCardPackageRepository;

		/// <summary>
		/// The reference is fixed once construction ends, so every method that reads it gets the
		/// same object for the life of the service.
		/// </summary>
		protected readonly IWxCardTicketRepository _WxCardTicketRepository;

		/// <summary>
		/// 微优惠券核销记录仓储
		/// </summary>
		protected readonly IWxCardTicketUseLogRepository _WxCardTicketUseLogRepository;
		/// <summary>
		/// This field follows the same pattern as its documented neighbours: protected read access
		/// for subclasses, and assignment only while a `MiniToolsService` is being constructed.
		/// </summary>
		protected readonly IWxCustomMenuRepository _WxCustomMenuRepository;

		/// <summary>
		/// 微商城运费模板仓储
		/// </summary>
		protected readonly IWxFreightRulesTemplateRepository _WxFreightRulesTemplateRepository;
		/// <summary>
		/// If this is never assigned during construction, it stays at its default for the whole
		/// life of the instance, because `readonly` blocks any later assignment.
		/// </summary>
		protected readonly IWxGroupSendMsgRepository _WxGroupSendMsgRepository;

		/// <summary>
		/// 首页广告区管理仓储
		/// </summary>
		protected readonly IWxMallAdvertRepository _WxMallAdvertRepository;
		/// <summary>
		/// This field and the two below it have no summary, so their roles can only be read from
		/// their types and from the members that use them.
		/// </summary>
		protected readonly IWxMallCollectionRepository _WxMallCollectionRepository;
		protected readonly IWxMallConsigneeAddressRepository _WxMallConsigneeAddressRepository;
		protected readonly IWxMallEvaluationRepository _WxMallEvaluationRepository;

		/// <summary>
		/// 商品领取方式
		/// </summary>
		protected readonly IWxMallOrderReceivingWayRepository _WxMallOrderReceivingWayRepository;
		/// <summary>
		/// Like every `protected readonly` field here, this one cannot be reassigned from a method.
		/// Code that needs a different repository instance must receive it when the service is
		/// constructed.
		/// </summary>
		protected readonly IWxMallShelvesGoodsRepository _WxMallShelvesGoodsRepository;
		protected readonly IWxMallShoppingCartRepository _WxMallShoppingCartRepository;
		/// <summary>
		/// Subclasses can read this reference through protected access, but they cannot replace it,
		/// so the whole inheritance chain shares one instance.
		/// </summary>
		protected readonly IWxMemberRepository _WxMemberRepository;
		protected readonly IWxMemRegConfigRepository _WxMemRegConfigRepository;

		/// <summary>
		/// 模板消息管理仓储
		/// </summary>
		protected readonly IWxPushMsgTemplateRepository _WxPushMsgTemplateRepository;

		/// <summary>
		/// 关键字回复规则仓储
		/// </summary>
		protected readonly IWxReplyMsgRepository _WxReplyMsgRepository;

		/// <summary>
		/// 微信用户粉丝仓储
		/// </summary>
		protected readonly IWxUserFansRepository _WxUserFansRepository;

		/// <summary>
		/// From here the fields have no summaries, apart from some trailing notes. They still obey
		/// the same `protected readonly` rules as the documented ones above.
		/// </summary>
		protected readonly IActivityRepository _ActivityRepository;
		protected readonly IActivityLogRepository _ActivityLogRepository;
		protected readonly IConponInfoRepository _ConponInfoRepository;
		protected readonly IConponSendLogRepository _ConponSendLogRepository;
		protected readonly IConponUseLogRepository _ConponUseLogRepository;
		/// <summary>
		/// Once the constructor has run, this field keeps whatever instance it was given, even if
		/// the instance was never set.
		/// </summary>
		protected readonly ICustomFieldsRepository _CustomFieldsRepository;
		protected readonly ICustomFieldValueRepository _CustomFieldValueRepository;
		protected readonly ICustomRemindRepository _CustomRemindRepository;
		protected readonly ICashierAdvertRepository _CashierAdvertRepository;
		/// <summary>
		/// All of these repository references share one lifetime: they are set while the service is
		/// constructed and are then fixed until the service instance is gone.
		/// </summary>
		protected readonly ICashierSettingRepository _CashierSettingRepository;

		/// <summary>
		/// The line break between the type and the field name is only layout; this is a single
		/// `protected readonly` field declaration.
		/// </summary>
		protected readonly IUserShiftTurnoverStatisticsRepository 
			_UserShiftTurnoverStatisticsRepository;

		/// <summary>
		/// 短信模板仓储
		/// </summary>
		protected readonly ISMSMsgTemplateRepository _SMSMsgTemplateRepository;
		/// <summary>
		/// The trailing notes on this run of fields are plain line comments. The compiler does not
		/// check them against the types they sit beside.
		/// </summary>
		protected readonly IInventoryOrderRepository _InventoryOrderRepository;//入库单
		protected readonly IInventoryOrderDetailRepository _InventoryOrderDetailRepository;//入库单详情
		protected readonly ISupplierInfoRepository _SupplierInfoRepository;//供应商信息
		protected readonly IGoodsBatckStockRepository _GoodsBatckStockRepository;//批次库存
		/// <summary>
		/// This field has no trailing note. Its type is the only description it carries.
		/// </summary>
		protected readonly IGoodsStockRepository _GoodsStockRepository;
		protected readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;
		/// <summary>
		/// Only a constructor or initializer of `MiniToolsService` can assign this reference. Code
		/// in derived classes can read it but not change it.
		/// </summary>
		protected readonly IShopInfoRepository _ShopInfoRepository;
		protected readonly IMasterRepository _MasterRepository;//系统后台用户仓储
		protected readonly ISysConsumeConfigRepository _SysConsumeConfigRepository;
		protected readonly ISysMemberConfigRepository _SysMemberConfigRepository;
		/// <summary>
		/// Any method of the class may read this field, and it is never reassigned after
		/// construction, so reads made in different methods see the same object.
		/// </summary>
		protected readonly ISysPaymentConfigRepository _SysPaymentConfigRepository;
		protected readonly ISysRefererConfigRepository _SysRefererConfigRepository;
		protected readonly ICustomPaymentTypeRepository _CustomPaymentTypeRepository;
		protected readonly IMemberLevelRepository _MemberLevelRepository;//会员等级
		protected readonly IMemCardRepository _MemCardRepository;//会员卡信息
		protected readonly IMemberAccountRepository _MemberAccountRepository;//会员账户仓储
		protected readonly ISysBillRuleRepository _SysBillRuleRepository;//系统账单规则
		/// <summary>
		/// This field and the two after it have no trailing note, unlike most fields around them.
		/// </summary>
		protected readonly IGoodsClassRepository _GoodsClassRepository;
		protected readonly IGoodsClassShelvesRepository _GoodsClassShelvesRepository;
		protected readonly IStaffClassRepository _StaffClassRepository;
		protected readonly IMasterRoleRepository _MasterRoleRepository;//管理员角色
		protected readonly IPointLogRepository _PointLogRepository;//积分记录
		protected readonly IMoneyLogRepository _MoneyLogRepository;//余额记录
		/// <summary>
		/// This field has no trailing note. Like every repository field here, it is visible to
		/// subclasses and fixed after construction.
		/// </summary>
		protected readonly IStaffCommissionLogRepository _StaffCommissionLogRepository;
		protected readonly IUserLogRepository _UserLogRepository;//操作日志
		protected readonly IReturnVisitItemRepository _ReturnVisitItemRepository;//回访项目
		protected readonly IReturnVisitRepository _ReturnVisitRepository;//回访记录
		protected readonly ISelfPayRepository _SelfPayRepository;//自助买单
		protected readonly ISelfPaySettingRepository _SelfPaySettingRepository;//自助买单设置
		protected readonly IComboInfoRepository _ComboInfoRepository;//套餐
		protected readonly IComboDetailRepository _ComboDetailRepository;//套餐关系
		protected readonly IDoTaskLogRepository _DoTaskLogRepository;//任务记录
		/// <summary>
		/// Code that uses this repository must refer to it by the field name exactly as declared
		/// here.
		/// </summary>
		protected readonly IGoodsInfoRepository _GoodInfoRepositiry;//商品信息
		protected readonly IGoodsSpecsDetailRepository _GoodsSpecsDetailRepository;//商品规格值详情
		protected readonly IGoodsSpecsKeyRepository _GoodsSpecsKeyRepository;//商品规格键
		protected readonly IGoodsSpecsListRepository _GoodsSpecsListRepository;//商品规格列表
		protected readonly IGoodsSpecsRepository _GoodsSpecsRepository;//商品规格
		protected readonly IGoodsSpecsValueRepository _GoodsSpecsValueRepository;//规格值
		protected readonly IGoodsSecondaryCodeRepository _GoodsSecondaryCodeRepository;//二级商品编码
		protected readonly IHaveReadNoticeRepository _HaveReadNoticeRepository;//已读公告
		protected readonly IMemberCountCardRepository _MemberCountCardRepository;//计次卡
		protected readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository;//计次卡变更记录
		protected readonly IMemberDelayLogRepository _MemberDelayLogRepository;//会员卡延时记录
		protected readonly IMemberLevelUpgradeRepository _MemberLevelUpgradeRepository;//会员升级条件
		protected readonly IOilsClassRepository _OilsClassRepository;//油品分类
		protected readonly IOilsGoodsRepository _OilsGoodsRepository;//加油枪商品
		protected readonly IOilsGunRepository _OilsGunRepository;//加油枪
		protected readonly IOilsRulesRepository _OilsRulesRepository;//加油规则
		protected readonly IReservationItemRepository _ReservationItemRepository;//预约项目
		protected readonly IReservationSchedulingGroupRepository _ReservationSchedulingGroupRepository;//按班次排班
		protected readonly IReservationSchedulingShiftRepository _ReservationSchedulingShiftRepository;//按班次-项目
		protected readonly IReservationSettingsRepository _ReservationSettingsRepository;//预约设置
		protected readonly IReservationStaffSchedulingRepository _ReservationStaffSchedulingRepository;//按员工排版设置
		protected readonly IReservationStaffSpecialShiftRepository _ReservationStaffSpecialShiftRepository;//员工特殊时间
		protected readonly IReservationTechnicianRepository _ReservationTechnicianRepository;//预约技师
		protected readonly IShopPrintTemplateRepository _ShopPrintTemplateRepository;//打印账单模板
		protected readonly IShopSmsChangeLogRepository _ShopSmsChangeLogRepository;//短信变更
		protected readonly ISigninPlaceMemberRepository _SigninPlaceMemberRepository;//签到房间会员
		protected readonly IStaffInfoRepository _StaffInfoRepository;//员工信息
		protected readonly IStaffCommissionPlanRepository _StaffCommissionPlanRepository;//员工提成方案
		protected readonly IStaffMasterRepository _StaffMasterRepository;//员工管理员
		protected readonly ITablesInfoRepository _TablesInfoRepository;//桌台
		protected readonly ITagPrintDetailRepository _TagPrintDetailRepository;//打印任务详情
		/// <summary>
		/// Members that use this repository must refer to it by the field name exactly as declared.
		/// </summary>
		protected readonly ITagPrintRepository _TagPrintReoisitory;//打印任务
		protected readonly IVenueInfoRepository _VenueInfoRepository;//场馆
		protected readonly IVenueRegionRepository _VenueRegionRepository;//场馆区域
		protected readonly IVenueTimeRuleRepository _VenueTimeRuleRepository;//场馆时段规则
		protected readonly IDailyGoodsSalesStatisticsRepository _DailyGoodsSalesStatisticsRepository;//商品销售日统计
		protected readonly IDailyGoodsStockStatisticsRepository _DailyGoodsStockStatisticsRepository;//商品库存日统计
		protected readonly IDailyStatementStatisticsRepository _DailyStatementStatisticsRepository;//日账单统计
		/// <summary>
		/// This is the last field in this run that is typed only with a simple name. The simple
		/// name resolves through the using directives at the top of the file.
		/// </summary>
		protected readonly IDaliyStaffCommissionStatisticsRepository _DaliyStaffCommissionStatisticsRepository;

		/// <summary>
		/// 商城邮寄地址仓储
		/// </summary>
		protected readonly IMPConsigneeAddressRepository _MPConsigneeAddressRepository;

		/// <summary>
		/// 商城订单延时发货记录仓储
		/// </summary>
		protected readonly IMpDelayDeliveryLogRepository _MpDelayDeliveryLogRepository;

		/// <summary>
		/// 商城配送信息仓储
		/// </summary>
		protected readonly IMPDeliveryInfoRepository _MPDeliveryInfoRepository;

		/// <summary>
		/// 商城配送规则设置仓储
		/// </summary>
		protected readonly IMPDeliveryRuleSettingRepository _MPDeliveryRuleSettingRepository;

		/// <summary>
		/// 商城评价仓储
		/// </summary>
		protected readonly IMPEvaluateLogRepository _MPEvaluateLogRepository;

		/// <summary>
		/// 商城运费模板
		/// </summary>
		protected readonly IMPFreightRulesTemplateRepository _MPFreightRulesTemplateRepository;

		/// <summary>
		/// 商城拼团团队仓储
		/// </summary>
		protected readonly IMpGroupBuyingGroupLogRepository _MpGroupBuyingGroupLogRepository;

		/// <summary>
		/// 拼团记录表
		/// </summary>
		protected readonly IMpGroupBuyingLogRepository _MpGroupBuyingLogRepository;

		/// <summary>
		/// 商城拼团设置仓储
		/// </summary>
		protected readonly IMpGroupBuyingSettingRepository _MpGroupBuyingSettingRepository;

		/// <summary>
		/// 小程序首页商品配置仓储
		/// </summary>
		protected readonly IMpHomeSettingGoodRepository _MpHomeSettingGoodRepository;

		/// <summary>
		/// 小程序首页分组配置仓储
		/// </summary>
		protected readonly IMpHomeSettingGroupRepository _MpHomeSettingGroupRepository;

		/// <summary>
		/// 会员中心通知公告内容仓储
		/// </summary>
		protected readonly IMpHomeSettingNoticeRepository _MpHomeSettingNoticeRepository;

		/// <summary>
		/// 首页充值活动配置仓储
		/// </summary>
		protected readonly IMpHomeSettingRechargeRepository _MpHomeSettingRechargeRepository;

		/// <summary>
		/// 首页设置
		/// </summary>
		protected readonly IMpHomeSettingRepository _MpHomeSettingRepository;

		/// <summary>
		/// 商品领取方式仓储
		/// </summary>
		protected readonly IMPMallOrderReceivingWayRepository _MPMallOrderReceivingWayRepository;

		/// <summary>
		/// 商城订单设置仓储
		/// </summary>
		protected readonly IMpMallOrderSettingRepository _MpMallOrderSettingRepository;

		/// <summary>
		/// 上架商品信息库
		/// </summary>
		protected readonly IMPMallShelvesGoodsInfoRepository _MPMallShelvesGoodsInfoRepository;

		/// <summary>
		/// 商品上架表
		/// </summary>
		protected readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;

		/// <summary>
		/// 商城消息通知
		/// </summary>
		protected readonly IMpNoticeRepository _MpNoticeRepository;

		/// <summary>
		/// 小程序订单消息模板仓储
		/// </summary>
		protected readonly IMpOrderNoticeRepository _MpOrderNoticeRepository;

		/// <summary>
		/// 小票打印设置仓储
		/// </summary>
		protected readonly IMpPrintSettingRepository _MpPrintSettingRepository;

		/// <summary>
		/// 购物车仓储
		/// </summary>
		protected readonly IMPShoppingCartRepository _MPShoppingCartRepository;

		/// <summary>
		/// 连续签到日志仓储
		/// </summary>
		protected readonly IMpSignContinuityLogRepository _MpSignContinuityLogRepository;

		/// <summary>
		/// 签到优惠券日志仓储
		/// </summary>
		protected readonly IMpSignLogConponRepository _MpSignLogConponRepository;

		/// <summary>
		/// 会员签到日志仓储
		/// </summary>
		protected readonly IMpSignLogRepository _MpSignLogRepository;

		/// <summary>
		/// 会员签到规则仓储
		/// </summary>
		protected readonly IMpSignRuleRepository _MpSignRuleRepository;

		/// <summary>
		/// 会员服务卡仓储
		/// </summary>
		protected readonly IMemberDaughterCardRepository _MemberDaughterCardRepository;

		/// <summary>
		/// 场馆套餐仓储
		/// </summary>
		protected readonly IVenueComboRepository _VenueComboRepository;

		/// <summary>
		/// 场馆设置仓储
		/// </summary>
		protected readonly IVenueSettingRepository _VenueSettingRepository;

		/// <summary>
		/// 油品折扣规格规则仓储
		/// </summary>
		protected readonly IOilsDiscountSpecruleRepository _OilsDiscountSpecruleRepository;

		/// <summary>
		/// 场馆设备信息仓储
		/// </summary>
		protected readonly IVenueDeviceInfoRepository _VenueDeviceInfoRepository;

		/// <summary>
		/// 售卡订单表
		/// </summary>
		protected readonly ISellingCardOrderRepository _SellingCardOrderRepository;

		/// <summary>
		/// 线下计次卡组合仓储
		/// </summary>
		protected readonly ICountComboInfoRepository _CountComboInfoRepository;

		/// <summary>
		/// 计次卡详情仓储
		/// </summary>
		protected readonly ICountComboDetailRepository _CountComboDetailRepository;

		/// <summary>
		/// 礼品卡仓储
		/// </summary>
		protected readonly IMarketingGiftcardRepository _MarketingGiftcardRepository;

		/// <summary>
		/// 礼品卡流水仓储
		/// </summary>
		protected readonly IMarketingGiftcardLogRepository _MarketingGiftcardLogRepository;

		/// <summary>
		/// 礼品卡区间仓储
		/// </summary>
		protected readonly IMarketingGiftcardSectionRepository _MarketingGiftcardSectionRepository;

		/// <summary>
		/// 礼品卡设置
		/// </summary>
		protected readonly IMarketingGiftcardSettingRepository _MarketingGiftcardSettingRepository;

		/// <summary>
		/// 会员标签仓储
		/// </summary>
		protected readonly IMemberTagRepository _MemberTagRepository;

		/// <summary>
		/// 营销会员标签关系
		/// </summary>
		protected readonly IMarketingMemTagRepository _MarketingMemTagRepository;

		/// <summary>
		/// 会员消息提醒小程序端仓储
		/// </summary>
		protected readonly IMarketingRemindRepository _MarketingRemindRepository;

		/// <summary>
		/// 营销互动配置仓储
		/// </summary>
		protected readonly IMarketingGameRepository _MarketingGameRepository;

		/// <summary>
		/// 营销互动明细仓储
		/// </summary>
		protected readonly IMarketingGameDetailRepository _MarketingGameDetailRepository;

		/// <summary>
		/// 营销互动奖品配仓储
		/// </summary>
		protected readonly IMarketingGamePrizeRepository _MarketingGamePrizeRepository;

		/// <summary>
		/// 营销互动会员次数仓储
		/// </summary>
		protected readonly IMarketingGameMemNumRepository _MarketingGameMemNumRepository;

		/// <summary>
		/// 营销互动日志仓储
		/// </summary>
		protected readonly IMarketingGameLogRepository _MarketingGameLogRepository;


		/// <summary>
		/// 油品折扣仓储
		/// </summary>
		protected readonly IOilsDiscountRepository _OilsDiscountRepository;


		/// <summary>
		/// 用户提现流水表
		/// </summary>
		protected readonly IWithdrawalOrderRepository _WithdrawalOrderRepository;


		/// <summary>
		/// 商户支出流水表
		/// </summary>
		protected readonly IOutlayLogRepository _IOutlayLogRepository;


		/// <summary>
		/// 商户支出分类
		/// </summary>
		protected readonly IOutlayCateRepository _IOutlayCateRepository;


		/// <summary>
		/// The type is written with its full namespace because the using directives above import
		/// `Luck.Garvetra.Domain` but not its nested `IRepository` namespace. A using directive on
		/// a parent namespace does not bring in its nested namespaces.
		/// </summary>
		protected readonly Luck.Garvetra.Domain.IRepository.IWxReplyMaterialRepository _WxReplyMaterialRepository;

		/// <summary>
		/// This uses the same full qualification as the field above. Shortening it to the bare type
		/// name would only compile if one of the imported namespaces also held a type with that
		/// name.
		/// </summary>
		protected readonly Luck.Garvetra.Domain.IRepository.IWxAutoReplyRepository _WxAutoReplyRepository;

		/// <summary>
		/// This is the third field that names `Luck.Garvetra.Domain.IRepository` explicitly. Any
		/// new field whose type lives in that namespace needs either the same qualification or a
		/// using directive for that namespace.
		/// </summary>
		protected readonly Luck.Garvetra.Domain.IRepository.IWxAutoReplyDetailRepository _WxAutoReplyDetailRepository;

		/// <summary>
		/// 企微卡券仓储
		/// </summary>
		protected readonly IWxCardRepository _WxCardRepository;

		/// <summary>
		/// 企微客户资料仓储
		/// </summary>
		protected readonly IEnterpriseExternalRepository _EnterpriseExternalRepository;

		/// <summary>
		/// 企业微信充值设置
		/// </summary>
		protected readonly IWxRechargeSettingRepository _WxRechargeSettingRepository;

		/// <summary>
		/// 宝贝卡充值订单
		/// </summary>
		protected readonly IOrderDaughterCardDetailRepository _OrderDaughterCardDetailRepository;

		/// <summary>
		/// 宝贝卡充值记录
		/// </summary>
		protected readonly IOrderDaughterCardLogRepository _OrderDaughterCardLogRepository;

		/// <summary>
		/// 房间区域仓储
		/// </summary>
		protected readonly IRoomRegionRepository _RoomRegionRepository;

		/// <summary>
		/// 房间详情表
		/// </summary>
		protected readonly IRoomInfoRepository _RoomInfoRepository;

		/// <summary>
		/// 包厢房间仓储
		/// </summary>
		protected readonly IRoomInfoNewRepository _RoomInfoNewRepository;

		/// <summary>
		/// 包厢区域仓储
		/// </summary>
		protected readonly IRoomRegionNewRepository _RoomRegionNewRepository;

		/// <summary>
		/// 房间计费规则
		/// </summary>
		protected readonly IRoomChargeRuleRepository _RoomChargeRuleRepository;
	}
}

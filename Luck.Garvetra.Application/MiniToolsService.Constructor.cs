/*
 * Builds a MiniToolsService by passing the chain work context to ServiceBase and then filling the
 * service's data-access fields, so that the other members of this partial class find them ready to
 * use. Two MySQL Dapper helpers are made first. One uses the connection string carried by the work
 * context. The other uses a fixed connection string from DBConnectionStrings. Every repository
 * after them is a generic repository closed over GarvetraDbContext and constructed with the same
 * two arguments, _UnitOfWork.Context and _UnitOfWork.ReadContext. No assignment reads a field set
 * by an earlier one, so the only ordering the body needs is that _UnitOfWork is usable before the
 * first repository line.
 */
using Luck.Common.Core;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信小程序端服务层
    /// </summary>
    public partial class MiniToolsService : ServiceBase
    {
        /// <summary>
        /// ServiceBase's constructor receives the work context before any line of this body runs.
        /// The body reads _UnitOfWork but never assigns it, so whatever sets it (the base
        /// constructor or a field initializer, both of which run first) must already have done so.
        /// The parameter is named _WorkContext, which hides any member of the same name inside this
        /// body, so each use below means the argument passed in and not a stored copy.
        /// </summary>
        public MiniToolsService(Server.Application.ChainWorkContext _WorkContext): base(_WorkContext)
        {
            // ConnectString is read from the argument, so this helper targets whichever MySQL
            // database the caller's context names. Two services built with different contexts
            // therefore get helpers on different databases. The helper is built from a connection
            // string rather than from _UnitOfWork, so it does not receive the context objects that
            // the repositories share.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            // Unlike the helper above, this one ignores the work context. Its connection string
            // comes from DBConnectionStrings.LuckServerConnStr, so every instance of the service
            // reaches the same database through it, whatever context the instance was built with.
            // It is a ServerDapperHelper, not a Garvetra type, and it is not handed _UnitOfWork.
            _SmsDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.LuckServerConnStr);//暂时DB数据库
            // This is the pattern that every repository assignment repeats to the end of the
            // constructor: _UnitOfWork.Context comes first and _UnitOfWork.ReadContext second. If
            // the two parameters have the same type, swapping the arguments would still compile,
            // so keep this order when adding a line. The oils repositories are spread out: this
            // one, the block from _OilsClassRepository to _OilsRulesRepository, and
            // _OilsDiscountSpecruleRepository further down.
            _OilsDiscountRepository = new OilsDiscountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The marketing game, detail, prize, MarketingGameMemNum and log repositories are five
            // independent objects. Nothing in this constructor links them, so code that changes a
            // game together with its prizes or logs has to go through each matching field itself.
            _MarketingGameRepository = new MarketingGameRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameDetailRepository = new MarketingGameDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGamePrizeRepository = new MarketingGamePrizeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameMemNumRepository = new MarketingGameMemNumRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameLogRepository = new MarketingGameLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The order log, commission log and detail repositories sit together here, but
            // _OrderPaymentRepository is assigned a few lines later. The grouping of these
            // assignments is positional only and has no effect on behavior, because each line
            // depends only on _UnitOfWork.
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderCommissionLogRepository = new OrderCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Info, use log and send log for Conpon are three separate repositories, each
            // constructed with the same two context arguments. Nothing here ties a use or send
            // record to its info record, so the calling methods are the ones that keep them
            // consistent.
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponUseLogRepository = new ConponUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The activity and its log are separate repositories, like most entity and log pairs
            // in this constructor. Each pair is built the same way, so either one can be used
            // without the other having been touched.
            _ActivityRepository = new ActivityRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityLogRepository = new ActivityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Stock and its change log are independent repositories. A method that changes stock
            // through _GoodsStockRepository gets no change-log entry from this wiring, and a log
            // row has to be written through _GoodsStockChangeLogRepository explicitly. The batch
            // stock repository, _GoodsBatckStockRepository, is separate again.
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The venue order detail and time repositories are assigned next to the general order
            // repositories. The venue setup repositories (_VenueInfoRepository,
            // _VenueRegionRepository, _VenueTimeRuleRepository, _VenueComboRepository,
            // _VenueSettingRepository, _VenueDeviceInfoRepository) are assigned much further down.
            _OrderVenueDetailRepository = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderVenueTimeRepository = new OrderVenueTimeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The relative Domain.Repository.Restaurant resolves under Luck.Garvetra, because this
            // file sits in Luck.Garvetra.Application. A type with the same name that is reachable
            // through the using directives would otherwise make the short name ambiguous.
            _RestaurantOrderLogRepository = new Domain.Repository.Restaurant.RestaurantOrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Unlike the order log assignment just above, this one uses the short type name. That
            // works only while RestaurantOrderDetailRepository resolves to a single type through
            // the using directives and the enclosing namespaces. If a same-named type became
            // reachable, this line would need the same qualification.
            _RestaurantOrderDetailRepository = new RestaurantOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // _ReservationOrderRepository is the only reservation repository in this run. The
            // reservation item, scheduling, settings, staff and technician repositories come later
            // as a block, and all of them take the same two context arguments.
            _ReservationOrderRepository = new ReservationOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The recharge count order and detail repositories and the top-up order repository are
            // three distinct types. Choosing the field that matches the kind of order matters,
            // because each repository is bound to its own type.
            _RechargeCountOrderRepository = new RechargeCountOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RechargeCountDetailRepository = new RechargeCountDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The Wx-prefixed repositories form one run from here through _WxUserFansRepository,
            // and a second run appears near the end, starting at _WxReplyMaterialRepository.
            // Several have MP- or Mp-prefixed counterparts with parallel names, such as
            // WxMallShoppingCartRepository and MPShoppingCartRepository. These are distinct types
            // in distinct fields, so a caller must pick the one for the data it means.
            _WxArticleRepository = new WxArticleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxArticleCategoryRepository = new WxArticleCategoryRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxAutoSendTicketRuleRepository = new WxAutoSendTicketRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // _WxCardPackageRepository, _WxCardTicketRepository and _WxCardTicketUseLogRepository
            // are separate from _WxCardRepository, which is assigned near the end. All four take
            // the same arguments, so none of them depends on another being created first.
            _WxCardPackageRepository = new WxCardPackageRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCardTicketRepository = new WxCardTicketRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCardTicketUseLogRepository = new WxCardTicketUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCustomMenuRepository = new WxCustomMenuRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // _WxFreightRulesTemplateRepository and _MPFreightRulesTemplateRepository further down
            // are two different types. Code that computes freight reads whichever of the two
            // fields it names.
            _WxFreightRulesTemplateRepository = new WxFreightRulesTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxGroupSendMsgRepository = new WxGroupSendMsgRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallAdvertRepository = new WxMallAdvertRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallCollectionRepository = new WxMallCollectionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The consignee address and receiving-way repositories here are the Wx ones.
            // _MPConsigneeAddressRepository and _MPMallOrderReceivingWayRepository are assigned
            // separately in the MP block.
            _WxMallConsigneeAddressRepository = new WxMallConsigneeAddressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallEvaluationRepository = new WxMallEvaluationRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallOrderReceivingWayRepository = new WxMallOrderReceivingWayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallShelvesGoodsRepository = new WxMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallShoppingCartRepository = new WxMallShoppingCartRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // _WxMemberRepository is distinct from _MemberAccountRepository, _MemCardRepository
            // and the other member repositories assigned later. All of them get the same contexts,
            // so a method that changes several of them works on one write context.
            _WxMemberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMemRegConfigRepository = new WxMemRegConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxPushMsgTemplateRepository = new WxPushMsgTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxReplyMsgRepository = new WxReplyMsgRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxUserFansRepository = new WxUserFansRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The custom field definition, field value and remind repositories are independent.
            // _CustomRemindRepository is also a different type from _MarketingRemindRepository
            // near the end.
            _CustomFieldsRepository = new CustomFieldsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CustomFieldValueRepository = new CustomFieldValueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CustomRemindRepository = new CustomRemindRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The cashier advert, cashier setting and shift turnover statistics repositories
            // follow the same two-argument pattern. Nothing in the constructor reads their state,
            // so adding or removing one of them here only affects the methods that use that field.
            _CashierAdvertRepository = new CashierAdvertRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CashierSettingRepository = new CashierSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _UserShiftTurnoverStatisticsRepository = new UserShiftTurnoverStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // SMSMsgTemplateRepository is built on _UnitOfWork like every other repository, not on
            // _SmsDapperHelper. Templates read through it therefore come from the contexts that
            // _UnitOfWork exposes, not from the fixed connection string used by that helper.
            _SMSMsgTemplateRepository = new SMSMsgTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The inventory order, inventory order detail, supplier and GoodsBatckStock
            // repositories are created here. Field and type share the GoodsBatckStock name as
            // written, so code elsewhere refers to it by exactly that name.
            _InventoryOrderRepository = new InventoryOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _InventoryOrderDetailRepository = new InventoryOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SupplierInfoRepository = new SupplierInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsBatckStockRepository = new GoodsBatckStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopInfoRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // _MasterRepository is assigned here, while _MasterRoleRepository and
            // _StaffMasterRepository come later. They are three separate types constructed the
            // same way.
            _MasterRepository = new MasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysMemberConfigRepository = new SysMemberConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysPaymentConfigRepository = new SysPaymentConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CustomPaymentTypeRepository = new CustomPaymentTypeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // _MemCardRepository, _MemberCountCardRepository and _MemberDaughterCardRepository are
            // three distinct repositories spread through the constructor. A change to one card
            // kind goes through its own field.
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysBillRuleRepository = new SysBillRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsClassShelvesRepository = new GoodsClassShelvesRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffClassRepository = new StaffClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Fully qualifying GarvetraDbContext here names the same context type as the other
            // lines, so this repository still shares _UnitOfWork.Context with the rest.
            _MasterRoleRepository = new MasterRoleRepository<Luck.Garvetra.Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The configuration repositories (member, payment, consume, bill rule, referer,
            // self-pay settings) are scattered through the list rather than grouped. Their
            // position has no effect, since each assignment depends only on _UnitOfWork.
            _SysConsumeConfigRepository = new SysConsumeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The point, money, staff commission and user log repositories are independent of the
            // accounts and members they describe. Writing a balance change and its log entry takes
            // two separate calls through two fields.
            _PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffCommissionLogRepository = new StaffCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _UserLogRepository = new UserLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysRefererConfigRepository = new SysRefererConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReturnVisitItemRepository = new ReturnVisitItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReturnVisitRepository = new ReturnVisitRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SelfPayRepository = new SelfPayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SelfPaySettingRepository = new SelfPaySettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // ComboInfo and ComboDetail here differ from CountComboInfo and CountComboDetail
            // assigned later, and from VenueCombo. Each of the five is its own repository type.
            _ComboInfoRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ComboDetailRepository = new ComboDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _DoTaskLogRepository = new DoTaskLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The field is named _GoodInfoRepositiry while the object assigned is a
            // GoodsInfoRepository. A search for the type name will not find the places that use
            // the field, so search for both names.
            _GoodInfoRepositiry = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The five goods specs repositories (detail, key, list, specs and value) are separate
            // objects. Nothing in this constructor relates them, so code that edits a spec and its
            // values updates each through its own field.
            _GoodsSpecsDetailRepository = new GoodsSpecsDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsKeyRepository = new GoodsSpecsKeyRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsListRepository = new GoodsSpecsListRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsValueRepository = new GoodsSpecsValueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSecondaryCodeRepository = new GoodsSecondaryCodeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _HaveReadNoticeRepository = new HaveReadNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountCardRepository = new MemberCountCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountChangeLogRepository = new MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberDelayLogRepository = new MemberDelayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsClassRepository = new OilsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsGoodsRepository = new OilsGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsGunRepository = new OilsGunRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsOrderRepository = new OilsOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsOrderDetailRepository = new OilsOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsRulesRepository = new OilsRulesRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The reservation item, scheduling group and shift, settings, staff scheduling, staff
            // special shift and technician repositories form one contiguous block. Each receives
            // the same two context arguments as _ReservationOrderRepository above.
            _ReservationItemRepository = new ReservationItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationSchedulingGroupRepository = new ReservationSchedulingGroupRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationSchedulingShiftRepository = new ReservationSchedulingShiftRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationSettingsRepository = new ReservationSettingsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationStaffSchedulingRepository = new ReservationStaffSchedulingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationStaffSpecialShiftRepository = new ReservationStaffSpecialShiftRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationTechnicianRepository = new ReservationTechnicianRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopPrintTemplateRepository = new ShopPrintTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopSmsChangeLogRepository = new ShopSmsChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffInfoRepository = new StaffInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffCommissionPlanRepository = new StaffCommissionPlanRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffMasterRepository = new StaffMasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TablesInfoRepository = new TablesInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TagPrintDetailRepository = new TagPrintDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Field and type are both named TagPrintReoisitory as written, while the companion on
            // the line above uses TagPrintDetailRepository. Code elsewhere must use these exact
            // names.
            _TagPrintReoisitory = new TagPrintReoisitory<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueInfoRepository = new VenueInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueRegionRepository = new VenueRegionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueTimeRuleRepository = new VenueTimeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The four statistics repositories are created like all the others. The staff
            // commission one is spelled DaliyStaffCommissionStatisticsRepository in both field and
            // type, so a search for Daily alone misses it.
            _DailyGoodsSalesStatisticsRepository = new DailyGoodsSalesStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _DailyGoodsStockStatisticsRepository = new DailyGoodsStockStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _DailyStatementStatisticsRepository = new DailyStatementStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _DaliyStaffCommissionStatisticsRepository = new DaliyStaffCommissionStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelUpgradeRepository = new MemberLevelUpgradeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SigninPlaceMemberRepository = new SigninPlaceMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The MP and Mp repositories run from here through _MpSignRuleRepository, and both
            // capitalisations appear in the field and type names. Match the exact case when
            // referring to one of them, because C# names are case-sensitive.
            _MPConsigneeAddressRepository = new MPConsigneeAddressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpDelayDeliveryLogRepository = new MpDelayDeliveryLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPDeliveryInfoRepository = new MPDeliveryInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPDeliveryRuleSettingRepository = new MPDeliveryRuleSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPEvaluateLogRepository = new MPEvaluateLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPFreightRulesTemplateRepository = new MPFreightRulesTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingGroupLogRepository = new MpGroupBuyingGroupLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingLogRepository = new MpGroupBuyingLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingSettingRepository = new MpGroupBuyingSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingGoodRepository = new MpHomeSettingGoodRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingGroupRepository = new MpHomeSettingGroupRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingNoticeRepository = new MpHomeSettingNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingRechargeRepository = new MpHomeSettingRechargeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingRepository = new MpHomeSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallOrderReceivingWayRepository = new MPMallOrderReceivingWayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpMallOrderSettingRepository = new MpMallOrderSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallShelvesGoodsInfoRepository = new MPMallShelvesGoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpNoticeRepository = new MpNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpOrderNoticeRepository = new MpOrderNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpPrintSettingRepository = new MpPrintSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPShoppingCartRepository = new MPShoppingCartRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The sign continuity log, sign log Conpon, sign log and sign rule repositories are
            // independent. Recording a sign-in that also issues a Conpon touches several of these
            // fields separately.
            _MpSignContinuityLogRepository = new MpSignContinuityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignLogConponRepository = new MpSignLogConponRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignLogRepository = new MpSignLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignRuleRepository = new MpSignRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberDaughterCardRepository = new MemberDaughterCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueComboRepository = new VenueComboRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueSettingRepository = new VenueSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsDiscountSpecruleRepository = new OilsDiscountSpecruleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueDeviceInfoRepository = new VenueDeviceInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SellingCardOrderRepository = new SellingCardOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CountComboInfoRepository = new CountComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CountComboDetailRepository = new CountComboDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The four MarketingGiftcard repositories (card, log, section and setting) follow the
            // same pattern. Like the game repositories near the top, nothing here links them.
            _MarketingGiftcardRepository = new MarketingGiftcardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardLogRepository = new MarketingGiftcardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardSectionRepository = new MarketingGiftcardSectionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardSettingRepository = new MarketingGiftcardSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberTagRepository = new MemberTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingMemTagRepository = new MarketingMemTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingRemindRepository = new MarketingRemindRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WithdrawalOrderRepository = new WithdrawalOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The order daughter card detail and log repositories are distinct from
            // _MemberDaughterCardRepository above. Each one is bound to its own type.
            _OrderDaughterCardDetailRepository = new OrderDaughterCardDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDaughterCardLogRepository = new OrderDaughterCardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The field names _IOutlayCateRepository and _IOutlayLogRepository start with I, but
            // the objects assigned are the concrete OutlayCateRepository and OutlayLogRepository.
            // Each is constructed with the same two arguments as the rest.
            _IOutlayCateRepository = new OutlayCateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IOutlayLogRepository = new OutlayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxReplyMaterialRepository = new WxReplyMaterialRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxAutoReplyRepository = new WxAutoReplyRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxAutoReplyDetailRepository = new WxAutoReplyDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCardRepository = new WxCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _EnterpriseExternalRepository = new EnterpriseExternalRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxRechargeSettingRepository = new WxRechargeSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Both RoomRegion and RoomInfo exist alongside RoomRegionNew and RoomInfoNew, and all
            // four are created on every construction. They are separate types, so data written
            // through one pair is not visible through the other pair's repository unless the
            // underlying storage overlaps.
            _RoomRegionRepository = new RoomRegionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RoomInfoRepository = new RoomInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RoomRegionNewRepository = new RoomRegionNewRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RoomInfoNewRepository = new RoomInfoNewRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Nothing after this assignment depends on it. A new repository can be appended here
            // with the same two-argument pattern, and it will be created on every construction of
            // the service, whether or not the call that follows uses it.
            _RoomChargeRuleRepository = new RoomChargeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}

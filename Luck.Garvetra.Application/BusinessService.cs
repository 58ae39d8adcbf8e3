/*
 * Holds the shared state of the BusinessService partial class: repository objects for shops,
 * staff, reservations, orders, payments, members, goods, venues, rooms, marketing and related
 * logs, plus Dapper helpers for direct SQL against store and server databases. Every repository is
 * made by CreateDomain<T>() on either DomainFactory.Default or GarvetraDomainFactory.Default, and
 * the factory differs from one interface to the next. These are instance field initializers, so
 * each new BusinessService runs all of them before any constructor body. Every repository and
 * helper field is protected and readonly, so methods of this class and its subclasses use them but
 * cannot swap them after construction. Three cached settings objects start null and are reachable
 * from outside only through getter-only properties.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.LogStrategy;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Redis;

using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Server.DTO;
using Luck.Garvetra.DTO.Reservation;

using Luck.Server.Domain;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        #region 字段信息

        /// <summary>
        /// Starts null and is exposed only by the getter-only SysArguments property, so only
        /// members of this class can fill it; a caller reading SysArguments before that happens
        /// gets null and has to check for it.
        /// </summary>
        private SysArgumentsDto _SysArguments = null;
        /// <summary>
        /// Same pattern as _SysArguments: null until a member of this class assigns it, and read
        /// from outside only through RefererSetup, so callers must allow for a null result.
        /// </summary>
        private RefererSetupOutputDto _RefererSetup = null;
        /// <summary>
        /// Same pattern again: PrintTemplate returns null until a member of this class sets this
        /// field, so print code reading it should handle the null case.
        /// </summary>
        private ShopPrintTemplateOutputDto _PrintTemplate = null;

        /// <summary>
        /// Each initializer from here down runs once per BusinessService instance, in declaration
        /// order and before any constructor body. Creating the service therefore makes one
        /// CreateDomain call for every repository field below, not one per type or per process.
        /// </summary>
        protected readonly IShopInfoRepository _ShopRepository = DomainFactory.Default.CreateDomain<IShopInfoRepository>();
        protected readonly IStaffInfoRepository _StaffInfoRepository = DomainFactory.Default.CreateDomain<IStaffInfoRepository>();
        /// <summary>
        /// Repositories in this class come from two factories, DomainFactory and
        /// GarvetraDomainFactory. The choice differs per interface, so copy the factory of an
        /// existing field for the same interface when adding one.
        /// </summary>
        protected readonly IReservationTechnicianRepository _ReservationTechnicianRepository = GarvetraDomainFactory.Default.CreateDomain<IReservationTechnicianRepository>();
        /// <summary>
        /// The reservation item and order repositories come from GarvetraDomainFactory, the same
        /// factory as the reservation technician repository just above.
        /// </summary>
        protected readonly IReservationItemRepository _ReservationItemRepository = GarvetraDomainFactory.Default.CreateDomain<IReservationItemRepository>();
        protected readonly IReservationOrderRepository _ReservationOrderRepository = GarvetraDomainFactory.Default.CreateDomain<IReservationOrderRepository>();

        /// <summary>
        /// The advance-charge log comes from DomainFactory. The general order log and order detail
        /// repositories just below also use DomainFactory, while the restaurant and venue variants
        /// after them use GarvetraDomainFactory.
        /// </summary>
        protected readonly IAdvanceChargeLogRepository _AdvanceChargeLogRepository = DomainFactory.Default.CreateDomain<IAdvanceChargeLogRepository>();
        /// <summary>
        /// This field and _WxCardTicketRepository share an interface and a factory, but each is
        /// filled by its own CreateDomain call. Methods may read either name, so when changing how
        /// one is created, check the other as well.
        /// </summary>
        protected readonly IWxCardTicketRepository _wx_card_ticketRepository = DomainFactory.Default.CreateDomain<IWxCardTicketRepository>();
        protected readonly IOrderLogRepository _OrderLogRepository = DomainFactory.Default.CreateDomain<IOrderLogRepository>();
        protected readonly IOrderDetailRepository _OrderDetailRepository = DomainFactory.Default.CreateDomain<IOrderDetailRepository>();
        /// <summary>
        /// The restaurant order log and detail repositories use GarvetraDomainFactory, unlike the
        /// general order log and detail repositories above, which use DomainFactory.
        /// </summary>
        protected readonly IRestaurantOrderLogRepository _RestaurantOrderLogRepository = GarvetraDomainFactory.Default.CreateDomain<IRestaurantOrderLogRepository>();
        protected readonly IRestaurantOrderDetailRepository _RestaurantOrderDetailRepository = GarvetraDomainFactory.Default.CreateDomain<IRestaurantOrderDetailRepository>();
        protected readonly IOrderVenueDetailRepository _OrderVenueDetailRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderVenueDetailRepository>();
        protected readonly IConponInfoRepository _ConponInfoRepository = DomainFactory.Default.CreateDomain<IConponInfoRepository>();
        /// <summary>
        /// Typed as IGoodsInfoRepository but created by DomainFactory. _GoodsInfoRepository instead
        /// comes from GarvetraDomainFactory. Keep the factory as it is when touching either field.
        /// </summary>
        protected readonly IGoodsInfoRepository _GoodsCountComboInfoRepository = DomainFactory.Default.CreateDomain<IGoodsInfoRepository>();
        /// <summary>
        /// Coupon use and send logs come from DomainFactory, like _ConponInfoRepository. The order
        /// payment and activity repositories below switch to GarvetraDomainFactory.
        /// </summary>
        protected readonly IConponUseLogRepository _ConponUseLogRepository = DomainFactory.Default.CreateDomain<IConponUseLogRepository>();
        protected readonly IConponSendLogRepository _ConponSendLogRepository = DomainFactory.Default.CreateDomain<IConponSendLogRepository>();
        protected readonly IStaffCommissionLogRepository _StaffCommissionLogRepository = DomainFactory.Default.CreateDomain<IStaffCommissionLogRepository>();
        protected readonly IOrderPaymentRepository _OrderPaymentRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderPaymentRepository>();
        protected readonly IActivityRepository _ActivityRepository = GarvetraDomainFactory.Default.CreateDomain<IActivityRepository>();
        protected readonly IActivityLogRepository _ActivityLogRepository = GarvetraDomainFactory.Default.CreateDomain<IActivityLogRepository>();
        protected readonly IPointLogRepository _PointLogRepository = GarvetraDomainFactory.Default.CreateDomain<IPointLogRepository>();
        /// <summary>
        /// In this run of log repositories, only the member delay log and the order temp account
        /// log use DomainFactory. Withdrawal orders and money logs use GarvetraDomainFactory.
        /// </summary>
        protected readonly IMemberDelayLogRepository _MemberDelayLogRepository = DomainFactory.Default.CreateDomain<IMemberDelayLogRepository>();
        protected readonly IWithdrawalOrderRepository _WithdrawalOrderRepository = GarvetraDomainFactory.Default.CreateDomain<IWithdrawalOrderRepository>();
        protected readonly IMoneyLogRepository _MoneyLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMoneyLogRepository>();
        protected readonly IOrderTempAccountLogRepository _OrderTempAccountLogRepository = DomainFactory.Default.CreateDomain<IOrderTempAccountLogRepository>();

        /// <summary>
        /// Member data is split across both factories. The account, level and level-upgrade
        /// repositories use GarvetraDomainFactory, while cards, WeChat members, count cards and
        /// count change logs use DomainFactory.
        /// </summary>
        protected readonly IMemberAccountRepository _MemberAccountRepository = GarvetraDomainFactory.Default.CreateDomain<IMemberAccountRepository>();
        protected readonly IMemCardRepository _MemCardRepository = DomainFactory.Default.CreateDomain<IMemCardRepository>();
        protected readonly IWxMemberRepository _WxMemberRepository = DomainFactory.Default.CreateDomain<IWxMemberRepository>();
        protected readonly IMemberCountCardRepository _MemberCountCardRepository = DomainFactory.Default.CreateDomain<IMemberCountCardRepository>();
        protected readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository = DomainFactory.Default.CreateDomain<IMemberCountChangeLogRepository>();
        protected readonly IMemberLevelRepository _MemberLevelRepository = GarvetraDomainFactory.Default.CreateDomain<IMemberLevelRepository>();
        protected readonly IMemberLevelUpgradeRepository _MemberLevelUpgradeRepository = GarvetraDomainFactory.Default.CreateDomain<IMemberLevelUpgradeRepository>();

        /// <summary>
        /// This field is the second IWxCardTicketRepository field, alongside
        /// _wx_card_ticketRepository. Both are built the same way, yet they remain two separate
        /// fields.
        /// </summary>
        protected readonly IWxCardTicketRepository _WxCardTicketRepository = DomainFactory.Default.CreateDomain<IWxCardTicketRepository>();
        protected readonly IWxCardTicketUseLogRepository _WxCardTicketUseLogRepository = DomainFactory.Default.CreateDomain<IWxCardTicketUseLogRepository>();

        /// <summary>
        /// Created by GarvetraDomainFactory, unlike _GoodsCountComboInfoRepository, which has the
        /// same interface.
        /// </summary>
        protected readonly IGoodsInfoRepository _GoodsInfoRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsInfoRepository>();
        /// <summary>
        /// The goods class, stock, stock change log and combo repositories all use
        /// GarvetraDomainFactory, matching _GoodsInfoRepository just above.
        /// </summary>
        protected readonly IGoodsClassRepository _GoodsClassRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsClassRepository>();
        protected readonly IGoodsStockRepository _GoodsStockRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsStockRepository>();
        protected readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsStockChangeLogRepository>();
        protected readonly IComboInfoRepository _ComboInfoRepository = GarvetraDomainFactory.Default.CreateDomain<IComboInfoRepository>();
        protected readonly IComboDetailRepository _ComboDetailRepository = GarvetraDomainFactory.Default.CreateDomain<IComboDetailRepository>();
        /// <summary>
        /// Both wx_mall repositories, for receiving way and consignee address, use DomainFactory.
        /// The venue and goods-spec repositories that follow use GarvetraDomainFactory.
        /// </summary>
        protected readonly IWxMallOrderReceivingWayRepository _wx_mall_order_receiving_wayRepository = DomainFactory.Default.CreateDomain<IWxMallOrderReceivingWayRepository>();
        protected readonly IWxMallConsigneeAddressRepository _wx_mall_consignee_addressRepository = DomainFactory.Default.CreateDomain<IWxMallConsigneeAddressRepository>();
        protected readonly IVenueInfoRepository _VenueInfoRepository = GarvetraDomainFactory.Default.CreateDomain<IVenueInfoRepository>();
        protected readonly IVenueTimeRuleRepository _VenueTimeRuleRepository = GarvetraDomainFactory.Default.CreateDomain<IVenueTimeRuleRepository>();
        protected readonly IGoodsSpecsRepository _GoodsSpecsRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsSpecsRepository>();
        protected readonly IMPShoppingCartRepository _MPShoppingCartRepository = GarvetraDomainFactory.Default.CreateDomain<IMPShoppingCartRepository>();

        /// <summary>
        /// All three group-buying repositories (log, setting and group log) use
        /// GarvetraDomainFactory.
        /// </summary>
        protected readonly IMpGroupBuyingLogRepository _MpGroupBuyingLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMpGroupBuyingLogRepository>();
        protected readonly IMpGroupBuyingSettingRepository _MpGroupBuyingSettingRepository = GarvetraDomainFactory.Default.CreateDomain<IMpGroupBuyingSettingRepository>();
        protected readonly IMpGroupBuyingGroupLogRepository _MpGroupBuyingGroupLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMpGroupBuyingGroupLogRepository>();

        protected readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository = GarvetraDomainFactory.Default.CreateDomain<IMPMallShelvesGoodsRepository>();
        /// <summary>
        /// MP delivery info and the MP receiving way use DomainFactory, even though the MP
        /// shelves-goods repository just above uses GarvetraDomainFactory.
        /// </summary>
        protected readonly IMPDeliveryInfoRepository _MPDeliveryInfoRepository = DomainFactory.Default.CreateDomain<IMPDeliveryInfoRepository>();
        protected readonly IMPMallOrderReceivingWayRepository _MPMallOrderReceivingWayRepository = DomainFactory.Default.CreateDomain<IMPMallOrderReceivingWayRepository>();

        /// <summary>
        /// The MP consignee address repository uses GarvetraDomainFactory, unlike the wx_mall
        /// consignee address repository, which uses DomainFactory.
        /// </summary>
        protected readonly IMPConsigneeAddressRepository _MPConsigneeAddressRepository = GarvetraDomainFactory.Default.CreateDomain<IMPConsigneeAddressRepository>();

        /// <summary>
        /// Both member-tag repositories, marketing tags and member tags, use DomainFactory.
        /// </summary>
        protected readonly IMarketingMemTagRepository _MarketingMemTagRepository = DomainFactory.Default.CreateDomain<IMarketingMemTagRepository>();
        protected readonly IMemberTagRepository _MemberTagRepository = DomainFactory.Default.CreateDomain<IMemberTagRepository>();

        protected readonly IMasterRepository _MasterRepository = GarvetraDomainFactory.Default.CreateDomain<IMasterRepository>();

        /// <summary>
        /// The marketing game and game member-count repositories use DomainFactory. Later marketing
        /// repositories, such as reminders and gift cards, use GarvetraDomainFactory.
        /// </summary>
        protected readonly IMarketingGameRepository _MarketingGameRepository = DomainFactory.Default.CreateDomain<IMarketingGameRepository>();
        protected readonly IMarketingGameMemNumRepository _MarketingGameMemNumRepository = DomainFactory.Default.CreateDomain<IMarketingGameMemNumRepository>();

        /// <summary>
        /// The oils goods and oils order detail repositories use DomainFactory, as do the oils
        /// discount repositories further down.
        /// </summary>
        protected readonly IOilsGoodsRepository _OilsGoodsRepository = DomainFactory.Default.CreateDomain<IOilsGoodsRepository>();
        protected readonly IOilsOrderDetailRepository _OilsOrderDetailRepository = DomainFactory.Default.CreateDomain<IOilsOrderDetailRepository>();


        /// <summary>
        /// The venue combo, venue time and venue setting repositories use GarvetraDomainFactory,
        /// like the venue info and time-rule repositories above.
        /// </summary>
        protected readonly IVenueComboRepository _VenueComboRepository = GarvetraDomainFactory.Default.CreateDomain<IVenueComboRepository>();

        protected readonly IOrderVenueTimeRepository _OrderVenueTimeRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderVenueTimeRepository>();
        protected readonly IVenueSettingRepository _VenueSettingRepository = GarvetraDomainFactory.Default.CreateDomain<IVenueSettingRepository>();

        /// <summary>
        /// This helper is bound to the read-only store connection key. Use it only for queries;
        /// inserts and updates must go through _GarvetraDapperWriteHelper.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper = new GarvetraDapperHelper(GarvetraDbKeys.StoresMysqlConnReadOnly);
        /// <summary>
        /// The two store helpers have the same type and differ only in the connection key passed to
        /// the constructor. Which store database a statement reaches depends on which of the two
        /// fields it runs through.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper = new GarvetraDapperHelper(GarvetraDbKeys.StoresMysqlConn);

        /// <summary>
        /// This is one of two IOrderTempRepository fields, the other being _OrderTempRepository.
        /// Each is filled by its own GarvetraDomainFactory call, so code in this class may use
        /// either name.
        /// </summary>
        protected readonly IOrderTempRepository _IOrderTempRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderTempRepository>();

        /// <summary>
        /// 订单任务队列
        /// </summary>
        protected readonly IOrderTaskQueueRepository _IOrderTaskQueueRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderTaskQueueRepository>();
        /// <summary>
        /// Recharge count details come from DomainFactory, while recharge count orders come from
        /// GarvetraDomainFactory.
        /// </summary>
        protected readonly IRechargeCountDetailRepository _RechargeCountDetailRepository = DomainFactory.Default.CreateDomain<IRechargeCountDetailRepository>();

        protected readonly IOilsDiscountSpecruleRepository _OilsDiscountSpecruleRepository = DomainFactory.Default.CreateDomain<IOilsDiscountSpecruleRepository>();

        protected readonly IOilsDiscountRepository _OilsDiscountRepository = DomainFactory.Default.CreateDomain<IOilsDiscountRepository>();

        /// <summary>
        /// All three daughter-card repositories (member daughter card, order log and order detail)
        /// use DomainFactory.
        /// </summary>
        protected readonly IMemberDaughterCardRepository _MemberDaughterCardRepository = DomainFactory.Default.CreateDomain<IMemberDaughterCardRepository>();

        protected readonly IOrderDaughterCardLogRepository _OrderDaughterCardLogRepository = DomainFactory.Default.CreateDomain<IOrderDaughterCardLogRepository>();

        protected readonly IOrderDaughterCardDetailRepository _OrderDaughterCardDetailRepository = DomainFactory.Default.CreateDomain<IOrderDaughterCardDetailRepository>();

        /// <summary>
        /// This has the same interface and factory as _IOrderTempRepository but is a separate field
        /// with its own CreateDomain call.
        /// </summary>
        protected readonly IOrderTempRepository _OrderTempRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderTempRepository>();


        /// <summary>
        /// The room info and room region repositories both use GarvetraDomainFactory.
        /// </summary>
        protected readonly IRoomInfoRepository _RoomInfoRepository = GarvetraDomainFactory.Default.CreateDomain<IRoomInfoRepository>();
        protected readonly IRoomRegionRepository _RoomRegionRepository = GarvetraDomainFactory.Default.CreateDomain<IRoomRegionRepository>();

        protected readonly IActivityRewardLogRepository _ActivityRewardLogRepository = GarvetraDomainFactory.Default.CreateDomain<IActivityRewardLogRepository>();


        /// <summary>
        /// The marketing remind reward log and marketing remind repositories both use
        /// GarvetraDomainFactory.
        /// </summary>
        protected readonly IMarketingRemindRewardLogRepository _MarketingRemindRewardLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMarketingRemindRewardLogRepository>();


        protected readonly IMarketingRemindRepository _MarketingRemindRepository = GarvetraDomainFactory.Default.CreateDomain<IMarketingRemindRepository>();



        /// <summary>
        /// The goods time-billing group uses GarvetraDomainFactory throughout. That group covers
        /// order goods time details, their price periods and goods time rules.
        /// </summary>
        protected readonly IOrderGoodsTimeDetailRepository _OrderGoodsTimeDetailRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderGoodsTimeDetailRepository>();

        protected readonly IOrderGoodsTimePriceTimeRepository _OrderGoodsTimePriceTimeRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderGoodsTimePriceTimeRepository>();

        protected readonly IGoodsTimeRuleRepository _GoodsTimeRuleRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsTimeRuleRepository>();

        /// <summary>
        /// The goods giveaway log uses GarvetraDomainFactory, as does the order detail flavor
        /// repository that follows.
        /// </summary>
        protected readonly IGoodsGiveawayLogRepository _GoodsGiveawayLogRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsGiveawayLogRepository>();
        /// <summary>
        /// 订单商品加料表
        /// </summary>
        protected readonly IOrderDetailGoodsFlavorRepository _OrderDetailGoodsFlavorRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderDetailGoodsFlavorRepository>();

        protected readonly IRestaurantEquipmentRepository _RestaurantEquipmentRepository = GarvetraDomainFactory.Default.CreateDomain<IRestaurantEquipmentRepository>();

        /// <summary>
        /// The gift card, gift card log and write-off freight log repositories all use
        /// GarvetraDomainFactory.
        /// </summary>
        protected readonly IMarketingGiftcardRepository _MarketingGiftcardRepository = GarvetraDomainFactory.Default.CreateDomain<IMarketingGiftcardRepository>();
        protected readonly IMarketingGiftcardLogRepository _MarketingGiftcardLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMarketingGiftcardLogRepository>();
        protected readonly IMarketingGiftCardWriteOffFreightLogRepository _MarketingGiftCardWriteOffFreightLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMarketingGiftCardWriteOffFreightLogRepository>();

        /// <summary>
        /// From here to the end of the region, every repository uses GarvetraDomainFactory.
        /// </summary>
        protected readonly IGoodsShopSettingRepository _GoodsShopSettingRepository = GarvetraDomainFactory.Default.CreateDomain<IGoodsShopSettingRepository>();
        /// <summary>
        /// 消费者详情
        /// </summary>
        protected readonly IConsumerDetailRepository _ConsumerDetailRepository = GarvetraDomainFactory.Default.CreateDomain<IConsumerDetailRepository>();

        /// <summary>
        /// 总部财务结算
        /// </summary>
        protected readonly IHeadquartersFinancialSettlementRepository _HeadquartersFinancialSettlementRepository = GarvetraDomainFactory.Default.CreateDomain<IHeadquartersFinancialSettlementRepository>();

        /// <summary>
        /// 门店充值订单 TopUpOrder
        /// </summary>
        protected readonly ITopUpOrderRepository _TopUpOrderRepository = GarvetraDomainFactory.Default.CreateDomain<ITopUpOrderRepository>();

        /// <summary>
        /// The member balance change record repository uses GarvetraDomainFactory. It sits beside
        /// the top-up order repository above but is a separate field.
        /// </summary>
        protected readonly IMemberBalanceChangesrecordRepository _MemberBalanceChangesrecordRepository = GarvetraDomainFactory.Default.CreateDomain<IMemberBalanceChangesrecordRepository>();


        /// <summary>
        /// Recharge count orders use GarvetraDomainFactory, unlike _RechargeCountDetailRepository,
        /// which uses DomainFactory.
        /// </summary>
        protected readonly IRechargeCountOrderRepository _RechargeCountOrderRepository = GarvetraDomainFactory.Default.CreateDomain<IRechargeCountOrderRepository>();

        protected readonly ISellingCardOrderRepository _SellingCardOrderRepository = GarvetraDomainFactory.Default.CreateDomain<ISellingCardOrderRepository>();

        protected readonly IRestaurantBackKitchenPrintLogRepository _RestaurantBackKitchenPrintLogRepository = GarvetraDomainFactory.Default.CreateDomain<IRestaurantBackKitchenPrintLogRepository>();

        /// <summary>
        /// This helper is built with the parameterless constructor, so its connection is whatever
        /// ServerDapperHelper chooses by default. Among the server helpers, only
        /// _ServerWriteDapperHelper passes a key explicitly.
        /// </summary>
        protected readonly ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper();

        /// <summary>
        /// This server helper passes SharedServerConfigKeys.DefaultMysqlDbKey explicitly, which
        /// makes it the one server helper here whose connection key is named in this class.
        /// </summary>
        protected readonly ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(SharedServerConfigKeys.DefaultMysqlDbKey);

        /// <summary>
        /// This helper is built exactly like _ServerDapperHelper, with no arguments, yet it is a
        /// separate instance held under its own field name.
        /// </summary>
        protected readonly ServerDapperHelper _ServerSubjectDapperHelper = new ServerDapperHelper();

        /// <summary>The pending online-payment orders' database (TodoOrderWriteConnStr), set by the constructor.</summary>
        protected readonly ServerDapperHelper _ServerReadDapperHelper;

        /// <summary>
        /// The order commission log, member config, restaurant upload log and self-pay repositories
        /// all use GarvetraDomainFactory.
        /// </summary>
        protected readonly IOrderCommissionLogRepository _OrderCommissionLogRepository = GarvetraDomainFactory.Default.CreateDomain<IOrderCommissionLogRepository>();

        protected readonly ISysMemberConfigRepository _SysMemberConfigRepository = GarvetraDomainFactory.Default.CreateDomain<ISysMemberConfigRepository>();

        protected readonly IRestaurantOrderUploadLogRepository _RestaurantOrderUploadLogRepository = GarvetraDomainFactory.Default.CreateDomain<IRestaurantOrderUploadLogRepository>();

        protected readonly ISelfPayRepository _SelfPayRepository = GarvetraDomainFactory.Default.CreateDomain<ISelfPayRepository>();

        /// <summary>
        /// 消费打印记录
        /// </summary>
        protected readonly IMpConsumePrintLogRepository _MpConsumePrintLogRepository = GarvetraDomainFactory.Default.CreateDomain<IMpConsumePrintLogRepository>();


        #endregion


        /// <summary>
        /// Declared after the field region closes, but initialized the same way as the repositories
        /// inside it: once per instance, during construction.
        /// </summary>
        protected readonly IClockStopRecordLogRepository _ClockStopRecordLogRepository = GarvetraDomainFactory.Default.CreateDomain<IClockStopRecordLogRepository>();
        
        /// <summary>
        /// 系统参数
        /// </summary>
        public SysArgumentsDto SysArguments => _SysArguments;
        
        /// <summary>
        /// 推荐人设置
        /// </summary>
        public RefererSetupOutputDto RefererSetup => _RefererSetup;
        
        /// <summary>
        /// 打印模板
        /// </summary>
        public ShopPrintTemplateOutputDto PrintTemplate => _PrintTemplate;
    }
}

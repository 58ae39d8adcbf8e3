/*
 * Builds the business service for one company's work context and gives it three kinds of data
 * access. The first is a set of Entity Framework repositories that all sit on the unit of work's
 * write and read contexts. The second is cached lookups fetched once at construction: the system
 * arguments, the referrer setup and the shop's print templates. The third is Dapper helpers, with
 * separate read and write helpers for the company database and for the shared management database.
 * Partial files such as CheckOrderTemp then use these fields directly, so the assignments below
 * must run before any method call.
 */
using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Data;
using Luck.Server.Application;
using Luck.Weixin.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Common.Utility;
using Luck.Server.DTO;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Pay;
using System.Transactions;
using Luck.Utils;
using NPOI.SS.Util;
using Luck.Garvetra.SMS;
using Luck.Weixin.DTO;
using Luck.Garvetra.Domain.Repository.Restaurant;
using Luck.Garvetra.Application.Goods;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// The base constructor runs first and sets up _UnitOfWork, which every repository below
        /// depends on. All repositories and helpers are built eagerly here, so each new
        /// BusinessService pays for the full set even if a call touches only one or two.
        /// </summary>
        public BusinessService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Every repository gets both the write context and the read context from the same unit
            // of work. Writes made through different repositories in one request therefore go
            // through one shared context and are saved together. Giving a repository its own
            // context would take its changes out of that shared save.
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // CheckOrderTemp looks up a coupon's definition here by its id and CompID. It reads
            // Category, where vouchers are never many-times and keep their Quota, and
            // IsAllowManyTimesUse, where non-zero allows partial use of a non-voucher coupon.
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponUseLogRepository = new ConponUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // CheckOrderTemp reads a sent coupon here only while IsTransferred is 0 and refuses it
            // when State is 1. A single-use coupon goes to State 1; a many-times coupon goes to
            // State 2 and stays usable. For example, a many-times coupon with Quota 50 used for 20
            // ends with State 2 and Quota 30, and a second use for 40 is refused. Rows are updated
            // through this repository, not saved, so they commit with the rest of the unit of
            // work.
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffCommissionLogRepository = new StaffCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The payment rows use the same PaymentCode values CheckOrderTemp reads from a temp
            // order's bill. Those are the online codes in OnlinePaymentCodes and the account codes
            // 002, 003, 006, 007, 008 and 011.
            _OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityRepository = new ActivityRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityLogRepository = new ActivityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberDelayLogRepository = new MemberDelayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WithdrawalOrderRepository = new WithdrawalOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // CheckOrderTemp builds OrderTempAccountLog rows but hands them back in its result
            // data under OrderTempAccountLogList rather than adding them through this repository.
            _OrderTempAccountLogRepository = new OrderTempAccountLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // CheckOrderTemp fetches a member's account here by CompID and MemID, lowers the
            // balances in memory and calls Update. Because the context is shared, the lowered
            // balances and the coupon changes above are written in the same save of the unit of
            // work. If that save never happens, neither is stored.
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // A member card's State follows BillStateEnum, where 0 means in use.
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMemberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelUpgradeRepository = new MemberLevelUpgradeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This is the first of two WxCardTicketRepository instances; the second is
            // _wx_card_ticketRepository further down.
            _WxCardTicketRepository = new WxCardTicketRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCardTicketUseLogRepository = new WxCardTicketUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountCardRepository = new MemberCountCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountChangeLogRepository = new MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This is the first of two GoodsInfoRepository instances; the second is
            // _GoodsCountComboInfoRepository.
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ComboInfoRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ComboDetailRepository = new ComboDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The wx mall receiving-way and consignee-address repositories are separate types from
            // the MP versions assigned further down, but they use the same two contexts.
            _wx_mall_order_receiving_wayRepository = new WxMallOrderReceivingWayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_mall_consignee_addressRepository = new WxMallConsigneeAddressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueInfoRepository = new VenueInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueTimeRuleRepository = new VenueTimeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderVenueDetailRepository = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The restaurant order log and its details get their own repositories, separate from
            // _OrderLogRepository and _OrderDetailRepository.
            _RestaurantOrderLogRepository = new RestaurantOrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantOrderDetailRepository = new RestaurantOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This is another instance of the same repository type assigned at
            // _WxCardTicketRepository. Both wrap the same pair of contexts, so entities tracked
            // through one are visible through the other.
            _wx_card_ticketRepository = new WxCardTicketRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationOrderRepository = new ReservationOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Advance-charge log rows carry a Status whose values 0 to 3 are named by both
            // AdvanceChargeStatus and AdvanceChargeStatusEnum. Value 2 is Revoke in the first enum
            // and Cancel in the second.
            _AdvanceChargeLogRepository = new AdvanceChargeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationItemRepository = new ReservationItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationTechnicianRepository = new ReservationTechnicianRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffInfoRepository = new StaffInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPShoppingCartRepository = new MPShoppingCartRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingLogRepository = new MpGroupBuyingLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingSettingRepository = new MpGroupBuyingSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingGroupLogRepository = new MpGroupBuyingGroupLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPDeliveryInfoRepository = new MPDeliveryInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // These are the mini-program counterparts of the wx mall repositories created at
            // _wx_mall_order_receiving_wayRepository.
            _MPMallOrderReceivingWayRepository = new MPMallOrderReceivingWayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPConsigneeAddressRepository = new MPConsigneeAddressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingMemTagRepository = new MarketingMemTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberTagRepository = new MemberTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The type is written with its full namespace, so this field gets the Garvetra domain
            // MasterRepository whatever the other using directives bring in.
            _MasterRepository = new Luck.Garvetra.Domain.Repository.MasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameRepository = new MarketingGameRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameMemNumRepository = new MarketingGameMemNumRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The same repository type is created again for _OrderTempRepository. Both fields
            // share the unit of work's contexts, so either can be used for the same rows.
            _IOrderTempRepository = new OrderTempRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IOrderTaskQueueRepository = new OrderTaskQueueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsGoodsRepository = new OilsGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsOrderDetailRepository = new OilsOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueComboRepository = new VenueComboRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderVenueTimeRepository = new OrderVenueTimeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueSettingRepository = new VenueSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RechargeCountDetailRepository = new RechargeCountDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsDiscountSpecruleRepository = new OilsDiscountSpecruleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsDiscountRepository = new OilsDiscountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberDaughterCardRepository = new MemberDaughterCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDaughterCardLogRepository = new OrderDaughterCardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDaughterCardDetailRepository = new OrderDaughterCardDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderCommissionLogRepository = new OrderCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This instance is separate from _IOrderTempRepository but shares the same contexts. A
            // temp order added through either one is saved by the same unit of work save.
            _OrderTempRepository = new OrderTempRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RoomInfoRepository = new RoomInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RoomRegionRepository = new RoomRegionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityRewardLogRepository = new ActivityRewardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingRemindRewardLogRepository = new MarketingRemindRewardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingRemindRepository = new MarketingRemindRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderGoodsTimeDetailRepository = new OrderGoodsTimeDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderGoodsTimePriceTimeRepository = new OrderGoodsTimePriceTimeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsTimeRuleRepository = new GoodsTimeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsGiveawayLogRepository = new GoodsGiveawayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDetailGoodsFlavorRepository = new OrderDetailGoodsFlavorRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantEquipmentRepository = new RestaurantEquipmentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardRepository = new MarketingGiftcardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardLogRepository = new MarketingGiftcardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardWriteOffFreightLogRepository = new MarketingGiftCardWriteOffFreightLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsShopSettingRepository = new GoodsShopSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConsumerDetailRepository = new ConsumerDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _HeadquartersFinancialSettlementRepository = new HeadquartersFinancialSettlementRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // In CheckOrderTemp, a bill with a TopupId deducts nothing from the member's accounts,
            // and the shop it reports as topupShopID comes from the bill's Order.ShopID. When that
            // is missing, the work context's shop is used.
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberBalanceChangesrecordRepository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RechargeCountOrderRepository = new RechargeCountOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // A card sale order for a card its member activated has the OrderType named by
            // BillInOutTypeEnum.VIP卡激活, which is OrderTypeEnum.SellingCard.
            _SellingCardOrderRepository = new SellingCardOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This is the last repository on the shared contexts before the cached settings are
            // loaded. The setting services after it each take the same work context, so they read
            // the same company and shop.
            _RestaurantBackKitchenPrintLogRepository = new RestaurantBackKitchenPrintLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            //获取系统参数
            _SysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            //获取推荐人设置
            _RefererSetup = new SysRefererConfigService(_WorkContext).FindByCompID();
            //门店打印模板缓存
            _PrintTemplate = new ShopPrintTemplateService(_WorkContext).GetByShopID();
            // Dapper queries through this helper use the work context's read-log connection
            // string, not the main connection string. They run outside the Entity Framework
            // contexts, so they do not see changes still pending in the unit of work and are not
            // part of its save.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadLogConnectString);
            // This is the Dapper helper for writes, on the work context's main connection string.
            // Its statements run on their own connection rather than through _UnitOfWork.Context.
            // They only share a transaction with the Entity Framework save if an ambient
            // System.Transactions scope encloses both.
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
            // This repository is created after the Dapper helpers, but it depends only on the unit
            // of work's contexts, so its place in the sequence does not matter.
            _SysMemberConfigRepository = new SysMemberConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The Server helpers use fixed connection strings from DBConnectionStrings, not
            // strings from the work context. Every company's service therefore reaches the same
            // shared management database through them.
            _ServerDapperHelper = new ServerDapperHelper(Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            // Reads of the management database go through _ServerDapperHelper's read string and
            // writes through this helper's string. If the two strings point at different servers,
            // a row written here may not yet be visible through the read helper.
            _ServerWriteDapperHelper = new ServerDapperHelper(Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
            // The clock-stop and restaurant upload log repositories join the shared contexts like
            // the others, so their rows are saved with the order changes of the same request.
            _ClockStopRecordLogRepository = new ClockStopRecordLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantOrderUploadLogRepository = new RestaurantOrderUploadLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This field holds a GoodsInfoRepository on the shared contexts, the same type as
            // _GoodsInfoRepository.
            _GoodsCountComboInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The self-pay repository uses the shared contexts too. The helper assigned after it
            // is the only helper whose connection string comes from the configuration file rather
            // than from the work context or DBConnectionStrings.
            _SelfPayRepository = new SelfPayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The connection string is looked up by name in the application configuration file. If
            // no entry with that name exists, the indexer returns null and reading
            // ConnectionString throws a NullReferenceException. Because this runs inside the
            // constructor, the whole service then fails to build.
            _ServerReadDapperHelper = new ServerDapperHelper(Common.Core.DatabaseType.MySql, System.Configuration.ConfigurationManager.ConnectionStrings["TodoOrderWriteConnStr"].ConnectionString);

        }


    }
}

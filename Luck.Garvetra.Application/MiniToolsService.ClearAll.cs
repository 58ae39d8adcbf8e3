/*
 * Resets one company to a freshly initialized state. First it deletes the company's rows from a
 * long series of CompID-keyed tables. Then it recreates the main shop, admin account, settings,
 * bill rules, supplier, staff class, SMS templates, member levels and goods classes, and commits
 * through _UnitOfWork. Three inputs steer the path: the agent's StoreManagement flag (rebuild or
 * keep the shop and Master rows), log.MainCloumns (wipe and reseed everything or only selected
 * member and goods groups) and log.Id (whether the current task-log row survives). Several
 * recreated rows reuse Ids derived from the company id, so they rely on the deletes that run
 * first. Only after a successful commit are Wx data initialized, an action log written and caches
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Data;
using Luck.Garvetra.Application;
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Common.Extensions;
using Luck.Weixin.Application;

using Newtonsoft.Json;
using System.Data;
using Luck.Garvetra.DTO;
using Luck.Server.DTO;
using Luck.Common.Redis;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using System.Data.Entity;

namespace Luck.Garvetra.Application
{
    public partial class MiniToolsService : ServiceBase
    {
        /// <summary>
        /// item supplies the company id plus the contact, address, SMS and expiry data copied into
        /// the defaults. A non-blank shopId or massterId fixes the Id of the rebuilt main shop or
        /// admin instead of a generated one. A null log means a full reset. A log with an empty
        /// MainCloumns also resets fully, and when that log has a non-blank Id its row is kept and
        /// stamped at the end.
        /// </summary>
        public ToResultJson ClearAll(CompInfo item, DoTaskLog log = null, string shopId = null, string massterId = null)
        {
            // Only its status field is used: it receives the commit outcome and is tested right
            // after; the method returns new ToResultJson instances rather than this one.
            var result = new ToResultJson();
            ///清空下面的店铺
            var wxOpenConfigEntity = WxCommService.GetWxOpenConfig(item.AgentTag);//关联微信端小程序使用微信进销存状态
            // Falls back to 0 when no config exists for item.AgentTag or StoreManagement is null.
            // At 0 this method owns the shop and Master rows, deleting and recreating them. Any
            // other value keeps those rows and later only updates the existing main shop and admin
            // account.
            var isStoreManagement = wxOpenConfigEntity?.StoreManagement ?? 0;
            #region 清空报表信息
            // Daily statistics go first; every Delete in this method gets a predicate matching the
            // company's CompID, so no other company's rows are targeted.
            _DailyGoodsSalesStatisticsRepository.Delete(m => m.CompID == item.ID);      //商品销量日统计表
            _DailyGoodsStockStatisticsRepository.Delete(m => m.CompID == item.ID);      //每日进销存统计表
            _DailyStatementStatisticsRepository.Delete(m => m.CompID == item.ID);      //每日营业状统计表
            _DaliyStaffCommissionStatisticsRepository.Delete(m => m.CompID == item.ID);      //员工提成日统计表
            #endregion 清空报表信息

            #region 清空商城小程序相关的信息
            // Mall mini-program data: addresses, delivery, group buying, home page setup, shelves,
            // notices, cart and sign-in records. Of these, only the delivery rule setting is
            // recreated, and only on the full-reset path.
            _MPConsigneeAddressRepository.Delete(m => m.CompID == item.ID);      //商城微信小程序用户配送收货地址
            _MpDelayDeliveryLogRepository.Delete(m => m.CompID == item.ID);      //微店订单延长收货记录表
            _MPDeliveryInfoRepository.Delete(m => m.CompID == item.ID);      //获取小程序微商城配送记录信息API
            _MPDeliveryRuleSettingRepository.Delete(m => m.CompID == item.ID);      //微店配送方式设置表
            _MPEvaluateLogRepository.Delete(m => m.CompID == item.ID);      //商城微信小程序订单商品评价日志
            _MPFreightRulesTemplateRepository.Delete(m => m.CompID == item.ID);      //商城小程序运费规则表
            _MpGroupBuyingGroupLogRepository.Delete(m => m.CompID == item.ID);      //小程序拼团分团、开团记录
            _MpGroupBuyingLogRepository.Delete(m => m.CompID == item.ID);      //小程序拼团商品详情
            _MpGroupBuyingSettingRepository.Delete(m => m.CompID == item.ID);      //小程序拼团活动设置
            _MpHomeSettingGoodRepository.Delete(m => m.CompID == item.ID);      //微商城小程序首页商品配置表
            _MpHomeSettingGroupRepository.Delete(m => m.CompID == item.ID);      //微商城小程序首页商品表
            _MpHomeSettingNoticeRepository.Delete(m => m.CompID == item.ID);      //微商城小程序首页公告表
            _MpHomeSettingRechargeRepository.Delete(m => m.CompID == item.ID);      //微商城小程序首页储值配置
            _MpHomeSettingRepository.Delete(m => m.CompID == item.ID);      //微商城小程序首页模块管理
            _MPMallOrderReceivingWayRepository.Delete(m => m.CompID == item.ID);      //微店订单接单方式设置表
            _MpMallOrderSettingRepository.Delete(m => m.CompID == item.ID);      //微商城小程序订单设置
            _MPMallShelvesGoodsInfoRepository.Delete(m => m.CompID == item.ID);      //微店陈列商品明细表
            _MPMallShelvesGoodsRepository.Delete(m => m.CompID == item.ID);      //微店陈列商品表
            _MpNoticeRepository.Delete(m => m.CompID == item.ID);      //商城微信小程序公告表
            _MpOrderNoticeRepository.Delete(m => m.CompID == item.ID);      //微店订单服务通知消息
            _MpPrintSettingRepository.Delete(m => m.CompID == item.ID);      //商城小程序打印设置表
            _MPShoppingCartRepository.Delete(m => m.CompID == item.ID);      //商城小程序购物车表
            _MpSignContinuityLogRepository.Delete(m => m.CompID == item.ID);      //微商城连续签到记录表
            _MpSignLogConponRepository.Delete(m => m.CompID == item.ID);      //微商城小程序签到生成优惠券领取日志表
            _MpSignLogRepository.Delete(m => m.CompID == item.ID);      //商城微信小程序会员签到日志表
            _MpSignRuleRepository.Delete(m => m.CompID == item.ID);      //商城微信小程序签到规则
            #endregion 清空商城小程序相关的信息

            #region 清空营销类资料
            // SysBillRule rows are deleted whatever the inputs because eleven fresh rules are
            // always created further down; the same holds for SMS templates, suppliers, staff
            // classes and shift statistics deleted later in this region.
            _SysBillRuleRepository.Delete(m => m.CompID == item.ID);      //单据规则设置 
            _SysRefererConfigRepository.Delete(m => m.CompID == item.ID);      //店铺推荐关系设置 
            _ActivityLogRepository.Delete(m => m.CompID == item.ID);      //参与活动记录
            _CashierAdvertRepository.Delete(m => m.CompID == item.ID);      //小票广告信息
            _CashierSettingRepository.Delete(m => m.CompID == item.ID);      //当前小票设置信息 
            _ComboInfoRepository.Delete(m => m.CompID == item.ID);      //买赠组合活动设置表
            _ComboDetailRepository.Delete(m => m.CompID == item.ID);//买赠组合商品详情表
            _ConponInfoRepository.Delete(m => m.CompID == item.ID);      //代金券设置信息
            _ConponSendLogRepository.Delete(m => m.CompID == item.ID);      //代金券发放消费记录表
            _ConponUseLogRepository.Delete(m => m.CompID == item.ID);      //代金券消费使用记录表
            _CountComboInfoRepository.Delete(x => x.CompID == item.ID);      //特价组合活动设置
            _CountComboDetailRepository.Delete(x => x.CompID == item.ID);      //特价组合商品详情
            _CustomRemindRepository.Delete(m => m.CompID == item.ID);      //列表置顶消息
            // Holds the statement for the task-log table, which runs through the Dapper helper
            // instead of a repository.
            string deleteSql = "";
            // When a task log with an Id drives this reset, its own row has to survive so it can
            // be stamped with the new admin and shop near the end; every other task-log row of the
            // company is removed.
            if (log != null && !string.IsNullOrWhiteSpace(log.Id))
            {
                // The log Id goes through MySqlHelper.EscapeString before it is placed between
                // quotes, while item.ID is formatted in as is. For company 5 and log Id L1 the
                // statement reads: Delete FROM tbl_do_task_log WHERE CompID=5 && Id != 'L1'.
                deleteSql = string.Format("Delete FROM tbl_do_task_log WHERE CompID={0} && Id != '{1}'", item.ID, global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(log.Id));
            }
            else
            {
                // Per-company payment types are deleted here only when no task-log Id is present;
                // the full-reset branch further down deletes them again in any case.
                _CustomPaymentTypeRepository.Delete(m => m.CompID == item.ID);      //支付方式
                deleteSql = $"Delete FROM tbl_do_task_log WHERE CompID={item.ID}";
            }
            // Runs through _GarvetraDapperHelper rather than through a repository, so this delete
            // is a separate call from the repository work that ends in _UnitOfWork.Commit.
            _GarvetraDapperHelper.Instance.Delete(deleteSql);      //初始化日志生成表
            // Goods spec tables, read-notice links and inventory orders with their details follow.
            _EnterpriseExternalRepository.Delete(m => m.CompID == item.ID);      //企业外部关系设置
            _GoodsSpecsDetailRepository.Delete(m => m.CompID == item.ID);      //商品规格表
            _GoodsSpecsKeyRepository.Delete(m => m.CompID == item.ID);      //商品规格属性key
            _GoodsSpecsListRepository.Delete(m => m.CompID == item.ID);      //商品规格列表
            _GoodsSpecsRepository.Delete(m => m.CompID == item.ID);      //商品规格设置规则
            _GoodsSpecsValueRepository.Delete(m => m.CompID == item.ID);      //商品规格设置值
            _HaveReadNoticeRepository.Delete(m => m.CompID == item.ID);      //系统消息已读未读关系
            _InventoryOrderRepository.Delete(m => m.CompID == item.ID);      //进销存单据主表
            _InventoryOrderDetailRepository.Delete(m => m.CompID == item.ID);      //进销存单据明细表

            // Gift card settings, sections, logs and cards, then member tags, reminders and the
            // marketing game tables.
            _MarketingGiftcardSettingRepository.Delete(x => x.CompID == item.ID);      //礼品卡发放规则设置
            _MarketingGiftcardSectionRepository.Delete(x => x.CompID == item.ID);      //发放规则设置办理档位表
            _MarketingGiftcardLogRepository.Delete(x => x.CompID == item.ID);      //礼品卡发放日志表
            _MarketingGiftcardRepository.Delete(x => x.CompID == item.ID);      //礼品卡发放表
            _MarketingMemTagRepository.Delete(x => x.CompID == item.ID);      //营销客户标签
            _MarketingRemindRepository.Delete(x => x.CompID == item.ID);      //生日、营销提醒推送设置
            _MarketingGameLogRepository.Delete(x => x.CompID == item.ID);      //游戏日志表
            _MarketingGameMemNumRepository.Delete(x => x.CompID == item.ID);      //游戏会员参与次数表
            _MarketingGamePrizeRepository.Delete(x => x.CompID == item.ID);      //游戏奖品表
            _MarketingGameRepository.Delete(x => x.CompID == item.ID);      //游戏设置表
            _MarketingGameDetailRepository.Delete(x => x.CompID == item.ID);      //游戏布局表
            _PointLogRepository.Delete(m => m.CompID == item.ID);      //积分记录表
            _SellingCardOrderRepository.Delete(x => x.CompID == item.ID);      //售卡单
            // Oil station classes, discounts, goods, guns, orders and rules are cleared alongside
            // the other order tables; their order details follow a few lines below.
            _OilsClassRepository.Delete(m => m.CompID == item.ID);
            _OilsDiscountSpecruleRepository.Delete(m => m.CompID == item.ID);
            _OilsDiscountRepository.Delete(m => m.CompID == item.ID);
            _OilsGoodsRepository.Delete(m => m.CompID == item.ID);
            _OilsGunRepository.Delete(m => m.CompID == item.ID);
            _OilsOrderRepository.Delete(m => m.CompID == item.ID);
            _OilsRulesRepository.Delete(m => m.CompID == item.ID);
            _OrderCommissionLogRepository.Delete(m => m.CompID == item.ID);      //单据业绩提成表
            _OrderDaughterCardDetailRepository.Delete(x => x.CompID == item.ID);      //购买的子卡详情
            _OrderDaughterCardLogRepository.Delete(x => x.CompID == item.ID);      //购买子卡日志
            _OrderDetailRepository.Delete(m => m.CompID == item.ID);      //消费单商品明细表
            _OrderLogRepository.Delete(m => m.CompID == item.ID);      //消费日志表
            _OilsOrderDetailRepository.Delete(m => m.CompID == item.ID);
            _OrderPaymentRepository.Delete(m => m.CompID == item.ID);      //订单支付记录表
            _OrderVenueDetailRepository.Delete(m => m.CompID == item.ID);      //单据和场地时间关系表
            _OrderVenueTimeRepository.Delete(m => m.CompID == item.ID);      //时间与消费订单关系表
            _RestaurantOrderLogRepository.Delete(m => m.CompID == item.ID);      //单据菜品进度日志表
            _RestaurantOrderDetailRepository.Delete(m => m.CompID == item.ID);      //单据菜品进度表
            _IOutlayCateRepository.Delete(x => x.CompID == item.ID);      //店铺支出类型设置
            _IOutlayLogRepository.Delete(x => x.CompID == item.ID);      //支出记录表
            _RechargeCountDetailRepository.Delete(m => m.CompID == item.ID);      //充次消费单商品明细表
            _RechargeCountOrderRepository.Delete(m => m.CompID == item.ID);      //充次消费单表   
            // Reservation orders, items, scheduling groups, shifts, settings, staff schedules,
            // special shifts and technician links all go together.
            _ReservationOrderRepository.Delete(m => m.CompID == item.ID);      //预约订单表 
            _ReservationItemRepository.Delete(m => m.CompID == item.ID);      //预约项目表 
            _ReservationSchedulingGroupRepository.Delete(m => m.CompID == item.ID);      //预约排班中的技师组表
            _ReservationSchedulingShiftRepository.Delete(m => m.CompID == item.ID);      //预约排班中的班次表
            _ReservationSettingsRepository.Delete(m => m.CompID == item.ID);      //预约设置表(年月周班次)
            _ReservationStaffSchedulingRepository.Delete(m => m.CompID == item.ID);      //预约员工当班表
            _ReservationStaffSpecialShiftRepository.Delete(m => m.CompID == item.ID);      //预约排班中的特殊班表
            _ReservationTechnicianRepository.Delete(m => m.CompID == item.ID);      //预约客户技师中间表 
            _ReturnVisitItemRepository.Delete(m => m.CompID == item.ID);      //客户回访信息表
            _ReturnVisitRepository.Delete(m => m.CompID == item.ID);      //客户回访记录表
            _SelfPayRepository.Delete(m => m.CompID == item.ID);      //自助收银单主表
            _SelfPaySettingRepository.Delete(m => m.CompID == item.ID);      //自助收银设置表

            // The shop and Master tables are emptied only when StoreManagement is 0; otherwise the
            // main shop and admin are read back further down and must still be present.
            if (isStoreManagement == 0)
            {
                _ShopInfoRepository.Delete(m => m.CompID == item.ID);      //连锁门店表
                _MasterRepository.Delete(m => m.CompID == item.ID);      //员工表
            }

            _ShopPrintTemplateRepository.Delete(m => m.CompID == item.ID);      //门店打印模板
            _ShopSmsChangeLogRepository.Delete(m => m.CompID == item.ID);      //店铺短信变更日志
            _SigninPlaceMemberRepository.Delete(m => m.CompID == item.ID);      //门店台位会员关系
            _SMSMsgTemplateRepository.Delete(m => m.CompID == item.ID);      //短信模板
            // Staff, staff classes, commission logs and plans and staff identities go together;
            // only the default staff class is recreated later.
            _StaffInfoRepository.Delete(m => m.CompID == item.ID);      //员工表
            _StaffClassRepository.Delete(m => m.CompID == item.ID);      //员工分类表
            _StaffCommissionLogRepository.Delete(m => m.CompID == item.ID);      //员工提成日志表
            _StaffCommissionPlanRepository.Delete(m => m.CompID == item.ID);      //提成规则表
            _StaffMasterRepository.Delete(m => m.CompID == item.ID);      //员工身份表
            _SupplierInfoRepository.Delete(m => m.CompID == item.ID);      //供应商表
            _TablesInfoRepository.Delete(m => m.CompID == item.ID);      //台位表
            _TagPrintReoisitory.Delete(m => m.CompID == item.ID);      //标签小票打印模板
            _TopUpOrderRepository.Delete(m => m.CompID == item.ID);      //充值单主表
            _UserLogRepository.Delete(m => m.CompID == item.ID);      //注册登录日志表
            _VenueInfoRepository.Delete(m => m.CompID == item.ID);      //场馆表
            _VenueRegionRepository.Delete(m => m.CompID == item.ID);      //场馆区域表
            _VenueTimeRuleRepository.Delete(m => m.CompID == item.ID);      //场馆计费表
            _VenueComboRepository.Delete(m => m.CompID == item.ID);      //场馆套餐表
            _VenueSettingRepository.Delete(m => m.CompID == item.ID);      //场馆设置表
            _VenueDeviceInfoRepository.Delete(m => m.CompID == item.ID);      //机房设置
            _WithdrawalOrderRepository.Delete(x => x.CompID == item.ID);      //会员提现单表
            // Clearing shift statistics leaves the single open shift created during initialization
            // as the company's only shift record.
            _UserShiftTurnoverStatisticsRepository.Delete(m => m.CompID == item.ID);      //员工交班统计表
            _RoomRegionRepository.Delete(m => m.CompID == item.ID);
            _RoomInfoRepository.Delete(m => m.CompID == item.ID);
            #endregion 清空营销类资料
            #region 清空NEW
            // The new-style room tables key on a string compId, so the numeric id is converted
            // once and compared as text; company 42 matches compId "42".
            var compidstr = item.ID.ToString();

            _RoomRegionNewRepository.Delete(m => m.compId == compidstr);      //房间区域
            _RoomInfoNewRepository.Delete(m => m.compId == compidstr);      //房间Info
            _RoomChargeRuleRepository.Delete(m => m.compId == compidstr);      //收费规则
            #endregion

            #region 清空基础资料
            // Settings, roles and the Wx tables are wiped only when MainCloumns is null or empty,
            // the same condition under which settings, payment types and the role are recreated
            // below. A value of "0" or a code list leaves them untouched.
            if (log == null || string.IsNullOrEmpty(log.MainCloumns))
            {
                _SysConsumeConfigRepository.Delete(m => m.CompID == item.ID);      //消费相关设置 
                _SysMemberConfigRepository.Delete(m => m.CompID == item.ID);      //会员相关设置 
                _SysPaymentConfigRepository.Delete(m => m.CompID == item.ID);      //支付方式设置 
                _MasterRoleRepository.Delete(m => m.CompID == item.ID);      //员工角色
                // Repeats the StoreManagement guard from above so Master rows are kept whenever
                // the existing admin is to be reused.
                if (isStoreManagement == 0)
                    _MasterRepository.Delete(m => m.CompID == item.ID);      //员工表
                // Wx articles, auto replies, cards, menus, mall data, members, fans and push
                // templates are part of the full reset only.
                _WxArticleRepository.Delete(m => m.CompID == item.ID);      //微信文章推送
                _WxArticleCategoryRepository.Delete(m => m.CompID == item.ID);      //文章分类表
                _WxAutoSendTicketRuleRepository.Delete(m => m.CompID == item.ID);      //微信自动发送优惠券规则
                _WxAutoReplyRepository.Delete(x => x.CompID == item.ID);      //微信自动回复表
                _WxAutoReplyDetailRepository.Delete(x => x.CompID == item.ID);      //微信自动回复关键字回复表
                _WxCardRepository.Delete(x => x.CompID == item.ID);      //微信端卡券表
                _WxCardPackageRepository.Delete(m => m.CompID == item.ID);      //卡包卡券设置表
                _WxCardTicketRepository.Delete(m => m.CompID == item.ID);      //会员获得卡券表
                _WxCardTicketUseLogRepository.Delete(m => m.CompID == item.ID);      //会员卡券使用日志表
                _WxCustomMenuRepository.Delete(m => m.CompID == item.ID);      //微信端自定义菜单设置
                _WxFreightRulesTemplateRepository.Delete(m => m.CompID == item.ID);      //微商城运费规则表
                _WxGroupSendMsgRepository.Delete(m => m.CompID == item.ID);      //微信端群发消息
                _WxMallAdvertRepository.Delete(m => m.CompID == item.ID);      //微信端广告位设置
                _WxMallCollectionRepository.Delete(m => m.CompID == item.ID);      //会员收藏商品
                _WxMallConsigneeAddressRepository.Delete(m => m.CompID == item.ID);      //会员收货人地址
                _WxMallEvaluationRepository.Delete(m => m.CompID == item.ID);      //用户商品评价
                _WxMallOrderReceivingWayRepository.Delete(m => m.CompID == item.ID);      //微店订单接单方式设置表
                _WxMallShelvesGoodsRepository.Delete(m => m.CompID == item.ID);      //商城陈列商品表
                _WxMallShoppingCartRepository.Delete(m => m.CompID == item.ID);      //会员购物车
                _WxMemberRepository.Delete(m => m.CompID == item.ID);      //微信会员表
                _WxMemRegConfigRepository.Delete(m => m.CompID == item.ID);      //会员注册相关设置
                _WxPushMsgTemplateRepository.Delete(m => m.CompID == item.ID);      //微信推送消息模版
                _WxReplyMsgRepository.Delete(m => m.CompID == item.ID);      //商户与会员的消息回复
                _WxUserFansRepository.Delete(m => m.CompID == item.ID);      //用户粉丝信息
                _WxReplyMaterialRepository.Delete(x => x.CompID == item.ID);      //自动回复素材表
                _WxRechargeSettingRepository.Delete(x => x.CompID == item.ID);      //微信充值优惠规则设置
            }
            // Member and goods base data are wiped wholesale when MainCloumns is null, empty or
            // exactly "0". Any other value is read as a '|'-separated list of group codes handled
            // one by one.
            if (log == null || string.IsNullOrEmpty(log.MainCloumns) || log.MainCloumns == "0")
            {
                _ActivityRepository.Delete(m => m.CompID == item.ID);      //引流活动 
                _MemberLevelRepository.Delete(m => m.CompID == item.ID);      //会员等级 
                _MemberLevelUpgradeRepository.Delete(m => m.CompID == item.ID);      //会员升级规则表
                _MemberAccountRepository.Delete(m => m.CompID == item.ID);      //会员营销账户表
                _MemCardRepository.Delete(m => m.CompID == item.ID);      //会员卡 
                _MemberCountCardRepository.Delete(m => m.CompID == item.ID);      //会员充次卡
                _MemberCountChangeLogRepository.Delete(m => m.CompID == item.ID);      //会员充次卡变动日志
                _MemberDaughterCardRepository.Delete(m => m.CompID == item.ID);      //子卡表
                _MemberDelayLogRepository.Delete(m => m.CompID == item.ID);      //会员延时日志
                _MoneyLogRepository.Delete(m => m.CompID == item.ID);      //会员资金账目日志表
                _MemberTagRepository.Delete(x => x.CompID == item.ID);      //店铺标签设置表
                _GoodsClassRepository.Delete(m => m.CompID == item.ID);      //商品类型
                _GoodInfoRepositiry.Delete(m => m.CompID == item.ID);      //商品信息
                _GoodsSecondaryCodeRepository.Delete(m => m.CompID == item.ID);      //商品副码表
                _GoodsStockChangeLogRepository.Delete(m => m.CompID == item.ID);      //商品库存变动日志
                _GoodsStockRepository.Delete(m => m.CompID == item.ID);      //商品库存表
                _GoodsBatckStockRepository.Delete(m => m.CompID == item.ID);      //商品最后批次库存表
            }
            else
            {
                // Each code clears one group. Codes outside 2 to 7 are ignored, and a repeated
                // code runs its branch again. For "2|5", member levels and upgrade rules go first,
                // then goods info and secondary codes, while classes, stock and activities stay.
                foreach (string val in log.MainCloumns.Split('|'))
                {
                    if (val == "2")//会员级次信息设置
                    {
                        _MemberLevelRepository.Delete(m => m.CompID == item.ID);      //会员等级 
                        _MemberLevelUpgradeRepository.Delete(m => m.CompID == item.ID);      //会员升级规则表
                    }
                    // Code 3 clears member accounts, cards, count cards and their logs, daughter
                    // cards, delay logs, money logs and member tags together.
                    if (val == "3")//会员基础信息设置
                    {
                        _MemberAccountRepository.Delete(m => m.CompID == item.ID);      //会员营销账户表
                        _MemCardRepository.Delete(m => m.CompID == item.ID);      //会员卡 
                        _MemberCountCardRepository.Delete(m => m.CompID == item.ID);      //会员充次卡
                        _MemberCountChangeLogRepository.Delete(m => m.CompID == item.ID);      //会员充次卡变动日志
                        _MemberDaughterCardRepository.Delete(m => m.CompID == item.ID);      //子卡表
                        _MemberDelayLogRepository.Delete(m => m.CompID == item.ID);      //会员延时日志
                        _MoneyLogRepository.Delete(m => m.CompID == item.ID);      //会员资金账目日志表
                        _MemberTagRepository.Delete(x => x.CompID == item.ID);      //店铺标签设置表
                    }
                    // Code 4 removes goods classes only; goods assigned to them remain unless code
                    // 5 is also listed.
                    if (val == "4")//商品类型设置
                    {
                        _GoodsClassRepository.Delete(m => m.CompID == item.ID);      //商品类型
                    }
                    // Code 5 removes goods and their secondary codes but keeps stock rows unless
                    // code 6 is also listed.
                    if (val == "5")//商品信息设置
                    {
                        _GoodInfoRepositiry.Delete(m => m.CompID == item.ID);      //商品信息
                        _GoodsSecondaryCodeRepository.Delete(m => m.CompID == item.ID);      //商品副码表

                    }
                    if (val == "6")//商品库存设置
                    {
                        _GoodsStockChangeLogRepository.Delete(m => m.CompID == item.ID);      //商品库存变动日志
                        _GoodsStockRepository.Delete(m => m.CompID == item.ID);      //商品库存表
                        _GoodsBatckStockRepository.Delete(m => m.CompID == item.ID);      //商品最后批次库存表
                    }
                    // Code 7 clears activities. The reseed loop near the end has branches only for
                    // 2, 3 and 4, so groups 5, 6 and 7 stay empty after the reset.
                    if (val == "7")//引流活动
                    {
                        _ActivityRepository.Delete(m => m.CompID == item.ID);      //引流活动 
                    }
                }
            }
            #endregion 清空基础资料
            #region 初始化基础资料

            // Replaced in both branches below; the shop it ends up holding supplies the ShopID and
            // CreateTime for every record created afterwards.
            ShopInfo shopEntity = new ShopInfo();
            // Logged with the flag and requested shopId so the branch taken can be matched with
            // the later lines for the same company code.
            LoggerHelper.Info(string.Format("初始化总店前半部分 {0} isStoreManagement={1} shopId={2}", item.CompCode, isStoreManagement, shopId));
            if (isStoreManagement == 0)
            {
                int DXNEM = 0;
                // The SMS balance is looked up only when SmsState is positive and SmsEvent has
                // text. The first '|'-separated segment is used as the SMS number, so SmsEvent
                // "A1|B2" looks up A1. Otherwise the new shop starts with a MessageNumber of 0.
                if (item.SmsState > 0 && !string.IsNullOrWhiteSpace(item.SmsEvent))
                {
                    string SmsCode = item.SmsEvent.Split('|')[0];
                    DXNEM = _SmsDapperHelper.Instance.Single<int>(string.Format("select Balance from SmsInfo where SmsNumber='{0}'", global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(SmsCode)));
                }
                // The rebuilt main shop takes shopId when given, else the company id as text, and
                // copies address, contact and expiry from item. ExpirationTime formats ExpiryAt
                // with its time of day pinned to 23:59:59, parses that back and converts it with
                // ToLongValue.
                shopEntity = new ShopInfo()
                {
                    Id = string.IsNullOrWhiteSpace(shopId) ? item.ID.ToString() : shopId,
                    ShopName = "总店",
                    ShopProvince = item.CompProvince,
                    ShopCity = item.CompCity,
                    ShopArea = item.CompArea,
                    Address = item.CompAddress,
                    CompID = item.ID,
                    CreateTime = DateTime.Now.ToLongValue(),
                    IsMasterShop = 1,
                    LinkMan = item.LinkName,
                    LinkMobile = item.LinkMobile,
                    IsDelete = 0,
                    MessageNumber = DXNEM,
                    DoorPhoto = string.Empty,
                    ExpirationTime = DateTime.Parse(item.ExpiryAt.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")).ToLongValue(),
                    State = 1
                };
            }
            else
            {
                //读取主店账号
                shopEntity = _ShopInfoRepository.Single(p => p.IsMasterShop == 1 && p.CompID == item.ID, true);
            }
            // When StoreManagement is not 0, shopEntity here is the existing row with IsMasterShop
            // 1 for the company, and its Id is what the new records below get linked to.
            LoggerHelper.Info(string.Format("初始化总店前半部分 {0} mainShop={1}", item.CompCode, shopEntity.Id));

            // Like shopEntity, replaced in every branch below; the admin it ends up holding
            // supplies CreateUid for all later records.
            Master stuaffEntity = new Master();
            // Settings, payment types, the admin, the default role and the delivery rule are
            // created only on a full reset, mirroring the wipe that ran under the same condition.
            // A non-empty MainCloumns, including "0", reuses the existing admin found by account
            // name instead.
            if (log == null || string.IsNullOrEmpty(log.MainCloumns))
            {
                //系统消费设置
                var SysConsumeConfigEntity = new SysConsumeConfig()
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = item.ID,
                    MoneyPrecision = 0,
                    PointPrecision = 0,
                    IsAllowModifyGoodsPrice = 1,
                    IsAllowModifyOrderTotal = 1,
                    PointOffsetCashPrecent = 1,
                    GoodsIsSharedBetweenShop = 1,
                    RevokePwd = Luck.Common.Utility.SecureHelper.Encrypt("888888"),
                    IsEnableECRules = 0,
                    EWSCodeType = 0,
                    EWSCodeFormat = 0,
                    IsAllowModifyCommission = 1,
                    IsForbidInputCardID = 0,
                    ManyStaffCommissionWay = 2,
                    IsSystemSMS = 1,
                    IsSMSMemCountMerge = 0,
                    IsEnableOrderArchive = 1,
                    OrderArchiveDays = 90,
                    ZeroErasingUnit = 2,
                    BirthdayActivityRule = 1,
                    IsAllowUseManyConpon = 0,
                    IsEnableRevokePwd = 1,
                    IsAllowGiveWayMoney = 1,
                    BeginTime = "000000",
                    EndTime = "235959"
                };
                // The revoke password default is stored through SecureHelper.Encrypt, while the
                // admin and walk-in card passwords below go through SecureHelper.MD5.
                _SysConsumeConfigRepository.Create(SysConsumeConfigEntity);
                //系统会员设置
                var SysMemberConfigEntity = new SysMemberConfig()
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = item.ID,
                    MemberDefaultPwd = "123456",
                    IsVerifyMobileForRegister = 1,
                    MemberIsSharedBetweenShop = 1,
                    DailyMoneyUseLimit = 0,
                    IsEnableMoneyWithdrawCash = 1,
                    IsEnableSecurityPwd = 0,
                    MoneyWithdrawCashPrecent = 1,
                    RegisterIsAllowModifyAccount = 1,
                    RemindTimePoint = 10,
                    IsReservedMember = 1,
                    IsAllowOnlineMemberShip = 1
                };
                _SysMemberConfigRepository.Create(SysMemberConfigEntity);

                // Payment codes in list_nopay are left out of the company's PaymentConfig JSON;
                // the shared CompID 0 payment types seeded further down still take every
                // configured payment.
                List<string> list_nopay = new List<string>() { "006", "007", "008", "011", "021" };
                var paylist = ConfigureManager.PaymentConfig;
                //系统支付方式设置
                var SysPaymentConfigEntity = new SysPaymentConfig()
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = item.ID,
                    MemberDefaultPayment = "002",
                    SankeDefaultPayment = "001",
                    PaymentConfig = JsonConvert.SerializeObject(paylist.Payments.Where(p => !list_nopay.Contains(p.code))),//需要排除
                }; _SysPaymentConfigRepository.Create(SysPaymentConfigEntity);
                //店铺主账号
                stuaffEntity = new Master()
                {
                    Id = string.IsNullOrWhiteSpace(massterId) ? IdWorker.Current.nextId() : massterId,
                    CompID = item.ID,
                    UserAccount = "admin",
                    UserName = string.IsNullOrEmpty(item.LinkName) ? "管理员" : item.LinkName,
                    Address = string.IsNullOrEmpty(item.CompAddress) ? string.Empty : item.CompAddress,
                    CreateTime = shopEntity.CreateTime,
                    Mobile = string.IsNullOrEmpty(item.LinkMobile) ? "" : item.LinkMobile,
                    Password = Luck.Common.Utility.SecureHelper.MD5("123456"),
                    Remark = "",
                    RoleId = "admin",
                    ShopID = shopEntity.Id,
                    State = 1,
                    IsDelete = 0,
                    CanLogin = 1
                };
                // The admin is recorded as its own creator.
                stuaffEntity.CreateUid = stuaffEntity.Id;
                // With StoreManagement 0 the new admin is inserted here. Otherwise the existing
                // admin row is loaded in its place and the object built above is dropped.
                if (isStoreManagement == 0)
                    _MasterRepository.Create(stuaffEntity);
                else
                    stuaffEntity = _MasterRepository.Find(p => p.UserAccount == "admin" && p.CompID == item.ID);

                // Runs on every full reset, also when a task-log Id spared these rows at the top,
                // so per-company payment types never survive this path.
                _CustomPaymentTypeRepository.Delete(m => m.CompID == item.ID);
                // Shared payment types with CompID 0 are seeded only if none exist yet, so a later
                // reset of any company does not add them again. Their Ids are a running counter in
                // configuration order: three configured payments get Ids "1", "2" and "3".
                if (_GarvetraDapperHelper.Instance.Single<int>("select count(1) from tbl_custom_payment_type where CompID=0") <= 0)
                {
                    int paycode = 1;
                    foreach (PaymentMode va in paylist.Payments)
                    {
                        var payEntity = new CustomPaymentType()
                        {
                            Id = paycode.ToString(),
                            CompID = 0,
                            IsDelete = 0,
                            PaymentCode = va.code,
                            PaymentName = va.name,
                            Icon = va.icon,
                            Sort = va.sort,
                            CreateTime = stuaffEntity.CreateTime,
                            CreateUid = stuaffEntity.Id,
                        };
                        _CustomPaymentTypeRepository.Create(payEntity);
                        paycode++;
                    }
                }
                //主账号角色创建
                var massterRoleEntity = new MasterRole()
                {
                    Id = IdWorker.Current.nextId(),
                    RoleName = "默认角色",
                    CreateTime = shopEntity.CreateTime,
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    ShopID = shopEntity.Id,
                    CompID = item.ID,
                    AppPermissions = " ",
                    ClientPermissions = " ",
                    PCPermissions = " "
                };
                // The default role has single-space permission strings for app, client and PC and
                // is tied to the main shop and the admin as creator.
                _MasterRoleRepository.Create(massterRoleEntity);

                // The initial mall delivery rule enables express delivery only; self-taking, free
                // and city delivery start off.
                var entityMPDeliveryRuleSetting = new MPDeliveryRuleSetting()
                {
                    Id = IdWorker.Current.nextId(),
                    IsSelfTaking = 0,
                    IsExpressDelivery = 1,
                    IsFree = 0,
                    IsCityDelivery = 0,
                    CreateTime = shopEntity.CreateTime,
                    CreateUid = stuaffEntity.Id,
                    CompID = item.ID
                };
                _MPDeliveryRuleSettingRepository.Create(entityMPDeliveryRuleSetting);
            }
            else
            {
                stuaffEntity = _MasterRepository.Find(p => p.UserAccount == "admin" && p.CompID == item.ID);
            }
            // Marks the end of shop and admin resolution; every path above has now set both
            // entities.
            LoggerHelper.Info(string.Format("初始化总店后半部分 {0} mainShop={1}", item.CompCode, shopEntity.Id));

            //为数据赋值主账号ID
            shopEntity.CreateUid = stuaffEntity.Id;
            // Both cross links are set only here, once the admin is known on every path: the
            // shop's creator is the admin and the admin belongs to the main shop.
            stuaffEntity.ShopID = shopEntity.Id;

            //店铺主账号
            if (isStoreManagement == 0)
            {
                // StoreManagement 0 inserts the rebuilt shop and admin. Otherwise the rows loaded
                // earlier are updated so they carry the new cross links.
                _ShopInfoRepository.Create(shopEntity);
                _MasterRepository.Create(stuaffEntity);
            }
            else
            {
                _ShopInfoRepository.Update(shopEntity);
                _MasterRepository.Update(stuaffEntity);
            }
            // The same JSON with four zero counters fills both preferential detail fields of the
            // shift record below.
            string SoreBbmJson = JsonConvert.SerializeObject(new
            {
                CurrentSaleVolume = 0,
                SaleVolumeRankingDay = 0,
                OperatorComparedSaleVolumePercentDay = 0,
                OperatorComparedSaleVolumePercentWeek = 0
            });
            //创建新初始化的账户营业统计日报表记录
            var CtUserShiftTurnoverStatisticsEntity = new UserShiftTurnoverStatistics()
            {
                Id = IdWorker.Current.nextId(),
                CompID = item.ID,
                ShopID = shopEntity.Id,
                OperatorUid = stuaffEntity.Id,
                StatisticalTime = stuaffEntity.CreateTime,//开班时间
                TurnOverStatus = 0,//班次状态 0未交班 1已交班
                OpenCardDetail = " ",//创建会员
                ConsumeDetail = " ",//消费统计
                PreferentialDetail = SoreBbmJson,//优惠
                TopUpDetail = " ",//储值统计
                RechargeCountDetail = " ",//充次统计
                RechargeCountPreferentialDetail = SoreBbmJson,//充次统计优惠
                ReturnGoodsDetail = " ",//退货统计
                TotalInComeDetail = " ",// 总共统计
                Remark = string.Empty, //备注
                TurnOverTime = stuaffEntity.CreateTime//交班时间
            };
            // One open shift (TurnOverStatus 0) is created for the admin at the main shop, with
            // start and hand-over times both set to the admin's CreateTime; the empty detail
            // fields hold a single space.
            _UserShiftTurnoverStatisticsRepository.Create(CtUserShiftTurnoverStatisticsEntity);
            // The template configuration may be absent, in which case the company has no SMS
            // templates after the reset, since they were deleted above.
            var templeList = ConfigureManager.TemplateConfig;
            if (templeList != null)
            {
                // One enabled template of type 1 per configured key, copying its sort, code, text
                // and name.
                foreach (string key in templeList.Templates.Keys)
                {
                    var entity = new SMSMsgTemplate()
                    {
                        Id = IdWorker.Current.nextId(),
                        CompID = item.ID,
                        IsAble = 1,
                        TempCode = templeList.Templates[key].Sort,
                        TempKey = templeList.Templates[key].Code,
                        TempContent = templeList.Templates[key].Value,
                        TempName = templeList.Templates[key].Name,
                        TempType = 1,
                        CreateUid = stuaffEntity.Id,
                        CreateTime = shopEntity.CreateTime
                    };
                    _SMSMsgTemplateRepository.Create(entity);
                }
            }

            //初始化单据规则
            var stocktaking = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 0, BillStart = "JH", BillMax = 0, BillTable = "tbl_inventory_order", BillDate = shopEntity.CreateTime / 1000000 };
            // All eleven bill rules share this shape. BillKey 0 to 10 identifies the bill kind,
            // BillStart is its number prefix and BillMax starts at 0. BillDate keeps CreateTime
            // with its last six digits dropped by integer division, e.g. 12345678901234 / 1000000
            // = 12345678.
            var stockoutnumber = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 1, BillStart = "DB", BillMax = 0, BillTable = "tbl_inventory_order", BillDate = shopEntity.CreateTime / 1000000 };
            var stockloss = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 2, BillStart = "BS", BillMax = 0, BillTable = "tbl_inventory_order", BillDate = shopEntity.CreateTime / 1000000 };
            var overflow = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 3, BillStart = "BY", BillMax = 0, BillTable = "tbl_inventory_order", BillDate = shopEntity.CreateTime / 1000000 };
            var warehouse = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 4, BillStart = "TH", BillMax = 0, BillTable = "tbl_inventory_order", BillDate = shopEntity.CreateTime / 1000000 };
            var topup = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 5, BillStart = "CZ", BillMax = 0, BillTable = "tbl_topup_log", BillDate = shopEntity.CreateTime / 1000000 };
            var pointchange = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 6, BillStart = "BD", BillMax = 0, BillTable = "tbl_member_point_log", BillDate = shopEntity.CreateTime / 1000000 };
            var timecarddeduct = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 7, BillStart = "CC", BillMax = 0, BillTable = "tbl_recharge_count_log", BillDate = shopEntity.CreateTime / 1000000 };
            var consumption = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 8, BillStart = "XF", BillMax = 0, BillTable = "tbl_order_log", BillDate = shopEntity.CreateTime / 1000000 };
            var redemption = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 9, BillStart = "DH", BillMax = 0, BillTable = "tbl_redeem_order", BillDate = shopEntity.CreateTime / 1000000 };
            var backshop = new SysBillRule() { Id = IdWorker.Current.nextId(), CompID = item.ID, BillKey = 10, BillStart = "XT", BillMax = 0, BillTable = "tbl_order_log", BillDate = shopEntity.CreateTime / 1000000 };
            // The rules for keys 8 and 10 both target tbl_order_log, told apart by their prefixes.
            _SysBillRuleRepository.Create(stocktaking);//盘库单
            _SysBillRuleRepository.Create(stockoutnumber);//调拔
            _SysBillRuleRepository.Create(stockloss);//报损
            _SysBillRuleRepository.Create(overflow);//报溢
            _SysBillRuleRepository.Create(warehouse);//进货单
            _SysBillRuleRepository.Create(topup);//充值单
            _SysBillRuleRepository.Create(pointchange);//积分变动
            _SysBillRuleRepository.Create(timecarddeduct);//充次消费
            _SysBillRuleRepository.Create(consumption);//消费
            _SysBillRuleRepository.Create(redemption);//兑换
            _SysBillRuleRepository.Create(backshop);//消费行

            //初始化供货商
            var entitySupplierInfo = new SupplierInfo()
            {
                Id = IdWorker.Current.nextId(),
                Name = "默认供货商",
                CreateTime = shopEntity.CreateTime,
                IsDelete = 0,
                CreateUid = stuaffEntity.Id,
                CompID = item.ID,
                ShopID = shopEntity.Id
            };
            // The default supplier is bound to the main shop and the admin as creator.
            _SupplierInfoRepository.Create(entitySupplierInfo);

            //初始化员工分类
            var entityStaffClass = new StaffClass()
            {
                Id = IdWorker.Current.nextId(),
                ClassName = "默认分类",
                CreateTime = shopEntity.CreateTime,
                IsDelete = 0,
                CreateUid = stuaffEntity.Id,
                CompID = item.ID
            };
            // The default staff class is company-wide and carries no ShopID.
            _StaffClassRepository.Create(entityStaffClass);

            //自定义资料信息
            if (!_CustomFieldsRepository.Contains(p => p.IsCustom == 0 && p.CompID == item.ID))
            {
                // System custom fields are seeded only when the company has none with IsCustom 0.
                // This method never deletes CustomFields, so the check keeps repeated resets from
                // adding them again. A null SystemFields config skips the seeding.
                var cusrFieldList = ConfigureManager.SystemFields;
                if (cusrFieldList != null)
                {
                    foreach (SystemField vals in cusrFieldList.modules)
                    {
                        // Each configured module becomes a field of type 1 with its required,
                        // used, type and sort values copied; the two can-set flags are cast to
                        // byte.
                        var dataEntity = new CustomFields()
                        {
                            Id = IdWorker.Current.nextId(),
                            CanSetRequired = (byte)vals.canrequired,
                            CanSetUsed = (byte)vals.canused,
                            CompID = item.ID,
                            CreateTime = shopEntity.CreateTime,
                            CreateUid = stuaffEntity.Id,
                            FieldName = vals.name,
                            FieldType = 1,
                            FieldValue = vals.code,
                            IsCustom = 0,
                            IsDelete = 0,
                            IsRequired = vals.required,
                            IsUsed = vals.used,
                            Type = vals.type,
                            Sort = vals.sort
                        };
                        _CustomFieldsRepository.Create(dataEntity);
                    }
                }
            }
            #endregion 初始化基础资料
            // The driving task log is stamped with the admin and main shop; this is the row the
            // task-log delete at the top spared.
            if (log != null && !string.IsNullOrWhiteSpace(log.Id))
            {
                log.CreateUid = stuaffEntity.Id;
                log.ShopID = shopEntity.Id;
                _DoTaskLogRepository.Update(log);
            }


            #region 初始化配置资料
            // Reseeding mirrors the member and goods wipe: null, empty or "0" recreates all of it,
            // while a code list recreates only groups 2, 3 and 4.
            if (log == null || string.IsNullOrEmpty(log.MainCloumns) || log.MainCloumns == "0")
            {
                //会员等级
                var MemberLevelEntity = new MemberLevel()
                {
                    Id = item.ID.ToString(),
                    LevelName = "散客",
                    StartValue = 0,
                    PointPercent = 0,
                    DiscountPercent = 1,
                    StartCount = "",
                    TimeCardQty = 0,
                    Remark = "",
                    SaleMoney = 0,
                    TopUpRules = "",
                    FixedAmount = 0,
                    IsDefault = 0,
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    PointInfo = "0|0",
                    CompID = item.ID,
                    CreateTime = shopEntity.CreateTime,
                    ClassDiscountRules = string.Empty
                };
                // The walk-in level takes the company id as its Id so the walk-in card can
                // reference it by LevelID without a lookup; for company 42 both the level Id and
                // the card's LevelID are "42".
                _MemberLevelRepository.Create(MemberLevelEntity);

                //会员卡
                var MemCardEntity = new MemCard()
                {
                    Id = item.ID.ToString(),
                    CardID = "0000",
                    CardName = "散客",
                    Mobile = "",
                    LevelID = item.ID.ToString(),
                    CreateTime = shopEntity.CreateTime,
                    ShopID = shopEntity.Id,
                    PassWord = Luck.Common.Utility.SecureHelper.MD5("123456"),
                    RegSource = 0,
                    CompID = item.ID,
                    CreateUid = stuaffEntity.Id
                };
                // The walk-in card uses CardID 0000 and the same company-derived Id, and the
                // account row below reuses that Id both as its own Id and as MemID.
                _MemCardRepository.Create(MemCardEntity);
                //会员账户
                var MemberAccountEntity = new MemberAccount()
                {
                    Id = item.ID.ToString(),
                    CompID = item.ID,//系统编号
                    MemID = MemCardEntity.Id,//会员ID
                };
                _MemberAccountRepository.Create(MemberAccountEntity);
                //会员等级
                var MemberLevelDefaultEntity = new MemberLevel()
                {
                    Id = IdWorker.Current.nextId(),
                    LevelName = "默认等级",
                    StartValue = 0,
                    PointPercent = 0,
                    DiscountPercent = 1,
                    StartCount = "",
                    TimeCardQty = 0,
                    Remark = "",
                    SaleMoney = 0,
                    TopUpRules = "",
                    FixedAmount = 0,
                    IsDefault = 1,
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    PointInfo = "0|0",
                    CompID = item.ID,
                    CreateTime = shopEntity.CreateTime,
                    ClassDiscountRules = string.Empty,
                    IsOnlineDefault = 1,
                };
                // The second level is the default both offline (IsDefault 1) and online
                // (IsOnlineDefault 1); the walk-in level above has IsDefault 0.
                _MemberLevelRepository.Create(MemberLevelDefaultEntity);

                //添加商品分类基础数据
                var GoodsClassEntity = new GoodsClass()
                {
                    Id = IdWorker.Current.nextId(),
                    ClassName = "商品类型",
                    CompID = item.ID,
                    ShopID = shopEntity.Id,
                    ParentID = "0",
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    CreateTime = shopEntity.CreateTime,
                    Sort = 0,
                    IsShelf = 1,
                    ShelvesStatus = 1
                };
                // ParentList is the path from the virtual root 0 to this class. It needs the
                // generated Id, so it is set after the initializer.
                GoodsClassEntity.ParentList = string.Format("0|{0}", GoodsClassEntity.Id);
                var GoodsClassEntityDefaultID = IdWorker.Current.nextId();
                _GoodsClassRepository.Create(GoodsClassEntity);

                var GoodsClassEntityDefault = new GoodsClass()
                {
                    Id = IdWorker.Current.nextId(),
                    ClassName = "默认类型",
                    CompID = item.ID,
                    ShopID = shopEntity.Id,
                    ParentID = GoodsClassEntity.Id,
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    CreateTime = shopEntity.CreateTime,
                    Sort = 0,
                    IsShelf = 1,
                    ShelvesStatus = 1
                };
                // The default class hangs below the root class; with root Id R and child Id C the
                // two lists read 0|R and 0|R|C.
                GoodsClassEntityDefault.ParentList = string.Format("0|{0}|{1}", GoodsClassEntity.Id, GoodsClassEntityDefault.Id);
                _GoodsClassRepository.Create(GoodsClassEntityDefault);

                //添加商城初始化数据
                var entityGoodsClassShelves = new GoodsClassShelves()
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = item.ID,
                    ShopID = shopEntity.Id,
                    ClsId = GoodsClassEntity.Id,
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    CreateTime = shopEntity.CreateTime,
                    SortNum = 0,
                    IsShelf = 1,
                    ShelvesStatus = 1,
                    IsOwnSetup = 0
                };
                // Each class gets a matching shelves row referencing it by ClsId, shelved and with
                // IsOwnSetup 0.
                _GoodsClassShelvesRepository.Create(entityGoodsClassShelves);

                var entityGoodsClassShelvesDefault = new GoodsClassShelves()
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = item.ID,
                    ShopID = shopEntity.Id,
                    ClsId = GoodsClassEntityDefault.Id,
                    IsDelete = 0,
                    CreateUid = stuaffEntity.Id,
                    CreateTime = shopEntity.CreateTime,
                    SortNum = 0,
                    IsShelf = 1,
                    ShelvesStatus = 1,
                    IsOwnSetup = 0
                };
                _GoodsClassShelvesRepository.Create(entityGoodsClassShelvesDefault);
            }
            else
            {
                // Code 2 recreates both member levels, code 3 the walk-in card and its account,
                // and code 4 the class tree with its shelves rows; other codes create nothing
                // here. With code 3 alone, the card still links by LevelID to the walk-in level,
                // which was not deleted in that case.
                foreach (string val in log.MainCloumns.Split('|'))
                {
                    if (val == "2")//会员级次信息设置
                    {

                        //会员等级
                        var MemberLevelEntity = new MemberLevel()
                        {
                            Id = item.ID.ToString(),
                            LevelName = "散客",
                            StartValue = 0,
                            PointPercent = 0,
                            DiscountPercent = 1,
                            StartCount = "",
                            TimeCardQty = 0,
                            Remark = "",
                            SaleMoney = 0,
                            TopUpRules = "",
                            FixedAmount = 0,
                            IsDefault = 0,
                            IsDelete = 0,
                            CreateUid = stuaffEntity.Id,
                            PointInfo = "0|0",
                            CompID = item.ID,
                            CreateTime = shopEntity.CreateTime,
                            ClassDiscountRules = string.Empty
                        };
                        _MemberLevelRepository.Create(MemberLevelEntity);

                        //会员等级
                        var MemberLevelDefaultEntity = new MemberLevel()
                        {
                            Id = IdWorker.Current.nextId(),
                            LevelName = "默认等级",
                            StartValue = 0,
                            PointPercent = 0,
                            DiscountPercent = 1,
                            StartCount = "",
                            TimeCardQty = 0,
                            Remark = "",
                            SaleMoney = 0,
                            TopUpRules = "",
                            FixedAmount = 0,
                            IsDefault = 1,
                            IsDelete = 0,
                            CreateUid = stuaffEntity.Id,
                            PointInfo = "0|0",
                            CompID = item.ID,
                            CreateTime = shopEntity.CreateTime,
                            ClassDiscountRules = string.Empty,
                            IsOnlineDefault = 1,
                        };
                        _MemberLevelRepository.Create(MemberLevelDefaultEntity);
                    }
                    if (val == "3")//会员基础信息设置
                    {
                        //会员卡
                        var MemCardEntity = new MemCard()
                        {
                            Id = item.ID.ToString(),
                            CardID = "0000",
                            CardName = "散客",
                            Mobile = "",
                            LevelID = item.ID.ToString(),
                            CreateTime = shopEntity.CreateTime,
                            ShopID = shopEntity.Id,
                            PassWord = Luck.Common.Utility.SecureHelper.MD5("123456"),
                            RegSource = 0,
                            CompID = item.ID,
                            CreateUid = stuaffEntity.Id
                        };
                        _MemCardRepository.Create(MemCardEntity);
                        //会员账户
                        var MemberAccountEntity = new MemberAccount()
                        {
                            Id = item.ID.ToString(),
                            CompID = item.ID,//系统编号
                            MemID = MemCardEntity.Id,//会员ID
                        };
                        _MemberAccountRepository.Create(MemberAccountEntity);
                    }
                    if (val == "4")//商品类型设置
                    {
                        //添加商品分类基础数据
                        var GoodsClassEntity = new GoodsClass()
                        {
                            Id = IdWorker.Current.nextId(),
                            ClassName = "商品类型",
                            CompID = item.ID,
                            ShopID = shopEntity.Id,
                            ParentID = "0",
                            IsDelete = 0,
                            CreateUid = stuaffEntity.Id,
                            CreateTime = shopEntity.CreateTime,
                            Sort = 0,
                            IsShelf = 1,
                            ShelvesStatus = 1
                        };
                        GoodsClassEntity.ParentList = string.Format("0|{0}", GoodsClassEntity.Id);
                        var GoodsClassEntityDefaultID = IdWorker.Current.nextId();
                        _GoodsClassRepository.Create(GoodsClassEntity);

                        var GoodsClassEntityDefault = new GoodsClass()
                        {
                            Id = IdWorker.Current.nextId(),
                            ClassName = "默认类型",
                            CompID = item.ID,
                            ShopID = shopEntity.Id,
                            ParentID = GoodsClassEntity.Id,
                            IsDelete = 0,
                            CreateUid = stuaffEntity.Id,
                            CreateTime = shopEntity.CreateTime,
                            Sort = 0,
                            IsShelf = 1,
                            ShelvesStatus = 1
                        };
                        GoodsClassEntityDefault.ParentList = string.Format("0|{0}|{1}", GoodsClassEntity.Id, GoodsClassEntityDefault.Id);
                        _GoodsClassRepository.Create(GoodsClassEntityDefault);

                        //添加商城初始化数据
                        var entityGoodsClassShelves = new GoodsClassShelves()
                        {
                            Id = IdWorker.Current.nextId(),
                            CompID = item.ID,
                            ShopID = shopEntity.Id,
                            ClsId = GoodsClassEntity.Id,
                            IsDelete = 0,
                            CreateUid = stuaffEntity.Id,
                            CreateTime = shopEntity.CreateTime,
                            SortNum = 0,
                            IsShelf = 1,
                            ShelvesStatus = 1,
                            IsOwnSetup = 0
                        };
                        _GoodsClassShelvesRepository.Create(entityGoodsClassShelves);

                        var entityGoodsClassShelvesDefault = new GoodsClassShelves()
                        {
                            Id = IdWorker.Current.nextId(),
                            CompID = item.ID,
                            ShopID = shopEntity.Id,
                            ClsId = GoodsClassEntityDefault.Id,
                            IsDelete = 0,
                            CreateUid = stuaffEntity.Id,
                            CreateTime = shopEntity.CreateTime,
                            SortNum = 0,
                            IsShelf = 1,
                            ShelvesStatus = 1,
                            IsOwnSetup = 0
                        };
                        _GoodsClassShelvesRepository.Create(entityGoodsClassShelvesDefault);

                    }
                }
            }
            #endregion 初始化配置资料
            //提交事物
            _UnitOfWork.Context.Database.CommandTimeout = 0;
            // Status comes from Commit's boolean alone. The command timeout set to 0 just above is
            // a value that ADO.NET treats as no limit.
            result.status = _UnitOfWork.Commit() ? (int)StatusType.success : (int)StatusType.error;
            //初始化微信配置
            if (result.status == (int)StatusType.success)
            {
                // Wx initialization and the action log share one try with an empty catch. A
                // failure in either is swallowed, the action log is skipped when the
                // initialization throws, and the method still reports success because the data
                // commit already happened.
                try
                {
                    new CompService().CompInitializationWxInfo(item.ID);
                    CreateLog(null, null, ActionsType.型_数据初始化, I18n.T("初始化全部数据"), "", (byte)result.status);
                }
                catch { }
                // Cache clearing runs after every successful commit, whether or not the Wx step
                // threw.
                RemoveCacheList();
                return new ToResultJson((int)StatusType.success, "000000");
            }
            // An unsuccessful commit skips the Wx step, the action log and cache clearing, and
            // returns the error status with its own message code.
            return new ToResultJson((int)StatusType.error, "009902");
        }
    }
}

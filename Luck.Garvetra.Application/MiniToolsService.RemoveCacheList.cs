/*
 * Clears cached data for the current merchant, either all of it or only for the tables the caller
 * names. With a null or empty list, RemoveCacheList first removes every key that RedisManager
 * returns for the pattern luck.garvetra:{CompCode}:*, using LuckCache. It then asks a fixed series
 * of per-table services to clear their own caches, and returns. With a non-empty list, it tests
 * each TableEnum value it knows against the list and calls only the matching services' clearing
 * methods, in the order of the checks. Both branches build a new service object for each call from
 * the shared _WorkContext, and nothing is returned.
 */
using Luck.Common.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 小工具类型
    /// </summary>
    public partial class MiniToolsService : ServiceBase
    {
        /// <summary>
        /// 清除指定表的缓存
        /// </summary>
        /// <param name="tableList"></param>
        public void RemoveCacheList(List<TableEnum> tableList = null)
        {
            //无传入参数时，清空当前门店所有缓存
            if (tableList == null ||tableList.Count<1)
            {
                //清除当前商家的数据
                var allKeys = RedisManager.GetAllKeys($"luck.garvetra:{_WorkContext.CompCode}:*");
                // The pattern keeps the sweep to the current merchant. With CompCode "A01", a key
                // such as "luck.garvetra:A01:goods" matches, but a key under another merchant's
                // code does not. The key list is read once before any removal. Keys written after
                // that read are not cleared by this loop.
                foreach (string key in allKeys)
                {
                    // Each key goes to LuckCache.CacheInstance.Remove exactly as GetAllKeys
                    // returned it, with no prefix added or trimmed. If no keys match, the loop
                    // body never runs and the per-service calls below still go ahead. Keys are
                    // removed one at a time, so an exception on one key leaves the later keys in
                    // place and skips every service call after the loop.
                    LuckCache.CacheInstance.Remove(key);
                }

                // The per-service clears start only after the sweep has finished. Each call
                // creates a new service from the same _WorkContext whose CompCode built the sweep
                // pattern, and the calls run one after another. No result from them is checked
                // here. If any call throws, the rest of this list is not reached and the method
                // ends without getting to the return below.
                new ActivityService(_WorkContext).RemoveCacheList();

                // Up to RoomRegionService, the calls in this branch follow the same order as the
                // per-table checks in the second half of the method, one call per check. A service
                // can therefore be matched between the two lists by its position.
                new CashierAdvertService(_WorkContext).RemoveCacheList();

                new CashierSettingService(_WorkContext).RemoveCacheList();

                new ComboGoodsService(_WorkContext).RemoveCacheList();

                new StaffCommissionPlanService(_WorkContext).RemoveCacheList();

                new ConponService(_WorkContext).RemoveCacheList();

                new CustomFieldsService(_WorkContext).RemoveCacheList();

                new CustomPaymentTypeService(_WorkContext).RemoveCacheList();

                new CustomRemindService(_WorkContext).RemoveCacheList();

                new DoTaskLogService(_WorkContext).RemoveCacheList();

                new GoodsClassService(_WorkContext).RemoveCacheList();

                new GoodsSecondaryCodeService(_WorkContext).RemoveCacheList();

                new GoodsSpecsKeyService(_WorkContext).RemoveCacheList();

                new GoodsSpecsValueService(_WorkContext).RemoveCacheList();

                new MarketingGameService(_WorkContext).RemoveCacheList();

                new MarketingGamePrizeService(_WorkContext).RemoveCacheList();

                new MarketingGiftcardService(_WorkContext).RemoveCacheList();

                new MarketingMemTagService(_WorkContext).RemoveCacheList();

                new MarketingRemindService(_WorkContext).RemoveCacheList();

                new MasterService(_WorkContext).RemoveCacheList();

                new MasterRoleService(_WorkContext).RemoveCacheList();

                new MemberLevelService(_WorkContext).RemoveCacheList();

                new MemberLevelUpgradeUpgradeService(_WorkContext).RemoveCacheList();

                new MPConsigneeAddressService(_WorkContext).RemoveCacheList();

                new MPDeliveryInfoService(_WorkContext).RemoveCacheList();

                new MPDeliveryRuleSettingService(_WorkContext).RemoveCacheList();

                new MPFreightRulesTemplateService(_WorkContext).RemoveCacheList();

                new MpHomeSettingNoticeService(_WorkContext).RemoveCacheList();

                new MpMallOrderSettingService(_WorkContext).RemoveCacheList();

                new MpNoticeService(_WorkContext).RemoveCacheList();

                new MpSignRuleService(_WorkContext).RemoveCacheList();

                new OilsClassService(_WorkContext).RemoveCacheList();

                new OilsDiscountService(_WorkContext).RemoveCacheList();

                new OilsDiscountSpecruleSpecruleService(_WorkContext).RemoveCacheList();

                new OilsGoodsService(_WorkContext).RemoveCacheList();

                new OilsGunService(_WorkContext).RemoveCacheList();

                new ReservationItemService(_WorkContext).RemoveCacheList();

                new ReservationSchedulingGroupService(_WorkContext).RemoveCacheList();

                new ReservationSchedulingShiftService(_WorkContext).RemoveCacheList();

                new ReservationStaffSchedulingService(_WorkContext).RemoveCacheList();

                new ReservationTechnicianService(_WorkContext).RemoveCacheList();

                new ShopInfoService(_WorkContext).RemoveCacheList();

                new ShopPrintTemplateService(_WorkContext).RemoveCacheList();

                new ShopSmsChangeLogService(_WorkContext).RemoveCacheList();

                new SMSMsgTemplateService(_WorkContext).RemoveCacheList();

                new StaffInfoService(_WorkContext).RemoveCacheList();

                new StaffClassService(_WorkContext).RemoveCacheList();

                new SupplierInfoService(_WorkContext).RemoveCacheList();

                new SysArgumentService(_WorkContext).RemoveCacheList();

                // SysRefererConfigService is cleared through RemoveCache rather than
                // RemoveCacheList. Its check in the selective branch uses the same method, so both
                // paths clear it the same way.
                new SysRefererConfigService(_WorkContext).RemoveCache();

                new VenueInfoService(_WorkContext).RemoveCacheList();

                new VenueRegionService(_WorkContext).RemoveCacheList();

                new VenueTimeRuleService(_WorkContext).RemoveCacheList();

                new WxArticleService(_WorkContext).RemoveCacheList();

                new WxArticleCategoryService(_WorkContext).RemoveCacheList();

                new WxAutoSendTicketRuleService(_WorkContext).RemoveCacheList();

                new WxCardPackageService(_WorkContext).RemoveCacheList();

                new WxCardTicketService(_WorkContext).RemoveCacheList();

                new WxCustomMenuService(_WorkContext).RemoveCacheList();

                new WxFreightRulesTemplateService(_WorkContext).RemoveCacheList();

                new WxGroupSendMsgService(_WorkContext).RemoveCacheList();

                new WxMallAdvertService(_WorkContext).RemoveCacheList();

                new WxMallCollectionService(_WorkContext).RemoveCacheList();

                new WxMallConsigneeAddressService(_WorkContext).RemoveCacheList();

                new WxMallShelvesGoodsService(_WorkContext).RemoveCacheList();

                // WxMallShoppingCartService is cleared through RemoveAllCacheList, here and in the
                // selective branch. It is the only service in either list called through that
                // method name.
                new WxMallShoppingCartService(_WorkContext).RemoveAllCacheList();

                new WxMemRegConfigService(_WorkContext).RemoveCacheList();

                new WxReplyMsgService(_WorkContext).RemoveCacheList();

                new WxUserFansService(_WorkContext).RemoveCacheList();

                new MpPrintSettingService(_WorkContext).RemoveCacheList();

                new VenueComboService(_WorkContext).RemoveCacheList();

                new VenueSettingService(_WorkContext).RemoveCacheList();

                // These two calls reach services already called earlier in this list. They line up
                // with the MemberTag and MemberRemind checks in the selective branch, which reach
                // the same services as the MarketingMemTag and MarketingRemind checks.
                new MarketingMemTagService(_WorkContext).RemoveCacheList();

                new MarketingRemindService(_WorkContext).RemoveCacheList();

                new WxReplyMaterialService(_WorkContext).RemoveCacheList();

                new WxAutoReplyService(_WorkContext).RemoveCacheList();

                new WxAutoReplyDetailService(_WorkContext).RemoveCacheList();

                new WxCardService(_WorkContext).RemoveCacheList();

                // RoomRegionService and RoomInfoService have no TableEnum check in the selective
                // branch. A clear-all is the only way this method clears them.
                new RoomRegionService(_WorkContext).RemoveCacheList();

                new RoomInfoService(_WorkContext).RemoveCacheList();

                // Returning here stops the per-table checks below from running in the null case,
                // where tableList.Any would throw ArgumentNullException on the null source. An
                // empty list would reach those checks without error and match none of them, so for
                // an empty list the return only saves the scans.
                return;
            }
            //根据传入表名做缓存处理
            if (tableList.Any(m => m == TableEnum.Activity))
            {
                // Each TableEnum value has its own independent test, so one call can clear any
                // number of services. Calls follow the order of these checks, not the order of the
                // list, and a value that appears twice in the list still triggers only one call
                // per check. For example, {ShopInfo, Activity, Activity} clears ActivityService
                // once and then ShopInfoService once. Every check scans the list again, so the
                // cost is roughly the number of checks times the length of the list.
                new ActivityService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.CashierAdvertise))
            {
                // Enum names and service names do not always match. CashierAdvertise reaches
                // CashierAdvertService here. Further down, Combo, CommissionPlan, GoodsSecondary,
                // MemberLevelUpgrade and OilsDiscountSpecrule each reach a service with a
                // different name, so find the check for a value rather than inferring the service
                // from its name.
                new CashierAdvertService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.CashierSetting))
            {
                new CashierSettingService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.Combo))
            {
                new ComboGoodsService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.CommissionPlan))
            {
                new StaffCommissionPlanService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.Conpon))
            {
                new ConponService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.CustomFields))
            {
                new CustomFieldsService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.CustomPaymentType))
            {
                new CustomPaymentTypeService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.CustomRemind))
            {
                new CustomRemindService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.DoTaskLog))
            {
                new DoTaskLogService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.GoodsClass))
            {
                new GoodsClassService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.GoodsSecondary))
            {
                new GoodsSecondaryCodeService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.GoodsSpecsKey))
            {
                new GoodsSpecsKeyService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.GoodsSpecsValue))
            {
                new GoodsSpecsValueService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MarketingGame))
            {
                new MarketingGameService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MarketingGamePrize))
            {
                new MarketingGamePrizeService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MarketingGiftcard))
            {
                new MarketingGiftcardService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MarketingMemTag))
            {
                new MarketingMemTagService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MarketingRemind))
            {
                new MarketingRemindService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.Master))
            {
                new MasterService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MasterRole))
            {
                new MasterRoleService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MemberLevel))
            {
                new MemberLevelService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MemberLevelUpgrade))
            {
                new MemberLevelUpgradeUpgradeService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MPConsigneeAddress))
            {
                new MPConsigneeAddressService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MPDeliveryInfo))
            {
                new MPDeliveryInfoService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MPDeliveryRuleSetting))
            {
                new MPDeliveryRuleSettingService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MPFreightRulesTemplate))
            {
                new MPFreightRulesTemplateService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MpHomeSettingNotice))
            {
                new MpHomeSettingNoticeService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MpMallOrderSetting))
            {
                new MpMallOrderSettingService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MpNotice))
            {
                new MpNoticeService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MpSignRule))
            {
                new MpSignRuleService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.OilsClass))
            {
                new OilsClassService(_WorkContext).RemoveCacheList();
            }
            if (tableList.Any(m => m == TableEnum.OilsDiscount))
            {
                new OilsDiscountService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.OilsDiscountSpecrule))
            {
                new OilsDiscountSpecruleSpecruleService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.OilsGoods))
            {
                new OilsGoodsService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.OilsGun))
            {
                new OilsGunService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ReservationItem))
            {
                new ReservationItemService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ReservationSchedulingGroup))
            {
                new ReservationSchedulingGroupService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ReservationSchedulingShift))
            {
                new ReservationSchedulingShiftService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ReservationStaffScheduling))
            {
                new ReservationStaffSchedulingService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ReservationTechnician))
            {
                new ReservationTechnicianService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ShopInfo))
            {
                new ShopInfoService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ShopPrintTemplate))
            {
                new ShopPrintTemplateService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.ShopSmsChangeLog))
            {
                new ShopSmsChangeLogService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.SMSMsgTemplate))
            {
                new SMSMsgTemplateService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.StaffInfo))
            {
                new StaffInfoService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.StaffClass))
            {
                new StaffClassService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.SupplierInfo))
            {
                new SupplierInfoService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.SysArgument))
            {
                new SysArgumentService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.SysRefererConfig))
            {
                new SysRefererConfigService(_WorkContext).RemoveCache();
            }

            if (tableList.Any(m => m == TableEnum.VenueInfo))
            {
                new VenueInfoService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.VenueRegion))
            {
                new VenueRegionService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.VenueTimeRule))
            {
                new VenueTimeRuleService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxArticle))
            {
                new WxArticleService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxArticleCategory))
            {
                new WxArticleCategoryService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxAutoSendTicketRule))
            {
                new WxAutoSendTicketRuleService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxCardPackage))
            {
                new WxCardPackageService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxCardTicket))
            {
                new WxCardTicketService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxCustomMenu))
            {
                new WxCustomMenuService(_WorkContext).RemoveCacheList();
            }

            // WxFreightRulesTemplateService is called from this branch when its table is
            // selected, and from the clear-all branch.
            if (tableList.Any(m => m == TableEnum.WxFreightRulesTemplate))
            {
                new WxFreightRulesTemplateService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxGroupSendMsg))
            {
                new WxGroupSendMsgService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxMallAdvert))
            {
                new WxMallAdvertService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxMallCollection))
            {
                new WxMallCollectionService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxMallConsigneeAddress))
            {
                new WxMallConsigneeAddressService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxMallShelvesGoods))
            {
                new WxMallShelvesGoodsService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxMallShoppingCart))
            {
                new WxMallShoppingCartService(_WorkContext).RemoveAllCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxMemRegConfig))
            {
                new WxMemRegConfigService(_WorkContext).RemoveCacheList();
            }
            if (tableList.Any(m => m == TableEnum.WxReplyMsg))
            {
                new WxReplyMsgService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxUserFans))
            {
                new WxUserFansService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MpPrintSetting))
            {
                new MpPrintSettingService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.VenueCombo))
            {
                new VenueComboService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.VenueSetting))
            {
                new VenueSettingService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MemberTag))
            {
                // MemberTag reaches MarketingMemTagService, the same service that the
                // MarketingMemTag check calls further up. A list that holds both values therefore
                // clears that service twice, once for each check.
                new MarketingMemTagService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.MemberRemind))
            {
                // MemberRemind likewise reaches MarketingRemindService, which the MarketingRemind
                // check also calls, so each matching value adds one call.
                new MarketingRemindService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxReplyMaterial))
            {
                new WxReplyMaterialService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxAutoReply))
            {
                new WxAutoReplyService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxAutoReplyDetail))
            {
                new WxAutoReplyDetailService(_WorkContext).RemoveCacheList();
            }

            if (tableList.Any(m => m == TableEnum.WxCard))
            {
                // A TableEnum value that has no check in this chain, passed on its own, clears
                // nothing and raises no error. The clear-all branch keeps its own separate list of
                // calls, so a service added to one list is not reached from the other until it is
                // added there as well.
                new WxCardService(_WorkContext).RemoveCacheList();
            }
        }
    }
}

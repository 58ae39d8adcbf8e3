/*
 * Builds the two-level permission menu a company may see, starting from the modules granted by its
 * system type and version. Each add-on service is matched against the company's service records.
 * Unbought or expired services have permissions gathered for removal through
 * GeModulesByValueServiceLog. Services still in force pull extra modules from the full module
 * table into the working list. After removal, top-level modules of type 0 or 3 become menus with
 * their direct children attached, some shown only when a related permission exists. Every step
 * works on the one mutable list modultes, so later steps see what earlier ones added or removed.
 */
using Luck.Common.Core;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.SqlSugarOrm.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Newtonsoft.Json;
using Luck.Common.Extensions;
using System.Data;
using Dapper;
using SqlSugar;
using Newtonsoft.Json.Linq;
using Model = Luck.Server.Domain.Entities;
namespace Luck.Server.Application
{
    public partial class SoftModuleService : ServiceBase
    {
        /// <summary>
        ///  查询全部权限模块
        /// </summary>
        public List<SoftModuleDto> GetAllSystemVersionModules(int systemType, int versionId, int compId, string compcode, string agentTag, string shopid)
        {
            // The version's own modules form the working list. Every later step adds to or filters
            // this same list, and the returned tree is built only from what is left in it.
            var modultes = this.GetSystemVersionModules(systemType, versionId);
            // This empty list is never returned, because data is reassigned wholesale when the
            // tree is built.
            var data = new List<SoftModuleDto>();
            // CompModelType holds a comma-separated list of ModuleType numbers. It limits which
            // rows of the full module table the service cases below can draw from.
            var VerionId = Configs.AppSettingsValue("CompModelType", "");
            if (string.IsNullOrWhiteSpace(VerionId))
            {
                // With no setting, types 0 through 4 are allowed, so the query becomes select *
                // from tbl_v8_module where ModuleType in(0,1,2,3,4).
                VerionId = "0,1,2,3,4";
            }
            // The setting is placed into the SQL text exactly as read, so it must be a bare
            // comma-separated list of integers for the query to parse.
            string sql = string.Format(" select * from tbl_v8_module where ModuleType in({0}) ", VerionId);
            // noModels1 is the pool every service case draws from with Find, matching on the exact
            // Permissions string. Modules whose type is outside the setting can't be drawn in.
            var noModels1 = _ServerDapperHelper.Instance.Get<SoftModule>(sql);
            // This snapshot of the version's permission strings is taken before any service adds
            // modules. The ownership test below therefore sees only what the version itself
            // grants, never what an earlier service in the loop added.
            var noModelsId = modultes.Select(c => c.Permissions).ToList();
            // Every add-on service that exists, and the service records of this company and agent
            // tag. A service counts as bought when a record's ServiceName equals the
            // service's ServiceName.
            var welrelixValueAddedServiceDtos = new CompService().GetValueAddedServices();
            var compvalueservicelogDtos = new CompService().GetCompValueServiceLogs(compId, agentTag);
            // Permission strings gathered by GeModulesByValueServiceLog build up here across all
            // services, passed by ref. Whatever the list holds after the loop is stripped from the
            // working list before the tree is built.
            var permissions = new List<string>();
            // Services are handled in the order GetValueAddedServices returns them. That order
            // matters, because several cases share parent modules and guards, so an earlier
            // service can make a later one skip its additions.
            foreach (var item in welrelixValueAddedServiceDtos)
            {
                // Having no record with this exact service name means the service was never
                // bought. Names must match exactly, with no trimming or case folding.
                if (!compvalueservicelogDtos.Any(c => c.ServiceName == item.ServiceName))
                {
                    // Stays true unless the version itself already grants at least one of the
                    // service's listed permissions.
                    var notOwned = true;
                    if (!string.IsNullOrEmpty(item.Permissions))
                    {
                        // Entries are compared exactly as split, with no trimming. For example,
                        // Permissions "a,b" against a version granting "b" sets notOwned to false,
                        // so nothing is gathered and the version's module stays in place.
                        string[] ps = item.Permissions.Split(',');
                        for (int i = 0; i < ps.Length; i++)
                        {
                            if (noModelsId.Any(p => p == ps[i]))
                            {
                                notOwned = false;
                                break;
                            }
                        }
                    }
                    // Only a service that is neither bought nor covered by the version has its
                    // permissions gathered for removal.
                    if (notOwned)
                    {
                        // Receives the service name, the version snapshot, every service and every
                        // record, plus shopid. Any permissions it appends to the ref list are
                        // removed from the working list after the loop.
                        GeModulesByValueServiceLog(item.ServiceName, noModelsId, welrelixValueAddedServiceDtos, compvalueservicelogDtos, shopid, ref permissions);
                    }
                }
                else
                {
                    // If several records share the service name, only the first one is examined.
                    // Its IsPermanent and PassDate alone decide whether the service is still in
                    // force.
                    var log = compvalueservicelogDtos.FirstOrDefault(c => c.ServiceName == item.ServiceName);
                    if (log != null)
                    {
                        // Only IsPermanent values 0 and 3 are checked against an expiry date. Any
                        // other value goes straight to the switch with no date check at all.
                        if (log.IsPermanent == 0 || log.IsPermanent == 3)
                        {
                            // The pass date is formatted with the time fixed at 23:59:59, so the
                            // service stays in force through its whole last day. For example, a
                            // pass date on day D gives D 23:59:59. A call at D 18:00 still reaches
                            // the switch, while a call just after midnight on D+1 gathers the
                            // service for removal.
                            if (DateTime.Parse(log.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now)
                            {
                                // Unlike the unbought path, this path does not check the version's
                                // own permissions first. An expired service is gathered even when
                                // the version grants one of its permissions.
                                GeModulesByValueServiceLog(item.ServiceName, noModelsId, welrelixValueAddedServiceDtos, compvalueservicelogDtos, shopid, ref permissions);
                                // An expired service adds nothing, and continue moves straight on
                                // to the next service.
                                continue;
                            }
                        }
                        // Each case copies the service's modules from noModels1 into the working
                        // list. Most cases guard on their first or parent permission: when that
                        // permission is already present, continue skips the whole group, so
                        // missing children of an existing parent are not filled in. Nothing
                        // follows the switch inside the loop, so continue here ends the service
                        // just as break does.
                        switch (item.ServiceName)
                        {
                            // Each permission here has its own guard, so only the missing ones are
                            // added and none is added twice.
                            case "微信游戏":
                                if (!modultes.Any(c => c.Permissions == "marketing.wechat.game"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.wechat.game"));
                                if (!modultes.Any(c => c.Permissions == "marketing.wechat.game.valuegame3"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.wechat.game.valuegame3"));
                                if (!modultes.Any(c => c.Permissions == "marketing.wechat.game.alldaysign"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.wechat.game.alldaysign"));
                                if (!modultes.Any(c => c.Permissions == "marketing.wechat.game.answer"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.wechat.game.answer"));
                                if (!modultes.Any(c => c.Permissions == "marketing.wechat.game.recharge"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.wechat.game.recharge"));
                                if (!modultes.Any(c => c.Permissions == "marketing.activity.cardday"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.activity.cardday"));
                                if (!modultes.Any(c => c.Permissions == "marketing.activity.cardday.valuegame3"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.activity.cardday.valuegame3"));
                                if (!modultes.Any(c => c.Permissions == "marketing.activity.cardday.alldaysign"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.activity.cardday.alldaysign"));
                                if (!modultes.Any(c => c.Permissions == "marketing.activity.cardday.answer"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.activity.cardday.answer"));
                                if (!modultes.Any(c => c.Permissions == "marketing.activity.cardday.recharge"))
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.activity.cardday.recharge"));
                                break;
                            // Four independent groups are handled here. Each group is added in
                            // full only when its own parent permission is missing.
                            case "预约":
                                if (!modultes.Any(c => c.Permissions == "activitySub.activitiesAppointment"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesAppointment"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesAppointment.subscribeSetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesAppointment.subscribeLog"));
                                }
                                if (!modultes.Any(c => c.Permissions == "activitySub.activitiesBatch"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesBatch"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesBatch.usualBatch"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesBatch.privateBatch"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.activitiesBatch.historyBatch"));
                                }
                                if (!modultes.Any(c => c.Permissions == "activitySub.sleeveSetting"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.sleeveSetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.sleeveSetting.wxMembershipCardSetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.sleeveSetting.wxMembershipCardRecord"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.sleeveSetting.putSetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.sleeveSetting.putsettingnew"));
                                }
                                if (!modultes.Any(c => c.Permissions == "activitySub.shareSetting"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.shareSetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.shareSetting.sharePageSetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.shareSetting.shareDetail"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.shareSetting.shareRankingList"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "activitySub.shareSetting.shareWxQrcode"));
                                }
                                break;
                            // This case adds a single module, and the guard stops it from being
                            // added a second time.
                            case "小程序商城多人拼团":
                                if (modultes.Any(c => c.Permissions == "group.purchase")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "group.purchase"));
                                break;
                            case "会员签到":
                                if (modultes.Any(c => c.Permissions == "marketing.wechat.sign.in")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.wechat.sign.in"));
                                break;
                            // 推荐有礼, 新人有礼, 充值有礼 and 消费返利 all depend on the shared parent
                            // marketing.center.polite. Whichever of them adds that parent first,
                            // or the version itself, decides whether the others get their
                            // children.
                            case "推荐有礼":
                                if (modultes.Any(c => c.Permissions == "marketing.center.polite")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recommend.gift"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recommend.gift.newactivity"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.smallprogram.recommend.gift"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.recommendgiftrecord"));
                                break;
                            // This case uses the same guard as 推荐有礼. If that service or the
                            // version already supplied marketing.center.polite, none of these
                            // modules are added.
                            case "新人有礼":
                                if (modultes.Any(c => c.Permissions == "marketing.center.polite")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.addnewfriendsout"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.addnewfriendsout.newactivity"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.smallprogram.addnewfriendsout"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.recommendrecord"));
                                break;
                            case "充值有礼":
                                // Adds the parent together with its recharge-gift children, but
                                // only when the parent is missing from the working list.
                                if (!modultes.Any(c => c.Permissions == "marketing.center.polite"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recharge.gift"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recharge.gift.new"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.smallprogram.recharge.gift"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.redpacket.detail"));
                                }
                                if (modultes.Any(c => c.Permissions == "marketing.center.polite")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recharge.gift"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recharge.gift.new"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.smallprogram.recharge.gift"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.redpacket.detail"));
                                break;
                            case "消费返利":
                                // Same shape as 充值有礼, but with the consumption-rebate children. It
                                // shares the small-program recharge gift module and
                                // statistics.reports.redpacket.detail with that case.
                                if (!modultes.Any(c => c.Permissions == "marketing.center.polite"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.consume.full.scale"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.consume.full.scale.new"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.smallprogram.recharge.gift"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.redpacket.detail"));
                                }
                                if (modultes.Any(c => c.Permissions == "marketing.center.polite")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.consume.full.scale"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.consume.full.scale.new"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.smallprogram.recharge.gift"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.redpacket.detail"));
                                break;
                            // The whole coupon group is gated on marketing.center.conpon. That
                            // module also receives an extra child at the end of the tree step when
                            // marketing.center.conpon.beainformous is present.
                            case "优惠券":
                                if (modultes.Any(c => c.Permissions == "marketing.center.conpon")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.conpon"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.conpon.add.oilcoupon"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.conponbatchsend.list"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.smallprogramconpon"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.conponslowgiveset"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.past.period.rollback"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.unitelecoupon"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.couponuselogs"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.seckill.activitylist"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.seckill.add"));
                                break;
                            // The enterprise WeChat group is added in full only when the
                            // menu.enterprisenumbersSetting parent is absent.
                            case "企业微信小程序":
                                if (modultes.Any(c => c.Permissions == "menu.enterprisenumbersSetting")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.enterpriseWXSetting"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.enterpriseWelComeLanguage"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.enterpriseWXCustomerService"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.enterpriseWXGroupPush"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.auditPrompt"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.enterpriseWXLog"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.chatlogs"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.enterprisenumbersSetting.mediafiles"));
                                break;
                            case "会员标签":
                                if (modultes.Any(c => c.Permissions == "membership.contact.tags")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "membership.contact.tags"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "membership.contact.tags.setting"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "membership.contact.labelrule"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "membership.contact.automaticlabel"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "membership.contact.labelexport"));
                                break;
                            case "会员智能提醒":
                                if (modultes.Any(c => c.Permissions == "menu.messagenmobitoring")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.messagenmobitoring"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.messagenmobitoring.intelligence.setting"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.messagenmobitoring.wechatpush"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.messagenmobitoring.smspush"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.messagenmobitoring.batchpushmember"));
                                break;
                            // Besides the gift card modules, this group adds three modules named
                            // under marketing.center.smallprogramconpon, the prefix of a module
                            // the coupon case adds.
                            case "礼品卡":
                                if (modultes.Any(c => c.Permissions == "sundryManage.vipUpgrades.sendGiftCard")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "sundryManage.vipUpgrades.sendGiftCard"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "sundryManage.vipUpgrades.communityGroupActivity"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "sundryManage.vipUpgrades.sendGiftCard.groupList"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "sundryManage.vipUpgrades.sendGiftCard.activityRecord"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "sundryManage.vipUpgrades.sendGiftCard.activityLog"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "sundryManage.vipUpgrades.sendGiftCard.validationLog"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.smallprogramconpon.grouplist"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.smallprogramconpon.publictags"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.smallprogramconpon.recommendGift"));
                                break;
                            case "自助买单":
                                if (modultes.Any(c => c.Permissions == "WeChatSetting.selfPayment")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "WeChatSetting.selfPayment"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "WeChatSetting.selfPayment.modify.storename"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.self.pay.benefits"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.pay.receiptabnormity.list"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.deal.abnormity.audit"));
                                break;
                            // 微商城, 优惠券转赠, 不记名优惠券 and 赠送账户 all map to the single module
                            // WeChatSetting.integralmall. The first of them still in force adds
                            // it, and the rest stop at the guard.
                            case "微商城":
                                if (modultes.Any(c => c.Permissions == "WeChatSetting.integralmall")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "WeChatSetting.integralmall"));
                                break;
                            // Report modules and smartdevice modules are mixed in this group. All
                            // of them are gated on the first report permission alone.
                            case "智能灯控":
                                if (modultes.Any(c => c.Permissions == "statistics.reports.not.analysis")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.not.analysis"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.not.analysis.cycle"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "smartdevice"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "smartdevice.DeviceMenu"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "smartdevice.DeviceMenu.workorderprocessing"));
                                break;
                            // The guard checks only marketing.center.oil.gift, so the two report
                            // modules are added along with it whether or not another case has
                            // already placed them.
                            case "加油有礼":
                                if (modultes.Any(c => c.Permissions == "marketing.center.oil.gift")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.oil.gift"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.oil.gift.actico"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.oil.gift.oilgiftset"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.redpacket.detail"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.consume.redpacketsdetail"));
                                break;
                            case "会员裂变":
                                if (modultes.Any(c => c.Permissions == "marketing.center.polite.recommend.recommend.card")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recommend.recommend.card"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.polite.recommend.invite.card"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.recommendation.card.detail"));
                                break;
                            case "自动提成":
                                if (modultes.Any(c => c.Permissions == "statistics.reports.commissionshopdayst")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "statistics.reports.commissionshopdayst"));
                                break;
                            case "刷卡限制":
                                if (modultes.Any(c => c.Permissions == "menu.crated.limit")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.crated.limit"));
                                break;
                            case "赠品管理":
                                if (modultes.Any(c => c.Permissions == "goods.free.manager")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.free.manager"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.free.manager.premium"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.free.manager.redeem"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.free.manager.handsel.report"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.free.manager.handsel.back"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.free.manager.handsel.activity.report"));
                                break;
                            // The menu.oiladjustment module added here is what lets the oil detail
                            // and oil analysis children appear later. That happens only when this
                            // module ends up as a top-level menu.
                            case "油品改价":
                                if (modultes.Any(c => c.Permissions == "menu.oiladjustment")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.setup"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.record"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.popular"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.specifieddefault"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.shopsetup"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.specified"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.replaceprinting"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "menu.oiladjustment.replaceprintforoil"));
                                break;
                            case "优惠券转赠":
                                if (modultes.Any(c => c.Permissions == "WeChatSetting.integralmall")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "WeChatSetting.integralmall"));
                                break;
                            case "不记名优惠券":
                                if (modultes.Any(c => c.Permissions == "WeChatSetting.integralmall")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "WeChatSetting.integralmall"));
                                break;
                            case "油品账户":
                                if (modultes.Any(c => c.Permissions == "marketing.center.conpon.OilFiat")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "marketing.center.conpon.OilFiat"));
                                break;
                            // unipurchase.itemSpecMgr has its own guard, so it is added even when
                            // the spec group below is skipped.
                            case "商品规格":
                                if (!modultes.Any(c => c.Permissions == "unipurchase.itemSpecMgr"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "unipurchase.itemSpecMgr"));
                                }
                                if (modultes.Any(c => c.Permissions == "goods.manager.goodslist.specdevconfig")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.manager.goodslist.specdevconfig"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.manager.goodslist.specconfig"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.manager.goodslist.specconfiglogrecord"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "unipurchase.itemSpecMgr.logrecord"));
                                break;
                            // Both dining services share this case. 普通点餐 adds the app-setting and
                            // nctresr order groups, and 房台点餐 adds the table fee and table groups.
                            // Both then run the common blocks. When both services are in force,
                            // the second one finds the shared guards satisfied and skips those
                            // blocks.
                            case "普通点餐":
                            case "房台点餐":
                                if (item.ServiceName.Equals("普通点餐"))
                                {
                                    if (!modultes.Any(c => c.Permissions == "menu.catergeoryappset"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.catergeoryappset"));
                                    }
                                    if (!modultes.Any(c => c.Permissions == "menu.commodityappset"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.commodityappset"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.commodityappset.goods"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.commodityappset.hotgoods"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.commodityappset.sellPackage"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.commodityappset.waterrate"));
                                    }
                                    if (!modultes.Any(c => c.Permissions == "menu.actappset"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.actappset"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.actappset.billboard"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.actappset.tuisong"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.actappset.coupon"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.actappset.foodbanner"));
                                    }
                                    if (!modultes.Any(c => c.Permissions == "menu.shoptradeappset"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.shoptradeappset"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.shoptradeappset.sendset"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.shoptradeappset.pickupset"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.shoptradeappset.tableset"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "menu.shoptradeappset.roomapp"));
                                    }
                                    // The waiter-call setting is guarded separately from the
                                    // nctresr group below, so it can be added even when nctresr
                                    // already exists.
                                    if (!modultes.Any(c => c.Permissions == "nctresr.waitercallset"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.waitercallset"));
                                    }
                                    if (!modultes.Any(c => c.Permissions == "nctresr"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.orderMgr"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.PrintMgr")); modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.optnRecordRpt"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.commodityRpt"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.empPfmcRpt"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.empPfmcRpt.detail"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.itemSaleRptForWeik"));
                                    }
                                }
                                // The table surcharge setting is added only for room or table
                                // dining.
                                if (item.ServiceName.Equals("房台点餐"))
                                {
                                    if (!modultes.Any(c => c.Permissions == "nctresr.tableaddtionalfeeset"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.tableaddtionalfeeset"));
                                    }
                                }
                                // This block and the next are shared by both dining services.
                                if (!modultes.Any(c => c.Permissions == "menu.shoptradeappset.primarysetting"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "menu.shoptradeappset.primarysetting"));
                                }
                                if (!modultes.Any(c => c.Permissions == "nctresr.bizhoursetting"))
                                {
                                    modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.bizhoursetting"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.spekconfig"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.label.config"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.itemsrank"));
                                    modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.printSetForeWeik"));
                                }
                                // The table and area groups, again only for 房台点餐.
                                if (item.ServiceName.Equals("房台点餐"))
                                {
                                    if (!modultes.Any(c => c.Permissions == "nctresr.tablearea"))
                                    {
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.tablearea"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.tables"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.orderCenter"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.tablesgrouparea"));
                                        modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.tablegroup"));
                                    }
                                }
                                // The final shared block is gated on nctresr.qrcoderecord alone.
                                // It covers payment, devices, initialisation, operators and shop
                                // day settings.
                                if (modultes.Any(c => c.Permissions == "nctresr.qrcoderecord")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.qrcoderecord"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.paymentset"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.devmgr"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.devmgr.retail"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.init"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.operatorset"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.optntypeset"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "nctresr.shopday"));
                                break;
                            case "赠送账户":
                                if (modultes.Any(c => c.Permissions == "WeChatSetting.integralmall")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "WeChatSetting.integralmall"));
                                break;
                            case "商品多门店设置":
                                if (modultes.Any(c => c.Permissions == "goods.manager.goodslist.shoplimitconfig")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "goods.manager.goodslist.shoplimitconfig"));
                                break;
                            case "预付款":
                                if (modultes.Any(c => c.Permissions == "prepaid.view")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "prepaid.view"));
                                break;
                            // Every third-party voucher channel hangs under coupon.manager, and
                            // the group is added only when coupon.manager is absent.
                            case "第三方团购券":
                                if (modultes.Any(c => c.Permissions == "coupon.manager")) continue;
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.affbuy.new"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.affbuy"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.video"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.meituan"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.pmedical"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.ddspes"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.iqiyiest"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.proficuity"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.wherego"));
                                modultes.Add(noModels1.Find(c => c.Permissions == "coupon.manager.kswonderfet"));
                                break;
                        }
                    }
                }
            }
            // Removes every module whose permission was gathered, whether it came from the version
            // or from a service case. Removing a top-level module also hides all of its children,
            // because children are reached only through a top-level menu.
            if (permissions.Count > 0)
            {
                // Matching is exact and case-sensitive. For example, if permissions holds "x",
                // every module whose Permissions equals "x" is dropped, and "X" is left alone.
                modultes = modultes.Where(c => !permissions.Any(d => d == c.Permissions)).ToList();
            }
            // Only top-level modules (ParentId 0) of type 0 or 3 become menus, sorted by Sort.
            // Modules nested deeper than one child level are not placed in the tree.
            data = modultes.Where(c => c.ParentId == 0 && (c.ModuleType == 0 || c.ModuleType == 3)).OrderBy(d => d.Sort).Select(a => new SoftModuleDto { Id = a.Id, Title = a.Title, Permissions = a.Permissions, ParentId = a.ParentId, ClientType = a.ClientType }).ToList();
            // The checks below read data, which holds only the top-level menus. A child that
            // depends on another menu needs that menu at the top level, not just somewhere in the
            // working list.
            foreach (var item in data)
            {
                item.ChildSoftModule = new List<SoftModuleDto>();
                // Children are matched by parent Id and carry the same type rule as the top level,
                // 0 or 3. Order follows Sort.
                foreach (var tes in modultes.Where(c => c.ParentId == item.Id && (c.ModuleType == 0 || c.ModuleType == 3)).OrderBy(a => a.Sort).ToList().Where(c => c.ModuleType == 0 || c.ModuleType == 3))
                {
                    // A new DTO is built for each child, copying only Id, Title, Permissions,
                    // ParentId and ClientType. The checks below add it at most once.
                    var ta = new SoftModuleDto { Id = tes.Id, Title = tes.Title, Permissions = tes.Permissions, ParentId = tes.ParentId, ClientType = tes.ClientType };
                    // This check and the next add the child themselves, and use continue when
                    // their condition fails. After adding, control still runs into the if-else
                    // chain below and reaches its final else.
                    if (tes.Permissions == "statistics.reports.consume.goodstimedetail")
                    {
                        //老的不记名券不传权限到管理后台
                        var distillation = modultes.Any(c => c.Permissions == "marketing.informous.coupon");
                        // Without marketing.informous.coupon anywhere in the working list, the
                        // goods time report is left out of this menu.
                        if (!distillation) continue;
                        item.ChildSoftModule.Add(ta);
                    }
                    if (tes.Permissions == "statistics.reports.consume.reservationdetail")
                    {
                        //老的预付款模块就隐藏，不展示
                        var distillation = modultes.Any(c => c.Permissions == "statistics.reports.consume.payment");
                        // The reservation detail report is shown only when
                        // statistics.reports.consume.payment is present.
                        if (!distillation) continue;
                        item.ChildSoftModule.Add(ta);
                    }
                    // Exactly one branch of this chain runs for each child. A child with none of
                    // the listed permissions falls through to the final else.
                    if (tes.Permissions == "statistics.reports.consume.goodsgivedetail")
                    {
                        //老的优惠券转赠不传权限到管理后台
                        if (modultes.Any(c => c.Permissions == "statistics.reports.consume.goodsgivedetail"))
                        {
                            item.ChildSoftModule.Add(ta);
                        }
                    }
                    else if (tes.Permissions == "statistics.reports.consume.oildetail")
                    {
                        // This checks data, the top-level menus, so menu.oiladjustment must be a
                        // root module of type 0 or 3 for the oil detail report to show.
                        if (data.Any(c => c.Permissions == "menu.oiladjustment"))
                        {
                            item.ChildSoftModule.Add(ta);
                        }
                    }
                    else if (tes.Permissions == "data.analysis.oilsanalysis")
                    {
                        // Uses the same top-level test as the oil detail report, so both oil
                        // children appear or vanish together.
                        if (data.Any(c => c.Permissions == "menu.oiladjustment"))
                        {
                            item.ChildSoftModule.Add(ta);
                        }
                    }
                    else if (tes.Permissions == "statistics.reports.consume.daughtercarddetail")
                    {
                        // Shown only when a top-level WeChatSetting.giftcardinterests menu exists.
                        if (data.Any(c => c.Permissions == "WeChatSetting.giftcardinterests"))
                        {
                            item.ChildSoftModule.Add(ta);
                        }
                    }
                    else if (tes.Permissions == "data.analysis.recommendanalysis")
                    {
                        // Requires marketing.wechat.game as a top-level menu. The 微信游戏 case can
                        // supply that module when the version lacks it.
                        if (data.Any(c => c.Permissions == "marketing.wechat.game"))
                        {
                            item.ChildSoftModule.Add(ta);
                        }
                    }
                    else if (tes.Permissions == "goods.manager.goodslist.setprice")
                    {
                        // Unlike the data checks above, this one searches the whole working list,
                        // children included.
                        if (modultes.Any(c => c.Permissions == "marketing.informous.coupon"))
                        {
                            item.ChildSoftModule.Add(ta);
                        }
                    }
                    else if (item.ChildSoftModule.IndexOf(ta) == -1)
                    {
                        item.ChildSoftModule.Add(ta);
                    }
                }
                // After the ordinary children, the coupon menu gains
                // marketing.center.conpon.beainformous as a child. This happens whenever that
                // module is in the working list, whatever its own ParentId or type.
                if (item.Permissions == "marketing.center.conpon")
                {
                    if (modultes.Any(a => a.Permissions == "marketing.center.conpon.beainformous")) {
                        var Instructions = modultes.Find(c => c.Permissions == "marketing.center.conpon.beainformous");
                        // ParentId is set to the coupon menu's Id rather than copied, so the DTO
                        // names this menu as its parent. It is appended after the Sort-ordered
                        // children.
                        item.ChildSoftModule.Add(new SoftModuleDto { Id = Instructions.Id, Title = Instructions.Title, Permissions = Instructions.Permissions, ParentId = item.Id, ClientType = Instructions.ClientType });
                    }
                }
            }
            // Only the two-level tree is returned. A menu with no qualifying children still
            // appears, with an empty child list.
            return data;
        }
    }
}

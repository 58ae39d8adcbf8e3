/*
 * Builds the module and permission data for a store from three sources: the version-to-module
 * rows, the module table, and the store's purchased value-added services.
 * GetSoftModuleJsonCacheByCompInfo caches one JSON string per lower-cased compcode. On a miss, it
 * collects Permissions text from GetSystemVersionModules, which tries the in-process
 * globalSoftModules dictionary, then LuckCache, then the database through
 * GetAllModulesBySystemVersion and GetVersionModules. GeModulesByValueServiceLog turns one service
 * name into permission strings and uses GetRestaurantPermissions for the two ordering services.
 * FlushCache and RemoveCompModule clear both cache layers, so they must build keys in exactly the
 * same format as the readers.
 */
using Luck.Common.Extensions;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Server.Application
{
    public partial class SoftModuleService : ServiceBase
    {
        /// <summary>
        /// 获取系统模块
        /// </summary>
        /// <param name="systemType">系统类型</param>
        /// <param name="versionId">系统版本id</param>
        /// <returns></returns>
        public List<SoftModule> GetSystemVersionModules(int systemType, int versionId)
        {
            // This key format must match the one built in FlushCache, or a flush leaves stale
            // entries behind.
            string key = $"global:module:{systemType}_{versionId}";
            List<SoftModule> allModules = new List<SoftModule>();
            // The in-process dictionary is checked before the shared cache. Only a miss or an
            // empty entry falls through to LuckCache, whose loader runs the database query.
            if (!ServerGlobalManager.globalSoftModules.TryGetValue(key, out allModules))
            {
                // On this path the key was absent from the dictionary. The loader lambda captures
                // systemType and versionId, so the list it produces belongs to the same system and
                // version that built the key.
                allModules = LuckCache.CacheInstance.Get(key, () => GetAllModulesBySystemVersion(systemType, versionId));
                // TryAdd is a no-op if another thread stored the key first; this call still
                // returns the list it loaded itself.
                ServerGlobalManager.globalSoftModules.TryAdd(key, allModules);
            }
            else if (allModules == null || !allModules.Any())
            {
                // Here the dictionary already held the key, but its list was null or empty, as
                // when a version had no modules at first load. The shared cache and its loader are
                // asked again instead of returning the empty result.
                allModules = LuckCache.CacheInstance.Get(key, () => GetAllModulesBySystemVersion(systemType, versionId));
                ServerGlobalManager.globalSoftModules.TryAdd(key, allModules);
            }
            // On a dictionary hit this is the same list instance held in globalSoftModules, so a
            // caller that adds to or removes from it changes what every later call for this key
            // receives.
            return allModules;
        }
        /// <summary>
        /// The ids arrive as strings. They must format like the ints used in
        /// GetSystemVersionModules, for example "1" and "5" giving global:module:1_5. The entry is
        /// cleared from both the in-process dictionary and the shared cache.
        /// </summary>
        public void FlushCache(string systemType, string versionId)
        {
            // Strings are inserted exactly as given. A systemType of "01" builds
            // global:module:01_5, which never equals the key built from the int 1, so that flush
            // would remove nothing.
            string key = $"global:module:{systemType}_{versionId}";
            // TryRemove returns false without throwing when the key is absent, so flushing a
            // version that was never loaded does nothing here. The removed list is discarded.
            ServerGlobalManager.globalSoftModules.TryRemove(key, out _);
            // With the shared entry removed as well, the next GetSystemVersionModules call for
            // this version misses in both layers and reaches GetAllModulesBySystemVersion.
            LuckCache.CacheInstance.Remove(key);
        }
        /// <summary>
        /// 获取版本模块
        /// </summary>
        /// <param name="versionId"></param>
        /// <returns></returns>
        List<int> GetVersionModules(int versionId)
        {
            // Returns one int per ModuleId row for the version, with VersionId bound as a named
            // parameter. A module listed twice for a version appears twice in the joined string,
            // which an IN list accepts.
            return _ServerDapperHelper.Instance.Get<int>("select ModuleId from tbl_v8_version_module where VersionId=@VersionId", new { VersionId = versionId });
        }
        /// <summary>
        /// 获取系统模块
        /// </summary>
        /// <param name="systemType"></param>
        /// <param name="versionId"></param>
        /// <returns></returns>
        List<SoftModule> GetAllModulesBySystemVersion(int systemType, int versionId)
        {
            // Module ids are joined with commas, for example 3, 7 and 9 become "3,7,9", and that
            // text is placed directly into the IN lists below.
            var modules = GetVersionModules(versionId).ListToString(",");
            // With no version modules the query is skipped and an empty list is returned, since an
            // empty IN () list would not be valid SQL.
            if (!string.IsNullOrWhiteSpace(modules))
            {
                // CompModelType must be a comma-separated list of integers because it is inserted
                // as-is into the IN clause. When it is unset, module types 0 to 4 are allowed.
                var compModelType = Configs.AppSettingsValue("CompModelType", "");
                // IsNullOrWhiteSpace also treats a setting made only of spaces as unset, so such a
                // value falls back to the default list instead of producing an empty IN ().
                if(string.IsNullOrWhiteSpace(compModelType))
                {
                    compModelType = "0,1,2,3,4";
                }
                // A module is included when its own id is listed or when its parent is listed, so
                // children of a granted module come along with it. Only State=1 rows for the given
                // system type are returned.
                string sql = $" select * from tbl_v8_module where SystemType={systemType} and State=1 and (Id in ({modules}) or ParentId in ({modules})) and ModuleType in({compModelType}) ";
                // Only one level of children is reached. With modules "3,7", module 12 whose
                // ParentId is 7 is returned, but module 20 whose ParentId is 12 is not, unless 12
                // is itself in the version list. A row matching both Id and ParentId is returned
                // once, because the filter runs row by row over one table.
                return _ServerDapperHelper.Instance.Get<SoftModule>(sql);
            }
            // An empty list comes back rather than null. GetSystemVersionModules stores this empty
            // entry, and its null-or-empty branch asks the shared cache again on later calls.
            return new List<SoftModule>();
        }
        //获取商户裸装开关
        public IsOpenWelrelixPngDto GetAgentIsOpenWelrelixPng(string agentaccount)
        {
            string IsOpenWelrelixPng = string.Empty;
            // Account is bound as a parameter, and only the IsOpenWelrelixPng column is selected.
            // Other members of the returned DTO, such as the AgentAccount read by
            // GetCompIsOpenWelrelixPng, are not filled by this query.
            var sql = " SELECT IsOpenWelrelixPng FROM sys_agent_info WHERE Account =@Account ";
            return _ServerDapperHelper.Instance.Single<IsOpenWelrelixPngDto>(sql, new { Account = agentaccount });
        }//获取门店裸装开关
        /// <summary>
        /// Returns the store's own switch together with its AgentAccount, so a caller can also look
        /// up the merchant-level switch through GetAgentIsOpenWelrelixPng.
        /// </summary>
        public IsOpenWelrelixPngDto GetCompIsOpenWelrelixPng(int compid)
        {
            string IsOpenWelrelixPng = string.Empty;
            string agentaccount = string.Empty;
            // The int is written inside quotes, so compid 42 produces WHERE ID ='42'. Both columns
            // are mapped by name onto the DTO, giving the store switch and the merchant account in
            // one row.
            var sql = $" SELECT IsOpenWelrelixPng,AgentAccount FROM tbl_complist WHERE ID ='{compid}' ";
            return _ServerDapperHelper.Instance.Single<IsOpenWelrelixPngDto>(sql);
        }
        /// <summary>
        /// 从增值服务计算权限
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="permiss"></param>
        /// <param name="allservice"></param>
        /// <param name="alllog"></param>
        /// <param name="shopid"></param>
        /// <param name="permissions"></param>
        void GeModulesByValueServiceLog(string serviceName, List<string> permiss, List<WelrelixValueAddedService> allservice, List<WelrelixValueServiceLog> alllog,string shopid, ref List<string> permissions)
        {
            // Matching is on the exact service-name text, and a name with no case adds nothing.
            // Nothing here checks for strings already present, so calling twice with the same name
            // adds its strings twice. The permiss, allservice, alllog and shopid arguments are
            // read only by the ordering case.
            switch (serviceName)
            {
                // Grants five marketing games. Each is a head permission followed by its view,
                // add, edit and delete actions, 25 strings in all.
                case "微信游戏":
                    permissions.Add("marketing.center.fruit");
                    permissions.Add("marketing.center.fruit.view");
                    permissions.Add("marketing.center.fruit.add");
                    permissions.Add("marketing.center.fruit.edit");
                    permissions.Add("marketing.center.fruit.delete");

                    permissions.Add("marketing.center.shake");
                    permissions.Add("marketing.center.shake.view");
                    permissions.Add("marketing.center.shake.add");
                    permissions.Add("marketing.center.shake.edit");
                    permissions.Add("marketing.center.shake.delete");

                    permissions.Add("marketing.center.egg");
                    permissions.Add("marketing.center.egg.view");
                    permissions.Add("marketing.center.egg.add");
                    permissions.Add("marketing.center.egg.edit");
                    permissions.Add("marketing.center.egg.delete");

                    permissions.Add("marketing.center.scratch");
                    permissions.Add("marketing.center.scratch.view");
                    permissions.Add("marketing.center.scratch.add");
                    permissions.Add("marketing.center.scratch.edit");
                    permissions.Add("marketing.center.scratch.delete");

                    permissions.Add("marketing.center.wheel");
                    permissions.Add("marketing.center.wheel.view");
                    permissions.Add("marketing.center.wheel.add");
                    permissions.Add("marketing.center.wheel.edit");
                    permissions.Add("marketing.center.wheel.delete");
                    break;
                // Covers the order-center reservation list, reservation project and parameter
                // settings, the H5 cashier reservation actions and technician management. They are
                // all granted together with no further checks.
                case "预约":
                    permissions.Add("order.center.reservation");
                    permissions.Add("order.center.reservation.view");
                    permissions.Add("order.center.reservation.detail");
                    permissions.Add("reservation.manager.project");
                    permissions.Add("reservation.manager.project.view");
                    permissions.Add("reservation.manager.project.add");
                    permissions.Add("reservation.manager.project.edit");
                    permissions.Add("reservation.manager.project.delete");
                    permissions.Add("reservation.manager.project.detail");

                    permissions.Add("reservation.manager.param");
                    permissions.Add("reservation.manager.param.view");
                    permissions.Add("reservation.manager.param.save");

                    permissions.Add("h5.cashier.order.reservation");
                    permissions.Add("h5.cashier.order.reservation.view");
                    permissions.Add("h5.cashier.order.reservation.detail");
                    permissions.Add("h5.cashier.order.reservation.cancle");
                    permissions.Add("h5.cashier.order.reservation.createorder");
                    permissions.Add("h5.cashier.order.reservation.add");


                    permissions.Add("reservation.manager.technician");
                    permissions.Add("reservation.manager.technician.view");
                    permissions.Add("reservation.manager.technician.add");
                    permissions.Add("reservation.manager.technician.edit");
                    permissions.Add("reservation.manager.technician.delete");

                    break;
                // Cases like this one add only the head permission, with no view, add, edit or
                // delete actions beneath it.
                case "小程序商城多人拼团":
                    permissions.Add("marketing.center.multgroup");
                    break;
                case "会员签到":
                    permissions.Add("marketing.center.signin");
                    break;
                case "推荐有礼":
                    permissions.Add("marketing.center.activity.referer");
                    permissions.Add("marketing.center.activity.referer.view");
                    permissions.Add("marketing.center.activity.referer.add");
                    permissions.Add("marketing.center.activity.referer.edit");
                    permissions.Add("marketing.center.activity.referer.delete");
                    break;
                case "新人有礼":
                    permissions.Add("marketing.center.activity.register");
                    permissions.Add("marketing.center.activity.register.view");
                    permissions.Add("marketing.center.activity.register.add");
                    permissions.Add("marketing.center.activity.register.edit");
                    permissions.Add("marketing.center.activity.register.delete");
                    break;
                case "充值有礼":
                    permissions.Add("marketing.center.activity.topup");
                    permissions.Add("marketing.center.activity.topup.view");
                    permissions.Add("marketing.center.activity.topup.add");
                    permissions.Add("marketing.center.activity.topup.edit");
                    permissions.Add("marketing.center.activity.topup.delete");

                    // These strings are added exactly as written, with the acitvity spelling.
                    // Changing the spelling changes the permission string that is granted.
                    permissions.Add("app.workbench.acitvity.topup");
                    permissions.Add("app.workbench.acitvity.topup.view");
                    permissions.Add("app.workbench.acitvity.topup.add");
                    permissions.Add("app.workbench.acitvity.topup.edit");
                    permissions.Add("app.workbench.acitvity.topup.delete");
                    break;
                case "消费返利":
                    permissions.Add("app.workbench.acitvity.consume");
                    permissions.Add("app.workbench.acitvity.consume.view");
                    permissions.Add("app.workbench.acitvity.consume.add");
                    permissions.Add("app.workbench.acitvity.consume.edit");
                    permissions.Add("app.workbench.acitvity.consume.delete");

                    permissions.Add("marketing.center.activity.consume");
                    permissions.Add("marketing.center.activity.consume.view");
                    permissions.Add("marketing.center.activity.consume.add");
                    permissions.Add("marketing.center.activity.consume.edit");
                    permissions.Add("marketing.center.activity.consume.delete");
                    break;
                // One service spans three front ends: marketing-center coupon management including
                // statistics and sending, H5 cashier write-off, and the app workbench coupon entry
                // with its own write-off action.
                case "优惠券":
                    permissions.Add("marketing.center.conpon");
                    permissions.Add("marketing.center.conpon.view");
                    permissions.Add("marketing.center.conpon.add");
                    permissions.Add("marketing.center.conpon.edit");
                    permissions.Add("marketing.center.conpon.delete");
                    permissions.Add("marketing.center.conpon.conponstatistics");
                    permissions.Add("marketing.center.conpon.conponsend");

                    permissions.Add("h5.cashier.conpon.writeoff");
                    permissions.Add("app.workbench.conpon.writeoff");


                    permissions.Add("app.workbench.conpon");

                    break;
                // This group has no view, add, edit and delete set. Its nine strings are the head
                // permission plus eight separately named actions.
                case "企业微信小程序":
                    permissions.Add("marketing.center.qywechat");
                    permissions.Add("marketing.center.qywechat.manger");
                    permissions.Add("marketing.center.qywechat.shouquan");
                    permissions.Add("marketing.center.qywechat.returnvisite");
                    permissions.Add("marketing.center.qywechat.kehulist");
                    permissions.Add("marketing.center.qywechat.addreturnvisite");
                    permissions.Add("marketing.center.qywechat.modifyreturnvisite");
                    permissions.Add("marketing.center.qywechat.delreturnvisite");
                    permissions.Add("marketing.center.qywechat.tongbu");
                    break;
                case "会员标签":
                    permissions.Add("marketing.center.membertag.tag");
                    permissions.Add("marketing.center.membertag.tag.view");
                    permissions.Add("marketing.center.membertag.tag.add");
                    permissions.Add("marketing.center.membertag.tag.edit");
                    permissions.Add("marketing.center.membertag.tag.delete");
                    break;
                case "会员智能提醒":
                    permissions.Add("marketing.center.memremind");
                    permissions.Add("marketing.center.memremind.view");
                    permissions.Add("marketing.center.memremind.add");
                    permissions.Add("marketing.center.memremind.edit");
                    permissions.Add("marketing.center.memremind.delete");
                    break;

                // Gift cards use open, close, export and section actions alongside view, add, edit
                // and delete, which makes nine strings with the head included.
                case "礼品卡":
                    permissions.Add("marketing.center.giftcard");
                    permissions.Add("marketing.center.giftcard.open");
                    permissions.Add("marketing.center.giftcard.close");
                    permissions.Add("marketing.center.giftcard.export");
                    permissions.Add("marketing.center.giftcard.section");
                    permissions.Add("marketing.center.giftcard.delete");
                    permissions.Add("marketing.center.giftcard.edit");
                    permissions.Add("marketing.center.giftcard.add");
                    permissions.Add("marketing.center.giftcard.view");
                    break;
                case "自助买单":
                    permissions.Add("marketing.center.selfpay");
                    permissions.Add("marketing.center.selfpay.add");
                    permissions.Add("marketing.center.selfpay.edit");
                    permissions.Add("marketing.center.selfpay.delete");
                    permissions.Add("marketing.center.selfpay.qrcode");
                    break;
                case "微商城":
                    permissions.Add("wechat.mall");
                    break;
                case "智能灯控":
                    permissions.Add("h5.cashier.venue.smartlight");
                    permissions.Add("h5.cashier.venue.smartlight.delete");
                    permissions.Add("h5.cashier.venue.smartlight.add");
                    permissions.Add("h5.cashier.venue.smartlight.setting");
                    permissions.Add("h5.cashier.venue.smartlight.view");
                    break;
                case "加油有礼":
                    permissions.Add("marketing.center.activity.oil");
                    permissions.Add("marketing.center.activity.oil.view");
                    permissions.Add("marketing.center.activity.oil.add");
                    permissions.Add("marketing.center.activity.oil.edit");
                    permissions.Add("marketing.center.activity.oil.delete");
                    break;
                // This case grants a save action in place of the usual add, edit and delete.
                case "会员裂变":
                    permissions.Add("marketing.center.memberfission");
                    permissions.Add("marketing.center.memberfission.view");
                    permissions.Add("marketing.center.memberfission.save");
                    break;
                case "自动提成":
                    permissions.Add("staff.automaticcommission");
                    break;
                case "刷卡限制":
                    permissions.Add("oils.membershipcard.limit");
                    break;
                case "赠品管理":
                    permissions.Add("goods.giveaway.manage");
                    permissions.Add("goods.giveaway.manage.view");
                    permissions.Add("goods.giveaway.manage.add");
                    permissions.Add("goods.giveaway.manage.edit");
                    permissions.Add("goods.giveaway.manage.delete");
                    permissions.Add("goods.giveaway.manage.export");
                    permissions.Add("goods.giveaway.manage.import");
                    break;
                // Price changes come in two schedules, timelimit and timing, each with add, edit
                // and delete. A manage entry and a log entry are added as well, ten strings in
                // all.
                case "油品改价":
                    permissions.Add("oils.pricechange.manage");
                    permissions.Add("oils.pricechange.timelimit");
                    permissions.Add("oils.pricechange.timelimit.add");
                    permissions.Add("oils.pricechange.timelimit.edit");
                    permissions.Add("oils.pricechange.timelimit.delete");
                    permissions.Add("oils.pricechange.timing");
                    permissions.Add("oils.pricechange.timing.add");
                    permissions.Add("oils.pricechange.timing.edit");
                    permissions.Add("oils.pricechange.timing.delete");
                    permissions.Add("oils.pricechange.log");
                    break;
                // Adds a single string under the marketing.center.conpon prefix. The head coupon
                // permissions are not added here; they come from the coupon case.
                case "不记名优惠券":
                    permissions.Add("marketing.center.conpon.anoanymous");
                    break;
                case "油品账户":
                    permissions.Add("oils.oilsaccount");
                    break;
                // Grants both goods.goodsflavor and the goods.manager.goodsflavor group with its
                // view, add, edit and delete actions.
                case "商品规格":
                    permissions.Add("goods.goodsflavor");
                    permissions.Add("goods.manager.goodsflavor");
                    permissions.Add("goods.manager.goodsflavor.view");
                    permissions.Add("goods.manager.goodsflavor.add");
                    permissions.Add("goods.manager.goodsflavor.edit");
                    permissions.Add("goods.manager.goodsflavor.delete");
                    break;
                // The two ordering services share one block, so this block runs once for each of
                // them that appears in the caller's service list.
                case "普通点餐":
                case "房台点餐":
                    // Both service names must exist in allservice. Their Id values are read inside
                    // every lookup below, whichever of the two names triggered this case.
                    var ptdcservice = allservice.FirstOrDefault(p => p.ServiceName == "普通点餐");
                    var ftdcservice = allservice.FirstOrDefault(p => p.ServiceName == "房台点餐");
                    // Exactly one of the three branches below runs, chosen by which restaurant
                    // permissions the store already holds: neither, ordinary only, or room only.
                    // When permiss holds both, no branch runs and this case adds nothing.
                    if (!(permiss.Contains("restaurant.consume.shop.restaurantordinary") || permiss.Contains("restaurant.consume.shop.restaurantroom")))
                    {
                        // Runs only when the store holds neither restaurant permission. A log
                        // entry counts for this store if IsPermanent is 0 or 1 (matched on any
                        // shop) or if it is 2 or 3 and its ShopID equals shopid. When no such
                        // entry exists for either ordering service, all three restaurant
                        // permission groups are granted.
                        if (!alllog.Any(p => (p.ServiceId == ptdcservice.Id || p.ServiceId == ftdcservice.Id) && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                        {
                            // When this grant runs, no log entry matched either service. The
                            // per-service checks below therefore leave both model flags false and
                            // add nothing more.
                            GetRestaurantPermissions(1, ref permissions);
                            GetRestaurantPermissions(2, ref permissions);
                            GetRestaurantPermissions(3, ref permissions);
                        }
                        // For each service, the model flag records that some log entry counts for
                        // this store. The permanent flag is then set from the second, date-aware
                        // test.
                        bool ptdcmodel = false, ptdcmodelpermanent = false;
                        // The match test is the same one used in the combined check above,
                        // narrowed to the ordinary-ordering service id.
                        if (alllog.Any(p => p.ServiceId == ptdcservice.Id && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                        {
                            ptdcmodel = true;
                            // ptdcmodelpermanent becomes true only when no matching log passes
                            // this test. The test accepts IsPermanent 1, IsPermanent 2 on this
                            // shop, and IsPermanent 0 or 3 whose PassDate is still ahead of now.
                            // For 3 the shop must also match. PassDate is stretched to 23:59:59,
                            // so an entry stays in force through its whole last day.
                            if (!alllog.Any(p => p.ServiceId == ptdcservice.Id && ((p.IsPermanent == 1) || (p.IsPermanent == 0 && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now) || (p.IsPermanent == 2 && p.ShopID == shopid) || (p.IsPermanent == 3 && p.ShopID == shopid && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now))))
                            {
                                ptdcmodelpermanent = true;
                            }
                        }
                        bool ftdcmodel = false, ftdcmodelpermanent = false;
                        if (alllog.Any(p => p.ServiceId == ftdcservice.Id && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                        {
                            ftdcmodel = true;
                            // This mirrors the ordinary-ordering check above, applied to the
                            // room-ordering service id.
                            if (!alllog.Any(p => p.ServiceId == ftdcservice.Id && ((p.IsPermanent == 1) || (p.IsPermanent == 0 && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now) || (p.IsPermanent == 2 && p.ShopID == shopid) || (p.IsPermanent == 3 && p.ShopID == shopid && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now))))
                            {
                                ftdcmodelpermanent = true;
                            }
                        }
                        // The two flag pairs decide which groups are added. Both services together
                        // give groups 1, 2 and 3. One service alone gives its own group plus 3. If
                        // both services match but neither flag is set, nothing is added.
                        if (ptdcmodel && ftdcmodel)
                        {
                            // Worked cases: both permanent flags true gives groups 1, 2 and 3.
                            // Only the ordinary flag true gives group 1 alone, and only the room
                            // flag true gives group 2 alone; group 3 is not added in either of
                            // these two cases.
                            if (ptdcmodelpermanent && ftdcmodelpermanent)
                            {
                                GetRestaurantPermissions(1, ref permissions);
                                GetRestaurantPermissions(2, ref permissions);
                                GetRestaurantPermissions(3, ref permissions);
                            }
                            else if (ptdcmodelpermanent && !ftdcmodelpermanent)
                            {
                                GetRestaurantPermissions(1, ref permissions);
                            }
                            else if (!ptdcmodelpermanent && ftdcmodelpermanent)
                            {
                                GetRestaurantPermissions(2, ref permissions);
                            }
                        }
                        else if (ptdcmodel && !ftdcmodel)
                        {
                            // With only ordinary ordering matched, groups 1 and 3 are added when
                            // its flag is set. Otherwise this path adds nothing.
                            if (ptdcmodelpermanent)
                            {
                                GetRestaurantPermissions(1, ref permissions);
                                GetRestaurantPermissions(3, ref permissions);
                            }
                        }
                        else if (!ptdcmodel && ftdcmodel)
                        {
                            // ptdcmodel is false on this path, so ptdcmodelpermanent is still
                            // false and only ftdcmodelpermanent matters.
                            if (!ptdcmodelpermanent && ftdcmodelpermanent)
                            {
                                GetRestaurantPermissions(2, ref permissions);
                                GetRestaurantPermissions(3, ref permissions);
                            }
                        }
                    }
                    else if (permiss.Contains("restaurant.consume.shop.restaurantordinary") && !permiss.Contains("restaurant.consume.shop.restaurantroom"))
                    {
                        // The store already has ordinary ordering here, so only the room-ordering
                        // service is examined. At most group 2 is added, and group 3 is not added
                        // on this path.
                        bool ftdcmodel = false, ftdcmodelpermanent = false;
                        if (alllog.Any(p => p.ServiceId == ftdcservice.Id && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                        {
                            ftdcmodel = true;
                            if (!alllog.Any(p => p.ServiceId == ftdcservice.Id && ((p.IsPermanent == 1) || (p.IsPermanent == 0 && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now) || (p.IsPermanent == 2 && p.ShopID == shopid) || (p.IsPermanent == 3 && p.ShopID == shopid && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now))))
                            {
                                ftdcmodelpermanent = true;
                            }
                        }
                        if (ftdcmodel && ftdcmodelpermanent)
                        {
                            GetRestaurantPermissions(2, ref permissions);
                        }
                    }
                    else if (!(permiss.Contains("restaurant.consume.shop.restaurantordinary") || !permiss.Contains("restaurant.consume.shop.restaurantroom")))
                    {
                        bool ptdcmodel = false, ptdcmodelpermanent = false;
                        if (alllog.Any(p => p.ServiceId == ptdcservice.Id && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                        {
                            ptdcmodel = true;
                            if (!alllog.Any(p => p.ServiceId == ptdcservice.Id && ((p.IsPermanent == 1) || (p.IsPermanent == 0 && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now) || (p.IsPermanent == 2 && p.ShopID == shopid) || (p.IsPermanent == 3 && p.ShopID == shopid && DateTime.Parse(p.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now))))
                            {
                                ptdcmodelpermanent = true;
                            }
                        }
                        // As in the branch above, only the missing service's group can be added,
                        // here group 1, and group 3 is not added.
                        if (ptdcmodel && ptdcmodelpermanent)
                        {
                            GetRestaurantPermissions(1, ref permissions);
                        }
                    }
                    break;
                case "赠送账户":
                    permissions.Add("member.account.giveaccount");
                    break;
                case "商品多门店设置":
                    permissions.Add("goods.manager.goodsshopsetting");
                    break;
                case "预付款":
                    permissions.Add("consumption.advancepayment");
                    break;
                // Grants the third-party group-buying coupon module, its shop settings and coupon
                // write-off in the management area, plus write-off entries for both the H5 and app
                // cashiers.
                case "第三方团购券":
                    permissions.Add("groupbuying.manager.groupbuyingcouponotherside");
                    permissions.Add("groupbuying.manager.shopset");
                    permissions.Add("groupbuying.manager.shopset.view");
                    permissions.Add("groupbuying.manager.shopset.operation");
                    permissions.Add("groupbuying.manager.couponwriteoff");
                    permissions.Add("groupbuying.manager.couponwriteoff.view");
                    permissions.Add("groupbuying.manager.couponwriteoff.operation");
                    permissions.Add("h5.cashier.groupbuyingcouponwriteoff");
                    permissions.Add("app.cashier.groupbuyingcouponwriteoff");
                    break;
            }
        }

        /// <summary>
        /// type 1 is ordinary ordering, 2 is room ordering and 3 is back-kitchen and restaurant
        /// orders. Any other value adds nothing. The scan and kitchen sets are checked before
        /// adding, so repeated calls add them once. The leading restaurantordinary and
        /// restaurantroom strings are added on every call.
        /// </summary>
        void GetRestaurantPermissions(int type, ref List<string> permissions)
        {
            switch (type)
            {
                case 1:
                    permissions.Add("restaurant.consume.shop.restaurantordinary");
                    // Each block is keyed on its head permission. A list that already holds only
                    // the head string will not get the sub-permissions either.
                    if (!permissions.Contains("pc.consume.shop.restaurant.scan"))
                    {
                        permissions.Add("pc.consume.shop.restaurant.scan");
                        permissions.Add("pc.consume.shop.restaurant.scan.qrcode");
                        permissions.Add("pc.consume.shop.restaurant.scan.addqrcode");
                        permissions.Add("pc.consume.shop.restaurant.scan.deleteqrcode");
                        permissions.Add("pc.consume.shop.restaurant.scan.seting");
                    }
                    if (!permissions.Contains("app.consume.shop.restaurant.scan"))
                    {
                        permissions.Add("app.consume.shop.restaurant.scan");
                        permissions.Add("app.consume.shop.restaurant.scan.qrcode");
                        permissions.Add("app.consume.shop.restaurant.scan.addqrcode");
                        permissions.Add("app.consume.shop.restaurant.scan.deleteqrcode");
                        permissions.Add("app.consume.shop.restaurant.scan.seting");
                    }
                    break;
                case 2:
                    // Room ordering adds only this one string. Unlike type 1, it carries no scan
                    // sub-permissions.
                    permissions.Add("restaurant.consume.shop.restaurantroom");
                    break;
                case 3:
                    // Each kitchen setting is guarded on its own, so a list that already holds one
                    // of them still receives the other.
                    if(!permissions.Contains("shop.backkitchen.seting"))
                    {
                        permissions.Add("shop.backkitchen.seting");
                    }
                    if (!permissions.Contains("shop.app.backkitchen.seting"))
                    {
                        permissions.Add("shop.app.backkitchen.seting");
                    }
                    // Each of these two blocks adds eleven strings: the head permission plus view,
                    // receiving, rejection, callno, eat, print, details, revokeorder, returnfood
                    // and unlock.
                    if (!permissions.Contains("h5.cashier.order.cunsume.restaurant"))
                    {
                        permissions.Add("h5.cashier.order.cunsume.restaurant");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.view");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.receiving");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.rejection");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.callno");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.eat");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.print");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.details");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.revokeorder");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.returnfood");
                        permissions.Add("h5.cashier.order.cunsume.restaurant.unlock");
                    }
                    if (!permissions.Contains("app.cashier.order.cunsume.restaurant"))
                    {
                        permissions.Add("app.cashier.order.cunsume.restaurant");
                        permissions.Add("app.cashier.order.cunsume.restaurant.view");
                        permissions.Add("app.cashier.order.cunsume.restaurant.receiving");
                        permissions.Add("app.cashier.order.cunsume.restaurant.rejection");
                        permissions.Add("app.cashier.order.cunsume.restaurant.callno");
                        permissions.Add("app.cashier.order.cunsume.restaurant.eat");
                        permissions.Add("app.cashier.order.cunsume.restaurant.print");
                        permissions.Add("app.cashier.order.cunsume.restaurant.details");
                        permissions.Add("app.cashier.order.cunsume.restaurant.revokeorder");
                        permissions.Add("app.cashier.order.cunsume.restaurant.returnfood");
                        permissions.Add("app.cashier.order.cunsume.restaurant.unlock");
                    }
                    break;
            }
        }
        /// <summary>
        /// 获取门店的模块权限 json
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        public string GetSoftModuleJsonCacheByCompInfo(string compcode, int compId, string agentTag, int systemType, int versionId, string shopId)
        {
            // The cache key depends only on the lower-cased compcode. A change of system type,
            // version or purchased services keeps serving the old JSON until RemoveCompModule
            // clears this key. agentTag moves to the last argument position in the inner call.
            return LuckCache.CacheInstance.Get($"CompModule:{compcode.ToLower()}:All", () => GetSoftModuleJsonByCompInfo(compcode, compId, systemType, versionId, shopId, agentTag));
        }
        /// <summary>
        /// 获取门店的模块权限 json
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        string GetSoftModuleJsonByCompInfo(string compcode, int compId, int systemType, int versionId, string shopId, string agentTag)
        {
            // Each module's Permissions text is collected and joined with commas, then combined
            // with the store's value-added services to build the final JSON.
            var perms = GetSystemVersionModules(systemType, versionId).Select(p => p.Permissions).ToList();
            // For example, two modules whose Permissions are "a.view" and "b.edit" are passed on
            // as "a.view,b.edit". compcode, systemType and versionId are not used past this point;
            // compId, agentTag and shopId go on to the value-service step.
            return GetSoftModuleJsonByValueService(perms.ListToString(","), compId, agentTag, shopId);
        }
        /// <summary>
        /// 清空当前门店权限
        /// </summary>
        /// <param name="compId"></param>
        public void RemoveCompModule(string compId,string compCode)
        {
            // compCode is lower-cased here to match the key built in
            // GetSoftModuleJsonCacheByCompInfo; a case mismatch would leave the cached JSON in
            // place.
            string key = $"global:CompModule:{compId}";
            // The two keys are removed independently, and compId and compCode are not checked
            // against each other. A mismatched pair clears a different store under each key.
            LuckCache.CacheInstance.Remove(key);
            // After this removal, the next GetSoftModuleJsonCacheByCompInfo call for the compcode
            // goes through its loader and rebuilds the JSON. The per-version module lists stay
            // cached until FlushCache clears them.
            LuckCache.CacheInstance.Remove($"CompModule:{compCode.ToLower()}:All");
        }
    }
}

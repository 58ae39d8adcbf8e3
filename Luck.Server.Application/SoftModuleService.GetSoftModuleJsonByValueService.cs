/*
 * Works out which permission keys a caller ends up with: it starts from a comma-separated key list
 * and adds the key groups of every extra paid service that the company still has active.
 * GetSoftModuleJsonByValueService loads the company's service records once and then runs one block
 * per service. Each block skips the service if its top-level key is already present, picks the
 * first matching record for this shop, and appends a fixed set of keys if that record is still
 * valid. The joined list is returned as a string. GetSystemVersionModulesByClient filters a
 * version's module list down to a single client type.
 */
using Luck.Common.Extensions;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Server.Application
{
    /// <summary>
    /// 说明：SoftModuleService
    /// </summary>
    public partial class SoftModuleService : ServiceBase
    {

        /// <summary>
        ///根据激活值服务来获取角色和系统模块
        /// </summary>
        public string GetSoftModuleJsonByValueService(string modulejson,int compId,string agentTag,string shopid )
        {
            // The service records are read once for the pair of compId and agentTag, and every
            // block below searches this same collection, so each service name is looked up in
            // memory and not fetched again.
            var nvslogs = new CompService().GetCompValueServiceLogs(compId, agentTag);
            // A null modulejson throws here, before anything else is checked. An empty string
            // splits into one empty entry, and input duplicates are kept, because every later test
            // only asks whether a key is present.
            List<string> list = modulejson.Split(',').ToList();
            //含有功能则添加 节点
            if (nvslogs != null && nvslogs.Any())
            {
                //判断是否有权限 
                if (!list.Contains("goods.giveaway.manage"))
                {
                    // A record counts for this shop when its service name matches and either
                    // IsPermanent is 0 or 1 (these apply whatever the ShopID), or IsPermanent is 2
                    // or 3 and its ShopID equals shopid. Example: a record with IsPermanent 3 and
                    // ShopID "A" matches when shopid is "A" but not when it is "B". Only the first
                    // match is used, and the same test is repeated in every block below.
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "赠品管理" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    // If no record matches, the input is left as it is and the next service is
                    // checked.
                    if (nvslog!=null)
                    {
                        // IsPermanent 1 or 2 grants the service with no date check. For 0 or 3 the
                        // record needs a PassDate above zero whose ToShortValue form is not
                        // earlier than today's. Example: IsPermanent 0 with PassDate 0 grants
                        // nothing; IsPermanent 3 with a PassDate that is not before today grants
                        // the keys.
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            // Only the top-level key guards this block, so any of the six child
                            // keys that were already in the input get appended a second time.
                            list.Add("goods.giveaway.manage");
                            list.Add("goods.giveaway.manage.view");
                            list.Add("goods.giveaway.manage.add");
                            list.Add("goods.giveaway.manage.edit");
                            list.Add("goods.giveaway.manage.delete");
                            list.Add("goods.giveaway.manage.export");
                            list.Add("goods.giveaway.manage.import");
                        }
                    }
                }
                // The price-change block follows the same find, match and validity steps, and it
                // is guarded only by its top-level key.
                if (!list.Contains("oils.pricechange.manage"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "油品改价" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            // The grant covers the top-level key, two sub-groups (timelimit and
                            // timing, each with add, edit and delete), and the log key.
                            list.Add("oils.pricechange.manage");
                            list.Add("oils.pricechange.timelimit");
                            list.Add("oils.pricechange.timelimit.add");
                            list.Add("oils.pricechange.timelimit.edit");
                            list.Add("oils.pricechange.timelimit.delete");
                            list.Add("oils.pricechange.timing");
                            list.Add("oils.pricechange.timing.add");
                            list.Add("oils.pricechange.timing.edit");
                            list.Add("oils.pricechange.timing.delete");
                            list.Add("oils.pricechange.log");
                        }
                    }
                }
                // The next blocks (automatic commission, card limit, anonymous coupon, oil
                // account) each grant a single key under the same shop and validity rules.
                if (!list.Contains("staff.automaticcommission"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "自动提成" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("staff.automaticcommission");
                        }
                    }
                }
                // A single key is granted when the matching record is still valid.
                if (!list.Contains("oils.membershipcard.limit"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "刷卡限制" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("oils.membershipcard.limit");
                        }
                    }
                }
                // The key is spelled "conpon.anoanymous" here and in the Contains test, so the
                // guard and the added value agree.
                if (!list.Contains("marketing.center.conpon.anoanymous"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "不记名优惠券" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("marketing.center.conpon.anoanymous");
                        }
                    }
                }
                // A single key is granted, guarded by that same key.
                if (!list.Contains("oils.oilsaccount"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "油品账户" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("oils.oilsaccount");
                        }
                    }
                }

                // Goods flavor grants its own key and may also add the spec-management group,
                // which has its own guard.
                if (!list.Contains("goods.goodsflavor"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "商品规格" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("goods.goodsflavor");
                            // The spec-management group can already be in the input without the
                            // goods.goodsflavor key, so its head key is checked before its five
                            // keys are added.
                            if (!list.Any(x => x == "goods.manager.goodsflavor"))//规格管理
                            {
                                list.Add("goods.manager.goodsflavor");
                                list.Add("goods.manager.goodsflavor.view");
                                list.Add("goods.manager.goodsflavor.add");
                                list.Add("goods.manager.goodsflavor.edit");
                                list.Add("goods.manager.goodsflavor.delete");
                            }
                        }
                    }
                }
                // Ordinary ordering adds its own key and then five dependent groups. Each group is
                // guarded by its head key, so a group already in the input is not added twice.
                if (!list.Contains("restaurant.consume.shop.restaurantordinary"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "普通点餐" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("restaurant.consume.shop.restaurantordinary");
                            // The PC and app scan-code groups are added only through ordinary
                            // ordering; the room-ordering block below does not add them.
                            if (!list.Any(x => x == "pc.consume.shop.restaurant.scan"))
                            {
                                list.Add("pc.consume.shop.restaurant.scan");
                                list.Add("pc.consume.shop.restaurant.scan.qrcode");
                                list.Add("pc.consume.shop.restaurant.scan.addqrcode");
                                list.Add("pc.consume.shop.restaurant.scan.deleteqrcode");
                                list.Add("pc.consume.shop.restaurant.scan.seting");
                            }
                            if (!list.Any(x => x == "app.consume.shop.restaurant.scan"))
                            {
                                list.Add("app.consume.shop.restaurant.scan");
                                list.Add("app.consume.shop.restaurant.scan.qrcode");
                                list.Add("app.consume.shop.restaurant.scan.addqrcode");
                                list.Add("app.consume.shop.restaurant.scan.deleteqrcode");
                                list.Add("app.consume.shop.restaurant.scan.seting");
                            }
                            // The back-kitchen settings keys and both cashier restaurant groups
                            // are also added by room ordering. These guards, and the matching ones
                            // there, make sure they appear once when both services are active.
                            if (!list.Any(x => x == "shop.backkitchen.seting"))
                            {
                                list.Add("shop.backkitchen.seting");
                            }
                            if (!list.Any(x => x == "shop.app.backkitchen.seting"))
                            {
                                list.Add("shop.app.backkitchen.seting");
                            }
                            // The h5 and app cashier restaurant groups hold the same eleven action
                            // suffixes under different prefixes.
                            if (!list.Any(x => x == "h5.cashier.order.cunsume.restaurant"))
                            {
                                list.Add("h5.cashier.order.cunsume.restaurant");
                                list.Add("h5.cashier.order.cunsume.restaurant.view");
                                list.Add("h5.cashier.order.cunsume.restaurant.receiving");
                                list.Add("h5.cashier.order.cunsume.restaurant.rejection");
                                list.Add("h5.cashier.order.cunsume.restaurant.callno");
                                list.Add("h5.cashier.order.cunsume.restaurant.eat");
                                list.Add("h5.cashier.order.cunsume.restaurant.print");
                                list.Add("h5.cashier.order.cunsume.restaurant.details");
                                list.Add("h5.cashier.order.cunsume.restaurant.revokeorder");
                                list.Add("h5.cashier.order.cunsume.restaurant.returnfood");
                                list.Add("h5.cashier.order.cunsume.restaurant.unlock");
                            }
                            if (!list.Any(x => x == "app.cashier.order.cunsume.restaurant"))
                            {
                                list.Add("app.cashier.order.cunsume.restaurant");
                                list.Add("app.cashier.order.cunsume.restaurant.view");
                                list.Add("app.cashier.order.cunsume.restaurant.receiving");
                                list.Add("app.cashier.order.cunsume.restaurant.rejection");
                                list.Add("app.cashier.order.cunsume.restaurant.callno");
                                list.Add("app.cashier.order.cunsume.restaurant.eat");
                                list.Add("app.cashier.order.cunsume.restaurant.print");
                                list.Add("app.cashier.order.cunsume.restaurant.details");
                                list.Add("app.cashier.order.cunsume.restaurant.revokeorder");
                                list.Add("app.cashier.order.cunsume.restaurant.returnfood");
                                list.Add("app.cashier.order.cunsume.restaurant.unlock");
                            }
                        }
                    }
                }
                // Room ordering runs after ordinary ordering. If both are active, the shared
                // groups are already present here, so only the room key itself is added.
                if (!list.Contains("restaurant.consume.shop.restaurantroom"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "房台点餐" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            // The grant is the room key plus the back-kitchen and cashier
                            // restaurant groups, with no scan-code groups.
                            list.Add("restaurant.consume.shop.restaurantroom");
                            if (!list.Any(x => x == "shop.backkitchen.seting"))
                            {
                                list.Add("shop.backkitchen.seting");
                            }
                            if (!list.Any(x => x == "shop.app.backkitchen.seting"))
                            {
                                list.Add("shop.app.backkitchen.seting");
                            }
                            if (!list.Any(x => x == "h5.cashier.order.cunsume.restaurant"))
                            {
                                list.Add("h5.cashier.order.cunsume.restaurant");
                                list.Add("h5.cashier.order.cunsume.restaurant.view");
                                list.Add("h5.cashier.order.cunsume.restaurant.receiving");
                                list.Add("h5.cashier.order.cunsume.restaurant.rejection");
                                list.Add("h5.cashier.order.cunsume.restaurant.callno");
                                list.Add("h5.cashier.order.cunsume.restaurant.eat");
                                list.Add("h5.cashier.order.cunsume.restaurant.print");
                                list.Add("h5.cashier.order.cunsume.restaurant.details");
                                list.Add("h5.cashier.order.cunsume.restaurant.revokeorder");
                                list.Add("h5.cashier.order.cunsume.restaurant.returnfood");
                                list.Add("h5.cashier.order.cunsume.restaurant.unlock");
                            }
                            if (!list.Any(x => x == "app.cashier.order.cunsume.restaurant"))
                            {
                                list.Add("app.cashier.order.cunsume.restaurant");
                                list.Add("app.cashier.order.cunsume.restaurant.view");
                                list.Add("app.cashier.order.cunsume.restaurant.receiving");
                                list.Add("app.cashier.order.cunsume.restaurant.rejection");
                                list.Add("app.cashier.order.cunsume.restaurant.callno");
                                list.Add("app.cashier.order.cunsume.restaurant.eat");
                                list.Add("app.cashier.order.cunsume.restaurant.print");
                                list.Add("app.cashier.order.cunsume.restaurant.details");
                                list.Add("app.cashier.order.cunsume.restaurant.revokeorder");
                                list.Add("app.cashier.order.cunsume.restaurant.returnfood");
                                list.Add("app.cashier.order.cunsume.restaurant.unlock");
                            }
                        }
                    }
                }

                // Gift account, multi-shop goods setting and advance payment each grant one key
                // under the usual rules.
                if (!list.Contains("member.account.giveaccount"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "赠送账户" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("member.account.giveaccount");
                        }
                    }
                }
                // A single key is granted, guarded by that same key.
                if (!list.Contains("goods.manager.goodsshopsetting"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "商品多门店设置" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("goods.manager.goodsshopsetting");
                        }
                    }
                }
                // A single key is granted, guarded by that same key.
                if (!list.Contains("consumption.advancepayment"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "预付款" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("consumption.advancepayment");
                        }
                    }
                }
                // Reservation grants the most keys: three reservation keys plus eight dependent
                // groups covering staff scheduling, reservation management and the cashier views.
                if (!list.Contains("order.center.reservation"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "预约" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            // These three keys are added without their own guard, just like the
                            // other top-level keys.
                            list.Add("order.center.reservation");
                            list.Add("order.center.reservation.view");
                            list.Add("order.center.reservation.detail");
                            // The three scheduling groups (shift, group, staff) are each checked
                            // on their head key. The staff group has bindgroup and setrests in
                            // place of add, edit and delete.
                            if (!list.Any(x => x == "staff.manager.schedule.shift"))
                            {
                                list.Add("staff.manager.schedule.shift");
                                list.Add("staff.manager.schedule.shift.view");
                                list.Add("staff.manager.schedule.shift.add");
                                list.Add("staff.manager.schedule.shift.edit");
                                list.Add("staff.manager.schedule.shift.delete");
                            }
                            if (!list.Any(x => x == "staff.manager.schedule.group"))
                            {
                                list.Add("staff.manager.schedule.group");
                                list.Add("staff.manager.schedule.group.view");
                                list.Add("staff.manager.schedule.group.add");
                                list.Add("staff.manager.schedule.group.edit");
                                list.Add("staff.manager.schedule.group.delete");
                            }
                            if (!list.Any(x => x == "staff.manager.schedule.staff"))
                            {
                                list.Add("staff.manager.schedule.staff");
                                list.Add("staff.manager.schedule.staff.view");
                                list.Add("staff.manager.schedule.staff.bindgroup");
                                list.Add("staff.manager.schedule.staff.setrests");
                            }
                            // The project and param groups are reservation settings. Param has
                            // only view and save.
                            if (!list.Any(x => x == "reservation.manager.project"))
                            {
                                list.Add("reservation.manager.project");
                                list.Add("reservation.manager.project.view");
                                list.Add("reservation.manager.project.add");
                                list.Add("reservation.manager.project.edit");
                                list.Add("reservation.manager.project.delete");
                                list.Add("reservation.manager.project.detail");
                            }
                            if (!list.Any(x => x == "reservation.manager.param"))
                            {
                                list.Add("reservation.manager.param");
                                list.Add("reservation.manager.param.view");
                                list.Add("reservation.manager.param.save");
                            }
                            // The h5 cashier reservation group has six keys. The app group further
                            // down also has an edit key, so the two are not symmetric.
                            if (!list.Any(x => x == "h5.cashier.order.reservation"))
                            {
                                list.Add("h5.cashier.order.reservation");
                                list.Add("h5.cashier.order.reservation.view");
                                list.Add("h5.cashier.order.reservation.detail");
                                list.Add("h5.cashier.order.reservation.cancle");
                                list.Add("h5.cashier.order.reservation.createorder");
                                list.Add("h5.cashier.order.reservation.add");
                            }
                            if (!list.Any(x => x == "reservation.manager.technician"))
                            {
                                list.Add("reservation.manager.technician");
                                list.Add("reservation.manager.technician.view");
                                list.Add("reservation.manager.technician.add");
                                list.Add("reservation.manager.technician.edit");
                                list.Add("reservation.manager.technician.delete");
                            }
                            // This is the last group in the reservation block. The block has no
                            // else branch, so when the record is expired none of the eight groups
                            // are added.
                            if (!list.Any(x => x == "app.cashier.order.reservation"))
                            {
                                list.Add("app.cashier.order.reservation");
                                list.Add("app.cashier.order.reservation.view");
                                list.Add("app.cashier.order.reservation.detail");
                                list.Add("app.cashier.order.reservation.cancle");
                                list.Add("app.cashier.order.reservation.createorder");
                                list.Add("app.cashier.order.reservation.add");
                                list.Add("app.cashier.order.reservation.edit");
                            }
                        }
                    }
                }
                // The third-party group-buying coupon grants nine keys with no per-group guards.
                // Any of the shop-setting, write-off or cashier write-off keys already in the
                // input are duplicated.
                if (!list.Contains("groupbuying.manager.groupbuyingcouponotherside"))
                {
                    var nvslog = nvslogs.FirstOrDefault(p => p.ServiceName == "第三方团购券" && ((p.ShopID == shopid && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (nvslog != null)
                    {
                        if (nvslog.IsPermanent == 1 || nvslog.IsPermanent == 2 || (nvslog.PassDate > 0 && !(nvslog.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())))
                        {
                            list.Add("groupbuying.manager.groupbuyingcouponotherside");
                            list.Add("groupbuying.manager.shopset");
                            list.Add("groupbuying.manager.shopset.view");
                            list.Add("groupbuying.manager.shopset.operation");
                            list.Add("groupbuying.manager.couponwriteoff");
                            list.Add("groupbuying.manager.couponwriteoff.view");
                            list.Add("groupbuying.manager.couponwriteoff.operation");
                            list.Add("h5.cashier.groupbuyingcouponwriteoff");
                            list.Add("app.cashier.groupbuyingcouponwriteoff");
                        }
                    }
                }
            }

            // When no service records exist, the result is just the split input joined again with
            // commas, with no keys added.
            return list.ListToString(",");
        }
        /// <summary>
        /// Returns the modules of one system type and version that belong to a single client type,
        /// using GetSystemVersionModules from elsewhere in this partial class.
        /// </summary>
        public List<Domain.Entities.SoftModule> GetSystemVersionModulesByClient(int systemType, int versionId, int clientType)
        {
            // The full module list for the system type and version is fetched first; filtering by
            // client happens in memory.
            var list = GetSystemVersionModules(systemType, versionId);
            // The list is scanned once here and again by the Where below. The result is the same
            // as the filter alone would give.
            if (list.Any(p => p.ClientType == clientType))
            {
                return list.Where(p => p.ClientType == clientType).ToList();
            }
            else
            {
                // When no module has this client type, callers get a new empty list instead of
                // null, so they can enumerate it without a null check.
                return new List<SoftModule>();
            }
        }
    }
}

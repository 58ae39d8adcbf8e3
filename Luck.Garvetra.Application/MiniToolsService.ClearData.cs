/*
 * Resets a company's stored data in groups: each public method deletes every row whose CompID
 * matches the given company from a fixed set of repositories, and some then re-create default
 * rows. Several methods take a comma-separated type string whose codes "1", "2" and "3" pick the
 * groups to clear. After the deletes and any inserts, each method calls _UnitOfWork.Commit once
 * and writes an operation log entry with the commit outcome. When the commit succeeds, it also
 * drops the cache entries of the affected tables through RemoveCacheList. The caller gets a new
 * ToResultJson: status 1 with "000000" on success, or status 0 with "009902" otherwise.
 */
using Luck.Common.Extensions;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application;

public partial class MiniToolsService : ServiceBase
{
    /// <summary>
    /// 清空会员营销数据
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearMember(int CompId, string type)
    {
        // The result object only carries the commit status used for the log; the caller receives a
        // new ToResultJson built from that status below.
        ToResultJson result = new ToResultJson();
        //缓存
        List<TableEnum> removeCacheTables = new List<TableEnum>();

        // Split on comma with no trimming, so "1,3" yields ["1","3"] and clears the Wx group and
        // the coupon group, while "1, 3" yields " 3", which matches no code; a null type throws
        // here before anything is deleted.
        var types = type.Split(',');

        // Codes are matched as whole strings, so a repeated code such as "1,1" still clears this
        // group once, and "12" matches neither "1" nor "2".
        if (types.Contains("1"))
        {
            //微信公共服务号文章
            _WxArticleRepository.Delete(m => m.CompID == CompId);
            //微信公共服务号文章栏目
            _WxArticleCategoryRepository.Delete(m => m.CompID == CompId);
            //自动发优质券规则
            _WxAutoSendTicketRuleRepository.Delete(m => m.CompID == CompId);
            //微信卡券包
            _WxCardPackageRepository.Delete(m => m.CompID == CompId);
            //微信会员
            _WxCardTicketRepository.Delete(m => m.CompID == CompId);
            //微信会员优惠券使用记录
            _WxCardTicketUseLogRepository.Delete(m => m.CompID == CompId);
            //微信自定义菜单
            _WxCustomMenuRepository.Delete(m => m.CompID == CompId);
            //运费模板
            _WxFreightRulesTemplateRepository.Delete(m => m.CompID == CompId);
            //模板群发记录
            _WxGroupSendMsgRepository.Delete(m => m.CompID == CompId);
            //商城轮播图
            _WxMallAdvertRepository.Delete(m => m.CompID == CompId);
            //商城收藏
            _WxMallCollectionRepository.Delete(m => m.CompID == CompId);
            //收货地址
            _WxMallConsigneeAddressRepository.Delete(m => m.CompID == CompId);
            //评价
            _WxMallEvaluationRepository.Delete(m => m.CompID == CompId);
            //配送方式
            _WxMallOrderReceivingWayRepository.Delete(m => m.CompID == CompId);
            //商品管理
            _WxMallShelvesGoodsRepository.Delete(m => m.CompID == CompId);
            //购物车
            _WxMallShoppingCartRepository.Delete(m => m.CompID == CompId);
            //服务号会员
            _WxMemberRepository.Delete(m => m.CompID == CompId);
            //会员注册
            _WxMemRegConfigRepository.Delete(m => m.CompID == CompId);
            //推送模板
            _WxPushMsgTemplateRepository.Delete(m => m.CompID == CompId);
            //自动回复设置
            _WxReplyMsgRepository.Delete(m => m.CompID == CompId);
            //微信用户
            _WxUserFansRepository.Delete(m => m.CompID == CompId);

            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.WxArticle);
            removeCacheTables.Add(TableEnum.WxArticleCategory);
            removeCacheTables.Add(TableEnum.WxCardTicket);
            removeCacheTables.Add(TableEnum.WxMallAdvert);
            removeCacheTables.Add(TableEnum.WxMallCollection);
            removeCacheTables.Add(TableEnum.WxMallConsigneeAddress);
            removeCacheTables.Add(TableEnum.WxMallEvaluation);
            removeCacheTables.Add(TableEnum.WxMallOrderReceivingWay);
            removeCacheTables.Add(TableEnum.WxMallShelvesGoods);
            removeCacheTables.Add(TableEnum.WxMallShoppingCart);
            removeCacheTables.Add(TableEnum.WxMember);
            removeCacheTables.Add(TableEnum.WxMemRegConfig);
            removeCacheTables.Add(TableEnum.WxPushMsgTemplate);
            removeCacheTables.Add(TableEnum.WxReplyMsg);
            removeCacheTables.Add(TableEnum.WxUserFans);
            removeCacheTables.Add(TableEnum.Rule);
            removeCacheTables.Add(TableEnum.WxReplyMsg);
        }
        // Activities are removed together with their logs; only the Activity table is queued for
        // cache eviction.
        if (types.Contains("2"))
        {
            //活动库
            _ActivityRepository.Delete(m => m.CompID == CompId);
            //活动库日志
            _ActivityLogRepository.Delete(m => m.CompID == CompId);

            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.Activity);
        }
        // Coupon definitions go together with their send and use logs; only ConponInfo is queued
        // for cache eviction.
        if (types.Contains("3"))
        {
            //优惠券
            _ConponInfoRepository.Delete(m => m.CompID == CompId);
            //优惠券发放记录
            _ConponSendLogRepository.Delete(m => m.CompID == CompId);
            //优惠券使用记录
            _ConponUseLogRepository.Delete(m => m.CompID == CompId);

            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.ConponInfo);
        }

        // One Commit call follows all the deletes picked above, and its boolean outcome becomes
        // status 1 or 0; with no recognized code nothing is queued, yet the commit still runs and
        // is logged.
        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("初始化会员营销数据"), "", (byte)result.status);

        // Eviction waits for a successful commit, so cached entries are not dropped while the
        // stored rows remain.
        if (result.status == 1)
        {
            // The count check skips RemoveCacheList when no group was chosen, for example for an
            // empty type string, which splits into a single empty code.
            if (removeCacheTables != null && removeCacheTables.Count > 0)
            {
                //移除缓存
                RemoveCacheList(removeCacheTables);
            }
            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }
    /// <summary>
    /// 清空系统设置数据
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearSystemSetting(int CompId, string type)
    {
        ToResultJson result = new ToResultJson();
        //缓存
        List<TableEnum> removeCacheTables = new List<TableEnum>();

        // Same comma splitting as in ClearMember: "2,3" clears the reminder types and the cashier
        // settings but leaves the custom fields.
        var types = type.Split(',');

        // Custom field definitions and the members' stored values for them are removed together;
        // only CustomFields is queued for eviction.
        if (types.Contains("1"))
        {
            //自定义字段
            _CustomFieldsRepository.Delete(m => m.CompID == CompId);
            //会员自定义字段
            _CustomFieldValueRepository.Delete(m => m.CompID == CompId);

            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.CustomFields);
        }
        if (types.Contains("2"))
        {
            //自定义通知类型
            _CustomRemindRepository.Delete(m => m.CompID == CompId);

            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.CustomRemind);
        }
        // Both cashier tables are deleted, and both are queued for eviction.
        if (types.Contains("3"))
        {
            //收银设置广告
            _CashierAdvertRepository.Delete(m => m.CompID == CompId);
            //收银设置
            _CashierSettingRepository.Delete(m => m.CompID == CompId);

            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.CashierAdvert);
            removeCacheTables.Add(TableEnum.CashierSetting);
        }

        // Commit, then log, as in ClearMember; the eviction below runs only when status is 1.
        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("初始化系统设置"), "", (byte)result.status);

        if (result.status == 1)
        {
            if (removeCacheTables != null && removeCacheTables.Count > 0)
            {
                //移除缓存
                RemoveCacheList(removeCacheTables);
            }
            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }


    /// <summary>
    /// 清空系统交班数据
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearShiftTurn(int CompId)
    {
        // Only the per-account shift statistics are cleared, and no cache is evicted afterwards.
        ToResultJson result = new ToResultJson();
        //账户交班统计
        _UserShiftTurnoverStatisticsRepository.Delete(m => m.CompID == CompId);
        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("初始化系统交班"), "", (byte)result.status);

        if (result.status == 1)
        {
            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }
    /// <summary>
    /// 初始化短信模板
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public ToResultJson ClearSmsTemp(CompInfo item)
    {
        // Deletes every SMS template of the company, then creates one template per key of the
        // configured template set, so after a successful commit the table holds exactly the
        // configured templates.
        ToResultJson result = new ToResultJson();
        //短信模板
        _SMSMsgTemplateRepository.Delete(m => m.CompID == item.ID);

        // The new rows are attributed to the "admin" account of the company's master shop
        // (IsMasterShop == 1); the method relies on both lookups finding a row, because
        // mainShop.Id and masterUser.Id are read directly.
        var mainShop = _ShopInfoRepository.Single(m => m.CompID == item.ID && m.IsMasterShop == 1);
        var masterUser = _MasterRepository.Single(m => m.CompID == item.ID && m.ShopID == mainShop.Id && m.UserAccount.Equals("admin"));

        //短信模板初始化
        var configTemp = ConfigureManager.TemplateConfig;
        // Example: a configuration with three template keys yields three new rows, each with
        // IsAble 1 and TempType 1, mapping the entry's Sort to TempCode, Code to TempKey, Value to
        // TempContent and Name to TempName.
        foreach (var item2 in configTemp.Templates.Keys)
        {
            // Each row gets a fresh id from IdWorker, and the current local time, converted by
            // ToLongValue, as its creation time.
            var itemTemp = new SMSMsgTemplate
            {
                Id = Core.IdWorker.Current.nextId(),
                CompID = item.ID,
                IsAble = 1,
                TempCode = configTemp.Templates[item2].Sort,
                TempKey = configTemp.Templates[item2].Code,
                TempContent = configTemp.Templates[item2].Value,
                TempName = configTemp.Templates[item2].Name,
                TempType = 1,
                CreateUid = masterUser.Id,
                CreateTime = DateTime.Now.ToLongValue()
            };
            _SMSMsgTemplateRepository.Create(itemTemp);
        }

        // The deletes and inserts go through the one Commit call; the log entry is written
        // whatever the outcome.
        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("初始化短信模板"), "", (byte)result.status);

        // Only the SMSMsgTemplate cache is evicted, and only after a successful commit.
        if (result.status == 1)
        {
            //缓存
            List<TableEnum> removeCacheTables = new List<TableEnum>();
            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.SMSMsgTemplate);
            //移除缓存
            RemoveCacheList(removeCacheTables);

            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }


    /// <summary>
    /// 初始化进销存
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearInventory(int CompId)
    {
        // Clears stock-taking orders and their details, suppliers, batch and total stock and the
        // stock change log for the company, then adds back one default supplier.
        ToResultJson result = new ToResultJson();

        //盘点单
        _InventoryOrderRepository.Delete(m => m.CompID == CompId);
        //盘点单明细
        _InventoryOrderDetailRepository.Delete(m => m.CompID == CompId);
        //供货商
        _SupplierInfoRepository.Delete(m => m.CompID == CompId);
        //商品批次库存
        _GoodsBatckStockRepository.Delete(m => m.CompID == CompId);
        //商品总库存
        _GoodsStockRepository.Delete(m => m.CompID == CompId);
        //进销存日志
        _GoodsStockChangeLogRepository.Delete(m => m.CompID == CompId);
        // As in ClearSmsTemp, the master shop and its "admin" account must exist; their ids become
        // the new supplier's ShopID and CreateUid.
        var mainShop = _ShopInfoRepository.Single(m => m.CompID == CompId && m.IsMasterShop == 1);
        var masterUser = _MasterRepository.Single(m => m.CompID == CompId && m.ShopID == mainShop.Id && m.UserAccount.Equals("admin"));

        //初始化供货商
        var supInfo = new SupplierInfo()
        {
            Id = Core.IdWorker.Current.nextId(),
            Name = "默认供货商",
            CreateTime = mainShop.CreateTime,
            IsDelete = 0,
            CreateUid = masterUser.Id,
            CompID = CompId,
            ShopID = mainShop.Id,
        };
        // The default supplier is created in the same unit of work as the deletes and is stamped
        // with the master shop's CreateTime rather than the current time.
        _SupplierInfoRepository.Create(supInfo);

        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("初始化进销存数据"), "", (byte)result.status);

        // After a successful commit, the Shelves cache is the one evicted.
        if (result.status == 1)
        {
            //缓存
            List<TableEnum> removeCacheTables = new List<TableEnum>();
            //清除缓存的表集合
            removeCacheTables.Add(TableEnum.Shelves);
            //移除缓存
            RemoveCacheList(removeCacheTables);

            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }

    /// <summary>
    /// 清空消费数据
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearConsumption(int CompId , string type)
    {
        ToResultJson result = new ToResultJson();
        // Code "1" clears consumption orders with their details, timed and reservation orders,
        // fuel orders and payments; "2" clears top-up orders; "3" clears balance consumption
        // orders and their details. No cache is evicted in this method.
        var types = type.Split(',');

        if (types.Contains("1"))
        {
            //消费单
            _OrderLogRepository.Delete(m => m.CompID == CompId);  

            //消费单明细
            _OrderDetailRepository.Delete(m => m.CompID == CompId);

            //计时消费单明细
            _OrderVenueDetailRepository.Delete(m => m.CompID == CompId);

            //预约单
            _ReservationOrderRepository.Delete(m => m.CompID == CompId);

            //加油订单
            _OilsOrderRepository.Delete(m => m.CompID == CompId);

            //消费单支付记录
            _OrderPaymentRepository.Delete(m => m.CompID == CompId);
        }

        if (types.Contains("2"))
        {
            //充值订单
            _TopUpOrderRepository.Delete(m => m.CompID == CompId);
        }

        if (types.Contains("3"))
        {
            //余额消费单
            _RechargeCountOrderRepository.Delete(m => m.CompID == CompId);
            //余额消费单明细
            _RechargeCountDetailRepository.Delete(m => m.CompID == CompId);
        }

        // A single Commit covers every chosen group; an empty or unmatched type still commits and
        // logs.
        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("初始化消费数据"), "", (byte)result.status);

        if (result.status == 1)
        {
            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }


    /// <summary>
    /// 清空积分变动
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearPointChange(int CompId)
    {
        ToResultJson result = new ToResultJson();
        // Removes all point change records for the company; no cache eviction follows.
        _PointLogRepository.Delete(m => m.CompID == CompId);

        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("清除积分变动记录"), "", (byte)result.status);

        if (result.status == 1)
        {
            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }


    /// <summary>
    /// 清空余额变动
    /// </summary>
    /// <param name="CompId"></param>
    /// <returns></returns>
    public ToResultJson ClearMoneyChange(int CompId)
    {
        ToResultJson result = new ToResultJson();
        // Removes all balance change records for the company and, as with points, evicts no cache.
        _MoneyLogRepository.Delete(m => m.CompID == CompId);

        result.status = _UnitOfWork.Commit() ? 1 : 0;

        //创建操作日志
        CreateLog(null, null, ActionsType.DEL, I18n.T("清除积分变动记录"), "", (byte)result.status);

        if (result.status == 1)
        {
            return new ToResultJson(1, "000000");
        }
        else
        {
            return new ToResultJson(0, "009902");
        }
    }
}

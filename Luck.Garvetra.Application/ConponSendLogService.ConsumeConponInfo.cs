/*
 * Looks up an issued coupon by its code and decides whether it can be applied to the current
 * settlement, and separately counts how many copies of a coupon were issued and used.
 * FindConsumeConponInfo runs a chain of checks and returns an error code at the first one that
 * fails: send-log record, member ownership, validity window, coupon definition, category against
 * order type, spending threshold, store restriction and date limit. On success it returns a
 * MyConponDto built from both the send log and the coupon definition. Both methods scope queries
 * to _WorkContext.CompID and skip transferred logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class ConponSendLogService : ServiceBase
    {
        /// <summary>
        /// 根据卡券编码查询优惠券
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson FindConsumeConponInfo(ConsumeConponInfoSearchDto dto)
        {
            // Compared below against the log's StartTime and EndTime, so it must share their time
            // representation.
            var nowTime = DateTime.Now.ToShortValue();
            //根据卡券编码查询优惠券
            var log = _ConponSendLogRepository.Find(p =>
                p.CompID == _WorkContext.CompID && p.ConponCode == dto.ConponCode
                                                && p.State != (byte)Enums.EConponSendState.已失效
                                                && p.State != (byte)Enums.EConponSendState.已核销
                                                && p.IsTransferred == 0);
            // The query already excludes expired, verified and transferred logs, so any of those
            // reports as "not found".
            if (log == null || string.IsNullOrEmpty(log.Id))
            {
                //优惠券不存在
                return new ToResultJson(0, "990027");
            }

            // An empty MemID or "0" marks a coupon not bound to a member, so the ownership check
            // is skipped. "0" also sets IsAnonymous further down.
            if (!string.IsNullOrWhiteSpace(log.MemID) && log.MemID != "0")
            {
                if (log.MemID != dto.MemID)
                {
                    //当前优惠券不是该会员的
                    return new ToResultJson(0, "990028");
                }
            }

            // Both bounds are inclusive: a coupon whose EndTime equals nowTime still passes.
            if (log.StartTime > nowTime || log.EndTime < nowTime)
            {
                //没到生效时间或已过生效时间
                return new ToResultJson(0, "300141");
            }

            //查询该优惠券信息
            var conpon = _ConponInfoRepository.Find(p =>
                p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == log.ConponID
            );
            if (conpon == null || string.IsNullOrEmpty(conpon.Id))
            {
                // Uses the same "not this member's coupon" code as the ownership check above, not
                // the not-found code.
                return new ToResultJson(0, "990028");
            }

            if (conpon.Category != (byte)Enums.EConponCategory.现金券
                && conpon.Category != (byte)Enums.EConponCategory.折扣券
                && conpon.Category != (byte)Enums.EConponCategory.兑换券)
            {
                //只有现金、折扣和兑换可以抵扣金额
                return new ToResultJson(0, "990030");
            }

            // Product-verification orders accept only exchange coupons. Every other order type
            // accepts only cash or discount coupons, so an exchange coupon fails here even though
            // it passed the broader check above.
            if (dto.OrderType == (int)Enums.EConsumeSettleType.商品核销)
            {
                if (conpon.Category != (byte)Enums.EConponCategory.兑换券)
                {
                    //只有兑换券可以核销
                    return new ToResultJson(0, "990030");
                }
            }
            else
            {
                if (conpon.Category != (byte)Enums.EConponCategory.现金券
                    && conpon.Category != (byte)Enums.EConponCategory.折扣券)
                {
                    //不是商品核销则只有现金券和折扣可以抵扣金额
                    return new ToResultJson(0, "990030");
                }
            }

            //判断优惠券使用门槛是否满足
            if (conpon.UseType == (byte)Enums.EConponUseType.消费满金额可用
                && (conpon.WithUseAmount > dto.DiscountMoney))
            {
                // The threshold applies only to minimum-spend coupons, and equality passes. With
                // WithUseAmount 100, a DiscountMoney of 99.5 is rejected and 100 is accepted.
                return new ToResultJson(0, "300143", $"电子优惠券不满足使用门槛");
            }

            //指定门店可用/指定门店优惠券不可用；异业优惠券不需要判断，只能在该店发放子商家
            if ((conpon.LimitShopWay == (byte)Enums.EConponLimitShopWay.指定门店可用
                && !conpon.LimitShop.Contains(_WorkContext.ShopID))
                || (conpon.LimitShopWay == (byte)Enums.EConponLimitShopWay.指定门店优惠券不可用
                && (conpon.LimitShop ?? string.Empty).Contains(_WorkContext.ShopID)))
            {
                // Cross-industry coupons are not store-checked here. This test matches the raw
                // LimitShop string, while the AllowShop switch below compares split IDs.
                return new ToResultJson(0, "300142", $"电子优惠券不可在当前店使用");
            }

            // The weekday or date restriction is decided by ConponService.CheckLimitDateTime; a
            // false result rejects the coupon.
            if (!new ConponService(_WorkContext).CheckLimitDateTime(conpon.LimitDateTimeWay, conpon.LimitDateTime))
            {
                return new ToResultJson(0, "300142", $"该优惠券今日不可用");
            }

            // AllowShop starts as 否, and only the switch below can set it to 是. Any LimitShopWay
            // value it does not list leaves it at 否.
            var dtoResult = new MyConponDto
            {
                Id = log.Id,
                ConponCode = log.ConponCode,
                Category = conpon.Category,
                ConponID = log.ConponID,
                LimitGoods = conpon.LimitGoods,
                LimitGoodsWay = conpon.LimitGoodsWay,
                Quota = log.Quota,
                State = log.State,
                Title = conpon.Title,
                UseType = conpon.UseType,
                WithUseAmount = conpon.WithUseAmount,
                AllowShop = (byte)Enums.EBool.否,
                ValidType = conpon.ValidType,
                ValidStartTime = log.StartTime,
                ValidEndTime = log.EndTime,
                IsAnonymous = (byte)Enums.EBool.否
            };

            if (log.MemID == "0")
            {
                dtoResult.IsAnonymous = (byte)Enums.EBool.是;
            }
            switch (conpon.LimitShopWay)
            {
                case (byte)Enums.EConponLimitShopWay.异业优惠券:
                    //可以使用
                    dtoResult.AllowShop = (byte)Enums.EBool.是;
                    break;
                case (byte)Enums.EConponLimitShopWay.指定门店可用:
                    //指定门店可用：需要在配置的门店范围内可用
                    if (!string.IsNullOrWhiteSpace(conpon.LimitShop))
                    {
                        // Splitting on commas with empty entries removed gives exact ID matching;
                        // "S1,,S2" becomes ["S1","S2"].
                        var shopIdList = new List<string>(conpon.LimitShop.Split(new string[] { "," },
                            StringSplitOptions.RemoveEmptyEntries));
                        if (shopIdList.Contains(_WorkContext.ShopID))
                        {
                            dtoResult.AllowShop = (byte)Enums.EBool.是;
                        }
                    }
                    else
                    {
                        // An available-at-listed-stores coupon with no stores listed is not
                        // allowed anywhere.
                        dtoResult.AllowShop = (byte)Enums.EBool.否;
                    }

                    break;
                case (byte)Enums.EConponLimitShopWay.指定门店优惠券不可用:
                    //指定门店不可用时，需要判断当前门店id是否在不可用门店里
                    if (!string.IsNullOrWhiteSpace(conpon.LimitShop))
                    {
                        var shopIdList = new List<string>(conpon.LimitShop.Split(new string[] { "," },
                            StringSplitOptions.RemoveEmptyEntries));
                        // The coupon is allowed only when the current shop is absent from the
                        // exclusion list.
                        if (!shopIdList.Contains(_WorkContext.ShopID))
                        {
                            dtoResult.AllowShop = (byte)Enums.EBool.是;
                        }
                    }
                    else
                    {
                        //不限制门店者可用
                        dtoResult.AllowShop = (byte)Enums.EBool.是;
                    }

                    break;
            }

            // Code 1 with "000000" signals success; every failure above returns 0 with a specific
            // code.
            return new ToResultJson(1, "000000", "", dtoResult);
        }

        /// <summary>
        /// 根据优惠券id查询已使用张数
        /// </summary>
        /// <param name="conponId"></param>
        /// <returns>发放总数，已使用张数</returns>
        public ToResultJson FindConponSendUsedCount(string conponId)
        {
            // Both counters start at zero, so a coupon with no logs returns {grant = 0, useNum =
            // 0}.
            var useNum = 0;
            var grant =0;
            var list = _ConponSendLogRepository.Get(p =>
                p.CompID == _WorkContext.CompID && p.ConponID == conponId && p.IsTransferred == 0,null,false);
            if (list != null && list.Any())
            {
                // 发放张数/已核销张数
                grant = list.Where(p => p.State != (byte)Enums.EConponSendState.已失效).Count();
                useNum = list.Where(p => p.State == (byte)Enums.EConponSendState.已核销 || p.State == (byte)Enums.EConponSendState.已消费).Count();
            }
            return new ToResultJson(1, "000000", "", new { grant, useNum});
        }
    }
}

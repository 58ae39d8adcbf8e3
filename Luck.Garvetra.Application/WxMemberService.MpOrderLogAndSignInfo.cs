/*
 * Provides two member queries: a paged, time-filtered list of a member's subscription orders with
 * shop names filled in, and a sign-in status summary. The order query loads all matching rows
 * through the repository, then filters by time, sorts, pages and fills shop names in memory. The
 * sign-in query reads the company's sign rule, today's sign log, the summed continuity days and
 * the full sign history. It packs these into a success result.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Dapper;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        /// <summary>
        /// 获取会员订阅记录
        /// </summary>
        /// <returns></returns>
        public List<MpOrderLogDto> GetMpOrderLog(int page, int rows, string openId, out int total, long startTime, long endTime)
        {
            total = 0;
            // Fetches every matching order for the current company and member at once. The time
            // range and paging below run in memory on this list.
            List<OrderLog> list = _OrderLogRepository.Get(p =>
            p.CompID == _WorkContext.CompID &&
            p.OpenID == openId &&
            p.IsResting == 1 &&
            p.RevokeState == 0 &&
            (p.OrderType == 16 ||
            p.OrderType == 17 || p.OrderType == 18));

            ShopInfoService shopService = new ShopInfoService(_WorkContext);
            List<ShopBaseDto> shopBaseList = shopService.BaseList();

            //时间
            if (startTime > 0)
            {
                // A start or end time of zero or less means no bound on that side.
                list = list.Where(x => x.CreateTime >= startTime).ToList();
            }
            if (endTime > 0)
            {
                list = list.Where(x => x.CreateTime <= endTime).ToList();
            }
            // The total counts rows after the time filters but before paging, so callers can work
            // out the page count.
            total = list.Count();
            // Pages are 1-based: page 2 with rows 10 sorts newest first, skips 10 and takes the
            // next 10. A negative skip from page 0 is treated by LINQ as skipping nothing.
            var orderList = list.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).Select(p => new MpOrderLogDto()
            {
                Id = p.Id,
                BillCode = p.BillCode,
                OrderType = p.OrderType,
                CreateTime = p.CreateTime,
                TotalMoney = p.TotalMoney,
                DiscountMoney = p.DiscountMoney,
                TotalNum = p.TotalNum,
                //发货门店Id
                ShopID = p.ShopID,
                ShopName = ""
            }).ToList();
            orderList.ForEach(x =>
            {
                // Matches each order's ShopID against the shop list loaded once above. When no
                // shop matches, ShopName keeps its empty default.
                ShopBaseDto shopBase = shopBaseList.Where(p => p.Id == x.ShopID).FirstOrDefault();
                if (shopBase != null)
                {
                    x.ShopName = shopBase.ShopName;
                }
            });            
            return orderList;
        }

        /// <summary>
        /// 会员连续签到获取积分
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetSignInfo(string memId)
        {
            ToResultJson result = new ToResultJson(0, "");
            // The member id is escaped with MySqlHelper.EscapeString before it goes into the
            // interpolated SQL below. A null id stays null and becomes empty quotes in the query
            // text.
            string safeMemId = memId == null ? null : MySqlHelper.EscapeString(memId);
            //是否可以签到
            bool IsSignIn = false;
            //签到规则
            var signRule = _GarvetraDapperHelper.Instance.Single<MpSignRule>($"SELECT  * FROM mp_sign_rule where CompID='{_WorkContext.CompID}'");
            // Without a rule, or with IsOpen other than 1, IsSignIn stays false and today's log is
            // not queried.
            if (signRule != null && signRule.IsOpen == 1)
            {
                // Today's bounds use local time from 00:00:00 to 23:59:59 and are converted to the
                // same long form as CreateTime.
                DateTime dayStart = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + "00:00:00");
                DateTime dayEnd = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + "23:59:59");
                long dayStart_long = dayStart.ToLongValue();
                long dayEnd_long = dayEnd.ToLongValue();
                //今日签到记录
                string sql = $"SELECT  * FROM mp_sign_log where CreateTime>='{dayStart_long}' and CreateTime<='{dayEnd_long}' and MemID='{safeMemId}' and CompID={_WorkContext.CompID}";
                var todaySignIn = _GarvetraDapperHelper.Instance.Get<MpSignLog>(sql);
                // Signing in is allowed only when no sign log exists for this member today.
                if (!todaySignIn.Any())
                {
                    IsSignIn = true;
                }
            }
            //计算已签到天
            int SinTimes = _GarvetraDapperHelper.Instance.Single<int>($"SELECT IFNULL(SUM(ContinuitySignDay),0)day FROM mp_sign_continuitylog where MemID='{safeMemId}' and CompID={_WorkContext.CompID}");
            //会员签到日志
            var signLog = _MpSignLogRepository.Get(p => p.MemID == memId && p.CompID == _WorkContext.CompID).OrderByDescending(p => p.CreateTime)
                .Select(p => new MpMemSignLogByDay()
                {
                    Id = p.Id,
                    MemID = p.MemID,
                    CreateTime = p.CreateTime,
                    ContinuitySignDay = p.ContinuitySignDay,
                });
            // The history query is deferred. It is placed unevaluated into the result and only
            // runs when the result data is enumerated.
            var obj = new
            {
                IsSignIn = IsSignIn,
                SignRule = signRule,
                SinTimes = SinTimes,
                SignLogByDay = signLog
            };
            // The status is always set to success, whether or not a rule exists.
            result.status = 1;
            result.code = "000000";
            result.msg = "操作成功";
            result.data = obj;
            return result;
        }
    }
}

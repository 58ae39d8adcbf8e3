/*
 * Handles a member card swipe at a shop: finds the card, checks it can earn points, and credits
 * swipe points once daily-limit and interval rules allow. A Redis-style cache key per company and
 * member is claimed after the card is found, so two swipes for the same member cannot run
 * together, and is deleted on every later exit of the method. Points come from a matching swipe
 * rule or from the card's own SwingCardPoint. A swipe log, a point log, the updated account and
 * the card are queued on repositories and written by one unit-of-work commit. The result carries a
 * status of 0 (refused), 1 (credited) or 2 (repeat swipe) with recent swipe lists.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Couponsync;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 会员刷卡
        /// </summary>
        public ToResultJson MemberSwingCard(string cardid, int skcishu)
        {
            // Only carries the commit outcome; the method never returns this object itself.
            ToResultJson resultJson = new ToResultJson();
            //当前会员刷卡记录
            var memberswingcardlogs = _MemberSwingCardLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);

            // Defaults for the response fields; each refusal path overwrites only the ones it
            // needs before rebuilding rtnObj.
            int status = 0;
            //会员信息
            MemCard memInfo = new MemCard();

            string levelname = string.Empty;
            string point = "0";
            string msg = string.Empty;
            List<MemberSwingCardLog> memberSwingCardLogs = new List<MemberSwingCardLog>();
            List<ShopSwingCardLogDto> shopSwingCardLogs = new List<ShopSwingCardLogDto>();
            // When skcishu is 1 the shop's recent swipes are added to the response; any other
            // value leaves shopSwingCardLogs empty.
            if (skcishu == 1)
            {
                // The newest 20 shop swipes are read first, even if the card later proves invalid,
                // so a refused swipe still returns the shop list.
                var logs = memberswingcardlogs.OrderByDescending(p => p.CreateTime).Skip(0).Take(20).ToList();
                if (logs != null && logs.Any())
                {
                    foreach (var item in logs)
                    {
                        // Two lookups run for each of the up to 20 logs; a log is dropped when its
                        // card is deleted or missing, or its operator is not found.
                        var memberCardInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == item.MemID && p.IsDelete == (byte)DeleteStatus.Normal);
                        if (memberCardInfo != null && !string.IsNullOrEmpty(memberCardInfo.Id))
                        {
                            var muster = _MasterRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == item.CreateUid);
                            if (muster != null && !string.IsNullOrEmpty(muster.Id))
                            {
                                ShopSwingCardLogDto shopSwingCardLog = new ShopSwingCardLogDto();
                                shopSwingCardLog.CardID = memberCardInfo.CardID;
                                shopSwingCardLog.CardName = memberCardInfo.CardName;
                                shopSwingCardLog.CreateTime = item.CreateTime.ToString();
                                shopSwingCardLog.Mobile = memberCardInfo.Mobile;
                                shopSwingCardLog.Point = item.Point;
                                shopSwingCardLog.UserName = muster.UserName;
                                shopSwingCardLogs.Add(shopSwingCardLog);
                            }
                        }
                    }
                }
            }

            DateTime now = DateTime.Now;
            // nowtime is both the stored CreateTime of a new log and the value compared with rule
            // windows; curreDate is only compared with the card's PassDate.
            long nowtime = System.DateTime.Now.ToLongValue();
            long curreDate = System.DateTime.Now.ToShortValue();
            // Today's first and last second, converted with the same ToLongValue as CreateTime, so
            // the range filter below selects only today's swipes.
            long jtstartTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00")).ToLongValue();
            long jtendTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 23:59:59")).ToLongValue();
            // rtnObj's anonymous type is fixed here; every later assignment must list the same
            // members with the same types in the same order, or it will not compile.
            var rtnObj = new { status = status, datetime = nowtime, addintegral = 0, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
            var setting = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // When CloseBetweenShop equals Open, only cards of the current shop are found;
            // otherwise a card of any shop in the company matches.
            if (setting.CloseBetweenShop == (byte)BetweenShopStatus.Open)
            {
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.CardID == cardid && p.IsDelete == (byte)DeleteStatus.Normal);
            }
            else
            {
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.CardID == cardid && p.IsDelete == (byte)DeleteStatus.Normal);
            }
            // An unknown card returns before the cache key is claimed, so there is nothing to
            // release.
            if (memInfo == null)
            {
                status = 0;
                msg = "无效会员";
                rtnObj = new { status = status, datetime = nowtime, addintegral = 0, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
            }
            else
            {

                // The level name is read before the lock so even refusals report it.
                levelname = _MemberLevelRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)DeleteStatus.Normal && p.Id == memInfo.LevelID).LevelName;
                if (!LuckCache.CacheInstance.StringSetNE($"MemberSwingCard:{_WorkContext.CompCode}:{memInfo.Id}", memInfo.Id))
                {
                    // When the set fails, the key belongs to the other in-flight swipe, which
                    // deletes it when it ends; this refusal leaves it in place.
                    return new ToResultJson(0, "300215", $"会员[{memInfo.CardID}]正在刷卡中......");
                }

                // This member's last five swipes in this shop, read before any new swipe is saved.
                memberSwingCardLogs = memberswingcardlogs.Where(p => p.MemID == memInfo.Id).OrderByDescending(p => p.CreateTime).Take(5).ToList();
                var memberaccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memInfo.Id);
                // The balance is sent as text with two decimals, for example 12.5 becomes "12.50".
                point = memberaccount.Point.ToString("#0.00").ToString();
                // Any state above Normal refuses the swipe; only Lock and NoActive set a message,
                // other states return status 0 with an empty message.
                if (memInfo.IsDelete == (byte)DeleteStatus.Delete || memInfo.State > (byte)MemberState.Normal)
                {
                    status = 0;
                    if (memInfo.State == (byte)MemberState.Lock)
                    {
                        msg = "会员锁定";
                    }
                    else if (memInfo.State == (byte)MemberState.NoActive)
                    {
                        msg = "会员未激活";
                    }
                    rtnObj = new { status = status, datetime = nowtime, addintegral = 0, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
                }
                else if (memInfo.CardID != "0000" && memInfo.PassDate != 0 && memInfo.PassDate < curreDate)
                {
                    status = 0;
                    msg = "会员已过期";
                    rtnObj = new { status = status, datetime = nowtime, addintegral = 0, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
                }
                else
                {
                    int swingcardpoint = 0;
                    MemberSwingCardSetting setting1 = new MemberSwingCardSetting();
                    // A rule applies when it is not deleted, is either long-use or dated with
                    // nowtime inside its window, and its LimitLevel contains the member's level.
                    var memberSwingCardSettingInfo = _MemberSwingCardSettingRepository.Find(p =>
                    p.CompID == _WorkContext.CompID
                    && p.IsDelete == (byte)DeleteStatus.Normal
                    && ((p.ValidType == (byte)ValidType.Date && p.ValidStartTime <= nowtime && p.ValidEndTime >= nowtime) || p.ValidType == (byte)ValidType.LongUse)
                    && p.LimitLevel.Contains(memInfo.LevelID));
                    // Without a level-specific rule, a valid rule marked for all levels is tried
                    // next; if neither exists setting1 stays a new object with no Id.
                    if (memberSwingCardSettingInfo == null)
                    {
                        //查等级范围指定为全部的
                        var memberSwingCardSettingStarLevelWayInfo = _MemberSwingCardSettingRepository.Find(p => p.CompID == _WorkContext.CompID
                        && p.LimitLevelWay == (byte)LimitLevelWayType.StarAll
                        && p.IsDelete == (byte)DeleteStatus.Normal
                        && ((p.ValidType == (byte)ValidType.Date && p.ValidStartTime <= nowtime && p.ValidEndTime >= nowtime) || p.ValidType == (byte)ValidType.LongUse));
                        if (memberSwingCardSettingStarLevelWayInfo != null)
                        {
                            setting1 = memberSwingCardSettingStarLevelWayInfo;
                        }
                    }
                    else
                    {
                        setting1 = memberSwingCardSettingInfo;
                    }
                    // The swipe is refused only when no rule was found and the card itself gives
                    // no points.
                    if (string.IsNullOrEmpty(setting1.Id) && memInfo.SwingCardPoint <= 0)
                    {
                        status = 0;
                        msg = "无刷卡规则";
                        rtnObj = new { status = status, datetime = nowtime, addintegral = swingcardpoint, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
                    }
                    else
                    {
                        if (setting1 != null)
                        {
                            swingcardpoint = setting1.SwingCardPoint;
                            var swingcardtimes = setting1.SwingTimes;
                        }
                        // The card's own points win over the rule's, for example a rule of 10 and
                        // a card value of 25 credits 25.
                        if (memInfo.SwingCardPoint > 0)
                        {
                            swingcardpoint = memInfo.SwingCardPoint;
                        }

                        // Newest first, so index 0 is the member's latest swipe in this shop
                        // today.
                        var jtmemberswingcardlogs = memberswingcardlogs.Where(p => p.MemID == memInfo.Id && p.CreateTime >= jtstartTime && p.CreateTime <= jtendTime).OrderByDescending(p => p.CreateTime).ToList();
                        // A day's swipe count at or above the rule's SwingTimes refuses the swipe.
                        // When no rule was found and only the card's own SwingCardPoint applies,
                        // setting1 is a fresh object with no SwingTimes, so no daily count applies.
                        if (!string.IsNullOrEmpty(setting1.Id) && jtmemberswingcardlogs.Count >= setting1.SwingTimes)
                        {
                            // Status 2 marks a repeat swipe, unlike status 0 for an invalid or
                            // blocked member.
                            status = 2;
                            msg = "已刷卡，请勿连续刷卡";
                            rtnObj = new { status = status, datetime = nowtime, addintegral = swingcardpoint, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
                        }
                        else
                        {
                            // Set by the interval check so a swipe that is too close to the last
                            // one skips crediting.
                            bool tooSoon = false;
                            if (jtmemberswingcardlogs != null && jtmemberswingcardlogs.Any())
                            {
                                // Only today's swipes are checked, so a swipe late yesterday never
                                // blocks one early today.
                                var time = jtmemberswingcardlogs[0].CreateTime.ToDateTimeByLong();
                                double minute = ((TimeSpan)(now - time)).TotalMinutes;
                                // Minutes since the latest swipe today, compared inclusively, for
                                // example last swipe at 10:00, now 10:04 and IntervalTime 5 gives
                                // 4, which is refused.
                                if (minute <= setting1.IntervalTime)
                                {
                                    status = 2;
                                    msg = "已刷卡，请勿连续刷卡";
                                    rtnObj = new { status = status, datetime = nowtime, addintegral = swingcardpoint, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };
                                    tooSoon = true;
                                }
                            }
                            if (!tooSoon)
                            {
                                //记录刷卡记录
                                MemberSwingCardLog model = new MemberSwingCardLog()
                                {
                                    Id = IdWorker.Current.nextId(),
                                    CompID = _WorkContext.CompID,
                                    ShopID = _WorkContext.ShopID,
                                    CreateUid = _WorkContext.UID,
                                    CreateTime = nowtime,
                                    MemID = memInfo.Id,
                                    Point = swingcardpoint
                                };
                                // Create only queues the log; nothing is written until the Commit
                                // below.
                                _MemberSwingCardLogRepository.Create(model);
                                //积分明细
                                PointLog pointLog = new PointLog()
                                {
                                    Id = IdWorker.Current.nextId(),
                                    BillCode = "",
                                    MemID = memInfo.Id,
                                    ShopID = _WorkContext.ShopID,
                                    ChangeInfo = I18n.T("会员刷卡获得积分"),
                                    PointType = (int)PointEnum.MemberSwingCard,
                                    StartPoint = memberaccount.Point,
                                    ChangePoint = Convert.ToDecimal(swingcardpoint)
                                };
                                // Both the spendable balance and the lifetime total grow by the
                                // same amount.
                                memberaccount.Point += Convert.ToDecimal(swingcardpoint);
                                memberaccount.TotalPoint += Convert.ToDecimal(swingcardpoint);
                                pointLog.EndPoint = memberaccount.Point;
                                pointLog.CompID = _WorkContext.CompID;
                                pointLog.CreateTime = nowtime;
                                pointLog.CreateUid = _WorkContext.UID;
                                _PointLogRepository.Create(pointLog);
                                // The upgrade check runs after the new points are added to the
                                // account and before the account and card are queued for update.
                                new BusinessService(_WorkContext).MemberUpgrade(memInfo, memberaccount, "", "", true);
                                _MemberAccountRepository.Update(memberaccount);
                                _MemCardRepository.Update(memInfo);
                                // One commit writes the swipe log, point log, account and card
                                // queued above; its true or false result becomes status 1 or 0.
                                resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                                //写日志
                                CreateLog(null, memInfo, ActionsType.Insert, I18n.T("会员刷卡"), "", (byte)resultJson.status);
                                if (resultJson.status == 1)
                                {
                                    status = 1;
                                    msg = "";

                                    // The balance is reformatted from the account after the points
                                    // were added.
                                    point = memberaccount.Point.ToString("#0.00").ToString();

                                    // The member's five newest swipes are read again after the
                                    // commit.
                                    var logs = memberswingcardlogs.Where(p => p.MemID == memInfo.Id).OrderByDescending(p => p.CreateTime).Take(5).ToList();
                                    memberSwingCardLogs = logs;

                                    if (skcishu == 1)
                                    {
                                        // The shop list is rebuilt after the commit so it can
                                        // include the swipe just saved.
                                        var data = memberswingcardlogs.OrderByDescending(p => p.CreateTime).Skip(0).Take(20).ToList();
                                        if (data != null && data.Any())
                                        {
                                            List<string> ids_mem = data.Select(p => p.MemID).ToList();
                                            List<string> ids_user = data.Select(p => p.CreateUid).ToList();
                                            // Cards and operators for all 20 logs are fetched in
                                            // two batched queries and then matched in memory,
                                            // instead of two lookups per log as above.
                                            var mems = _MemCardRepository.Get(p => ids_mem.Contains(p.Id));
                                            var users = _MasterRepository.Get(p => ids_user.Contains(p.Id));
                                            shopSwingCardLogs = new List<ShopSwingCardLogDto>();
                                            foreach (var item in data)
                                            {
                                                // Logs whose card or operator is not among the
                                                // fetched rows are skipped, as in the first pass.
                                                var memberCardInfo = mems.Find(p => p.Id == item.MemID);
                                                if (memberCardInfo != null && !string.IsNullOrEmpty(memberCardInfo.Id))
                                                {
                                                    var muster = users.Find(p => p.Id == item.CreateUid);
                                                    if (muster != null && !string.IsNullOrEmpty(muster.Id))
                                                    {
                                                        ShopSwingCardLogDto shopSwingCardLog = new ShopSwingCardLogDto();
                                                        shopSwingCardLog.CardID = memberCardInfo.CardID;
                                                        shopSwingCardLog.CardName = memberCardInfo.CardName;
                                                        shopSwingCardLog.CreateTime = item.CreateTime.ToString();
                                                        shopSwingCardLog.Mobile = memberCardInfo.Mobile;
                                                        shopSwingCardLog.Point = item.Point;
                                                        shopSwingCardLog.UserName = muster.UserName;
                                                        shopSwingCardLogs.Add(shopSwingCardLog);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    rtnObj = new { status = status, datetime = nowtime, addintegral = swingcardpoint, memberinfo = memInfo, levelname = levelname, point = point, msg = msg, memberswingcardlogs = memberSwingCardLogs, shopswingcardlogs = shopSwingCardLogs };

                                    // The member's cache key is deleted before returning so the
                                    // next swipe for this member can proceed.
                                    LuckCache.CacheInstance.StringDeleteNE($"MemberSwingCard:{_WorkContext.CompCode}:{memInfo.Id}");
                                    return new ToResultJson(1, "000000", "操作成功", rtnObj);
                                }
                                else
                                {
                                    // A failed commit also deletes the key, then returns error
                                    // code 009902 without the swipe data.
                                    LuckCache.CacheInstance.StringDeleteNE($"MemberSwingCard:{_WorkContext.CompCode}:{memInfo.Id}");
                                    return new ToResultJson(0, "009902", "数据库存储失败");
                                }
                            }
                        }
                    }
                }
            }
            // Refusals reached after the key was claimed fall through to here and delete it; an
            // unknown card has no Id and never claimed one.
            if (memInfo != null && !string.IsNullOrEmpty(memInfo.Id))
            {
                LuckCache.CacheInstance.StringDeleteNE($"MemberSwingCard:{_WorkContext.CompCode}:{memInfo.Id}");
            }

            // Refusals also return outer status 1 and code 000000; the real outcome is the status
            // inside rtnObj, 0 for refused and 2 for a repeat swipe.
            return new ToResultJson(1, "000000", "操作成功", rtnObj);
        }
    }
}

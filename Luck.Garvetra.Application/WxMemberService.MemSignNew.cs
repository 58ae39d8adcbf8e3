/*
 * Signs a member in for the current day and grants the rewards set by the company's sign rule. A
 * cache flag taken under a process-wide lock blocks a second sign-in for the same member while one
 * is running. The method then checks the member card, the openId binding and whether a sign log
 * already exists today. Inside the rule's active window it grants the base sign points, works out
 * the consecutive-day streak from the window's logs, and on a matching streak day sends coupons
 * and bonus points. Records go through the repositories before _UnitOfWork.Commit; a successful
 * commit updates the card package and sends a subscription message, and a failed one pushes coupon
 * stock counts back into the cache lists.
 */
using Newtonsoft.Json;
using Jiguang.JPush;
using Jiguang.JPush.Model;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Weixin.DTO;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula;
using NPOI.SS.UserModel;
using EmitMapper;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Luck.Common.Redis;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        /// <summary>
        /// Static, so every instance in the process shares it; it makes the read-then-set of the
        /// "sign_" flag one step within this process but not across processes.
        /// </summary>
        private static readonly object _signFlagLock = new object();

        /// <summary>
        /// 会员签到
        /// </summary>
        public ToResultJson MemSignNew(string memId, string openId)
        {
            // Default result with status 0; every branch below overwrites code and msg.
            ToResultJson result = new ToResultJson(0, "");
            lock (_signFlagLock)
            {
                // A flag of "1" means a sign-in for this member is running. The early return sits
                // before the try, so the finally below does not clear a flag that the other call
                // still owns.
                if (LuckCache.CacheInstance.StringExist("sign_" + memId) && LuckCache.CacheInstance.StringGet("sign_" + memId) == "1")
                {
                    return new ToResultJson(0, "400003", "该会员正在其他端签到");
                }
                else
                {
                    // The one-day expiry clears a flag of "1" on its own if the finally below
                    // never runs.
                    LuckCache.CacheInstance.StringSet("sign_" + memId, "1", DateTime.Now.AddDays(1));
                }
            }
            try
            {
                MemCard memCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId);
                if (memCard == null)
                {
                    // Each early return also sets the flag back to "0"; the finally block writes
                    // the same value again.
                    LuckCache.CacheInstance.StringSet("sign_" + memId, "0", DateTime.Now.AddDays(1));
                    return new ToResultJson(0, "009901");
                }

                // The member must be bound to this exact openId; a binding under another openId
                // ends the call with "400001".
                WxMember wxMember = _Wx_memberRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.OpenID == openId);
                if (wxMember == null)
                {
                    LuckCache.CacheInstance.StringSet("sign_" + memId, "0", DateTime.Now.AddDays(1));
                    return new ToResultJson(0, "400001", "已被其他人绑定");
                }
                // Day bounds built from today's date string: for date D, t_now is D 00:00:00 and
                // t_next is D 23:59:59. Both are turned into the long form that CreateTime is
                // compared against.
                DateTime t_now = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + "00:00:00");
                DateTime t_next = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + "23:59:59");
                long start_time = t_now.ToLongValue();

                long end_time = t_next.ToLongValue();

                // Any sign log in today's range ends the call, so a member gets at most one new
                // sign log per day, whatever the rule says.
                var list = _MpSignLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.CreateTime >= start_time && p.CreateTime <= end_time);
                if (list != null && list.Any())
                {
                    LuckCache.CacheInstance.StringSet("sign_" + memId, "0", DateTime.Now.AddDays(1));
                    result.code = "400002";
                    result.msg = I18n.T("今日已签到");
                    return result;
                }
                // conpondic and wxConpons are filled through ref by CommonSendConpon. retlist
                // keeps the id and quantity of each successful send and is read only when the
                // commit fails, to restore stock.
                Dictionary<string, string> conpondic = new Dictionary<string, string>();
                List<object> wxConpons = new List<object>();
                List<object> retlist = new List<object>();
                // CommonSendConpon takes a list of cards; this one-element list limits the send to
                // this member.
                List<MemCard> memCards = new List<MemCard>();
                memCards.Add(memCard);
                DateTime dt_now = DateTime.Now;
                // The three values below go back in result.data on success; they stay null or 0
                // when the rule grants nothing.
                ContinuitySignRuleData continuitySignRule = null;//连续签到的赠送的积分
                decimal signPoint = 0;//签到的积分
                int resultDay = 0;//连续签到天数

                MemberAccount memberAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
                // Balance before the base grant, shown as the "before" figure in the base point
                // log's change text.
                decimal befpoint = memberAccount.Point;
                //1.判断签到规则是否存在
                MpSignRule mpSignRule = _MpSignRuleRepository.GetAll().FirstOrDefault(p => p.CompID == _WorkContext.CompID);

                // Only the first rule found for the company is used.
                if (mpSignRule != null)
                {
                    // Rule times longer than 8 digits are cut to their first 8 digits. This lets
                    // them be compared with ToShortValue of now and extended with "000000" and
                    // "235959" further down. The cut is applied to the loaded rule object.
                    if (mpSignRule.StartTime.ToString().Length > 8)
                    {
                        mpSignRule.StartTime = long.Parse(mpSignRule.StartTime.ToString().Substring(0, 8));
                        mpSignRule.EndTime = long.Parse(mpSignRule.EndTime.ToString().Substring(0, 8));
                    }

                    // The window check below includes both ends.
                    long currenttime = DateTime.Now.ToShortValue();

                    // Collects every PointLog created in this call; it is passed to the card
                    // package update after a successful commit.
                    List<PointLog> pointloglist = new List<PointLog>();//积分变动的日志信息
                    //2.签到活动要开启
                    if (mpSignRule.IsOpen == 1)
                    {
                        //--------1 一开始就给予赠送的积分    ----只能在活动时间内领取，不得超过活动时间
                        if (mpSignRule.StartTime <= currenttime && currenttime <= mpSignRule.EndTime)
                        {
                            // Today's log. Its CreateTime is taken once and reused for the point
                            // logs and coupon records, so they all share one timestamp.
                            MpSignLog mpSignLog = new MpSignLog();
                            mpSignLog.Id = IdWorker.Current.nextId(false);
                            mpSignLog.MemID = memId;
                            mpSignLog.CreateTime = DateTime.Now.ToLongValue();
                            mpSignLog.CompID = _WorkContext.CompID;
                            mpSignLog.GivePoint = mpSignRule.SignPoint;
                            mpSignLog.ActiveStartTime = mpSignRule.StartTime;
                            mpSignLog.ActiveEndTime = mpSignRule.EndTime;
                            // The rule JSON in force at this sign-in is stored on the log.
                            mpSignLog.ActiveRule = mpSignRule.ContinuitySignRule;
                            mpSignLog.OpenID = openId;


                            //-----0.签到赠送积分
                            if (mpSignLog.GivePoint > 0)
                            {
                                // Returned as pointNum in result.data.
                                signPoint = mpSignLog.GivePoint;

                                PointLog giveSignP = new PointLog();
                                giveSignP.Id = IdWorker.Current.nextId(false);
                                giveSignP.BillCode = SingleNumGenerator.AutoGenerateBillCode(giveSignP.Id);
                                giveSignP.MemID = memCard.Id;
                                // StartPoint and EndPoint bracket the change. For example, with a
                                // balance of 100 and GivePoint 5, StartPoint is 100, ChangePoint
                                // is 5 and EndPoint is 105, and TotalPoint also rises by 5.
                                giveSignP.StartPoint = memberAccount.Point;
                                giveSignP.ChangePoint = mpSignLog.GivePoint;
                                memberAccount.Point += mpSignLog.GivePoint;
                                memberAccount.TotalPoint += mpSignLog.GivePoint;
                                giveSignP.EndPoint = memberAccount.Point;
                                giveSignP.PointType = (int)WxCardPackagePointLogTypeEnum.MemSignGetPoint;
                                giveSignP.ChangeInfo = string.Format(I18n.T("会员签到获得积分") + "，" + I18n.T("会员卡号") + "：{0}，" + I18n.T("姓名：") + "{1}，" + I18n.T("变动前积分：") + "{2}，" + I18n.T("变动积分：") + "{3}，" + I18n.T("变动后积分：") + "{4}", memCard.CardID, memCard.CardName, befpoint, mpSignLog.GivePoint, memberAccount.Point);
                                giveSignP.CreateTime = mpSignLog.CreateTime;
                                giveSignP.CompID = _WorkContext.CompID;
                                giveSignP.ShopID = _WorkContext.ShopID;
                                giveSignP.CreateUid = this._WorkContext.User.UID;
                                _PointLogRepository.Create(giveSignP);
                                pointloglist.Add(giveSignP);

                            }


                            //-----2 连续签到可赠送积分和优惠券


                            List<MpSignLog> mpSignLogs = new List<MpSignLog>();
                            // Window bounds as full timestamps: the start date with "000000"
                            // appended and the end date with "235959" appended, matching the
                            // CreateTime long format.
                            long tempstart = long.Parse(mpSignRule.StartTime.ToString() + "000000");
                            long tempend = long.Parse(mpSignRule.EndTime.ToString() + "235959");
                            // History for the window. It does not hold today's new log, which has
                            // not been created yet and has already been checked to have no earlier
                            // log today.
                            List<MpSignLog> logitem = _MpSignLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.CreateTime >= tempstart && p.CreateTime <= tempend);

                            //上次的签到
                            if (logitem != null && logitem.Any())
                            {
                                // Groups by member and exact CreateTime, so logs with the same
                                // timestamp merge into one entry, sorted oldest first. The new
                                // entries carry only MemID and CreateTime until the loop fills in
                                // the rest.
                                var grouplist = logitem.GroupBy(it => new { it.MemID, it.CreateTime }).Select(it => new MpSignLog() { MemID = it.Key.MemID, CreateTime = it.Key.CreateTime }).OrderBy(it => it.CreateTime).ToList();

                                // Running streak in time order: tempday resets to 1 whenever the
                                // calendar-day gap from the previous entry is not exactly 1. For
                                // example, days 3, 4, 6 and 7 get 1, 2, 1 and 2.
                                int tempday = 1;
                                for (int i = 0; i < grouplist.Count; i++)
                                {
                                    if (i != 0)
                                    {
                                        var qtyday = DateTime.Parse(grouplist[i].CreateTime.ToDateTimeStrByLong("yyyy-MM-dd")).Subtract(DateTime.Parse(grouplist[i - 1].CreateTime.ToDateTimeStrByLong("yyyy-MM-dd")));
                                        if (qtyday.TotalDays == 1)
                                        {
                                            tempday++;
                                        }
                                        else
                                        {
                                            tempday = 1;
                                        }
                                    }
                                    // Stamping each past entry with its streak day lets the later
                                    // check see whether that streak day was already reached within
                                    // this window.
                                    grouplist[i].ContinuitySignDay = tempday;
                                    var ruleLog = logitem.Where(a => a.CreateTime == grouplist[i].CreateTime).OrderBy(a => grouplist[i].Id).FirstOrDefault();
                                    // ActiveRule is copied from an original log with the same
                                    // CreateTime.
                                    grouplist[i].ActiveRule = ruleLog?.ActiveRule;
                                }
                                // logitem now points to the grouped entries that carry
                                // ContinuitySignDay.
                                logitem = grouplist;
                                mpSignLogs.AddRange(logitem);
                            }

                            // Today's log is added last, after the history.
                            mpSignLogs.Add(mpSignLog);


                            //积分赠送规则和优惠券
                            if (mpSignLogs != null && mpSignLogs.Any())
                            {
                                // Timestamps newest first, so today's log comes first.
                                List<long> groupdays = mpSignLogs.Select(it => it.CreateTime).OrderByDescending(it => it).ToList();
                                if (groupdays != null && groupdays.Any())
                                {
                                    // Walks back from today and counts entries while the
                                    // calendar-day gap to the newer neighbour is at most 1; the
                                    // first larger gap stops the count. For example, today is day
                                    // 10 and past logs fall on days 9, 8 and 6, so resultDay is 3.
                                    // A gap of 0 also counts.
                                    for (int i = 0; i < groupdays.Count; i++)
                                    {
                                        if (i == 0)
                                        {
                                            resultDay = 1;
                                        }
                                        else
                                        {
                                            var qtyday = DateTime.Parse(groupdays[i - 1].ToDateTimeStrByLong("yyyy-MM-dd")).Subtract(DateTime.Parse(groupdays[i].ToDateTimeStrByLong("yyyy-MM-dd")));
                                            if (qtyday.TotalDays <= 1)
                                            {
                                                resultDay++;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }

                                    }


                                }
                            }
                            // The current streak length is saved on today's log.
                            mpSignLog.ContinuitySignDay = resultDay;

                            //取到对应第几天的赠送积分和优惠券数据
                            if (mpSignRule.IsContinuitySign == 1 && !string.IsNullOrEmpty(mpSignRule.ContinuitySignRule))
                            {
                                //连续签到
                                var datalist = JsonConvert.DeserializeObject<List<ContinuitySignRuleData>>(mpSignRule.ContinuitySignRule);
                                // Every entry whose ContinuityDay equals resultDay is applied.
                                // continuitySignRule ends up holding the last such entry.
                                foreach (var item in datalist)
                                {
                                    //获取到对应的签到天数

                                    if (item.ContinuityDay == resultDay)
                                    {
                                        MpSignLog currentlogs = null;
                                        if (logitem != null && logitem.Any())
                                        {
                                            // If an earlier sign-in in this window already reached
                                            // the same streak day, the reward is skipped. For
                                            // example, a streak that reached 3, broke, and reaches
                                            // 3 again gets no second bonus for day 3.
                                            currentlogs = logitem.FirstOrDefault(p => p.ContinuitySignDay == resultDay);
                                        }
                                        if (currentlogs == null)
                                        {
                                            continuitySignRule = item;
                                            //发送优惠券
                                            if (item.ConponList.Count > 0)
                                            {
                                                foreach (var cr in item.ConponList)
                                                {
                                                    // Coupon entries with an empty Id, or a Qty of zero
                                                    // or less, are skipped.
                                                    if (!string.IsNullOrEmpty(cr.Id) && cr.Qty > 0)
                                                    {
                                                        var conptemp = new ConponService(_WorkContext).GetByID(cr.Id);
                                                        // Deleted coupons are skipped. A coupon with
                                                        // ValidType 2 whose ValidEndTime is earlier than
                                                        // today's short value falls into the empty branch
                                                        // below and is not sent.
                                                        if (conptemp != null && conptemp.IsDelete == 0)
                                                        {
                                                            //判断有效期是否在后台设置的有效期内
                                                            if (conptemp.ValidType == 2 && conptemp.ValidEndTime < DateTime.Now.ToShortValue())
                                                            {
                                                            }
                                                            else
                                                            {
                                                                #region 赠送优惠券成功记录优惠券

                                                                // The grant record is linked to today's log by
                                                                // SignLogID and is created before the send, whatever
                                                                // returnmsg turns out to be.
                                                                MpSignLogConpon mpSignLogConpon = new MpSignLogConpon();
                                                                mpSignLogConpon.Id = IdWorker.Current.nextId(false);
                                                                mpSignLogConpon.SignLogID = mpSignLog.Id;
                                                                mpSignLogConpon.ConponID = conptemp.Id;
                                                                mpSignLogConpon.ConponName = conptemp.Title;
                                                                mpSignLogConpon.Qty = cr.Qty;
                                                                mpSignLogConpon.CompID = _WorkContext.CompID;
                                                                mpSignLogConpon.CreateTime = mpSignLog.CreateTime;
                                                                _MpSignLogConponRepository.Create(mpSignLogConpon);

                                                                string returnmsg = "";//报错的信息

                                                                string confbillcode = "";//券的单号

                                                                // This call fills conpondic and wxConpons through ref. wxConpons
                                                                // later drives the subscription message. An empty
                                                                // returnmsg means the send succeeded.
                                                                new ConponSendLogService(_WorkContext).CommonSendConpon(conptemp, cr.Qty, memCards, "", dt_now, (int)CommonMethodEnum.MpSignGiveCommon, ref confbillcode, ref conpondic, ref wxConpons, ref returnmsg);

                                                                // Only sends with an empty returnmsg go into
                                                                // retlist, so the stock restore below covers those
                                                                // sends only.
                                                                if (string.IsNullOrWhiteSpace(returnmsg))
                                                                {
                                                                    // An ExpandoObject lets the restore loop read
                                                                    // ConponID and Qty dynamically; Qty is stored as a
                                                                    // string and parsed back there.
                                                                    dynamic dyn = new ExpandoObject();
                                                                    dyn.ConponID = conptemp.Id;
                                                                    dyn.Qty = cr.Qty.ToString();
                                                                    retlist.Add(dyn);
                                                                }

                                                                #endregion


                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            //赠送积分
                                            if ((item.RewardPoint ?? 0) > 0)
                                            {
                                                // Setting ContinuitySignPoint also triggers the
                                                // remind step below.
                                                mpSignLog.ContinuitySignPoint = item.RewardPoint ?? 0;
                                                // This balance already includes the base grant. For
                                                // example, with a balance of 100, a base of 5 and a
                                                // bonus of 10, the bonus log runs from 105 to 115.
                                                decimal g_temp_befpoint = memberAccount.Point;
                                                //增加积分
                                                PointLog giveContPoint = new PointLog();
                                                giveContPoint.Id = IdWorker.Current.nextId(false);
                                                giveContPoint.BillCode = SingleNumGenerator.AutoGenerateBillCode(giveContPoint.Id);
                                                giveContPoint.MemID = memCard.Id;
                                                giveContPoint.StartPoint = memberAccount.Point;
                                                giveContPoint.ChangePoint = item.RewardPoint ?? 0;
                                                memberAccount.Point += item.RewardPoint ?? 0;
                                                memberAccount.TotalPoint += item.RewardPoint ?? 0;
                                                giveContPoint.EndPoint = memberAccount.Point;
                                                giveContPoint.PointType = (int)WxCardPackagePointLogTypeEnum.MemSignGetPoint;
                                                giveContPoint.ChangeInfo = string.Format(I18n.T("会员连续签到获得积分") + "，" + I18n.T("会员卡号") + "：{0}，" + I18n.T("姓名：") + "{1}，" + I18n.T("变动前积分：") + "{2}，" + I18n.T("变动积分：") + "{3}，" + I18n.T("变动后积分：") + "{4}", memCard.CardID, memCard.CardName, g_temp_befpoint, item.RewardPoint ?? 0, memberAccount.Point);
                                                giveContPoint.CreateTime = mpSignLog.CreateTime;
                                                giveContPoint.CompID = _WorkContext.CompID;
                                                giveContPoint.ShopID = _WorkContext.ShopID;
                                                giveContPoint.CreateUid = this._WorkContext.User.UID;
                                                _PointLogRepository.Create(giveContPoint);
                                                pointloglist.Add(giveContPoint);

                                            }
                                        }
                                    }
                                }
                            }




                            if (mpSignLog.GivePoint > 0 || mpSignLog.ContinuitySignPoint > 0)
                            {

                                //生成智能规则提醒记录
                                try
                                {
                                    // Carries the balance and total after all grants in this call.
                                    RuleRemindThresholdDto thresholdDto = new RuleRemindThresholdDto()
                                    {
                                        Point = memberAccount.Point,
                                        TotalPoint = memberAccount.TotalPoint
                                    };
                                    // Runs only when points changed. A failure here is logged and
                                    // does not stop the sign-in.
                                    new MarketingRemindService(_WorkContext).HandleRuleRemindRewardLog(memCard, thresholdDto);
                                }
                                catch (Exception e)
                                {
                                    LoggerHelper.Error($"积分变动智能规则提醒记录添加失败：{e.Message}", e);
                                }
                            }

                            // Today's log is created after all grants, so it already holds its
                            // ContinuitySignDay and ContinuitySignPoint.
                            _MpSignLogRepository.Create(mpSignLog);


                            // One account update carries both the base and the bonus points.
                            _MemberAccountRepository.Update(memberAccount);

                            // Commit returns a bool: true leads to the success result, false to
                            // the "999999" branch.
                            if (_UnitOfWork.Commit())
                            {
                                result.status = 1;
                                result.code = "000000";
                                result.msg = I18n.T("签到成功");
                                // The data holds the matched rule entry (or null), the base points
                                // and the streak length.
                                result.data = new { continuitySignRule = continuitySignRule, pointNum = signPoint, signDay = resultDay };

                                #region 更新卡包

                                // The card package is updated only when points changed. Its errors
                                // are only logged, and the result stays successful.
                                if (pointloglist.Count > 0)
                                {
                                    try
                                    {
                                        WxCardPackageService wxCardPackageService = new WxCardPackageService(_WorkContext);
                                        // The level is loaded by the card's LevelID; if no level
                                        // is found, the card package is not updated.
                                        MemberLevel memberLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("tbl_member_level", " Id='" + memCard.LevelID + "'", new string[] { "*" });
                                        if (memberLevel != null)
                                        {
                                            wxCardPackageService.UpdateCardPointInfo(memCard, pointloglist, memberLevel, memberAccount);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        LoggerHelper.Error($"卡包更新失败：{e.Message}", e);
                                    }
                                }

                                #endregion

                                //发送订阅消息 如果有券的话
                                new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(wxConpons, memCard);

                            }
                            else
                            {
                                // Failed commit: the stock counts of coupons that CommonSendConpon
                                // already sent are added back below.
                                result.code = "999999";
                                result.msg = I18n.T("签到失败");

                                try
                                {
                                    if (retlist != null && retlist.Any())
                                    {
                                        foreach (dynamic sentConpon in retlist)
                                        {
                                            // Each coupon's stock count is held in the cache list
                                            // "SendConponMQ:{CompCode}:{ConponID}". The loop pops
                                            // a value, retrying every 100 ms while the pop returns
                                            // empty, then pushes back stock plus Qty. For example,
                                            // a popped "50" with Qty "2" pushes back 52.
                                            var stock = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{sentConpon.ConponID}");
                                            while (string.IsNullOrWhiteSpace(stock))
                                            {
                                                Thread.Sleep(100);
                                                stock = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{sentConpon.ConponID}");
                                            }
                                            int stockCount = 0;
                                            // A value that does not parse counts as 0.
                                            int.TryParse(stock, out stockCount);
                                            int qtyint = 0;
                                            int.TryParse(sentConpon.Qty.ToString(), out qtyint);
                                            int newStock = stockCount + qtyint;

                                            LuckCache.CacheInstance.ListRightPush($"SendConponMQ:{_WorkContext.CompCode}:{sentConpon.ConponID}", newStock);
                                        }

                                    }


                                }
                                catch (Exception e)
                                {
                                    // Errors during the restore are only logged; the result stays
                                    // "999999".
                                    LoggerHelper.Error("会员签到--提交失败 加回优惠券组:" + e.Message, e);
                                }


                            }
                        }
                        else
                        {
                            // Outside the window no log, points or coupons are created.
                            result.status = 0;
                            result.code = "400003";
                            result.msg = I18n.T("当前时间不在活动时间内");
                        }

                    }
                    else
                    {
                        // The rule exists but IsOpen is not 1.
                        result.status = 0;
                        result.code = "400003";
                        result.msg = I18n.T("签到未开启");
                    }

                }
                else
                {
                    // No rule is found for the company.
                    result.status = 0;
                    result.code = "400003";
                    result.msg = I18n.T("签到未设置或未开启");
                }





            }
            finally
            {

                // Runs on every path once the try has begun, including early returns and
                // exceptions, so the member can sign in again.
                LuckCache.CacheInstance.StringSet("sign_" + memId, "0", DateTime.Now.AddDays(1));
            }

            // Reached by every branch after the rule checks, with code and msg already set.
            return result;
        }
    }
}

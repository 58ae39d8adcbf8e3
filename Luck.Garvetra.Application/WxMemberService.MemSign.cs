/*
 * Records a member's daily sign-in for the current company and credits any points and coupons the
 * company's sign rule grants, all inside one unit-of-work commit. MemSign loads the member card,
 * the member account and the first sign rule of the company, then builds a sign log, point logs
 * and, when a consecutive-day milestone is reached, coupon grants and bonus points. The commit
 * result decides the response. On success it refreshes the WeChat card package and sends the
 * coupon category template message. On failure it pushes coupon stock back onto the Redis queues.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO.WeChat;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Garvetra.NPOI;
using Luck.Garvetra.SMS;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信会员服务
    /// </summary>
    public partial class WxMemberService : BusinessService
    {
        /// <summary>
        /// Returns status 0 with code "009901" when the member is not found in the current company.
        /// Returns status 0 with an empty code when the company has no sign rule or its rule is not
        /// open; in that case nothing is written.
        /// </summary>
        public ToResultJson MemSign(string memId, string openId)
        {
            // Starts as a failure result and is only filled in after the commit, so every path
            // that skips the commit returns this value unchanged.
            ToResultJson r = new ToResultJson(0, "");
            MemCard member = this._MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            if(member == null){
                return new ToResultJson(0, "009901");
            }
            // templateData and conpon_info are passed by ref to CommonSendConpon, which fills
            // them; conpon_info later feeds the coupon template message.
            Dictionary<string, string> templateData = new Dictionary<string, string>();
            List<object> conpon_info = new List<object>();
            // Collects ConponID/Qty pairs, as ExpandoObject entries, that the failure branch uses
            // to push coupon stock back onto the Redis queues.
            List<object> ConponIDS = new List<object>();
            // CommonSendConpon takes a list of members, so the single member is wrapped in a list.
            List<MemCard> mem = new List<MemCard>();
            mem.Add(member);
            DateTime nowTime = DateTime.Now;
            //获取会员账户
            MemberAccount memberAccount = this._MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId, true);
            // Balance before any sign-in credit; it only appears in the first point log's text,
            // where it equals StartPoint.
            decimal OriginalLogIDPoint = memberAccount.Point;
            // Only the first rule for the company is used, even if several exist.
            MpSignRule MpSignRule = this._MpSignRuleRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID).FirstOrDefault();
            List<PointLog> list_PointLog = new List<PointLog>();
            if (MpSignRule != null && MpSignRule.IsOpen == 1)
            {
                //会员签到
                MpSignLog model = new MpSignLog();
                model.Id = IdWorker.Current.nextId();
                model.MemID = memId;
                model.CreateTime = DateTime.Now.ToLongValue();
                model.CompID = _WorkContext.CompID;
                model.GivePoint = MpSignRule.SignPoint;
                model.OpenID = openId;
                // With a SignPoint of zero or less, the sign log is still saved but no point log
                // is made and the account is not changed.
                if (model.GivePoint > 0)
                {
                    PointLog _PointLog = new PointLog();
                    _PointLog.Id = IdWorker.Current.nextId();
                    _PointLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(_PointLog.Id, BillTypeEnum.POINTCHANGE);
                    _PointLog.MemID =member.Id;
                    // StartPoint is read before the increment and EndPoint after it, so a balance
                    // of 100 with SignPoint 5 logs 100, 5 and 105. TotalPoint grows by the same
                    // amount.
                    _PointLog.StartPoint = memberAccount.Point;
                    _PointLog.ChangePoint = model.GivePoint;
                    memberAccount.Point += model.GivePoint;
                    memberAccount.TotalPoint += model.GivePoint;
                    _PointLog.EndPoint = memberAccount.Point;
                    _PointLog.PointType = (Int32)PointTypeEnum.SIGN;
                    _PointLog.ChangeInfo = String.Format(I18n.T("会员签到获得积分") + "，" + I18n.T("会员卡号") + "：{0}，" + I18n.T("姓名：") + "{1}，" + I18n.T("变动前积分：") + "{2}，" + I18n.T("变动积分：") + "{3}，" + I18n.T("变动后积分：") + "{4}", member.CardID, member.CardName, OriginalLogIDPoint, model.GivePoint, memberAccount.Point);
                    _PointLog.CreateTime = model.CreateTime;
                    _PointLog.CompID = this._WorkContext.CompID;
                    _PointLog.ShopID = this._WorkContext.ShopID;
                    _PointLog.CreateUid = this._WorkContext.User.UID;
                    this._PointLogRepository.Create(_PointLog);
                    list_PointLog.Add(_PointLog);
                }

                //判断是否开启连续签到功能
                if (MpSignRule.IsContinuitySign == 1)
                {
                    //查看有没有昨天签到
                    List<MpSignLog> mpSignLogList = this._MpSignLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId, null, true);
                    // Yesterday's window runs from 00:00:00 to 23:59:59 of the previous local day,
                    // converted to the same long form as CreateTime. The streak on the new sign
                    // log is the first matching yesterday log's ContinuitySignDay plus one, or 1
                    // when there is none.
                    long sTime = Convert.ToDateTime(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd 00:00:00")).ToLongValue();
                    long eTime = Convert.ToDateTime(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd 23:59:59")).ToLongValue();
                    //昨日签到记录
                    IEnumerable<MpSignLog> yesterdayList = mpSignLogList.Where(p => p.CreateTime >= sTime && p.CreateTime <= eTime);
                    //如果昨天有签到取连续签到+1
                    if (yesterdayList.Any())
                        model.ContinuitySignDay = yesterdayList.FirstOrDefault().ContinuitySignDay + 1;
                    else
                        model.ContinuitySignDay = 1;
                    //看看连续有没有签到记录
                    MpSignContinuityLog mpSignContinuityLog = this._MpSignContinuityLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.MemID == memId).FirstOrDefault();
                    // A member with no continuity record gets one starting at 1 and receives no
                    // milestone reward on that sign-in, even if they signed in yesterday.
                    if (mpSignContinuityLog == null)
                    {
                        MpSignContinuityLog _mpSignContinuityLog = new MpSignContinuityLog();
                        _mpSignContinuityLog.Id = IdWorker.Current.nextId();
                        _mpSignContinuityLog.MemID = memId;
                        _mpSignContinuityLog.ContinuitySignDay = 1;
                        _mpSignContinuityLog.CompID = _WorkContext.CompID;
                        this._MpSignContinuityLogRepository.Create(_mpSignContinuityLog);
                    }
                    else
                    {
                        // The stored counter is bumped only when a sign log exists for yesterday.
                        // For example, a stored 6 plus a sign-in yesterday becomes 7, and any rule
                        // whose ContinuityDay is 7 then applies.
                        if (yesterdayList.Any())
                        {
                            mpSignContinuityLog.ContinuitySignDay += 1;
                            //如果配置了连续签到规则
                            if (!String.IsNullOrEmpty(MpSignRule.ContinuitySignRule))
                            {
                                // ContinuitySignRule holds a JSON array of ContinuitySignRuleData.
                                // Every entry whose ContinuityDay equals the new counter is
                                // applied, so duplicate entries for the same day each grant their
                                // rewards.
                                var ContinuitySignRuleDatas = JsonConvert.DeserializeObject<List<ContinuitySignRuleData>>(MpSignRule.ContinuitySignRule);
                                foreach (var _ContinuitySignRuleData in ContinuitySignRuleDatas)
                                {
                                    //如果找到一条连续天数符合规则
                                    if (_ContinuitySignRuleData.ContinuityDay == mpSignContinuityLog.ContinuitySignDay)
                                    {
                                        // Overwrites the streak computed from yesterday's log with
                                        // the stored counter, so the saved sign log carries the
                                        // milestone day.
                                        model.ContinuitySignDay = mpSignContinuityLog.ContinuitySignDay;
                                        // mpSignLogList holds all of this member's earlier sign
                                        // logs. A milestone is rewarded only if no earlier log
                                        // already carries the same ContinuitySignDay, so each day
                                        // count pays out at most once for the member.
                                        if (!mpSignLogList.Where(p => p.ContinuitySignDay == model.ContinuitySignDay).Any())
                                        {
                                            //赠送优惠券
                                            if (_ContinuitySignRuleData.ConponList.Count > 0)
                                            {
                                                foreach (var _ConponList in _ContinuitySignRuleData.ConponList)
                                                {
                                                    // Entries with an empty coupon id or a quantity of
                                                    // zero or less are skipped silently.
                                                    if (!String.IsNullOrEmpty(_ConponList.Id) && _ConponList.Qty > 0)
                                                    {
                                                        ConponInfo _ConponInfo = new ConponService(this._WorkContext).GetByID(_ConponList.Id);
                                                        // A coupon is granted only if it exists and is not
                                                        // deleted. When ValidType is 2, its ValidEndTime
                                                        // must also be today or later in the short date
                                                        // form.
                                                        if (_ConponInfo != null && _ConponInfo.IsDelete == 0 && (_ConponInfo.ValidType != 2 || _ConponInfo.ValidEndTime >= DateTime.Now.ToShortValue()))
                                                        {
                                                            
                                                            // The grant is recorded against the new sign log's
                                                            // Id before the sign log itself is created; both are
                                                            // written by the same commit.
                                                            MpSignLogConpon model2 = new MpSignLogConpon();
                                                            model2.Id = IdWorker.Current.nextId();
                                                            model2.SignLogID = model.Id;
                                                            model2.ConponID = _ConponInfo.Id;
                                                            model2.ConponName = _ConponInfo.Title;
                                                            model2.Qty = _ConponList.Qty;
                                                            model2.CompID = _WorkContext.CompID;
                                                            model2.OpenID = openId;
                                                            model2.CreateTime = model.CreateTime;
                                                            this._MpSignLogConponRepository.Create(model2);
                                                            // _ConponNo and errorReason are out-style values
                                                            // filled by CommonSendConpon; errorReason is not
                                                            // read afterwards.
                                                            var _ConponNo = "";
                                                            String errorReason = "";
                                                            new ConponSendLogService(this._WorkContext).CommonSendConpon(_ConponInfo, _ConponList.Qty, mem, "", nowTime, (int)ConponSendSourceType.SIGNSEND, ref errorReason, ref templateData, ref conpon_info, ref _ConponNo);
                                                            // Only sends that leave _ConponNo blank are queued
                                                            // for the stock push-back on commit failure.
                                                            if (String.IsNullOrWhiteSpace(_ConponNo)) {
                                                                dynamic c = new System.Dynamic.ExpandoObject();
                                                                c.ConponID = _ConponInfo.Id;
                                                                c.Qty = _ConponList.Qty.ToString();
                                                                ConponIDS.Add(c);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //如果规定了赠送积分
                                            decimal Point = _ContinuitySignRuleData.RewardPoint.GetValueOrDefault();
                                            // A null RewardPoint counts as 0, so no bonus is
                                            // given. A positive value is stored as
                                            // ContinuitySignPoint and credited through a second
                                            // point log.
                                            if (Point > 0)
                                            {
                                                model.ContinuitySignPoint = Point;
                                                // Taken after the daily credit, so the bonus log
                                                // chains on from it: 105 plus a bonus of 10 logs
                                                // 105, 10 and 115.
                                                var OriginalLogIDPoint2 = memberAccount.Point;
                                                PointLog _PointLog = new PointLog();
                                                _PointLog.Id = IdWorker.Current.nextId();
                                                _PointLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(_PointLog.Id, BillTypeEnum.POINTCHANGE);
                                                _PointLog.MemID = member.Id;
                                                _PointLog.StartPoint = memberAccount.Point;
                                                _PointLog.ChangePoint = Point;
                                                memberAccount.Point += Point;
                                                memberAccount.TotalPoint += Point;
                                                _PointLog.EndPoint = memberAccount.Point;
                                                _PointLog.PointType = (Int32)PointTypeEnum.SIGN;
                                                _PointLog.ChangeInfo = String.Format(I18n.T("会员连续签到获得积分")+"，"+ I18n.T("会员卡号") + "：{0}，"+ I18n.T("姓名：") + "{1}，"+ I18n.T("变动前积分：") + "{2}，"+ I18n.T("变动积分：") + "{3}，"+ I18n.T("变动后积分：") + "{4}", member.CardID, member.CardName, OriginalLogIDPoint2, Point, memberAccount.Point);
                                                _PointLog.CreateTime = model.CreateTime;
                                                _PointLog.CompID = this._WorkContext.CompID;
                                                _PointLog.ShopID = this._WorkContext.ShopID;
                                                _PointLog.CreateUid = this._WorkContext.User.UID;
                                                this._PointLogRepository.Create(_PointLog);
                                                list_PointLog.Add(_PointLog);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missed day resets the stored counter to 1 and skips all milestone
                            // rules.
                            mpSignContinuityLog.ContinuitySignDay = 1;
                        }
                        // Runs in both branches, so the reset or increment is saved with the same
                        // commit as the sign log.
                        this._MpSignContinuityLogRepository.Update(mpSignContinuityLog);
                    }
                }
                // The sign log, point logs, coupon grant rows, continuity record and account
                // balance are all followed by one Commit, and its boolean result sets status to 1
                // or 0.
                this._MpSignLogRepository.Create(model);
                this._MemberAccountRepository.Update(memberAccount);
                r.status = this._UnitOfWork.Commit() ? 1 : 0;
                if (r.status == 1)
                {
                    r.code = "000000";
                    r.msg = I18n.T("签到成功");

                    // The card package is only refreshed when points changed. Errors here are
                    // logged and swallowed, so the result stays a success after the commit.
                    if (list_PointLog.Count > 0)
                    {
                        try
                        {
                            //更新微信粉丝卡包
                            WxCardPackageService _WxCardPackageService = new WxCardPackageService(this._WorkContext);
                            // Loads the member's level by its Id, with backslashes and single
                            // quotes doubled in the literal; a null LevelID becomes an empty
                            // string. Without a matching level the card package is not updated.
                            var _MemberLevel = this._GarvetraDapperHelper.Instance.Single<MemberLevel>("tbl_member_level", " Id='" + (member.LevelID ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'", new string[]
                            {
                                "*"
                            });
                            if (_MemberLevel != null)
                                _WxCardPackageService.UpdateCardPointInfo(member, list_PointLog, _MemberLevel, memberAccount, "");
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is written; the caller gets no sign of
                            // the failure.
                            LoggerHelper.Error(String.Format("卡包更新失败：{0}", ex.Message), ex);
                        }
                    }
                    //微信优惠券类目提醒模板消息
                    var WxService = new BusinessService(this._WorkContext);
                    // Runs on every successful commit, even when conpon_info is empty.
                    WxService.SendWxCategoryTemplateForConpon(conpon_info, member);
                }
                else
                {
                    r.code = "999999";
                    r.msg = I18n.T("签到失败");
                    //签到失败将优惠券加回到优惠券队列里面
                    try
                    {
                        // Reached only when the commit fails. For each recorded coupon it takes a
                        // stock value from the head of that coupon's Redis list, adds the granted
                        // quantity, and pushes the sum to the tail.
                        if (ConponIDS != null && ConponIDS.Any())
                        {
                            foreach (dynamic sentConpon in ConponIDS)
                            {
                                // The list key is "SendConponMQ:" followed by the company code and
                                // the coupon id.
                                var stock = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", this._WorkContext.CompCode, sentConpon.ConponID));
                                // Polls once a second until the pop returns a non-blank value,
                                // blocking this request for as long as the list stays empty.
                                while (string.IsNullOrWhiteSpace(stock))
                                {
                                    Thread.Sleep(1000);
                                    stock = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}",this._WorkContext.CompCode, sentConpon.ConponID));
                                }
                                int Num1 = 0;
                                int Num11 = 0;
                                // Unparsable values leave their number at 0. A popped "5" and a
                                // Qty of "2" push back 7.
                                int.TryParse(stock, out Num1);
                                int.TryParse(sentConpon.Qty.ToString(), out Num11);
                                int Num2 = Num1 + Num11;
                                LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", this._WorkContext.CompCode, sentConpon.ConponID), Num2);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any Redis or parsing error stops the push-back for the remaining coupons
                        // and is only logged; the response stays the failure result.
                        LoggerHelper.Error("会员签到--提交失败 加回优惠券组:" + ex.Message, ex);
                    }
                }

            }
            // Also reached with the initial status 0 and empty code when the sign rule is missing
            // or closed.
            return r;
        }
    }
}

/*
 * Builds a member's sign-in status for the company in the current work context and returns it as a
 * success result. After checking that the member/openId binding exists, it loads the company's
 * sign rule and reads the member's sign logs inside the rule's date window. It collapses those
 * logs to one entry per day and numbers each day's running streak. From those days it derives the
 * streak still alive as of today, the streak numbers with no ActiveRule, whether today has no log
 * yet and how many days remain to the next continuity threshold. All state lives in locals of this
 * one method and feeds a single anonymous payload.
 */
using Dapper;
using EmitMapper;
using Jiguang.JPush.Model;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.SMS;
using Luck.Weixin.Application;
using Microsoft.SqlServer.Server;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using StackExchange.Redis;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        public ToResultJson GetSignInfoNew(string memId, string openId)
        {
            ToResultJson res = new ToResultJson(0, "");
            // Returns early with status 0 and code 400001 when no wx member row matches the
            // company, memId and openId together.
            if (_Wx_memberRepository.Single(p => p.CompID == this._WorkContext.CompID && p.MemID == memId && p.OpenID == openId, true) == null)
            {
                return new ToResultJson(0, "400001", "已被其他人绑定");
            }


            bool IsSign = false;
            int lmday = 0;
            int ContinuitySignDay = 0;
            bool StartOpen = false;
            bool EndOpen = false;
            string TryDay = "";
            MpSignContinuityLog model = new MpSignContinuityLog();

            List<MpMemSignLogByDay> daylist = new List<MpMemSignLogByDay>();
            // The rule is null when the company has none; every output then keeps its default and
            // the call still reports success.
            var signRule = _GarvetraDapperHelper.Instance.Single<MpSignRule>($"SELECT  * FROM mp_sign_rule where CompID='{this._WorkContext.CompID}'");
            if (signRule != null)
            {
                // Values longer than 8 digits are cut to their first 8 so the "000000"/"235959"
                // suffixes below give 14-digit bounds; EndTime is cut only when StartTime is
                // longer than 8 digits.
                if (signRule.StartTime.ToString().Length > 8)
                {
                    signRule.StartTime = long.Parse(signRule.StartTime.ToString().Substring(0, 8));
                    signRule.EndTime = long.Parse(signRule.EndTime.ToString().Substring(0, 8));
                }


                // StartOpen means the window has begun by today; EndOpen means the end date is
                // strictly before today, so the window has already closed.
                StartOpen = signRule.StartTime <= DateTimeExtension.ToShortValue(DateTime.Now);
                EndOpen = signRule.EndTime < DateTimeExtension.ToShortValue(DateTime.Now);

                {
                    #region 获取签到信息

                    long tempstart = long.Parse(signRule.StartTime.ToString() + "000000");
                    long tempend = long.Parse(signRule.EndTime.ToString() + "235959");
                    // Each log's CreateTime is truncated to midnight of its day so that several
                    // sign-ins on one day compare equal in the grouping below.
                    daylist = _MpSignLogRepository.Get(p => p.MemID == memId && p.CreateTime >= tempstart && p.CreateTime <= tempend && p.CompID == this._WorkContext.CompID, null, true).OrderBy(p => p.CreateTime).Select(p =>
                    {
                        return new MpMemSignLogByDay()
                        {
                            Id = p.Id,
                            MemID = p.MemID,
                            CreateTime = p.CreateTime.ToDateTimeByLong().Date.ToLongValue(),
                            ContinuitySignDay = p.ContinuitySignDay,
                            ActiveRule = p.ActiveRule
                        };
                    }).ToList();//'签到信息'


                    #region 处理日志集合


                    if (daylist != null && daylist.Any())
                    {
                        // Grouping leaves one entry per day; Id is not carried over to the new
                        // entries.
                        var daylistnew = daylist.GroupBy(it => new
                        {
                            it.MemID,
                            it.CreateTime
                        }).Select(it => new MpMemSignLogByDay
                        {
                            CreateTime = it.Key.CreateTime,
                            MemID = it.Key.MemID
                        }).OrderBy(it => it.CreateTime).ToList();


                        // days is the streak ending at entry i: it grows when entry i is exactly
                        // one day after entry i-1 and resets to 1 otherwise, e.g. days 1,2,3,5 get
                        // 1,2,3,1.
                        int days = 1;
                        for (int i = 0; i < daylistnew.Count; i++)
                        {
                            if (i > 0)
                            {
                                //每增加一天，判断是不是与上一次是连续就增加连续天数 不是连续就跳出
                                //计算出的时间相等表示是连续签到就增加相应的天数
                                if (Convert.ToDateTime(daylistnew[i].CreateTime.ToDateTimeStrByLong("yyyy-MM-dd")) - Convert.ToDateTime(daylistnew[i - 1].CreateTime.ToDateTimeStrByLong("yyyy-MM-dd")) == TimeSpan.FromDays(1))
                                {
                                    days++;
                                }
                                else
                                {
                                    //连续签到中断、重新计算
                                    days = 1;
                                }
                            }
                            daylistnew[i].ContinuitySignDay = days;
                            // ActiveRule comes from the first original log found for that day.
                            var model1 = daylist.Where(a => a.CreateTime == daylistnew[i].CreateTime).OrderBy(a => daylistnew[i].Id).FirstOrDefault();
                            daylistnew[i].ActiveRule = model1?.ActiveRule;
                        }
                        daylist = daylistnew;
                    }

                    #endregion

                    #region 获取签到日志
                    if (daylist != null && daylist.Any())
                    {
                        // lmday is the streak ending at the latest sign day in the window, even if
                        // that day is long past.
                        lmday = daylist.Last().ContinuitySignDay;//截止到现在连续签到天数
                        List<long> daylistDec = daylist.Select(it => it.CreateTime).OrderByDescending(it => it).ToList();
                        int trueday = 0;
                        // 计算真正连续签到天数
                        if (daylistDec != null && daylistDec.Any())
                        {
                            // Walking back from the newest day: if it is more than one day before
                            // today the live streak is 0; otherwise it counts back while days stay
                            // adjacent. E.g. signs today, yesterday and four days ago give trueday
                            // 2; a last sign yesterday still counts because the gap is exactly 1.
                            for (int p1 = 0; p1 < daylistDec.Count; p1++)
                            {
                                if (p1 == 0)
                                {
                                    if ((DateTime.Now.Date - Convert.ToDateTime(daylistDec[0].ToDateTimeStrByLong("yyyy-MM-dd"))).TotalDays > 1)
                                    {
                                        trueday = 0;
                                        break;
                                    }
                                    else
                                    {
                                        trueday = 1;
                                    }
                                }

                                else
                                {
                                    var td = Convert.ToDateTime(daylistDec[p1 - 1].ToDateTimeStrByLong("yyyy-MM-dd")) - Convert.ToDateTime(daylistDec[p1].ToDateTimeStrByLong("yyyy-MM-dd"));
                                    // Days are distinct after grouping, so a gap of at most one
                                    // day means exactly one.
                                    if (td.TotalDays <= 1)
                                    {
                                        trueday = trueday + 1;
                                    }
                                    else break;
                                }
                            }
                        }
                        model.ContinuitySignDay = trueday;// 真正连续签到天数
                        // The total counts every distinct sign day in the window, not just the
                        // live streak.
                        model.ContinuitySignDayTotal = daylist.Count;
                        // Takes the streak numbers of days with an empty ActiveRule up to trueday;
                        // earlier broken runs can add repeats, e.g. ",1,2,1,2,3,".
                        var tryday = daylist.Where(it => string.IsNullOrEmpty(it.ActiveRule) && it.ContinuitySignDay <= trueday).Select(it => it.ContinuitySignDay).ToList();//已经获得签到奖励的天数
                        if (tryday != null && tryday.Any())
                        {
                            // Leading and trailing commas let a caller match ",n," exactly.
                            TryDay = "," + tryday.Join(",") + ",";
                        }

                    }
                    #endregion

                    #endregion

                }
                #region 处理当前日期是否签到
                if (signRule.IsOpen == 1) //签到活动开启
                {
                    // Today's bounds span 00:00:00 to 23:59:59; this check is not limited to the
                    // rule window.
                    var startdate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + "00:00:00");
                    var enddate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd ") + "23:59:59");
                    long sdate = startdate.ToLongValue();
                    long edate = enddate.ToLongValue();
                    // 当前时间已经签到
                    if (!_MpSignLogRepository.Get(p => p.CreateTime >= sdate && p.CreateTime <= edate && p.MemID == memId && p.CompID == this._WorkContext.CompID, null, true).Any())
                    {
                        // IsSign ends up true only when the activity is open and no log exists for
                        // today.
                        IsSign = true;
                    }
                }
                #endregion
                #region 计算下次连续签到所需天数
                if (signRule.IsContinuitySign == 1)
                {
                    // ContinuitySignRule holds a JSON list; after the next threshold is found it
                    // is written back sorted ascending by ContinuityDayInt in the returned rule.
                    var continuityRules = JsonConvert.DeserializeObject<List<ContinuitySignRuleDto>>(signRule.ContinuitySignRule);
                    if (continuityRules != null && continuityRules.Any())
                    {
                        // Picks the smallest threshold above the live streak: rules 3 and 7 with
                        // trueday 4 give 7, so 3 days remain; with no higher rule the value stays
                        // 0.
                        var nextRule = continuityRules.Where(it => it.ContinuityDayInt > model.ContinuitySignDay).OrderBy(it => it.ContinuityDayInt).FirstOrDefault();
                        if (nextRule != null)
                        {
                            ContinuitySignDay = nextRule.ContinuityDayInt - model.ContinuitySignDay;
                        }
                        //重新排序（方便下一步处理，已领取的显示）
                        signRule.ContinuitySignRule = continuityRules.OrderBy(it => it.ContinuityDayInt).ToList().ToJson();
                    }
                }
                #endregion




            }
            // currmDay carries the window streak (lmday), while lmday carries the days remaining
            // to the next threshold.
            var ret = new
            {
                IsSign = IsSign,
                SignRule = signRule,
                Continuity = model,
                SignLogByDay = daylist,
                currmDay = lmday,
                lmday = ContinuitySignDay,
                IsStartOpen = StartOpen,
                IsEndOpen = EndOpen,
                TryDay = TryDay
            };

            // Status 1 is set even when no rule exists.
            res.status = 1;
            res.code = "000000";
            res.msg = "操作成功";
            res.data = ret;
            return res;


        }

    }
}

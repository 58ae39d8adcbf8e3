/*
 * Issues a coupon to each member in a list, sendnum copies apiece, after reserving the needed
 * count against a remaining-quota value kept in a cache list keyed by company code and coupon id.
 * The value is popped, checked, then pushed back either reduced or unchanged, so while one call
 * holds it, other calls popping the same key get nothing and keep waiting. For each coupon a new
 * code, a face value and a validity range are worked out, text and WeChat notice entries are added
 * to the caller's ref collections, and a send log is created. Finally the coupon's SendCount is
 * raised and the unit of work is committed.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Enum;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Transactions;


namespace Luck.Garvetra.Application
{
    public partial class ConponSendLogService : ServiceBase
    {
        /// <summary>
        /// 通用发送优惠券方法
        /// </summary>
        /// <param name="conponInfo">优惠券信息实体</param>
        /// <param name="sendnum">发送数量</param>
        /// <param name="memlist">会员列表</param>
        /// <param name="activityUseID">上游单号ID</param>
        /// <param name="newdate">当前日期</param>
        /// <param name="GetConpunWay">领取优惠券方式</param>
        /// <param name="content">推送内容</param>
        /// <param name="mc">消息提醒列表</param>
        /// <param name="wx">微信服务通知列表</param>
        /// <param name="msg">提示信息</param>
        public void CommonSendConpon(ConponInfo conponInfo, int sendnum, List<MemCard> memlist, string activityUseID, DateTime newdate, int GetConpunWay, ref string content, ref Dictionary<string, string> mc, ref List<object> wx, ref string msg)
        {
            // Number of coupons this call needs, for example sendnum 2 and 50 members gives 100.
            var total1 = sendnum * memlist.Count();
            // Popping takes the remaining-quota value out of the list. Both exits below push a
            // value back, and that is what releases it to the next caller.
            string remQuotaToString = LuckCache.CacheInstance.ListLeftPop($@"SendConponMQ:{_WorkContext.CompCode}:{conponInfo.Id}");
            LoggerHelper.Info($@"1通用发送优惠券方法：获取优惠券数量{remQuotaToString}");
            

            // attempt counts the tries, so the rebuild below first runs on the 10th try, after nine
            // one-second waits.
            int attempt = 1;
            while (string.IsNullOrWhiteSpace(remQuotaToString))
            {
                attempt += 1;
                System.Threading.Thread.Sleep(1000);
                remQuotaToString = LuckCache.CacheInstance.ListLeftPop($@"SendConponMQ:{_WorkContext.CompCode}:{conponInfo.Id}");
                LoggerHelper.Info($@"2通用发送优惠券方法：循环获取优惠券数量{attempt}：{remQuotaToString}");
                if (attempt >= 10 && string.IsNullOrWhiteSpace(remQuotaToString))
                {

                    // Rebuilds the remaining quota as Quota minus the number of send logs for this
                    // company and coupon whose IsTransferred is 0. For example, Quota 500 with 120
                    // such logs pushes 380, and Quota 500 with 600 logs pushes 0. The pushed value
                    // is popped by the next pass of the loop after another one-second wait.
                    var count = 0;
                    var log_arr = _ConponSendLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conponInfo.Id && p.IsTransferred == 0);
                    if (log_arr != null && log_arr.Any())
                    {
                        count = log_arr.Count();
                    }
                    if (conponInfo.Quota > count)
                    {
                        LuckCache.CacheInstance.ListRightPush($@"SendConponMQ:{_WorkContext.CompCode}:{conponInfo.Id}", conponInfo.Quota - count);
                    }
                    else
                    {
                        LuckCache.CacheInstance.ListRightPush($@"SendConponMQ:{_WorkContext.CompCode}:{conponInfo.Id}", 0);
                    }

                }
                
            }

            int remQuotaToInt = 0;
            // If the popped text does not parse, remQuotaToInt stays 0, so any positive request is
            // refused below.
            int.TryParse(remQuotaToString, out remQuotaToInt);
            if (total1 > remQuotaToInt)
            {
                msg = "优惠券发送数量不足";
            }
            // Any non-empty msg stops the send here, including one the caller passed in. The
            // unchanged value is pushed back so the quota is not lost.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                LuckCache.CacheInstance.ListRightPush($@"SendConponMQ:{_WorkContext.CompCode}:{conponInfo.Id}", remQuotaToInt);
                LoggerHelper.Info($@"3通用发送优惠券方法：优惠券发送数量不足,Push原值{remQuotaToInt}");
                return;
            }

            // For example, 380 remaining and 100 requested pushes back 280. The reservation is
            // made before any send log is written.
            var remQuotaNew = remQuotaToInt - total1;

            LuckCache.CacheInstance.ListRightPush($@"SendConponMQ:{_WorkContext.CompCode}:{conponInfo.Id}", remQuotaNew);
            LoggerHelper.Info($@"4通用发送优惠券方法：优惠券发送数量足够,Push新值{remQuotaNew}");

            Random ran = new Random();
            string proName = string.Empty;
            if (conponInfo.Category == 3)
            {
                // Exchange coupons (Category 3) need the goods name for the WeChat notice text, so
                // it is read once before the loop.
                proName = _GarvetraDapperHelper.Instance.Single<string>($@"select GoodsName from tbl_goods where CompID={_WorkContext.CompID} and Id='{MySqlHelper.EscapeString(conponInfo.DiscountGoodsCode ?? string.Empty)}' ");
            }

            var srv = new BusinessService(_WorkContext);
            // Holds the codes made in this call. The table check below only sees codes that are
            // already saved, so this list is what keeps two coupons in one batch from sharing a
            // code.
            List<string> list = new List<string>();
            foreach (var m in memlist)
            {
                for (int i = 0; i < sendnum; i++)
                {
                    string ConponCode = "";
                    // A new code is drawn until one is found that is neither in this batch nor in
                    // tbl_conpon_send_log for the company.
                    while (string.IsNullOrWhiteSpace(ConponCode))
                    {
                        ConponCode = srv.GetVolumeCode();
                        if (list.Any(p => p == ConponCode))
                        {
                            ConponCode = "";
                        }
                        else if (_GarvetraDapperHelper.Instance.Contains("tbl_conpon_send_log", $@"CompID={_WorkContext.CompID} and ConponCode='{MySqlHelper.EscapeString(ConponCode ?? string.Empty)}' "))
                        {
                            ConponCode = "";
                        }
                        if (!string.IsNullOrWhiteSpace(ConponCode))
                        {
                            list.Add(ConponCode);
                        }
                    }

                    

                    // Text notices are prepared only when GetConpunWay is 0. The key is mobile,
                    // member id and coupon code, as in CommonSendConponBySql, so a member who gets
                    // several coupons (sendnum more than 1) gets one notice for each code.
                    if (GetConpunWay == 0)
                    {
                        string msgcontent = content;
                        msgcontent = msgcontent.Contains("[券号]") ? msgcontent.Replace("[券号]", ConponCode) : msgcontent;
                        if (!string.IsNullOrWhiteSpace(m.Mobile))
                        {
                            mc.Add((m.Mobile as string) + "_" + m.Id + "_" + ConponCode, msgcontent);
                        }
                       
                    }

                    decimal quota = 0;
                    if (conponInfo.DiscountWay == 2)
                    {
                        lock (ran)
                        {
                            // Random.Next excludes its upper bound, and the int casts truncate.
                            // For example, a range of 1.5 to 3 gives Next(150, 300), so the quota
                            // is 1.50 to 2.99 in steps of 0.01.
                            quota = (decimal)ran.Next((int)(conponInfo.DiscountStartValue * 100), (int)(conponInfo.DiscountEndValue * 100)) / 100;
                        }
                    }
                    else
                    {
                        quota = conponInfo.DiscountValue;
                    }

                    long validend = 0;

                    // Only validend is used from this switch, for the WeChat expiry text.
                    // ValidType 3 runs from the send day D through D+ValidDays−1, so 7 days means
                    // D to D+6. ValidType 4 starts the next day and runs through D+ValidDays. Any
                    // other type leaves validend at 0.
                    switch (conponInfo.ValidType)
                    {
                        case 1:
                            var validstart = DateTime.MinValue.ToShortValue();
                            validend = DateTime.MaxValue.ToShortValue();
                            break;
                        case 2:
                            var validstart1 = conponInfo.ValidStartTime;
                            validend = conponInfo.ValidEndTime;
                            break;
                        case 3:
                            var validstart3 = newdate.ToShortValue();
                            validend = newdate.AddDays(conponInfo.ValidDays - 1).ToShortValue();
                            break;
                        case 4:
                            var validstart4 = newdate.AddDays(1).ToShortValue();
                            validend = newdate.AddDays(conponInfo.ValidDays).ToShortValue();
                            break;
                    }

                    // The OpenID is looked up once per coupon, so a member who gets several
                    // coupons gets one WeChat entry per code.
                    string openId = new WxMemberService(_WorkContext).GetOpenID(m.Id, _WorkContext.AuthorizerAppID);
                    // 微信通知
                    if (!string.IsNullOrWhiteSpace(openId))
                    {


                        dynamic wxdata = new ExpandoObject();
                        wxdata.Member = m;
                        wxdata.OpenId = openId;
                        wxdata.CardId = m.CardID;
                        wxdata.Code = ConponCode;
                        wxdata.Title = conponInfo.Title;
                        wxdata.ConponId = conponInfo.Id;
                        switch (conponInfo.Category)
                        {
                            case 1:
                                wxdata.Content = quota.ToString("f2") + "元非油代金券";
                                break;
                            case 2:
                                // Discount coupons store a fraction, which is multiplied by ten
                                // for display. For example, 0.85 shows as 8.50. Categories not
                                // listed here set no Content.
                                wxdata.Content = (quota * 10).ToString("f2") + "折非油折扣券";
                                break;
                            case 3:
                                wxdata.Content = proName + "兑换券";
                                break;
                            case 6:
                                wxdata.Content = quota.ToString("f2") + "元油品代金券";
                                break;
                            case 7:
                                wxdata.Content = (quota * 10).ToString("f2") + "折油品折扣券";
                                break;
                        }
                        // ValidType 1 shows the permanent-validity text instead of formatting
                        // validend.
                        wxdata.BecomeDueTime = conponInfo.ValidType == 1 ? "永久有效" : validend.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss");
                        wx.Add(wxdata);
                    }

                    var csmodel = new ConponSendLog();
                    csmodel.Id = IdWorker.Current.nextId();
                    csmodel.ConponID = conponInfo.Id;
                    csmodel.Category = conponInfo.Category;
                    csmodel.MemID = m.Id;
                    csmodel.State = (int)CuponEnums.CuponState.CanUse;
                    csmodel.ConponCode = ConponCode;
                    // Uses the same rules as the switch above, this time filling the stored start
                    // and end times. Any other ValidType leaves them at their defaults.
                    switch (conponInfo.ValidType)
                    {
                        case 1:
                            csmodel.StartTime = DateTime.MinValue.ToShortValue();
                            csmodel.EndTime = DateTime.MaxValue.ToShortValue();
                            break;
                        case 2:
                            csmodel.StartTime = conponInfo.ValidStartTime;
                            csmodel.EndTime = conponInfo.ValidEndTime;
                            break;
                        case 3:
                            csmodel.StartTime = newdate.ToShortValue();
                            csmodel.EndTime = newdate.AddDays(conponInfo.ValidDays - 1).ToShortValue();
                            break;
                        case 4:
                            csmodel.StartTime = newdate.AddDays(1).ToShortValue();
                            csmodel.EndTime = newdate.AddDays(conponInfo.ValidDays).ToShortValue();
                            break;
                    }
                    csmodel.SendTime = newdate.ToLongValue();
                    csmodel.UseTime = 0;
                    // CompID comes from the member, while ShopID and CreateUid come from the
                    // current work context.
                    csmodel.CompID = m.CompID;
                    csmodel.ShopID = _WorkContext.ShopID;
                    csmodel.CreateUid = _WorkContext.User.UID;
                    csmodel.CreateTime = newdate.ToLongValue();
                    csmodel.GetConpunWay = GetConpunWay;
                    csmodel.ActivityUseId = activityUseID;
                    // Set to 1 when the cached WeChat card-ticket list has an entry that is not
                    // deleted and whose VolumeID is this coupon's id. The check is repeated for
                    // every coupon.
                    csmodel.IsCardTicket = (new WxCardTicketService(_WorkContext).GetCacheList().Any(p => p.IsDelete == (int)YesOrNo.No && p.VolumeID == csmodel.ConponID)) ? 1 : 0;
                    csmodel.Quota = quota;
                    // OriginalQuota keeps the issued value alongside Quota.
                    csmodel.OriginalQuota = csmodel.Quota;
                    _ConponSendLogRepository.Create(csmodel);
                }
            }
            // SendCount grows by the full count reserved above, and Commit runs once after every
            // send log has been created.
            conponInfo.SendCount += total1;
            _ConponInfoRepository.Update(conponInfo);
            _UnitOfWork.Commit();
        }
    }
}

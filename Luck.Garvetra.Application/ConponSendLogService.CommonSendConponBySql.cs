/*
 * Issues coupons of one type to a list of members and collects the SQL and notifications to act
 * on, without writing to the database or sending anything itself. A cache list per company and
 * coupon holds the remaining stock. The method pops that value, waits for it if the list is empty,
 * checks that members × sendnum fits, and pushes back either the original or the reduced stock.
 * For each coupon it then makes a unique Id and code, works out the amount and validity, and adds
 * an SMS text to mc and a WeChat payload to wx. It appends batched log inserts plus a SendCount
 * update to strsql for the caller to run.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public partial class ConponSendLogService : ServiceBase
    {

        /// <summary>
        /// 通用发送优惠券
        /// </summary>
        /// <param name="conponInfo"></param>
        /// <param name="sendnum"></param>
        /// <param name="memlist"></param>
        /// <param name="activityUseID"></param>
        /// <param name="newdate"></param>
        /// <param name="GetConpunWay"></param>
        /// <param name="content"></param>
        /// <param name="mc"></param>
        /// <param name="wx"></param>
        /// <param name="msg"></param>
        /// <param name="strsql"></param>
        public void CommonSendConponBySql(ConponInfo conponInfo, int sendnum, List<MemCard> memlist, string activityUseID, DateTime newdate, int GetConpunWay,
            ref string content, ref Dictionary<string, string> mc, ref List<object> wx, ref string msg, ref List<string> strsql)
        {
            // Total coupons this call needs, checked against stock as one amount. For example, 30
            // members with sendnum 2 need 60.
            int sumsendnum = sendnum * memlist.Count;

            //--------------------------------------------查询券库存-------------------------------------------------
            //获取值
            string Pop = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id));
            // ListLeftPop takes the stock value out of the list. Until this method pushes a value
            // back, another call for the same coupon finds the list empty and waits in the loop
            // below.
            LoggerHelper.Info($"1通用发送优惠券方法：获取优惠券数量{Pop}");
            // Counts polling attempts. The first pop above counts as attempt 1.
            int num = 1;
            //10s没有则强制查询更新
            while (string.IsNullOrWhiteSpace(Pop))
            {
                num = num + 1;
                // Waits one second between polls while another call may still be holding the stock
                // value.
                System.Threading.Thread.Sleep(1000);
                Pop = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id));
                LoggerHelper.Info($"2通用发送优惠券方法：循环获取优惠券数量{num}：{Pop}");

                // Because num starts at 1 and rises before each sleep, this first holds after nine
                // one-second waits. From then on, every empty poll rebuilds the stock from the
                // database. The rebuilt value is pushed and then popped on the next pass of the
                // loop.
                if (num >= 10 && string.IsNullOrWhiteSpace(Pop))
                {
                    int GrantCount = 0;
                    // Counts issued coupons with IsTransferred = 0 for this coupon. Quota minus
                    // that count is taken as the remaining stock, never below 0.
                    List<ConponSendLog> GrantCountList = _GarvetraDapperHelper.Instance.Get<ConponSendLog>(
                        $@"select * from tbl_conpon_send_log where CompID={_WorkContext.CompID} and ConponID='{conponInfo.Id}' and IsTransferred = 0");
                    if (GrantCountList != null && GrantCountList.Any()) GrantCount = GrantCountList.Count();
                    if (conponInfo.Quota > GrantCount)
                        LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id), (conponInfo.Quota - GrantCount));
                    else LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id), 0);
                }
            }
            int NewPop = 0;
            // If the popped value is not a number, NewPop stays 0, so any positive demand is
            // rejected.
            int.TryParse(Pop, out NewPop);
            // With 60 needed and only 50 in stock, this sets the failure message.
            if (sumsendnum > NewPop)
            {
                msg = "优惠券发送数量不足";
            }
            // This also returns early if the caller passed in a non-empty msg, even when stock is
            // enough.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                // On failure the popped value is pushed back unchanged, so the counter is restored
                // for other callers.
                LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id), NewPop);
                LoggerHelper.Info($"3通用发送优惠券方法：优惠券发送数量不足,Push原值{NewPop}");
                return;
            }
            else
            {
                // Stock is reduced here, before any statement added to strsql has run. For
                // example, 100 in stock minus 60 needed pushes 40.
                var NewPush = NewPop - sumsendnum;
                LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id), NewPush);
                LoggerHelper.Info($"4通用发送优惠券方法：优惠券发送数量足够,Push新值{NewPush}");
            }
            //------------------------------------^查询券库存------------------------------------------
            Random ran = new Random();
            List<string> conponCodeList = new List<string>();
            List<string> conponIDList = new List<string>();
            var Conponsendlog = new List<ConponSendLog>();
            var goodsNAme = string.Empty;
            if (conponInfo.Category == 3)
            {
                // Only exchange coupons (Category 3) need the goods name, which is used later in
                // the WeChat text.
                goodsNAme = _GarvetraDapperHelper.Instance.Single<string>($"select GoodsName from tbl_goods where CompID={_WorkContext.CompID} and Id='{conponInfo.DiscountGoodsCode}' ");
            }
            foreach (var item in memlist)
            {
                for (int i = 0; i < sendnum; i++)
                {
                    //优惠券码
                    string itemValue = "0123456789ABCDEF";
                    string conponCode = "";
                    string conponId = "";
                    while (string.IsNullOrWhiteSpace(conponId))
                    {
                        // A new Id is rejected and drawn again if it is already in this batch or
                        // already in tbl_conpon_send_log.
                        conponId = IdWorker.Current.nextId();
                        if (conponIDList.Any(p => p == conponId))
                        {
                            conponId = "";
                        }
                        else if (_GarvetraDapperHelper.Instance.Contains("tbl_conpon_send_log", $"Id='{conponId}' "))
                        {
                            conponId = "";
                        }
                        if (!string.IsNullOrWhiteSpace(conponId))
                            conponIDList.Add(conponId);
                    }
                    while (string.IsNullOrWhiteSpace(conponCode))
                    {
                        // Each of the 8 random bytes becomes one of the 16 characters in
                        // itemValue. Since 256 divides evenly by 16, every character is equally
                        // likely. For example, byte 171 gives 171 % 16 = 11, which is 'B'.
                        byte[] codeBytes = new byte[8];
                        using (var rng = RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(codeBytes);
                        }
                        for (int j = 0; j < 8; j++)
                        {
                            conponCode += itemValue[codeBytes[j] % itemValue.Length];
                        }
                        // The code must be unique within this batch and among this company's
                        // stored codes. Otherwise a new one is drawn.
                        if (conponCodeList.Any(p => p == conponCode))
                        {
                            conponCode = "";
                        }
                        else if (_GarvetraDapperHelper.Instance.Contains("tbl_conpon_send_log", $"CompID={_WorkContext.CompID} and ConponCode='{conponCode}' "))
                        {
                            conponCode = "";
                        }
                        if (!string.IsNullOrWhiteSpace(conponCode))
                            conponCodeList.Add(conponCode);
                    }
                    decimal quota = 0;
                    //折扣券
                    if (conponInfo.DiscountWay == 2)//在范围内随机
                    {
                        //随机
                        lock (ran)
                        {
                            // The range is worked in hundredths. For example, a start of 1.5 and
                            // an end of 3 call Next(150, 300), which returns 150–299 and gives
                            // 1.50–2.99, so the end value itself is never drawn.
                            quota = Convert.ToDecimal(ran.Next((int)(conponInfo.DiscountStartValue * 100), (int)(conponInfo.DiscountEndValue * 100))) / 100;
                        }
                    }
                    else//固定金额
                    {
                        quota = conponInfo.DiscountValue;
                    }
                    // This end time is used only for the WeChat due-time text. A ValidType outside
                    // 1–4 leaves it at 0.
                    long newendtime = 0;
                    switch (conponInfo.ValidType)
                    {
                        case 1://永久
                            newendtime = DateTime.MaxValue.ToShortValue();
                            break;
                        case 2://时间段
                            newendtime = conponInfo.ValidEndTime;
                            break;
                        case 3://自领取生效
                            // Type 3 counts the issue day as day one. With ValidDays 7 and an
                            // issue on day D, it ends on D+6.
                            newendtime = newdate.AddDays(conponInfo.ValidDays - 1).ToShortValue();
                            break;
                        case 4://延后1天生效
                            // Type 4 starts the day after issue, so the same 7 days end on D+7.
                            newendtime = newdate.AddDays(conponInfo.ValidDays).ToShortValue();
                            break;
                    }
                    // Members with Id "0" still get a log row, but no SMS or WeChat payload.
                    if (item.Id != "0")
                    {
                        if (GetConpunWay == 0)
                        {
                            var _content = content;
                            // Each SMS copy gets its own coupon code in place of the [券号]
                            // placeholder.
                            _content = _content.Contains("[券号]") ? _content.Replace("[券号]", conponCode) : _content;
                            if (!string.IsNullOrWhiteSpace(item.Mobile))
                            {
                                // The key includes the unique coupon code, so keys from this call
                                // do not collide. Dictionary.Add still throws if mc already held
                                // the same key when it was passed in.
                                mc.Add($"{item.Mobile}_{item.Id}_{conponCode}", _content);
                            }
                        }
                        //推送信息到公众号
                        var wxmember = _GarvetraDapperHelper.Instance.Single<WxMember>($"select * from wx_member where CompID={_WorkContext.CompID} and MemID='{item.Id}' and AppType=0 and AppID='{_WorkContext.AuthorizerAppID}'");
                        if (wxmember != null && !string.IsNullOrWhiteSpace(wxmember.OpenID))
                        {
                            dynamic expConpon = new ExpandoObject();
                            expConpon.Member = item;
                            expConpon.OpenId = wxmember.OpenID;
                            expConpon.CardId = item.CardID;
                            expConpon.Code = conponCode;
                            expConpon.Title = conponInfo.Title;
                            expConpon.ConponId = conponInfo.Id;
                            // Discount amounts are stored as fractions, so 0.85 × 10 is shown as
                            // 8.50. A category outside 1, 2, 3, 6 and 7 leaves Content unset.
                            switch (conponInfo.Category)
                            {
                                case 1: expConpon.Content = quota.ToString("f2") + "元非油代金券"; break;
                                case 2: expConpon.Content = (quota * 10).ToString("f2") + "折非油折扣券"; break;
                                case 3: expConpon.Content = goodsNAme + "兑换券"; break;
                                case 6: expConpon.Content = quota.ToString("f2") + "元油品代金券"; break;
                                case 7: expConpon.Content = (quota * 10).ToString("f2") + "折油品折扣券"; break;
                            }
                            expConpon.BecomeDueTime = conponInfo.ValidType == 1 ? "永久有效" : newendtime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss");
                            wx.Add(expConpon);
                        }
                    }
                    ConponSendLog item1 = new ConponSendLog();
                    item1.Id = conponId;
                    item1.ConponID = conponInfo.Id;
                    item1.Category = conponInfo.Category;
                    item1.MemID = item.Id;
                    item1.State = 0;
                    item1.ConponCode = conponCode;
                    // The row's start and end follow the same ValidType rules as newendtime above,
                    // and the type 1 row spans the full DateTime range.
                    switch (conponInfo.ValidType)
                    {
                        case 1://永久
                            item1.StartTime = DateTime.MinValue.ToShortValue();
                            item1.EndTime = DateTime.MaxValue.ToShortValue();
                            break;
                        case 2://时间段
                            item1.StartTime = conponInfo.ValidStartTime;
                            item1.EndTime = conponInfo.ValidEndTime;
                            break;
                        case 3://自领取生效
                            item1.StartTime = newdate.ToShortValue();
                            item1.EndTime = newdate.AddDays(conponInfo.ValidDays - 1).ToShortValue();
                            break;
                        case 4://延后1天生效
                            item1.StartTime = newdate.AddDays(1).ToShortValue();
                            item1.EndTime = newdate.AddDays(conponInfo.ValidDays).ToShortValue();
                            break;
                    }
                    // Send and create times both use the caller's newdate, so every row from one
                    // call shares one timestamp.
                    item1.SendTime = newdate.ToLongValue();
                    item1.UseTime = 0;
                    item1.CompID = item.CompID;
                    item1.ShopID = _WorkContext.ShopID;
                    item1.CreateUid = _WorkContext.UID;
                    item1.CreateTime = newdate.ToLongValue();
                    item1.GetConpunWay = GetConpunWay;
                    item1.ActivityUseId = activityUseID;
                    item1.IsCardTicket = 0;
                    item1.Quota = quota;
                    // OriginalQuota keeps the issued amount alongside Quota.
                    item1.OriginalQuota = item1.Quota;
                    Conponsendlog.Add(item1);
                }
            }

            // All rows collected for every member go into the insert statements, which are
            // appended to the caller's strsql rather than run here.
            var alllog = SqlDbTool.GetInsertSqlArray<ConponSendLog>(Conponsendlog, "tbl_conpon_send_log", 1000);
            strsql.AddRange(alllog);
            // The in-memory SendCount and the SQL update both add this call's total. The SQL
            // increments the stored column rather than writing the in-memory value.
            conponInfo.SendCount = conponInfo.SendCount + sumsendnum;
            strsql.Add($"update tbl_conpon set SendCount=SendCount+{sumsendnum} where Id='{conponInfo.Id}' and CompID={_WorkContext.CompID} ");
        }
    }
}

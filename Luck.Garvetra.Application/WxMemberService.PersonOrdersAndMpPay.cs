/*
 * Gives a mini-program user, identified by openId, their order counters, cart total, a recharge
 * payment request and a paged order history, all scoped to the company in _WorkContext. The two
 * summary methods load a user's order rows with one query and count them into MpOrderLogMessageDto
 * buckets in memory; group-buying rows are counted only after a lookup of their group-buying log
 * and group. MpPayByPublic first resolves merchant credentials and validates the member, then
 * saves a temporary order before calling the payment utility. On gateway success it writes a
 * pre-payment log and updates the temp order; on failure it deletes the temp order. GetMpOrderLog
 * returns one page of a member's orders, filtered by type and time, with shop names filled in.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.DTO.WeChat;
using Luck.Weixin.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {

        /// <summary>
        /// 获取个人订单信息
        /// </summary>
        /// <param name="openId">openId</param>
        public MpOrderLogMessageDto GetPersonOrderLog(string openId)
        {
            // When the query returns no rows every counter keeps the DTO's default, so a user with
            // no orders still gets a non-null result.
            var info = new MpOrderLogMessageDto();
            // Keeps non-deleted rows with Source 5 and OrderType 8, 16 or 17 for this openId and
            // company; openId goes through EscapeSqlValue before being placed inside quotes, while
            // CompID is inserted as a number.
            var infosql = string.Format("SELECT  * from tbl_order_log where IsDelete = 0 AND Source = 5  AND OpenID='{0}' AND CompID={1} AND OrderType IN(8,16,17) AND OpenID is not null", EscapeSqlValue(openId), _WorkContext.CompID);/// 线上订单状态有：0：待支付，1：待发货，2：待收货，7：已退款，8：待自取，10：退款中
            // The list is loaded once and each status bucket below filters it in memory; only
            // OrderType 17 rows trigger further queries.
            var userInfolist = _GarvetraDapperHelper.Instance.Get<OrderLog>(infosql);
            if (userInfolist.Count > 0)
            {
                //获取所有订单
                info.ALLCount = userInfolist.Count;
                //获取未支付
                var NoPayOrderLog = userInfolist.Where(r => r.Status == 0);
                // Unpaid bucket is Status 0; OrderType 17 rows count only depending on their
                // group's state, other types count directly.
                info.NoPayCount = 0;
                foreach (var item in NoPayOrderLog)
                {
                    if (item.OrderType == 17)
                    {
                        // The group-buying log row is matched on openId, company and the order's
                        // BillCode.
                        string sqlgbty = string.Format("SELECT * FROM mp_groupbuying_log where OpenID='{0}' and CompID={1} and BillCode='{2}'", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(item.BillCode));
                        var buylog = _GarvetraDapperHelper.Instance.Single<MpGroupBuyingLog>(sqlgbty);
                        // A missing log row, or one with a blank Id, leaves the order uncounted in
                        // this bucket.
                        if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                        {
                            var group = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                            // Here a missing group also counts as unpaid; only an existing group
                            // with GroupState other than 0 excludes it. Example: log found, group
                            // null, count +1; group with GroupState 1, not counted.
                            if (group == null || group.GroupState == 0)
                            {
                                info.NoPayCount++;
                            }
                        }
                    }
                    else
                    {
                        info.NoPayCount += 1;
                    }
                }
                //待发货
                var NoSendOrderLog = userInfolist.Where(r => r.Status == 1);
                // Status 1 rows; for OrderType 17 the order counts only when the group exists and
                // has GroupState 1, so a missing group is excluded here, the reverse of the unpaid
                // rule.
                info.NODeliverCount = 0;
                foreach (var item in NoSendOrderLog)
                {
                    if (item.OrderType == 17)
                    {
                        string sqlgbty = string.Format("SELECT * FROM mp_groupbuying_log where OpenID='{0}' and CompID={1} and BillCode='{2}'", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(item.BillCode));
                        var buylog = _GarvetraDapperHelper.Instance.Single<MpGroupBuyingLog>(sqlgbty);
                        if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                        {
                            var group = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                            if (group != null && group.GroupState == 1)
                            {
                                info.NODeliverCount++;
                            }
                        }
                    }
                    else
                    {
                        info.NODeliverCount += 1;
                    }
                }
                //待收货
                var ReceivingOrderLog = userInfolist.Where(r => r.Status == 2 || r.Status == 8);
                // Statuses 2 and 8 from the list above both go into ReceivingCount, with the same
                // GroupState 1 rule for OrderType 17.
                info.ReceivingCount = 0;
                foreach (var item in ReceivingOrderLog)
                {
                    if (item.OrderType == 17)
                    {
                        string sqlgbty = string.Format("SELECT * FROM mp_groupbuying_log where OpenID='{0}' and CompID={1} and BillCode='{2}'", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(item.BillCode));
                        var buylog = _GarvetraDapperHelper.Instance.Single<MpGroupBuyingLog>(sqlgbty);
                        if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                        {
                            var group = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                            if (group != null && group.GroupState == 1)
                            {
                                info.ReceivingCount++;
                            }
                        }
                    }
                    else
                    {
                        info.ReceivingCount++;
                    }
                }
                //待评论
                var EvaluateOrderLog = userInfolist.Where(r => r.Status == 3);
                // Status 3 rows go into EvaluateCount under the same GroupState 1 rule.
                info.EvaluateCount = 0;
                foreach (var item in EvaluateOrderLog)
                {
                    if (item.OrderType == 17)
                    {
                        string sqlgbty = string.Format("SELECT * FROM mp_groupbuying_log where OpenID='{0}' and CompID={1} and BillCode='{2}'", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(item.BillCode));
                        var buylog = _GarvetraDapperHelper.Instance.Single<MpGroupBuyingLog>(sqlgbty);
                        if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                        {
                            var group = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                            if (group != null && group.GroupState == 1)
                            {
                                info.EvaluateCount++;
                            }
                        }
                    }
                    else
                    {
                        info.EvaluateCount++;
                    }
                }
                //退换货
                var RefundOrderLog = userInfolist.Where(r => r.Status == 7 || r.Status == 9 || r.Status == 10);
                // Statuses 7, 9 and 10 form the refund bucket; a row with any status outside the
                // buckets, such as 4 or 5, is counted only in ALLCount.
                info.RefundCount = 0;
                foreach (var item in RefundOrderLog)
                {
                    if (item.OrderType == 17)
                    {
                        string sqlgbty = string.Format("SELECT * FROM mp_groupbuying_log where OpenID='{0}' and CompID={1} and BillCode='{2}'", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(item.BillCode));
                        var buylog = _GarvetraDapperHelper.Instance.Single<MpGroupBuyingLog>(sqlgbty);
                        if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                        {
                            var group = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                            if (group != null && group.GroupState == 1)
                            {
                                info.RefundCount++;
                            }
                        }
                    }
                    else
                    {
                        info.RefundCount++;
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// 获取个人订餐饮订单信息
        /// </summary>
        /// <param name="openId">openId</param>
        public MpOrderLogMessageDto GetPersonOrderLogRestaurant(string openId)
        {
            // Same DTO as the retail summary, but every counter comes from a LINQ count with no
            // per-row queries, and RefundCount keeps its default.
            var info = new MpOrderLogMessageDto();
            // Rows are limited to the current shop as well as the company; OrderFlag 0 and 1 rows
            // are always taken, OrderFlag 2 rows only when Status is 4 and UnionOrderId equals
            // their own Id.
            var infosql = string.Format("SELECT  * from tbl_restaurant_order_log where IsDelete = 0 and ((OrderFlag in(0,1)) or (OrderFlag=2 and Status =4 and UnionOrderId=Id)) AND OpenID='{0}' AND CompID={1} AND ShopID='{2}'", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(_WorkContext.ShopID));/// 餐饮订单状态有： 0：待付款, 1: 待接单, 2: 制作中, 3: 配送中, 4: 已完成, 5: 已取消, 6:确认预订, 7: 退款中, 8: 已退款',
            var userInfolist = _GarvetraDapperHelper.Instance.Get<RestaurantOrderLog>(infosql);
            if (userInfolist.Count > 0)
            {
                //获取所有订单
                info.ALLCount = userInfolist.Count;
                //待付款
                info.NoPayCount = userInfolist.Count(r => (r.Status == 0 || r.Status == 1) && r.RestaurantStatus != 3 && r.RestaurantStatus != 4);
                // Because && binds tighter than ||, this reads RestaurantStatus 0 and Status below
                // 5 and either (OrderFlag 0 or 1 with Status 4) or OrderFlag 2. Example: OrderFlag
                // 1, Status 2, RestaurantStatus 0 is not counted; OrderFlag 2, Status 4,
                // RestaurantStatus 0 is counted.
                info.NODeliverCount = userInfolist.Count(r => r.RestaurantStatus == 0 && r.Status < 5 && ((r.OrderFlag == 0 || r.OrderFlag == 1) && r.Status == 4 || r.OrderFlag == 2));
                //配送中
                info.ReceivingCount = userInfolist.Count(r => r.RestaurantStatus == 1 && r.Status < 5);
                //待评论
                info.EvaluateCount = userInfolist.Count(r => r.RestaurantStatus == 2 && r.Status == 4);
            }
            // Restaurant orders are matched on ShopID as well, so the same openId can give
            // different counts per shop.
            return info;
        }

        /// <summary>
        /// 获取小程序购物车数量
        /// </summary>
        /// <param name="openId">openId</param>
        public int GetMpShoppingCartNum(string openId)
        {
            // Sums the Number column over every cart row, so two rows of quantity 3 and 2 give 5;
            // IFNULL turns the NULL sum of an empty cart into 0.
            var userInfosql = string.Format("SELECT IFNULL(SUM(Number),0)totalnum  FROM mp_shopping_cart where OpenID='{0}' and CompID={1}", EscapeSqlValue(openId), _WorkContext.CompID);
            return _GarvetraDapperHelper.Instance.Single<int>(userInfosql);
        }

        /// <summary>
        /// 支付
        /// </summary>
        /// <param name="money">金额</param>
        /// <param name="openId">openId</param>
        /// <param name="appid">appid</param>
        /// <param name="payDetail">缴费详情</param>
        public ToResultJson MpPayByPublic(string money, string openId, string appid, string payDetail)
        {
            // result.status is set to 1 only in the gateway-success branch; the early returns
            // below build their own results.
            var result = new ToResultJson(0, "");

            // The "N" format gives 32 hex digits without hyphens; this one value becomes the temp
            // order's TerminalTrace, the payment attach and terminal_trace, and the BillCode in
            // the notify URL, which links the payment callback back to this order.
            var billCode = Guid.NewGuid().ToString("N");

            // The same compService instance is used later for the agent organisation number
            // lookup.
            var compService = new CompService();
            compService.GetCompPaymentInfo(_WorkContext.CompCode);

            //插入临时订单信息
            var orderTemp = new OrderTemp();
            orderTemp.TerminalTrace = billCode;
            orderTemp.ShopID = _WorkContext.MShopID;
            orderTemp.MasterID = _WorkContext.UID;

            ShopMerchantCodeService shopMerchantCodeService = new ShopMerchantCodeService(this._WorkContext);
            // Merchant credentials are resolved for the current shop with type 11, the same value
            // later passed to SaveOrderTemp and RecordMerchantCodeShuntNumNew.
            var shopMerch = shopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 11, false);
            LoggerHelper.Info($"创建临时订单商户号信息:CompCode-{orderTemp.CompCode};ShopID-{orderTemp.ShopID};MasterID-{orderTemp.MasterID};OrderType-{orderTemp.OrderType};MerInfo-{JsonConvert.SerializeObject(shopMerch)}");
            // Any status other than 1 stops before a temp order is saved, returning 009901 with
            // the service's message.
            if (shopMerch.status != 1)
            {
                return new ToResultJson(0, "009901", shopMerch.msg);
            }
            // The key, terminal id, merchant number and channel type copied onto the temp order
            // are read back from it when building the payment request, so both carry the same
            // credentials.
            orderTemp.Key = shopMerch.PaySignKey;
            orderTemp.Terminalid = shopMerch.PayTerminalID;
            orderTemp.MerchantNo = shopMerch.PayMerchantCode;
            orderTemp.ChannelType = shopMerch.PayChannelType;
            orderTemp.ShopMerchantCodeID = shopMerch.ShopMerchantCodeID;

            LuckJsPay LuckJsPay = new LuckJsPay();
            LuckJsPay.app_id = appid;
            LuckJsPay.open_id = openId;

            var wxMemberInfo = GetPersonalInfo(openId, appid);
            // Member checks run before anything is saved, so a missing or expired member leaves no
            // temp order behind.
            if (wxMemberInfo == null)
            {
                result.code = "300001";
                result.msg ="会员信息不存在";
                return result;
            }
            // A PassDate of 0 is never treated as expired; any other value is compared with today
            // in the numeric form from DateTimeExtension.ToShortValue.
            if (wxMemberInfo.PassDate != 0 && wxMemberInfo.PassDate < DateTimeExtension.ToShortValue(System.DateTime.Now))
            {
                result.code = "300137";
                result.msg = "会员已过期";
                return result;
            }
            // Converts the yuan string to whole fen: "12.5" becomes 1250 and "F0" gives "1250"; a
            // money string that is not a number makes decimal.Parse throw.
            LuckJsPay.total_fee = long.Parse((decimal.Parse(money) * 100m).ToString("F0")).ToString(); //元转为分
            LuckJsPay.order_body = "会员在线充值，会员卡号：" + wxMemberInfo.CardID;
            LuckJsPay.attach = billCode;
            LuckJsPay.pay_type = "010";
            LuckJsPay.channel_type = orderTemp.ChannelType;
            LuckJsPay.merchant_no = orderTemp.MerchantNo;
            LuckJsPay.terminal_id = orderTemp.Terminalid;
            LuckJsPay.terminal_trace = billCode;
            LuckJsPay.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            LuckJsPay.key = orderTemp.Key;
            // The callback URL carries CompCode and billCode as query parameters on the WeChat
            // domain from the work context.
            LuckJsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + billCode;
            LuckJsPay.ShopID = _WorkContext.ShopID;
            LuckJsPay.ShopName = _WorkContext.ShopName;
            LuckJsPay.CompID = _WorkContext.CompID;
            LuckJsPay.CompCode = _WorkContext.CompCode;

            //如果这里添加临时订单失败
            var save1000result = this.SaveOrderTemp(orderTemp, 11, payDetail, 2, true);
            if (save1000result.status != 1)//添加临时订单失败
            {
                return save1000result;
            }
            //这里填写机构编号
            LuckJsPay.orgNo = string.Empty;
            // orgNo stays empty unless an agent account exists and a non-blank OrgNo is found for
            // it with this channel type.
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoObj = compService.FindAgentOrgNoInfo(_WorkContext.AgentAccount, LuckJsPay.channel_type);
                if (orgNoObj != null && !String.IsNullOrWhiteSpace(orgNoObj.OrgNo))
                {
                    LuckJsPay.orgNo = orgNoObj.OrgNo;
                }
            }
            var IsRecordPayIn = true;
            var FixedResult = LuckPayUtility.MiniPay(LuckJsPay);
            // Only return_code "01" takes the success path; every other value is handled as a
            // failed request.
            if (FixedResult.return_code == "01")
            {
                //首先判断账单支付信息是否正确
                var quickPay = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<QuickPayLog>(string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", EscapeSqlValue(FixedResult.out_trade_no)));

                // Ammount is held in fen and divided by 100 before comparing with orderTemp.Money
                // in yuan, so 1250 compares as 12.5; a mismatch returns 300916 before the
                // pre-payment log is written and before the shunt count is recorded.
                if (quickPay != null && Decimal.Parse(quickPay.Ammount) / 100 != orderTemp.Money)
                {
                    LoggerHelper.Error($"实际支付金额与在线支付金额不一致:out_trade_no-{FixedResult.out_trade_no};");
                    return new ToResultJson(0, "300916");
                }
                IsRecordPayIn = true;
                result.status = 1;
                result.code = "000000";
                result.data = FixedResult;

                // The pre-payment log ties the gateway's out_trade_no to billCode, the member Id,
                // the money string as given and the payment detail.
                PrePaymentLog prePaymentLog = new PrePaymentLog()
                {
                    CompID = _WorkContext.CompID,
                    OutTradeNo = FixedResult.out_trade_no,
                    BillCode = billCode,
                    MemID = wxMemberInfo.Id,
                    OpenID = openId,
                    PayMoney = money,
                    Detail = payDetail,
                    BillType = 5//小程序充值
                };
                new CompService().SetPrePaymentLog(prePaymentLog);

                //成功后更新临时订单中的信息
                orderTemp.OutTradeNo = prePaymentLog.OutTradeNo;
                orderTemp.PayType = FixedResult.pay_type;
                OrderTempService tempservice = new OrderTempService(_WorkContext);
                tempservice.UpdateOrderTemp(orderTemp);
            }
            else
            {
                IsRecordPayIn = false;
                result.status = 0;
                result.code = "999999";
                result.msg = FixedResult.return_msg;
                //发起支付失败，删除临时订单
                try
                {
                    var deleteResult = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTemp.Id, 0);
                    if (deleteResult.status != 1)
                    {
                        LoggerHelper.Error("MpPayByPublic--发起支付失败，删除临时订单失败:" + deleteResult.msg);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("MpPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }
            // Runs after both gateway outcomes, with IsRecordPayIn telling which; the early
            // returns above never reach it.
            shopMerchantCodeService.RecordMerchantCodeShuntNumNew(shopMerch, 11, IsRecordPayIn);
            return result;
        }

        /// <summary>
        /// total is the number of orders left after every filter and before paging, so a caller can
        /// compute page counts from it.
        /// </summary>
        public List<MpOrderLogDto> GetMpOrderLog(int page, int rows, string openId, out int total, long startTime, long endTime, string queryType)
        {
            total = 0;
            // An unknown openId for this company returns an empty list with total 0.
            var member = _Wx_memberRepository.Single(p => p.OpenID == openId && p.CompID == _WorkContext.CompID, true);
            if (member == null)
            {
                return new List<MpOrderLogDto>();
            }
            //查询团请参团中订单
            string sqlgb = string.Format("SELECT BillCode FROM mp_groupbuying_log a join mp_groupbuying_grouplog b on a.GroupID=b.Id where a.OpenID='{0}' and a.CompID={1} and b.GroupState!=1 ", EscapeSqlValue(openId), _WorkContext.CompID);
            var billcode = _GarvetraDapperHelper.Instance.Get<string>(sqlgb);

            // Only orders with IsResting 1 and RevokeState 0 are kept.
            var orderlog = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == member.MemID && p.IsResting == 1 && p.RevokeState == 0 && !billcode.Contains(p.BillCode));

            //按查询类型过滤
            switch (queryType)
            {
                // Type "1" and type "2" use different OrderType sets, but 22 and 30 appear in
                // both; any other queryType, null included, uses the union of the two.
                case "1":
                    var arrOnline = new List<int>() { 16, 17, 18, 7, 21, 22, 30 };

                    orderlog = orderlog.Where(p => arrOnline.Contains(p.OrderType)).ToList();
                    break;
                case "2":
                    var arrOffline = new List<int>() { 1, 2, 3, 4, 5, 9, 10, 22, 30 };
                    orderlog = orderlog.Where(p => arrOffline.Contains(p.OrderType)).ToList();
                    break;
                default:
                    var arrAll = new List<int>() { 1, 2, 3, 4, 5, 9, 10, 16, 17, 18, 7, 21, 22, 30 };
                    orderlog = orderlog.Where(p => arrAll.Contains(p.OrderType)).ToList();
                    break;
            }

            // The shop list is loaded once and searched in memory for each returned row.
            ShopInfoService service = new ShopInfoService(this._WorkContext);
            var shopBaseList = service.BaseList();
            // Both time bounds are inclusive, and a value of 0 or less turns that bound off.
            if (startTime > 0)
            {
                orderlog = orderlog.Where(x => x.CreateTime >= startTime).ToList();
            }

            if (endTime > 0)
            {
                orderlog = orderlog.Where(x => x.CreateTime <= endTime).ToList();
            }
            total = orderlog.Count();

            // Newest first with 1-based pages: page 2 with rows 10 skips 10 and takes 10; page 0
            // gives a negative Skip, which LINQ treats as 0. DiscountMoney has the activity,
            // coupon, single and zero amounts subtracted, and IsSubCard is 1 when DaughterID is
            // non-blank.
            List<MpOrderLogDto> returnList = orderlog.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).Select(p => new MpOrderLogDto()
            {
                Id = p.Id,
                BillCode = p.BillCode,
                OrderType = p.OrderType,
                CreateTime = p.CreateTime,
                TotalMoney = p.TotalMoney,
                DiscountMoney = p.DiscountMoney - p.ActivityAmount - p.CouponAmount - p.SingleAmount - p.ZeroAmount,
                TotalNum = p.TotalNum,
                ShopID = p.ShopID,
                ShopName = "",
                IsSubCard = !string.IsNullOrWhiteSpace(p.DaughterID) ? 1 : 0
            }).ToList();

            // Shop names are filled after paging, so only returned rows are looked up; an
            // unmatched ShopID keeps the empty name.
            returnList.ForEach(x =>
            {
                var shopInfo = shopBaseList.Where(p => p.Id == x.ShopID).FirstOrDefault();
                if (shopInfo != null)
                {
                    x.ShopName = shopInfo.ShopName;
                }
            });
            return returnList;
        }

    }
}

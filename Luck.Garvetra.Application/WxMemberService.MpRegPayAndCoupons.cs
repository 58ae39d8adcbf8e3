/*
 * Starts an online payment for claiming a membership card, lists coupons for the official-account
 * mall, and looks up a member's card level by OpenID. The payment method fills its payment
 * settings from a shop merchant-code lookup, asks LuckPayUtility.MiniPay for a payment, and writes
 * a pre-payment log only when the payment request succeeds. The three coupon methods share one
 * pattern: filter the rows, set total to the filtered count, then take one page with
 * Skip((Page-1)*Rows).Take(Rows) and map each row to MpCouponDto. The goods list used to fill
 * DiscountGoodsName is loaded once per call. Raw SQL is built with string.Format, and text values
 * taken from the input pass through EscapeSqlValue before they are placed inside single quotes.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.DTO;
using Microsoft.JScript;
using Omu.ValueInjecter;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Luck.Weixin.Application;
using Luck.Garvetra.SMS;
using Dapper;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信会员服务
    /// </summary>
    public partial class WxMemberService : BusinessService
    {
        #region 在线领卡支付先获取会员ID和支付单号
        /// <summary>
        /// 在线领卡支付-先获取会员ID和支付单号
        /// </summary>
        /// <param name="money"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson MpRegPayByPublic(string money, MemCardInputDto inputDto)
        {
            // Starts as a failure result; each branch after the payment call sets its own status
            // and code.
            var Json = new ToResultJson(0, "");

            // This 32-hex-digit id is reused as attach, terminal_trace, the BillCode in notify_url
            // and the pre-payment log's BillCode, which ties the payment back to this request.
            String billCode = Guid.NewGuid().ToString("N");
            //获取门店对应的支付账号
            var CompPayment = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            // Finds the merchant code configured for card claiming. Any status other than 1
            // returns code 009901 with the lookup's message before any payment call, so no shunt
            // count is recorded in that case.
            var merchantCodeInfo = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)MerchantCodeConfigFunction.领卡商户号自定义, false);
            if (merchantCodeInfo.status != 1)
                return new ToResultJson(0, "009901", merchantCodeInfo.msg);
            // Every CompPayment field read below is overwritten here from the merchant-code
            // lookup, so the company payment record only carries these values into the request.
            CompPayment.MerchantCode = merchantCodeInfo.PayMerchantCode;
            CompPayment.TerminalID = merchantCodeInfo.PayTerminalID;
            CompPayment.SignKey = merchantCodeInfo.PaySignKey;
            CompPayment.PayChannelType = merchantCodeInfo.PayChannelType;
            CompPayment.MerchantManageID = merchantCodeInfo.ShopMerchantCodeID;
            LuckJsPay data = new LuckJsPay();
            data.app_id = inputDto.AppID;
            data.open_id = inputDto.OpenID;
            // Converts yuan to fen. For example, "12.34" becomes 1234.00 and formats as "1234".
            // Text that is not a number makes decimal.Parse throw.
            data.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();
            data.order_body = "会员在线支付领卡";
            data.attach = billCode;
            data.pay_type = "010"; //领卡支付
            data.channel_type = CompPayment.PayChannelType;//支付渠道
            data.merchant_no = CompPayment.MerchantCode;
            data.terminal_id = CompPayment.TerminalID;
            data.terminal_trace = billCode;
            data.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            data.key = CompPayment.SignKey;
            // The query string carries CompCode and BillCode, so the notify address identifies
            // both the company and this bill.
            data.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + billCode;

            //赋值门店名称
            data.ShopID = _WorkContext.ShopID;
            data.ShopName = _WorkContext.ShopName;
            data.CompID = _WorkContext.CompID;
            data.CompCode = _WorkContext.CompCode;
            // Stays empty unless an agent account is set and the lookup returns a non-blank OrgNo
            // for this channel.
            data.orgNo = string.Empty;
            bool isSuccess;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, data.channel_type);
                if (null != orgNoInfo && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    data.orgNo = orgNoInfo.OrgNo;
                }
            }
            // Only return_code "01" counts as success. Any other code leads to status 0, code
            // 999999 and the payment service's return_msg.
            var jsPayResult = LuckPayUtility.MiniPay(data);
            if (jsPayResult.return_code == "01")
            {
                isSuccess = true;
                Json.status = 1;
                Json.code = "000000";
                Json.data = jsPayResult;
                // Logged only on success. MemID holds the mobile number rather than a member id,
                // and Detail stores the whole input DTO as JSON.
                PrePaymentLog preLog = new PrePaymentLog();
                preLog.CompID = _WorkContext.CompID;
                preLog.OutTradeNo = jsPayResult.out_trade_no;
                preLog.BillCode = billCode;
                preLog.MemID = inputDto.Mobile;
                preLog.OpenID = inputDto.OpenID;
                preLog.PayMoney = money;
                preLog.Detail = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto);
                preLog.BillType = (int)PrePaymentBillType.领卡订单;
                new CompService().SetPrePaymentLog(preLog);
            }
            else
            {   // 为0则表示内部服务异常
                isSuccess = false;
                Json.status = 0;
                Json.code = "999999";
                Json.msg = jsPayResult.return_msg;
            }

            // Runs after both outcomes and passes the success flag, so the merchant-code shunt
            // count sees failed attempts as well.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeInfo, (int)MerchantCodeConfigFunction.领卡商户号自定义, isSuccess);

            return Json;
        }
        #endregion

        #region 获取优惠券列表(公众号领取优惠券时调用)
        /// <summary>
        /// Returns the coupons a member may still claim through the official account. If the member
        /// is not found in the current company, it returns an empty list with total 0.
        /// </summary>
        public List<MpCouponDto> GetCouponListByType(MpReceiveCouponTpeDto inputDto, out int total)
        {
            total = 0;
            var memInfo = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.MemID);
            if (memInfo == null || String.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new List<MpCouponDto>();
            }
            var data = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsAllowWechatShow == (int)ConponShowType.是);
            if (data != null)
            {
                // Newest coupons first, so pages come out in descending creation order.
                data = data.OrderByDescending(p => p.CreateTime).ToList();
            }
            else
            {
                return new List<MpCouponDto>();
            }
            // ReceiveType 0 means no filter on receive mode.
            if (inputDto.ReceiveType != 0)
            {
                data = data.Where(p => p.ReceiveMode == inputDto.ReceiveType).ToList();
            }
            // The predicate also sets a null or empty LimitMemLevel to "" on the entity itself, so
            // that Split works. It removes custom-validity coupons whose end time has passed, and
            // level-restricted coupons that do not list the member's level. For example, a coupon
            // with LimitMemLevel "L1,L2" is removed for a member at level "L3".
            data.RemoveAll(p =>
            {
                if (string.IsNullOrEmpty(p.LimitMemLevel))
                {
                    p.LimitMemLevel = "";
                }
                return (p.ValidType == (int)ConponValidType.自定义 && p.ValidEndTime < System.DateTime.Now.ToShortValue()) ||
                      (p.LimitMemLevelWay == (int)ConponLevelWay.指定会员可领取 && !p.LimitMemLevel.Split(',').Contains(memInfo.LevelID));
            });
            var goodList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            // total counts every claimable coupon before paging. Page 2 with Rows 10 returns items
            // 11 to 20.
            total = data.Count;
            return data.Skip((inputDto.Page - 1) * inputDto.Rows).Take(inputDto.Rows).Select(p => new MpCouponDto
            {
                Id = p.Id,
                Title = p.Title,
                Category = p.Category,
                DiscountWay = p.DiscountWay,
                DiscountValue = p.DiscountValue,
                DiscountStartValue = p.DiscountStartValue,
                DiscountEndValue = p.DiscountEndValue,
                DiscountGoodsCode = p.DiscountGoodsCode,
                ValidType = p.ValidType,
                ValidStartTime = p.ValidStartTime,
                ValidEndTime = p.ValidEndTime,
                ReceiveMode = p.ReceiveMode,
                ReceiveCost = p.ReceiveCost,
                IsLimitReceiveTotal = p.IsLimitReceiveTotal,
                LimitReceiveTotal = p.LimitReceiveTotal,
                IsLimitUse = p.IsLimitUse,
                LimitUseDays = p.LimitUseDays,
                LimitUseCount = p.LimitUseCount,
                IsLimitReceive = p.IsLimitReceive,
                LimitReceiveDays = p.LimitReceiveDays,
                LimitReceiveCount = p.LimitReceiveCount,
                LimitGoodsWay = p.LimitGoodsWay,
                LimitGoods = p.LimitGoods,
                DiscountGoodsName = !string.IsNullOrEmpty(p.DiscountGoodsCode) ? GetGoodName(goodList, p.DiscountGoodsCode) : "",
                ValidDays = p.ValidDays
            }).ToList();
        }
        #endregion

        #region 公众号商城会员 获取优惠券列表
        /// <summary>
        /// Lists coupons already issued to a member, filtered by inputDto.Type, and always excludes
        /// transferred ones. Any Type other than 0 to 3 leaves sql empty.
        /// </summary>
        public List<MpCouponDto> GetMyCouponListByType(MpMyCouponFilterDto inputDto, out int total)
        {
            var sql = string.Empty;
            total = 0;
            switch (inputDto.Type)
            {
                case 1: //未使用
                    // State 0 or 2 whose end time has not passed. In these queries SendQuota is
                    // the original quota and SurplusQuota is the remaining quota.
                    sql = string.Format("SELECT s.`Id` AS ConponSendId , s.State ,s.OriginalQuota AS SendQuota ,s.Quota AS SurplusQuota,s.StartTime,s.EndTime,s.ConponCode,s.SendTime,c.* FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE (s.state = 0 or s.state=2) AND c.IsDelete =0 AND c.CompID = '{0}' AND s.`MemID` ='{1}' AND s.EndTime >={2} and s.IsTransferred=0", _WorkContext.CompID, EscapeSqlValue(inputDto.MemID), System.DateTime.Now.ToShortValue());
                    break;
                case 2: //已使用
                    sql = string.Format("SELECT s.`Id` AS ConponSendId , s.State ,s.OriginalQuota AS SendQuota ,s.Quota AS SurplusQuota,s.StartTime,s.EndTime,s.ConponCode,s.SendTime,c.* FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE s.state = 1 AND c.IsDelete =0 AND c.CompID = '{0}' AND s.`MemID` ='{1}'  and s.IsTransferred=0", _WorkContext.CompID, EscapeSqlValue(inputDto.MemID));
                    break;
                case 3: //已过期
                    // Expired means any state other than used (1) with an end time before now.
                    sql = string.Format("SELECT s.`Id` AS ConponSendId , s.State ,s.OriginalQuota AS SendQuota ,s.Quota AS SurplusQuota,s.StartTime,s.EndTime,s.ConponCode,s.SendTime,c.* FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE s.state != 1 AND c.IsDelete =0 AND c.CompID = '{0}' AND s.`MemID` ='{1}' AND s.EndTime <{2}  and s.IsTransferred=0", _WorkContext.CompID, EscapeSqlValue(inputDto.MemID), System.DateTime.Now.ToShortValue());
                    break;
                case 0: //全部
                    sql = string.Format("SELECT s.`Id` AS ConponSendId , s.State ,s.OriginalQuota AS SendQuota ,s.Quota AS SurplusQuota,s.StartTime,s.EndTime,s.ConponCode,s.SendTime,c.* FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE c.IsDelete =0 AND c.CompID = '{0}' AND s.`MemID` ='{1}'  and s.IsTransferred=0", _WorkContext.CompID, EscapeSqlValue(inputDto.MemID));
                    break;
                default:
                    break;
            }
            var goodList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            // The query runs on the read connection string. Sorting by SendTime and paging happen
            // in memory after all matching rows are loaded, so total is the full count.
            var resultData = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<WxConponInfoDto>(sql);
            total = resultData.Count;
            // The validity times come from the send log's StartTime and EndTime, which belong to
            // this issued coupon, not to the coupon definition.
            return resultData.OrderByDescending(x => x.SendTime).Skip((inputDto.Page - 1) * inputDto.Rows).Take(inputDto.Rows).Select(p => new MpCouponDto
            {
                Id = p.Id,
                ConponSendId = p.ConponSendId,
                Title = p.Title,
                Category = p.Category,
                DiscountWay = p.DiscountWay,
                DiscountValue = p.DiscountValue,
                DiscountStartValue = p.DiscountStartValue,
                DiscountEndValue = p.DiscountEndValue,
                DiscountGoodsCode = p.DiscountGoodsCode,
                ValidType = p.ValidType,
                ValidStartTime = p.StartTime,
                ValidEndTime = p.EndTime,
                ReceiveMode = p.ReceiveMode,
                ReceiveCost = p.ReceiveCost,
                IsLimitReceiveTotal = p.IsLimitReceiveTotal,
                LimitReceiveTotal = p.LimitReceiveTotal,
                IsLimitUse = p.IsLimitUse,
                LimitUseDays = p.LimitUseDays,
                LimitUseCount = p.LimitUseCount,
                IsLimitReceive = p.IsLimitReceive,
                LimitReceiveDays = p.LimitReceiveDays,
                LimitReceiveCount = p.LimitReceiveCount,
                LimitGoodsWay = p.LimitGoodsWay,
                LimitGoods = p.LimitGoods,
                State = p.State,
                ConponCode = p.ConponCode,
                SendQuota = p.SendQuota,
                DiscountGoodsName = !string.IsNullOrEmpty(p.DiscountGoodsCode) ? GetGoodName(goodList, p.DiscountGoodsCode) : "",
                SurplusQuota = p.SurplusQuota,
                IsAllowManyTimesUse = p.IsAllowManyTimesUse
            }).ToList();
        }
        #endregion

        #region 下单页获取可抵扣的优惠券列表
        /// <summary>
        /// Lists a member's coupons usable on one order. The order must match the id, the member
        /// and the current company, otherwise the result is an empty list with total 0.
        /// </summary>
        public List<MpCouponDto> GetUseCouponByOrder(MpUseCouponFilterDto inputDto, out int total)
        {
            total = 0;
            var order = _OrderLogRepository.Find(p => p.Id == inputDto.OrderID && p.MemID == inputDto.MemID && p.CompID == _WorkContext.CompID);
            if (order == null)
            {
                return new List<MpCouponDto>();
            }
            // Limited to unused (state 0), non-transferred coupons of the current shop in
            // categories 1 or 2. ValidType 1 skips the end-time check. Here SendQuota is the
            // remaining quota s.Quota, unlike in GetMyCouponListByType.
            var sql = string.Format("SELECT s.`Id` AS ConponSendId , s.State ,s.Quota AS SendQuota ,s.StartTime,s.EndTime,s.ConponCode,c.*  FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE s.state = 0 AND c.IsDelete =0 AND c.CompID = '{0}' AND c.ShopID = '{1}' AND s.`MemID` ='{2}' AND (c.ValidType=1 OR s.EndTime >={3}) AND (c.Category=1 or c.Category=2) and s.IsTransferred=0", _WorkContext.CompID, _WorkContext.ShopID, EscapeSqlValue(inputDto.MemID), DateTime.Now.ToShortValue());
            var goodList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            var resultData = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<WxConponInfoDto>(sql);
            var allowList = new List<WxConponInfoDto>();
            var conponSvc = new ConponService(this._WorkContext);
            foreach (var item in resultData)
            {
                // Rows that fail the coupon's date-time limit check are skipped before any amount
                // test.
                if (!conponSvc.CheckLimitDateTime(item.LimitDateTimeWay, item.LimitDateTime))
                {
                    continue;
                }
                // Coupons for online use are accepted without checking the order amount.
                if (item.UseType == (int)ConponUseType.线上)
                {
                    //支持线上就直接加入
                    allowList.Add(item);
                }
                else
                {
                    // Other coupons need the order's DiscountMoney to reach WithUseAmount. For
                    // example, DiscountMoney 100 with WithUseAmount 120 skips the coupon.
                    if (order.DiscountMoney >= item.WithUseAmount)
                    {
                        //抵扣类型=金额抵扣
                        if (item.DiscountWay == (int)DiscountMode.金额抵扣)
                        {
                            // For amount-deduction coupons, the returned DiscountValue becomes the
                            // remaining quota instead of the coupon's configured value.
                            item.DiscountValue = item.SendQuota;
                        }
                        allowList.Add(item);
                    }
                }
            }
            // total counts usable coupons before paging.
            total = allowList.Count;
            return allowList.Skip((inputDto.Page - 1) * inputDto.Rows).Take(inputDto.Rows).Select(p => new MpCouponDto
            {
                Id = p.Id,
                ConponSendId = p.ConponSendId,
                Title = p.Title,
                Category = p.Category,
                DiscountWay = p.DiscountWay,
                DiscountValue = p.DiscountValue,
                DiscountStartValue = p.DiscountStartValue,
                DiscountEndValue = p.DiscountEndValue,
                DiscountGoodsCode = p.DiscountGoodsCode,
                ValidType = p.ValidType,
                ValidStartTime = p.StartTime,
                ValidEndTime = p.EndTime,
                ReceiveMode = p.ReceiveMode,
                ReceiveCost = p.ReceiveCost,
                IsLimitReceiveTotal = p.IsLimitReceiveTotal,
                LimitReceiveTotal = p.LimitReceiveTotal,
                IsLimitUse = p.IsLimitUse,
                LimitUseDays = p.LimitUseDays,
                LimitUseCount = p.LimitUseCount,
                IsLimitReceive = p.IsLimitReceive,
                LimitReceiveDays = p.LimitReceiveDays,
                LimitReceiveCount = p.LimitReceiveCount,
                LimitGoodsWay = p.LimitGoodsWay,
                LimitGoods = p.LimitGoods,
                State = p.State,
                ConponCode = p.ConponCode,
                DiscountGoodsName = !string.IsNullOrEmpty(p.DiscountGoodsCode) ? GetGoodName(goodList, p.DiscountGoodsCode) : ""
            }).ToList();
        }
        #endregion
        #region 相关私有方法
        /// <summary>
        /// 获取商品名称
        /// </summary>
        /// <param name="goodList"></param>
        /// <param name="goodsId"></param>
        /// <returns></returns>
        private string GetGoodName(List<GoodsInfo> goodList, string goodsId)
        {
            // Looks up the goods whose Id equals the given code. If there is no match, it returns
            // an empty string rather than null.
            var result = string.Empty;
            var data = goodList.Find(p => p.Id == goodsId);
            if (data != null)
            {
                result = data.GoodsName;
            }
            return result;
        }

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // A null value stays null. Other values have MySQL special characters such as quotes
            // and backslashes escaped, because the callers put them inside quoted SQL literals.
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
        #endregion

        #region 获取公众号会员等级
        public WeChatMemCardLevelDto GetMpMemberLevel(string openId, string appid)
        {
            // The LEFT JOIN keeps cards that have no matching level, with null level columns. The
            // wx_member join limits the result to AppType 1 bindings for this OpenID and AppID,
            // and only cards that are not deleted are included.
            var sql = string.Format(@"select mc.Id, mc.CardID,l.Id as LevelID,l.LevelName,l.DiscountPercent,l.ClassDiscountRules,l.IsEnjoyMemberPrice from tbl_member_card mc 
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{0}'
and m.CompID={1} and m.AppType=1 and m.AppID='{2}' AND mc.IsDelete=0", EscapeSqlValue(openId), _WorkContext.CompID, EscapeSqlValue(appid));
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardLevelDto>(sql);
        }
        #endregion
    }
}

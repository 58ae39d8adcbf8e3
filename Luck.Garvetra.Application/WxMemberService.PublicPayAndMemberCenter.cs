/*
 * Starts WeChat JSAPI payments for member recharge and mall orders, and serves member-centre
 * queries and actions. Both payment methods follow the same order: check that the payment switch
 * is on, resolve the shop's merchant code, save a temporary order, and call LuckPayUtility.JsPay.
 * On success they check the amount, write a prepayment log, and update the temporary order; on
 * failure they delete it. Each path that reaches JsPay records merchant-code usage with a flag
 * that is true only on success. The remaining methods read count cards, referrals, points and
 * share data, or remove WeChat bindings through the shared repositories and _UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Extensions;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        #region 粉丝充值

        /// <summary>
        /// Starts an online recharge for the fan identified by openId. money is a decimal string in
        /// yuan. The returned data is the JsPay response, and only when JsPay answers with
        /// return_code "01" and the amount check passes.
        /// </summary>
        public ToResultJson WxPayByPublic(string money, string openId, string payDetail)
        {
            ToResultJson result = new ToResultJson(status: 0, "");
            // This one value ties the payment together. It is the temporary order's TerminalTrace,
            // the payment's attach and terminal_trace, the BillCode in the notify URL, and the
            // prepayment log's BillCode.
            string billCode = Guid.NewGuid().ToString("N");

            //获取企业支付配置
            var compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

            // Each early return up to the SaveOrderTemp call happens before any temporary order is
            // stored or any merchant-code usage is recorded.
            if (!new SysArgumentService(_WorkContext).PayOnList().Select(p => p.code).ToList().Contains("010"))
            {
                result.msg = "支付设置未开启微信支付";
                return result;
            }

            if (string.IsNullOrEmpty(compPaymentInfo.MerchantCode))
            {
                result.msg = "企业未配置支付商户号";
                return result;
            }

            if (string.IsNullOrEmpty(compPaymentInfo.SignKey))
            {
                result.msg = "企业未配置支付密钥";
                return result;
            }

            //先生成订单数据
            var orderTempInfo = new OrderTemp
            {
                TerminalTrace = billCode,
                ShopID = _WorkContext.MShopID,
                MasterID = _WorkContext.UID
            };

            //获取商户号信息
            ShopMerchantCodeService shopMerchantCodesvc = new ShopMerchantCodeService(_WorkContext);
            // The merchant code is looked up with _WorkContext.ShopID for the member-recharge pay
            // type, while the temporary order carries _WorkContext.MShopID.
            ShopMerchantCodePayOutDto shopMerchantCodeInfo = shopMerchantCodesvc.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, EnumPayType.会员充值.GetHashCode(), false);
            // GetLoggableMerchantInfo drops PaySignKey before serialisation, so the signing key is
            // not written into this log line.
            LoggerHelper.Info($"创建临时订单商户号信息:CompCode-{orderTempInfo.CompCode};ShopID-{orderTempInfo.ShopID};MasterID-{orderTempInfo.MasterID};OrderType-{orderTempInfo.OrderType};MerInfo-{JsonConvert.SerializeObject(GetLoggableMerchantInfo(shopMerchantCodeInfo))}");
            if (shopMerchantCodeInfo.status != 1)
            {
                return new ToResultJson(status: 0, code: ErrorCascade.T009901, message: shopMerchantCodeInfo.msg);
            }

            // The merchant fields are copied onto the temporary order first, and the payment
            // request later reads them back from there, so both records carry the same key,
            // terminal, merchant number and channel.
            orderTempInfo.Key = shopMerchantCodeInfo.PaySignKey;
            orderTempInfo.Terminalid = shopMerchantCodeInfo.PayTerminalID;
            orderTempInfo.MerchantNo = shopMerchantCodeInfo.PayMerchantCode;
            orderTempInfo.ChannelType = shopMerchantCodeInfo.PayChannelType;
            orderTempInfo.ShopMerchantCodeID = shopMerchantCodeInfo.ShopMerchantCodeID;

            // The member is resolved before any order is saved, so an unknown openId stops the
            // request with no database writes.
            var wxMenberInfo = GetWxMember(openId);
            if (wxMenberInfo == null)
            {
                result.msg = "会员信息不存在";
                return result;
            }

            // total_fee is in cents: "12.34" becomes 1234.00, formatted as "1234"; "12.346"
            // becomes 1234.6 and rounds to "1235" under F0. A money string that does not parse
            // throws here.
            var payment = new LuckJsPay
            {
                app_id = _WorkContext.AuthorizerAppID,
                open_id = openId,
                total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString(),
                order_body = "会员在线充值，会员卡号：" + wxMenberInfo.CardID,
                attach = billCode,
                pay_type = "010"

            };

            //添加收款设置
            payment.channel_type = orderTempInfo.ChannelType;
            payment.merchant_no = orderTempInfo.MerchantNo;
            payment.terminal_id = orderTempInfo.Terminalid;
            payment.terminal_trace = billCode;
            // Local server time is sent in yyyyMMddHHmmss form, for example 20240105093000.
            payment.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            payment.key = orderTempInfo.Key;
            // The callback URL carries CompCode and the generated billCode, which is the same
            // value stored as TerminalTrace on the temporary order.
            payment.notify_url = $"{_WorkContext.WeChatDomain}/SweepPayReturn/PayReturn?CompCode={_WorkContext.CompCode}&BillCode={billCode}";
            //添加门店信息
            payment.ShopID = _WorkContext.ShopID;
            payment.ShopName = _WorkContext.ShopName;
            //添加公司信息
            payment.CompID = _WorkContext.CompID;
            payment.CompCode = _WorkContext.CompCode;

            // The temporary order has to be saved before JsPay is called. If saving fails, its
            // result is returned as-is and no payment request or usage count follows.
            var saveOrderTempResult = SaveOrderTemp(orderTempInfo, EnumPayType.会员充值.GetHashCode(), payDetail, EnumPrepayType.OnLine.GetHashCode(), true,
                0);

            if (saveOrderTempResult.status != 1)
            {
                return saveOrderTempResult;
            }

            // orgNo stays empty unless the context has an agent account and CompService returns a
            // non-blank OrgNo for this channel type.
            payment.orgNo = string.Empty;
            //根据机构标识获取机构号
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, payment.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    payment.orgNo = orgNoInfo.OrgNo;
                }
            }

            // useCount is passed to RecordMerchantCodeShuntNumNew after the branch below. It stays
            // true only when JsPay returns "01" and the amount matches.
            var useCount = true;
            var t = LuckPayUtility.JsPay(payment);

            // Only return_code "01" is treated as success. Any other code falls to the else
            // branch, which surfaces return_msg and removes the temporary order.
            if (t.return_code == "01")
            {
                // QuickPayLog.Ammount is read as cents and divided by 100, so "1234" becomes 12.34
                // and is compared with the temporary order's Money. When no log row exists, the
                // check is skipped. A mismatch returns failure before the prepayment log, the
                // order update and the usage count.
                var quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<QuickPayLog>(string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", EscapeSqlValue(t.out_trade_no)));
                if (quickPayLog != null && (decimal.Parse(quickPayLog.Ammount) / 100) != orderTempInfo.Money)
                {
                    LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{t.out_trade_no};");
                    return new ToResultJson(status: 0, code: ErrorCascade.T300916);
                }

                result.status = 1;
                result.data = t;

                useCount = true;
                // The recharge prepayment log uses BillType 1 and stores the raw money string and
                // payDetail as the caller sent them.
                PrePaymentLog log = new PrePaymentLog
                {
                    CompID = _WorkContext.CompID,
                    OutTradeNo = t.out_trade_no,
                    BillCode = billCode,
                    MemID = wxMenberInfo.Id,
                    OpenID = openId,
                    PayMoney = money,
                    Detail = payDetail,
                    BillType = 1
                };

                new CompService().SetPrePaymentLog(log);

                // The temporary order is updated with the gateway's out_trade_no and the pay_type
                // echoed in the response.
                orderTempInfo.OutTradeNo = log.OutTradeNo;
                orderTempInfo.PayType = t.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(orderTempInfo);
            }
            else
            {
                // On a gateway failure the caller gets status 0 with the gateway's return_msg.
                result.status = 0;
                result.msg = t.return_msg;

                useCount = false;

                // Deleting the temporary order is best-effort. A failed or throwing delete is only
                // logged, so the gateway message is still returned and the usage count is still
                // recorded with false.
                try
                {
                    //扣除次数后发起收款失败 则删除临时订单
                    var deleteResult = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTempInfo.Id, 0);
                    if (deleteResult.status != 1)
                    {
                        LoggerHelper.Redis("WxPayByPublic--发起支付失败，删除临时订单失败:" + deleteResult.msg);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("WxPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }

            //记录商户订单次数
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchantCodeInfo, EnumPayType.会员充值.GetHashCode(), useCount);

            return result;
        }

        #endregion


        #region 微商城支付

        /// <summary>
        /// Starts a WeChat payment for a mall order owned by member memId. payMoney is in yuan and
        /// billCode is the mall order number. The parameter code is not read in this body.
        /// </summary>
        public ToResultJson MallPayByPublic(string memId, string billCode, string payMoney, string code, string payDetail)
        {
            //获取企业支付配置
            var result = new ToResultJson(status: 0, "");
            var memCardSvc = new MemCardService(_WorkContext);
            // A fresh trace id is generated for each attempt. It, not billCode, goes into attach,
            // terminal_trace, the notify URL and the prepayment log, so repeated attempts on one
            // mall order stay distinguishable.
            string termialTrace = Guid.NewGuid().ToString("N");
            var compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            if (!new SysArgumentService(_WorkContext).PayOnList().Select(p => p.code).ToList().Contains("010"))
            {
                result.msg = "支付设置未开启微信支付";
                return result;
            }
            // The caller's billCode is kept only on the temporary order's BillCode, which links
            // the payment back to the mall order.
            var orderTempInfo = new OrderTemp
            {
                BillCode = billCode,
                TerminalTrace = termialTrace,
                ShopID = _WorkContext.MShopID,
                MasterID = _WorkContext.UID
            };

            //获取商户号信息
            ShopMerchantCodeService shopMerchantCodesvc = new ShopMerchantCodeService(_WorkContext);
            // This uses the same lookup as recharge, but for the mall pay type, so the shop may
            // route mall payments to a different merchant code.
            ShopMerchantCodePayOutDto shopMerchantCodeInfo = shopMerchantCodesvc.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, EnumPayType.会员商城.GetHashCode(), false);
            LoggerHelper.Info($"创建临时订单商户号信息:CompCode-{orderTempInfo.CompCode};ShopID-{orderTempInfo.ShopID};MasterID-{orderTempInfo.MasterID};OrderType-{orderTempInfo.OrderType};MerInfo-{JsonConvert.SerializeObject(GetLoggableMerchantInfo(shopMerchantCodeInfo))}");
            if (shopMerchantCodeInfo.status != 1)
            {
                return new ToResultJson(status: 0, code: ErrorCascade.T009901, message: shopMerchantCodeInfo.msg);
            }

            orderTempInfo.Key = shopMerchantCodeInfo.PaySignKey;
            orderTempInfo.Terminalid = shopMerchantCodeInfo.PayTerminalID;
            orderTempInfo.MerchantNo = shopMerchantCodeInfo.PayMerchantCode;
            orderTempInfo.ChannelType = shopMerchantCodeInfo.PayChannelType;
            orderTempInfo.ShopMerchantCodeID = shopMerchantCodeInfo.ShopMerchantCodeID;

            // The member card is loaded by id. A null result stops the request before anything is
            // saved.
            var memCardInfo = memCardSvc.GetByID(memId);
            if (memCardInfo == null)
            {
                result.msg = "会员信息不存在";
                return result;
            }
            // The openid comes from the member's WeChat binding for this app. When there is none,
            // GetOpenID returns an empty string and the request proceeds with an empty open_id.
            var openId = GetOpenID(memId, _WorkContext.AuthorizerAppID);
            var payment = new LuckJsPay
            {
                app_id = _WorkContext.AuthorizerAppID,
                open_id = openId,
                total_fee = long.Parse((decimal.Parse(payMoney) * 100).ToString("F0")).ToString(),
                order_body = "微商城订单支付，会员卡号：" + memCardInfo.CardID,
                attach = termialTrace,
                pay_type = "010"

            };

            //添加收款设置
            payment.channel_type = orderTempInfo.ChannelType;
            payment.merchant_no = orderTempInfo.MerchantNo;
            payment.terminal_id = orderTempInfo.Terminalid;
            payment.terminal_trace = termialTrace;
            payment.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            payment.key = orderTempInfo.Key;
            // The callback's BillCode parameter is the trace id, not the mall order number.
            payment.notify_url = $"{_WorkContext.WeChatDomain}/SweepPayReturn/PayReturn?CompCode={_WorkContext.CompCode}&BillCode={termialTrace}";
            //添加门店信息
            payment.ShopID = _WorkContext.ShopID;
            payment.ShopName = _WorkContext.ShopName;
            //添加公司信息
            payment.CompID = _WorkContext.CompID;
            payment.CompCode = _WorkContext.CompCode;

            // The temporary order is saved under the mall pay type with payDetail before the
            // gateway call. A failure here returns without contacting the gateway.
            var saveOrderTempResult = SaveOrderTemp(orderTempInfo, EnumPayType.会员商城.GetHashCode(), payDetail, EnumPrepayType.OnLine.GetHashCode(), true,
                0);
            if (saveOrderTempResult.status != 1)
            {
                return saveOrderTempResult;
            }

            payment.orgNo = string.Empty;
            //根据机构标识获取机构号
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, payment.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    payment.orgNo = orgNoInfo.OrgNo;
                }
            }

            var useCount = true;
            var t = LuckPayUtility.JsPay(payment);

            if (t.return_code == "01")
            {
                // This is the same cents-to-yuan amount check as in recharge. A mismatch returns
                // failure before any log, update or usage count.
                var quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<QuickPayLog>(string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", EscapeSqlValue(t.out_trade_no)));
                if (quickPayLog != null && (decimal.Parse(quickPayLog.Ammount) / 100) != orderTempInfo.Money)
                {
                    LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{t.out_trade_no};");
                    return new ToResultJson(status: 0, code: ErrorCascade.T300916);
                }

                useCount = true;
                result.status = 1;
                result.data = t;

                // The prepayment log's Detail comes from the temporary order's OrderInfoJson with
                // each backslash doubled (a\b is stored as a\\b). BillType is taken from the 会员微商城
                // enum value.
                PrePaymentLog log = new PrePaymentLog
                {
                    CompID = _WorkContext.CompID,
                    OutTradeNo = t.out_trade_no,
                    BillCode = termialTrace,
                    MemID = memCardInfo.Id,
                    OpenID = openId,
                    PayMoney = payMoney,
                    Detail = orderTempInfo.OrderInfoJson.Replace("\\", "\\\\"),
                    BillType = EnumPayType.会员微商城.GetHashCode()
                };

                new CompService().SetPrePaymentLog(log);

                orderTempInfo.OutTradeNo = log.OutTradeNo;
                orderTempInfo.PayType = t.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(orderTempInfo);
            }
            else
            {
                // The failure path mirrors recharge: the gateway message is returned, the
                // temporary order is deleted on a best-effort basis, and usage is recorded as
                // false.
                useCount = false;
                result.status = 0;
                result.msg = t.return_msg;


                try
                {
                    //扣除次数后发起收款失败 则删除临时订单
                    var deleteResult = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTempInfo.Id, 0);
                    if (deleteResult.status != 1)
                    {
                        LoggerHelper.Redis("MallPayByPublic--发起支付失败，删除临时订单失败:" + deleteResult.msg);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("MallPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }
            //记录商户订单次数
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchantCodeInfo, EnumPayType.会员商城.GetHashCode(), useCount);
            return result;
        }

        /// <summary>
        /// 日志用商户号信息（不含支付密钥）
        /// </summary>
        private static object GetLoggableMerchantInfo(ShopMerchantCodePayOutDto info)
        {
            // A null DTO yields null, which JsonConvert serialises as the literal null in the log
            // line.
            if (info == null)
            {
                return null;
            }
            // This anonymous projection keeps status, message and routing fields for logging and
            // leaves out PaySignKey.
            return new
            {
                info.status,
                info.msg,
                info.PayMerchantCode,
                info.PayTerminalID,
                info.PayChannelType,
                info.ShopMerchantCodeID
            };
        }

        #endregion


        #region 获取剩余次卡记录

        /// <summary>
        /// 获取剩余次卡记录
        /// </summary>
        /// <param name="memId">会员ID</param>
        /// <param name="isSurplus">是否剩余 true只获取大于0的 ，false都获取</param>
        /// <returns></returns>
        public List<MemCountDto> GetMemCountLog(string memId, bool isSurplus = true)
        {
            // Although named where, this holds the whole query. When isSurplus is false, no Number
            // or IsLimit filter is applied; the filter is applied only when it is true.
            string where = "";
            // When isSurplus is true, the filter keeps unlimited cards (IsLimit=0) regardless of
            // Number, and limited cards only while Number>0. A card with IsLimit=1 and Number=0 is
            // dropped; one with IsLimit=0 and Number=0 is kept. The LEFT JOIN keeps cards whose
            // shop is not found, with a null ShopName.
            if (!isSurplus)
            {
                where = $@" SELECT c.Id,c.GoodsName,c.Number,c.PassDate,s.ShopName,c.IsLimit FROM tbl_member_count_card c LEFT JOIN tbl_shop s ON c.CompID=s.CompID and c.ShopID=s.Id
   where c.MemID='{EscapeSqlValue(memId)}' and c.CompID={_WorkContext.CompID} AND c.IsDelete=0";
            }
            else
            {
                where = $@" SELECT c.Id,c.GoodsName,c.Number,c.PassDate,s.ShopName,c.IsLimit FROM  tbl_member_count_card c LEFT JOIN tbl_shop s ON c.CompID=s.CompID and c.ShopID=s.Id
   where c.MemID='{EscapeSqlValue(memId)}' and c.CompID={_WorkContext.CompID} and ((c.Number>0 and c.IsLimit=1) or c.IsLimit=0) and c.IsDelete=0 ";
            }

            // memId is escaped into the SQL text, and CompID comes from the work context.
            return _GarvetraDapperHelper.Instance.Get<MemCountDto>(where);
        }

        #endregion


        #region 获取会员推荐人列表

        /// <summary>
        /// 获取会员推荐人列表
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public ToResultJson GetWxMyRefererList(string memId)
        {
            // The member must belong to the current company. Deleted state is not checked here.
            var memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new ToResultJson(status: 0, code: ErrorCascade.T009905, message: "会员信息不存在");
            }

            // The list holds members whose Referer is this member, meaning the people this member
            // referred.
            List<RefererListDto> list = GetMemRefererList(memInfo.Id);
            int refererCount = 0;
            if (list != null)
            {
                refererCount = list.Count();
            }


            // reComCount is the number of those referred members. reComName is the name of whoever
            // referred this member.
            var memberInfo = new
            {
                reComCount = refererCount,//推荐人数
                reComName = memInfo.RefererName,//推荐人
                data = list
            };


            return new ToResultJson(status: 1, code: ErrorCascade.T000000, message: "操作成功", data: memberInfo);
        }


        public List<RefererListDto> GetMemRefererList(string memId)
        {
            // Only non-deleted members of the current company are returned, projected to the
            // display fields.
            return _MemCardRepository.Get(p => p.Referer == memId && p.CompID == _WorkContext.CompID && p.IsDelete == (int)DataFlagEnum.Normal).Select(p => new RefererListDto()
            {
                Avatar = p.Avatar,
                CardID = p.CardID,
                CardName = p.CardName,
                Mobile = p.Mobile,
                CreateTime = p.CreateTime
            }).ToList();
        }

        /// <summary>
        /// 会员推荐人总积分
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public decimal GetMemRefererPoint(string memId)
        {
            // IFNULL makes the sum 0 when the member has no point-log rows of types 9, 11 or 15.
            string sql = $"select IFNULL(SUM(ChangePoint),0)TotalPoint from tbl_member_point_log " +
                         $" where CompID={_WorkContext.CompID} and MemID='{EscapeSqlValue(memId)}' and PointType in (9,11,15)";

            // The single scalar result is mapped directly to decimal.
            return _GarvetraDapperHelper.Instance.Single<decimal>(sql);
        }

        #endregion


        #region WxMember会员

        /// <summary>
        /// 用户退出登录
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public ToResultJson UpdateMemInfoByLoginOut(string openId)
        {
            // This deletes every WeChat binding row for this openId, company and app. No
            // member-card flag is changed, unlike in WxSignOutLogin.
            ToResultJson result = new ToResultJson(status: 0, "");
            _Wx_memberRepository.Delete(p => p.OpenID == openId && p.CompID == _WorkContext.CompID && p.AppID == _WorkContext.AuthorizerAppID);
            // Success or failure depends only on the unit-of-work commit. The cookie is cleared
            // and a redirect set only when the status equals 1.
            result.status = _UnitOfWork.Commit() ? JurisdictionResult.Success.GetHashCode() : JurisdictionResult.Failure.GetHashCode();
            if (result.status == 1)
            {
                LuckVipUtil.DeleteUidCookie();
                // ServiceType "0" redirects to the subscription-number authorise path, and any
                // other value to the standard OAuth path. Both return to the micro-mall index.
                if (_WorkContext.ServiceType == "0")
                {
                    result.data = "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&type=MicroMall&action=Index";
                }
                else
                {
                    result.data = "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&type=MicroMall&action=Index";
                }
            }
            return result;
        }

        /// <summary>
        /// 会员退出登录
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public ToResultJson WxSignOutLogin(string openId, string memId)
        {
            ToResultJson result = new ToResultJson(status: 0, "");
            // The delete is queued first and committed together with the card update below in one
            // _UnitOfWork.Commit.
            _Wx_memberRepository.Delete(p => p.OpenID == openId && p.CompID == _WorkContext.CompID && p.AppID == _WorkContext.AuthorizerAppID);
            // Find may return null for an unknown or deleted memId. A failure is then returned
            // after the delete has been queued but before the commit.
            var memCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId && p.IsDelete == (int)DataFlagEnum.Normal);
            if (memCard == null)
            {
                return new ToResultJson(status: 0, code: ErrorCascade.T009905, message: "会员信息不存在");
            }
            // Clearing IsBindWeChat on the card keeps the member record consistent with the
            // removed binding.
            memCard.IsBindWeChat = 0;
            _MemCardRepository.Update(memCard);
            result.status = _UnitOfWork.Commit() ? JurisdictionResult.Success.GetHashCode() : JurisdictionResult.Failure.GetHashCode();
            // The sign-out log is written whatever the commit result, with the status byte
            // recording success or failure.
            CreateLog(null, memCard, ActionsType.SignOut, I18n.T("会员中心退出登录", "zh_CN"), "会员中心退出登录", (byte)result.status);
            if (result.status == 1)
            {
                LuckVipUtil.DeleteUidCookie();
                if (_WorkContext.ServiceType == "2" && _WorkContext.VerifyType == "0") //服务号有认证
                {
                    result.data = "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&type=MemCard&action=Index";
                }
                else
                {
                    // Only this branch appends the openid to the redirect URL.
                    result.data = "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&type=MemCard&action=Index&openid=" + openId;
                }
                return result;
            }
            // A failed commit returns a generic failure with code T009902 instead of the status-0
            // result.
            return new ToResultJson(status: 0, code: ErrorCascade.T009902, message: "退出登录失败");
        }

        /// <summary>
        /// 会员积分
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<MemPointLogDto> GetMemPointlogs(int page, int rows, out int total, string memId)
        {
            // The offset is (page-1)*rows, with page 0 treated like page 1: page 3 with 10 rows
            // gives LIMIT 20, 10. FOUND_ROWS() supplies the total ignoring the LIMIT.
            string paged = string.Format(" LIMIT {0}, {1}  ; SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);
            string sql = $"SELECT SQL_CALC_FOUND_ROWS p.BillCode,p.ChangePoint,p.StartPoint,p.EndPoint,p.CreateTime,p.ChangeInfo,m.CardName,p.PointType from tbl_member_point_log p LEFT JOIN tbl_member_card m ON p.MemID=m.Id and p.CompID=m.CompID where p.MemID=@MemID and p.CompID={_WorkContext.CompID} ORDER BY p.CreateTime DESC {paged}";


            // The query runs on the read connection. MemID is a bound parameter, and a null memId
            // becomes an empty string.
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MemPointLogDto>(sql, out total, new { MemID = memId ?? string.Empty });
        }

        /// <summary>
        /// 微粉丝-绑定通讯地址-检测openid是否已经绑定了会员卡
        /// </summary>
        /// <returns></returns>
        public ToResultJson IsExistWeChatID(string weChatID, int appType)
        {
            // An empty weChatID counts as not yet bound and returns success.
            if (string.IsNullOrEmpty(weChatID)) return new ToResultJson(status: 1, "000000");
            // Status 0 with T210005 means a binding already exists for this openid and app type in
            // the company. Otherwise the result is success.
            return _Wx_memberRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OpenID == weChatID && p.AppType == appType)
                ? new ToResultJson(status: 0, ErrorCascade.T210005)
                : new ToResultJson(status: 1, "000000");
        }

        /// <summary>
        /// 微会员分享
        /// </summary>
        /// <param name="memId">会员ID</param>
        /// <returns></returns>
        public ToResultJson FindWxMemShareInfo(string memId)
        {
            // The member must be in normal state and not deleted, both stricter than the check in
            // GetWxMyRefererList.
            var memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId && p.State == EnumGeneral.Normal.GetHashCode() && p.IsDelete == (int)DataFlagEnum.Normal);
            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new ToResultJson(status: 0, code: ErrorCascade.T009905, message: "会员信息不存在");
            }
            var nowDate = DateTime.Now;
            var isOk = false;
            // These are the refer-a-friend gift activities that apply to this member now. When
            // IsNewGift reports isOk false, the list is replaced by an empty one.
            var actList = new MemCardService(_WorkContext).IsNewGift(memInfo, null, nowDate, MemActLimitType.RefererFirendGift.GetHashCode(), out isOk);
            if (!isOk)
            {
                actList = new List<Activity>();
            }

            // When no matching level is found, levelIdentifying stays an empty string.
            var memberLevelInfo = _MemberLevelRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == memInfo.LevelID).FirstOrDefault();
            string levelIdentifying = string.Empty;
            if (memberLevelInfo != null)
            {
                levelIdentifying = memberLevelInfo.LevelIdentifying;
            }
            var memShareInfo = new
            {
                appId = _WorkContext.AuthorizerAppID,
                appType = _WorkContext.ServiceType,
                compId = _WorkContext.CompID,
                memberId = memInfo.Id,
                avatar = memInfo.Avatar,
                cardName = memInfo.CardName,
                cardNo = memInfo.CardID,
                actList = actList,
                levelIdentifying = levelIdentifying
            };
            return new ToResultJson(status: 1, code: ErrorCascade.T000000, message: "操作成功", data: memShareInfo);
        }

        /// <summary>
        /// 微会员获取有新人好礼活动所有信息
        /// </summary>
        /// <param name="referercardId">推荐人会员卡号</param>
        /// <returns></returns>
        public ToResultJson FindWxNewMemActivityInfo(string referercardId, string openid)
        {

            // The referrer is looked up by card number, not by id, and must be active and not
            // deleted.
            var memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.CardID == referercardId && p.State == EnumGeneral.Normal.GetHashCode() && p.IsDelete == (int)DataFlagEnum.Normal);
            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new ToResultJson(status: 0, code: ErrorCascade.T009905, message: "推荐会员信息不存在");
            }

            List<Activity> actList = new List<Activity>();

            // Without a default registration level, the method returns success with a bare empty
            // list as data, not the usual object with isReg and shopCode.
            var defaultLevel = new MemberLevelService(_WorkContext).GetWxRegDefaultLevel("");
            if (defaultLevel == null)
            {
                actList = new List<Activity>();
                return new ToResultJson(status: 1, code: ErrorCascade.T000000, message: "操作成功", data: actList);
            }

            // A transient card with the default level and the referrer's shop stands in for the
            // prospective new member. It is used only to ask IsNewGift which attestation gifts
            // would apply, and is never saved.
            var comCard = new MemCard();
            comCard.LevelID = defaultLevel.Id;
            comCard.ShopID = memInfo.ShopID;
            var nowDate = DateTime.Now;
            var isOk = false;
            actList = new MemCardService(_WorkContext).IsNewGift(comCard, null, nowDate, MemActLimitType.AttestationGift.GetHashCode(), out isOk);

            if (!isOk)
            {
                actList = new List<Activity>();
            }
            int isReg = 0;
            var wxService = new WxMemberService(_WorkContext);
            // A WeChat member with a non-blank Id for this openid counts as already registered.
            var wxMemInfo = wxService.GetWxMemberInfo(openid, false);
            if (wxMemInfo != null && !string.IsNullOrWhiteSpace(wxMemInfo.Id))
            {
                isReg = 1;
            }
            if (isReg == 0)
            {
                // For an unregistered openid, the referrer's member id is cached for one day under
                // RefererMemID:{CompCode}:{openid}. Each call overwrites the entry and resets its
                // expiry.
                LuckCache.CacheInstance.StringSet(string.Format("RefererMemID:{0}:{1}", _WorkContext.CompCode, openid), memInfo.Id, DateTime.Now.AddDays(1));
            }
            var memShareInfo = new
            {
                isReg = isReg,
                actList = actList,
                shopCode = memInfo.ShopID
            };
            return new ToResultJson(status: 1, code: ErrorCascade.T000000, message: "操作成功", data: memShareInfo);
        }

        public string GetOpenID(string memId, string appId, int appType = (int)OpenIDType.MicroMallMem)
        {
            // The binding must match app, company, member and app type. The default app type is
            // the micro-mall member type.
            var wxMember = _Wx_memberRepository.Single(p => p.AppID == appId && p.CompID == _WorkContext.CompID && p.MemID == memId && p.AppType == appType, false);
            if (wxMember == null)
            {
                // A missing binding yields an empty string rather than null, so callers such as
                // MallPayByPublic get no null value.
                return string.Empty;
            }
            return wxMember.OpenID;
        }
        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        #region 会员自助激活

        /// <summary>
        /// 会员自助激活
        /// </summary>
        public ToResultJson VerificationAccountPay(string money, string openId, string memId, string payDetail)
        {
            // Status starts at 0, so every early return built from this object reports failure.
            var result = new ToResultJson(0, string.Empty);
            // One 32-character hex GUID is reused as the order's BuyerID, the payment attach and
            // terminal trace, and the BillCode in the notify URL, so the payment callback can be
            // matched to this order.
            var attach = Guid.NewGuid().ToString("N");
            //获取企业支付码配置信息
            var payCompInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

            //平台支持的支付渠道
            var payConfigList = new SysArgumentService(_WorkContext).PayOnList().Select(p => { return p.code; }).ToList();

            //判断是否有该支付渠道
            if (!payConfigList.Contains("010"))
            {
                // These configuration checks run before the member is looked up and apply to the
                // free path as well, so a company without WeChat payment settings cannot activate
                // even at zero cost.
                result.msg = "支付设置未开启微信支付";
                return result;
            }
            if (string.IsNullOrEmpty(payCompInfo.MerchantCode))
            {
                result.msg = "企业未配置支付商户号";
                return result;
            }

            if (string.IsNullOrEmpty(payCompInfo.SignKey))
            {
                result.msg = "企业未配置支付密钥";
                return result;
            }

            var oldMemCard = new MemCardService(_WorkContext).GetByID(memId);

            if (oldMemCard == null)
            {
                return new ToResultJson(0, "009901", "会员信息不存在");
            }
            // States 0 and 1 count as already activated; every other state may go on, and the free
            // path below sets the state to 0.
            if (oldMemCard.State == 0 || oldMemCard.State == 1)
            {
                return new ToResultJson(0, "009901", "会员已被激活");
            }


            // The amount is compared as a decimal, so "0", "0.00" and "0.0" all take the free
            // path.
            if (decimal.Parse(money) == 0)
            {
                // On the free path, payDetail must deserialize to a VerificationAccountPayDto. If
                // it comes back null, nothing is changed, status stays 0 and the caller gets
                // "操作失败".
                var checkData = JsonConvert.DeserializeObject<VerificationAccountPayDto>(payDetail);
                // The member ID inside payDetail must match memId as a string, so a detail built
                // for another member is rejected.
                if (checkData != null && Convert.ToString(checkData.MemID) != memId)
                {
                    return new ToResultJson(0, "009901", "会员信息不存在");
                }
                if (checkData != null)
                {
                    oldMemCard.State = 0;
                    if (checkData.TimeCardQty > 0)
                    {
                        // The expiry counts today as day one: a TimeCardQty of 30 gives today plus
                        // 29 days. With a quantity of 0 or less, PassDate is left as it was.
                        oldMemCard.PassDate = DateTime.Now.AddDays(checkData.TimeCardQty - 1).ToShortValue();
                    }
                    //获取原始的账户信息
                    MemberAccount oldmoneypoint = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == checkData.MemID);
                    #region 转储一份订单
                    // A selling-card order of type 201 with source 2 is stored even for a zero
                    // amount, so the free activation leaves the same order record as a paid one.
                    SellingCardOrder sellorder = new SellingCardOrder();
                    var sellId = IdWorker.Current.nextId();
                    var sellBill = SingleNumGenerator.AutoGenerateBillCode(sellId);
                    sellorder.Id = sellId;
                    sellorder.BillCode = sellBill;
                    sellorder.MemID = checkData.MemID;
                    sellorder.CardMoney = decimal.Parse(money);
                    sellorder.Source = 2;
                    sellorder.ShopID = oldMemCard.ShopID;
                    sellorder.CompID = _WorkContext.CompID;
                    sellorder.CreateUid = _WorkContext.UID;
                    sellorder.CreateTime = DateTime.Now.ToLongValue();
                    sellorder.OrderType = 201;
                    // The balance and points are read before activities and the upgrade run, so
                    // the order keeps the account as it stood before any rewards.
                    sellorder.CurrentMoney = oldmoneypoint.Money;
                    sellorder.CurrentPoint = oldmoneypoint.Point;
                    _SellingCardOrderRepository.Create(sellorder);
                    #endregion

                    //会员自动激活的新手有礼-推荐会员活动
                    var _memBll = new MemCardService(_WorkContext);
                    // A Referer of "0" means the card has no referrer, and the referral step is
                    // skipped.
                    if (oldMemCard.Referer != "0")
                    {
                        var refererMember = _memBll.GetByID(oldMemCard.Referer);
                        if (refererMember != null)
                        {
                            var now = DateTime.Now;
                            var isRefererHave = false;//是否是新手的邀请人的新手礼
                            // Activity type 4 is checked from the referrer's side against the new
                            // card. The out flag and a non-empty list must both hold before any
                            // log is written.
                            var refererActivityList = _memBll.IsNewGift(refererMember, oldMemCard, now, 4, out isRefererHave);
                            if (isRefererHave && refererActivityList != null && refererActivityList.Any())
                            {
                                foreach (var item in refererActivityList)
                                {
                                    var refereractivity = new ActivityRewardLog();
                                    refereractivity.Id = IdWorker.Current.nextId();
                                    refereractivity.RegMemID = oldMemCard.Id;
                                    refereractivity.RefMemID = refererMember.Id;
                                    refereractivity.ActID = item.Id;
                                    refereractivity.ActType = item.ActType;

                                    // The referrer's reward is only logged here: state 0 and zero
                                    // money, points and coupons. The activity is serialized into
                                    // ActivityRule, so the log keeps the rule as it stood at
                                    // activation.
                                    refereractivity.RewardState = 0;
                                    refereractivity.SendTime = 0;
                                    refereractivity.GiveMoney = 0;
                                    refereractivity.GivePoint = 0;
                                    refereractivity.GiveConpon = "";
                                    refereractivity.GiveConponFail = "";
                                    refereractivity.ActivityRule = JsonConvert.SerializeObject(item);

                                    refereractivity.ShopID = oldMemCard.ShopID;
                                    refereractivity.CompID = _WorkContext.CompID;
                                    refereractivity.CreateUid = _WorkContext.UID;
                                    refereractivity.CreateTime = now.ToLongValue();

                                    _ActivityRewardLogRepository.Create(refereractivity);
                                }
                            }
                        }
                    }
                    #region 奖励活动
                    // These collections are passed by ref, so UseActivity adds to them across
                    // every activity in the loop.
                    var GiveConponDic = new Dictionary<string, string>();
                    List<object> GiveConponSumList = new List<object>();
                    List<object> GiveMsgList = new List<object>();
                    var now1 = DateTime.Now;
                    var isHave = false;
                    // Type 3 checks the new member's own gifts, with no referrer card passed.
                    var activityList = _memBll.IsNewGift(oldMemCard, null, now1, 3, out isHave);
                    if (isHave && activityList != null && activityList.Any())
                    {
                        foreach (var item in activityList)
                        {
                            // UseActivity gets the card and the account object, so the rewards it
                            // gives change those in-memory objects. They are written back by the
                            // updates further down.
                            _memBll.UseActivity(item, oldMemCard, oldmoneypoint, now1, ref GiveConponDic, ref GiveConponSumList, ref GiveMsgList);
                        }
                    }
                    #endregion

                    //会员升级
                    new BusinessService(_WorkContext).MemberUpgrade(oldMemCard, oldmoneypoint, "", "", true);

                    // The updates come after the activities and MemberUpgrade, so that every
                    // change those calls made to the card and account is written together.
                    _MemCardRepository.Update(oldMemCard);
                    _MemberAccountRepository.Update(oldmoneypoint);

                    //会员卡激活 短信通知
                    var paramDto1 = new SysArgumentService(_WorkContext).GetCacheByCompID();
                    // The SMS goes out only if the HYGSSDTZ template is enabled, the card's mobile
                    // passes IsMobile, and the company allows system SMS.
                    if (new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(nameof(ActMsgBillCode.HYGSSDTZ)).IsAble == 1 && oldMemCard.Mobile.IsMobile() && paramDto1.IsSystemSMS == 1)
                    {
                        //姓名: {1}
                        //性别: {2}
                        //卡号：{3}
                        //卡片尾号：{4}
                        //新卡状态：{5}
                        //当前时间: {6}
                        //店面：{7}
                        IDictionary<string, string> par = new Dictionary<string, string>();
                        par.Add("姓名".T() ?? "", oldMemCard.CardName);
                        // Sex 0 is addressed as 女士, and any other value as 先生.
                        par.Add("性别".T() ?? "", oldMemCard.Sex == 0 ? "女士" : "先生");
                        par.Add("卡号".T() ?? "", oldMemCard.CardID);
                        // Only the last three characters are sent when the card ID is longer than
                        // three: "88001234" gives "234". Shorter IDs are sent whole.
                        par.Add("卡片尾号".T() ?? "", oldMemCard.CardID.Length > 3 ? oldMemCard.CardID.Substring(oldMemCard.CardID.Length - 3) : oldMemCard.CardID);
                        par.Add("新卡状态".T() ?? "", "正常".T());
                        par.Add("当前时间".T() ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopInfo = new ShopInfoService(_WorkContext).GetByID(oldMemCard.ShopID);
                        par.Add("店面".T() ?? "", shopInfo.ShopName);

                        new SmsSendHelper(_WorkContext).SendSysSMS(nameof(ActMsgBillCode.HYGSSDTZ), par, oldMemCard.Mobile);
                    }

                    // The single Commit decides the outcome. The status becomes 1 only if it
                    // succeeds, and the operation log records that same status.
                    result.status = _UnitOfWork.Commit() ? 1 : 0;
                    this.CreateLog(null, null, ActionsType.UPDATE, "会员自助激活".T(), "会员自助激活", (byte)result.status);
                }
                // The final result is rebuilt from the status, with "000000" for success and
                // "009901" for failure.
                return result.status == 1 ? new ToResultJson(1, "000000", "操作成功") : new ToResultJson(0, "009901", "操作失败");
            }
            //非0元激活
            else
            {
                // The paid path stores a pending order instead of activating. payDetail is kept
                // unchanged in OrderInfoJson, and attach serves as the buyer key.
                var todoOrder = new TodoOrder
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = _WorkContext.CompID,
                    CompCode = _WorkContext.CompCode,
                    MasterID = _WorkContext.UID,
                    ShopID = oldMemCard.ShopID,
                    OrderType = 201,
                    BuyerID = attach,
                    State = 0,
                    ErrorMsg = string.Empty,
                    Amount = decimal.Parse(money),
                    Source = 2,
                    MemID = memId,
                    CreateTime = DateTime.Now.ToLongValue(),
                    PayType = "010",
                    OrderInfoJson = payDetail
                };

                //初始化执行多个商户号接口是否报错
                bool executeIsError = false;
                //获取店面商户号信息
                var shopMercinfo = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(oldMemCard.ShopID, 201, executeIsError);
                // Any status other than 1 from the merchant-code lookup ends the request with that
                // service's message, and no order is created.
                if (shopMercinfo.status != 1)
                {
                    return new ToResultJson(0, "009901", shopMercinfo.msg);
                }
                // The chosen shop merchant's number, terminal, key, channel and record ID are
                // copied onto the order, so the stored order names the merchant that will take the
                // payment.
                todoOrder.MerchantNo = shopMercinfo.PayMerchantCode;
                todoOrder.TerminalId = shopMercinfo.PayTerminalID;
                todoOrder.SignKey = shopMercinfo.PaySignKey;
                todoOrder.ChannelType = shopMercinfo.PayChannelType;
                todoOrder.ShopMerchantCodeID = shopMercinfo.ShopMerchantCodeID;

                // total_fee is in the smallest currency unit: "19.90" becomes 1990.00, is
                // formatted with no decimals as "1990", and passes through long as a string.
                var jsPay = new LuckJsPay()
                {
                    open_id = openId,
                    total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString(),
                    order_body = "会员自助激活",
                    attach = attach,
                    pay_type = "010",
                    channel_type = todoOrder.ChannelType,
                    merchant_no = todoOrder.MerchantNo,
                    terminal_id = todoOrder.TerminalId,
                    terminal_trace = attach,
                    terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    key = todoOrder.SignKey,
                    notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + attach,
                    orgNo = string.Empty
                };
                //如果推荐人代理账号存在-获取代理商户号
                if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                {
                    // The agent's org number applies only when an agent account is set and a
                    // non-blank OrgNo is found for this channel type. Otherwise orgNo stays empty.
                    var oemNo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                    if (oemNo != null && !string.IsNullOrWhiteSpace(oemNo.OrgNo))
                    {
                        jsPay.orgNo = oemNo.OrgNo;
                    }
                }

                var orderBll = new OrderBusinessService(_WorkContext);

                // OrgNo is copied onto the order before it is created, so the stored order and the
                // payment request carry the same value.
                todoOrder.OrgNo = jsPay.orgNo;

                var todoOrderResutl = orderBll.CreateTodoOrder(todoOrder, true);

                // The default code "999999" is kept on the failure paths unless it is overwritten.
                result = new ToResultJson(0, "999999");
                if (todoOrderResutl.status == 1)
                {
                    //易生支付调用是否报错
                    var isError = true;
                    try
                    {
                        var returnInfo = LuckPayUtility.JsPay(jsPay);
                        LoggerHelper.Redis("VerificationAccountPay--returnInfo:" + JsonConvert.SerializeObject(returnInfo));
                        // Return code "01" with result code "02" is a refused payment, and the
                        // pending order is revoked. Return code "01" with any other result code is
                        // accepted.
                        if (returnInfo.return_code == "01")
                        {
                            if (returnInfo.result_code == "02")
                            {
                                isError = false;
                                result.status = 0;
                                result.msg = returnInfo.return_msg;
                                var revokeresult = orderBll.RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                                if (revokeresult.status != 1)
                                {
                                    LoggerHelper.Redis("VerificationAccountPay->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeresult.msg);
                                }
                            }
                            else
                            {
                                // On acceptance, the gateway reply is returned as data, while the
                                // message and code come from the order creation result.
                                result.status = 1;
                                result.data = returnInfo;
                                result.msg = todoOrderResutl.msg;
                                result.code = todoOrderResutl.code;
                                isError = true;
                                if (result.status == 1)
                                {
                                    // The gateway's out_trade_no is saved onto the pending order.
                                    todoOrder.OutTradeNo = returnInfo.out_trade_no;
                                    orderBll.UpdateOrderOutTradeNo(todoOrder);
                                }
                            }
                        }
                        else
                        {
                            // A return code other than "01" also revokes the pending order. Errors
                            // raised by the revocation are caught here, so the merchant count
                            // below is still recorded.
                            isError = false; ;
                            try
                            {
                                result.status = 0;
                                result.msg = returnInfo.return_msg;
                                var revokeresult = orderBll.RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                                if (revokeresult.status != 1)
                                {
                                    LoggerHelper.Redis("VerificationAccountPay->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeresult.msg);
                                }
                            }
                            catch (Exception ex)
                            {
                                result.status = 0;
                                result.msg = ex.Message;
                                LoggerHelper.Error("VerificationAccountPay->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + ex.Message, ex);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // This catch covers the gateway call and everything in the branches above
                        // that is not already caught. The failure message becomes the result
                        // message, and the merchant count is still recorded after it.
                        isError = false;
                        LoggerHelper.Error("VerificationAccountPay:" + ex.Message, ex);
                        result.status = 0;
                        result.msg = ex.Message;
                    }

                    //记录商户次数
                    new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMercinfo, 201, isError);
                }
                else
                {
                    // Only these three order-creation codes reach the caller. Any other failure
                    // keeps "999999" along with the service's message.
                    if (todoOrderResutl.code == "300067" || todoOrderResutl.code == "300070" || todoOrderResutl.code == "300145")
                    {
                        result.code = todoOrderResutl.code;
                    }
                    result.status = 0;
                    result.msg = todoOrderResutl.msg;
                }
                return result;
            }
        }
        #endregion

        #region 查询会员卡信息
        /// <summary>
        /// 查询会员卡信息
        /// </summary>
        /// <param name="memId">会员ID</param>
        public WxMemberVerificationDto GetMenberCardInfo(string memId)
        {
            // An empty memId, or one that is not a valid long, returns null with no query.
            if (!string.IsNullOrEmpty(memId))
            {
                long memberId;
                // Parsing to long before formatting means only a number is placed into the SQL
                // text for the member ID.
                if (!long.TryParse(memId, out memberId))
                {
                    return null;
                }
                // The LEFT JOIN keeps the card even when no level matches its LevelID in the same
                // company, and the level columns then come back empty. Cards with IsDelete other
                // than 0 are excluded.
                var sql = string.Format(@" SELECT
                mc.id,
	            mc.CardName,
	            ml.LevelName,
	            ml.PointPercent,
                ml.PointInfo,
	            ml.DiscountPercent,
	            ml.SaleMoney,
	            ml.TimeCardQty,
	            mc.PassDate,
                ml.Remark,
                mc.State
                FROM
	            tbl_member_card mc
	            LEFT JOIN tbl_member_level ml ON mc.CompID = ml.CompID 
	            AND mc.LevelID = ml.id 
                WHERE
	            mc.CompID = {0} and mc.id={1} and mc.IsDelete=0 ", _WorkContext.CompID, memberId);

                return _GarvetraDapperHelper.Instance.Single<WxMemberVerificationDto>(sql);
            }
            return null;
        }
        #endregion
    }
}

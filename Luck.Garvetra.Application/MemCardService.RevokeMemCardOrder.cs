/*
 * Revokes a member-card sale or renewal order for the current company and reverses its money
 * effects. A short-lived cache key built from the request blocks identical repeats, then the
 * optional revoke password, the order, the member and the member's account are checked in turn.
 * With no refund method chosen, an online payment is refunded through Refund before any record is
 * written. After that the method writes negated payment rows, restores balance and expiry for
 * renewals, and negates commissions and clears card money for sales. It marks the order revoked,
 * commits once through the unit of work, logs the result and, on success, calls the shop quick-pay
 * follow-up.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using System.Drawing;
using Luck.Common.Extensions;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Weixin.Application;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Server.Domain.Entities;
using System.Web;
using System.Security.Policy;
using Luck.Common.Log4Net;
using Dapper;
using System.Data.Common;
using System.Web.Caching;
using System.Net.WebSockets;
using MySql.Data.MySqlClient;
using Luck.Garvetra.DTO.Report;
using Luck.Garvetra.CacheStrategy.Redis;
using System.Linq.Expressions;
using StackExchange.Redis;
using System.Dynamic;
using Luck.Server.Domain;
using Luck.Common.Couponsync;
using Luck.Common.Pay;
using EmitMapper;
using Luck.Garvetra.Domain.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Garvetra.Application
{
	public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 撤销会员卡订单
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson RevokeMemCardOrder(RevokeMemCardOrderDto inputDto)
        {
            // The key is an MD5 of the serialized request plus company and user ID, so the same
            // payload from the same user in the same company always maps to the same key.
            string key = SecureHelper.MD532($"{JsonConvert.SerializeObject(inputDto)}&CompID={_WorkContext.CompID}&UserID={_WorkContext.UID}");
            // The first call stores "1" for ten seconds, and an identical call inside that window
            // gets 009906. The key is not cleared at the end, so a repeat after a finished revoke
            // is also refused until it expires.
            if (LuckCache.CacheInstance.StringExist(key))
            {
                var result = LuckCache.CacheInstance.StringGet(key);
                if (result == "1")
                {
                    return new ToResultJson(0, "009906");
                }
            }
            else
            {
                LuckCache.CacheInstance.StringSet(key, "1", DateTime.Now.AddSeconds(10));
            }

            var sysargumentdto = new SysArgumentService(this._WorkContext).GetCacheByCompID();
            //检查是否开启得撤单密码，则要求输入撤单密码
            if (sysargumentdto.IsEnableRevokePwd == (int)TrueOrFalse.True)
            {
                // The stored password is decrypted and compared by exact, case-sensitive string
                // equality; any mismatch, including a null input, returns 300018.
                var passWord = SecureHelper.Decrypt(sysargumentdto.RevokePwd);
                if (inputDto.RevokePwd != passWord)
                {
                    return new ToResultJson((int)FunctionStatus.Fail, "300018");
                }
            }

            // Scoping the lookup by CompID means an order ID from another company resolves to null
            // and gets 300901.
            var model = _SellingCardOrderRepository.Single(p => p.Id == inputDto.OrderID && p.CompID == _WorkContext.CompID);
            if (model == null)
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300901"); //"所撤订单不存在，请刷新数据重试。"
            }
            // Refusing an already revoked order keeps payments, balances and commissions from
            // being reversed twice.
            if (model.RevokeState == (int)RevokeState.Revoked)
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300903");//300903 订单已撤单，请刷新重试。
            }
            // A missing member is fatal only for renewal orders. For sale orders processing
            // continues with member null, and the later member-dependent steps are guarded by
            // member != null checks.
            var member = _MemCardRepository.Single(p => p.Id == model.MemID && p.CompID == _WorkContext.CompID, true);
            if (member == null && model.OrderType == ((int)OrderType.DelayMemCard))
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300001");// 不存在会员信息
            }
            // memAccount starts as an empty object so it is not null when there is no member. When
            // a member exists it is replaced by the lookup result, and a null result is rejected
            // only for renewal orders.
            var memAccount = new MemberAccount();
            if (member != null)
            {
                memAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, true);
                if (memAccount == null && model.OrderType == ((int)OrderType.DelayMemCard))
                {
                    return new ToResultJson((int)FunctionStatus.Fail, "300002"); //会员账户不存在
                }
            }

            // One timestamp is shared by the negated commission rows and the order's RevokeTime,
            // so both carry the same moment.
            var ts = DateTime.Now.ToLongValue();
            // Payment codes in this set count as online payments: they are refunded through the
            // gateway or redirected to a chosen refund method.
            var onlinePaymentType = new[] { "010", "020", "200", "300" };
            // Only rows still flagged as Payment are loaded, so reversal rows written by this
            // method are not themselves reversed.
            var orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.OrderStatus == (int)OrderFlag.Payment);
            //指定了退款方式
            if (!string.IsNullOrEmpty(inputDto.PaymentCode))
            {

                // A chosen refund method must be an offline one. Codes 002 and 003 and all online
                // codes return 300904, and any other code must appear in the company's payment
                // list, otherwise 300905.
                if (new[] { "002", "003" }.Contains(inputDto.PaymentCode))
                {
                    return new ToResultJson((int)FunctionStatus.Fail, "300904", "在线支付选择的退款方式不能为其他在线支付方式、余额和积分");
                }
                if (onlinePaymentType.Contains(inputDto.PaymentCode))
                {
                    return new ToResultJson((int)FunctionStatus.Fail, "300904", "在线支付选择的退款方式不能为其他在线支付方式、余额和和积分");
                }
                var payments = new CustomPaymentTypeService(_WorkContext).AllPaymentList();
                if (!payments.Any(p => p.PaymentCode == inputDto.PaymentCode))
                {
                    return new ToResultJson((int)FunctionStatus.Fail, "300905");
                }
            }
            //没有指定
            else
            {
                //有在线支付的方式就不退积分与余额
                if (orderPaymentList.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
                {
                    // Single expects exactly one online payment row on the order; with two or more
                    // it throws instead of refunding.
                    var outer = orderPaymentList.Single(p => onlinePaymentType.Contains(p.PaymentCode));
                    var compPayConfig = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
                    //取全局在线支付状态
                    if (compPayConfig.IsEnableQuickPayment == 1)
                    {
                        //改由取A3配置的主商户号
                        var storePayInfo = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, outer.OrderType);
                        // When the shop has valid merchant data, its merchant code, terminal, sign
                        // key and channel replace the company values before the refund. Otherwise
                        // its message is returned with 009901.
                        if (storePayInfo.status != 1)
                        {
                            return new ToResultJson((int)FunctionStatus.Fail, "009901", storePayInfo.msg);
                        }
                        else
                        {
                            compPayConfig.MerchantCode = storePayInfo.PayMerchantCode;
                            compPayConfig.TerminalID = storePayInfo.PayTerminalID;
                            compPayConfig.SignKey = storePayInfo.PaySignKey;
                            compPayConfig.PayChannelType = storePayInfo.PayChannelType;
                        }
                        // The amount is sent in hundredths as an integer string, for example 12.34
                        // becomes "1234". Convert.ToInt32 rounds half to even, so 12.345 becomes
                        // "1234".
                        var refundReuslt = this.Refund(compPayConfig, outer.PayContent, (Convert.ToInt32(outer.PayAmount * 100)).ToString(), outer.PaymentCode, outer.CreateTime);
                        // A failed gateway refund returns before any repository write, so the
                        // order stays unrevoked and can be retried.
                        if (refundReuslt.status != (int)FunctionStatus.Success)
                        {
                            return new ToResultJson((int)FunctionStatus.Fail, "300907", $"订单在线支付退款失败,{refundReuslt.msg}");
                        }
                    }
                    else
                    {
                        return new ToResultJson((int)FunctionStatus.Fail, "300907", "订单在线支付退款失败,企业已关闭在线支付".T());
                    }
                }
            }

            // Each paid row gets a mirror row flagged Revoked with a negated amount, so a 50.00
            // payment is answered by -50.00 and the two rows add to zero.
            foreach (var item in orderPaymentList)
            {
                var itemModel = new OrderPayment
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = item.OrderID,
                    OrderStatus = ((int)OrderFlag.Revoked),
                    OrderType = item.OrderType,
                    PayAmount = 0 - item.PayAmount,
                    PayContent = item.PayContent,
                    PaymentCode = item.PaymentCode,
                    ShopID = item.ShopID,
                    CompID = _WorkContext.CompID,
                };
                // With a chosen refund method, the mirror of an online row records that method
                // instead of the online code. Offline rows keep their own code.
                if (!string.IsNullOrEmpty(inputDto.PaymentCode) && onlinePaymentType.Contains(item.PaymentCode))
                {
                    itemModel.PaymentCode = inputDto.PaymentCode;
                    // Refunding to balance (002) credits the account and logs the change. For
                    // example, a balance of 100 and an online payment of 30 give StartMoney 100
                    // and EndMoney 130.
                    if (inputDto.PaymentCode == "002")
                    {
                        var changeLogModel = new MoneyLog
                        {
                            Id = IdWorker.Current.nextId(),
                            BillCode = model.BillCode,
                            MemID = model.MemID,
                            ShopID = model.ShopID,
                            ChangeType = (int)MoneyChangeType.BackInMemCard,
                            ChangeInfo = "会员售卡单据撤单，在线支付退款到余额".T(),
                            ChangeMoney = item.PayAmount,
                            StartMoney = memAccount.Money,
                        };
                        memAccount.Money += item.PayAmount;
                        // EndMoney is read after the increment so the log brackets exactly this
                        // change.
                        changeLogModel.EndMoney = memAccount.Money;
                        changeLogModel.Create(_WorkContext.User);
                        _MoneyLogRepository.Create(changeLogModel);
                        new BusinessService(_WorkContext).AddMemberBalanceChangesrecord(changeLogModel.ChangeMoney, changeLogModel.MemID, changeLogModel.ShopID, changeLogModel.ChangeType, changeLogModel.AccountType, changeLogModel.BillCode, changeLogModel.CreateTime, true);

                    }
                }
                itemModel.Create(_WorkContext.User);
                _OrderPaymentRepository.Create(itemModel);
            }

            //续费撤单情况
            if (model.OrderType == ((int)OrderType.DelayMemCard))
            {
                // The renewal's log row is found through the order's IndustryObjectID. When that
                // row is missing, the payments are still reversed but balance and expiry are left
                // as they are.
                var MemberDelay = _MemberDelayLogRepository.Find(p => p.Id == model.IndustryObjectID && p.CompID == model.CompID);
                if (MemberDelay != null)
                {
                    // When MoneyType is 1, all money logs already tied to this bill and member are
                    // summed and the total is added back. For example, logs of 50 and 30 give 80,
                    // taking a balance of 100 to 180. A total of zero writes no log.
                    if (MemberDelay.MoneyType == 1)
                    {
                        // member.Id is safe to use here because renewal orders without a member
                        // were rejected earlier.
                        var moneyLogs = _MoneyLogRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID && p.MemID == member.Id);
                        decimal refundMoney = new decimal();
                        if (moneyLogs.Any())
                        {
                            refundMoney = moneyLogs.Sum(p => p.ChangeMoney);
                        }

                        if (refundMoney != 0)
                        {
                            var changeLogModel = new MoneyLog
                            {
                                Id = IdWorker.Current.nextId(),
                                BillCode = model.BillCode,
                                MemID = model.MemID,
                                ShopID = model.ShopID,
                                ChangeType = ((int)MoneyChangeType.DelayCard),
                                ChangeInfo = "会员延期单据撤单，余额增加".T(),
                                ChangeMoney = refundMoney,
                                StartMoney = memAccount.Money
                            };
                            memAccount.Money += refundMoney;
                            changeLogModel.EndMoney = memAccount.Money;
                            changeLogModel.Create(_WorkContext.User);
                            _MoneyLogRepository.Create(changeLogModel);
                            new BusinessService(_WorkContext).AddMemberBalanceChangesrecord(changeLogModel.ChangeMoney, changeLogModel.MemID, changeLogModel.ShopID, changeLogModel.ChangeType, changeLogModel.AccountType, changeLogModel.BillCode, changeLogModel.CreateTime);
                        }
                    }
                    // The card's expiry is reset to the PassDate held on the renewal log.
                    member.PassDate = MemberDelay.PassDate;
                    _MemCardRepository.Update(member);
                }
            }
            if (model.OrderType == ((int)OrderType.BuyMemCard))
            {
                // Each commission row recorded for the sale bill gets a mirror row with negated
                // money, other, point and project values. Staff, goods, class, shop and level are
                // kept, so per-staff totals net to zero.
                var commisions = _StaffCommissionLogRepository.Get(p => p.OrderCode == model.BillCode && p.CompID == model.CompID);
                if (commisions != null && commisions.Count > 0)
                {
                    foreach (var item in commisions)
                    {
                        StaffCommissionLog addCommisionModel = new StaffCommissionLog
                        {
                            Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                            OrderCode = model.BillCode,
                            StaffType = item.StaffType,
                            StaffID = item.StaffID,
                            GoodsID = item.GoodsID,
                            ClassID = item.ClassID,
                            ShopID = item.ShopID,
                            LevelID = item.LevelID,
                            Money = 0 - item.Money,
                            Other = 0 - item.Other,
                            Point = 0 - item.Point,
                            Project = 0 - item.Project,
                            CompID = item.CompID,
                            CreateUid = _WorkContext.UID,
                            CreateTime = ts,
                            Remark = "会员售卡单据撤单".T(),
                        };
                        _StaffCommissionLogRepository.Create(addCommisionModel);
                    }
                }
                // The card's stored card money is cleared on a sale revoke when the member record
                // exists.
                if (member != null)
                {
                    member.CardMoney = 0;
                    _MemCardRepository.Update(member);
                }
            }

            // The revoke fields are only set in memory here. They are saved by the Update below
            // and the single Commit, together with every row created above.
            model.RevokeState = ((int)RevokeState.Revoked);
            model.RevokeUid = _WorkContext.UID;
            model.RevokeTime = ts;
            model.RevokeRemark = inputDto.Remark; //撤单备注
            // The account is written here only for renewal orders that have a member. Balance
            // changes made on the account for sale orders are not passed to this Update.
            if (member != null && model.OrderType == ((int)OrderType.DelayMemCard))
            {
                _MemberAccountRepository.Update(memAccount);
            }

            _SellingCardOrderRepository.Update(model);
            // The commit result is turned into 1 or 0. CreateLog receives it as its last argument
            // for both outcomes, before the failure check.
            var rz = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Update, $"会员卡单据撤单".T(), "", (byte)rz);
            if (rz != 1)
            {
                return new ToResultJson((int)FunctionStatus.Fail, "009902"); //"撤单失败。"
            }
            // model cannot be null here because it was checked after lookup, so only the non-empty
            // Id decides whether the shop quick-pay follow-up runs after a successful commit.
            if (model != null && !string.IsNullOrEmpty(model.Id))
            {
                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, model.OrderType, model.Source);
            }
            return new ToResultJson((int)FunctionStatus.Success, "000000");
        }

        #region 退款

        /// <summary>
        ///  由私服发到公共服务器退款操作流程
        /// </summary>
        /// <param name="compPayConfig"></param>
        /// <param name="flowNo"></param>
        /// <param name="ammount"></param>
        /// <returns></returns>
        public ToResultJson Refund(CompPaymentDto compPayConfig, string flowNo, string ammount, string payType,long payTime)
        {
            // The configuration is checked field by field, and the first failed check returns its
            // own code: disabled gives 300011, then missing merchant code 300012, sign key 300013,
            // terminal 300014 and channel 300015.
            if (compPayConfig.IsEnableQuickPayment != (int)TrueOrFalse.True)
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300011");
            }
            if (string.IsNullOrEmpty(compPayConfig.MerchantCode))
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300012");//未配置「收款帐户」
            }
            if (string.IsNullOrEmpty(compPayConfig.SignKey))
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300013");
            }
            if (string.IsNullOrEmpty(compPayConfig.TerminalID))
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300014");
            }
            if (string.IsNullOrEmpty(compPayConfig.PayChannelType))
            {
                return new ToResultJson((int)FunctionStatus.Fail, "300015");
            }
            var result = new ToResultJson();
            //调用退款接口(数兆通) 退款超时时间
            try
            {
                // Only payments made less than 90 days ago are sent to the gateway. Older ones
                // fail with 300016 without a request.
                if ((DateTime.Now.Subtract(payTime.ToDateTimeByLong()).TotalDays) < 90)
                {
                    // terminal_trace is "RF" plus the current time down to ten-thousandths of a
                    // second, and terminal_time is the same moment to the second. out_trade_no
                    // carries the original payment's flow number.
                    var refund = new LuckRefund
                    {
                        pay_type = payType,
                        channel_type = compPayConfig.PayChannelType,
                        merchant_no = compPayConfig.MerchantCode,
                        terminal_id = compPayConfig.TerminalID,
                        terminal_trace = $"RF{DateTime.Now.ToString("yyyyMMddHHmmssffff")}", //流水号
                        terminal_time = $"{DateTime.Now.ToString("yyyyMMddHHmmss")}", //终 端交易时间
                        key = compPayConfig.SignKey,
                        refund_fee = ammount, //退款金额，退款总金额=订单总金额-已退款金额-退款请求金额
                        out_trade_no = flowNo,
                        orgNo = string.Empty
                    };
                    // When the context has an agent account whose info has a non-blank OrgNo for
                    // this channel, that OrgNo is sent. Otherwise orgNo stays empty.
                    if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                    {
                        AgentOrgNoInfo orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, refund.channel_type);
                        if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                        {
                            refund.orgNo = orgNoInfo.OrgNo;
                        }
                    }
                    LuckRefundResult refundResult = LuckPayUtility.Refund(refund);
                    // Only result_code "01" counts as success. Any other code returns 300016 with
                    // the gateway's return_msg.
                    if (refundResult.result_code == "01")
                    {
                        result.status = (int)FunctionStatus.Success;
                        result.code = "000000";
                        result.data = refundResult;
                        result.msg = $"金额 {ammount}元已进入退款流程，请会员注意查收{GetPayType(payType)}的退款信息";
                    }
                    else
                    {
                        result.status = (int)FunctionStatus.Fail;
                        result.code = "300016";//退款失败
                        result.msg = $"退款失败,原因：{refundResult.return_msg},请使用其他支付方式退款";
                    }

                }
                else
                {
                    result.status = (int)FunctionStatus.Fail;
                    result.code = "300016";//退款失败
                    result.msg = $"退款失败,请使用其他支付方式退款";
                }

            }
            catch (Exception e)
            {
                result.status = (int)FunctionStatus.Fail;
                result.code = "300016";//退款失败
                result.msg = $"退款失败,原因：{e.Message},请使用其他支付方式退款";
            }
            return result;
        }
        #endregion
    }
}

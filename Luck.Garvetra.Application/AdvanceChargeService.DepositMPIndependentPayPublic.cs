/*
 * Starts a prepaid-deposit payment for an appointment order and stores a temporary order record
 * for it. DepositMPIndependentPayPublic checks that the pay type is enabled and the member
 * password is correct. It then builds a LuckJsPay request, using merchant settings chosen for the
 * shop, and saves an OrderTemp through SaveOrderTemp. Only after the temp order is saved does it
 * call LuckPayUtility.JsPay. On success it logs the pre-payment and updates the temp order; on
 * failure it deletes the temp order. SaveOrderTemp writes the record inside a database transaction
 * and returns the new Id in its data.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.TuyaIoT;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.SessionState;
using Luck.Garvetra.Data;
using System.Runtime.InteropServices.ComTypes;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Utils.Printer;
using System.Data.Entity;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        public ToResultJson DepositMPIndependentPayPublic(string memId, DepositMPIndependentPayPublicOrderDto inputDto, string dataStr)
        {
            // 发起支付请求
            // 先保临时单
            ToResultJson result = new ToResultJson(0, "");
            MemCardService MemCardApp = new MemCardService(_WorkContext);
            string BillCode = Guid.NewGuid().ToString("N");
            CompService CompApp = new CompService();
            CompPaymentDto payInfo = CompApp.GetCompPaymentInfo(_WorkContext.CompCode);//查服务商
            // A missing or blank pay type defaults to "010", the WeChat case in the switch below,
            // so later checks always see a concrete code.
            if (string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                inputDto.PayType = "010";
            }
            // The pay type must appear among the codes that PayOnList returns for this company;
            // otherwise the method returns here, before any temp order or pay request exists.
            if (!new SysArgumentService(_WorkContext).PayOnList().Any(p => p.code == inputDto.PayType))
            {
                result.code = "300011";
                // Codes outside the four cases keep an empty name, so the message reads without a
                // payment name.
                var payTypeName = "";
                switch (inputDto.PayType)
                {
                    case "010":
                        payTypeName = "微信";
                        break;
                    case "020":
                        payTypeName = "支付宝";
                        break;
                    case "200":
                        payTypeName = "数字人民币";
                        break;
                    case "300":
                        payTypeName = "一卡通";
                        break;
                }
                result.msg = "企业未启用" + payTypeName + "支付功能";
                return result;
            }


            SysArgumentsDto sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // The password check is skipped when memId equals the company ID, or when the
            // security-password argument is not 1.
            if (memId != _WorkContext.CompID.ToString() && sysArgumentsDto.IsEnableSecurityPwd == 1)
            {
                Luck.Garvetra.Domain.Entities.MemCard memCard = _MemCardRepository.Single(p => p.Id == memId && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
                // Only a card that has a stored password is checked; a missing card or empty
                // password passes. The entered password is MD5-hashed and compared with the stored
                // value, so an empty entry or a mismatch fails.
                if (memCard != null && !string.IsNullOrEmpty(memCard.PassWord)
                    && (string.IsNullOrEmpty(inputDto.Data.Order.MemberPwd) || SecureHelper.MD5(inputDto.Data.Order.MemberPwd) != memCard.PassWord))
                {
                    return new ToResultJson(0, "300045");
                }
            }

            Luck.Common.Pay.LuckJsPay req = new Common.Pay.LuckJsPay();
            req.app_id = _WorkContext.AuthorizerAppID;
            req.open_id = inputDto.OpenID;
            // Converts the amount to the smallest currency unit as an integer string, e.g.
            // PayMoney 12.34 gives 1234.00, formatted "1234".
            req.total_fee = (long.Parse((inputDto.PayMoney * 100).ToString("F0"))).ToString();
            req.order_body = "预约订单预付款支付";
            // The same BillCode goes into attach, terminal_trace and the notify URL's query
            // string, which ties the payment callback back to this temp order.
            req.attach = BillCode;
            req.pay_type = inputDto.PayType;
            req.channel_type = payInfo.PayChannelType;
            req.merchant_no = payInfo.MerchantCode;
            req.terminal_id = payInfo.TerminalID;
            req.terminal_trace = BillCode;
            req.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            req.key = payInfo.SignKey;
            req.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + BillCode;
            string ShopMerchantCodeID = string.Empty;
            #region 支持商户配置化
            //选择支付通道
            var merchantCodeList = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)YSTOrderType.CreateAdvance, false);
            // If no shop merchant configuration is found, the method returns before saving
            // anything, and the shunt count at the end is not recorded.
            if (merchantCodeList.status != 1)
            {
                return new ToResultJson(0, "009901", merchantCodeList.msg);
            }
            // These shop-level merchant settings replace the company-level values set from payInfo
            // just above, so the request and the temp order use the shop's channel.
            req.merchant_no = merchantCodeList.PayMerchantCode;
            req.terminal_id = merchantCodeList.PayTerminalID;
            req.key = merchantCodeList.PaySignKey;
            req.channel_type = merchantCodeList.PayChannelType;
            ShopMerchantCodeID = merchantCodeList.ShopMerchantCodeID;
            #endregion
            // The temp order stores the signing key, terminal, merchant and trace, so that later
            // processing can work with the same channel that was used here.
            OrderTemp orderTemp = new OrderTemp();
            orderTemp.Key = req.key;
            orderTemp.Terminalid = req.terminal_id;
            orderTemp.MerchantNo = req.merchant_no;
            orderTemp.ChannelType = req.channel_type;
            orderTemp.TerminalTrace = req.terminal_trace;

            orderTemp.OrderType = (int)YSTOrderType.CreateAdvance;
            orderTemp.ShopMerchantCodeID = ShopMerchantCodeID;


            // Passing true makes SaveOrderTemp check the serialized input against appointment
            // rules and compute Money. It also sets orderTemp.Id on this same object, which the
            // update and delete calls below rely on.
            var orderTempResult = SaveOrderTemp(orderTemp, (int)YSTOrderType.CreateAdvance, JsonConvert.SerializeObject(inputDto), inputDto.Data.Order.Source, true);
            bool IsSuccess = true;
            if (orderTempResult.status == 1)
            {
                //调用支付
                LuckJsPayResult payresult = Luck.Common.Pay.LuckPayUtility.JsPay(req);
                // Only return_code "01" counts as a successful pay request. Any other code leads
                // to deleting the temp order.
                if (payresult.return_code == "01")
                {
                    IsSuccess = true;
                    result.status = 1;
                    result.data = payresult;
                    //推送成功记录日志                
                    PrePaymentLog prePaymentLog = new PrePaymentLog();
                    prePaymentLog.CompID = _WorkContext.CompID;
                    prePaymentLog.OutTradeNo = payresult.out_trade_no;
                    prePaymentLog.BillCode = BillCode;
                    prePaymentLog.MemID = memId;
                    prePaymentLog.OpenID = inputDto.OpenID;
                    prePaymentLog.PayMoney = inputDto.PayMoney.ToString();
                    prePaymentLog.Detail = JsonConvert.SerializeObject(inputDto);
                    prePaymentLog.BillType = (int)YSTOrderType.CreateAdvance;
                    // The pre-payment log links the channel's out_trade_no to BillCode and the
                    // member before the user completes payment.
                    new CompService().SetPrePaymentLog(prePaymentLog);

                    orderTemp.OutTradeNo = prePaymentLog.OutTradeNo;
                    orderTemp.PayType = payresult.pay_type;
                    new OrderTempService(_WorkContext).UpdateOrderTemp(orderTemp);
                }
                else
                {
                    IsSuccess = false;
                    result.status = 0;
                    result.msg = payresult.return_msg;
                    try
                    {
                        // Failure to delete the temp order is only logged. The pay error in
                        // result.msg is still returned to the caller.
                        var deleteResult = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTemp.Id, 0);
                        if (deleteResult.status != 1)
                        {
                            LoggerHelper.Redis("MPIndependentPayPublic--发起支付失败，删除临时订单失败:" + deleteResult.msg);
                        }
                    }
                    catch (Exception e)
                    {
                        LoggerHelper.Error("MPIndependentPayPublic--发起支付失败，删除临时订单异常:" + e.Message, e);
                    }
                }
            }
            else
            {
                IsSuccess = false;
                result.status = 0;
                result.msg = orderTempResult.msg;
            }

            #region 支持商户配置化  间隔次数统计
            // Records the success or failure of this attempt against the chosen merchant
            // configuration. The shunt counting between merchant codes depends on every attempt
            // that reached this point being recorded.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeList, (int)YSTOrderType.CreateAdvance, IsSuccess);
            #endregion
            return result;
        }

        /// <summary>
        /// With IsCheckOrderTemp false, no company, JSON, type, source or money fields are filled
        /// here, so the caller must set them beforehand.
        /// </summary>
        public ToResultJson SaveOrderTemp(OrderTemp orderTemp, int orderType, string payDetail, int source, bool IsCheckOrderTemp)
        {
            ToResultJson res = new ToResultJson(0, "009901");
            // The transaction covers the check and the insert. Each return path after this point
            // rolls it back or tries to commit it, except when the unit-of-work commit fails.
            var tran = _UnitOfWork.Context.Database.BeginTransaction();

            if (IsCheckOrderTemp)
            {
                decimal Money = 0;
                try
                {
                    DepositMPIndependentPayPublicOrderDto dto = new DepositMPIndependentPayPublicOrderDto();
                    dto = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(payDetail);
                    // payDetail must deserialize as DepositMPIndependentPayPublicOrderDto. Its
                    // Data part is re-serialized and validated, and the checked amount comes back
                    // through Money.
                    res = CheckAppointmentOrderTemp(orderType, JsonConvert.SerializeObject(dto.Data), dto.OpenID, dto.PayMoney, out Money, true);
                    if (res.status == 0)
                    {
                        //回滚事物
                        tran.Rollback();
                        return res;
                    }
                    var shopId = Convert.ToString(res.data);
                    // The shop ID from the check result is applied only to refund-type orders.
                    // Other order types ignore it.
                    if (shopId != null && !string.IsNullOrWhiteSpace(shopId) && orderType == (int)YSTOrderType.CreateRefund)
                    {
                        orderTemp.ShopID = shopId;
                    }
                }
                catch
                {
                    //回滚事物
                    tran.Rollback();
                    return new ToResultJson(0, "009902");
                }
                orderTemp.CompCode = _WorkContext.CompCode;
                orderTemp.CompID = _WorkContext.CompID.ToString();
                orderTemp.OrderInfoJson = payDetail;
                orderTemp.OrderType = orderType;
                orderTemp.Source = source;
                orderTemp.Money = Money;
                // The check's message is kept in ErrorMsg even though the check passed.
                orderTemp.ErrorMsg = res.msg;

            }
            int isSuc = 1;//是否插入成功
            orderTemp.CreateTime = DateTime.Now.ToLongValue();
            // The Id comes from IdWorker rather than the database, so callers can read it from
            // orderTemp right after this call.
            orderTemp.Id = IdWorker.Current.nextId();
            orderTemp.State = 1;
            orderTemp.Create(_WorkContext.User);
            _OrderTempRepository.Create(orderTemp);
            // The unit-of-work commit saves the entity. Only if that succeeds is the outer
            // transaction committed, and a failed commit turns the result into a failure.
            isSuc = _UnitOfWork.Commit() ? 1 : 0;
            if (isSuc == 1)
            {
                try
                {
                    //提交事物
                    tran.Commit();
                }
                catch
                {
                    isSuc = 0;
                    //回滚事物
                    tran.Rollback();
                }
            }

            // On success the new Id is returned in data. Any failure replaces the result with
            // "999999" and no data.
            res = new ToResultJson(isSuc, "000000", "", orderTemp.Id);
            if (isSuc == 0)
            {
                res = new ToResultJson(isSuc, "999999");
            }
            return res;
        }
    }
}

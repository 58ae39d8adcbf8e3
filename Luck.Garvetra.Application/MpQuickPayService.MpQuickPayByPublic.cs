/*
 * Builds staff commission records for a quick-pay order and starts quick-pay payments through
 * LuckPayUtility.MiniPay. CalculateStaffCommission makes one StaffCommissionLog per input staff,
 * either from an entered amount or from a matched plan applied to the payments. It then saves the
 * logs either averaged or as they are. MpQuickPayByPublic checks that payment type "010" is
 * enabled, loads the shop's merchant settings with the argument 18, sends the request and, on
 * success, records a PrePaymentLog keyed by a new GUID bill code. MpQuickPayByPublicTemp follows
 * the same path but also saves an OrderTemp before the gateway call and later updates or deletes
 * it.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
	/// <summary>
	/// MpQuickPayService（快速买单）
	/// </summary>
	public partial class MpQuickPayService : BusinessService
	{
		/// <summary>
		/// 计算员工提成（根据设定模板规则来计算提成）
		/// </summary>
		/// <param name="model"></param>
		/// <param name="inputStaffs"></param>
		/// <param name="payments"></param>
		/// <param name="member"></param>
		private void CalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<OrderPaymentDto> payments, MemCard member)
		{
			// With a null or empty staff list nothing is computed or saved. Otherwise member must
			// be non-null, because member.LevelID is read for every staff member.
			if (inputStaffs == null || !inputStaffs.Any()) return;
			var staffLogList = new List<StaffCommissionLog>();
			StaffCommissionPlanService s = new StaffCommissionPlanService(_WorkContext);
			// Each pass looks up the staff record and the plan list, picks a plan by shop, member
			// level and staff class, and adds one log to staffLogList; nothing is saved inside
			// this loop.
			foreach (var staPlan in inputStaffs)
			{
				var staffInfo =new StaffInfoService(_WorkContext).GetByID(staPlan.StaffId);
				var getstaffInfo = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID((int)ComissionModel.快速消费);
				
				//获取员工规则模板
				var plan = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(getstaffInfo, ComissionModel.快速消费, model.ShopID, member.LevelID, staffInfo.ClassId);
				
				
				//生成员工提成计算模板
				var staffLog = new StaffCommissionLog { Id = IdWorker.Current.nextId(), GoodsID = "", ClassID = staffInfo.ClassId, LevelID = member.LevelID, OrderCode = model.BillCode, StaffID = staffInfo.Id, ShopID = model.ShopID, StaffType = (int)StaffWorkType.商品提成 };
				decimal money = 0;
				decimal point = 0;
				decimal other = 0;
				decimal project = 0;
				//根据输入提成直接设定提成
				if (staPlan.CommissionMoney > 0)
				{
					// A positive entered amount takes priority over any plan and goes only into
					// Project, so Money, Point and Other stay 0 for that staff member.
					project = staPlan.CommissionMoney;
				}
				//根据模板规则计算提成，计算提成的依据
				else if (plan != null)
				{
					// Only the first payment with code "002" feeds Money, and only the first "003"
					// payment feeds Point; any later payments with the same code are ignored.
					if (payments.Any(p => p.PaymentCode == "002"))
					{
						money = s.CaculateCommission(payments.FirstOrDefault(p => p.PaymentCode == "002").PayAmount, 1, plan.Money, plan.MoneyUnit);
					}
					if (payments.Any(p => p.PaymentCode == "003"))
					{
						point = s.CaculateCommission(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount, 1, plan.Point, plan.PointUnit);
					}
					if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003")||model.CouponAmount>0)
					{
						// Every payment whose code is neither "002" nor "003" is summed and the
						// coupon amount is added. Example: payments 002:50, 005:30 and 006:20 with
						// a coupon of 10 give Money from 50 and Other from 30+20+10=60.
						var tempPayInput = payments.Where(p => p.PaymentCode != "002" && p.PaymentCode != "003").Sum(p => p.PayAmount);
						other = s.CaculateCommission(tempPayInput + model.CouponAmount, 1, plan.Other, plan.OtherUnit);
					}
				}


				staffLog.Money = money;
				staffLog.Point = point;
				staffLog.Other = other;
				staffLog.Project = project;
				// Create runs before the remark and averaging steps, which change only the Remark
				// and the amounts on this in-memory object.
				staffLog.Create(_WorkContext.User);
				//按订单平均计算
				if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs.Count > 1)
				{
					// This remark is written again by the averaging loop below, which prefixes it
					// with a second "快速消费平均分配" label.
					staffLog.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", "平均计算", staPlan.Remark);
				}
				//按比例计算，输入金额，模板未设置
				else if (staPlan.CommissionMoney > 0)
				{
					staffLog.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", string.Empty, staPlan.Remark);
				}
				else
				{
					// With no entered amount and no matched plan, all four amounts stay 0 and the
					// remark records that no template was found.
					staffLog.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", plan != null ? "" : "：未找到匹配模版", staPlan.Remark);
				}
				staffLogList.Add(staffLog);
			}
			// In mode 1 averaging runs even for a single staff member, whose amounts are then
			// divided by 1. That member's remark came from the non-averaging branches above.
			if (SysArguments.ManyStaffCommissionWay == 1 && staffLogList.Count > 0)
			{
				// The log with the largest total of all four amounts is chosen, and its own four
				// values are shared out. The values are not taken as a per-field maximum across
				// staff.
				var maxCommissionStaff = staffLogList.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
				decimal money = 0;
				decimal point = 0;
				decimal other = 0;
				decimal project = 0;
				// Example: three staff where the top log has Money 30 and Point 0 gives each log
				// Money 30/3 = 10, after CommonUtil.Precision(..., 5), and Point 0.
				money = maxCommissionStaff.Money > 0 ? CommonUtil.Precision(maxCommissionStaff.Money / staffLogList.Count, 5) : 0;
				point = maxCommissionStaff.Point > 0 ? CommonUtil.Precision(maxCommissionStaff.Point / staffLogList.Count, 5) : 0;
				other = maxCommissionStaff.Other > 0 ? CommonUtil.Precision(maxCommissionStaff.Other / staffLogList.Count, 5) : 0;
				project = maxCommissionStaff.Project > 0 ? CommonUtil.Precision(maxCommissionStaff.Project / staffLogList.Count, 5) : 0;
				staffLogList.ForEach(p =>
				{
					p.Money = money;
					p.Point = point;
					p.Other = other;
					p.Project = project;
					p.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", "平均分配", p.Remark);
					// In mode 1 every log is overwritten with the same shared amounts before it is
					// persisted.
					_StaffCommissionLogRepository.Create(p);
				});
			}
			else
			{
				staffLogList.ForEach(p => _StaffCommissionLogRepository.Create(p));
			}
			
		}

		/// <summary>
		/// 微信公众号快速支付(新版)
		/// </summary>
		/// <param name="money"></param>
		/// <param name="openId"></param>
		/// <param name="appid"></param>
		/// <param name="memId"></param>
		/// <param name="shopId"></param>
		/// <param name="payDetail"></param>
		/// <returns></returns>
		public ToResultJson MpQuickPayByPublic(string money, string openId, string appid, string memId, string shopId, string payDetail)
		{
			// Status 0 is the default, so any early return carries a failure status.
			var retJson = new ToResultJson(0, "");
			// The same GUID is used as attach, terminal_trace, the BillCode in notify_url and the
			// PrePaymentLog bill code, so the callback can be matched to the pre-payment record.
			var orderFlow = Guid.NewGuid().ToString("N");
			new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
			SysArgumentService service = new SysArgumentService(_WorkContext);
			var payTypeList = service.PayOnList();
			// If code "010" is not among the enabled payment types, the method returns before any
			// merchant lookup, gateway call or shunt counting.
			if (!payTypeList.Any(p => p.code == "010"))
			{
				retJson.code = "300011";
				retJson.msg = "企业未启用微信支付功能";
				return retJson;
			}
			string payApiKey = string.Empty;
			string payTermID = string.Empty;
			string payMerchantCode = string.Empty;
			string payChannelType = string.Empty;
			//快速买单统一走18
			var shopMerchant = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(shopId,18);
			// A merchant lookup with any status other than 1 returns that lookup's message under
			// code "009901" and contacts no gateway.
			if (shopMerchant.status != 1)
			{
				return new ToResultJson(0, "009901", shopMerchant.msg);
			}
			payMerchantCode = shopMerchant.PayMerchantCode;
			payTermID = shopMerchant.PayTerminalID;
			payApiKey = shopMerchant.PaySignKey;
			payChannelType = shopMerchant.PayChannelType;

			LuckJsPay jsPay = new LuckJsPay();
			jsPay.app_id = appid;
			jsPay.open_id = openId;
			// The decimal string is scaled by 100 and formatted with no decimals. Example: "12.34"
			// becomes 1234.00, which is sent as "1234". A non-numeric money string makes
			// decimal.Parse throw.
			jsPay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();
			jsPay.order_body = "快速买单，小程序OPENID：" + openId;
			jsPay.attach = orderFlow;
			jsPay.pay_type = "010";
			jsPay.channel_type = payChannelType;
			jsPay.merchant_no = payMerchantCode;
			jsPay.terminal_id = payTermID;
			jsPay.terminal_trace = orderFlow;
			jsPay.terminal_time = DateTime.Now.ToString(("yyyyMMddHHmmss"));
			jsPay.key = payApiKey;
			jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + orderFlow;
			jsPay.ShopID = _WorkContext.ShopID;
			jsPay.ShopName = _WorkContext.ShopName;
			jsPay.CompID = _WorkContext.CompID;
			jsPay.CompCode = _WorkContext.CompCode;
			//获取当前代理商的支付机构号

			jsPay.orgNo = string.Empty;//机构号默认为空
			// orgNo stays empty unless the context has an agent account and the lookup for this
			// channel type returns a non-blank OrgNo.
			if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
			{
				var orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
				if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
				{
					jsPay.orgNo = orgNoInfo.OrgNo;
				}
			}
			//统计储存商户进件二维码收款情况，用作分权分流，无论是否收到款作为总笔数，为防止超额收取，这在每次发起支付时都计入次数；
			bool isPaySuccess = true;
			var jsPayParam = LuckPayUtility.MiniPay(jsPay);
			// Only return_code "01" counts as success. The response data then carries the whole
			// MiniPay result and a PrePaymentLog of type TC4 is stored under the gateway's
			// out_trade_no.
			if (jsPayParam.return_code == "01")
			{
				isPaySuccess = true;
				retJson.status = 1;
				retJson.code = "000000";
				retJson.data = jsPayParam;
				var preLog = new PrePaymentLog();
				preLog.CompID = _WorkContext.CompID;
				preLog.OutTradeNo = jsPayParam.out_trade_no;
				preLog.BillCode = orderFlow;
				preLog.MemID = memId;
				preLog.OpenID = openId;
				preLog.PayMoney = money;
				preLog.Detail = payDetail;
				preLog.BillType = (int)BillTypeEnum.TC4;
				new CompService().SetPrePaymentLog(preLog);
			}
			else
			{
				isPaySuccess = false;
				retJson.status = 0;
				retJson.code = "999999";
				// On failure the gateway's return_msg is passed back under code "999999" and no
				// pre-payment log is written.
				retJson.msg = jsPayParam.return_msg;
			}
			//统计储存商户进件二维码收款情况，用作分权分流，无论是否收到款作为总笔数，为防止超额收取，这在每次发起支付时都计入次数；
			new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchant, 18, isPaySuccess);

			return retJson;
		}
        #region 买单使用临时订单（暂未使用）
        /// <summary>
        /// 微信公众号快速支付(新版)
        /// </summary>
        /// <param name="money"></param>
        /// <param name="openId"></param>
        /// <param name="appid"></param>
        /// <param name="memId"></param>
        /// <param name="payDetail"></param>
        /// <returns></returns>
        public ToResultJson MpQuickPayByPublicTemp(string money, string openId, string appid, string memId,string payDetail)
        {
            var retJson = new ToResultJson(0, "");
            var orderFlow = Guid.NewGuid().ToString("N");
            
            new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            SysArgumentService service = new SysArgumentService(_WorkContext);
            var payTypeList = service.PayOnList();
            if (!payTypeList.Any(p => p.code == "010"))
            {
                retJson.code = "300011";
                retJson.msg = "企业未启用微信支付功能";
                return retJson;
            }
            string payApiKey = string.Empty;
            string payTermID = string.Empty;
            string payMerchantCode = string.Empty;
            string payChannelType = string.Empty;
            string shopMerchantCodeID = string.Empty;
            //快速买单统一走18
            ShopMerchantCodeService merchantServive = new ShopMerchantCodeService(_WorkContext);
            // Unlike MpQuickPayByPublic, the merchant settings come from the context's ShopID
            // rather than from a parameter.
            var shopMerchant = merchantServive.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 18);
            if (shopMerchant.status != 1)
            {
                return new ToResultJson(0, "009901", shopMerchant.msg);
            }
            payApiKey = shopMerchant.PaySignKey;
            payTermID = shopMerchant.PayTerminalID;
            payMerchantCode = shopMerchant.PayMerchantCode;
            payChannelType = shopMerchant.PayChannelType;
            // The merchant code ID is kept so that the temp order can refer to the merchant
            // settings used for this payment.
            shopMerchantCodeID = shopMerchant.ShopMerchantCodeID;
            LuckJsPay jsPay = new LuckJsPay();
            jsPay.app_id = appid;
            jsPay.open_id = openId;
            jsPay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();
            jsPay.order_body = "快速买单，小程序OPENID：" + openId;
            jsPay.attach = orderFlow;
            jsPay.pay_type = "010";
            jsPay.channel_type = payChannelType;
            jsPay.merchant_no = payMerchantCode;
            jsPay.terminal_id = payTermID;
            jsPay.terminal_trace = orderFlow;
            jsPay.terminal_time = DateTime.Now.ToString(("yyyyMMddHHmmss"));
            jsPay.key = payApiKey;
            jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + orderFlow;
            jsPay.ShopID = _WorkContext.ShopID;
            jsPay.ShopName = _WorkContext.ShopName;
            jsPay.CompID = _WorkContext.CompID;
            jsPay.CompCode = _WorkContext.CompCode;
            //临时订单参数
            var tempOrder = new OrderTemp();
            tempOrder.Key = jsPay.key;
            tempOrder.Terminalid = jsPay.terminal_id;
            tempOrder.MerchantNo = jsPay.merchant_no;
            tempOrder.ChannelType = jsPay.channel_type;
            tempOrder.TerminalTrace = jsPay.terminal_trace;
            tempOrder.ShopID = _WorkContext.MShopID;
            tempOrder.MasterID = _WorkContext.UID;
            tempOrder.ShopMerchantCodeID = shopMerchantCodeID;
            // The temp order is saved before the gateway is called. If saving fails, its result is
            // returned as is, so no payment request is sent and nothing is counted.
            var fileResult = SaveOrderTemp(tempOrder, 18, payDetail, 2);
            if (fileResult.status != 1)
            {
                return fileResult;
            }
            //获取当前代理商的支付机构号

            jsPay.orgNo = string.Empty;//机构号默认为空
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    jsPay.orgNo = orgNoInfo.OrgNo;
                }
            }

            //统计储存商户进件二维码收款情况，用作分权分流，无论是否收到款作为总笔数，为防止超额收取，这在每次发起支付时都计入次数；
            bool isPaySuccess = true;
            // From here the flow matches MpQuickPayByPublic, apart from the record check after
            // success and the temp order update or deletion.
            var jsPayParam = LuckPayUtility.MiniPay(jsPay);
            if (jsPayParam.return_code == "01")
            {
                #region 防止数据库回滚或延迟更新导致订单丢失，这里对返回的订单号做校验,这里进行一次回查，查询条数将近100ms
                //支付成功后，快速支付记录异常，此时用返回订单号去后付记录表里进行筛选
                var repository = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr);
                // The out_trade_no is escaped with MySqlHelper.EscapeString, and null becomes an
                // empty string before it is placed in the query.
                QuickPayLog payLog = repository.Single<QuickPayLog>(string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", MySqlHelper.EscapeString(jsPayParam.out_trade_no ?? string.Empty)));
                // Ammount is divided by 100 before comparing, so "1234" compares as 12.34. With no
                // matching row the check is skipped.
                if (payLog != null && decimal.Parse(payLog.Ammount) / 100 != tempOrder.Money)
                {
                    //如果实际支付金额与实际在线支付金额如果不一致，则以临时订单数据为准，不做处理
                    //记录异常日志，用以每天查询后处理订单
                    LoggerHelper.Redis(string.Format("实际支付金额与在线支付金额不一致:out_trade_no-{0};", jsPayParam.out_trade_no));
                    // This return skips the pre-payment log, the temp order update and the shunt
                    // count, although the gateway has already answered with success.
                    return new ToResultJson(0, "300916");
                }
                #endregion
                isPaySuccess = true;
                retJson.status = 1;
                retJson.code = "000000";
                retJson.data = jsPayParam;
                var preLog = new PrePaymentLog();
                preLog.CompID = _WorkContext.CompID;
                preLog.OutTradeNo = jsPayParam.out_trade_no;
                preLog.BillCode = orderFlow;
                preLog.MemID = memId;
                preLog.OpenID = openId;
                preLog.PayMoney = money;
                preLog.Detail = payDetail;
                preLog.BillType = (int)BillTypeEnum.TC4;
                new CompService().SetPrePaymentLog(preLog);
                //更新临时订单信息
                tempOrder.OutTradeNo = preLog.OutTradeNo;
                tempOrder.PayType = jsPayParam.pay_type;
                // The gateway's out_trade_no and pay_type are written back so that the temp order
                // can be matched to the payment later.
                new OrderTempService(_WorkContext).UpdateOrderTemp(tempOrder);
            }
            else
            {
                isPaySuccess = false;
                retJson.status = 0;
                retJson.code = "999999";
                retJson.msg = jsPayParam.return_msg;
                //支付调用失败则删除刚刚新增的临时订单
                try
                {
                    // The temp order saved earlier is removed by its Id. A failed or throwing
                    // delete is only logged, and the response still carries the gateway error.
                    ToResultJson deleteResult = new OrderTempService(_WorkContext).DeleteOrderTemp(tempOrder.Id);
                    if (deleteResult.status != 1)
                    {
                        LoggerHelper.Redis("MpQuickPayByPublicTemp--发起支付失败，删除临时订单失败:" + deleteResult.msg);
                    }
                }
                catch (Exception e)
                {
                    LoggerHelper.Error("MpQuickPayByPublicTemp--发起支付失败，删除临时订单异常:" + e.Message, e);
                }
            }
            // As in MpQuickPayByPublic, the count is recorded for both gateway outcomes but not
            // after the early returns above.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchant, 18, isPaySuccess);
            return retJson;
        }
        #endregion
    }
}

using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Linq;
using LuckCommonParameterResult = Luck.Common.Pay.LuckCommonParameterResult;
using ConponSendLog = Luck.Garvetra.Domain.Entities.ConponSendLog;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService : BusinessService
    {
        /// <summary>
        /// Returns the JsPay result in data when the prepay request succeeds. Every rejection
        /// before CreateTodoOrder returns status 0 and writes nothing. Coupon-rule rejections use
        /// code "000000" with status 0, so callers must read status, not code.
        /// </summary>
        public ToResultJson WxReceiveCompVolumeByJsPay(CouponWechatDto inputDto)
        {
            if (string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                inputDto.PayType = "010";
            }
            var compService = new CompService();
            Luck.Server.DTO.CompPaymentDto compPaymentDto = compService.GetCompPaymentInfo(_WorkContext.CompCode);
            // 检测支付设置是否可用
            var checkPayResult = CheckCompPaySetting(compPaymentDto, inputDto.PayType);
            if (checkPayResult.status == 0)
            {
                return checkPayResult;
            }
            // CheckCompPaySetting has already failed for a pay type missing from PayOnList, naming
            // any type other than "010" as 支付宝. This lookup repeats that test with a three-way
            // name.
            var payList = new SysArgumentService(_WorkContext).PayOnList();
            if (!payList.Any(p=> p.code == inputDto.PayType))
            {
                checkPayResult.status = 0;
                checkPayResult.code = "300011";
                string payName = "";
                // A code other than "010", "020" or "200" leaves payName empty, so the message
                // reads 企业未启用支付功能.
                switch (inputDto.PayType)
                {
                    case "010":
                        payName = "微信";
                        break;
                    case "020":
                        payName = "支付宝";
                        break;
                    case "200":
                        payName = "数字人民币";
                        break;
                }
                checkPayResult.msg = "企业未启用" + payName + "支付功能";
                return checkPayResult;
            }
            var businessSer = new BusinessService(_WorkContext);
            // When MemID equals the company id as text, the member checks, coupon checks and stock
            // check are all skipped and the order is built directly.
            if(inputDto.MemID != _WorkContext.CompID.ToString())
            {
				//会员账户
				MemCard member = _MemCardRepository.Single(p => p.Id == inputDto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
				if (member == null || string.IsNullOrWhiteSpace(member.Id))
				{
					return new ToResultJson(0, "009905", "会员信息不存在");
				}
				// Card code "0000" is exempt from both the State 1 rejection and the expiry check
				// below.
				if (member.CardID != "0000" && member.State == 1)
				{
					return new ToResultJson(0, "300031");
				}
				var curTime = DateTime.Now;
				long datetoint = curTime.ToShortValue();
				// A PassDate of 0 is never treated as expired. Otherwise it is compared with
				// today's short date value, so a PassDate before today is rejected.
				if (member.CardID != "0000"&& member.PassDate != 0 && member.PassDate < datetoint)
				{
					return new ToResultJson(0, "300137");
				}
				if (_MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id) == null)
				{
					return new ToResultJson(0, "300002");
				}
				if (_MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID) == null)
				{
					return new ToResultJson(0, "300101");
				}
				// The password is compared only when one is supplied and security passwords are
				// enabled, so an empty Pwd passes.
				if (!string.IsNullOrEmpty(inputDto.Pwd) &&
					businessSer.SysArguments.IsEnableSecurityPwd == 1 && Common.Utility.SecureHelper.MD5(inputDto.Pwd) != member.PassWord)
				{
					return new ToResultJson(0, "300045");
				}
				// 需要优惠券信息
				var conponModel = _ConponInfoRepository.Find(x => x.Id == inputDto.ConponID && x.IsDelete == 0);
				if (conponModel == null)
				{
					return new ToResultJson(0, "000000", "您领取的优惠券不存在");
				}
				// Only ValidType 2 coupons have their end date checked, against today's short date
				// value.
				if (conponModel.ValidType == 2)
				{
					long curday = DateTime.Now.ToShortValue();
					if (conponModel.ValidEndTime < curday)
					{
						return new ToResultJson(0, "000000", "您领取的优惠券活动已经结束");
					}
				}
				if (conponModel.IsAllowWechatShow == 0) // 优惠券是否允许微信领取
				{
					return new ToResultJson(0, "000000", "您领取的优惠券不允许微信领取");
				}
				if (conponModel.SendCount >= conponModel.Quota)
				{
					return new ToResultJson(0, "000000", "优惠券发放已结束");
				}
				// 先校验领取次数
				if (conponModel.IsLimitReceiveTotal == 1)
				{
					// Counts this member's self-claimed, non-transferred sends of this coupon in
					// the company. With LimitReceiveTotal 3, a fourth claim is refused.
					var receiveCount = _ConponSendLogRepository.GetAll(true).Where(x => x.CompID == _WorkContext.CompID && x.ConponID == inputDto.ConponID && x.GetConpunWay == (int)ConponGetWayEnum.自主领取 && inputDto.MemID == x.MemID && x.IsTransferred == 0).Count();
					if (receiveCount >= conponModel.LimitReceiveTotal)
					{
						return new ToResultJson(0, "000000", "您的优惠券已达到领取最大限度");
					}
				}
				// 添加等级验证
				if (conponModel.LimitMemLevelWay==1 && !string.IsNullOrWhiteSpace(conponModel.LimitMemLevel))
				{
					// LimitMemLevel is split on commas and matched exactly against LevelID with no
					// trimming, so "a, b" yields " b", which does not match "b".
					var memLevels = conponModel.LimitMemLevel.Split(',').ToArray();
					if (!memLevels.Contains(member.LevelID))
					{
						return new ToResultJson(0, "000000", "当前会员等级不可领取该优惠券");
					}
				}
				// 限制时间段 限制领取时间
				if (conponModel.IsLimitReceive == 1)
				{
					// 领取xx时间内不得超过xx次
					long timer = DateTime.Now.AddDays(-conponModel.LimitReceiveDays).ToLongValue();
					// The window starts LimitReceiveDays before now, in the long time format. With
					// LimitReceiveDays 1 and LimitReceiveCount 2, two claims in the last day block
					// a third.
					var receiveCount = _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == inputDto.ConponID && x.MemID == inputDto.MemID && x.GetConpunWay == (int)ConponGetWayEnum.自主领取 && x.SendTime >= timer && x.IsTransferred == 0).Count();
					if (receiveCount >= conponModel.LimitReceiveCount)
					{
						return new ToResultJson(0, "000000", "今日优惠券已达到领取上限");
					}
				}
				// 获取发送数量
				int times = 1;
				// The remaining stock sits as an entry in the cache list
				// SendConponMQ:{CompCode}:{coupon id}. Popping takes it out of the list until it
				// is pushed back below.
				var sendCount = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponModel.Id));
				// Polls once a second. If the list is still empty when times reaches 10, after
				// about nine seconds, it is reseeded from the send log and the next pass pops that
				// value. Each later empty pass pushes again.
				while (string.IsNullOrWhiteSpace(sendCount))
				{
					times += 1;
					System.Threading.Thread.Sleep(1000);
					sendCount = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponModel.Id));
					if (times >= 10 && string.IsNullOrWhiteSpace(sendCount))
					{
						var existCount = 0;
						var conponSendLogIQueryable = _ConponSendLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conponModel.Id && p.IsTransferred == 0);
						if (conponSendLogIQueryable != null && conponSendLogIQueryable.Any())
						{
							existCount = conponSendLogIQueryable.Count();
						}
						// Example: Quota 100 with 40 non-transferred send logs seeds 60. A log
						// count at or above Quota seeds 0.
						if (conponModel.Quota > existCount)
						{
							LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponModel.Id), conponModel.Quota - existCount);
						}
						else
						{
							LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponModel.Id), 0);
						}
					}
				}
				int curCount = 0;
				// A value that does not parse leaves curCount at 0, so it is treated as sold out
				// and a 0 is pushed back in its place.
				int.TryParse(sendCount, out curCount);
				if (1 > curCount)
				{
					LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponModel.Id), curCount);
					return new ToResultJson(0, "000000", "优惠券发送数量不足");
				}
				// The stock is only checked here and put back whole: the paid order takes the coupon
				// from it when ConponService.WxReceiveCompVolumePay sends it.
				int otherCount = curCount;
				LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponModel.Id), otherCount);
			}

			//插入挂账订单
			var orderInfo = new TodoOrder()
			{
				Id = IdWorker.Current.nextId(),
				CompID = _WorkContext.CompID,
				CompCode = _WorkContext.CompCode,
				MasterID = _WorkContext.UID,
				ShopID = _WorkContext.ShopID,
				OrderType = (int)OrderTypeNewEnum.支付领券订单,
				BuyerID = Guid.NewGuid().ToString("N"),
				State = (int)TodoOrderStateEnum.WaitConfirm,
				ErrorMsg = "",
				Amount =  inputDto.WXPayMoney,
				Source =  2,
				MemID = inputDto.MemID,
				CreateTime = DateTime.Now.ToLongValue(),
				PayType = inputDto.PayType,
				OrderInfoJson = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto),
			};
			var merchantCodeService = new ShopMerchantCodeService(_WorkContext);
			// The merchant code is chosen by shop and the coupon order type. Its sign key,
			// terminal, merchant number and channel are stored on the order and sent in the JsPay
			// request.
			var merchantCodeInfo = merchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)OrderTypeNewEnum.支付领券订单);
			if (merchantCodeInfo.status != 1)
			{
				return new ToResultJson(0, "009901", merchantCodeInfo.msg);
			}
			orderInfo.SignKey = merchantCodeInfo.PaySignKey;
			orderInfo.TerminalId = merchantCodeInfo.PayTerminalID;
			orderInfo.MerchantNo = merchantCodeInfo.PayMerchantCode;
			orderInfo.ChannelType = merchantCodeInfo.PayChannelType;
			orderInfo.ShopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;
			//获取预支付订单
			Common.Pay.LuckJsPay luckJsPay = new Common.Pay.LuckJsPay();
			luckJsPay.app_id = _WorkContext.AuthorizerAppID;
			luckJsPay.open_id = inputDto.OpenID;
			// Converts yuan to cents. For example, 12.34 becomes "1234".
			luckJsPay.total_fee = long.Parse((inputDto.WXPayMoney * 100).ToString("F0")).ToString();
			luckJsPay.order_body = "微信支付优惠券购买";
			luckJsPay.attach = orderInfo.BuyerID;
			luckJsPay.pay_type = inputDto.PayType;
			luckJsPay.channel_type = orderInfo.ChannelType;
			luckJsPay.merchant_no = orderInfo.MerchantNo;
			luckJsPay.terminal_id = orderInfo.TerminalId;
			luckJsPay.terminal_trace = orderInfo.BuyerID;
			luckJsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
			luckJsPay.key = orderInfo.SignKey;
			luckJsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + orderInfo.BuyerID;
			luckJsPay.ShopID = _WorkContext.ShopID;
			luckJsPay.ShopName = _WorkContext.ShopName;
			luckJsPay.CompID = _WorkContext.CompID;
			luckJsPay.CompCode = _WorkContext.CompCode;
			luckJsPay.orgNo = string.Empty;
			// orgNo stays empty unless the agent account has a non-blank OrgNo for this channel.
			// The order stores the same value.
			if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
			{
				AgentOrgNoInfo agentModel = compService.FindAgentOrgNoInfo(_WorkContext.AgentAccount, luckJsPay.channel_type);
				if (agentModel != null && !string.IsNullOrWhiteSpace(agentModel.OrgNo))
				{
					luckJsPay.orgNo = agentModel.OrgNo;
				}
			}
			orderInfo.OrgNo = luckJsPay.orgNo;
			var result = CreateTodoOrder(orderInfo);
			var resultJson = new ToResultJson(0, "999999");
			if (result.status == 1)
			{
				var jsPayResult = Common.Pay.LuckPayUtility.JsPay(luckJsPay);
				// On return_code "01" only status and data change, so code stays "999999" from the
				// default. data carries the whole JsPay result.
				if (jsPayResult.return_code == "01")
				{
					resultJson.status = 1;
					resultJson.data = jsPayResult;
					orderInfo.OutTradeNo = jsPayResult.out_trade_no;
					UpdateOrderOutTradeNo(orderInfo);
				}
				else
				{
					// A failed revoke is only logged. An exception replaces the channel's message
					// with its own.
					try
					{
						resultJson.status = 0;
						resultJson.msg = jsPayResult.return_msg;
						//发起支付失败，删除临时订单
						ToResultJson revokeOrder = RevokeTodoOrder(orderInfo,
							string.Format("支付失败:{0}", jsPayResult.return_msg), 1);
						if (revokeOrder.status != 1)
						{
							LoggerHelper.Redis("WxReceiveCompVolumePayPublic--发起支付失败，删除临时订单失败:" + revokeOrder.msg);
						}
					}
					catch (Exception ex)
					{
						resultJson.status = 0;
						resultJson.msg = ex.Message;
						//发起支付失败，删除临时订单
						LoggerHelper.Error("WxReceiveCompVolumePayPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
					}
				}
			}
			else
			{
				// CreateTodoOrder's message is passed on, and the code stays "999999".
				resultJson.status = 0;
				resultJson.msg = result.msg;
			}
			return resultJson;
		}

		/// <summary>
		/// 储值卡小程序独立支付
		/// </summary>
		/// <param name="memId">用户ID</param>
		/// <param name="inputDto">支付方式设置</param>
		/// <param name="dataStr">支付设置数据</param>
		/// <returns></returns>
		public ToResultJson DepositMPIndependentPayPublic(string memId, DepositMPIndependentPayPublicOrderDto inputDto, string dataStr)
		{
			// This object is returned unchanged when the pay type is not enabled, giving status 0
			// with code "300011".
			ToResultJson postObj = new ToResultJson(0, "");
			var mSer = new MemCardService(_WorkContext);
			string buyerId = Guid.NewGuid().ToString("N");
			var compService = new CompService();
			Luck.Server.DTO.CompPaymentDto compPaymentDto = compService.GetCompPaymentInfo(_WorkContext.CompCode);
			if (string.IsNullOrWhiteSpace(inputDto.PayType))
			{
				inputDto.PayType = "010";
			}
			// Unlike the coupon path, CheckCompPaySetting is not called here, so only PayOnList is
			// consulted.
			var payList = new SysArgumentService(_WorkContext).PayOnList();
			if (!payList.Any(p => p.code == inputDto.PayType))
			{
				postObj.code = "300011";
				string payName = "";
				switch (inputDto.PayType)
				{
					case "010":
						payName = "微信";
						break;
					case "020":
						payName = "支付宝";
						break;
					case "200":
						payName = "数字人民币";
						break;
				}
				postObj.msg = "企业未启用" + payName + "支付功能";
				return postObj;
			}
			SysArgumentsDto sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();
			// The password is checked only for a member id other than the company id, with
			// security passwords enabled and a non-empty MemberPwd.
			if (memId != _WorkContext.CompID.ToString() && sysArgumentsDto.IsEnableSecurityPwd == 1)
			{
				MemCard member = _MemCardRepository.Single(p => p.Id == memId && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
				if (!string.IsNullOrEmpty(inputDto.Data.Order.MemberPwd) && Common.Utility.SecureHelper.MD5(inputDto.Data.Order.MemberPwd) != member.PassWord)
				{
					return new ToResultJson(0, "300045");
				}
			}

			// Source comes from the order data, not a fixed value, and the full input is stored as
			// OrderInfoJson.
			var orderInfo = new TodoOrder()
			{
				Id = IdWorker.Current.nextId(),
				CompID = _WorkContext.CompID,
				CompCode = _WorkContext.CompCode,
				MasterID = _WorkContext.UID,
				ShopID = _WorkContext.ShopID,
				OrderType = (int)OrderTypeNewEnum.储值卡订单,
				BuyerID = buyerId,
				State = (int)TodoOrderStateEnum.WaitConfirm,
				ErrorMsg = "",
				Amount = inputDto.PayMoney,
				Source = inputDto.Data.Order.Source,
				MemID = inputDto.MemID,
				CreateTime = DateTime.Now.ToLongValue(),
				OrderInfoJson = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto),
			};
			var merchantCodeService = new ShopMerchantCodeService(_WorkContext);
			var merchantCodeInfo = merchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)OrderTypeNewEnum.储值卡订单);
			if (merchantCodeInfo.status != 1)
			{
				return new ToResultJson(0, "009901", merchantCodeInfo.msg);
			}
			orderInfo.SignKey = merchantCodeInfo.PaySignKey;
			orderInfo.TerminalId = merchantCodeInfo.PayTerminalID;
			orderInfo.MerchantNo = merchantCodeInfo.PayMerchantCode;
			orderInfo.ChannelType = merchantCodeInfo.PayChannelType;
			orderInfo.ShopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;
			orderInfo.PayType = inputDto.PayType;
			orderInfo.Amount = inputDto.PayMoney;

			Common.Pay.LuckJsPay luckJsPay = new Common.Pay.LuckJsPay();
			luckJsPay.app_id = _WorkContext.AuthorizerAppID;
			luckJsPay.open_id = inputDto.OpenID;
			// Converts yuan to cents the same way: 50 becomes "5000".
			luckJsPay.total_fee = Int64.Parse((inputDto.PayMoney * 100).ToString("F0")).ToString();
			luckJsPay.order_body = "预约订单预付款支付";
			luckJsPay.attach = buyerId;
			luckJsPay.pay_type = inputDto.PayType;
			luckJsPay.channel_type = orderInfo.ChannelType;
			luckJsPay.merchant_no = orderInfo.MerchantNo;
			luckJsPay.terminal_id = orderInfo.TerminalId;
			luckJsPay.terminal_trace = buyerId;
			luckJsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
			luckJsPay.key = orderInfo.SignKey;
			luckJsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + buyerId;
			luckJsPay.ShopID = _WorkContext.ShopID;
			luckJsPay.ShopName = _WorkContext.ShopName;
			luckJsPay.CompID = _WorkContext.CompID;
			luckJsPay.CompCode = _WorkContext.CompCode;
			luckJsPay.orgNo = string.Empty;
			if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
			{
				AgentOrgNoInfo agentModel = compService.FindAgentOrgNoInfo(_WorkContext.AgentAccount, luckJsPay.channel_type);
				if (agentModel != null && !string.IsNullOrWhiteSpace(agentModel.OrgNo))
				{
					luckJsPay.orgNo = agentModel.OrgNo;
				}
			}
			orderInfo.OrgNo = luckJsPay.orgNo;

			ToResultJson resultObj = CreateTodoOrder(orderInfo);
			postObj = new ToResultJson(0, "999999");
			// Tells the shunt statistics whether the attempt counts as successful. It stays true
			// for result codes other than "01", "02" and "03", even though status stays 0 for
			// those.
			bool isHaveCommand = true;
			if (resultObj.status == 1)
			{
				try
				{
					var returnInfo = Common.Pay.LuckPayUtility.JsPay(luckJsPay);
					LoggerHelper.Redis("DepositMpSelfPayByPublic--returnInfo:" + Newtonsoft.Json.JsonConvert.SerializeObject(returnInfo));
					if (returnInfo.return_code == "01")
					{
						// result_code "02" is a definite failure and revokes the order.
						if (returnInfo.result_code == "02")
						{
							isHaveCommand = false;
							postObj.status = 0;
							postObj.msg = returnInfo.return_msg;
							//发起支付失败，删除临时订单
							ToResultJson revokeOrder = RevokeTodoOrder(orderInfo,
								string.Format("支付失败:{0}", returnInfo.return_msg), 1);
							if (revokeOrder.status != 1)
							{
								LoggerHelper.Redis("OrderBusinessService->DepositMPIndependentPayPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeOrder.msg);
							}
						}
						else
						{
							// Only "01" and "03" set status 1 and store out_trade_no. Any other
							// result_code leaves status 0 with the channel's message, and the
							// order is neither revoked nor updated.
							if (returnInfo.result_code == "01" ||
								returnInfo.result_code == "03")
							{
								postObj.status = 1;
								postObj.data = returnInfo;
								isHaveCommand = true;
							}
							else
							{
								postObj.msg = returnInfo.return_msg;
							}
							if (postObj.status == 1)
							{
								orderInfo.OutTradeNo = returnInfo.out_trade_no;
								UpdateOrderOutTradeNo(orderInfo);
							}
						}
					}
					else
					{
						isHaveCommand = false;
						try
						{
							postObj.status = 0;
							postObj.msg = returnInfo.return_msg;
							//发起支付失败，删除临时订单
							ToResultJson revokeOrder = RevokeTodoOrder(orderInfo,
								string.Format("支付失败:{0}", returnInfo.return_msg), 1);
							if (revokeOrder.status != 1)
							{
								LoggerHelper.Redis("OrderBusinessService->DepositMPIndependentPayPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeOrder.msg);
							}
						}
						catch (Exception ex)
						{
							postObj.status = 0;
							postObj.msg = ex.Message;
							//发起支付失败，删除临时订单
							LoggerHelper.Error("OrderBusinessService->DepositMPIndependentPayPublic->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + ex.Message, ex);
						}
					}

				}
				catch (Exception ex)
				{
					isHaveCommand = false;
					LoggerHelper.Error("OrderBusinessService->DepositMPIndependentPayPublic:" + ex.Message, ex);
					postObj.status = 0;
					postObj.msg = ex.Message;
				}
				// Recorded under MerchantCodeTypeEnum.储值充值 rather than the order type. It runs
				// whether or not the prepay succeeded, but only once the order was written.
				merchantCodeService.RecordMerchantCodeShuntNumNew(merchantCodeInfo, (int)MerchantCodeTypeEnum.储值充值, isHaveCommand);
			}
			else
			{
				// These three CreateTodoOrder codes are passed through. Any other failure keeps
				// "999999".
				if (resultObj.code == "300067" || resultObj.code == "300070" || resultObj.code == "300145")
				{
					postObj.code = resultObj.code;
				}
				postObj.status = 0;
				postObj.msg = resultObj.msg;
			}
			return postObj;
		}
	}
}

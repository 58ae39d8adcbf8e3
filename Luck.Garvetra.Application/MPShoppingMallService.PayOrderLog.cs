/*
 * Works out shipping charges for a mini-program mall order, starts mini-program payments with the
 * pay channel and records them, checks a member's password and lists shop addresses. GetFreight
 * loads the order, its detail lines, the delivery address and the shelved goods. It prices
 * template-based goods by matching the address's area codes against each rule's service areas,
 * then adds fixed freight on top. Both payment methods first look up the shop's merchant code,
 * then resolve the member and build a LuckJsPay request keyed by a fresh GUID bill code, which
 * ties the notify URL to the logs. They call LuckPayUtility.MiniPay, write a PrePaymentLog on
 * success, and report the channel outcome back to ShopMerchantCodeService. SavePayOrderLogTemp
 * also keeps an OrderTemp row: it saves the row before the channel call, updates it on success and
 * deletes it on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Common.Utility;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Common.Pay;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Newtonsoft.Json;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Omu.ValueInjecter;
using Luck.Server.DTO;
using Luck.Garvetra.NPOI;
using System.Drawing.Imaging;

namespace Luck.Garvetra.Application
{
    public partial class MPShoppingMallService : BusinessService
    {
        /// <summary>
        /// On success, data holds the total freight as a decimal: template freight summed over
        /// every matched rule, plus the FixedFreight of each fixed-freight good.
        /// </summary>
        public ToResultJson GetFreight(string openId, string consigneeID, string orderId)
        {
            ToResultJson toResult = new ToResultJson();
            // The order must belong to the current company and the given openId, and its IsResting
            // must be NO; otherwise the request fails with 009905.
            OrderLog orderLogModel = _OrderLogRepository.Single(p => p.Id == orderId && p.CompID == _WorkContext.CompID && p.OpenID == openId && p.IsResting == (int)EmYes.NO);
            if (orderLogModel == null || string.IsNullOrWhiteSpace(orderLogModel.Id))
                return new ToResultJson(0, "009905", "订单信息不存在");

            var orderDetailList = _OrderDetailRepository.Get(p => p.OrderID == orderLogModel.Id && p.CompID == _WorkContext.CompID);
            if (orderDetailList == null || !orderDetailList.Any())
                return new ToResultJson(0, "009905", "订单商品信息不存在");

            MPConsigneeAddressService consigneeAddressService = new MPConsigneeAddressService(_WorkContext);
            var consigneeModel = consigneeAddressService.GetMPConsigneeAddressInfo(consigneeID);
            if (consigneeModel == null || string.IsNullOrWhiteSpace(consigneeModel.Id))
                return new ToResultJson(0, "009905", "收货地址信息不存在");

            if (string.IsNullOrWhiteSpace(consigneeModel.AreaCode))
                return new ToResultJson(0, "009905", "收货地址区域编码信息不存在");

            // The address's AreaCode is split on commas, so a service area matches when any one of
            // those codes equals one of its city ids.
            var arrAreaCode = consigneeModel.AreaCode.Split(',').ToArray();
            var orderGoodsIds = orderDetailList.Select(p => p.GoodsID).ToArray();
            // Goods are matched to shelf records by GoodsID within the company; ordered goods with
            // no shelf record add no freight.
            var shelvesGoodsList = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && orderGoodsIds.Contains(p.GoodsID));
            if (shelvesGoodsList == null || !shelvesGoodsList.Any())
                return new ToResultJson(0, "009905", "商品已下架");

            // Goods whose FreightTemplate is 2 and that carry a template id are priced through
            // rule templates. Goods whose FreightTemplate is 1 are charged their FixedFreight,
            // added later at the sum step.
            var ftIds = shelvesGoodsList.Where(p => !string.IsNullOrWhiteSpace(p.FreightTemplateID) && p.FreightTemplate == 2).Select(p => p.FreightTemplateID).ToArray();
            var freightList = _MPFreightRulesTemplateRepository.Get(p => ftIds.Contains(p.Id));
            var price = shelvesGoodsList.Where(p => p.FreightTemplate == 1).OrderByDescending(r => r.FixedFreight);
            decimal result = 0;
            decimal fix_price = 0;

            // Every loaded template must be undeleted, have a service area and match the address.
            // A single failure rejects the whole request instead of skipping that template.
            if (freightList != null && freightList.Any())
            {
                foreach (var freightItem in freightList)
                {
                    if (freightItem.IsDelete == (int)EmYes.YES)
                        return new ToResultJson(0, "009905", "此地区不支持快递");

                    if (string.IsNullOrWhiteSpace(freightItem.ServiceArea))
                        return new ToResultJson(0, "009905", "很抱歉，商品未设置配送地区，请联系商家");

                    // ServiceArea is JSON in which City and freight are parallel lists: the city
                    // list at index i is priced by freight[i].
                    var serviceArea = JsonConvert.DeserializeObject<MPFreightRulesServiceAreaDto>(freightItem.ServiceArea);
                    bool isAreaMatched = false;
                    // The loop stops at the first area index whose cities contain one of the
                    // address codes, so earlier areas win when several match.
                    for (int i = 0; i < serviceArea.City.Count(); i++)
                    {
                        var cityInfo = serviceArea.City[i].Where(p => arrAreaCode.Contains(p.id));
                        if (cityInfo != null && cityInfo.Any())
                        {
                            // The quantity counts every order line whose goods use this template,
                            // so two goods sharing one template are priced together as one block.
                            var goodsIds = shelvesGoodsList.Where(p => p.FreightTemplateID == freightItem.Id).Select(p => p.GoodsID);
                            var numTotal = orderDetailList.Where(p => goodsIds.Contains(p.GoodsID)).Sum(p => p.Number);
                            var info = serviceArea.freight[i];
                            // A total within FirstNumber pays FirstPrice only, however small the
                            // quantity.
                            if (info.FirstNumber >= numTotal)
                            {
                                result += info.FirstPrice;
                            }
                            else
                            {
                                result += info.FirstPrice;
                                // Example: FirstNumber 1, FirstPrice 10, total 5, ExtensionNumber
                                // 2, ExtensionPrice 5. The extra 4 becomes 2 extension steps, so
                                // the freight is 10 + 2×5 = 20.
                                var num = numTotal - info.FirstNumber;
                                // numTotal is reused as the step count. It stays 0 when
                                // ExtensionNumber is 0, so no extension charge is added in that
                                // case.
                                numTotal = 0;
                                if (info.ExtensionNumber > 0 && num > 0)
                                    numTotal = Math.Ceiling(num / info.ExtensionNumber);
                                if (numTotal > 0 && info.ExtensionPrice > 0)
                                    result += (numTotal * info.ExtensionPrice);
                            }
                            isAreaMatched = true;
                            break;
                        }
                    }
                    // A template whose service areas hold none of the address codes means the
                    // address cannot be delivered to.
                    if (!isAreaMatched)
                        return new ToResultJson(0, "009905", "此地区不支持快递");
                }
            }
            else
            {
                // When no template was loaded, the order is rejected unless at least one good uses
                // fixed freight.
                if (price == null || !price.Any())
                    return new ToResultJson(0, "009905", "很抱歉，商品未设置配送地区，请联系商家");
            }

            if (price != null && price.Any())
            {
                // Fixed freight is summed per shelf record, not per ordered quantity: two goods
                // with 8 and 5 add 13.
                decimal fixfreight = price.Sum(p => p.FixedFreight);
                fix_price += fixfreight;
            }
            result = result + fix_price;

            toResult.status = 1;
            toResult.msg = "操作成功";
            toResult.code = "000000";
            toResult.data = result;
            return toResult;
        }

        /// <summary>
        /// 保存支付订单日志
        /// </summary>
        /// <param name="money"></param>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <param name="payDetail"></param>
        /// <returns></returns>
        public ToResultJson SavePayOrderLog(string money, string openId, string appId, string payDetail)
        {
            // The result starts at status 0; only the channel-success branch turns it into a
            // success response.
            ToResultJson json = new ToResultJson(0, string.Empty);
            // The 32-character GUID bill code is used as attach, terminal_trace, the notify URL's
            // BillCode and the pre-payment log's BillCode. This links the channel callback back to
            // the log.
            string billCode = System.Guid.NewGuid().ToString("N");
            var compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            string paySignKey = string.Empty;
            string payTermId = string.Empty;
            string payMerchantCode = string.Empty;
            string payChannelType = string.Empty;
            string merChantId = string.Empty;
            ShopMerchantCodeService shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);

            //获取支付商户信息
            ShopMerchantCodePayOutDto outDto = shopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)EmPayMerchantCodeType.ShopMallPay);
            // When no merchant code is found, the method returns with its message before any
            // member lookup or channel call, and no usage record is written.
            if (outDto.status != 1)
            {
                return new ToResultJson(0, "009901", outDto.msg);
            }
            paySignKey = outDto.PaySignKey;
            payTermId = outDto.PayTerminalID;
            payMerchantCode = outDto.PayMerchantCode;
            payChannelType = outDto.PayChannelType;
            merChantId = outDto.ShopMerchantCodeID;

            string memId = string.Empty;
            string cardId = string.Empty;
            WeChatMemCardDto memberDto = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);
            //匿名会员
            if (memberDto == null)
            {
                // When no member exists for this openId and appId, the company's undeleted card
                // "0000" record supplies the member id and card number.
                var anonMemInfo = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == (int)EmIsDelete.Normal && p.CompID == _WorkContext.CompID, false);
                memId = anonMemInfo.Id;
                cardId = anonMemInfo.CardID;
            }
            else
            {
                // A PassDate of 0 skips the expiry check. Otherwise a date earlier than the
                // current ToShortValue rejects the payment with 300137.
                if (memberDto.PassDate != 0 && memberDto.PassDate < DateTime.Now.ToShortValue())
                {
                    json.code = "300137";
                    json.msg = "会员已过期";
                    return json;
                }
                memId = memberDto.Id;
                cardId = memberDto.CardID;
            }

            LuckJsPay luckJsPay = new LuckJsPay();
            luckJsPay.app_id = appId;
            luckJsPay.open_id = openId;
            // The amount is sent in cents as a whole number: "12.34" becomes 1234.00, which is
            // formatted as "1234". A money string that is not numeric makes decimal.Parse throw.
            luckJsPay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();
            luckJsPay.order_body = "小程序商品消费支付，会员卡号：" + cardId;
            luckJsPay.attach = billCode;

            luckJsPay.pay_type = "010";
            luckJsPay.channel_type = payChannelType;
            luckJsPay.merchant_no = payMerchantCode;
            luckJsPay.terminal_id = payTermId;
            luckJsPay.terminal_trace = billCode;
            luckJsPay.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            luckJsPay.key = paySignKey;

            // The notify URL carries CompCode and the bill code, so the callback can identify both
            // the company and this payment.
            luckJsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + billCode;
            luckJsPay.ShopID = _WorkContext.ShopID;
            luckJsPay.ShopName = _WorkContext.ShopName;
            luckJsPay.CompID = _WorkContext.CompID;
            luckJsPay.CompCode = _WorkContext.CompCode;
            #region 代理商 取代理商
            // orgNo stays empty unless the agent account has an OrgNo registered for this channel
            // type.
            luckJsPay.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                //查询代理商合作机构号
                var reqInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, luckJsPay.channel_type);
                if (reqInfo != null && !string.IsNullOrWhiteSpace(reqInfo.OrgNo))
                {
                    luckJsPay.orgNo = reqInfo.OrgNo;
                }
            }
            #endregion
            bool isflagSucc = true;
            // Only return_code "01" is handled as success. The whole channel result is returned as
            // data for the client to use.
            LuckJsPayResult result = LuckPayUtility.MiniPay(luckJsPay);
            if (result.return_code == "01")
            {
                isflagSucc = true;
                json.status = 1;
                json.code = "000000";
                json.data = result;

                // The pre-payment log stores the channel's out_trade_no together with the bill
                // code, member, amount string and caller-supplied detail, with the MallOrder bill
                // type.
                PrePaymentLog prePaymentLog = new PrePaymentLog();
                prePaymentLog.CompID = _WorkContext.CompID;
                prePaymentLog.OutTradeNo = result.out_trade_no;
                prePaymentLog.BillCode = billCode;
                prePaymentLog.MemID = memId;
                prePaymentLog.OpenID = openId;
                prePaymentLog.PayMoney = money;
                prePaymentLog.Detail = payDetail;
                prePaymentLog.BillType = (int)EmPrePayBillType.MallOrder;

                var flag = new CompService().SetPrePaymentLog(prePaymentLog);
            }
            else
            {
                // On failure, the channel's return_msg is passed through as the response message.
                isflagSucc = false;
                json.status = 0;
                json.code = "999999";
                json.msg = result.return_msg;
            }

            // The merchant-code usage is recorded after both outcomes, with isflagSucc telling
            // ShopMerchantCodeService whether the channel accepted the request.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(outDto, (int)EmPayMerchantCodeType.ShopMallPay, isflagSucc);
            return json;
        }

        /// <summary>
        /// 保存支付订单日志 - 临时
        /// </summary>
        /// <param name="money"></param>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <param name="payDetail"></param>
        /// <param name="OrderBillCode">订单编码，只做关联</param>
        /// <returns></returns>
        public ToResultJson SavePayOrderLogTemp(string money, string openId, string appId, string payDetail, string OrderBillCode)
        {
            // This follows SavePayOrderLog, with three differences: it has no member expiry check,
            // it saves an OrderTemp before contacting the channel, and it checks the payment-log
            // amount after the channel accepts.
            ToResultJson json = new ToResultJson(0, string.Empty);
            string billCode = System.Guid.NewGuid().ToString("N");
            var compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            string paySignKey = string.Empty;
            string payTermId = string.Empty;
            string payMerchantCode = string.Empty;
            string payChannelType = string.Empty;
            string merChantId = string.Empty;
            ShopMerchantCodeService shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);

            //获取支付商户信息
            ShopMerchantCodePayOutDto outDto = shopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)EmPayMerchantCodeType.ShopMallPay);
            if (outDto.status != 1)
            {
                return new ToResultJson(0, "009901", outDto.msg);
            }
            paySignKey = outDto.PaySignKey;
            payTermId = outDto.PayTerminalID;
            payMerchantCode = outDto.PayMerchantCode;
            payChannelType = outDto.PayChannelType;
            merChantId = outDto.ShopMerchantCodeID;

            string memId = string.Empty;
            string cardId = string.Empty;
            WeChatMemCardDto memberDto = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);
            //匿名会员
            if (memberDto == null)
            {
                var anonMemInfo = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == (int)EmIsDelete.Normal && p.CompID == _WorkContext.CompID, false);
                memId = anonMemInfo.Id;
                cardId = anonMemInfo.CardID;
            }
            else
            {
                // Unlike SavePayOrderLog, an expired PassDate does not stop payment here.
                memId = memberDto.Id;
                cardId = memberDto.CardID;
            }

            LuckJsPay luckJsPay = new LuckJsPay();
            luckJsPay.app_id = appId;
            luckJsPay.open_id = openId;
            luckJsPay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();
            luckJsPay.order_body = "小程序商品消费支付，会员卡号：" + cardId;
            luckJsPay.attach = billCode;

            luckJsPay.pay_type = "010";
            luckJsPay.channel_type = payChannelType;
            luckJsPay.merchant_no = payMerchantCode;
            luckJsPay.terminal_id = payTermId;
            luckJsPay.terminal_trace = billCode;
            luckJsPay.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            luckJsPay.key = paySignKey;

            luckJsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + billCode;
            luckJsPay.ShopID = _WorkContext.ShopID;
            luckJsPay.ShopName = _WorkContext.ShopName;
            luckJsPay.CompID = _WorkContext.CompID;
            luckJsPay.CompCode = _WorkContext.CompCode;

            #region 保存下单订单 - 临时
            // The temp order copies the signing key, terminal, merchant, channel type and trace
            // from the request. Its BillCode is the caller's OrderBillCode rather than the GUID,
            // and its ShopID is MShopID.
            OrderTemp orderTempEntity = new Garvetra.Domain.Entities.OrderTemp()
            {
                Key = luckJsPay.key,
                Terminalid = luckJsPay.terminal_id,
                MerchantNo = luckJsPay.merchant_no,
                ChannelType = luckJsPay.channel_type,
                TerminalTrace = luckJsPay.terminal_trace,
                BillCode = OrderBillCode,
                ShopID = _WorkContext.MShopID,
                MasterID = _WorkContext.UID,
                ShopMerchantCodeID = merChantId
            };

            // The initializer sets no Money or Id, so the amount check and the delete below read
            // the values the entity holds after SaveOrderTemp. A failed save is returned as is,
            // before the channel call.
            var createModelRet = SaveOrderTemp(orderTempEntity, (int)EmPayMerchantCodeType.ShopMallPay, payDetail, (int)EmPayBillType.ShopMallPayTemp, true);
            if (createModelRet.status != 1)
                return createModelRet;
            #endregion

            // orgNo is resolved after the temp order is saved, so it is not copied into OrderTemp.
            luckJsPay.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                //查询代理商合作机构号
                var reqInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, luckJsPay.channel_type);
                if (reqInfo != null && !string.IsNullOrWhiteSpace(reqInfo.OrgNo))
                {
                    luckJsPay.orgNo = reqInfo.OrgNo;
                }
            }
            bool isflagSucc = true;
            LuckJsPayResult result = LuckPayUtility.MiniPay(luckJsPay);
            if (result.return_code == "01")
            {
                #region 发起支付判断流水金额是否与发起支付金额一致
                // Backslashes and single quotes are doubled because the trade number is placed
                // inside a quoted SQL literal.
                string flowNo = (result.out_trade_no ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
                // Ammount is read as cents: "1234" becomes 12.34, which is compared with the temp
                // order's Money. When no log row exists, the check is skipped.
                var logModel = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<QuickPayLog>($"select * from tbl_quickpaylog where FlowNo='{flowNo}'");
                if (logModel != null && (decimal.Parse(logModel.Ammount) / 100) != orderTempEntity.Money)
                {
                    // A mismatch returns 300916 at once. In that case no pre-payment log or
                    // temp-order update is written, no usage record is made, and the temp order is
                    // kept.
                    LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{result.out_trade_no};");
                    return new ToResultJson(0, "300916");
                }
                #endregion

                isflagSucc = true;
                json.status = 1;
                json.code = "000000";
                json.data = result;

                PrePaymentLog prePaymentLog = new PrePaymentLog();
                prePaymentLog.CompID = _WorkContext.CompID;
                prePaymentLog.OutTradeNo = result.out_trade_no;
                prePaymentLog.BillCode = billCode;
                prePaymentLog.MemID = memId;
                prePaymentLog.OpenID = openId;
                prePaymentLog.PayMoney = money;
                prePaymentLog.Detail = payDetail;
                prePaymentLog.BillType = (int)EmPrePayBillType.MallOrder;

                var flag = new CompService().SetPrePaymentLog(prePaymentLog);

                #region 记录支付通道流水号
                // The channel trade number and pay type are written back so the temp order can
                // later be matched to the channel's records.
                orderTempEntity.OutTradeNo = prePaymentLog.OutTradeNo;
                orderTempEntity.PayType = result.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(orderTempEntity);
                #endregion
            }
            else
            {
                #region 临时订单
                isflagSucc = false;
                json.status = 0;
                json.code = "999999";
                json.msg = result.return_msg;

                try
                {
                    // A failed channel call removes the temp order. A failed or throwing delete is
                    // only logged, and the response still carries the channel's message.
                    var delTemp = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTempEntity.Id);
                    if (delTemp.status != (int)EmResultStatus.Successful)
                    {
                        LoggerHelper.Redis("SavePayOrderLogTemp--发起支付失败，删除临时订单失败:" + delTemp.msg);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("SavePayOrderLogTemp--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
                #endregion
            }

            //商户使用日志
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(outDto, (int)EmPayMerchantCodeType.ShopMallPay, isflagSucc);
            return json;
        }

        /// <summary>
        /// 检查会员小程序登录密码
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <param name="mempwd"></param>
        /// <returns></returns>
        public ToResultJson CheckMemberPwd(string openId, string appId, string mempwd)
        {
            // The member is found by openId and appId. The stored PassWord must equal
            // SecureHelper.MD5 of the supplied password exactly, since string.Equals is
            // case-sensitive.
            var memInfo = new WxMemberService(_WorkContext).GetMPMemCardInfo(openId, appId);
            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
                return new ToResultJson(0, "009905", "会员信息不存在");
            if (!memInfo.PassWord.Equals(SecureHelper.MD5(mempwd)))
                return new ToResultJson(0, "990010", "密码错误");

            return new ToResultJson(1, "000000", "密码正确");
        }

        /// <summary>
        /// 获取门店
        /// </summary>
        /// <returns></returns>
        public List<ShopAddressDto> GetShopAddressPage(string shopId)
        {
            // An empty or blank shopId lists every shop of the company; otherwise only the shop
            // with that id is returned.
            Expression<Func<ShopInfo, bool>> whereCondition;
            if (string.IsNullOrWhiteSpace(shopId))
                whereCondition = p => p.CompID == _WorkContext.CompID;
            else
                whereCondition = p => p.CompID == _WorkContext.CompID && p.Id == shopId;
            var shopList = _ShopRepository.Get(whereCondition);
            if (shopList == null || !shopList.Any())
                return new List<ShopAddressDto>();

            // Shops are returned newest CreateTime first. When nothing matches, an empty list is
            // returned, never null.
            return shopList.OrderByDescending(p => p.CreateTime).Select(p => new ShopAddressDto
            {
                Id = p.Id,
                ShopName = p.ShopName,
                ShopProvince = p.ShopProvince,
                ShopCity = p.ShopCity,
                ShopArea = p.ShopArea,
                Address = p.Address,
                Lng = p.Lng,
                Lat = p.Lat,
                LinkMan = p.LinkMan,
                LinkMobile = p.LinkMobile
            }).ToList();
        }
    }
}

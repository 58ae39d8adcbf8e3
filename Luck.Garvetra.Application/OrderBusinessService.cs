using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO.Report;
using Omu.ValueInjecter;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Luck.Common.Utility;
using System.Transactions;
using Luck.Common.Redis;
using Luck.Garvetra.SMS;
using Luck.Common.Pay;
using Luck.Server.Domain;
using Luck.Server.Application;
using Luck.Garvetra.DTO.WeChat;
using Newtonsoft.Json;
using Luck.Utils.Printer;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Couponsync;
using Luck.TuyaIoT;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService : BusinessService
    {
        /// <summary>
        /// 取消未支付的订单
        /// </summary>
        public ToResultJson RevokeTodoOrder(string out_trade_no, string errmsg = "")
        {
            // The result stays a success when no order matches the trade number.
            ToResultJson result = new ToResultJson(1, "000000");
            

            // GetTodoOrder resolves the pending order from the external trade number; a null
            // result skips the whole cancel.
            TodoOrder order = GetTodoOrder(out_trade_no);
            // The caller's errmsg is appended after the fixed cancel prefix, so an empty errmsg
            // still stores the prefix alone as the order's ErrorMsg.
            if (order != null)
            {
                // Orders cancelled through the trade number are always treated as a third-party
                // payment failure, so this path never reverses frozen items.
                result = RevokeTodoOrder(order, "取消支付；" + errmsg, 3);
            }

            // With flag 3 the main overload never replaces its default result, so this returns
            // success whether or not an order was found.
            return result;
        }

        /// <summary>
        /// 取消未支付的订单
        /// </summary>
        public ToResultJson RevokeTodoOrder(TodoOrder order ,string errorMsg,int flag = 1)
        {
            // Only the reversal branches (flags 1 and 2) can replace this default. Flag 3 and any
            // other flag value return success even when the conditional update changed no row.
            ToResultJson result = new ToResultJson(1, "000000");

            // Flag 3 records THREEFAIL; every other flag value records CANCELED, with the same
            // message either way.
            if(flag == 3)//三方支付失败
            {
                order.State = (int)Enums.EnumTodoOrderState.THREEFAIL;
                order.ErrorMsg = errorMsg;
            }
            else
            {
                order.State = (int)Enums.EnumTodoOrderState.CANCELED;
                order.ErrorMsg = errorMsg;
            }
            // The State in (0,6) guard makes the update conditional, so a second call or a
            // concurrent cancel affects no rows and returns false; everything after keys off that
            // result.
            string sql = string.Format("update {0} set State=@State,RevokeTime=@RevokeTime,ErrorMsg=@ErrorMsg where Id=@Id and State in (0,6)", OnlinePayTodoOrder);
            // RevokeTime is the current time as produced by ToLongValue. State and ErrorMsg come
            // from the order object just changed above, so the in-memory order carries the new
            // state even if the row was not updated.
            bool revoke_todoOrder_flag = _TodoOrderDapperWriteHelper.Instance.Update(sql, new { Id = order.Id, State = order.State, RevokeTime = System.DateTime.Now.ToLongValue(), ErrorMsg = order.ErrorMsg }) > 0;
            // A failed update is only logged; the method goes on, and flag 2 and flag 3 still run
            // their branches below.
            if (!revoke_todoOrder_flag)
            {
                LoggerHelper.Info(String.Format("OrderBusinessService->RevokeTodoOrder1语句执行失败：{0}", sql));
            }
            // Flag 1 notifies and reverses the frozen items only when this call changed the row,
            // so a repeated cancel does not reverse twice.
            if (flag == 1 && revoke_todoOrder_flag)
            {
                //推送订单取消的通知
                RevokePushOrderNotice(order);
                // The notice data is built before the reversal. If the reversal fails, its error
                // result is returned and the row stays in CANCELED.
                result = RevokeFreezeOrder(order);
                if (result.status != 1)
                {
                    LoggerHelper.Info("OrderBusinessService->RefundFreezeOrder1执行失败");
                    return result;
                }
                
            }
            else if (flag == 2)
            {
                // Flag 2 reverses frozen items without building notice data and without needing
                // the row update to have succeeded. RevokeFreezeOrder's check of the freeze log
                // keeps a repeated call from reversing twice.
                result = RevokeFreezeOrder(order);
                if (result.status != 1)
                {
                    LoggerHelper.Info("OrderBusinessService->RefundFreezeOrder1执行失败");
                    return result;
                }
            }
            else if(flag == 3)
            {
                //推送订单取消的通知
                RevokePushOrderNotice(order);
            }

            // Holds the successful reversal result for flags 1 and 2. It holds the default success
            // for flag 3, for other flags, and for flag 1 when the row was already out of states 0
            // and 6.
            return result;
        }

        /// <summary>
        /// 推送撤销订单通知
        /// </summary>
        /// <param name="order"></param>
        private void RevokePushOrderNotice(TodoOrder order)
        {
            // Notice data is assembled per order type. Only oil orders and mini-program
            // independent payments fill it; any other order type passes through the switch without
            // a matching case.
            PushWxOrderNoticeDto push = new PushWxOrderNoticeDto();
            MemCard memCard = new MemCard();

            switch (order.OrderType)
            {
                case (int)(Enums.EnumOrderType.OILSORDER):
                    push = new PushWxOrderNoticeDto();
                    List<String> priceInfo = new List<string>();
                    //需要打印的凭证
                    List<FTDPushVoiceDto> pushVList = new List<FTDPushVoiceDto>();
                    // Source 1 orders hold an OilsOrderDto; every other source holds a
                    // SelfOilsOrderDto with the order under PayDetail.
                    if (order.Source == 1)
                    {
                        // Source 1 JSON keeps the member id under Order and the goods lines under
                        // Details.
                        OilsOrderDto oilData = JsonConvert.DeserializeObject<OilsOrderDto>(order.OrderInfoJson);
                        MemCard memInfo = new MemCardService(_WorkContext).GetByID(oilData.Order.MemID);
                        if (oilData.Details != null)
                        {
                            string orderDetail = string.Empty;
                            foreach (OilsOrderDetailInputDto detail in oilData.Details)
                            {
                                // Each detail adds "【goods name】,【gun number】" in sequence, e.g.
                                // two lines give "【A】,【1】【B】,【2】".
                                orderDetail += "【" + detail.GoodsName + "】,【" + detail.OilGunNum + "】";
                            }
                            // GoodsInfo stays unset when Details is null. An empty Details list
                            // sets it to an empty string.
                            push.GoodsInfo = orderDetail;
                        }
                    }
                    else
                    {
                        SelfOilsOrderDto oilData = JsonConvert.DeserializeObject<SelfOilsOrderDto>(order.OrderInfoJson);
                        // Voice broadcast data needs both a self-pay id in PayDetail and a
                        // broadcast device on that self-pay record. Each is looked up within the
                        // current company.
                        if (oilData.PayDetail != null && !string.IsNullOrWhiteSpace(oilData.PayDetail.SelfpayId))
                        {
                            SelfPay selfPayInfo = _SelfPayRepository.Single(s => s.CompID == _WorkContext.CompID && s.Id == oilData.PayDetail.SelfpayId);
                            if (selfPayInfo != null && !string.IsNullOrWhiteSpace(selfPayInfo.BroadcastEquipmentID))
                            {
                                // The device is matched by CompID and the self-pay record's
                                // BroadcastEquipmentID; no match adds no voice entry.
                                RestaurantEquipment restaurantEquipment = _RestaurantEquipmentRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == selfPayInfo.BroadcastEquipmentID).FirstOrDefault();
                                if (restaurantEquipment != null)
                                {
                                    // Money is the sum of PayAmount over all PayDetail payments.
                                    // For example, payments of 30 and 20 give 50, and an empty
                                    // Payments list gives 0.
                                    pushVList.Add(new FTDPushVoiceDto()
                                    {
                                        Brand = restaurantEquipment.Brand,
                                        Money = oilData.PayDetail.Payments.Sum(s => s.PayAmount),
                                        SN = restaurantEquipment.Number,
                                        VoiceType = restaurantEquipment.VoiceType
                                    });
                                }
                            }
                        }
                        // This reads PayDetail.Order even though PayDetail was only null-checked
                        // in the guarded blocks, so a missing PayDetail fails here.
                        MemCard memInfo = new MemCardService(_WorkContext).GetByID(oilData.PayDetail.Order.MemID);

                        // PayDetail is checked again before Details, and MasterId is taken only
                        // when Details is present as well.
                        if (oilData.PayDetail != null && oilData.PayDetail.Details != null)
                        {
                            string orderDetail = string.Empty;
                            foreach (OilsOrderDetailInputDto detail in oilData.PayDetail.Details)
                            {
                                orderDetail += "【" + detail.GoodsName + "】,【" + detail.OilGunNum + "】";
                            }
                            push.GoodsInfo = orderDetail;
                            push.MasterId = oilData.PayDetail.Masterid;
                        }

                    }


                    // PayMoney defaults to "0" and is replaced by the order total only when the
                    // JSON has PayDetail.Order.
                    push.PayMoney = "0";
                    if (order != null && !string.IsNullOrWhiteSpace(order.OrderInfoJson))
                    {
                        // The JSON is read again as SelfOilsOrderDto whatever the source, so a
                        // source 1 order usually keeps PayMoney at "0".
                        SelfOilsOrderDto payInfo = JsonConvert.DeserializeObject<SelfOilsOrderDto>(order.OrderInfoJson);
                        if (payInfo != null)
                        {
                            if (payInfo.PayDetail != null && payInfo.PayDetail.Order != null)
                            {
                                push.PayMoney = payInfo.PayDetail.Order.TotalMoney.ToString();
                            }
                        }
                    }
                    // CreateTime is the moment the notice is built, not the order's own creation
                    // time.
                    push.CreateTime = System.DateTime.Now;
                    push.OrderType = 1;
                    // Both order types handled here use the same template key.
                    push.TemplateKey = "ZFQXTX";
                    SelfPaySettingService service = new SelfPaySettingService(_WorkContext);
                    service.GetModel();
                    break;
                case (int)(Enums.EnumOrderType.MPINDEPENDENTPAY):
                    // The independent-payment JSON has its own public order DTO. The member id
                    // comes from its top-level MemID, not from an Order object as in the oil
                    // branch.
                    MPIndependentPayPublicOrderDto MPIndependentPayData = JsonConvert.DeserializeObject<MPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                    List<String> priceInfo2 = new List<string>();
                    //需要打印的凭证
                    List<FTDPushVoiceDto> pushVList2 = new List<FTDPushVoiceDto>();
                    // Same broadcast-device lookup as the oil branch, run against this order's
                    // PayDetail.
                    if (MPIndependentPayData.PayDetail != null && !string.IsNullOrWhiteSpace(MPIndependentPayData.PayDetail.SelfpayId))
                    {
                        SelfPay selfPayInfo = _SelfPayRepository.Single(s => s.CompID == _WorkContext.CompID && s.Id == MPIndependentPayData.PayDetail.SelfpayId);
                        if (selfPayInfo != null && !string.IsNullOrWhiteSpace(selfPayInfo.BroadcastEquipmentID))
                        {
                            RestaurantEquipment restaurantEquipment = _RestaurantEquipmentRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == selfPayInfo.BroadcastEquipmentID).FirstOrDefault();
                            if (restaurantEquipment != null)
                            {
                                pushVList2.Add(new FTDPushVoiceDto()
                                {
                                    Brand = restaurantEquipment.Brand,
                                    Money = MPIndependentPayData.PayDetail.Payments.Sum(s => s.PayAmount),
                                    SN = restaurantEquipment.Number,
                                    VoiceType = restaurantEquipment.VoiceType
                                });
                            }
                        }
                    }
                    MemCard memInfo2 = new MemCardService(_WorkContext).GetByID(MPIndependentPayData.MemID);

                    push.CreateTime = System.DateTime.Now;

                    // Mini-program independent payments mark the notice with OrderType 0, oil
                    // orders with 1.
                    push.OrderType = 0;

                    // MasterId is taken only when PayDetail exists. GoodsInfo is never set for
                    // this order type.
                    if (MPIndependentPayData.PayDetail != null)
                    {
                        push.MasterId = MPIndependentPayData.PayDetail.Masterid;
                    }                    
                    push.TemplateKey = "ZFQXTX";

                    push.PayMoney = "0";
                    if (order != null && !string.IsNullOrWhiteSpace(order.OrderInfoJson))
                    {
                        // The independent-payment JSON is read as SelfOilsOrderDto only to take
                        // PayDetail.Order.TotalMoney for the notice amount.
                        SelfOilsOrderDto payInfo = JsonConvert.DeserializeObject<SelfOilsOrderDto>(order.OrderInfoJson);
                        if (payInfo != null)
                        {
                            if (payInfo.PayDetail != null && payInfo.PayDetail.Order != null)
                            {
                                push.PayMoney = payInfo.PayDetail.Order.TotalMoney.ToString();
                            }
                        }
                    }
                    SelfPaySettingService service2 = new SelfPaySettingService(_WorkContext);
                    service2.GetModel();
                    break;
            }
            
            

        }


        /// <summary>
        /// 退款冻结订单
        /// </summary>
        /// <param name="order"></param>
        private ToResultJson RevokeFreezeOrder(TodoOrder order)
        {
            ToResultJson result = new ToResultJson(0, "009901");
            // This assumes a freeze log row exists for the order; a missing row would fail on the
            // RevokeState check.
            OrderFreezeLog log = _GarvetraDapperWriteHelper.Instance.Single<OrderFreezeLog>("select * from tbl_order_freeze_log where TodoId=@TodoId", new { TodoId = order.Id });
            // A reversal already recorded as successful returns success without building any SQL,
            // which keeps repeated calls from refunding twice.
            if (log.RevokeState == (int)Enums.EnumRevokeState.Success)
            {
                // The order id is passed as the fourth argument here, the same as in the success
                // and failure results at the end.
                return new ToResultJson(1, "000000", "", order.Id);
            }

            PushWxOrderNoticeDto push = new PushWxOrderNoticeDto();
            MemCard memCard = new MemCard();

            //需要执行的SQL语句
            List<string> execSql = new List<string>();
            // Each case parses OrderInfoJson into the DTO its order type stores. It passes that
            // DTO's payments, coupons, details and member id, plus the order id, to
            // GetOrderRefundSql, which returns the statement list run below. Null is passed for
            // any of these the type does not supply.
            switch (order.OrderType)
            {
                case (int)(Enums.EnumOrderType.QUICKPAY):
                    QuickConsumeBillDto quickPayData = JsonConvert.DeserializeObject<QuickConsumeBillDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(quickPayData.Payments, quickPayData.Conpons, null, quickPayData.Order.MemID,order.Id);
                    break;
                case (int)(Enums.EnumOrderType.GOODSORDER):
                    GoodsConsumeBillDto goodsOrderData = JsonConvert.DeserializeObject<GoodsConsumeBillDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(goodsOrderData.Payments, goodsOrderData.Conpons, goodsOrderData.Details, goodsOrderData.Order.MemID, order.Id);
                    break;
                // Mall orders keep MemID at the top level of their DTO, not under Order.
                case (int)(Enums.EnumOrderType.MALLORSER):
                    MallPayMessageNewDto mallPayData = JsonConvert.DeserializeObject<MallPayMessageNewDto>(order.OrderInfoJson);
                    List<ConsumeOrderDetailInputDto> mallOrderDetail = mallPayData.Details;
                    List<OrderPaymentDto> mallOrderPayments = mallPayData.Payments;
                    List<OrderUseConponDto> mallOrderConpons = mallPayData.Conpons;
                    execSql = GetOrderRefundSql(mallOrderPayments, mallOrderConpons, mallOrderDetail, mallPayData.MemID, order.Id);
                    break;
                case (int)(Enums.EnumOrderType.VENUEOPENORDER):
                    VenueConsumeBillDto venueOpenData = JsonConvert.DeserializeObject<VenueConsumeBillDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(venueOpenData.Payments, venueOpenData.Conpons, null, venueOpenData.Order.MemID, order.Id);
                    break;
                // The newer venue order shape passes payments only, with no coupons or details.
                case (int)(Enums.EnumOrderType.NEWVENUEOPENORDER):
                    InverseVenueConsumeDto   newVenueOpenData = JsonConvert.DeserializeObject<InverseVenueConsumeDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(newVenueOpenData.Payments, null, null, newVenueOpenData.MemID, order.Id);
                    break;
                case (int)(Enums.EnumOrderType.OILSORDER):
                    PushWxOrderNoticeDto oilPush = new PushWxOrderNoticeDto();
                    List<String> priceInfo = new List<string>();
                    //需要打印的凭证
                    List<FTDPushVoiceDto> pushVList = new List<FTDPushVoiceDto>();
                    // Oil orders split by source the same way as the notice code. Source 1 is
                    // OilsOrderDto; any other source is SelfOilsOrderDto, with its items under
                    // PayDetail.
                    if (order.Source == 1)
                    {
                        OilsOrderDto oilData = JsonConvert.DeserializeObject<OilsOrderDto>(order.OrderInfoJson);
                        execSql = GetOrderRefundSql(oilData.Payments, oilData.Conpons, null, oilData.Order.MemID, order.Id);
                    }
                    else
                    {
                        SelfOilsOrderDto selfOilData = JsonConvert.DeserializeObject<SelfOilsOrderDto>(order.OrderInfoJson);
                        // A self-service oil order with a TopupId gets no payment reversal, only
                        // its coupons returned.
                        if (string.IsNullOrEmpty(selfOilData.TopupId))
                        {
                            execSql = GetOrderRefundSql(selfOilData.PayDetail.Payments, selfOilData.PayDetail.Conpons, null, selfOilData.PayDetail.Order.MemID, order.Id);
                        }
                        else
                        {
                            execSql = GetOrderRefundSql(null, selfOilData.PayDetail.Conpons, null, selfOilData.PayDetail.Order.MemID, order.Id);
                        }
                    }
                    break;
                case (int)(Enums.EnumOrderType.RECHARGECOUNTORDER):
                    RechargeCountBillDto rechargeCountData = JsonConvert.DeserializeObject<RechargeCountBillDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(rechargeCountData.Payments, rechargeCountData.Conpons, null, rechargeCountData.Order.MemID, order.Id);
                    break;
                // A deposit payment stores a single OrderPayment. Only its member id and the order
                // id go to the refund builder.
                case (int)Enums.EnumOrderType.PAYMENT_DEPOSIT:
                    OrderPayment oldPayments = JsonConvert.DeserializeObject<OrderPayment>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(null, null, null, oldPayments.MemID, order.Id);
                    break;
                case (int)(Enums.EnumOrderType.MPGROUPORDER):
                    MpGroupConsumeBillDto mpGroupPayData = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(mpGroupPayData.Payments, mpGroupPayData.Conpons, mpGroupPayData.Details, mpGroupPayData.Order.MemID, order.Id);
                    break;
                // Package payments share the group-order DTO and are reversed with the same
                // arguments as MPGROUPORDER.
                case (int)(Enums.EnumOrderType.PACKAGEPAY):
                    MpGroupConsumeBillDto packagePayData = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(packagePayData.Payments, packagePayData.Conpons, packagePayData.Details, packagePayData.Order.MemID, order.Id);
                    break;
                // Mini-program quick pay supplies payments and member id only.
                case (int)(Enums.EnumOrderType.MPQUICKPAY):
                    MpQuickPayInputDto mpQuickPayData = JsonConvert.DeserializeObject<MpQuickPayInputDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(mpQuickPayData.Payments, null, null, mpQuickPayData.MemID, order.Id);
                    break;
                case (int)(Enums.EnumOrderType.MPINDEPENDENTPAY):
                    MPIndependentPayPublicOrderDto MPIndependentPayData = JsonConvert.DeserializeObject<MPIndependentPayPublicOrderDto>(order.OrderInfoJson);

                    // Without a TopupId, payments and coupons are reversed only when PayMoney is
                    // above zero; a zero or negative amount leaves the SQL list empty.
                    if (string.IsNullOrEmpty(MPIndependentPayData.TopupId))
                    {
                        // In this branch a PayMoney of zero also leaves coupons unreturned, unlike
                        // the TopupId branch below, which always returns coupons.
                        if (MPIndependentPayData.PayMoney > 0)
                        {
                            execSql = GetOrderRefundSql(MPIndependentPayData.PayDetail.Payments, MPIndependentPayData.PayDetail.Conpons, null, MPIndependentPayData.PayDetail.Order.MemID, order.Id);
                        }
                    }
                    else
                    {
                        execSql = GetOrderRefundSql(null, MPIndependentPayData.PayDetail.Conpons, null, MPIndependentPayData.PayDetail.Order.MemID, order.Id);
                    }
                    break;
                case (int)(Enums.EnumOrderType.MPRESTAURANT):
                    // Source 2 orders carry the mini-program restaurant bill shape; any other
                    // source is read as a restaurant goods bill.
                    if (order.Source == 2)
                    {
                        MPRestaurantConsumeBillDto mpOrderData = JsonConvert.DeserializeObject<MPRestaurantConsumeBillDto>(order.OrderInfoJson);
                        execSql = GetOrderRefundSql(mpOrderData.Payments, mpOrderData.Conpons, mpOrderData.Details, mpOrderData.Order.MemID, order.Id);
                    }
                    else
                    {
                        RestaurantGoodsConsumeBillDto mpOrderData = JsonConvert.DeserializeObject<RestaurantGoodsConsumeBillDto>(order.OrderInfoJson);
                        execSql = GetOrderRefundSql(mpOrderData.Payments, mpOrderData.Conpons, mpOrderData.Details, mpOrderData.Order.MemID, order.Id);
                    }
                    break;
                // Gift-card exchange write-offs, WeChat coupon orders and level-up payments pass
                // only member and order id, with no payments, coupons or details.
                case (int)(Enums.EnumOrderType.EXCHANGEGIFTCARDWRITEOFF):
                    ExchangeGiftCardWriteOffInputDto exchangeData = JsonConvert.DeserializeObject<ExchangeGiftCardWriteOffInputDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(null, null, null, exchangeData.MemID, order.Id);
                    break;
                case (int)(Enums.EnumOrderType.WECHATCOUPON):
                    CouponWechatDto couponData = JsonConvert.DeserializeObject<CouponWechatDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(null, null, null, couponData.MemID, order.Id);
                    break;
                // Both member level-up order types share one DTO and go through the same call.
                case (int)(Enums.EnumOrderType.MEMLEVELUOPAY):
                case (int)(Enums.EnumOrderType.MEMLEVELUOLEVELPAY):
                    WxMemLevelUpPayDto levelUpData = JsonConvert.DeserializeObject<WxMemLevelUpPayDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(null, null, null, levelUpData.MemID, order.Id);
                    break;
                // Physical recharge card orders reverse payments only, with the member id read
                // from Order.
                case (int)(Enums.EnumOrderType.THEORYRECHARGECARDORDER):
                    PaymentDepositDto theoryOrderData = JsonConvert.DeserializeObject<PaymentDepositDto>(order.OrderInfoJson);
                    execSql = GetOrderRefundSql(theoryOrderData.Payments, null, null, theoryOrderData.Order.MemID, order.Id);
                    break;
                case (int)(Enums.EnumOrderType.RESERVATIONORDER):
                    DepositMPIndependentPayPublicOrderDto reservationData = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                    // The reservation payments are copied field by field into OrderPaymentDto, the
                    // type the refund SQL builder takes.
                    List<OrderPaymentDto> orderPayments = new List<OrderPaymentDto>();
                    // Reservation JSON wraps the bill in Data. Each payment copies only amount,
                    // content, code and create time; the other fields of the new OrderPaymentDto
                    // keep their defaults.
                    foreach (var item in reservationData.Data.Payments)
                    {
                        OrderPaymentDto payment = new OrderPaymentDto();
                        payment.PayAmount = item.PayAmount;
                        payment.PayContent = item.PayContent;
                        payment.PaymentCode = item.PaymentCode;
                        payment.CreateTime = item.CreateTime;
                        orderPayments.Add(payment);
                    }
                    execSql = GetOrderRefundSql(orderPayments, null, null, reservationData.Data.Order.MemID, order.Id);
                    break;
                default:
                    // Order types with no case here still run the refund SQL with no payments,
                    // coupons, details or member, keyed only by the order id.
                    execSql = GetOrderRefundSql(null, null, null, null, order.Id);
                    break;
            }

            //执行逆交易
            bool refund_flag = _GarvetraDapperWriteHelper.Instance.ExecuteList(execSql);

            // refund_flag is the outcome of running the whole statement list in one ExecuteList
            // call. Success returns status 1 and code 000000 with the order id.
            if (refund_flag)
            {
                return new ToResultJson(1, "000000", "", order.Id);
            }

            // Failure returns status 0, code 000001 and the message 执行失败 with the order id.
            // Nothing in this method changes the freeze log's RevokeState.
            return new ToResultJson(0, "000001", "执行失败", order.Id);

        }



    }
}

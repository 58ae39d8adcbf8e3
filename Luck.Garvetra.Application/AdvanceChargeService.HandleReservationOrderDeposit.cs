/*
 * Records deposit payments against a reservation order that is waiting for its deposit,
 * recalculates the order's amounts and moves it to the ToBook status. It validates the order,
 * fills in a missing shop and member, and posts each payment through AddAdvanceChargeLog. It then
 * derives the booked duration from the order's time slot and prices the order from the linked
 * goods and any time rule. The order is saved by committing the unit of work, and a notification
 * is attempted only after a successful commit; errors in that step are logged and do not change
 * the result.
 */
using System;
using System.Collections.Generic;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService:ServiceBase
    {

        public ToResultJson HandleReservationOrderDeposit(ReservationOrderDepositDto inputDto)
        {
            var result = new ToResultJson();
            List<DepositPaymentDto> paymentList = new List<DepositPaymentDto>();
            // Payments may be null, which selects the branch that sets a zero deposit without
            // posting any charge; the empty list created just above is replaced here.
            paymentList = inputDto.Payments;
            if (string.IsNullOrWhiteSpace(inputDto.Id))
            {
                return new ToResultJson(StatusCode.ERROR, "360014"); //请选择要进行预付款的预约订单
            }
            if (string.IsNullOrWhiteSpace(inputDto.ShopID))
            {
                // When no shop is supplied, the shop of the current work context is used for every
                // charge posted below.
                inputDto.ShopID = _WorkContext.ShopID;
            }
            // The lookup is limited to the current company, so an id belonging to another company
            // gets the same error as a missing order.
            var reservationOrderInfo = _ReservationOrderRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == inputDto.Id).FirstOrDefault();
            if (reservationOrderInfo == null)
            {
                return new ToResultJson(StatusCode.ERROR, "360015"); //预约订单不存在或已删除
            }
            // Completed and cancelled orders are checked first so they get their own error code;
            // any other status except WaitDeposit is rejected next.
            if (reservationOrderInfo.Status == ReservationOrderStatus.Completed || reservationOrderInfo.Status == ReservationOrderStatus.Cancel)
            {
                return new ToResultJson(StatusCode.ERROR, "360023"); //订单已结束或取消，无法进行设置类操作
            }

            if (reservationOrderInfo.Status != ReservationOrderStatus.WaitDeposit)
            {
                return new ToResultJson(StatusCode.ERROR, "360024"); //订单状态不为待付预约金状态
            }

            // The item must match both the order's project id and its billing mode; when none
            // matches, goodsID stays empty and the pricing step below is skipped.
            var itemModel = _ReservationItemRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.BillMode == reservationOrderInfo.BillMode && s.Id == reservationOrderInfo.ProjectID).FirstOrDefault();

            string goodsID = string.Empty;
            if (itemModel != null)
            {
                goodsID = itemModel.GoodsID;
            }

            if (string.IsNullOrWhiteSpace(inputDto.MemID))
            {
                // With no member given, the company's card whose CardID is "0000" is used; if that
                // card is absent, MemID stays empty.
                var memInfo = _MemCardRepository.GetAll().Where(s => s.CardID == "0000" && s.CompID == _WorkContext.CompID).FirstOrDefault();
                if (memInfo != null)
                {
                    inputDto.MemID = memInfo.Id;
                }
            }
            if (paymentList != null)
            {
                //先判断 预付款的次数是否超过3次
                if ((GetAdvanceChargeNum(reservationOrderInfo.BillCode) + paymentList.Count) > 3)
                {
                    // Existing charges for the bill plus the new payments may not exceed three,
                    // e.g. 2 earlier charges plus 2 new payments gives 4 and is rejected before
                    // anything is posted.
                    return new ToResultJson(StatusCode.ERROR, "360022");
                }
                decimal advanceMoney = 0;
                foreach (var payment in paymentList)
                {
                    // ChangeType 0 payments are posted only for a positive amount, ChangeType 1
                    // payments always, and any other type is skipped without error.
                    if ((payment.ChangeType == 0 && payment.PayAmount > decimal.Zero) || payment.ChangeType == 1)
                    {
                        var id = IdWorker.Current.nextId();
                        var advanceChargeDto = new ReservationOrderAdvanceChargeDto();
                        advanceChargeDto.BillCode = reservationOrderInfo.BillCode;
                        advanceChargeDto.MemID = inputDto.MemID;
                        advanceChargeDto.PaymentAmount = payment.PayAmount;
                        advanceChargeDto.PaymentCode = payment.PaymentCode;
                        advanceChargeDto.ShopID = inputDto.ShopID;
                        advanceChargeDto.PayContent = payment.PayContent;
                        advanceChargeDto.ChangeType = payment.ChangeType;
                        advanceChargeDto.CustomerNum = inputDto.CustomerNum;
                        // The first failing payment ends the method with that result, before the
                        // order is updated or committed.
                        result = new AdvanceChargeService(_WorkContext).AddAdvanceChargeLog(null, 1, advanceChargeDto, inputDto.MemberPwd, goodsID, null, null);
                        if (result.status == StatusCode.ERROR)
                        {
                            return result;
                        }
                        if (payment.ChangeType == 0)
                        {
                            // Only ChangeType 0 amounts count toward the deposit, e.g. a 50 type-0
                            // payment and a type-1 payment give 50.
                            advanceMoney += payment.PayAmount;
                        }
                        if (payment.ChangeType == 1 && result.data != null && !string.IsNullOrWhiteSpace(Convert.ToString(result.data)))
                        {
                            // A non-empty result from a ChangeType 1 payment is stored as the
                            // order's CountID.
                            reservationOrderInfo.CountID = Convert.ToString(result.data);
                        }
                    }
                }
                // The total replaces any earlier AdvanceChargeAmount rather than adding to it.
                reservationOrderInfo.AdvanceChargeAmount = advanceMoney;

                //将订单修改为待确认状态
                reservationOrderInfo.Status = ReservationOrderStatus.ToBook;
                _ReservationOrderRepository.Update(reservationOrderInfo);
            }
            else
            {
                // With no payments the deposit is zero but the order still advances to ToBook.
                reservationOrderInfo.AdvanceChargeAmount = decimal.Zero;
                reservationOrderInfo.Status = ReservationOrderStatus.ToBook;
            }
            //计算时长
            var diffTimeSpan = new TimeSpan();
            // TimeSlot is read as "HH:mm-HH:mm"; with fewer than two parts the duration stays 0.
            var timeSlot = reservationOrderInfo.TimeSlot.Split('-');
            decimal timelong = 0;
            if(timeSlot.Length >= 2)
            {
                var startTime = timeSlot[0].Split(':');
                // ResDate digits are joined with the hour, minute and "00" to form a
                // yyyyMMddHHmmss number, so "09:30" contributes "093000".
                var startTimeLong = long.Parse(reservationOrderInfo.ResDate.ToString() + startTime[0] + startTime[1] + "00");
                var endTime = timeSlot[1].Split(':');
                var endTimeLong = long.Parse(reservationOrderInfo.ResDate.ToString() + endTime[0]+endTime[1] + "00");
                var endDate = new DateTime();
                // An end hour of "24" is not a valid time, so midnight of ResDate plus one day is
                // used instead.
                if (endTime[0] == "24")
                {
                    endTimeLong = long.Parse(reservationOrderInfo.ResDate.ToString() + "000000");
                    endDate = DateTime.Parse(endTimeLong.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss")).AddDays(1);
                }
                else {
                    endDate = DateTime.Parse(endTimeLong.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                }
                var startDate = DateTime.Parse(startTimeLong.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                diffTimeSpan = endDate.Subtract(startDate);
                // Duration in minutes, e.g. "09:30-11:00" gives 90 and "22:00-24:00" gives 120.
                timelong = Convert.ToDecimal(diffTimeSpan.TotalMinutes);
            }
            //计算订单金额
            var goodsInfo = itemModel == null ? null : _GoodsInfoRepository.Single(s => s.Id == itemModel.GoodsID,true);
            var assertInfo = itemModel == null ? null : _GoodsClassRepository.Single(s => s.Id == itemModel.ClassID, true);
            GoodsTimeRule goodsTimeRule = null;

            if (goodsInfo != null)
            {
                //更改原金额 
                reservationOrderInfo.OldMoney = goodsInfo.Price;
                // Room-type goods are priced by booked duration; other goods by customer count.
                if (goodsInfo.GoodsType == (byte)GoodsType.RoomType)
                {
                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1)
                    {
                        // With the shop-setting module enabled and SellingPriceType 1, the rule
                        // comes from the work-context shop; otherwise from the order's shop.
                        goodsTimeRule = _GoodsTimeRuleRepository.GetAll().Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID && s.ShopID == _WorkContext.ShopID).FirstOrDefault();
                    }
                    else {
                        goodsTimeRule = _GoodsTimeRuleRepository.GetAll().Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID && s.ShopID == reservationOrderInfo.ShopID).FirstOrDefault();
                    }

                    if (goodsTimeRule != null)
                    {
                        decimal mins= itemModel.TimeInterval / 60;

                        reservationOrderInfo.OldMoney = goodsTimeRule.Price * mins;
                        // A deposit type of Expect replaces the computed price with the item's
                        // fixed deposit amount.
                        if (itemModel.DepositType == (byte)ReservationDepositType.Expect)
                        {
                            reservationOrderInfo.OldMoney = itemModel.DepositAmount;
                        }
                    }
                    // Price scales by booked minutes over TimeInterval, e.g. rule price 100 and
                    // TimeInterval 60 give OldMoney 100, and 90 booked minutes give TotalMoney
                    // 150.
                    reservationOrderInfo.TotalMoney = reservationOrderInfo.OldMoney * (timelong / itemModel.TimeInterval);
                }
                else
                {
                    if (itemModel.DepositType == (byte)ReservationDepositType.Expect)
                    {
                        reservationOrderInfo.OldMoney = itemModel.DepositAmount;
                    }
                    // E.g. OldMoney 80 and CustomerNum 3 give TotalMoney 240.
                    reservationOrderInfo.TotalMoney = reservationOrderInfo.OldMoney * reservationOrderInfo.CustomerNum;
                }
            }

            //到店后预付预约金修改订单状态
            if (inputDto.IsToShop)
            {
                reservationOrderInfo.Status = ReservationOrderStatus.ToBook;
            }            
            _ReservationOrderRepository.Update(reservationOrderInfo);

            // The returned status reflects only whether the commit succeeded.
            result.status = _UnitOfWork.Commit() ? StatusCode.OK : StatusCode.ERROR;

            // The log entry is written whether or not the commit succeeded, carrying that status.
            CreateLog(null, reservationOrderInfo, ActionsType.Insert, I18n.T("预约订单预付款", "zh_CN"), "", (byte)result.status);

            if (result.status == StatusCode.OK)
            {
                try
                {
                    // Errors while loading the technician or sending the message are caught and
                    // logged, so a saved order still returns OK.
                    var tecModel = new ReservationTechnicianService(_WorkContext).GetByID(reservationOrderInfo.TecID);
                    //进行消息推送
                    var reserModel = new ReservationSettingsService(_WorkContext).FindInfoByShopID("");
                    // A message is sent only when a settings record with a non-empty id is found;
                    // a missing technician sends an empty nickname.
                    if (reserModel != null && !string.IsNullOrWhiteSpace(reserModel.Id))
                    {
                        var techNickName = tecModel != null ? tecModel.NickName : "";
                        new ReservationOrderService(_WorkContext).ReservationOrderSendMsg(reservationOrderInfo, techNickName, reserModel);
                    }
                }
                catch (Exception e)
                {
                    LoggerHelper.Error(" 预约订单--通知异常：" + e.Message, e);
                }

                // The success result carries the order id as data and the bill code in extend.
                result.data = new { Id = reservationOrderInfo.Id };
                result.extend = reservationOrderInfo.BillCode;
                result.code = "000000";
                return result;
            }
            else
            {
                // A new error result is returned, so nothing from the payment results reaches the
                // caller.
                return new ToResultJson(StatusCode.ERROR, "009902");//数据保存出错
            }
        }
    }
}

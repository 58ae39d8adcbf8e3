/*
 * Validates a reservation payload before a payment order is made for it, returning the first
 * failed check as a ToResultJson with status 0 and an error code. A short-lived cache key built
 * from the payload and company blocks a repeat of the same request. The payload is read either
 * directly or from a wrapper's Data, and on the WeChat path the stored order's fields replace the
 * client's. The checks then run in a fixed order: service item, reservation settings, member,
 * technician, time window, weekday schedule, blackout dates, slot capacity and the per-day booking
 * limit. Only when every check passes is orderTempPrice set to payMoney and status 1 "000000"
 * returned.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Reservation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {

        /// <summary>
        /// isWechat selects the payload shape: true means dataStr is a PayReservationOrderInputDto
        /// whose Order.Id must match a stored order, false means dataStr is an
        /// OnlinePayTempOrderDto wrapping the input in Data.
        /// </summary>
        public ToResultJson CheckAppointmentOrderTemp(int orderType, string dataStr, string openID, decimal payMoney, out decimal orderTempPrice, bool isWechat = true)
        {
            // The out value stays 0 on every rejected path and becomes payMoney only on success.
            orderTempPrice = 0;
            // The key hashes the raw payload plus the company ID, so an identical payload within
            // the same company maps to the same key.
            string redisKey = SecureHelper.MD532(string.Format("{0}&CompID={1}", dataStr, _WorkContext.CompID));
            // When the key already holds "1", the request is rejected with 009906. The key is
            // written before any validation runs, so even a request that later fails blocks an
            // identical one until the key lapses.
            if (Luck.Garvetra.Core.LuckCache.CacheInstance.StringExist(redisKey))
            {
                if (Luck.Garvetra.Core.LuckCache.CacheInstance.StringGet(redisKey) == "1")//已经生成
                {
                    return new ToResultJson(0, "009906");
                }
            }
            else//不存在
            {
                // The value passed here is a time five seconds after now.
                Luck.Garvetra.Core.LuckCache.CacheInstance.StringSet(redisKey, "1", DateTime.Now.AddSeconds(5));
            }
            PayReservationOrderInputDto data = new PayReservationOrderInputDto();
            if (!isWechat)
            {
                // The online wrapper is serialized back to JSON and deserialized again to turn its
                // Data into the input DTO type.
                var orderOnline = Newtonsoft.Json.JsonConvert.DeserializeObject<OnlinePayTempOrderDto>(dataStr);
                string dataStrJson = Newtonsoft.Json.JsonConvert.SerializeObject(orderOnline.Data);
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<PayReservationOrderInputDto>(dataStrJson);

            }
            if (isWechat)
            {
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<PayReservationOrderInputDto>(dataStr);
                // The stored order is looked up by the client's Order.Id within the current
                // company. Its fields then overwrite the payload's, so every later check runs
                // against the stored project, time slot, date, member and billing mode.
                var old = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.Id == data.Order.Id).FirstOrDefault();
                if (old == null)
                {
                    return new ToResultJson(0, "360015");
                }
                data.Order.ProjectID = old.ProjectID;
                data.Order.CustomerNum = old.CustomerNum;
                data.Order.Source = old.Source;
                data.Order.MemID = old.MemID;
                data.Order.TecID = old.TecID;
                data.Order.TimeSlot = old.TimeSlot;
                data.Order.ResDate = old.ResDate;
                data.Order.ServiceMode = old.ServiceMode;
                data.Order.CustomerName = old.CustomerName;
                data.Order.Mobile = old.Mobile;
                data.Order.CustomerAddress = old.CustomerAddress;
                data.Order.Remark = old.Remark;
                data.Order.BillMode = old.BillMode;
                data.Order.Source = old.Source;
                data.Order.OldMoney = old.OldMoney;
                data.Order.TotalMoney = old.TotalMoney;
                data.Order.Status = old.Status;
            }
            //服务项目检测
            ReservationItem itemmodel = new ReservationItemService(_WorkContext).GetByID(data.Order.ProjectID);
            // A missing or deleted item returns 250204, and a disabled item (State 1) returns
            // 250206.
            if (itemmodel == null || itemmodel.IsDelete == 1)
            {
                return new ToResultJson(0, "250204", Core.I18n.T("服务项目已删除"));
            }
            else if (itemmodel.State == 1)
            {
                return new ToResultJson(0, "250206", Core.I18n.T("服务项目已停用"));
            }
            //预约设置
            var setmodel = new ReservationSettingsService(_WorkContext).FindInfoByShopID("");
            // Settings are loaded for an empty shop ID. A null result or one without an Id rejects
            // the request with 250502.
            if (setmodel == null || string.IsNullOrWhiteSpace(setmodel.Id))
            {
                return new ToResultJson(0, "250502");
            }
            //预约订单检测
            data.Order.CustomerNum = data.Order.CustomerNum > 0 ? data.Order.CustomerNum : 1;
            MemCard memberinfo = new MemCard();
            // Source 4 orders must carry an openID and, when they lack a member, take it from the
            // WeChat binding with AppType 0. Other sources do the reverse, taking openID from the
            // member's binding; that openID is used by the daily limit check.
            if (data.Order.Source == 4)//公众号订单Source=4
            {
                if (string.IsNullOrWhiteSpace(openID))
                {
                    return new ToResultJson(0, "009904", "OpenID不能为空");
                }
                if (string.IsNullOrWhiteSpace(data.Order.MemID))
                {
                    var openIDInfo = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.OpenID == openID && p.AppType == 0, true);
                    if (openIDInfo != null)
                    {
                        data.Order.MemID = openIDInfo.MemID;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(data.Order.MemID))
                {
                    var openIDInfo = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == data.Order.MemID && p.AppType == 0, true);
                    if (openIDInfo != null)
                    {
                        openID = openIDInfo.OpenID;
                    }
                }
            }
            // CardID "0000" marks a card that skips the state and expiry checks. Without a MemID,
            // the company's "0000" card is loaded instead, and that lookup may return null.
            if (!string.IsNullOrWhiteSpace(data.Order.MemID))
            {
                memberinfo = _MemCardRepository.Single(p => p.Id == data.Order.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);

                if (memberinfo != null)
                {
                    var cardType = memberinfo.CardID == "0000";
                    if (!cardType)
                    {
                        if (memberinfo.State != 0)
                        {
                            return new ToResultJson(0, "300031", "会员状态异常");
                        }
                        else if (memberinfo.PassDate != 0 && memberinfo.PassDate < DateTime.Now.ToShortValue())
                        {
                            return new ToResultJson(0, "300137", "会员已过期");
                        }
                    }
                }
            }
            else
            {
                memberinfo = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);

            }

            ReservationTechnician tecModel = null;
            if (!string.IsNullOrWhiteSpace(data.Order.TecID))//服务员工检测
            {
                tecModel = new ReservationTechnicianService(_WorkContext).GetByID(data.Order.TecID);
                if (tecModel == null)//服务员工不存在
                {
                    return new ToResultJson(0, "250505");
                }
                else if (tecModel.TechnicianState != 1)//技师休息
                {
                    return new ToResultJson(0, "250015", Core.I18n.T("服务员工已休息"));
                }
                if (string.IsNullOrWhiteSpace(tecModel.Projects))//不能接任何服务
                {
                    return new ToResultJson(0, "250509");
                }
            }
            // Seconds are zeroed so now is compared at minute precision.
            DateTime nowtime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:00"));
            // TimeSlot must look like "HH:mm-HH:mm". For "09:00-10:30", sTimeSlot is "0900" and
            // eTimeSlot is "1030", and startTime becomes the ResDate digits followed by "090000".
            string sTimeSlot = data.Order.TimeSlot.Split('-')[0].Replace(":", "");
            string eTimeSlot = data.Order.TimeSlot.Split('-')[1].Replace(":", "");
            string startTime = data.Order.ResDate.ToString() + sTimeSlot.ToString() + "00";
            string endTime = data.Order.ResDate.ToString() + eTimeSlot.ToString() + "00";
            // The slot is rejected if either its start or its end, read as a date-time number, is
            // already earlier than now.
            if (nowtime.ToLongValue() > long.Parse(startTime) || nowtime.ToLongValue() > long.Parse(endTime))
            {
                return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(预约时间小于当前时间)"));
            }
            // The reservation date may be at most WithMostAdvanceDays after today.
            if (nowtime.AddDays(setmodel.WithMostAdvanceDays).ToShortValue() < data.Order.ResDate)
            {
                return new ToResultJson(0, "250503", string.Format("最多可以提前{0}天预约", setmodel.WithMostAdvanceDays));
            }
            // With WithLeastAdvanceHour = 2 and now at 08:30, a 10:00 start fails because 10:30 is
            // later than 10:00.
            if (setmodel.WithLeastAdvanceHour > 0 && nowtime.AddHours(setmodel.WithLeastAdvanceHour).ToLongValue() > long.Parse(startTime))
            {
                return new ToResultJson(0, "250504", string.Format("最少需要提前{0}小时预约", setmodel.WithLeastAdvanceHour));
            }
            string[] WeekDays = new string[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
            // DayOfWeek counts from Sunday as 0, which matches the order of the WeekDays labels
            // compared with each schedule entry's Cycle.
            string week = WeekDays[Convert.ToInt32(long.Parse(startTime).ToDateTimeByLong().DayOfWeek)];
            if (!string.IsNullOrWhiteSpace(setmodel.ReservationTime))
            {
                // In the schedule, IsEnable == 0 means enabled. At least one day must be enabled,
                // and the entry for this weekday must exist and be enabled.
                List<ReservationTimeDto> listRes = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(setmodel.ReservationTime);
                if (listRes == null || !listRes.Any(p => p.IsEnable == 0))
                {
                    return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(未设置可预约时间)"));
                }
                var itemday = listRes.FirstOrDefault(p => p.Cycle == week);

                if (itemday == null || itemday.IsEnable == 1)
                {
                    return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(未设置可预约时间)"));
                }
                // Both ends of the slot must fall inside the day's window, bounds included. For a
                // 09:00-18:00 day (900-1800), a 17:00-18:30 slot fails because 1830 is greater
                // than 1800.
                int s = int.Parse(itemday.StartTime.Replace(":", ""));
                int e = int.Parse(itemday.EndTime.Replace(":", ""));

                if (int.Parse(sTimeSlot) < s || int.Parse(sTimeSlot) > e || int.Parse(eTimeSlot) < s || int.Parse(eTimeSlot) > e)
                {
                    return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(不在可预约时间内)"));
                }
            }
            if (!string.IsNullOrWhiteSpace(setmodel.NoReservationTime))
            {
                List<NoReservationTimeDto> listRes = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(setmodel.NoReservationTime);
                if (listRes != null && listRes.Any())
                {
                    foreach (var item in listRes)
                    {
                        // Type 1 entries are date ranges, inclusive of both days, and an entry
                        // missing either bound is skipped. Any other type lists days of the month
                        // separated by commas.
                        if (item.Type == 1)
                        {
                            if (string.IsNullOrWhiteSpace(item.NoBookingSartTime) || string.IsNullOrWhiteSpace(item.NoBookingEndTime))
                            {
                                continue;
                            }
                            long sTime = Convert.ToDateTime(item.NoBookingSartTime + " 00:00:00").ToShortValue();
                            long eTime = Convert.ToDateTime(item.NoBookingEndTime + " 23:59:59").ToShortValue();
                            if (data.Order.ResDate < sTime || data.Order.ResDate > eTime)
                            {
                                continue;
                            }
                            return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(在不可预约时间内)"));
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(item.NoBookingDate))
                            {
                                // The day of the month has no leading zero, so it matches "5" but
                                // not "05" in the list.
                                string day = long.Parse(startTime).ToDateTimeByLong().Day.ToString();
                                if (item.NoBookingDate.Split(',').ToArray().Contains(day))
                                {
                                    return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(在不可预约时间内)"));
                                }
                            }
                        }
                    }
                }
            }
            //获取本门店的所有有效预约列表
            List<ReservationOrder> listOrders = _ReservationOrderRepository.Get(p => p.CompID == _WorkContext.CompID
            && p.ShopID == _WorkContext.ShopID && p.Status != (int)ReservationStatus.预约过期
            && p.Status != (int)ReservationStatus.作废, null, true);
            // listOrders holds this shop's orders that are neither expired nor void, and it is
            // reused later for the daily limit. The candidates narrow it to the same billing mode
            // and date, excluding orders in current consumption, completed orders and orders with
            // IsNoProject set.
            var orderReservation = listOrders.Where(p => p.BillMode == data.Order.BillMode && p.ResDate == data.Order.ResDate && p.Status != (int)ReservationStatus.当前消费
                    && p.Status != (int)ReservationStatus.完成 && p.IsNoProject == 0).ToList();
            // With billing mode 0 and no technician, the candidates become other orders for the
            // same item that also have no technician.
            if (data.Order.BillMode == 0)//服务员工
            {
                if (string.IsNullOrWhiteSpace(data.Order.TecID))
                {
                    orderReservation = orderReservation.Where(p => p.ProjectID == itemmodel.Id && p.Id != data.Order.Id && string.IsNullOrEmpty(p.TecID)).ToList();
                }
                else
                {
                    // With a technician, the candidates are any technician's orders for items on
                    // this technician's project list.
                    var rIds = tecModel.Projects.Split(',').ToArray();
                    orderReservation = orderReservation.Where(p => rIds.Contains(p.ProjectID) && !string.IsNullOrEmpty(p.TecID)).ToList();
                    // These are this technician's other orders for the same item with the
                    // identical date and slot string. Their customer counts are summed against
                    // AvailableTimes, where an AvailableTimes of 0 means no limit.
                    var speOrders = orderReservation.Where(p => p.ProjectID == itemmodel.Id && p.Id != data.Order.Id && p.TecID == tecModel.Id 
                    && p.ResDate == data.Order.ResDate && p.TimeSlot == data.Order.TimeSlot).ToList();
                    if (speOrders.Count > 0)
                    {
                        if (itemmodel.AvailableTimes - speOrders.Sum(s => s.CustomerNum) <= 0 && itemmodel.AvailableTimes != 0)
                        {
                            return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(服务员工已被预约)"));
                        }
                    }
                }
            }
            else
            {
                // For any billing mode other than 0, another order for the same item with the
                // identical slot string rejects the request at once.
                orderReservation = orderReservation.Where(p => p.ProjectID == itemmodel.Id && p.Id != data.Order.Id).ToList();
                if (orderReservation.Any(p => p.ResDate == data.Order.ResDate && p.TimeSlot == data.Order.TimeSlot))
                {
                    return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(房台已被预约)"));
                }
            }
            if (orderReservation != null && orderReservation.Any())
            {
                int num = 0;
                foreach (var order in orderReservation)
                {
                    // Slots overlap only when each one starts before the other ends, so
                    // 10:00-11:00 and 11:00-12:00 do not overlap because 1100 > 1100 is false.
                    int os = int.Parse(order.TimeSlot.Split('-')[0].Replace(":", ""));
                    int oe = int.Parse(order.TimeSlot.Split('-')[1].Replace(":", ""));
                    if (int.Parse(eTimeSlot) > os && int.Parse(sTimeSlot) < oe)
                    {
                        // An overlapping order in billing mode 0 without a technician adds its
                        // customer count, and every other overlapping order adds one.
                        if (order.BillMode == 0 && string.IsNullOrWhiteSpace(order.TecID))
                        {
                            num += order.CustomerNum;
                        }
                        else
                        {
                            num++;
                        }
                    }
                }
                if (data.Order.BillMode == 1)
                {
                    // In billing mode 1, any overlapping order rejects the request.
                    if (num > 0)
                    {
                        return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(房台已被预约)"));
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(data.Order.TecID))
                    {
                        // For example, with AvailableTimes 3, two booked customers and a new
                        // CustomerNum of 2, the total of 4 exceeds 3 and the request is rejected.
                        // An AvailableTimes of 0 or less skips this check.
                        if (itemmodel.AvailableTimes > 0 && itemmodel.AvailableTimes < (num + data.Order.CustomerNum))
                        {
                            return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(预约次数不足)"));
                        }
                    }
                    else
                    {
                        int availableTec = 0;
                        // The slot start and end and the weekday label without its prefix are
                        // passed to ReservationItemService. The number of available technicians
                        // comes back through availableTec.
                        List<RTechnicianDto> listTec = new ReservationItemService(_WorkContext).GetRTechnicianList(setmodel, data.Order.ResDate,
                        1, 999, "", itemmodel, data.Order.TimeSlot.Split('-')[0], data.Order.TimeSlot.Split('-')[1],
                        week.Replace("周", ""), out availableTec);
                        // 可用服务员工为空时直接提醒可用服务员工不足
                        if (availableTec <= 0)
                        {
                            return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(可用服务员工不足)"));
                        }
                        // 服务员工可预约数为-1时不校验服务员工服务次数
                        var model = listTec.Where(s => s.tecId == data.Order.TecID).FirstOrDefault();
                        // A technician who is not in the returned list passes this check.
                        if (model != null && data.Order.CustomerNum > model.Available && model.Available != -1)
                        {
                            return new ToResultJson(0, "250013", Core.I18n.T("当前时段不可预约(可用服务员工不足)"));
                        }
                    }
                }
            }
            //最大预约次数(预约订单列表获取)
            if (setmodel.WithMostTimes > 0)
            {
                // The day bounds are today's short date followed by 000000 and 235959. They select
                // orders created today, of any item or status left in listOrders, whatever their
                // reservation date.
                long sOrderNumTime = long.Parse(nowtime.ToShortValue().ToString() + "000000");
                long eOrderNumTime = long.Parse(nowtime.ToShortValue().ToString() + "235959");
                IEnumerable<ReservationOrder> day = listOrders.Where(p => p.CreateTime >= sOrderNumTime && p.CreateTime <= eOrderNumTime);
                int maxnum = 0;
                // Source 4 orders from a guest or a "0000" card are counted by openID, and orders
                // from other members by openID or member. For other sources only a real member is
                // counted, so guests there leave maxnum at 0 and pass.
                if (data.Order.Source == 4)
                {
                    if (memberinfo == null || memberinfo.CardID == "0000")
                    {
                        if (day.Any(p => p.OpenID == openID))
                        {
                            maxnum = day.Where(p => p.OpenID == openID).Count();
                        }
                    }
                    else
                    {
                        if (day.Any(p => p.OpenID == openID || p.MemID == memberinfo.Id))
                        {
                            maxnum = day.Where(p => p.OpenID == openID || p.MemID == memberinfo.Id).Count();
                        }
                    }
                }
                else
                {
                    if (memberinfo != null && memberinfo.CardID != "0000")
                    {
                        if (string.IsNullOrWhiteSpace(openID))
                        {
                            maxnum = day.Where(p => p.MemID == memberinfo.Id).Count();
                        }
                        else
                        {
                            maxnum = day.Where(p => p.OpenID == openID || p.MemID == memberinfo.Id).Count();
                        }
                    }
                }
                // With WithMostTimes = 3 and three orders already created today, a fourth is
                // rejected.
                if (maxnum >= setmodel.WithMostTimes)
                {
                    return new ToResultJson(0, "250011", Core.I18n.T("您当天的预约次数已达到最大值"));
                }
            }

            // payMoney is passed through unchanged; nothing above computes a price.
            orderTempPrice = payMoney;
            return new ToResultJson(1, "000000"); ;
        }
    }
}

/*
 * Edits an existing reservation order for the current company, re-checking every requested value
 * against the shop's settings and its other open bookings before saving. The order is loaded and
 * rejected unless its status is 0 or 7. The service item, shop settings, member or guest card and
 * technician are then validated, followed by the date and time slot: advance-booking limits,
 * weekly open hours, blocked dates and the capacity left by overlapping orders. A daily
 * per-customer cap applies only when the member changes. Only after every check passes are the
 * fields copied onto the order, deposits moved to the new member if needed, the unit of work
 * committed and a before/after log written.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Reservation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// Returns a ToResultJson carrying either an error code or, on success, the order's
        /// BillCode in extend. Every validation failure returns before the order is modified, so a
        /// rejected edit leaves nothing pending in the unit of work.
        /// </summary>
        public ToResultJson EditReservationOrderInfo(ReservationOrderInfoInputDto dto)
        {
            // The lookup is scoped to the current company, so an Id belonging to another company
            // behaves like a missing order.
            var orderinfo = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.Id, true);
            if (orderinfo == null || string.IsNullOrWhiteSpace(orderinfo.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }

            if (orderinfo.Status != 0 && orderinfo.Status != 7)
            {
                //只有新单和预定中可操作
                return new ToResultJson(0, "250506");
            }

            // The snapshot is taken before any field changes. Later steps read the old MemID from
            // it, and it is the "before" side of the edit log.
            var orderinfo_bak = orderinfo.DeepCopyByReflect<ReservationOrder>();

            ReservationItem itemmodel = null;
            if (!string.IsNullOrWhiteSpace(dto.ProjectID))
            {
                // The item's own BillMode is used later to choose the displayed name, while
                // capacity checks use dto.BillMode.
                itemmodel = _ReservationItemRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.Id == dto.ProjectID).FirstOrDefault();
                if (itemmodel == null || itemmodel.IsDelete == 1)
                {
                    return new ToResultJson(0, "250204", I18n.T("服务项目已删除"));
                }
                if (itemmodel.State == 1)
                {
                    return new ToResultJson(0, "250206", I18n.T("服务项目已停用"));
                }
            }

            var settingsinfo = new ReservationSettingsService(_WorkContext).FindInfoByShopID(orderinfo.ShopID);
            if (settingsinfo == null || string.IsNullOrWhiteSpace(settingsinfo.Id))
            {
                return new ToResultJson(0, "250502");
            }
            // A CustomerNum of 0 or less is treated as 1, so every capacity sum below adds at
            // least one person.
            dto.CustomerNum = dto.CustomerNum > 0 ? dto.CustomerNum : 1;
            var memberinfo = new MemCard();//选择的会员
            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                // If the member has a WeChat binding, its OpenID replaces whatever the caller
                // sent. Without one, dto.OpenID is kept as given.
                var wxmemberobj = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == dto.MemID && p.AppType == (int)EAppType.微信, true);//微信openid
                if (wxmemberobj != null)
                {
                    dto.OpenID = wxmemberobj.OpenID;
                }
                memberinfo = _MemCardRepository.Single(p => p.Id == dto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
                if (memberinfo == null)
                {
                    return new ToResultJson(0, "300031", "会员状态异常");
                }
                // The card "0000" is the shared guest card, so state and expiry checks are skipped
                // for it. A PassDate of 0 means the card has no expiry.
                if (memberinfo != null && memberinfo.CardID != "0000")
                {
                    if (memberinfo.State != 0)
                    {
                        return new ToResultJson(0, "300031", "会员状态异常");
                    }
                    if (memberinfo.PassDate != 0 && memberinfo.PassDate < DateTime.Now.ToShortValue())
                    {
                        return new ToResultJson(0, "300137", "会员已过期");
                    }
                }
            }
            else
            {
                // With no member chosen, the order falls back to the company's guest card. The
                // OpenID is cleared only when the order previously belonged to someone other than
                // the guest, so a guest order keeps its OpenID across edits.
                var guestinfo = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
                if (orderinfo_bak.MemID != guestinfo.Id)
                {
                    dto.OpenID = "";
                }
                memberinfo = guestinfo;
            }

            ReservationTechnician tecModel = null;
            if (!string.IsNullOrWhiteSpace(dto.TecID))
            {
                // A technician must be working (state 1) and have at least one project listed. The
                // project list is split later to find that technician's conflicting orders.
                tecModel = new ReservationTechnicianService(_WorkContext).GetByID(dto.TecID);
                if (tecModel == null)
                {
                    return new ToResultJson(0, "250505");
                }
                if (tecModel.TechnicianState != 1)
                {
                    return new ToResultJson(0, "250015", I18n.T("服务员工已休息"));
                }
                if (string.IsNullOrWhiteSpace(tecModel.Projects))
                {
                    return new ToResultJson(0, "250509");
                }
            }

            var now = DateTime.Now;
            // These are the shop's other active orders, excluding discarded, completed and this
            // one. They feed both the slot-capacity checks and the daily order cap.
            var shopOrders = _ReservationOrderRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == orderinfo.ShopID && p.Status != (int)EReservationOrderStatus.弃单 && p.Status != (int)EReservationOrderStatus.已完成 && p.Id != orderinfo.Id);
            // TimeSlot must look like "HH:mm-HH:mm". For "09:00-10:30", sdate is "0900" and edate
            // "1030". A slot without '-' throws rather than returning an error.
            string sdate = dto.TimeSlot.Split('-')[0].Replace(":", "");
            string edate = dto.TimeSlot.Split('-')[1].Replace(":", "");
            // stime is the ResDate digits followed by 0900 and "00" seconds, giving one number
            // that can be compared directly with now.ToLongValue().
            string stime = dto.ResDate.ToString() + sdate.ToString() + "00";
            string etime = dto.ResDate.ToString() + edate.ToString() + "00";
            //预约时间不能小于当前时间
            if (now.ToLongValue() > long.Parse(stime) || now.ToLongValue() > long.Parse(etime))
            {
                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(预约时间小于当前时间)"));
            }
            //最多可提前预约天数
            if (now.AddDays(settingsinfo.WithMostAdvanceDays).ToShortValue() < dto.ResDate)
            {
                return new ToResultJson(0, "250503", $"最多可以提前{settingsinfo.WithMostAdvanceDays}天预约");
            }
            //最少需提前预约小时数
            if (settingsinfo.WithLeastAdvanceHour > 0 && now.AddHours(settingsinfo.WithLeastAdvanceHour).ToLongValue() > long.Parse(stime))
            {
                return new ToResultJson(0, "250504", $"最少需要提前{settingsinfo.WithLeastAdvanceHour}小时预约");
            }

            // DayOfWeek counts Sunday as 0, so index 0 is "周日". The resulting label must match the
            // Cycle text stored in the weekly schedule.
            string[] weekarr = { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
            string week = weekarr[Convert.ToInt32(long.Parse(stime).ToDateTimeByLong().DayOfWeek)];
            if (!string.IsNullOrWhiteSpace(settingsinfo.ReservationTime))
            {
                var lreservation = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(settingsinfo.ReservationTime);
                // IsEnable 0 marks a usable day. The schedule is rejected outright when no day is
                // usable, and the requested weekday is rejected when it is missing or marked 1.
                if (lreservation == null || !lreservation.Any(p => p.IsEnable == 0))
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(未设置可预约时间)"));
                }

                ReservationTimeDto reservationmodel = lreservation.Where(p => p.Cycle == week).FirstOrDefault();
                if (reservationmodel == null || reservationmodel.IsEnable == 1)
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(未设置可预约时间)"));
                }
                int istarttime = int.Parse(reservationmodel.StartTime.Replace(":", ""));
                int iendtime = int.Parse(reservationmodel.EndTime.Replace(":", ""));

                // Both ends of the slot must fall inside the day's opening hours, compared as HHmm
                // integers. With hours 09:00-18:00, a slot of 17:30-18:30 fails because 1830 >
                // 1800.
                if (int.Parse(sdate) < istarttime || int.Parse(sdate) > iendtime || int.Parse(edate) < istarttime || int.Parse(edate) > iendtime)
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(不在可预约时间内)"));
                }
            }

            if (!string.IsNullOrWhiteSpace(settingsinfo.NoReservationTime))
            {
                var lnoreservation = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(settingsinfo.NoReservationTime);
                if (lnoreservation != null && lnoreservation.Any())
                {
                    foreach (var nodto in lnoreservation)
                    {
                        if (nodto.Type == 1)
                        {
                            //按不可预约期间查询
                            if (string.IsNullOrWhiteSpace(nodto.NoBookingSartTime) || string.IsNullOrWhiteSpace(nodto.NoBookingEndTime))
                            {
                                continue;
                            }
                            // A range-type block covers whole days and includes both ends. Entries
                            // missing either end are skipped, not treated as open-ended.
                            long slongTime = Convert.ToDateTime(nodto.NoBookingSartTime + " 00:00:00").ToShortValue();
                            long elongTime = Convert.ToDateTime(nodto.NoBookingEndTime + " 23:59:59").ToShortValue();
                            if (dto.ResDate >= slongTime && dto.ResDate <= elongTime)
                            {
                                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(在不可预约时间内)"));
                            }
                        }
                        else
                        {
                            //按日期不可预约查询
                            if (!string.IsNullOrWhiteSpace(nodto.NoBookingDate))
                            {
                                // Day is the day of the month without padding, such as "5".
                                // NoBookingDate entries must therefore be written like "5,15";
                                // "05" or " 15" would not match.
                                string ndate = long.Parse(stime).ToDateTimeByLong().Day.ToString();
                                if (nodto.NoBookingDate.Split(',').ToArray().Contains(ndate))
                                {
                                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(在不可预约时间内)"));
                                }
                            }
                        }
                    }
                }
            }
            //can't submit for same time if it's already otherwise reserved
            var sameDayOrders = shopOrders.Where(p => p.BillMode == dto.BillMode && p.ResDate == dto.ResDate && p.Status != (int)EReservationOrderStatus.已到店 && p.Id != orderinfo.Id);
            // Without a service item, none of the project-specific filters apply. Every same-day
            // order with the same BillMode that is not yet at the shop then reaches the overlap
            // count below.
            if (itemmodel != null)
            {
                if (dto.BillMode == (int)EShopMode.Person)
                {
                    if (string.IsNullOrWhiteSpace(dto.TecID))
                    {
                        //按项目预约
                        sameDayOrders = sameDayOrders.Where(p => p.ProjectID == itemmodel.Id && string.IsNullOrEmpty(p.TecID)).ToList();

                        if ((sameDayOrders == null || sameDayOrders.Count() <= 0) && itemmodel.AvailableTimes > 0 && itemmodel.AvailableTimes < dto.CustomerNum)
                        {

                            //预约次数不足
                            return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(预约次数不足)"));
                        }
                    }
                    else
                    {
                        // For a booking with a technician, conflicts are technician orders for any
                        // project that technician offers. The first check sums CustomerNum only
                        // for orders with this technician in the exact same slot. For example,
                        // with AvailableTimes 2, one existing person plus a party of 2 gives 3 >
                        // 2, so the booking is rejected.
                        string[] rIds = tecModel.Projects.Split(',').ToArray();
                        sameDayOrders = sameDayOrders.Where(p => rIds.Contains(p.ProjectID) && !string.IsNullOrEmpty(p.TecID)).ToList();

                        //按服务员工预约
                        if (itemmodel.AvailableTimes > 0)
                        {
                            if (sameDayOrders.Where(p => p.TecID == tecModel.Id && p.ResDate == dto.ResDate && p.TimeSlot == dto.TimeSlot).Sum(m => m.CustomerNum) + dto.CustomerNum > itemmodel.AvailableTimes)
                            {
                                //可用服务员工不足
                                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(可用服务员工不足)"));
                            }
                        }
                    }
                }
                else
                {
                    // In room mode, any order for the same room in the identical slot is rejected
                    // straight away. Partial overlaps are caught by the loop below.
                    sameDayOrders = sameDayOrders.Where(p => p.ProjectID == itemmodel.Id).ToList();
                    if (sameDayOrders.Any(p => p.ResDate == dto.ResDate && p.TimeSlot == dto.TimeSlot))
                    {
                        return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(房台已被预约)"));
                    }
                }
            }

            // After this point sameDayOrders also holds orders from other time slots on that day, so the
            // overlap test filters out the ones that do not collide.
            if (sameDayOrders != null && sameDayOrders.Any())
            {
                int ocount = 0;
                foreach (var opitem in sameDayOrders)
                {
                    int ostart = int.Parse(opitem.TimeSlot.Split('-')[0].Replace(":", ""));
                    int oend = int.Parse(opitem.TimeSlot.Split('-')[1].Replace(":", ""));
                    // Slots collide when each starts before the other ends. A new 0900-1030 slot
                    // hits an existing 1000-1100 but not 1030-1100, since 1030 > 1030 is false, so
                    // back-to-back slots are allowed.
                    if (int.Parse(edate) > ostart && int.Parse(sdate) < oend)
                    {
                        // Project-only orders in person mode use up capacity by head count, while
                        // technician or room orders count as one booking each.
                        if (opitem.BillMode == (int)EShopMode.Person && string.IsNullOrWhiteSpace(opitem.TecID))
                        {
                            ocount += opitem.CustomerNum;
                        }
                        else
                        {
                            ocount += 1;
                        }
                    }
                }
                if (dto.BillMode == (int)EShopMode.Room)
                {
                    if (ocount > 0)
                    {
                        return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(房台已被预约)"));
                    }
                }
                else if (itemmodel != null)
                {
                    if (!string.IsNullOrWhiteSpace(dto.TecID))
                    {
                        //按服务员工预约
                        int total = 0;
                        // Availability is recomputed by the item service for the whole shop day.
                        // The weekday is passed without its "周" prefix, and this order's Id is
                        // passed as the last argument.
                        var ritem = new ReservationItemService(_WorkContext).GetRTechnicianList(settingsinfo, dto.ResDate, 1, 999, "", itemmodel
                            , dto.TimeSlot.Split('-')[0], dto.TimeSlot.Split('-')[1], week.Replace("周", ""), out total, orderinfo.Id);
                        if (total <= 0)
                        {
                            return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(可用服务员工不足)"));
                        }
                        RTechnicianDto model = ritem.Where(s => s.tecId == dto.TecID).FirstOrDefault();
                        // Available -1 is treated as unlimited. If the chosen technician is
                        // missing from the returned list, this check is skipped.
                        if (model != null && dto.CustomerNum > model.Available && model.Available != -1)
                        {
                            return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(可用服务员工不足)"));

                        }
                    }
                    else
                    {
                        // For a project-only booking, overlapping head count plus the new party
                        // must not exceed AvailableTimes. For example, with a limit of 4, 3
                        // overlapping people and a party of 2, 5 > 4 rejects the booking.
                        if (itemmodel.AvailableTimes > 0 && itemmodel.AvailableTimes < ocount + dto.CustomerNum)
                        {
                            //预约次数不足
                            return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(预约次数不足)"));
                        }
                    }
                }
            }

            // Keeping the same member skips the daily cap, so editing an order never counts
            // against its own customer.
            if (orderinfo.MemID != dto.MemID)
            {
                //检查是否重复下单多
                if (settingsinfo.WithMostTimes > 0)
                {
                    // These bounds cover today's creation times from 000000 to 235959, based on
                    // when the edit happens rather than on ResDate.
                    long sordernumtime = long.Parse(now.ToShortValue().ToString() + "000000");
                    long eordernumtime = long.Parse(now.ToShortValue().ToString() + "235959");
                    var ordernumarr = shopOrders.Where(p => p.CreateTime >= sordernumtime && p.CreateTime <= eordernumtime);
                    int ordernum = 0;
                    // Mini-program bookings are matched by OpenID, and also by member Id for real
                    // members. Other sources count only real members; guests from those sources
                    // always get 0 and are never capped.
                    if (dto.Source == (int)EReservationSource.微信小程序)
                    {
                        if (memberinfo.CardID == "0000")
                        {
                            if (ordernumarr.Any(p => p.OpenID == dto.OpenID))
                            {
                                ordernum = ordernumarr.Where(p => p.OpenID == dto.OpenID).Count();
                            }
                        }
                        else
                        {
                            if (ordernumarr.Any(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id))
                            {
                                ordernum = ordernumarr.Where(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id).Count();
                            }
                        }
                    }
                    else
                    {
                        if (memberinfo.CardID != "0000")
                        {
                            if (string.IsNullOrWhiteSpace(dto.OpenID))
                            {
                                ordernum = ordernumarr.Where(p => p.MemID == memberinfo.Id).Count();
                            }
                            else
                            {
                                ordernum = ordernumarr.Where(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id).Count();
                            }
                        }
                    }
                    if (ordernum >= settingsinfo.WithMostTimes)
                    {
                        return new ToResultJson(0, "250011", I18n.T("您当天的预约次数已达到最大值"));
                    }
                }
            }

            // On the guest path memberinfo is guestinfo; on the member path a missing card has
            // already returned an error above.
            orderinfo.MemID = memberinfo.Id;
            orderinfo.Mobile = dto.Mobile;
            orderinfo.CustomerName = dto.CustomerName;
            orderinfo.CustomerAddress = dto.CustomerAddress;
            orderinfo.ProjectID = dto.ProjectID;
            // Without a service item, GoodsName keeps its previous value even though ProjectID is
            // overwritten.
            if (itemmodel != null)
            {
                orderinfo.GoodsName = itemmodel.BillMode == (int)EShopMode.Room ? itemmodel.RoomName : itemmodel.GoodsName;
            }
            orderinfo.Remark = dto.Remark;
            orderinfo.TimeSlot = dto.TimeSlot;
            orderinfo.ResDate = dto.ResDate;
            orderinfo.TecID = dto.TecID;
            orderinfo.OpenID = dto.OpenID;
            orderinfo.CustomerNum = dto.CustomerNum;
            orderinfo.ServiceMode = dto.ServiceMode;

            // The update is only staged here. It reaches storage together with the deposit change
            // at the Commit below.
            _ReservationOrderRepository.Update(orderinfo);
            if (orderinfo_bak.MemID != orderinfo.MemID)
            {
                string memid = orderinfo.MemID;
                // A blank member Id falls back to the guest card from MemCardService, so deposits
                // tied to this BillCode are moved to some card whenever one can be found.
                if (string.IsNullOrWhiteSpace(memid))
                {
                    var gmodel = new MemCardService(_WorkContext).GetGuest();
                    if (gmodel != null)
                    {
                        memid = gmodel.Id;
                    }
                }
                new AdvanceChargeService(_WorkContext).UpdateDepositList(orderinfo.BillCode, memid, (int)ESource.预约);
            }

            var result = new ToResultJson();
            // The log is written whether or not the commit succeeded, with the commit result
            // recorded as its status byte.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            //创建日志              
            CreateLog(orderinfo_bak, orderinfo, ActionsType.Edit, I18n.T("修改预约订单"), "", (byte)result.status);
            if (result.status == 1)
            {
                result = new ToResultJson(1, "000000", I18n.T("预约编辑成功"));
                // The caller receives the BillCode in extend to identify the edited order.
                result.extend = orderinfo.BillCode;
                return result;
            }
            return new ToResultJson(0, "009902", I18n.T("预约编辑失败"));
        }
    }
}

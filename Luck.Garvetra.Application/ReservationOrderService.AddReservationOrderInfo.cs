/*
 * Validates a booking request and stores it as a reservation order, or returns the first failing
 * check as a ToResultJson with status 0 and a code. The checks run in a fixed order: service item,
 * shop booking settings, member, technician, time window and blackout dates, slot capacity against
 * existing orders, and the daily per-customer limit. If the request passes, the order gets an id,
 * bill code and unique redemption code, and is flagged when its total differs from the list price.
 * Deposit payments may then be deducted, and everything is committed together. A notification is
 * sent only after a successful commit.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// Every early return happens before anything is created or committed. The only writes that
        /// come before the commit are the deposit charge calls in the advance-payment section.
        /// </summary>
        public ToResultJson AddReservationOrderInfo(PayReservationOrderInputDto inputDto)
        {
            var dto = new ReservationOrderInfoInputDto();
            dto = inputDto.Order;
            //判断
            ReservationItem itemmodel = null;
            // ProjectID is optional. Without it, itemmodel stays null, and every item-based
            // capacity and pricing check below is skipped.
            if (!string.IsNullOrWhiteSpace(dto.ProjectID))
            {
                itemmodel = new ReservationItemService(_WorkContext).GetByID(dto.ProjectID);
                if (itemmodel == null || itemmodel.IsDelete == 1)
                {
                    return new ToResultJson(0, "250204", I18n.T("服务项目已删除"));
                }
                if (itemmodel.State == 1)
                {
                    return new ToResultJson(0, "250206", I18n.T("服务项目已停用"));
                }
            }
            //预约设置
            var model = new ReservationSettingsService(_WorkContext).FindInfoByShopID("");
            // Settings are required. They supply the advance-day and advance-hour limits, weekly
            // opening hours, blackout dates and the daily booking limit used below.
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "250502");
            }
            // A count of zero or less becomes 1, so later capacity sums and price products never
            // use zero guests.
            dto.CustomerNum = dto.CustomerNum > 0 ? dto.CustomerNum : 1;
            var memberinfo = new MemCard();
            // Source 4 must carry an OpenID and may resolve MemID from the linked WeChat member
            // record. Other sources go the other way and fill OpenID from MemID when a link
            // exists.
            if (dto.Source == 4)
            {
                //如果openid为空
                if (string.IsNullOrWhiteSpace(dto.OpenID))
                {
                    return new ToResultJson(0, "009904", "OpenID不能为空");
                }
                //如果会员id为空 则通过openid获取
                if (string.IsNullOrWhiteSpace(dto.MemID))
                {
                    //验证
                    var wxuser = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.OpenID == dto.OpenID && p.AppType == 0);
                    if (wxuser != null)
                    {
                        dto.MemID = wxuser.MemID;
                    }
                }
            }
            else //其他渠道获取openid
            {
                // Only links with AppType 0 are used in both directions. If no link is found, the
                // field is left as it came in.
                if (!string.IsNullOrWhiteSpace(dto.MemID))
                {
                    //验证
                    var wxuser = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == dto.MemID && p.AppType == 0);
                    if (wxuser != null)
                    {
                        dto.OpenID = wxuser.OpenID;
                    }
                }
            }

            // With a MemID, that member's card is loaded. Without one, the company's shared
            // walk-in card with CardID "0000" is used, so every order still gets a MemID.
            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                //验证会员
                memberinfo = _MemCardRepository.Single(p => p.Id == dto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                // State and expiry are checked only for real member cards. The walk-in card skips
                // both checks.
                if (memberinfo != null && memberinfo.CardID != "0000")
                {
                    if (memberinfo.State != 0)
                    {
                        return new ToResultJson(0, "300031", "会员状态异常");

                    }
                    // A PassDate of 0 means the card never expires. Otherwise PassDate is compared
                    // numerically with today's short date value.
                    if (memberinfo.PassDate != 0 && memberinfo.PassDate < DateTime.Now.ToShortValue())
                    {
                        return new ToResultJson(0, "300137", "会员已过期");

                    }
                }
            }
            else
            {
                //散客
                memberinfo = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            }
            // Reached when the MemID matched no undeleted card, or when the company has no walk-in
            // card.
            if (memberinfo == null)
            {
                return new ToResultJson(0, "009902", I18n.T("预约失败"));
            }
            ReservationTechnician tecModel = null;
            //验证技师信息
            if (!string.IsNullOrWhiteSpace(dto.TecID))
            {
                // The technician must exist, have TechnicianState 1, and have a non-empty Projects
                // list. That list is split by commas later to filter existing orders.
                tecModel = new ReservationTechnicianService(_WorkContext).GetByID(dto.TecID);
                //验证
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

            //判断时间合法性  验证是否在预约时段
            DateTime current = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // TimeSlot is expected as "HH:mm-HH:mm". Removing colons turns "09:30-11:00" into
            // "0930" and "1100", which are compared as integers below.
            var startTimeSlot = dto.TimeSlot.Split('-')[0].Replace(":", "");
            var endTimeSlot = dto.TimeSlot.Split('-')[1].Replace(":", "");
            // Appending "00" seconds to ResDate and the HHmm digits builds a number with the same
            // digit layout as current.ToLongValue(). The request is rejected if either its start
            // or its end is already in the past.
            var sstymd = dto.ResDate.ToString() + startTimeSlot.ToString() + "00";//开始时间y年月日+时段中的小时分钟
            var endymd = dto.ResDate.ToString() + endTimeSlot.ToString() + "00";//结束时间y年月日+时段中的小时分钟

            //根据预约日期与时段 判断该时段是否已过期
            if (current.ToLongValue() > long.Parse(sstymd) || current.ToLongValue() > long.Parse(endymd))
            {
                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(预约时间小于当前时间)"));
            }

            //是否在最大预约范围内
            if (current.AddDays(model.WithMostAdvanceDays).ToShortValue() < dto.ResDate)
            {
                // Reached when today plus WithMostAdvanceDays, as a short date, is still earlier
                // than ResDate. For example, with 7 days allowed, a date 8 days ahead fails.
                return new ToResultJson(0, "250503", string.Format("最多可以提前{0}天预约", model.WithMostAdvanceDays));
            }
            //最少提前预约时间
            if (model.WithLeastAdvanceHour > 0 && current.AddHours(model.WithLeastAdvanceHour).ToLongValue() > long.Parse(sstymd))
            {
                // Applies only when WithLeastAdvanceHour is positive. With 2 hours, a slot
                // starting 90 minutes from now is refused.
                return new ToResultJson(0, "250504", string.Format("最少需要提前{0}小时预约", model.WithLeastAdvanceHour));
            }
            //是否在预约时段中
            //是否是可预约时间
            var week = new string[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" }[Convert.ToInt32(long.Parse(sstymd).ToDateTimeByLong().DayOfWeek)];
            // DayOfWeek is 0 for Sunday, which is why the name array starts with "周日". The chosen
            // name must match a Cycle entry exactly.
            if (!string.IsNullOrWhiteSpace(model.ReservationTime))
            {
                var reservarticletime = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(model.ReservationTime);
                // In these entries IsEnable 0 means open and 1 means closed. At least one open day
                // must exist, and the requested weekday must be one of the open ones.
                if (reservarticletime == null || !reservarticletime.Any(p => p.IsEnable == 0))
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(未设置可预约时间)"));
                }
                var cycle = reservarticletime.FirstOrDefault(p => p.Cycle == week);
                if (cycle == null || cycle.IsEnable == 1)
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(未设置可预约时间)"));
                }
                // The opening and closing times become HHmm integers, for example 09:00-18:00
                // gives 900 and 1800.
                var stime = int.Parse(cycle.StartTime.Replace(":", ""));
                var etime = int.Parse(cycle.EndTime.Replace(":", ""));
                // Both ends of the slot must fall inside the day's hours, inclusive. For example,
                // 17:30-18:30 is refused against 900-1800 because 1830 exceeds 1800.
                if (int.Parse(startTimeSlot) < stime || int.Parse(startTimeSlot) > etime || int.Parse(endTimeSlot) < stime || int.Parse(endTimeSlot) > etime)
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(不在可预约时间内)"));
                }
            }
            //是否有不可预约时间
            if (!string.IsNullOrWhiteSpace(model.NoReservationTime))
            {
                var noreservarticletime = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(model.NoReservationTime);
                if (noreservarticletime != null && noreservarticletime.Any())
                {
                    // The blackout list mixes two kinds of entry. Type 1 is an inclusive date
                    // range. Any other type lists days of the month that are closed in every
                    // month.
                    foreach (NoReservationTimeDto time in noreservarticletime)
                    {
                        //时间段
                        if (time.Type == 1)
                        {
                            // A range missing either bound is ignored rather than rejected.
                            if (string.IsNullOrWhiteSpace(time.NoBookingSartTime) || string.IsNullOrWhiteSpace(time.NoBookingEndTime))
                            {
                                continue;
                            }
                            else
                            {
                                // The start is padded to midnight and the end to 23:59:59 before
                                // reduction to short dates, so both boundary dates are blocked.
                                var srt = Convert.ToDateTime(time.NoBookingSartTime + " 00:00:00").ToShortValue();
                                var emt = Convert.ToDateTime(time.NoBookingEndTime + " 23:59:59").ToShortValue();
                                if (dto.ResDate >= srt && dto.ResDate <= emt)
                                {
                                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(在不可预约时间内)"));
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(time.NoBookingDate))
                            {
                                var cday = long.Parse(sstymd).ToDateTimeByLong().Day;
                                // The day of month is matched as text. Day.ToString() gives "5",
                                // not "05", so entries must be written without leading zeros to
                                // match.
                                if (time.NoBookingDate.Split(',').ToArray().Contains(cday.ToString()))
                                {
                                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(在不可预约时间内)"));
                                }
                            }
                        }
                    }
                }
            }

            // Loads every order for this company and shop except statuses 5 and 6 into memory. It
            // is reused for slot conflicts and for the daily limit.
            var lstorder = _ReservationOrderRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Status != 5 && p.Status != 6).ToList();
            // Conflicts are considered only for orders with the same BillMode and date, status
            // other than 2, and IsNoProject 0. When no item was given, this whole set is checked
            // for overlaps below.
            var datasource = lstorder.Where(p => p.BillMode == dto.BillMode && p.ResDate == dto.ResDate && p.Status != 2).Where(p => p.IsNoProject == 0);
            if (itemmodel != null)
            {
                // BillMode 0 books people onto a service. Any other mode books a room or table,
                // and the item's RoomName becomes the order name.
                if (dto.BillMode == 0)
                {
                    // Without a technician, only the same project's unassigned orders compete for
                    // capacity.
                    if (string.IsNullOrWhiteSpace(dto.TecID))
                    {
                        //不选技师 当前项目下该时间已被预约
                        datasource = datasource.Where(p => p.ProjectID == itemmodel.Id && string.IsNullOrEmpty(p.TecID)).ToList();
                    }
                    else
                    {
                        //选技师 技师有该服务
                        var rIds = tecModel.Projects.Split(',').ToArray();
                        // With a technician, the pool becomes every assigned order whose project
                        // is among the services this technician offers. It is not limited to this
                        // technician.
                        datasource = datasource.Where(p => rIds.Contains(p.ProjectID) && !string.IsNullOrEmpty(p.TecID)).ToList();
                        // Counts guests already booked with this exact technician, project and
                        // identical slot text. AvailableTimes 0 means unlimited. For example, with
                        // AvailableTimes 3 and guests 2+1 already booked, 3-3=0 and the slot is
                        // refused.
                        var projectTecId = datasource.Where(p => p.ProjectID == itemmodel.Id && p.TecID == tecModel.Id && p.ResDate == dto.ResDate && p.TimeSlot == dto.TimeSlot).ToList();
                        //是否有其他项目预约该技师
                        if (projectTecId.Count > 0)
                        {
                            //判断可用次数 可用次数不为0 小于等于0 时不可预约(不允许超预约)
                            if (itemmodel.AvailableTimes - projectTecId.Sum(s => s.CustomerNum) <= 0 && itemmodel.AvailableTimes != 0)
                            {
                                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(服务员工已被预约)"));
                            }
                        }
                    }
                }
                else
                {
                    //房台 当前项目下该时间已被预约
                    datasource = datasource.Where(p => p.ProjectID == itemmodel.Id).ToList();
                    // A room or table with an order on the exact same slot is refused here.
                    // Partial overlaps are caught by the loop below.
                    if (datasource.Any(p => p.ResDate == dto.ResDate && p.TimeSlot == dto.TimeSlot))
                    {
                        return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(房台已被预约)"));
                    }
                }
            }
            //时间段
            //该项目下自己已预约当前时间 
            if (datasource != null && datasource.Any())
            {
                //时间段在此时间中已被预约或项目已被预约
                var count = 0;
                // The capacity checks after this loop run only when at least one candidate order
                // exists on the date. An empty pool skips them, including the technician
                // availability lookup.
                foreach (var item in datasource)
                {
                    var itemssTime = int.Parse(item.TimeSlot.Split('-')[0].Replace(":", ""));
                    var itemseTime = int.Parse(item.TimeSlot.Split('-')[1].Replace(":", ""));
                    // Slots overlap when the new end is after the old start and the new start is
                    // before the old end. For example, 11:00-12:00 against 10:00-11:00 gives 1100
                    // < 1100, which is false, so back-to-back slots do not collide.
                    if (int.Parse(endTimeSlot) > itemssTime && int.Parse(startTimeSlot) < itemseTime)
                    {
                        //如果选择的是随机服务员工且项目存在多个可用次数
                        if (item.BillMode == 0 && string.IsNullOrWhiteSpace(item.TecID))
                        {
                            // Unassigned BillMode 0 orders consume capacity per guest. Every other
                            // overlapping order counts once.
                            count += item.CustomerNum;
                        }
                        else
                        {
                            count++;
                        }
                    }
                }
                //房台
                if (dto.BillMode == 1)
                {
                    // Any overlap at all blocks a room or table.
                    if (count > 0)
                    {
                        return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(房台已被预约)"));
                    }
                }
                else
                {
                    //时间
                    if (itemmodel != null)
                    {
                        if (!string.IsNullOrWhiteSpace(dto.TecID))
                        {
                            //判断技师是否可用
                            var availableNum = 0;
                            // Asks the item service for technician availability over this slot and
                            // weekday, with the "周" prefix removed. It uses page 1 with up to 999
                            // rows and returns the total available count through availableNum.
                            var tecs = new ReservationItemService(_WorkContext).GetRTechnicianList(model, dto.ResDate, 1, 999, "", itemmodel, dto.TimeSlot.Split('-')[0], dto.TimeSlot.Split('-')[1], week.Replace("周", ""), out availableNum);
                            if (availableNum <= 0)
                            {
                                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(可用服务员工不足)"));
                            }
                            var tec = tecs.Where(s => s.tecId == dto.TecID).FirstOrDefault();
                            if (tec != null)
                            {
                                // Available -1 means no limit. Otherwise the guest count may not
                                // exceed the chosen technician's remaining capacity. If the
                                // technician is absent from the returned list, this check is
                                // skipped.
                                if (dto.CustomerNum > tec.Available && tec.Available != -1)
                                {
                                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(可用服务员工不足)"));
                                }
                            }
                        }
                        else
                        {
                            // Applies only to a positive AvailableTimes. For example, with 5
                            // allowed, 4 already overlapping and 2 new guests, 6 > 5 and the
                            // booking is refused.
                            if (itemmodel.AvailableTimes > 0 && itemmodel.AvailableTimes < (count + dto.CustomerNum))
                            {
                                return new ToResultJson(0, "250013", I18n.T("当前时段不可预约(预约次数不足)"));
                            }
                        }
                    }
                }
            }

            if (model.WithMostTimes > 0)
            {
                //判断当日预约是否超过最大预约数 通过手机号来判断
                var sordernumtime = long.Parse(current.ToShortValue().ToString() + "000000");
                // Today's bounds are the short date followed by 000000 and 235959, matching the
                // numeric CreateTime layout. This counts orders created today, not orders for
                // ResDate.
                var eordernumtime = long.Parse(current.ToShortValue().ToString() + "235959");
                var orderdata = lstorder.Where(p => p.CreateTime >= sordernumtime && p.CreateTime <= eordernumtime);
                // Orders are counted across all projects in lstorder. Walk-in bookings from
                // sources other than 4 leave othercount at 0, so the limit never stops them.
                var othercount = 0;
                //如果是小程序
                if (dto.Source == 4)
                {
                    // A source 4 walk-in is identified only by OpenID. A member matches on OpenID
                    // or on the card id.
                    if (memberinfo.CardID == "0000")
                    {
                        //验证是否是会员 如果会员还要验证会员号是否存在
                        if (orderdata.Any(p => p.OpenID == dto.OpenID))
                        {
                            othercount = orderdata.Count(p => p.OpenID == dto.OpenID);
                        }
                    }
                    else
                    {
                        if (orderdata.Any(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id))
                        {
                            othercount = orderdata.Count(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id);
                        }
                    }
                }
                else //其他渠道
                {
                    // For other channels, OpenID is added to the match only when the request
                    // carries one. Otherwise only MemID counts.
                    if (memberinfo.CardID != "0000")
                    {
                        //　判断是否有openid
                        if (string.IsNullOrWhiteSpace(dto.OpenID))
                        {
                            othercount = orderdata.Count(p => p.MemID == memberinfo.Id);
                        }
                        else
                        {
                            othercount = orderdata.Count(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id);
                        }
                    }
                }
                // The limit is reached when existing orders already equal WithMostTimes. For
                // example, with a limit of 2, a third booking today is refused.
                if (othercount >= model.WithMostTimes)
                {
                    return new ToResultJson(0, "250011", I18n.T("您当天的预约次数已达到最大值"));
                }
            }
            var dbmodel = new ReservationOrder();
            // The bill code is derived from the newly generated id, so the id must be assigned
            // first.
            dbmodel.Id = IdWorker.Current.nextId();
            dbmodel.BillCode = SingleNumGenerator.AutoGenerateBillCode(dbmodel.Id, BillTypeEnum.预约单);
            dbmodel.MemID = memberinfo.Id;
            dbmodel.Mobile = dto.Mobile;
            dbmodel.CustomerName = dto.CustomerName;
            dbmodel.CustomerAddress = dto.CustomerAddress;
            dbmodel.ProjectID = dto.ProjectID;
            if (itemmodel != null)
            {
                dbmodel.GoodsName = itemmodel.BillMode == 1 ? itemmodel.RoomName : itemmodel.GoodsName;
            }
            dbmodel.Remark = dto.Remark;
            dbmodel.Source = dto.Source;
            //生成核销码
            dbmodel.ResCode = GetVolumeCode();
            // The redemption code is regenerated until no order in the company already uses it.
            // Each loop pass queries the repository again.
            var resdata = _ReservationOrderRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID);
            while (resdata.Any(p => p.ResCode == dbmodel.ResCode))
            {
                dbmodel.ResCode = GetVolumeCode();
            }
            dbmodel.Status = 0;
            if (dbmodel.Source == 4 || dbmodel.Source == 5)
            {
                dbmodel.Status = dto.Status;
            }
            dbmodel.CompID = _WorkContext.CompID;
            dbmodel.ShopID = _WorkContext.ShopID;
            dbmodel.CreateUid = _WorkContext.UID;
            dbmodel.CreateTime = current.ToLongValue();
            dbmodel.TimeSlot = dto.TimeSlot;
            dbmodel.ResDate = dto.ResDate;
            dbmodel.TecID = dto.TecID;
            dbmodel.OpenID = dto.OpenID;
            dbmodel.PushDate = 0;
            dbmodel.CustomerNum = dto.CustomerNum;
            dbmodel.BillMode = dto.BillMode;
            dbmodel.ServiceMode = dto.ServiceMode;
            dbmodel.IsNoProject = 0;
            dbmodel.OldMoney = dto.OldMoney;
            dbmodel.TotalMoney = dto.TotalMoney;
            dbmodel.Status = dto.Status;
            // For BillMode 0 the expected total is guests times unit price. For example, 2 × 50 =
            // 100, so a TotalMoney of 90 sets IsPriceChange.
            if (dbmodel.BillMode == 0)
            {
                //是否调价 计算总金额 = 原价*数量
                var totalmoney = (decimal)dbmodel.CustomerNum * dbmodel.OldMoney;
                if (totalmoney != dbmodel.TotalMoney)
                {
                    dbmodel.IsPriceChange = 1;
                }
            }
            else
            {
                //计算总分钟
                var sst = dbmodel.TimeSlot.Split('-')[0].Replace(":", "");
                // For room bookings the duration comes from the slot. An end of "2400" cannot be
                // parsed as a time of day, so it is turned into midnight of the next day.
                var ent = dbmodel.TimeSlot.Split('-')[1].Replace(":", "");
                var dsst = long.Parse(dbmodel.ResDate.ToString() + sst.ToString() + "00");
                var dent = 0L;
                if (ent == "2400")
                {
                    dent = (long.Parse(dbmodel.ResDate.ToString() + "000000").ToDateTimeByLong()).AddDays(1).ToLongValue();
                }
                else
                {
                    dent = long.Parse(dbmodel.ResDate.ToString() + ent.ToString() + "00");
                }
                // Both numbers are formatted back into date strings so their difference can be
                // taken as a TimeSpan.
                DateTime dssd = DateTime.Parse(dsst.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                DateTime dend = DateTime.Parse(dent.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                var tsp = dend.Subtract(dssd);
                // Without an item, one unit is one minute. Otherwise it is the item's TimeInterval
                // in minutes.
                var inter = 1;
                if (itemmodel != null)
                {
                    inter = (int)itemmodel.TimeInterval;
                }
                // Integer division drops partial units. For example, 10:00-12:00 is 120 minutes;
                // at 30 minutes per unit and 20 per unit, the expected total is 4 × 20 = 80, and
                // 100 minutes would also give 3 units.
                var timecount = (int)tsp.TotalMinutes / inter;
                var totalmoney = dbmodel.OldMoney * timecount;

                //是否调价 计算总金额 = 原价*单位/计算总分钟除以单位
                if (totalmoney != dbmodel.TotalMoney)
                {
                    dbmodel.IsPriceChange = 1;
                }
            }
            var billToResultJson = new ToResultJson();
            // Deposit deduction happens only when the company's module list contains the
            // advance-payment module key.
            if (_WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))////判断是否有预存模块
            {
                var paymentAmount = 0.0m;
                var payments = new List<DepositPaymentDto>();
                payments = inputDto.Payments;
                if (payments != null)
                {
                    // ChangeType 0 entries are charged only when PayAmount is positive. ChangeType
                    // 1 entries are always processed.
                    foreach (var payItem in payments)
                    {
                        //实扣预存大于0，存在扣预存的才进入，或者赠送预存
                        if (payItem.ChangeType == 0 && payItem.PayAmount > 0 || payItem.ChangeType == 1)
                        {
                            var cardId = IdWorker.Current.nextId();
                            var advanceOrder = new ReservationOrderAdvanceChargeDto();
                            advanceOrder.BillCode = dbmodel.BillCode;
                            advanceOrder.MemID = dbmodel.MemID;
                            advanceOrder.PaymentAmount = payItem.PayAmount;
                            advanceOrder.PaymentCode = payItem.PaymentCode;
                            advanceOrder.ShopID = dbmodel.ShopID;
                            advanceOrder.PayContent = payItem.PayContent;
                            advanceOrder.ChangeType = payItem.ChangeType;
                            advanceOrder.CustomerNum = dbmodel.CustomerNum;
                            var _advanceChargeService = new AdvanceChargeService(_WorkContext);
                            // Each qualifying payment is posted as a deposit charge tied to this
                            // order's bill code and member, checked with the member password from
                            // the request.
                            billToResultJson = _advanceChargeService.AddAdvanceChargeLog(null, 1, advanceOrder, inputDto.Order.MemberPwd, itemmodel != null ? itemmodel.GoodsID : "");
                            // The first failing charge is returned as is, and the order is never
                            // created or committed.
                            if (billToResultJson.status == 0)
                            {
                                return billToResultJson;
                            }
                            //消费支出叠加
                            if (payItem.ChangeType == 0)
                            {
                                // Only ChangeType 0 amounts add up to the order's
                                // AdvanceChargeAmount.
                                paymentAmount += payItem.PayAmount;
                            }
                            // A ChangeType 1 charge may return a string id. When several do, the
                            // last one becomes the order's CountID.
                            if (payItem.ChangeType == 1 && billToResultJson.data != null && !string.IsNullOrWhiteSpace(billToResultJson.data as string))
                            {
                                dbmodel.CountID = (string)billToResultJson.data;
                            }
                        }
                    }
                }
                dbmodel.AdvanceChargeAmount = paymentAmount;
                // When the request carries no payment list, the whole TotalMoney is recorded as
                // the advance charge.
                if (payments == null)
                {
                    dbmodel.AdvanceChargeAmount = dto.TotalMoney;
                }
            }
            _ReservationOrderRepository.Create(dbmodel);

            // The commit result sets the status on the same result object. That object may already
            // be the last deposit charge result.
            billToResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, and the commit status is
            // recorded with it.
            CreateLog(null, dbmodel, ActionsType.Insert, I18n.T("创建预约订单"), "", (byte)billToResultJson.status);
            if (billToResultJson.status == 1)
            {
                // Orders with Status 7 get no notification.
                if (dbmodel.Status != 7)
                {
                    // A notification failure is logged and swallowed, so a committed order is
                    // still reported as successful.
                    try
                    {
                        var tecName = tecModel != null ? tecModel.NickName : "";
                        ReservationOrderSendMsg(dbmodel, tecName, model);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error(" 预约订单--通知异常：" + ex.Message, ex);
                    }
                }
                // The caller receives the new order id as data and the bill code in extend.
                var entity = new { ID = dbmodel.Id };
                billToResultJson = new ToResultJson(1, "000000", "预约成功", entity);
                billToResultJson.extend = dbmodel.BillCode;
                return billToResultJson;
            }
            else
            {
                // Commit failure returns the same generic failure code used when no member card is
                // found.
                return new ToResultJson(0, "009902", I18n.T("预约失败"));
            }
        }
    }
}

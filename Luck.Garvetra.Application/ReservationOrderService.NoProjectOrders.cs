/*
 * Creates reservation orders that carry no service project, and returns the data needed to open a
 * bill from one. AddNoProjectOrderInfo links the WeChat OpenID and the member ID to each other and
 * loads the member card. It then checks the requested slot against the reservation settings,
 * existing bookings and per-day limits, and saves the order through the unit of work before
 * logging it and sending a notification. FindNoProjectOpenOrderInfo reloads such an order and
 * attaches card, level and account data when a real member is linked. Throughout, the card with
 * CardID "0000" stands for a walk-in customer, and every query is limited to _WorkContext.CompID.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预约
    /// </summary>
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// 新增预约单（无项目）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson AddNoProjectOrderInfo(ReservationOrderInfoInputDto dto)
        {
            // Without a settings record the time and capacity rules below cannot be evaluated, so
            // the request stops here with code 250502.
            var settingInfo = new ReservationSettingsService(_WorkContext).FindInfoByShopID("");
            if (settingInfo == null || string.IsNullOrWhiteSpace(settingInfo.Id))
            {
                return new ToResultJson(0, "250502");
            }

            // A missing or non-positive head count is treated as one person, because CustomerNum
            // feeds the capacity sums below.
            dto.CustomerNum = dto.CustomerNum > 0 ? dto.CustomerNum : 1;

            //会员卡
            MemCard memberinfo = new MemCard();

            #region 验证

            // Mini-program bookings must carry an OpenID and may get their MemID from the WeChat
            // binding (AppType 0). Other sources go the other way and fill OpenID from a given
            // MemID, so the per-day counting below can match on either.
            if (dto.Source == (int)ReservationOrderSourceEnum.微信小程序)
            {
                if (string.IsNullOrWhiteSpace(dto.OpenID))
                {
                    return new ToResultJson(0, "009904", "OpenID不能为空");
                }
                if (string.IsNullOrWhiteSpace(dto.MemID))
                {
                    var wxMemberInfo = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.OpenID == dto.OpenID && p.AppType == 0, true);
                    if (wxMemberInfo != null)
                    {
                        dto.MemID = wxMemberInfo.MemID;
                    }
                }
            }
            else if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                var wxMemberInfo = _WxMemberRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == dto.MemID && p.AppType == 0, true);
                if (wxMemberInfo != null)
                {
                    dto.OpenID = wxMemberInfo.OpenID;
                }
            }

            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                memberinfo = _MemCardRepository.Single(p => p.Id == dto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
                if (memberinfo == null)
                {
                    return new ToResultJson(0, "300001");
                }
                // The state and expiry checks apply to real members only. Only State equal to 否
                // passes, and a PassDate of 0 means no expiry. If the lookup returns null, an
                // error result is returned.
                if (memberinfo != null && memberinfo.CardID != "0000")
                {
                    if (memberinfo.State != (int)BoolEnum.否)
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
                // Without a MemID the order is attached to the walk-in card, so memberinfo.Id and
                // CardID are still read later.
                memberinfo = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
            }
            
            // Seconds are cut from the current time, so the order's CreateTime and every
            // comparison below work at minute precision.
            DateTime oForDotime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:00"));
            // TimeSlot is split on '-' with colons removed, so "09:30-10:30" gives "0930" and
            // "1030". These strings are compared later as integers, such as 930 and 1030.
            string sordertime = dto.TimeSlot.Split('-')[0].Replace(":", "");//开始时间
            string eordertime = dto.TimeSlot.Split('-')[1].Replace(":", "");//结束时间

            // ResDate digits, HHmm and "00" are joined into a 14-digit number laid out like
            // ToLongValue's output, so it can be compared with the current time as a plain long.
            string sordernumtime = dto.ResDate.ToString() + sordertime.ToString() + "00";
            string eordernumtime = dto.ResDate.ToString() + eordertime.ToString() + "00";

            // A slot whose start or end is already in the past cannot be booked.
            if (oForDotime.ToLongValue() > long.Parse(sordernumtime) || oForDotime.ToLongValue() > long.Parse(eordernumtime))
            {
                return new ToResultJson(0, "250013", "当前时段不可预约(预约时间小于当前时间)".T());
            }

            //获取提前天数
            if (oForDotime.AddDays(settingInfo.WithMostAdvanceDays).ToShortValue() < dto.ResDate)
            {
                // The latest bookable date is today plus WithMostAdvanceDays. With a value of 7,
                // dates up to seven days ahead pass, and later ones get 250503.
                return new ToResultJson(0, "250503", $"最多可以提前{settingInfo.WithMostAdvanceDays}天预约");
            }

            // A value of 0 switches this rule off. Otherwise, with now at 10:00 and 2 hours
            // required, a slot starting at 11:30 is refused because 12:00 is later than 11:30.
            if (settingInfo.WithLeastAdvanceHour > 0 && oForDotime.AddHours(settingInfo.WithLeastAdvanceHour).ToLongValue() > long.Parse(sordernumtime))
            {
                return new ToResultJson(0, "250504", $"最少需要提前{settingInfo.WithLeastAdvanceHour}小时预约");
            }
            
            //按周设置
            string[] weekdays = { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
            // DayOfWeek numbers Sunday as 0, which is why the label array starts with 周日. The
            // weekday is taken from the slot's start time.
            string week = weekdays[Convert.ToInt32(long.Parse(sordernumtime).ToDateTimeByLong().DayOfWeek)];
            //按时间设置
            if (!string.IsNullOrWhiteSpace(settingInfo.ReservationTime))
            {
                // ReservationTime holds a JSON list of weekly opening windows, one looked up per
                // weekday label in Cycle.
                List<ReservationTimeDto> reservationTime = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(settingInfo.ReservationTime);
                //整体数据都没有启用可预约时间
                if (reservationTime == null || !reservationTime.Any(p => p.IsEnable == (int)BoolEnum.否))
                {
                    // In this list an entry counts as open when IsEnable equals 否. If no entry is
                    // open, or the JSON is empty, every slot is refused.
                    return new ToResultJson(0, "250013", "当前时段不可预约(未设置可预约时间)".T());
                }
                // Only the first entry whose Cycle matches the weekday is used. A missing entry,
                // or one with IsEnable set to 是, closes that day.
                var week1 = reservationTime.FirstOrDefault(p => p.Cycle == week);//当前周几设置的时间
                if (week1 == null || week1.IsEnable == (int)BoolEnum.是)
                {
                    return new ToResultJson(0, "250013", "当前时段不可预约(未设置可预约时间)".T());
                }
                // Window bounds are HHmm integers, and both ends of the slot must lie inside them,
                // inclusive. With 09:00-18:00 (900 to 1800), slot 17:30-18:30 fails because 1830
                // is greater than 1800.
                int st1 = int.Parse(week1.StartTime.Replace(":", ""));
                int et1 = int.Parse(week1.EndTime.Replace(":", ""));
                if (int.Parse(sordertime) < st1 || int.Parse(sordertime) > et1 || int.Parse(eordertime) < st1 || int.Parse(eordertime) > et1)
                {
                    return new ToResultJson(0, "250013", "当前时段不可预约(不在可预约时间内)".T());
                }
            }

            //按不可预约时间设置
            if (!string.IsNullOrWhiteSpace(settingInfo.NoReservationTime))
            {
                // Blocked dates are checked one entry at a time, and the first match refuses the
                // booking.
                List<NoReservationTimeDto> noReservationTime = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(settingInfo.NoReservationTime);
                if (noReservationTime != null && noReservationTime.Any())
                {
                    foreach (var item in noReservationTime)
                    {
                        //按日期范围的设置
                        if (item.Type == 1)
                        {
                            // A Type 1 entry missing either bound is skipped rather than treated
                            // as open-ended.
                            if (string.IsNullOrWhiteSpace(item.NoBookingSartTime) || string.IsNullOrWhiteSpace(item.NoBookingEndTime))
                            {
                                continue;
                            }
                            // Both bounds are reduced to whole dates, so the range includes its
                            // first and last day.
                            long starttime1 = Convert.ToDateTime(item.NoBookingSartTime + " 00:00:00").ToShortValue();
                            long endtime1 = Convert.ToDateTime(item.NoBookingEndTime + " 23:59:59").ToShortValue();
                            if (dto.ResDate < starttime1 || dto.ResDate > endtime1)
                            {
                                continue;
                            }
                            return new ToResultJson(0, "250013", "当前时段不可预约(在不可预约时间内)".T());
                        }
                        else
                        {
                            // Other entry types list days of the month, separated by commas.
                            // Day.ToString() has no leading zero, so day 5 matches "5" but not
                            // "05".
                            if (!string.IsNullOrWhiteSpace(item.NoBookingDate))
                            {
                                string day = long.Parse(sordernumtime).ToDateTimeByLong().Day.ToString();
                                if (item.NoBookingDate.Split(',').ToArray().Contains(day))
                                {
                                    return new ToResultJson(0, "250013", "当前时段不可预约(在不可预约时间内)".T());
                                }
                            }
                        }
                    }
                }
            }

            // This list holds every non-cancelled order for the company and shop. It is reused
            // both for slot capacity and for the per-day count.
            IEnumerable<ReservationOrder> dataList = _ReservationOrderRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Status != (int)ReservationOrderStatusEnum.用户已取消 && p.Status != (int)ReservationOrderStatusEnum.商家已取消, null, true);
            // Capacity counts only confirmed-stage no-project orders on the same date with the
            // same BillMode. Orders in 待受理 do not use up places.
            var newdataList = dataList.Where(p => p.BillMode == dto.BillMode && p.ResDate == dto.ResDate && p.Status != (int)ReservationOrderStatusEnum.待受理 && p.IsNoProject == (int)BoolEnum.是);
            
            //可预约次数
            if (settingInfo.AvailableTimes != 0)
            {
                //判断当前时间段是否已经预约满
                if (newdataList.Where(p => p.ResDate == dto.ResDate && p.TimeSlot == dto.TimeSlot).Sum(s => s.CustomerNum) >= settingInfo.AvailableTimes)
                {
                    return new ToResultJson(0, "250014", "该时间段已全部预约满".T());
                }

                //预约的是相同时间段内的
                if (newdataList != null && newdataList.Any())
                {
                    // This sums the head count of existing orders whose slot lies wholly inside
                    // the requested one. Exact-slot orders count here as well. With AvailableTimes
                    // 5, 3 people already inside and a request for 3 people, the request is
                    // refused because 3 is more than the 2 places left.
                    int orderCount = 0;
                    foreach (var item in newdataList)
                    {
                        int osTime = int.Parse(item.TimeSlot.Split('-')[0].Replace(":", "")); //开始时间
                        int oeTime = int.Parse(item.TimeSlot.Split('-')[1].Replace(":", "")); //结束时间
                        //时间段被包含
                        if (int.Parse(sordertime) <= osTime && int.Parse(eordertime) >= oeTime)
                        {
                            orderCount += item.CustomerNum;
                        }
                    }

                    if (orderCount > settingInfo.AvailableTimes)//如果包含该时间段已经预约满，则报错
                    {
                        return new ToResultJson(0, "250014", "该时间段已全部预约满".T());
                    }
                    else if (dto.CustomerNum > settingInfo.AvailableTimes - orderCount)//包含的时间段未预约满，但是预约人数大于剩余未预约的数量
                    {
                        return new ToResultJson(0, "250014", "该时间段已全部预约满".T());
                    }

                }
            }


            // A WithMostTimes of 0 turns off the per-customer daily limit.
            if (settingInfo.WithMostTimes > 0)
            {
                // These bounds cover all of today in CreateTime format, from 000000 to 235959, so
                // todayList holds orders created today for any date or BillMode.
                long sordernumtime1 = long.Parse(oForDotime.ToShortValue().ToString() + "000000");
                long eordernumtime1 = long.Parse(oForDotime.ToShortValue().ToString() + "235959");
                var todayList = dataList.Where(p => p.CreateTime >= sordernumtime1 && p.CreateTime <= eordernumtime1);

                //如果是小程序的话。则判断用户在当天的预约记录为几次
                //else 其他来说的可能是预约匹配到会员了。会员ID在数据库里，看这个会员在当天预约几次了。如果是没有匹配到会员。则标记为散客
                int times = 0;
                // Mini-program walk-ins are counted by OpenID alone, while linked members match on
                // OpenID or MemID. For other sources, walk-ins leave times at 0 and so are never
                // limited, and members are counted by MemID, plus OpenID when known.
                if (dto.Source == (int)ReservationOrderSourceEnum.微信小程序)
                {
                    if (memberinfo.CardID == "0000")
                    {
                        if (todayList.Any(p => p.OpenID == dto.OpenID))
                        {
                            times = todayList.Where(p => p.OpenID == dto.OpenID).Count();
                        }                        
                    }
                    else if (todayList.Any(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id))
                    {
                        times = todayList.Where(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id).Count();
                    }                    
                }
                else if (memberinfo.CardID != "0000")
                {
                    if (string.IsNullOrWhiteSpace(dto.OpenID))
                    {
                        times = todayList.Where(p => p.MemID == memberinfo.Id).Count();
                    }
                    else
                    {
                        times = todayList.Where(p => p.OpenID == dto.OpenID || p.MemID == memberinfo.Id).Count();
                    }
                }
                // The check uses >=, so with a limit of 2 the third order of the day is refused.
                if (times >= settingInfo.WithMostTimes)
                {
                    return new ToResultJson(0, "250011", "您当天的预约次数已达到最大值".T());
                }
            }

            //预约单
            ReservationOrder model = new ReservationOrder();
            // The bill code is derived from the newly generated ID, so the ID must be set first.
            model.Id = IdWorker.Current.nextId();
            model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, BillTypeEnum.预约);
            // For walk-ins this is the ID of the "0000" card, not an empty value.
            model.MemID = memberinfo.Id;
            model.Mobile = dto.Mobile;
            model.CustomerName = dto.CustomerName;
            model.CustomerAddress = dto.CustomerAddress;
            model.ProjectID = dto.ProjectID;
            // No-project orders carry no goods name.
            model.GoodsName = "";            
            model.Remark = dto.Remark;
            model.Source = dto.Source;
            //预约号
            model.ResCode = GetVolumeCode();
            // A new code is drawn until none of the company's orders, cancelled ones included,
            // already uses it. Each try runs a fresh query.
            while (_ReservationOrderRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID).Any(p => p.ResCode == model.ResCode))
            {
                model.ResCode = GetVolumeCode();
            }

            // New orders start as 待确认, which is one of the two states FindNoProjectOpenOrderInfo
            // accepts.
            model.Status = (int)ReservationOrderStatusEnum.待确认;
            model.CompID = _WorkContext.CompID;
            model.ShopID = _WorkContext.ShopID;
            model.CreateUid = _WorkContext.UID;

            // The minute-truncated time is stored, so the order falls inside the same-day
            // CreateTime bounds used by later limit checks.
            model.CreateTime = oForDotime.ToLongValue();
            model.TimeSlot = dto.TimeSlot;
            model.ResDate = dto.ResDate;
            model.TecID = dto.TecID;
            model.OpenID = dto.OpenID;
            model.PushDate = 0;
            model.CustomerNum = dto.CustomerNum;
            model.BillMode = dto.BillMode;
            model.ServiceMode = dto.ServiceMode;
            // Marking the order as no-project makes later calls count it in the capacity filter.
            model.IsNoProject = (int)BoolEnum.是;
            _ReservationOrderRepository.Create(model);

            ToResultJson res = new ToResultJson();
            // Nothing is saved until Commit. Its result decides the status, and the log entry
            // records it on success and on failure alike.
            res.status = _UnitOfWork.Commit() ? (int)BoolEnum.是 : (int)BoolEnum.否;
            CreateLog(null, model, ActionsType.Create, "创建预约订单".T(), "", (byte)res.status);

          
            if (res.status == (int)BoolEnum.是)
            {
                //小程序推送消息
                try
                {
                    // An exception from the notification is logged and swallowed, so a committed
                    // order is still reported as a success.
                    string wx = "";
                    ReservationOrderSendMsg(model, wx, settingInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($" 预约订单--通知异常：" + ex.Message, ex);
                }
                
                // Only the new order ID is returned to the caller.
                var re = new
                {
                    reservationorderId = model.Id
                };
                return new ToResultJson(1, "000000", "预约成功", re);
            }
            return new ToResultJson(0, "009902", "预约失败".T());
            #endregion
        }

        #region 开单预约单信息（无项目）

        /// <summary>
        /// 开单预约单信息（无项目）
        /// </summary>
        /// <param name="Id">预约单ID</param>
        /// <returns></returns>
        public ToResultJson FindNoProjectOpenOrderInfo(string Id)
        {
            // The order must belong to the current company. A record with a blank Id is treated as
            // missing.
            var orderinfo = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == Id, true);

            if (orderinfo == null || string.IsNullOrWhiteSpace(orderinfo.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // Only orders awaiting confirmation or awaiting service can be opened into a bill. Any
            // other status returns 250507.
            if (orderinfo.Status != (int)ReservationOrderStatusEnum.待确认 && orderinfo.Status != (int)ReservationOrderStatusEnum.待服务)
            {
                return new ToResultJson(0, "250507");
            }
            // The defaults describe a walk-in: IsMem is 否 and MemberInfo is null. They are
            // replaced only when a real member is found below.
            ReservationOpenOrderInfoOutDto dto = new ReservationOpenOrderInfoOutDto();
            dto.ReservationOrderID = orderinfo.Id;//预约单ID
            dto.RoomID = "";//逻辑改变，不需要该字段
            dto.RoomName = ""; //逻辑改变，不需要该字段
            dto.OpenStaffID = "";//当前员工ID
            dto.OpenStaffName = "";//当前员工名称
            dto.IsMem = (int)BoolEnum.否;//规则改变，不需要该字段。PS:以前是1是散客，0是会员
            dto.MemberInfo = null;//会员信息
            dto.Details = new List<ReservationOrderItemInfoOutDto>();//手工单明细数据
            
            var defaultMember = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
            // Orders linked to the walk-in card skip the member checks and return the defaults.
            if (!string.IsNullOrWhiteSpace(orderinfo.MemID) && orderinfo.MemID != defaultMember.Id)
            {
                //会员查询
                var member = _MemCardRepository.Single(p => p.Id == orderinfo.MemID && p.IsDelete == (int)BoolEnum.否 && p.CompID == _WorkContext.CompID, false);

                if (member == null)
                {
                    return new ToResultJson(0, "300001");
                }
                // Here only a State equal to 是 is refused. A PassDate of 0 means the card never
                // expires.
                if (member.CardID != "0000" && member.State == (int)BoolEnum.是)
                {
                    return new ToResultJson(0, "300031");
                }
                long ToLongDate = DateTime.Now.ToShortValue();
                if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < ToLongDate)
                {
                    return new ToResultJson(0, "300137");
                }

                // A real member also needs a level and an account record. If either is missing,
                // the request fails with 300101 or 300002 instead of returning partial data.
                MemberLevel level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID, false);
                if (level == null)
                {
                    return new ToResultJson(0, "300101");
                }
                MemberAccount basicAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, false);
                if (basicAccount == null)
                {
                    return new ToResultJson(0, "300002");
                }
                dto.IsMem = (int)BoolEnum.是;
                // The summary merges card fields, level pricing rules and account balances.
                // IsExistPwd is 1 only when the card has a non-empty password.
                dto.MemberInfo = new DaughterCardMemberQuickDto
                {
                    Avatar = member.Avatar,
                    CardID = member.CardID,
                    CardName = member.CardName,
                    PlateNumber = member.PlateNumber,
                    ClassDiscountRules = level.ClassDiscountRules,
                    DiscountPercent = level.DiscountPercent,
                    Id = member.Id,
                    BirthdayType = member.BirthdayType,
                    BirthdayYear = member.BirthdayYear,
                    BirthdayMonth = member.BirthdayMonth,
                    BirthdayDay = member.BirthdayDay,
                    LevelID = level.Id,
                    LevelName = level.LevelName,
                    Mobile = member.Mobile,
                    Money = basicAccount.Money,//本金
                    GiveMoney = basicAccount.GiveMoney,//赠送金
                    Point = basicAccount.Point,//积分
                    PointPercent = level.PointPercent,//积分比例
                    RemainingCount = basicAccount.RemainingCount,//余数（用于款项优惠显示）
                    State = member.State,//状态
                    PassDate = member.PassDate,//过期时间
                    IsDaughterCard = 0,  //暂时没用的字段
                    IsExistPwd = string.IsNullOrEmpty(member.PassWord) ? 0 : 1 ,
                    IsEnjoyMemberPrice = level.IsEnjoyMemberPrice//是否享受会员价0-否；1-是
                };
            }
            // On success, the result carries the DTO with member data for members, or the walk-in
            // defaults otherwise.
            return new ToResultJson(1, "000000", "", dto);
        }
        #endregion
    }
}

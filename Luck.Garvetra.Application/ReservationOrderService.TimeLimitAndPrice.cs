/*
 * Two reservation methods share one set of pricing rules, and both scope every lookup by the
 * CompID, ShopID and SoftModuleJson of _WorkContext. FindReservationTimeLimitInfo gathers the data
 * for the booking page: project limits and name, the price (only for source 1), the reservation
 * settings, the shop phone and the chosen technician's weekly schedule. It then walks forward day
 * by day from the current time to find the first bookable date. FindMPReservationOrderMoney
 * returns only the price. In both, GoodsType 3 is priced from a GoodsTimeRule, other goods can
 * take a per-shop price, and an enabled deposit can replace the result.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Extensions;
    using Luck.Common.Log4Net;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 预约订单
    /// </summary>
    public partial class ReservationOrderService : BusinessService
    {
        #region 查询预约顾客页面基础数据

        /// <summary>
        /// 查询预约顾客页面基础数据
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="tecId"></param>
        /// <param name="source">来源 1.小程序</param>
        /// <returns></returns>
        public ToResultJson FindReservationTimeLimitInfo(string projectId, string tecId, int source)
        {
            //综合设置
            var reservationSettings = new ReservationSettingsService(this._WorkContext).FindInfoByShopID("");
            // Without a saved reservation settings record nothing else can be built, so the call
            // fails with code 250502 before any project or technician lookup.
            if (reservationSettings == null || string.IsNullOrWhiteSpace(reservationSettings.Id))
            {
                return new ToResultJson(0, "250502");
            }

            // Filled step by step below; every early return before the final success drops
            // whatever was already set.
            ReservationTimeLimitInfoOutDto returnData = new ReservationTimeLimitInfoOutDto();

            if (!string.IsNullOrWhiteSpace(projectId))
            {
                // The project must belong to the current company and not be deleted; a blank
                // projectId skips the whole project and price block, so those fields stay unset.
                var project = this._ReservationItemRepository.GetAll().Where(s => s.CompID == this._WorkContext.CompID && s.IsDelete == 0 && s.Id == projectId).FirstOrDefault();
                if (project == null)
                {
                    return new ToResultJson(0, "009905", "预约项目信息不存在");
                }

                //查询服务时间进行判断
                returnData.ProjectID = project.Id;
                returnData.MinAppointmentDuration = project.MinAppointmentDuration;
                returnData.MaxAppointmentDuration = project.MaxAppointmentDuration;
                returnData.BillMode = project.BillMode;
                returnData.ServiceMode = project.ServiceMode;//服务方式
                // With BillMode 1 the service time shown is the project's TimeInterval, and in
                // every other mode it is ServiceTimes.
                returnData.ServiceTimes = project.BillMode == 1 ? project.TimeInterval : project.ServiceTimes;
                // A project bound to a room is shown by its room name; otherwise the goods name is
                // used.
                returnData.ProjectName = !string.IsNullOrWhiteSpace(project.RoomID) ? project.RoomName : project.GoodsName;//项目名称
                returnData.ProjectImg = string.IsNullOrWhiteSpace(project.GoodsImg) ? "" : project.GoodsImg;

                //来源是小程序才返回项目价格
                if (source == 1)
                {
                    // Price data comes from the goods record the project points to, again limited
                    // to the company and to records that are not deleted.
                    var goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && p.Id == project.GoodsID);
                    if (goodsinfo == null)
                    {
                        return new ToResultJson(0, "009905", "预约项目商品信息不存在");
                    }

                    // The base goods price is the default; the branches below may replace it.
                    returnData.Price = goodsinfo.Price;//商品价格
                    returnData.MeasureUnit = goodsinfo.MeasureUnit;

                    //按时间段计费项目价格
                    if (goodsinfo.GoodsType == 3)
                    {
                        // For time-billed goods a shop-specific rule is tried first, and the rule
                        // of the goods' own shop serves as the fallback.
                        GoodsTimeRule goodsTimeRule = null;
                        //连锁商品管理开启，且商品设置是使用属店售价
                        if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1)
                        {
                            goodsTimeRule = this._GoodsTimeRuleRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID);
                        }
                        //没有查到设置属店就查门店的
                        if (goodsTimeRule == null)
                        {
                            goodsTimeRule = this._GoodsTimeRuleRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == goodsinfo.ShopID);
                        }
                        // With no rule in either place the base goods price stays. With a rule,
                        // the price is the rule price times TimeInterval / 60; for example
                        // TimeInterval 120 and rule price 10 give 2 and 20.
                        if (goodsTimeRule != null)
                        {
                            var minute = project.TimeInterval / 60;
                            returnData.Price = goodsTimeRule.Price * minute;
                        }
                    }
                    else
                    {
                        //非属店查询店铺商品设置（可以保存属店商品信息）
                        if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.ShopID != this._WorkContext.ShopID && goodsinfo.SellingPriceType == 1)
                        {
                            // Applies only when the current shop is not the goods' own shop; a
                            // missing per-shop row leaves the base price.
                            var goodsshopsettingModel = this._GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID);
                            if (goodsshopsettingModel != null)
                            {
                                returnData.Price = goodsshopsettingModel.Price;
                            }
                        }
                    }

                    //开启项目商品预付功能则取预付金额为预约金额
                    if (project.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                    {
                        returnData.Price = project.DepositAmount;
                    }
                }
            }

            //技师信息
            returnData.TecSchedulingInfo = new ReservationTecSchedulingGroupOutDto();

            //默认预约时间及时间设置
            returnData.SettingsInfo = new ReservationSettingsInfoOutDto();
            returnData.SettingsInfo.WithMostAdvanceDays = reservationSettings.WithMostAdvanceDays;
            returnData.SettingsInfo.WithLeastAdvanceHour = reservationSettings.WithLeastAdvanceHour;
            returnData.SettingsInfo.IsStaffAppointment = reservationSettings.IsStaffAppointment;
            returnData.SettingsInfo.StaffAppellation = reservationSettings.StaffAppellation;
            // Empty lists are set first, so the page gets empty lists rather than nulls when the
            // settings hold no JSON.
            returnData.SettingsInfo.ReservationTimeList = new List<ReservationTimeDto>();
            returnData.SettingsInfo.NoReservationTimeList = new List<NoReservationTimeDto>();
            if (!string.IsNullOrWhiteSpace(reservationSettings.ReservationTime))
            {
                returnData.SettingsInfo.ReservationTimeList = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(reservationSettings.ReservationTime);
            }
            if (!string.IsNullOrWhiteSpace(reservationSettings.NoReservationTime))
            {
                returnData.SettingsInfo.NoReservationTimeList = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(reservationSettings.NoReservationTime);
            }

            // Starts empty and stays empty when the shop record or its phone is missing.
            returnData.LinkMobile = "";
            //获取门店信息
            var ShopInfoModel = this._ShopRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == _WorkContext.ShopID);
            if (ShopInfoModel != null)
            {
                returnData.LinkMobile = (string.IsNullOrWhiteSpace(ShopInfoModel.LinkMobile) ? "" : ShopInfoModel.LinkMobile);
            }

            //技师基础信息校验
            if (!string.IsNullOrWhiteSpace(tecId))
            {
                // An unknown technician id fails the whole call with code 250505.
                var tecModel = new ReservationTechnicianService(this._WorkContext).GetByID(tecId);
                if (tecModel == null)
                {
                    return new ToResultJson(0, "250505");
                }

                // Only a technician whose own state is 1 is checked against a schedule; every
                // other path gives state 2.
                if (tecModel.TechnicianState == 1)
                {
                    // The first scheduling entry found for the technician's staff id decides which
                    // scheduling group is used.
                    var revStaffSchedulingModel = new ReservationStaffSchedulingService(this._WorkContext).GetAll(false).Where(p => p.StaffID == tecModel.StaffID).FirstOrDefault();
                    if (revStaffSchedulingModel == null)
                    {
                        returnData.TecSchedulingInfo.TechnicianState = 2;
                    }
                    else
                    {
                        var revSchedulingGroupModel = new ReservationSchedulingGroupService(this._WorkContext).GetByID(revStaffSchedulingModel.GroupID);
                        // A missing or deleted group counts as having no schedule.
                        if (revSchedulingGroupModel == null || revSchedulingGroupModel.IsDelete == 1)
                        {
                            returnData.TecSchedulingInfo.TechnicianState = 2;
                        }
                        else
                        {
                            // A weekday counts as a work day when the group holds a non-blank
                            // shift id for it.
                            returnData.TecSchedulingInfo.MondayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.MondayTSID) ? 1 : 0;
                            returnData.TecSchedulingInfo.TuesdayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.TuesdayTSID) ? 1 : 0;
                            returnData.TecSchedulingInfo.WednesdayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.WednesdayTSID) ? 1 : 0;
                            returnData.TecSchedulingInfo.ThursdayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.ThursdayTSID) ? 1 : 0;
                            returnData.TecSchedulingInfo.FridayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.FridayTSID) ? 1 : 0;
                            returnData.TecSchedulingInfo.SaturdayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.SaturdayTSID) ? 1 : 0;
                            returnData.TecSchedulingInfo.SundayIsWork = !string.IsNullOrWhiteSpace(revSchedulingGroupModel.SundayTSID) ? 1 : 0;

                            //如果都没有上班而技师状态是上班则改状态为下班
                            if (returnData.TecSchedulingInfo.MondayIsWork == 1
                                || returnData.TecSchedulingInfo.TuesdayIsWork == 1
                                || returnData.TecSchedulingInfo.WednesdayIsWork == 1
                                || returnData.TecSchedulingInfo.ThursdayIsWork == 1
                                || returnData.TecSchedulingInfo.FridayIsWork == 1
                                || returnData.TecSchedulingInfo.SaturdayIsWork == 1
                                || returnData.TecSchedulingInfo.SundayIsWork == 1
                                )
                            {
                                // State 1 needs at least one work day; a group with seven blank
                                // shift ids gives state 2.
                                returnData.TecSchedulingInfo.TechnicianState = 1;
                            }
                            else
                            {
                                returnData.TecSchedulingInfo.TechnicianState = 2;
                            }
                        }
                    }
                }
                else
                {
                    returnData.TecSchedulingInfo.TechnicianState = 2;
                }
            }

            //默认展示预约时间
            DateTime defaultSelectDate = DateTime.Now;
            // nowDate is the search cursor. defaultSelectDate keeps the starting time, and the
            // limits below are measured from it.
            DateTime nowDate = defaultSelectDate;
            returnData.DefaultSelectDate = defaultSelectDate.ToString("yyyy-MM-dd");
            // A technician in state 2 gets no default date, and the whole date search below is
            // skipped.
            if (!string.IsNullOrWhiteSpace(tecId) && returnData.TecSchedulingInfo.TechnicianState == 2)
            {
                returnData.DefaultSelectDate = "";
            }

            if (!string.IsNullOrWhiteSpace(returnData.DefaultSelectDate))
            {

                //预约时间是否有可允许预约的日期
                if (reservationSettings.WithLeastAdvanceHour > 0)
                {
                    // Fails when the minimum notice runs past the booking window. For example, 48
                    // hours of notice with WithMostAdvanceDays 1 puts the earliest slot after the
                    // last allowed day, so no date is offered.
                    if (defaultSelectDate.AddHours(reservationSettings.WithLeastAdvanceHour).ToShortValue() > defaultSelectDate.AddDays(reservationSettings.WithMostAdvanceDays).ToShortValue())
                    {
                        returnData.DefaultSelectDate = "";
                    }
                    else
                    {
                        // The search starts at now plus the minimum notice; at 22:00 with 4 hours
                        // of notice it starts on the next day.
                        nowDate = defaultSelectDate.AddHours(reservationSettings.WithLeastAdvanceHour);
                        returnData.DefaultSelectDate = defaultSelectDate.AddHours(reservationSettings.WithLeastAdvanceHour).ToString("yyyy-MM-dd");
                    }
                }

                // This is parsed again. A null or blank ReservationTime gives null,
                // and the null is handled below.
                var reservationTimeList = string.IsNullOrWhiteSpace(reservationSettings.ReservationTime) ? null : JsonConvert.DeserializeObject<List<ReservationTimeDto>>(reservationSettings.ReservationTime);
                // A null list skips this check, so the search goes on using only the technician
                // and no-booking rules.
                if (reservationTimeList != null)
                {
                    // When no time entry has IsEnable 0, the call returns success right away with
                    // an empty default date and skips the forbidden-time parsing and the search.
                    if (!reservationTimeList.Any(p => p.IsEnable == 0)) //未设置具体不可约时间就查当前设置的时间内的排班设计
                    {
                        returnData.DefaultSelectDate = "";
                        return new ToResultJson(1, "000000", "", returnData);
                    }
                }

                //获取强制不可预约时间
                var noReservationTimeList = new List<NoReservationTimeDto>();
                if (!string.IsNullOrWhiteSpace(reservationSettings.NoReservationTime))
                {
                    noReservationTimeList = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(reservationSettings.NoReservationTime);
                }

                // The search end is capped at 365 days: WithMostAdvanceDays 30 gives now plus 30,
                // and 400 gives now plus 365.
                DateTime FDate = defaultSelectDate.AddDays(365);
                if (reservationSettings.WithMostAdvanceDays < 365)
                {
                    FDate = defaultSelectDate.AddDays(reservationSettings.WithMostAdvanceDays);
                }

                var isTrue = true;
                // Each pass either accepts nowDate, clears the result and breaks, or moves nowDate
                // forward one day and starts over. Because the cursor only grows, the end check
                // stops the loop.
                while (isTrue && !string.IsNullOrWhiteSpace(returnData.DefaultSelectDate))
                {
                    //如果日期大于设置日期跳出循环
                    if (nowDate.ToShortValue() > FDate.ToShortValue())
                    {
                        returnData.DefaultSelectDate = "";
                        break;
                    }

                    var week = "";
                    string[] weekDays = { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
                    // DayOfWeek counts Sunday as 0, so the array starts with Sunday; a Wednesday
                    // gives index 3 and the name 周三.
                    week = weekDays[Convert.ToInt32(nowDate.DayOfWeek)];

                    //先获取技师指定时间然后综合设置
                    if (!string.IsNullOrWhiteSpace(tecId))
                    {
                        if (week == "周一")
                        {
                            if (returnData.TecSchedulingInfo.MondayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (week == "周二")
                        {
                            if (returnData.TecSchedulingInfo.TuesdayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (week == "周三")
                        {
                            if (returnData.TecSchedulingInfo.WednesdayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (week == "周四")
                        {
                            if (returnData.TecSchedulingInfo.ThursdayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (week == "周五")
                        {
                            if (returnData.TecSchedulingInfo.FridayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (week == "周六")
                        {
                            if (returnData.TecSchedulingInfo.SaturdayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (week == "周日")
                        {
                            if (returnData.TecSchedulingInfo.SundayIsWork == 0)
                            {
                                nowDate = nowDate.AddDays(1);
                                continue;
                            }
                        }
                        else
                        {
                            returnData.DefaultSelectDate = "";
                            break;
                        }
                    }

                    //上班时间内查询
                    if (reservationTimeList != null && reservationTimeList.Any() && !reservationTimeList.Any(p => p.IsEnable == 0 && p.Cycle == week))
                    {
                        nowDate = nowDate.AddDays(1);
                        continue;
                    }

                    // Forbidden times are checked last; one matching entry is enough to skip the
                    // day.
                    if (noReservationTimeList != null && noReservationTimeList.Any())
                    {
                        var isBreak = false;

                        #region 暂停预约时间段
                        foreach (var item in noReservationTimeList)
                        {
                            // Type 1 entries are date ranges, and every other type lists days of
                            // the month.
                            if (item.Type == 1)
                            {
                                // A range with a blank start or end is ignored instead of failing.
                                if (string.IsNullOrWhiteSpace(item.NoBookingSartTime) || string.IsNullOrWhiteSpace(item.NoBookingEndTime))
                                {
                                    continue;
                                }

                                // The range covers whole days, from the start of the first day to
                                // 23:59:59 on the last. Both ends and nowDate are compared through
                                // ToShortValue.
                                var begTime = item.NoBookingSartTime + " 00:00:00";
                                var beg = Convert.ToDateTime(begTime).ToShortValue();
                                var endTime = item.NoBookingEndTime + " 23:59:59";
                                var end = Convert.ToDateTime(endTime).ToShortValue();

                                //在设置时间内的跳过当前日期
                                if (nowDate.ToShortValue() < beg || nowDate.ToShortValue() > end)
                                {
                                    continue;
                                }
                                // After skipping a day the inner loop stops, so the next day is
                                // checked again against every rule, starting with the end check.
                                nowDate = nowDate.AddDays(1);
                                isBreak = true;
                                break;
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(item.NoBookingDate))
                                {
                                    var day = nowDate.Day.ToString();
                                    // Days are matched as exact text against the comma-separated
                                    // list, so day 5 matches "5" but not "05" or " 5".
                                    string[] tmpDay = item.NoBookingDate.Split(',');
                                    if (tmpDay.ToArray().Contains(day))
                                    {
                                        nowDate = nowDate.AddDays(1);
                                        isBreak = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Restarts the outer loop so the day just moved to goes through every
                        // check again.
                        if (isBreak)
                        {
                            continue;
                        }
                        #endregion
                    }

                    // The day passed every check, so the loop ends with nowDate as the answer.
                    isTrue = false;
                }

                if (!string.IsNullOrWhiteSpace(returnData.DefaultSelectDate))
                {
                    // The date string is rebuilt from the cursor, which by now may be several days
                    // past the starting date.
                    returnData.DefaultSelectDate = nowDate.ToString("yyyy-MM-dd");
                }
            }

            // Also reached when the default date was cleared; an empty DefaultSelectDate still
            // counts as success.
            return new ToResultJson(1, "000000", "", returnData);
        }

        #endregion

        #region 查询预约项目的价格
        /// <summary>
        /// 查询预约项目的价格
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson FindMPReservationOrderMoney(ReservationOrderMoneySearchDto dto)
        {
            // The project lookup matches the one in FindReservationTimeLimitInfo, but here a
            // missing project always fails because dto.ProjectID is not checked for blank.
            var project = this._ReservationItemRepository.GetAll().Where(s => s.CompID == this._WorkContext.CompID && s.IsDelete == 0 && s.Id == dto.ProjectID).FirstOrDefault();
            if (project == null)
            {
                return new ToResultJson(0, "009905", "预约项目信息不存在");
            }
            var goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && p.Id == project.GoodsID, false);
            // Besides a null result, a goods record with a blank Id is also treated as missing.
            if (goodsinfo == null || string.IsNullOrWhiteSpace(goodsinfo.Id))
            {
                return new ToResultJson(0, "009905", "预约项目商品信息不存在");
            }
            // The base price holds unless a rule or shop setting below replaces it.
            decimal gprice = goodsinfo.Price;//获取商品价格

            //按时间段计费项目价格
            if (goodsinfo.GoodsType == 3)
            {
                GoodsTimeRule goodsTimeRule = null;
                //连锁商品管理开启，且商品设置是使用属店售价
                if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != this._WorkContext.ShopID)
                {
                    goodsTimeRule = this._GoodsTimeRuleRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID);
                }
                //没有查到设置属店就查门店的
                if (goodsTimeRule == null)
                {
                    goodsTimeRule = this._GoodsTimeRuleRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == goodsinfo.ShopID);
                }
                // With no time rule found, the base price is returned and the deposit check in
                // this branch is never reached.
                if (goodsTimeRule != null)
                {
                    var begtime = dto.TimeSlot.Split('-')[0].Replace(":", "");
                    var endtime = dto.TimeSlot.Split('-')[1].Replace(":", "");
                    var begDatetime = long.Parse(dto.ResDate.ToString() + begtime.ToString() + "00");
                    var endDatetime = long.Parse(dto.ResDate.ToString() + endtime.ToString() + "00");
                    if (endtime == "2400")
                    {
                        var tempDate = dto.ResDate.ToString() + "000000";
                        endDatetime = long.Parse(tempDate).ToDateTimeByLong().AddDays(1).ToLongValue();
                    }
                    // Same pricing as the booking page: for example TimeInterval 180 gives 3, and
                    // rule price 12 gives 36.
                    var minute = project.TimeInterval / 60;
                    gprice = goodsTimeRule.Price * minute;

                    //开启项目商品预付功能则取预付金额为预约金额
                    if (project.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                    {
                        gprice = project.DepositAmount;
                    }
                }
            }
            else
            {
                //非属店查询店铺商品设置（可以保存属店商品信息）
                if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != this._WorkContext.ShopID)
                {
                    var goodsshopsettingModel = this._GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID);
                    if (goodsshopsettingModel != null)
                    {
                        gprice = goodsshopsettingModel.Price;
                    }
                }
                //开启项目商品预付功能则取预付金额为预约金额
                if (project.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                {
                    gprice = project.DepositAmount;
                }
            }
            // Only the final amount is returned, wrapped in an object with one Price property.
            var rel = new { Price = gprice };
            return new ToResultJson(1, "0000000", "操作成功", rel);
        }
        #endregion
    }
}

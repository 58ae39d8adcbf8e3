/*
 * Decides which gift campaigns a member card qualifies for when it moves from an old level to a
 * new one. It returns the matching campaigns and sets IsGift when any match. Every campaign is
 * loaded through ActivityService, and only the enabled, undeleted ones of the requested type are
 * kept. Two passes follow: one over campaigns restricted by old or new level, and one over
 * campaigns restricted by neither. In each pass a campaign must pass a shop check and then the
 * validity check picked by ValidType: a date period, a weekday list, a day-of-month list, or the
 * card's birthday.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;

using Luck.Common.Extensions;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Common.Log4Net;
using Luck.Common.Enums;
using Luck.Garvetra.DTO.Goods;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 老会员升级新会员同节日礼品赠送
        /// </summary>
        public List<Activity> IsNewGift(MemCard memCard, MemCard newMemCard, DateTime newdate, int ActType, out bool IsGift)
        {
            // The out parameter is set up front. It is overwritten for each campaign inside the
            // loops and recomputed from the result list at the end.
            IsGift = false;

            // Campaigns are loaded in full and filtered in memory. The service is built on this
            // service's own work context.
            var activityServer = new ActivityService(_WorkContext);
            List<Activity> activityList = activityServer.GetAll(false);

            // Collects every campaign that passes the level, shop and validity checks in either
            // pass. It is returned as it stands, so callers get an empty list rather than null.
            List<Activity> activityTempList = new List<Activity>();

            // Only campaigns with IsEnable 1 and IsDelete 0 of the requested type go on. If none
            // remain, the method returns an empty list and IsGift is false.
            List<Activity> activityNewList = activityList.Where(p => p.ActType == ActType && p.IsEnable == 1 && p.IsDelete == 0).ToList();

            if (activityNewList != null && activityNewList.Any())
            {
                List<Activity> list = new List<Activity>();
                // A new card counts only when it is non-null and has a non-blank Id. Otherwise
                // campaigns that restrict the new level cannot be checked and are left out.
                if (newMemCard != null && !string.IsNullOrWhiteSpace(newMemCard.Id))
                {
                    // Level rules: way 1 means no restriction and way 2 means a list. This keeps
                    // old-level-only, old-and-new-level, and new-level-only campaigns. A campaign
                    // with old way 1 and new way 2 is matched only here, not in list2.
                    list = activityNewList.Where(p => (p.LimitLevelWay == 2 && p.LimitNewLevelWay == 1 && p.LimitLevel.Contains(memCard.LevelID)) || (p.LimitLevelWay == 2 && p.LimitNewLevelWay == 2 && p.LimitLevel.Contains(memCard.LevelID) && p.LimitNewLevel.Contains(newMemCard.LevelID)) || (p.LimitLevelWay == 1 && p.LimitNewLevelWay == 2 && p.LimitNewLevel.Contains(newMemCard.LevelID))).ToList();
                }
                else
                {
                    // Without a new card, only campaigns that restrict the old level and leave the
                    // new level open remain. For example, a campaign with LimitLevelWay 2,
                    // LimitNewLevelWay 1 and the old card's LevelID in LimitLevel is kept.
                    list = activityNewList.Where(p => (p.LimitLevelWay == 2 && p.LimitNewLevelWay == 1 && p.LimitLevel.Contains(memCard.LevelID))).ToList();
                }
                if (list.Any())
                {
                    foreach (var item in list)
                    {
                        // Reset for each campaign so that a match on an earlier campaign does not
                        // make this one count.
                        IsGift = false;
                        // Shop way 2 requires the old card's ShopID to be found in LimitShop, and
                        // way 1 in the else-if below accepts any shop. Any other way value skips
                        // the campaign. memCard is read here for shop, level and birthday, so it
                        // must be non-null.
                        if (item.LimitShopWay == 2 && item.LimitShop.IndexOf(memCard.ShopID) > -1 && item.ActType == ActType)
                        {
                            // ValidType 1 is a period: newdate is converted with ToLongValue and
                            // must be at or after ValidStartTime and strictly before ValidEndTime.
                            // A type 1 campaign outside its period falls into the else branch,
                            // where none of the other type checks apply, so it stays unmatched.
                            if (item.ValidType == 1 && item.ValidStartTime <= newdate.ToLongValue() && item.ValidEndTime > newdate.ToLongValue())
                            {
                                IsGift = true;
                            }
                            else
                            {
                                if (item.ValidType == 2)
                                {
                                    // DayOfWeek runs from Sunday 0 to Saturday 6, so a Wednesday
                                    // newdate looks for the token "3", and ValidDays "1,3,5"
                                    // matches. Tokens are compared exactly after splitting on
                                    // commas, so " 3" or "03" would not match.
                                    if (item.ValidDays.Split(',').Contains(((int)(newdate.DayOfWeek)).ToString()))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 3)
                                {
                                    // The day of month is matched as unpadded text: a newdate on
                                    // the 5th looks for "5", so "05" in ValidDays would not match.
                                    if (item.ValidDays.Split(',').Contains(newdate.Day + ""))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 4)
                                {
                                    // The birthday test uses the current clock date from
                                    // DateTime.Now rather than newdate, so its result depends on
                                    // when the method runs.
                                    int Day = DateTime.Now.Day;
                                    int Month = DateTime.Now.Month;
                                    // Cards with any other birthday type are compared against the
                                    // Gregorian month and day.
                                    if (memCard.BirthdayType == Common.Enums.MemCardBirthdayType.BirthdayNongli)
                                    {
                                        //转成农历时间
                                        System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
                                        // For lunar birthdays, today's date comes from
                                        // ChineseLunisolarCalendar. In a year with a leap month,
                                        // months from the leap month on are numbered one higher:
                                        // the regular fifth month after a leap fourth month is
                                        // month 6.
                                        Day = cl.GetDayOfMonth(DateTime.Now);
                                        Month = cl.GetMonth(DateTime.Now);
                                    }
                                    // Both the month and the day must match to qualify.
                                    if (memCard.BirthdayMonth == Month && memCard.BirthdayDay == Day)
                                    {
                                        IsGift = true;
                                    }
                                }
                            }
                            // Only campaigns that passed both the shop check and the validity
                            // check are collected.
                            if (IsGift)
                            {
                                activityTempList.Add(item);
                            }
                        }
                        else if (item.LimitShopWay == 1 && item.ActType == ActType)
                        {
                            // Same validity rules as the shop-restricted branch above, applied to
                            // campaigns open to every shop.
                            if (item.ValidType == 1 && item.ValidStartTime <= newdate.ToLongValue() && item.ValidEndTime > newdate.ToLongValue())
                            {
                                IsGift = true;
                            }
                            else
                            {
                                if (item.ValidType == 2)
                                {
                                    if (item.ValidDays.Split(',').Contains(((int)(newdate.DayOfWeek)).ToString()))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 3)
                                {
                                    if (item.ValidDays.Split(',').Contains(newdate.Day + ""))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 4)
                                {
                                    // As above, this birthday check reads the clock date, not
                                    // newdate.
                                    int Day = DateTime.Now.Day;
                                    int Month = DateTime.Now.Month;
                                    if (memCard.BirthdayType == Common.Enums.MemCardBirthdayType.BirthdayNongli)
                                    {
                                        //转成农历时间
                                        System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
                                        Day = cl.GetDayOfMonth(DateTime.Now);
                                        Month = cl.GetMonth(DateTime.Now);
                                    }
                                    if (memCard.BirthdayMonth == Month && memCard.BirthdayDay == Day)
                                    {
                                        IsGift = true;
                                    }
                                }
                            }
                            if (IsGift)
                            {
                                // Collected only after a validity match, as in the shop-restricted
                                // branch.
                                activityTempList.Add(item);
                            }
                        }
                    }
                }

                // The second pass takes campaigns with neither an old-level nor a new-level
                // restriction. These cannot overlap the first pass, which needs at least one way
                // of 2, so no campaign is added twice.
                List<Activity> list2 = new List<Activity>();
                if (ActType == (int)ActivityTypeEnum.BirthDayGift)
                {
                    list2 = activityNewList.Where(p => p.LimitLevelWay == 1 && p.LimitNewLevelWay == 1).ToList();
                }
                else
                {
                    // For other types, campaigns with no old-level restriction are kept only if
                    // they also have no new-level restriction.
                    list2 = activityNewList.Where(p => p.LimitLevelWay == 1 && p.LimitNewLevelWay == 1).ToList();
                }
                if (list2.Any())
                {
                    foreach (var item in list2)
                    {
                        // Reset for each campaign, as in the first pass.
                        IsGift = false;
                        // The shop and validity checks below copy those of the first pass. A rule
                        // change has to be made in all four copies to keep both passes and both
                        // shop branches consistent.
                        if (item.LimitShopWay == 2 && item.LimitShop.IndexOf(memCard.ShopID) > -1 && item.ActType == ActType)
                        {
                            if (item.ValidType == 1 && item.ValidStartTime <= newdate.ToLongValue() && item.ValidEndTime > newdate.ToLongValue())
                            {
                                IsGift = true;
                            }
                            else
                            {
                                if (item.ValidType == 2)
                                {
                                    if (item.ValidDays.Split(',').Contains(((int)(newdate.DayOfWeek)).ToString()))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 3)
                                {
                                    if (item.ValidDays.Split(',').Contains(newdate.Day + ""))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 4)
                                {
                                    // The birthday check again reads DateTime.Now, so both passes
                                    // agree on the date only within a single call.
                                    int Day = DateTime.Now.Day;
                                    int Month = DateTime.Now.Month;
                                    if (memCard.BirthdayType == Common.Enums.MemCardBirthdayType.BirthdayNongli)
                                    {
                                        //转成农历时间
                                        System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
                                        Day = cl.GetDayOfMonth(DateTime.Now);
                                        Month = cl.GetMonth(DateTime.Now);
                                    }
                                    if (memCard.BirthdayMonth == Month && memCard.BirthdayDay == Day)
                                    {
                                        IsGift = true;
                                    }
                                }
                            }
                            if (IsGift)
                            {
                                // Shop-restricted, level-unrestricted matches join the same result
                                // list as the first pass.
                                activityTempList.Add(item);
                            }
                        }
                        else if (item.LimitShopWay == 1 && item.ActType == ActType)
                        {
                            if (item.ValidType == 1 && item.ValidStartTime <= newdate.ToLongValue() && item.ValidEndTime > newdate.ToLongValue())
                            {
                                IsGift = true;
                            }
                            else
                            {
                                if (item.ValidType == 2)
                                {
                                    if (item.ValidDays.Split(',').Contains(((int)(newdate.DayOfWeek)).ToString()))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 3)
                                {
                                    if (item.ValidDays.Split(',').Contains(newdate.Day + ""))
                                    {
                                        IsGift = true;
                                    }
                                }
                                if (item.ValidType == 4)
                                {
                                    int Day = DateTime.Now.Day;
                                    int Month = DateTime.Now.Month;
                                    if (memCard.BirthdayType == Common.Enums.MemCardBirthdayType.BirthdayNongli)
                                    {
                                        //转成农历时间
                                        System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
                                        Day = cl.GetDayOfMonth(DateTime.Now);
                                        Month = cl.GetMonth(DateTime.Now);
                                    }
                                    if (memCard.BirthdayMonth == Month && memCard.BirthdayDay == Day)
                                    {
                                        IsGift = true;
                                    }
                                }
                            }
                            if (IsGift)
                            {
                                // Level- and shop-unrestricted matches are collected last, after
                                // the shop-restricted ones of this pass.
                                activityTempList.Add(item);
                            }
                        }
                    }

                }
            }

            // The flag left by the last loop iteration is discarded. IsGift ends true exactly when
            // at least one campaign from either pass was collected.
            IsGift = false;
            if (activityTempList != null && activityTempList.Any())
            {
                IsGift = true;
            }
            // Campaigns are returned in pass order: first-pass matches first, then second-pass
            // matches, each in the order the service returned them.
            return activityTempList;
        }
    }
}

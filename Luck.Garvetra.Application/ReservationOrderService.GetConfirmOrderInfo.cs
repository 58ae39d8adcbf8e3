/*
 * Loads one reservation order for the current company, with its item, class, goods, room region,
 * room and technician names, by a single SQL query. It fills in the booked duration from the time
 * slot, recomputes price and total for orders in status 7, and rejects orders created more than
 * 900 seconds ago. It then adds deposit, reservation-setting and member-config fields before
 * returning the order in a ToResultJson. The separate testPrint method runs MemberUpgrade for one
 * fixed card id.
 */
#region using

using System;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;


#endregion

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预约订单
    /// </summary>
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// 获取待确认的预约订单信息
        /// </summary>
        public ToResultJson GetConfirmOrderInfo(string id)
        {
            // The company id comes from the work context and the order id is escaped and
            // single-quoted, so a null id is queried as an empty id.
            string sql = string.Format(@"select a.Id,a.ResDate,a.TimeSlot,a.CustomerNum,a.Mobile,a.CustomerName,a.CustomerAddress,a.Remark,a.ProjectID,d.GoodsName,a.TecID,a.ServiceMode,a.MemID,b.ClassID,b.GoodsID,b.RoomRegionID,b.RoomID,c.ClassName,e.RegionName,f.RoomName,
                                       g.NickName,b.DepositType,b.DepositAmount,a.CreateTime,a.`Status`,a.BillMode,a.OldMoney as Price,
									   a.TotalMoney as TotalAmount,b.TimeInterval,a.ShopID
                                       from tbl_reservation_order as a
                                       left join tbl_reservation_item as b on a.ProjectID=b.Id and a.CompID=b.CompID
                                       left join tbl_goods_class as c on b.ClassID=c.Id and b.CompID=c.CompID
                                       left join tbl_goods d on b.GoodsID=d.Id and b.CompID=d.CompID
                                       left join tbl_room_region e on b.RoomRegionID=e.Id and b.CompID=e.CompID
                                       left join tbl_room f on b.RoomID=f.Id and b.CompID=b.CompID
                                       left join tbl_reservation_technician g on a.TecID=g.Id and a.CompID=g.CompID
                                       where a.CompID={0} and a.Id='{1}'", _WorkContext.CompID, MySqlHelper.EscapeString(id ?? ""));
            // Single returns null when no row matches, and the method then still ends with code 1
            // and a null payload.
            ConfirmOrderInfo info = _GarvetraWirteDapperHelper.Instance.Single<ConfirmOrderInfo>(sql);
            if (info != null)
            {
                TimeSpan span;
                // Only a slot with at least two parts gets a Duration; otherwise Duration keeps
                // its loaded value.
                string[] slots = info.TimeSlot.Split('-');
                if (slots.Length >= 2)
                {
                    string[] start = slots[0].Split(':');
                    // Each time is built as ResDate digits plus hour, minute and "00" seconds; for
                    // "09:00-10:30" the appended digits are 090000 and 103000.
                    long startNumber = long.Parse(info.ResDate.ToString() + start[0] + start[1] + "00");
                    string[] end = slots[1].Split(':');
                    long endNumber = long.Parse(info.ResDate.ToString() + end[0] + end[1] + "00");
                    DateTime endTime;
                    // An end hour of 24 cannot be parsed as a time, so midnight of ResDate plus
                    // one day is used; "22:00-24:00" gives 120 minutes.
                    if (end[0] == "24")
                    {
                        endNumber = long.Parse(info.ResDate.ToString() + "000000");
                        endTime = DateTime.Parse(endNumber.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss")).AddDays(1);
                    }
                    else
                    {
                        endTime = DateTime.Parse(endNumber.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                    }
                    DateTime startTime = DateTime.Parse(startNumber.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                    // With the 09:00-10:30 example, Duration becomes 90 minutes.
                    span = endTime.Subtract(startTime);
                    info.Duration = Convert.ToDecimal(span.TotalMinutes);
                }

                // Only orders with status 7 have their price and total recomputed from the current
                // goods data.
                if (info.Status == 7)
                {
                    GoodsInfo goodsInfo = _GoodsInfoRepository.Single(s => s.Id == info.GoodsID, true);
                    _GoodsClassRepository.Single(s => s.Id == info.ClassID, true);
                    GoodsTimeRule timeRule = null;
                    if (goodsInfo != null)
                    {
                        info.Price = goodsInfo.Price;
                        if (goodsInfo.GoodsType == 3)
                        {
                            // The time rule is taken for the current shop when the module key is
                            // enabled and SellingPriceType is 1, for the order's shop when it is
                            // not the MShopID shop, and otherwise the first rule for the company
                            // in any shop.
                            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1)
                            {
                                timeRule = _GoodsTimeRuleRepository.GetAll(true).Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID && s.ShopID == _WorkContext.ShopID).FirstOrDefault();
                            }
                            else if (info.ShopID != _WorkContext.MShopID)
                            {
                                timeRule = _GoodsTimeRuleRepository.GetAll(true).Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID && s.ShopID == info.ShopID).FirstOrDefault();
                            }
                            else
                            {
                                timeRule = _GoodsTimeRuleRepository.GetAll(true).Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID).FirstOrDefault();
                            }
                            if (timeRule != null)
                            {
                                // An hourly rule price is scaled to one TimeInterval block: 100
                                // per hour with a 30-minute interval gives 50.
                                decimal hours = info.TimeInterval / 60m;
                                info.Price = timeRule.Price * hours;
                                if (info.DepositType == 1)
                                {
                                    info.Price = info.DepositAmount;
                                }
                            }
                            // Total is the block price times the number of blocks: 50 × (90 / 30)
                            // gives 150. A zero TimeInterval makes this decimal division throw.
                            info.TotalAmount = info.Price * (info.Duration / info.TimeInterval);
                        }
                        else
                        {
                            // For other goods types, the price, or the deposit when DepositType is
                            // 1, is charged once per customer.
                            if (info.DepositType == 1)
                            {
                                info.Price = info.DepositAmount;
                            }
                            info.TotalAmount = info.Price * info.CustomerNum;
                        }
                    }
                }

                DateTime createTime = DateTime.Parse(info.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                span = DateTime.Now.Subtract(createTime);
                // 900 seconds is 15 minutes after CreateTime; older orders return code 360017 with
                // no data.
                if (span.TotalSeconds > 900)
                {
                    return new ToResultJson(0, "360017");
                }
                // SurplusDuration receives the seconds already elapsed since creation, so it lies
                // between 0 and 900 here.
                info.SurplusDuration = Convert.ToInt32(span.TotalSeconds);
                info.DepositPaySetting = new AdvanceChargeService(_WorkContext).GetDepositPaySetting(info.ShopID, info.MemID, info.GoodsID);

                ReservationSettings settings = new ReservationSettingsService(_WorkContext).FindInfoByShopID("");
                // A missing settings row or one with a blank Id stops the method with code 250502.
                if (settings == null || string.IsNullOrWhiteSpace(settings.Id))
                {
                    return new ToResultJson(0, "250502");
                }
                info.IsStaffAppointment = settings.IsStaffAppointment;
                info.StaffAppellation = settings.StaffAppellation;

                SysMemberConfig memberConfig = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                // Without a member config row, IsEnableSecurityPwd keeps whatever the query
                // loaded.
                if (memberConfig != null)
                {
                    info.IsEnableSecurityPwd = memberConfig.IsEnableSecurityPwd;
                }
            }
            return new ToResultJson(1, "000000", "获取成功", info);
        }

        /// <summary>
        /// Loads one fixed non-deleted member card of the current company and its account, then
        /// calls MemberUpgrade with empty strings and true. If the card is not found, reading
        /// member.Id throws.
        /// </summary>
        public void testPrint()
        {
            MemCard member = _MemCardRepository.Single(p => p.Id == "15747546988561408" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
            MemberAccount account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, false);
            MemberUpgrade(member, account, "", "", true);
        }
    }
}

/*
 * Assembles the detail view of one reservation order and cancels reservation orders, with every
 * order, item, card and shop query limited to _WorkContext.CompID. FindReservationOrderInfo loads
 * the order and then layers data onto one DTO: the reservation item, the member card, deposit
 * state and logs, price recomputation for orders in status 7, and the weekday and overtime flags.
 * It also fills the cancellation permission, the technician and the shop contact, and later steps
 * overwrite earlier defaults. CancelReservationOrder checks the order status and then applies
 * rules by source. It stages status 5, optionally cancels the deposit, commits through the unit of
 * work and writes a log that compares the state before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Jiguang.JPush.Model;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// 预约订单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ReservationOrderInfoOutDto FindReservationOrderInfo(string Id)
        {
            ReservationOrder orderInfo = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == Id, true);
            // A missing order yields an empty DTO rather than null, so callers must tell "not
            // found" apart by its unset Id.
            if (orderInfo == null || string.IsNullOrWhiteSpace(orderInfo.Id))
            {
                return new ReservationOrderInfoOutDto();
            }

            var itemmodel = _ReservationItemRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == orderInfo.ProjectID).FirstOrDefault();

            ReservationOrderInfoOutDto list = new ReservationOrderInfoOutDto();
            list.Id = orderInfo.Id;
            list.Mobile = orderInfo.Mobile;
            list.ResCode = string.IsNullOrWhiteSpace(orderInfo.ResCode) ? "" : orderInfo.ResCode;
            list.CustomerName = orderInfo.CustomerName;
            list.CustomerAddress = orderInfo.CustomerAddress;
            list.ProjectID = orderInfo.ProjectID;
            // The service mode of the reservation item wins; the order's own ServiceMode is the
            // fallback when the item row is gone.
            list.ProjectServiceMode = itemmodel != null ? itemmodel.ServiceMode : orderInfo.ServiceMode;
            list.GoodsName = orderInfo.GoodsName;
            list.Remark = orderInfo.Remark;
            list.Status = orderInfo.Status;
            list.TimeSlot = orderInfo.TimeSlot;
            list.BillMode = orderInfo.BillMode;
            list.ServiceMode = orderInfo.ServiceMode;
            list.CustomerNum = orderInfo.CustomerNum;
            list.OpenID = orderInfo.OpenID;
            list.MemID = orderInfo.MemID;
            list.CardName = "散客";
            list.CardID = "0000";
            var meminfo = _MemCardRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == orderInfo.MemID).FirstOrDefault();
            if (meminfo != null)
            {
                list.CardName = meminfo.CardName;
                list.CardID = meminfo.CardID;
            }

            #region 技师
            list.TecID = ""; //技师ID
            list.TecNickName = ""; //技师名字
            if (!string.IsNullOrWhiteSpace(list.TecID))
            {
                var tec = new ReservationTechnicianService(_WorkContext).GetByID(list.TecID);
                if (tec != null)
                {
                    list.TecID = tec.Id;
                    list.TecNickName = tec.NickName;
                }
            }
            #endregion

            //店铺信息
            list.ShopName = list.ShopName;
            list.LinkMobile = orderInfo.Mobile;
            list.LinkAddress = orderInfo.CustomerAddress;
            list.AdvanceChargeAmount = 0;
            list.IsExistMember = false;
            if (list.CardID != "0000")
            {
                list.IsExistMember = true;
            }
            if (new AdvanceChargeService(_WorkContext).IsExistDeposit(orderInfo.BillCode))
            {
                list.AdvanceChargeAmount = orderInfo.AdvanceChargeAmount;
            }
            list.IsAdvanceCharge = new AdvanceChargeService(_WorkContext).IsExistDeposit(orderInfo.BillCode);//是否存在预付款
            // CreateTime is stored as a digit string, and NumberToDate reformats it before
            // parsing; SurplusDuration ends up as the whole seconds elapsed since creation.
            DateTime oldDt = DateTime.Parse(orderInfo.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
            TimeSpan ts = DateTime.Now.Subtract(oldDt);
            list.SurplusDuration = Convert.ToInt32(ts.TotalSeconds);
            //是否开启了会员安全设置
            SysMemberConfig smcModel = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (smcModel != null)
            {
                list.IsEnableSecurityPwd = smcModel.IsEnableSecurityPwd;
            }
            //项目
            list.Price = orderInfo.OldMoney;//项目单价
            // Price and TotalAmount default to the stored order values, and only the status-7
            // branch below recomputes them.
            list.TotalAmount = orderInfo.TotalMoney;
            #region  是否存在预付款支付信息
            if (itemmodel != null)
            {
                // The deposit setting, the status-7 pricing and IsDeleteMember are filled only
                // when the reservation item still exists.
                list.DepositPaySetting = new AdvanceChargeService(_WorkContext).GetDepositPaySetting(orderInfo.ShopID, list.MemID, itemmodel.GoodsID);

                #region  已消费
                if (list.Status == 7)
                {
                    // TimeSlot is expected as "HH:mm-HH:mm"; with fewer than two parts, m stays 0
                    // and a time-priced total comes out as 0.
                    var _t = orderInfo.TimeSlot.Split('-');
                    decimal m = 0;
                    if (_t.Length >= 2)
                    {
                        var _ts = _t[0].Split(':');
                        // Builds a yyyyMMddHHmmss-style number from ResDate plus the start hour
                        // and minute, e.g. start "09:30" appends "093000".
                        long left_time = long.Parse(orderInfo.ResDate.ToString() + _ts[0] + _ts[1] + "00");

                        var _ts2 = _t[1].Split(':');
                        long right_time = long.Parse(orderInfo.ResDate.ToString() + _ts2[0] + _ts2[1] + "00");
                        DateTime right_t = new DateTime();
                        // An end hour of "24" cannot be parsed as a time, so it becomes midnight
                        // of ResDate plus one day; for "22:00-24:00" this gives m = 120.
                        if (_ts2[0] == "24")
                        {
                            right_time = long.Parse(orderInfo.ResDate.ToString() + "000000");
                            right_t = DateTime.Parse(right_time.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss")).AddDays(1);
                        }
                        else
                        {
                            right_t = DateTime.Parse(right_time.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                        }
                        DateTime left_t = DateTime.Parse(left_time.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                        ts = right_t.Subtract(left_t);
                        m = Convert.ToDecimal(ts.TotalMinutes);
                    }
                    var goodsInfo = _GoodsInfoRepository.Single(s => s.Id == itemmodel.GoodsID, true);
                    var classModel = _GoodsClassRepository.Single(s => s.Id == itemmodel.ClassID, true);
                    GoodsTimeRule grModel = null;
                    if (goodsInfo != null)
                    {
                        list.Price = goodsInfo.Price;
                        if (goodsInfo.GoodsType == 3)
                        {
                            // The rule lookup picks one of three scopes: the current shop when the
                            // shop-setting module is enabled and SellingPriceType is 1; otherwise
                            // the order's shop when it is not the main shop (MShopID); otherwise
                            // the first rule for the goods in any shop of the company.
                            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1) //总店版以上按门店价格取值
                            {
                                grModel = _GoodsTimeRuleRepository.GetAll().Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID && s.ShopID == _WorkContext.ShopID).FirstOrDefault();
                            }
                            else if (orderInfo.ShopID != _WorkContext.MShopID) //连锁总部不显示门店价格
                            {
                                grModel = _GoodsTimeRuleRepository.GetAll().Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID && s.ShopID == orderInfo.ShopID).FirstOrDefault();
                            }
                            else
                            {
                                grModel = _GoodsTimeRuleRepository.GetAll().Where(s => s.GoodsID == goodsInfo.Id && s.CompID == _WorkContext.CompID).FirstOrDefault();
                            }
                            if (grModel != null)
                            {
                                // The rule price is multiplied by TimeInterval / 60, and a
                                // DepositType of 1 then replaces the result with the item's fixed
                                // DepositAmount.
                                decimal total_minutes = itemmodel.TimeInterval / 60;
                                list.Price = grModel.Price * total_minutes;
                                if (itemmodel.DepositType == 1)
                                {
                                    list.Price = itemmodel.DepositAmount;
                                }
                            }
                            // The total scales the price by slot minutes over TimeInterval; a
                            // 120-minute slot with TimeInterval 60 gives Price × 2. If no rule is
                            // found, Price stays the goods list price.
                            list.TotalAmount = list.Price * (m / itemmodel.TimeInterval);
                        }
                        else
                        {
                            if (itemmodel.DepositType == 1)
                            {
                                list.Price = itemmodel.DepositAmount;
                            }
                            // For goods not billed by time, the total is the price times the
                            // number of customers, e.g. 3 customers at 50 gives 150.
                            list.TotalAmount = list.Price * orderInfo.CustomerNum;
                        }
                    }
                }
                #endregion

                list.IsDeleteMember = new AdvanceChargeService(_WorkContext).CheckIsDeleteMember(orderInfo.BillCode);
            }
            #endregion

            // str is the reservation start as a yyyyMMddHHmmss digit string, and it is reused for
            // the weekday, the date display, the overtime test and the cancellation window.
            string str = orderInfo.ResDate.ToString() + orderInfo.TimeSlot.Split('-')[0].Replace(":", "") + "00";
            // The array is indexed by DayOfWeek, where Sunday is 0, so the first entry must remain
            // Sunday.
            string[] weekdays = new string[7] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
            list.ResDateWeeks = weekdays[Convert.ToInt32(StringExtension.ToDateTimeByLong(long.Parse(str)).DayOfWeek)];
            list.ResDate = StringExtension.ToDateTimeByLong(long.Parse(str)).ToString("yyyy-MM-dd");
            list.IsOvertime = 0;
            //未支付 或 已失效
            if (orderInfo.Status == 0 || orderInfo.Status == 3)
            {
                // Orders in status 0 or 3 are flagged overtime once the current time, converted to
                // the same long form, passes the reservation start.
                if (DateTimeExtension.ToLongValue(System.DateTime.Now) > long.Parse(str))
                {
                    list.IsOvertime = 1;
                }
            }
            //是否允许取消预约后支付
            var rsInfo =  new ReservationSettingsService(_WorkContext).FindInfoByShopID(orderInfo.ShopID);
            // Without reservation settings for the shop, cancellation is reported as not allowed.
            list.IsAllowCancelAfterPay = rsInfo != null ? rsInfo.IsAllowCancelAfterPay : 0;
            // Cancellation is blocked inside the last HowHoursCancelReservation hours; with 2
            // hours and a 14:00 start, at 12:30 the start is earlier than 14:30, so the flag
            // becomes 0.
            if (rsInfo != null && rsInfo.HowHoursCancelReservation > 0)
            {
                if (StringExtension.ToDateTimeByLong(long.Parse(str)) < DateTime.Now.AddHours(rsInfo.HowHoursCancelReservation))
                {
                    list.IsAllowCancelAfterPay = 0;
                }
            }
            // A second card lookup overwrites the member fields only for a real card, so an order
            // tied to a "0000" card keeps the defaults.
            if (!string.IsNullOrWhiteSpace(orderInfo.MemID))
            {
                MemCard meminfo2 = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderInfo.MemID, true);
                if (meminfo2 != null && !string.IsNullOrWhiteSpace(meminfo2.Id) && meminfo2.CardID != "0000")
                {
                    list.MemID = meminfo2.Id;
                    list.CardName = meminfo2.CardName;
                    list.CardID = meminfo2.CardID;
                }
            }

            // The technician data from the order, together with the staff name, replaces the empty
            // technician fields set earlier.
            if (!string.IsNullOrWhiteSpace(orderInfo.TecID))
            {
                ReservationTechnician tecinfo = _ReservationTechnicianRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderInfo.TecID, true);
                if (tecinfo != null && !string.IsNullOrWhiteSpace(tecinfo.Id))
                {
                    list.TecID = tecinfo.Id;
                    list.TecNickName = tecinfo.NickName;

                    StaffInfo staffInfo = _StaffInfoRepository.Single(s => s.Id == tecinfo.StaffID, true);
                    if (staffInfo != null && !string.IsNullOrWhiteSpace(staffInfo.Id))
                    {
                        list.StaffName = staffInfo.StaffName;
                    }
                }
            }
            ShopInfo shopinfo = _ShopRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderInfo.ShopID, true);
            if (shopinfo != null)
            {
                list.ShopName = shopinfo.ShopName;
                list.LinkMobile = string.IsNullOrWhiteSpace(shopinfo.LinkMobile) ? "" : shopinfo.LinkMobile;
                list.LinkAddress = string.IsNullOrWhiteSpace(shopinfo.Address) ? "" : shopinfo.Address;
            }

            var advanceChargeLogs = new AdvanceChargeService(_WorkContext).GetAdvanceChargeLogsLists(orderInfo.BillCode).ToList();
            if (advanceChargeLogs != null)
            {
                List<AdvanceChargeLogsLists> advanceChargeLogsLists = new List<AdvanceChargeLogsLists>();
                decimal total = 0;
                // Each log is copied into the output list, and its PaymentAmount is added to
                // total, which becomes the reported deposit amount.
                foreach (var item in advanceChargeLogs)
                {
                    advanceChargeLogsLists.Add(new AdvanceChargeLogsLists
                    {
                        Id = item.Id,
                        BillCode = item.BillCode,
                        ReservationBillCode = item.ReservationBillCode,
                        PaymentAmount = item.PaymentAmount,
                        PaymentCode = item.PaymentCode,
                        PaymentCreateTime = item.PaymentCreateTime,
                        ChangeType = item.ChangeType,
                        MemID = item.MemID,
                        ShopID = item.ShopID,
                        PaymentCodeName = item.PaymentCodeName
                    });
                    total += item.PaymentAmount;
                }
                list.AdvanceChargeLogsList = advanceChargeLogsLists;
                list.AdvanceChargeAmount = total;
            }
            return list;
        }

        /// <summary>
        /// 取消预约订单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson CancelReservationOrder(string Id, int source, List<RegressionDepositDto> inputList)
        {
            // Cancellation looks up the order with the same company-scoped query used for the
            // detail view.
            ReservationOrder orderInfo = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == Id, true);
            if (orderInfo == null || string.IsNullOrWhiteSpace(orderInfo.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // Only orders in status 0 or 7 can be cancelled; any other status returns code 250501
            // without changing anything.
            if (orderInfo.Status != 0 && orderInfo.Status != 7)
            {
                return new ToResultJson(0, "250501");
            }
            // Source 1 must pass the shop's reservation settings: settings must exist,
            // cancellation must be allowed, and the start must lie outside the
            // HowHoursCancelReservation window. Sources other than 0 and 1 skip both this block
            // and the deposit refund.
            if (source == 1)//如果是小程序
            {
                ReservationSettings rsInfo = new ReservationSettingsService(_WorkContext).FindInfoByShopID(orderInfo.ShopID);
                if (rsInfo == null || string.IsNullOrWhiteSpace(rsInfo.Id))
                {
                    return new ToResultJson(0, "250502");
                }
                if (rsInfo.IsAllowCancelAfterPay == 0)
                {
                    return new ToResultJson(0, "250508", "不可取消预约,如有疑问请联系商家");
                }
                if (rsInfo.HowHoursCancelReservation > 0)//存在取消预约时间限制
                {
                    if (StringExtension.ToDateTimeByLong(long.Parse(orderInfo.ResDate.ToString() + orderInfo.TimeSlot.Split('-')[0].Replace(":", "") + "00")) < DateTime.Now.AddHours(rsInfo.HowHoursCancelReservation))
                    {
                        return new ToResultJson(0, "250508", string.Format("距离预约时间{0}小时内无法取消预约,如有疑问请联系商家", rsInfo.HowHoursCancelReservation));
                    }
                }
            }
            // For source 0, a supplied inputList is processed by RegressionDepositForPC first, and
            // any non-success status aborts before the order is touched.
            if (source == 0) // 扫一扫
            {
                if (inputList != null)
                {
                    var rs = new AdvanceChargeService(_WorkContext).RegressionDepositForPC(inputList, 1, 4);
                    if (rs.status != 1)
                    {
                        return new ToResultJson(0, "009902", "预付款处理失败");
                    }
                }
            }
            // The deep copy keeps the state before cancellation, and CreateLog compares it with
            // the modified order.
            ReservationOrder originModel = orderInfo.DeepCopyByReflect();
            orderInfo.Status = 5;
            _ReservationOrderRepository.Update(orderInfo);
            var r = new ToResultJson();
            if (source == 1)
            {
                // For source 1 the deposit is cancelled by bill code; if that fails, its result is
                // returned before Commit, so the staged status change is not committed here.
                r = new AdvanceChargeService(_WorkContext).CancelDeposit(orderInfo.BillCode);
                if (r.status == 0)
                {
                    return r;
                }
            }
            // The log is written whatever the commit result, with the commit status recorded as a
            // byte (1 for success, 0 for failure).
            r.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(originModel, orderInfo, ActionsType.Update, I18n.T("取消预约订单", "zh_CN"), "", (byte)r.status);
            if (r.status == 1)
            {
                // A successful commit returns code "000000"; a failed commit returns "009902".
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
    }
}

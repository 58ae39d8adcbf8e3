/*
 * Builds and runs a filtered, paged MySQL query over reservation orders for the current company,
 * then enriches each returned row for display. The filters depend on the request source, status
 * code, contact fields and date range, and the only bound parameters are the four fields passed
 * from the DTO. After the query, each row gets a weekday label, an overdue flag and a
 * cancel-after-pay flag taken from its shop's reservation settings. It also gets a deposit
 * description built from the first advance-charge settlement record for its bill code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// Returns one page of orders and sets total to the row count the filters match, ignoring
        /// the LIMIT. When Source is 2 and neither OpenID nor MemID is given, it returns an empty
        /// list without querying.
        /// </summary>
        public List<ReservationOrderPageOutDto> GetReservationOrderPage(int page, int rows, ReservationOrderSearchDto dto, out int total)
        {
            var nowTime = DateTime.Now; //当前时间

            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select o.Id,o.BillCode,o.Mobile,o.CustomerName,IFNULL(o.CustomerAddress,'') as CustomerAddress,o.ProjectID,o.GoodsName, ");
            sbSql.Append(" o.TecID,IFNULL(t.NickName,'') as TecNickName,o.Remark,o.Status,o.ShopID,s.ShopName,o.TimeSlot,o.ResDate,o.BillMode,o.ServiceMode,");
            // With the LEFT JOIN, an order without a matching member card has a NULL CardID, so
            // the comparison is not true and IsMem comes out 1. Only a card whose CardID is '0000'
            // gives 0.
            sbSql.Append(" IFNULL(o.ResCode,'') as ResCode,o.CreateTime,(CASE WHEN m.CardID = '0000' THEN 0 ELSE 1 END) as IsMem,f.StaffName,o.AdvanceChargeAmount,o.CustomerNum ");
            sbSql.Append(" from tbl_reservation_order o ");
            sbSql.Append(" LEFT JOIN tbl_reservation_technician t on o.TecID = t.Id and o.CompID=t.CompID ");
            sbSql.Append(" LEFT JOIN tbl_member_card m ON m.Id = o.MemID and o.CompID=m.CompID ");
            sbSql.Append(" LEFT JOIN tbl_shop s ON o.ShopID = s.Id and o.CompID=s.CompID ");
            sbSql.Append(" LEFT JOIN tbl_staff f ON t.StaffID = f.Id ");
            sbSql.AppendFormat(" where o.CompID={0} ", _WorkContext.CompID);

            // Source 0 filters by the requested ShopID if one is given. Otherwise it limits the
            // query to the work context's shop only when that shop differs from MShopID. Source
            // values other than 0 to 3 add no shop or customer filter.
            if (dto.Source == 0)
            {
                if (!string.IsNullOrWhiteSpace(dto.ShopID))
                {
                    sbSql.Append(" AND o.ShopID=@ShopID");
                }
                else if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    sbSql.AppendFormat(" AND o.ShopID='{0}'", _WorkContext.ShopID);
                }
            }
            else if (dto.Source == 1 || dto.Source == 3)
            {
                //总后台预约订单，店总后台预约订单只能查看自己店的预约单
                //技师端预约订单，只能查看自己门店的预约单
                sbSql.AppendFormat(" AND o.ShopID='{0}'", _WorkContext.ShopID);
            }
            else if (dto.Source == 2)
            {
                // Source 2 needs at least one customer identity. When both are present, an order
                // matching either one is returned.
                if (string.IsNullOrWhiteSpace(dto.OpenID) && string.IsNullOrWhiteSpace(dto.MemID))
                {
                    total = 0;
                    return new List<ReservationOrderPageOutDto>();
                }
                else if (!string.IsNullOrWhiteSpace(dto.OpenID) && !string.IsNullOrWhiteSpace(dto.MemID))
                {
                    sbSql.Append(" AND (o.OpenID=@OpenID or o.MemID=@MemID) ");
                }
                else if (!string.IsNullOrWhiteSpace(dto.OpenID))
                {
                    sbSql.Append(" AND o.OpenID=@OpenID ");
                }
                else if (!string.IsNullOrWhiteSpace(dto.MemID))
                {
                    sbSql.Append(" AND o.MemID=@MemID ");
                }
            }

            // 目前都为精确搜索
            if (!string.IsNullOrWhiteSpace(dto.Mobile))
            {
                // Mobile is matched exactly against either the phone number or the reservation
                // code.
                sbSql.Append(" AND (o.Mobile=@Mobile or o.ResCode=@Mobile) ");
            }

            // Status 99 means no status filter, and codes not listed below (for example 4 or 6)
            // also add none. Filter 0 and filter 3 both select orders in status 0 or 3; filter 3
            // also requires the slot start to be earlier than now.
            if (dto.Status != 99)
            {
                if (dto.Status == 0)//待支付（0和3）
                {
                    sbSql.Append(" AND (o.`Status`=0 or o.`Status`=3) ");
                }
                else if (dto.Status == 1)//预约成功
                {
                    sbSql.Append(" AND o.`Status`=1 ");
                }
                else if (dto.Status == 2)//已取消
                {
                    sbSql.Append(" AND o.`Status`=2 ");
                }
                else if (dto.Status == 3)//已超时
                {
                    // The slot start is rebuilt as ResDate, the first four characters of TimeSlot
                    // with colons removed, and "00" for seconds. For slot "09:30-10:00" this
                    // appends "093000", so the value can be compared with nowTime.ToLongValue().
                    sbSql.AppendFormat(" AND (o.`Status`=0 or o.`Status`=3) AND CONCAT(ResDate,LEFT(REPLACE(TimeSlot,':',''),4),'00')<{0}", nowTime.ToLongValue());
                }
                else if (dto.Status == 5)//已消费（5和6）
                {
                    sbSql.Append(" AND (o.`Status`=5 or o.`Status`=6) ");
                }
                else if (dto.Status == 7)//已过号
                {
                    sbSql.Append(" AND o.`Status`=7 ");
                }
            }


            if (dto.SearchTimeType == 1) //SearchTimeType  1创建时间   2预约时间
            {
                if (!string.IsNullOrWhiteSpace(dto.STime) && !string.IsNullOrWhiteSpace(dto.ETime))
                {
                    var stime = Convert.ToDateTime(dto.STime).ToLongValue();
                    // The end date gets 23:59:59 appended so that orders created at any time on
                    // the end day are included.
                    var etime = Convert.ToDateTime(dto.ETime + " 23:59:59").ToLongValue();
                    sbSql.AppendFormat(" AND o.CreateTime>= {0} AND o.CreateTime<={1} ", stime, etime);
                }
                else if (!string.IsNullOrWhiteSpace(dto.STime))
                {
                    var stime = Convert.ToDateTime(dto.STime).ToLongValue();
                    sbSql.AppendFormat(" AND o.CreateTime >= {0} ", stime);
                }
                else if (!string.IsNullOrWhiteSpace(dto.ETime))
                {
                    var etime = Convert.ToDateTime(dto.ETime + " 23:59:59").ToLongValue();
                    sbSql.AppendFormat(" AND o.CreateTime <= {0} ", etime);
                }
            }
            else
            {
                // Any SearchTimeType other than 1 filters on the reservation date, comparing whole
                // dates only, so no end-of-day adjustment is needed.
                if (!string.IsNullOrWhiteSpace(dto.STime) && !string.IsNullOrWhiteSpace(dto.ETime))
                {
                    var stime = Convert.ToDateTime(dto.STime).ToShortValue();
                    var etime = Convert.ToDateTime(dto.ETime).ToShortValue();

                    sbSql.AppendFormat(" AND o.ResDate>= {0} AND o.ResDate<= {1} ", stime, etime);
                }
                else if (!string.IsNullOrWhiteSpace(dto.STime))
                {
                    var stime = Convert.ToDateTime(dto.STime).ToShortValue();
                    sbSql.AppendFormat(" AND o.ResDate >= {0} ", stime);
                }
                else if (!string.IsNullOrWhiteSpace(dto.ETime))
                {
                    var etime = Convert.ToDateTime(dto.ETime).ToShortValue();
                    sbSql.AppendFormat(" AND o.ResDate <= {0} ", etime);
                }
            }

            sbSql.Append(" ORDER BY o.CreateTime DESC");



            // Page 0 and page 1 both start at offset 0. For example, page 3 with 20 rows gives
            // LIMIT 40,20.
            var paging = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // The filtered, ordered query is wrapped as a derived table so that LIMIT applies
            // after ordering. SQL_CALC_FOUND_ROWS lets the second statement, FOUND_ROWS(), report
            // the unpaged count.
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  " +
                       " FROM  (" + sbSql.ToString() + ") tbl " + paging +
                       " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // These are the only values bound as parameters. The other filter values are formatted
            // straight into the SQL text.
            var parameters = new { ShopID = dto.ShopID, OpenID = dto.OpenID, MemID = dto.MemID, Mobile = dto.Mobile };
            var returnSources = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<ReservationOrderPageOutDto>(sql, out total, parameters);
            // A null or empty result is replaced with an empty list, so callers always receive a
            // list.
            if (returnSources == null || !returnSources.Any())
            {
                returnSources = new List<ReservationOrderPageOutDto>();
            }

            var settings = new ReservationSettingsService(_WorkContext).GetAll();

            //获取定金支付方式
            var payList = new AdvanceChargeService(_WorkContext).GetPayList();
            // The payment type list is read dynamically from the data member of the result. It is
            // used only for payment codes that the switch below does not name.
            List<PaymentTypeDto> paymentTypes = ((dynamic)payList.data).list;

            if (returnSources != null && returnSources.Count > 0)
            {
                foreach (ReservationOrderPageOutDto item in returnSources)
                {
                    //预约日期
                    var resDate = item.ResDate + item.TimeSlot.Split(new char[] { '-' })[0].Replace(":", "") + "00";
                    string[] weeks = { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
                    // DayOfWeek counts from Sunday as 0, which matches the first entry in the
                    // weeks array.
                    item.ResDateWeeks = weeks[Convert.ToInt32(long.Parse(resDate).ToDateTimeByLong().DayOfWeek)];
                    item.ResDate = long.Parse(resDate).ToDateTimeByLong().ToString("yyyy-MM-dd");
                    item.IsOvertime = 0;
                    // An order still in status 0 or 3 whose slot start has passed is flagged as
                    // overtime. Every other status keeps 0.
                    if (item.Status == 0 || item.Status == 3)
                    {
                        if (nowTime.ToLongValue() > long.Parse(resDate))
                        {
                            item.IsOvertime = 1;
                        }
                    }


                    // Only status 0 orders take IsAllowCancelAfterPay from the first settings
                    // entry for their shop. Other orders keep whatever value the query produced.
                    if (item.Status == 0 && settings.Any(p => p.ShopID == item.ShopID))
                    {
                        var settingInfo = settings.FirstOrDefault(p => p.ShopID == item.ShopID);
                        item.IsAllowCancelAfterPay = settingInfo.IsAllowCancelAfterPay;
                        if (settingInfo.HowHoursCancelReservation > 0) //可以取消的时间
                        {
                            // Cancellation is switched off once the slot start is less than the
                            // configured number of hours away. For example, with 2 hours set and
                            // the slot starting in 1 hour, the flag becomes 0.
                            if (long.Parse(resDate).ToDateTimeByLong() < DateTime.Now.AddHours(settingInfo.HowHoursCancelReservation))
                            {
                                item.IsAllowCancelAfterPay = 0;
                            }
                        }
                    }

                    // Whether a deposit exists is checked per bill code. Bills without one show
                    // "-" as the amount.
                    item.IsAdvanceCharge = new AdvanceChargeService(_WorkContext).IsExistDeposit(item.BillCode);
                    if (!item.IsAdvanceCharge)
                    {
                        item.AdvanceChargeAmount = "-";
                    }
                    else
                    {
                        var deposit = new AdvanceChargeService(_WorkContext).GetSettlementList(item.BillCode, 1, true);
                        if (deposit != null && deposit.Count > 0)
                        {
                            AdvanceChargeLog info = deposit.FirstOrDefault();
                            // Only the first settlement record is used. ChangeType 1 shows a
                            // count-based account label using CustomerNum instead of a money
                            // amount.
                            if(info.ChangeType == 1)
                            {
                                item.AdvanceChargeAmount = "计次账户" + item.CustomerNum.ToString()+"次";
                            }else 
                            {
                            // Formatting with "#0.00" and parsing back yields a decimal with two
                            // places, so it prints as, for example, "70.00".
                            decimal payAmount = decimal.Parse(info.PaymentAmount.ToString("#0.00"));
                            // Status 1 is a partial refund, so 100 paid with 30 refunded shows
                            // 70.00. Status 3 uses the settlement amount instead; any other status
                            // shows the full payment amount.
                            if (info.Status == 1)  //部分退时用支付金额-退款金额
                            {
                                payAmount = info.PaymentAmount - info.RefundAmount;
                                payAmount = decimal.Parse(payAmount.ToString("#0.00"));
                            }
                            if (info.Status == 3)
                            {
                                payAmount = decimal.Parse(info.SettlementAmount.ToString("#0.00"));
                            }
                            item.AdvanceChargeAmount = payAmount.ToString();
                            // Four fixed payment codes get fixed labels. Any other code is looked
                            // up in the payment type list.
                            switch (info.PaymentCode)
                            {
                                case "010":
                                    item.AdvanceChargeAmount = "微信 ¥" + decimal.Parse(payAmount.ToString("#0.00")).ToString();
                                    break;
                                case "020":
                                    item.AdvanceChargeAmount = "支付宝 ¥" + decimal.Parse(payAmount.ToString("#0.00")).ToString();
                                    break;
                                case "200":
                                    item.AdvanceChargeAmount = "数字人民币 ¥" + decimal.Parse(payAmount.ToString("#0.00")).ToString();
                                    break;
                                case "300":
                                    item.AdvanceChargeAmount = "一卡通 ¥" + decimal.Parse(payAmount.ToString("#0.00")).ToString();

                                    break;
                                default:
                                    // If the code is not found in the list, the plain amount set
                                    // just above is kept, with no payment name.
                                    var payInfo = paymentTypes.Where(s => s.PaymentCode == info.PaymentCode).FirstOrDefault();
                                    if (payInfo != null)
                                    {
                                        item.AdvanceChargeAmount = payInfo.PaymentName + " ¥" + decimal.Parse(payAmount.ToString("#0.00")).ToString();
                                    }
                                    break;
                            }
                        }
                        }
                    }
                }
            }

            return returnSources;
        }
    }
}

/*
 * Builds two report pieces for the data-statistics service from records of the current company
 * (_WorkContext.CompID) within a time-stamp range. The first is the stored-value top-up figures:
 * totals, plus an optional payment-method breakdown and customer head counts. The second is the
 * list of group-buy voucher detail rows with check_status 0. The top-up part reads through
 * repositories, while the voucher part assembles raw SQL text and runs it through the Dapper
 * helper. In both, the shop and staff filters are optional and are skipped when empty.
 */
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Report;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Luck.Server.Domain;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {
        #region 辅助方法

        /// <summary>
        /// 门店小程序储值数据统计
        /// </summary>
        /// <param name="_ST">开始时间戳</param>
        /// <param name="_ET">结束时间戳</param>
        /// <param name="shopId">门店ID</param>
        /// <param name="userId">员工ID</param>
        private RestaurantAppletRechargeDto GetRestaurantAppletRecharge(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments, int type)
        {
            // Every filter goes into one list so the repository applies them together; _ST and _ET
            // are inclusive on both ends, and the shop and staff filters are added only when their
            // argument is non-empty.
            var dto = new RestaurantAppletRechargeDto();
            var conditions = new List<Expression<Func<TopUpOrder, bool>>>();
            conditions.Add(p => p.CompID == _WorkContext.CompID);
            conditions.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            if (!string.IsNullOrEmpty(shopId))
            {
                conditions.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                conditions.Add(p => p.CreateUid == userId);
            }
            var topUpAll = _TopUpOrderRepository.Get(conditions, null, true);
            // With no matching orders the DTO comes back with all its defaults untouched.
            if (topUpAll.Any())
            {
                dto.MemberTopUpCount = topUpAll.Count();
                // Gift money and the total amounts count only orders in the normal revoke state,
                // while the order count includes revoked orders as well.
                dto.TopUpGiveAmount = topUpAll.Where(p => p.RevokeState == (int)RevokeEnum.Normal).Sum(p => p.GiveMoney);
                dto.TopUpTotalAmount = topUpAll.Where(p => p.RevokeState == (int)RevokeEnum.Normal).Sum(p => p.TotalMoney);
                dto.MonthRechargeTotalAmount = topUpAll.Where(p => p.RevokeState == (int)RevokeEnum.Normal).Sum(p => p.TotalMoney);
                // Only type 0 adds the payment-method breakdown and the customer head counts; any
                // other type stops after the totals.
                if (type == 0)
                {
                    var ids = topUpAll.Select(p => p.Id).ToList();
                    // Payment rows are matched to the top-up orders by order ID; the existence
                    // check guards the fetch, so TopUpDetail stays unset when no payment row
                    // matches.
                    var orderPays = _OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderTypeEnum.TopUp && p.OrderStatus == (int)RevokeEnum.Normal && ids.Contains(p.OrderID));
                    if (orderPays)
                    {
                        var orderPays1 = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderTypeEnum.TopUp && p.OrderStatus == (int)RevokeEnum.Normal && ids.Contains(p.OrderID), null, true);
                        // Rows are grouped per PaymentCode and summed, with the display name
                        // looked up in payments or left empty; e.g. two rows with code A paying 10
                        // and 5 give one entry A with amount 15.
                        dto.TopUpDetail = orderPays1.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail()
                        {
                            code = p.Key,
                            name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                            amount = p.Sum(o => o.PayAmount)
                        }).ToList();
                    }
                    // Orders whose MemID equals the Id of this company's card with CardID "0000"
                    // are counted as sanke; every other MemID counts as a member.
                    var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
                    if (topUpAll.Any(p => p.MemID == sanke.Id))
                    {
                        dto.SankeRechargeNum = topUpAll.Where(p => p.MemID == sanke.Id && p.RevokeState == (int)RevokeEnum.Normal).Count();//散客
                    }
                    if (topUpAll.Any(p => p.MemID != sanke.Id))
                    {
                        dto.MemberRechargeNum = topUpAll.Where(p => p.MemID != sanke.Id && p.RevokeState == (int)RevokeEnum.Normal).GroupBy(p => p.MemID).Select(p => p.Key).Count();//会员
                    }
                    // Sanke orders count once per order, member orders once per distinct MemID;
                    // e.g. 3 sanke orders plus M1 twice and M2 once give 3 + 2 = 5.
                    dto.RechargeTotalNum = dto.SankeRechargeNum + dto.MemberRechargeNum;
                }
            }
            return dto;
        }
        /// <summary>
        /// 按时间段获取已核销的团购券明细
        /// </summary>
        /// <param name="_ST">开始时间戳</param>
        /// <param name="_ET">结束时间戳</param>
        /// <param name="shopId">门店ID</param>
        /// <param name="userId">员工ID</param>
        private List<GroupBuyVouchersDetail> GetGroupBuyVouchersByDate(long _ST, long _ET, string shopId, string userId)
        {
            //团购消费
            var sql = new StringBuilder();
            sql.AppendFormat("select * from tbl_group_buy_vouchers_detail where check_status=0 and compId='{0}' and create_time>={1} and create_time<={2}", _WorkContext.CompID, _ST, _ET);
            // The shop filter applies only when no staff ID is given, since a staff ID alone
            // narrows to that creator; for a shop with staff, rows match by creator among that
            // shop's staff IDs, and shop_id is used only when the shop has none.
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                var uids = new MasterService(_WorkContext).GetAll(true).Where(p => p.ShopID == shopId).Select(p => p.Id).ToArray();
                if (uids.Count() > 0)
                {
                    var uid = string.Empty;
                    foreach (var item in uids)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            // Each non-empty ID is escaped and quoted, building text like 'a','b',
                            // whose trailing comma is cut below.
                            uid += ("'" + MySqlHelper.EscapeString(item) + "',");
                        }
                    }
                    uid = uid.Substring(0, uid.Length - 1);
                    sql.AppendFormat(" and create_uid in ({0})", uid);
                }
                else
                {
                    sql.AppendFormat(" and shop_id='{0}'", MySqlHelper.EscapeString(shopId));
                }
            }
            if (!string.IsNullOrEmpty(userId))
            {
                sql.AppendFormat(" and create_uid='{0}'", MySqlHelper.EscapeString(userId));
            }
            // The finished SQL string is run as is and each row is mapped to
            // GroupBuyVouchersDetail.
            return _GarvetraDapperHelper.Instance.Get<GroupBuyVouchersDetail>(sql.ToString());
        }
        #endregion
    }
}

/*
 * Reads recharge-count orders for the work context's company in four ways: a filtered, paged list
 * built as raw SQL for Dapper; one order's detail with a discount, bonus and coupon summary plus
 * its paid payments; a receipt reprint; and a per-member paged history. The paged list builds a
 * WHERE string, nests it as an Id subquery, and passes the joined outer query and an ORDER BY
 * fragment to GetPaged, which also fills total. The member history loads all of the member's
 * non-revoked orders and then pages them in memory.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Weixin.Application;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {
        #region 获取充次记录数据

        /// <summary>
        /// 获取充次记录数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="dto"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<MemRechargeCountOutputDto> GetRechargeCountOrderByPaged(int page, int rows, out int total, MemRechargeCountFilterDto dto, string sort = "CreateTime", bool isAsc = false)
        {
            // total stays 0 and the empty list is returned unchanged when the card search below
            // matches nothing.
            total = 0;
            List<MemRechargeCountOutputDto> result = new List<MemRechargeCountOutputDto>();
            // Holds the conditions on tbl_recharge_count_log columns. It always starts with the
            // company and revoke-state filter, and every later filter is joined with AND.
            StringBuilder where = new StringBuilder();
            where.AppendFormat("CompID = {0} AND RevokeState = {1}", _WorkContext.CompID, dto.RevokeState);
            //判断是否总店
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                where.Append(" AND ");
                where.AppendFormat("ShopID = '{0}'", _WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                where.Append(" AND ");
                where.AppendFormat("ShopID = '{0}'", EscapeSqlValue(dto.ShopID.Trim()));
            }
            // Filters by the operator who created the record.
            if (!string.IsNullOrWhiteSpace(dto.UserID))
            {
                where.Append(" AND ");
                where.AppendFormat("CreateUid = '{0}'", EscapeSqlValue(dto.UserID.Trim()));
            }
            // A date left at its default value adds no bound, so either end of the range can be
            // open.
            if (dto.BTime != default)
            {
                where.Append(" AND ");
                where.AppendFormat("CreateTime>={0}", dto.BTime);
            }
            if (dto.ETime != default)
            {
                where.Append(" AND ");
                where.AppendFormat("CreateTime<= {0}", dto.ETime);
            }
            // The money bounds are nullable and apply independently. Setting only
            // TotalMoney_Start=100 keeps records with TotalMoney of 100 or more.
            if (dto.TotalMoney_Start != null)
            {
                where.Append(" AND ");
                where.AppendFormat("TotalMoney >= {0}", dto.TotalMoney_Start.Value);
            }
            if (dto.TotalMoney_End != null)
            {
                where.Append(" AND ");
                where.AppendFormat("TotalMoney <= {0}", dto.TotalMoney_End.Value);
            }
            // Matches the remark as a substring after trimming.
            if (!string.IsNullOrWhiteSpace(dto.Remark))
            {
                where.Append(" AND ");
                where.AppendFormat("Remark like '%{0}%'", EscapeSqlValue(dto.Remark.Trim()));
            }
            // dto.CardID is a free search term that may be a card number, a mobile number or part
            // of a card name.
            if (!string.IsNullOrEmpty(dto.CardID))
            {
                // Collects one condition per kind of field that actually matches some card in the
                // company. Kinds with no match are left out of the subquery.
                List<string> conditions = new List<string>();
                // Exact match on card number.
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == dto.CardID))
                {
                    conditions.Add(string.Format("CardID='{0}'", EscapeSqlValue(dto.CardID)));
                }
                // Exact match on mobile number.
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == dto.CardID))
                {
                    conditions.Add(string.Format("Mobile='{0}'", EscapeSqlValue(dto.CardID)));
                }
                // Substring match on card name.
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardName.Contains(dto.CardID)))
                {
                    conditions.Add(string.Format("CardName like '%{0}%'", EscapeSqlValue(dto.CardID)));
                }
                // No matching kind means no card fits the term, so the method returns the empty
                // list before any SQL runs.
                if (conditions.Count > 0)
                {
                    where.AppendFormat(" AND MemID in (SELECT Id FROM tbl_member_card WHERE CompID = {0} AND ", _WorkContext.CompID);
                    // One condition closes the subquery directly. Several are wrapped in
                    // parentheses so the OR stays inside the CompID AND. For example, "138"
                    // matching a mobile and a name yields "(Mobile='138' OR CardName like
                    // '%138%'))".
                    if (conditions.Count == 1)
                    {
                        where.Append(conditions[0] + ")");
                    }
                    else
                    {
                        where.AppendFormat("({0}))", conditions.ListToString(" OR "));
                    }
                }
                else
                {
                    //如果条件都没有，说明查不到数据
                    return result;
                }
            }
            // Exact match on the trimmed bill code.
            if (!string.IsNullOrWhiteSpace(dto.BillCode))
            {
                where.Append(" AND ");
                where.AppendFormat("BillCode = '{0}'", EscapeSqlValue(dto.BillCode.Trim()));
            }
            // FlowNo is compared with PayContent inside the subquery on tbl_recharge_count_log, so
            // it tests the log table's own column and not the joined payment's.
            if (!string.IsNullOrEmpty(dto.FlowNo))
            {
                where.Append(" AND ");
                where.AppendFormat("PayContent = '{0}'", EscapeSqlValue(dto.FlowNo));
            }
            string orderWhere = "";
            if (!string.IsNullOrEmpty(where.ToString()))
            {
                // The filters select record Ids in a subquery, and the outer query repeats the
                // company check on alias a.
                orderWhere = string.Format(" where a.Id IN (SELECT Id FROM tbl_recharge_count_log  where {0}) and a.CompID={1}", where.ToString(), _WorkContext.CompID);
            }
            // A sort value is replaced by CreateTime when it holds any character other than a
            // letter, a digit, '_' or '.'. For example, "CreateTime desc" is reset because of its
            // space.
            if (!string.IsNullOrEmpty(sort) && !sort.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
            {
                sort = "CreateTime";
            }
            string orderParam = "";
            if (!string.IsNullOrEmpty(sort))
            {
                // Direction defaults to DESC unless isAsc is true. The 1=1 keeps the fragment a
                // valid condition ahead of ORDER BY.
                orderParam = string.Format(" 1=1 ORDER BY {0} {1}", sort, (true == isAsc ? "ASC" : "DESC"));
            }
            // Each record gets a constant OrderType of 12 plus the card, operator and shop names.
            // PayContent comes from a joined payment row only for the listed payment codes with
            // OrderStatus 0, and is empty otherwise. The query yields one row per matching payment
            // row, and an order without one still appears once.
            var sql = string.Format(@"(SELECT a.*,12 as OrderType,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName,case p.PaymentCode when '020' then p.PayContent when '200' then p.PayContent  when '300' then p.PayContent when '010' then p.PayContent when '021' then p.PayContent else '' end PayContent FROM tbl_recharge_count_log a
                LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID
                LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID
                LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID
                Left JOIN tbl_order_payment p ON a.CompID = p.CompID AND a.Id = p.OrderId and (p.PaymentCode='020' or p.PaymentCode='010' or p.PaymentCode='021' or p.PaymentCode='200'or p.PaymentCode='300') and p.OrderStatus=0 {0}) o", orderWhere);
            // The column list is a single "*" entry. GetPaged runs the wrapped query with the
            // ORDER BY fragment and reports the row count through total.
            return _GarvetraDapperHelper.Instance.GetPaged<MemRechargeCountOutputDto>(page, rows, sql, orderParam, out total, "*".Split(','));
        }

        /// <summary>
        /// 获取充次详情
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public MemRechargeCountOrderDetailOutputDto GetRechargeCountOrderByDetail(string orderId)
        {
            // An empty DTO is returned, not null, when the order or its detail lines are missing.
            MemRechargeCountOrderDetailOutputDto result = new MemRechargeCountOrderDetailOutputDto();
            // Loads the order header with its card, level, shop, creator and revoker names,
            // filtered by id and company.
            var orderInfo = _GarvetraDapperHelper.Instance.Single<MemRechargeCountOutputDto>(@"SELECT a.*,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName,e.UserName AS RevokeUserName,f.LevelName FROM tbl_recharge_count_log a
                LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID
                LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID
                LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID
                LEFT JOIN tbl_user e ON a.RevokeUid = e.Id
				LEFT JOIN tbl_member_level f ON b.LevelID = f.Id where a.Id = @id AND a.CompID = @compId"
                , new { id = orderId, compId = _WorkContext.CompID });
            // Detail lines are matched by order id only.
            var orderDetailInfo = _GarvetraDapperHelper.Instance.Get<MemRechargeCountDetailOutputDto>(@"SELECT * FROM tbl_recharge_count_detail WHERE OrderID = @id", new { id = orderId });
            // Both the header and at least one detail line must exist before anything is filled
            // in.
            if (orderInfo != null && orderDetailInfo.Any())
            {
                // Overrides the stored type so the caller sees this as a 会员销次 order.
                orderInfo.OrderType = (int)OrderTypeEnum.会员销次;
                result.Order = orderInfo;
                // For example, a TotalMoney of 100 and a DiscountMoney of 85 give a RebateMoney of
                // 15.
                result.Order.RebateMoney = orderInfo.TotalMoney - orderInfo.DiscountMoney;
                result.Details = orderDetailInfo;
                List<OrderActivityDto> actInfo = new List<OrderActivityDto>();

                // One summary entry under the name 优惠信息. Its message is built from comma-separated
                // parts in the order discount, bonus balance, bonus points, then coupons.
                OrderActivityDto dto = new OrderActivityDto();
                StringBuilder sb = new StringBuilder();
                dto.ActTypeName = "优惠信息";
                // Sums the four discount kinds. Coupon 5 plus zero-rounding 0.5 gives "优惠5.50元"
                // through the f2 format.
                var disAmount = orderInfo.CouponAmount + orderInfo.ZeroAmount + orderInfo.SingleAmount + orderInfo.ActivityAmount;
                if (disAmount > 0)
                {
                   
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("优惠{0}元", disAmount.ToString("f2"));
                }
                // Bonus balance given with this bill is the sum of ChangeMoney over 赠送红利 money
                // logs sharing the order's BillCode.
                if (_MoneyLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.ChangeType == (int)MemMoneyLogChangeTypeEnum.赠送红利))
                {
                    
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("赠送余额{0}元", _MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.ChangeType == (int)MemMoneyLogChangeTypeEnum.赠送红利).Sum(p => p.ChangeMoney).RemoveZeroNum());
                }
                // Bonus points are summed in the same way from 赠送积分 point logs.
                if (_PointLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.PointType == (int)MemPointLogChangeTypeEnum.赠送积分))
                {
                   
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("赠送积分{0}分", _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.PointType == (int)MemPointLogChangeTypeEnum.赠送积分).Sum(p => p.ChangePoint).RemoveZeroNum());
                }
                //获取活动相关信息
                var activityLogInfo = _ActivityLogRepository.Get(p => p.BillCode == orderInfo.BillCode && p.CompID == _WorkContext.CompID);
                if (activityLogInfo.Any())
                {
                    // Each activity applied to this bill is checked for whether it hands out
                    // coupons.
                    foreach (var actlog in activityLogInfo)
                    {
                        var actInfo1 = _ActivityRepository.Single(p => p.Id == actlog.ActId && p.CompID == _WorkContext.CompID);
                        // Activities that are not found, or whose IsGiveConpon is not 1, add
                        // nothing.
                        if (actInfo1 != null && actInfo1.IsGiveConpon == 1)
                        {
                            // Counts the untransferred coupons this activity use sent, grouped by
                            // coupon type. Three sends of one coupon add "Title3张".
                            var couponGroup = _ConponSendLogRepository.Get(p => p.CompID == actInfo1.CompID && p.ActivityUseId == actlog.Id && p.IsTransferred == 0)
                                .GroupBy(g => g.ConponID);
                            foreach (var coupon in couponGroup)
                            {
                                var couponInfo = new ConponService(_WorkContext).GetByID(coupon.Key);
                                if (couponInfo != null)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append(",");
                                    }
                                    sb.AppendFormat("{0}{1}张", couponInfo.Title, coupon.Count());
                                }
                            }
                        }
                    }
                }
                dto.ActMsg = sb.ToString();
                // The summary entry is added only when some part was written, so ActInfo can be an
                // empty list.
                if (dto.ActMsg.Length > 0)
                {
                    actInfo.Add(dto);
                }
                result.ActInfo = actInfo;
                //关联支付
                var paymentInfo = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderInfo.Id
                    && p.OrderType == (int)OrderTypeEnum.会员销次 && p.OrderStatus == (int)OrderStatusEnum.已支付);
                if (paymentInfo != null && paymentInfo.Count > 0)
                {
                    var paylist = paymentInfo.Select(p => new OrderPaymentOutputDto
                    {
                        PaymentName = base.GetPayType(p.PaymentCode),
                        PayAmount = p.PayAmount
                    }).ToList();
                    result.Payments = paylist;
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// 充次订单补打小票
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson RechargeCountOrderRePrint(string orderId)
        {
            // The order must belong to the current company. A miss returns status 0 with code
            // 300006.
            var rechargeCountOrderInfo = _RechargeCountOrderRepository.Single(p => p.Id == orderId && p.CompID == _WorkContext.CompID);
            if (rechargeCountOrderInfo == null)
            {
                return new ToResultJson(0, "300006");
            }
            // Success returns status 1 with the ticket text built from the stored order.
            return new ToResultJson(1, "000000") { data = CreateRechargeCountTicketMsg(rechargeCountOrderInfo, true) };
        }

        /// <summary>
        /// 获取会员充次流水 分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MemRechargeCountOrderDto> GetMemRechargeCountOrderPage(int page, int rows, string memId,
            out int total)
        {
            total = 0;
            // A blank member id returns an empty list with total 0.
            if (string.IsNullOrWhiteSpace(memId))
            {
                return new List<MemRechargeCountOrderDto>();
            }
            // Loads every non-revoked order of the member. Paging happens afterwards in memory.
            List<RechargeCountOrder> listRechargeCount = _RechargeCountOrderRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.RevokeState == (int)RevokeStateEnum.未作废);
            if (listRechargeCount == null || listRechargeCount.Count == 0)
            {
                return new List<MemRechargeCountOrderDto>();
            }
            // total counts all of the member's non-revoked orders, not just the returned page.
            total = listRechargeCount.Count();
            // Newest first. For example, page 2 with rows 10 skips 10 and takes 10. A page below 1
            // gives a negative skip, which LINQ treats as zero.
            List<MemRechargeCountOrderDto> rechargeCountOrderList =
                listRechargeCount.OrderByDescending(p => p.CreateTime).Skip(((page - 1) * rows)).Take(rows).Select(p => new MemRechargeCountOrderDto
                {
                    Id = p.Id,
                    BillCode = p.BillCode,
                    TotalNum = p.TotalNum,
                    TotalMoney = p.TotalMoney,
                    DiscountMoney = p.DiscountMoney,
                    Remark = p.Remark,
                    CreateTime = p.CreateTime,
                    ActivityAmount = p.ActivityAmount,
                    CouponAmount = p.CouponAmount,
                    ZeroAmount = p.ZeroAmount,
                    SingleAmount = p.SingleAmount,
                    ShopID = p.ShopID,
                    Payments = new List<OrderPaymentOutputDto>()
                }).ToList();
            if (rechargeCountOrderList != null && rechargeCountOrderList.Count > 0)
            {
                // One ShopInfoService is shared across all items for shop-name lookups.
                ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                // Payment ids come from all of the member's orders, so one query fetches payments
                // for the whole set before page items pick out their own.
                var payIds = listRechargeCount.Select(p => p.Id).ToArray();
                var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && payIds.Contains(p.OrderID) && p.OrderStatus == (int)OrderStatusEnum.已支付);
                foreach (MemRechargeCountOrderDto item in rechargeCountOrderList)
                {
                    // Falls back to an empty name when the shop is not found.
                    item.ShopName = shopInfoService.GetByID(item.ShopID)?.ShopName ?? "";
                    // Keeps only 会员销次 payments of this order from the preloaded paid set. Items
                    // without any keep their empty Payments list.
                    var payList = payments.Where(p => p.OrderID == item.Id && p.OrderType == (int)OrderTypeEnum.会员销次).ToList();
                    if (payList != null && payList.Count > 0)
                    {
                        List<OrderPaymentOutputDto> payInfos =
                         payList.Select(p => new OrderPaymentOutputDto
                         {
                             PaymentName = GetPayType(p.PaymentCode),
                             PayAmount = p.PayAmount
                         }).ToList();
                        item.Payments = payInfos;
                    }
                }
            }
            return rechargeCountOrderList;
        }
    }
}

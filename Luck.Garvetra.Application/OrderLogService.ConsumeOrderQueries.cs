/*
 * Reads a company's sales orders three ways: a filtered, sorted page with its total count, one
 * order with its member, lines, payments, activities and coupons, and the order's reprint ticket.
 * The paged list builds one parameterized SQL text holding both the page query and a COUNT query
 * over the same FROM and WHERE. The other two methods load the order through the repositories.
 * Every lookup is scoped to the work context's company.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 消费订单列表: the company's settled sales orders (not the resting ones), newest first (or
        /// by the field asked), filtered by the filter's fields: bill code, card number or mobile,
        /// remark, revoked or not, amount paid between, time between, shop, operator, member,
        /// payment flow number, goods code, water bill code, call number and order type. records
        /// gets the count of the whole filter.
        /// </summary>
        public List<ConsumeOrderPageOutputDto> GetConsumeOrderByPaged(int page, int rows, ConsumeOrderFilterDto filter, ref int records, string sort)
        {
            // The WHERE clause starts with the company and IsResting=1. Each filter below appends
            // an AND clause and adds its own parameter, so user values never enter the SQL text.
            var where = new StringBuilder(" WHERE a.CompID=@CompID AND a.IsResting=1");
            var args = new DynamicParameters();
            args.Add("CompID", _WorkContext.CompID);
            // A null filter becomes an empty one, so every check below sees default values and
            // adds no clause.
            filter = filter ?? new ConsumeOrderFilterDto();
            if (!string.IsNullOrWhiteSpace(filter.BillCode)) { where.Append(" AND a.BillCode LIKE @BillCode"); args.Add("BillCode", "%" + filter.BillCode.Trim() + "%"); }
            // One value is matched exactly against the card number, the mobile or the card name,
            // and any one of them is enough.
            if (!string.IsNullOrWhiteSpace(filter.CardCode)) { where.Append(" AND (b.CardID=@CardCode OR b.Mobile=@CardCode OR b.CardName=@CardCode)"); args.Add("CardCode", filter.CardCode.Trim()); }
            if (!string.IsNullOrWhiteSpace(filter.Remark)) { where.Append(" AND a.Remark LIKE @Remark"); args.Add("Remark", "%" + filter.Remark.Trim() + "%"); }
            // RevokeState 1 filters on stored 1 and 2 filters on stored 0. Any other value, such
            // as 0, leaves revocation unfiltered.
            if (filter.RevokeState == 1 || filter.RevokeState == 2) { where.Append(" AND a.RevokeState=@RevokeState"); args.Add("RevokeState", filter.RevokeState == 1 ? 1 : 0); }
            // Both amount bounds test DiscountMoney and include the bound.
            if (filter.PayMinQuota.HasValue) { where.Append(" AND a.DiscountMoney>=@PayMin"); args.Add("PayMin", filter.PayMinQuota.Value); }
            if (filter.PayMaxQuota.HasValue) { where.Append(" AND a.DiscountMoney<=@PayMax"); args.Add("PayMax", filter.PayMaxQuota.Value); }
            // Times are long values, and 0 or less means no bound on that side.
            if (filter.OptMinTime > 0) { where.Append(" AND a.CreateTime>=@OptMin"); args.Add("OptMin", filter.OptMinTime); }
            if (filter.OptMaxTime > 0) { where.Append(" AND a.CreateTime<=@OptMax"); args.Add("OptMax", filter.OptMaxTime); }
            if (!string.IsNullOrWhiteSpace(filter.ShopID)) { where.Append(" AND a.ShopID=@ShopID"); args.Add("ShopID", filter.ShopID); }
            if (!string.IsNullOrWhiteSpace(filter.UserID)) { where.Append(" AND a.CreateUid=@UserID"); args.Add("UserID", filter.UserID); }
            if (!string.IsNullOrWhiteSpace(filter.MemID)) { where.Append(" AND a.MemID=@MemID"); args.Add("MemID", filter.MemID); }
            // EXISTS keeps one row per order even when several payments match, so neither the page
            // nor the count is multiplied the way a join would.
            if (!string.IsNullOrWhiteSpace(filter.FlowNo)) { where.Append(" AND EXISTS(SELECT 1 FROM tbl_order_payment p WHERE p.CompID=a.CompID AND p.OrderID=a.Id AND p.PayContent=@FlowNo)"); args.Add("FlowNo", filter.FlowNo.Trim()); }
            // The same input is matched as an exact goods code or as part of a goods name.
            if (!string.IsNullOrWhiteSpace(filter.GoodsCode)) { where.Append(" AND EXISTS(SELECT 1 FROM tbl_order_detail d WHERE d.CompID=a.CompID AND d.OrderID=a.Id AND (d.GoodsCode=@GoodsCode OR d.GoodsName LIKE @GoodsName))"); args.Add("GoodsCode", filter.GoodsCode.Trim()); args.Add("GoodsName", "%" + filter.GoodsCode.Trim() + "%"); }
            if (!string.IsNullOrWhiteSpace(filter.WaterBillCode)) { where.Append(" AND a.WaterBillCode=@WaterBillCode"); args.Add("WaterBillCode", filter.WaterBillCode.Trim()); }
            if (!string.IsNullOrWhiteSpace(filter.CallNo)) { where.Append(" AND a.HandCode=@CallNo"); args.Add("CallNo", filter.CallNo.Trim()); }
            if (filter.OrderType > 0) { where.Append(" AND a.OrderType=@OrderType"); args.Add("OrderType", filter.OrderType); }
            var sortable = new[] { "CreateTime", "TotalMoney", "DiscountMoney", "BillCode" };
            // The sort name is pasted into the SQL, so only these four columns pass. Anything
            // else, null included, falls back to CreateTime, and the order is always descending.
            var orderBy = sortable.Contains(sort) ? sort : "CreateTime";
            // Page 3 with 20 rows skips 40 rows. Page 0 or a negative page is treated as page 1.
            args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            args.Add("Rows", rows);
            // Both statements share this FROM and WHERE, so the count always matches the filter of
            // the page.
            string from = @" FROM tbl_order_log a
                LEFT JOIN tbl_member_card b ON a.MemID=b.Id AND a.CompID=b.CompID
                LEFT JOIN tbl_member_daughtercard e ON a.DaughterID=e.Id AND a.CompID=e.CompID
                LEFT JOIN tbl_user c ON a.CreateUid=c.Id AND a.CompID=c.CompID
                LEFT JOIN tbl_shop s ON a.ShopID=s.Id AND a.CompID=s.CompID" + where;
            // RebateMoney is TotalMoney minus DiscountMoney. ActualPayAmount is DiscountMoney
            // minus the activity, coupon, zero and single amounts. For example, 100, 90, 5, 3, 0.5
            // and 0 give a rebate of 10 and a payment of 81.5.
            string sql = @"SELECT a.Id,a.Id OrderID,a.BillCode,a.OrderType,a.MemID,a.TotalMoney,a.DiscountMoney,a.TotalPoint,a.Remark,a.CreateTime,a.OpenStaffID,a.RoomID,a.OpenType,a.WaterBillCode,
                a.ActivityAmount,a.CouponAmount,a.ZeroAmount,a.SingleAmount,a.TotalMoney-a.DiscountMoney RebateMoney,
                a.DiscountMoney-a.ActivityAmount-a.CouponAmount-a.ZeroAmount-a.SingleAmount ActualPayAmount,a.HandCode CallNo,
                b.CardID,b.CardName,b.Mobile,b.Avatar,b.PlateNumber,a.PlateNumber OPlateNumber,c.UserName,s.ShopName,
                a.DaughterID,e.DauCardID,e.DauCardName,e.DauMobile,CASE WHEN IFNULL(a.DaughterID,'')='' THEN 0 ELSE 1 END IsDaughterCard"
                + from + " ORDER BY a." + orderBy + " DESC LIMIT @Skip,@Rows; SELECT COUNT(1)" + from + ";";
            int total;
            // GetPaged runs both statements and fills total from the second one.
            var list = _GarvetraDapperHelper.Instance.GetPaged<ConsumeOrderPageOutputDto>(sql, out total, args);
            records = total;
            return list;
        }

        /// <summary>
        /// 获取订单: one sales order of the company with its member, lines, payments (each under
        /// its payment type's name), the activities and coupons it used.
        /// </summary>
        public ToResultJson GetConsumeOrder(string orderId)
        {
            // Because the lookup is scoped to the company, another company's order id is reported
            // as not found.
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (model == null)
            {
                return new ToResultJson(0, "300006");
            }
            var order = new ConsumeOrderOutputDto();
            // InjectFrom copies the properties whose names match. The fields named differently on
            // the order are set by hand below.
            order.InjectFrom(model);
            order.OrderID = model.Id;
            order.CallNo = model.HandCode;
            // TotalDiscount is the rebate plus all the deductions, so TotalDiscount plus
            // ActualPayAmount always equals TotalMoney. With the numbers above, 18.5 plus 81.5
            // gives 100.
            order.TotalDiscount = model.TotalMoney - model.DiscountMoney + model.ActivityAmount + model.CouponAmount + model.ZeroAmount + model.SingleAmount;
            order.ActualPayAmount = model.DiscountMoney - model.ActivityAmount - model.CouponAmount - model.ZeroAmount - model.SingleAmount;
            order.RebateMoney = model.TotalMoney - model.DiscountMoney;
            var memId = model.MemID;
            // When no member card is found, for example for a walk-in order, the member fields
            // keep their defaults.
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            if (member != null)
            {
                order.CardID = member.CardID;
                order.CardName = member.CardName;
                order.Mobile = member.Mobile;
                order.Avatar = member.Avatar;
                order.LevelID = member.LevelID;
            }
            // OrderDetailID carries the line's own Id, which InjectFrom doesn't copy under that
            // name.
            var details = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).Select(p =>
            {
                var line = new ConsumeOrderDetailOutputDto();
                line.InjectFrom(p);
                line.OrderDetailID = p.Id;
                return line;
            }).ToList();
            var activities = _ActivityLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId)
                .Select(p => new OrderUseActivityDto { ActId = p.ActId, ActivityAmount = p.ReduceAmount }).ToList();
            var conpons = _ConponUseLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId)
                .Select(p => new OrderUseConponDto { ConponSendId = p.ConponSendID, CouponAmount = p.ConponQuota }).ToList();
            // The data object is returned with five members. The payments come from
            // GetConsumeOrderPayments at this point.
            return new ToResultJson(1, "000000", "", new
            {
                order,
                details,
                payments = GetConsumeOrderPayments(orderId),
                activities,
                conpons
            });
        }

        /// <summary>
        /// 消费订单重打: the ticket of a sales order of the company.
        /// </summary>
        public ToResultJson ConsumeOrderRePrint(string orderId)
        {
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (model == null)
            {
                return new ToResultJson(0, "300006");
            }
            // The second argument is true whenever the order's IsResting is anything other than 1.
            return new ToResultJson(1, "000000", "", CreateTicketMsg(model, model.IsResting != 1));
        }
    }
}

/*
 * Serves the company's resting (挂单) orders: a paged SQL list and a per-member list of those still
 * standing, loading one to settle, cancelling one, and pricing a timed goods. Every query is
 * scoped to `_WorkContext.CompID`. A standing resting order is one whose `IsResting` is not 1 and
 * whose `RevokeState` is 0. `GetRestingOrderByMemID` uses that same test, while
 * `GetRestingConsumeOrder` and `CancelRestingOrder` turn away revoked orders and orders with
 * `IsResting` 1 before they act.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 挂单列表: the company's resting orders still standing (not revoked), newest first,
        /// filtered by a key (bill code, hand code, card number, name or mobile), shop, time between,
        /// goods code and order type; total gets the count of the whole filter.
        /// </summary>
        public List<RestingOrderOutputBaseDto> GetRestingOrderByPaged(int page, int rows, string filterKey, ref int total, string shopId, long bTime, long eTime, string goodsCode, string orderType)
        {
            // A resting order stays in this list only while `IsResting` is not 1 and it is not
            // revoked. Settling it or cancelling it removes it from the list.
            var where = new StringBuilder(" WHERE a.CompID=@CompID AND a.IsResting<>1 AND a.RevokeState=0");
            var args = new DynamicParameters();
            args.Add("CompID", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(filterKey))
            {
                where.Append(" AND (a.BillCode LIKE @Key OR a.HandCode=@Exact OR b.CardID=@Exact OR b.Mobile=@Exact OR b.CardName LIKE @Key)");
                args.Add("Key", "%" + filterKey.Trim() + "%");
                args.Add("Exact", filterKey.Trim());
            }
            if (!string.IsNullOrWhiteSpace(shopId)) { where.Append(" AND a.ShopID=@ShopID"); args.Add("ShopID", shopId); }
            if (bTime > 0) { where.Append(" AND a.CreateTime>=@BTime"); args.Add("BTime", bTime); }
            if (eTime > 0) { where.Append(" AND a.CreateTime<=@ETime"); args.Add("ETime", eTime); }
            // `EXISTS` lets an order with several lines of that goods code appear only once in the
            // page and the count.
            if (!string.IsNullOrWhiteSpace(goodsCode)) { where.Append(" AND EXISTS(SELECT 1 FROM tbl_order_detail d WHERE d.CompID=a.CompID AND d.OrderID=a.Id AND d.GoodsCode=@GoodsCode)"); args.Add("GoodsCode", goodsCode.Trim()); }
            int type;
            // A blank or non-numeric type, or a type of 0 or less, applies no type filter.
            if (int.TryParse(orderType, out type) && type > 0) { where.Append(" AND a.OrderType=@OrderType"); args.Add("OrderType", type); }
            // Page 0 and page 1 both skip nothing. For example, page 3 with 20 rows skips 40.
            args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            args.Add("Rows", rows);
            // The page query and the count query share the same joins and `WHERE`, so the total
            // counts the whole filter rather than the page. The joins are `LEFT`, so an order
            // without a member, daughter card or shop is still listed.
            string from = @" FROM tbl_order_log a
                LEFT JOIN tbl_member_card b ON a.MemID=b.Id AND a.CompID=b.CompID
                LEFT JOIN tbl_member_daughtercard e ON a.DaughterID=e.Id AND a.CompID=e.CompID
                LEFT JOIN tbl_shop s ON a.ShopID=s.Id AND a.CompID=s.CompID" + where;
            // Two statements go out in one call: the page, ordered newest first and cut by `LIMIT
            // @Skip,@Rows`, then `COUNT(1)` over the same filter.
            string sql = @"SELECT a.Id,a.Id OrderID,a.BillCode,a.OrderType,a.MemID,a.TotalMoney,a.DiscountMoney,a.TotalPoint,a.Remark,a.CreateTime,a.OpenStaffID,a.RoomID,a.OpenType,
                a.WaterBillCode,a.HandCode,a.HandCode CallNo,b.CardID,b.CardName,b.Mobile,b.Avatar,b.PlateNumber,s.ShopName,a.DaughterID,e.DauCardID,e.DauCardName"
                + from + " ORDER BY a.CreateTime DESC LIMIT @Skip,@Rows; SELECT COUNT(1)" + from + ";";
            int count;
            // The count comes back through `count` and is copied to the caller's `total`.
            var list = _GarvetraDapperHelper.Instance.GetPaged<RestingOrderOutputBaseDto>(sql, out count, args);
            total = count;
            return list;
        }

        /// <summary>
        /// 获取挂单: a resting order with its member, lines and payments, to be settled.
        /// </summary>
        public ToResultJson GetRestingConsumeOrder(string orderId)
        {
            // The lookup uses the order id within the company, whatever the order's state. The
            // checks below decide whether it may be read.
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            // A revoked order answers as not found (300006), the same as a missing one.
            if (model == null || model.RevokeState == 1)
            {
                return new ToResultJson(0, "300006");
            }
            // An order with `IsResting` 1 is not resting, so it is refused with 300051 instead of
            // being loaded.
            if (model.IsResting == 1)
            {
                return new ToResultJson(0, "300051");
            }
            return GetConsumeOrder(orderId);
        }

        /// <summary>
        /// A member's resting orders still standing (a daughter card's own, when asked for one),
        /// newest first.
        /// </summary>
        public ToResultJson GetRestingOrderByMemID(string memId, int isDaughterCard)
        {
            // With `isDaughterCard` 1 the id is matched against the order's daughter card.
            // Otherwise it is matched against the member, which also includes that member's
            // daughter-card orders.
            var orders = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsResting != 1 && p.RevokeState == 0
                && (isDaughterCard == 1 ? p.DaughterID == memId : p.MemID == memId))
                .OrderByDescending(p => p.CreateTime)
                .Select(p => new RestingOrderOutputBaseDto
                {
                    Id = p.Id,
                    OrderID = p.Id,
                    BillCode = p.BillCode,
                    OrderType = p.OrderType,
                    MemID = p.MemID,
                    TotalMoney = p.TotalMoney,
                    DiscountMoney = p.DiscountMoney,
                    TotalPoint = p.TotalPoint,
                    Remark = p.Remark,
                    CreateTime = p.CreateTime,
                    RoomID = p.RoomID,
                    HandCode = p.HandCode,
                    DaughterID = p.DaughterID
                }).ToList();
            return new ToResultJson(1, "000000", "", orders);
        }

        /// <summary>
        /// 取消挂单: a resting order is cancelled (revoked, status 5) once the deposits paid on it
        /// that the caller names are given back.
        /// </summary>
        public ToResultJson CancelRestingOrder(string id, List<RegressionDepositDto> deposits)
        {
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (model == null || model.RevokeState == 1)
            {
                return new ToResultJson(0, "300006");
            }
            if (model.IsResting == 1)
            {
                return new ToResultJson(0, "300051");
            }
            // The named deposits go back first. If that refund fails, its answer is returned and
            // the order is left untouched.
            if (deposits != null && deposits.Any())
            {
                var back = new AdvanceChargeService(_WorkContext).RegressionDeposit(deposits, 0, 1);
                if (back.status != 1)
                {
                    return back;
                }
            }
            // Cancelling only revokes and marks the order cancelled. Its lines and other records
            // are not reversed here.
            model.RevokeState = 1;
            model.RevokeTime = System.DateTime.Now.ToLongValue();
            model.RevokeUid = _WorkContext.UID;
            model.Status = OrderLog.StatusEnum.已取消;
            _OrderLogRepository.Update(model);
            // The log entry is written whether or not the commit succeeded, and it carries the
            // commit's outcome as its status.
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Revoke, I18n.T("取消挂单"), "", (byte)status);
            return status == 1 ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 计时商品计价: the charge of a timed goods from ST to ET by its time rule (the shop's own
        /// rule when the shop prices its goods itself, else the rule of the goods' shop).
        /// </summary>
        public TimeGoodsMoneyDto CalcTimeGoods(CalcTimeGoodsDto inputDto)
        {
            var goodsId = inputDto.GoodsID;
            var goods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId);
            var rules = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsId);
            GoodsTimeRule rule = null;
            // The current shop's own rule is used only when the company's module list has the
            // per-shop goods setting and the goods has `SellingPriceType` 1.
            if (goods != null && _WorkContext.SoftModuleJson != null && _WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goods.SellingPriceType == 1)
            {
                rule = rules.FirstOrDefault(p => p.ShopID == _WorkContext.ShopID);
            }
            if (rule == null)
            {
                // The fallback is the rule of the goods' own shop, then any rule of the goods. If
                // the goods is missing, the first rule is used. If the goods has no rules, `rule`
                // stays null.
                rule = rules.FirstOrDefault(p => goods != null && p.ShopID == goods.ShopID) ?? rules.FirstOrDefault();
            }
            // The rule, which may be null, goes to the shared timing calculation with start `ST`
            // and end `ET`.
            return CalculateTimeGoodsTimingAmount(0, inputDto.ST, inputDto.ET, rule);
        }
    }
}

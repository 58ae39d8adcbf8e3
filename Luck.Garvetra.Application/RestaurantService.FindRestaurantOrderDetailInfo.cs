/*
 * Builds the detail view for one restaurant ordering record of the current company. It loads the
 * record and the consumption order it points to, and returns a not-found result if either is
 * missing or the record is marked deleted. It then fills a RestaurantOrderDetailOutDto. Line items
 * from every ordering record on the same consumption order are split into three lists: this
 * record's lines, the other records' lines (only when OrderFlag > 0), and lines with a refunded
 * quantity. While the order is unsettled, the header total is summed from the lines. Once it is
 * settled, amounts come from the consumption order, and payment methods plus promotion summaries
 * are added. Repository queries here filter by _WorkContext.CompID.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 餐厅手机端逻辑层
    /// </summary>
    public partial class RestaurantService : ServiceBase
    {
        /// <summary>
        /// 获取餐厅点菜订单消费详情
        /// </summary>
        public ToResultJson FindRestaurantOrderDetailInfo(string orderId) {
#region 验证信息
            //验证订单信息
            RestaurantOrderLog rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            // A record with the Delete status is reported exactly like a missing one, with the
            // same code and message.
            if (rorder == null || rorder.Status == (int)DBEnums.OrderStatus.Delete) {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            //验证消费订单信息
            OrderLog xorder;
            // The ordering record reaches its consumption order through OrderId. From here on,
            // timing rows, detail lines, flavor rows and sibling ordering records are all keyed by
            // xorder.Id rather than by the ordering record's own Id.
            xorder = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == rorder.OrderId);
            if (xorder == null) {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }

            //会员信息
            MemCard member = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == rorder.MemID);
            // The level stays null when the record has no member. Otherwise it is the first entry
            // of MemberLevelService.GetAll(true) whose Id equals the card's LevelID, and it may
            // still be null if none matches.
            MemberLevel level = null;
            if (member != null)
            {
                level = new MemberLevelService(_WorkContext).GetAll(true).FirstOrDefault(p => p.Id == member.LevelID);
            }

            //商户信息
            var shop = new ShopInfoService(_WorkContext).GetInfoById(rorder.ShopID);

#endregion
            // Every list is created empty, so a section with no rows comes back as an empty list,
            // not null. Payments and ActInfo are only replaced when the consumption order is
            // settled.
            var res = new RestaurantOrderDetailOutDto();

            res.OrderDetailList = new List<RestaurantOrderDetailInfoDto>();
            res.OtherOrderDetailList = new List<RestaurantOrderDetailInfoDto>();
            res.ReturnOrderDetailList = new List<RestaurantOrderDetailInfoDto>();
            res.ActInfo = new List<OrderActivityDto>();
            res.Payments = new List<OrderPayOutputDto>();
            // Captured once, so every unsettled timed line in this response is measured up to the
            // same instant.
            DateTime now = DateTime.Now;
            // IsPay mirrors the consumption order's IsResting flag. TotalMoney starts at 0: the
            // loops below add to it while the order is unsettled, and the settled branch
            // overwrites it.
            res.OrderInfo = new RestaurantOrderInfoOutDto
            {
                RestaurantOrderID = rorder.Id,
                OrderFlag = rorder.OrderFlag,
                RestaurantStatus = rorder.RestaurantStatus,
                Status = rorder.Status,
                CreateTime = rorder.CreateTime,
                BillCode = rorder.BillCode,
                DeskNo = rorder.DeskNo,
                CallNo = rorder.CallNo,
                Remark = rorder.Remark,
                RevokeState = xorder.RevokeState,
                IsPay = xorder.IsResting == (int)YesOrNo.Yes ? (int)YesOrNo.Yes : (int)YesOrNo.No,
                IsMainOrder = (int)YesOrNo.Yes,
                TotalMoney = 0
            };

            // For a Multi order, only the record whose Id equals UnionOrderId stays the main
            // order. For example, a record with Id B and UnionOrderId A gets IsMainOrder = No.
            if (rorder.OrderFlag == (int)DBEnums.OrderFlag.Multi && rorder.Id != rorder.UnionOrderId) {
                res.OrderInfo.IsMainOrder = (int)YesOrNo.No;
            }

            // Card fields are left unset when the record has no member, as are the level and shop
            // names below when those lookups return null.
            if (member != null)
            {
                res.OrderInfo.CardID = member.CardID;
                res.OrderInfo.CardName = member.CardName;
                res.OrderInfo.Avatar = member.Avatar;
                res.OrderInfo.Mobile = member.Mobile;
            }

            if (level != null) {
                res.OrderInfo.LevelName = level.LevelName;
            }

            if (shop != null)
            {
                res.OrderInfo.ShopName = shop.ShopName;
            }

            //取消原因
            if (xorder.RevokeState == (int)YesOrNo.Yes) {
                // The revoke time is converted to long through its string form.
                res.OrderInfo.RevokeTime = long.Parse(xorder.RevokeTime.ToString());
                res.OrderInfo.RevokeRemark = xorder.RevokeRemark;

                // The revoking user's name comes from the first account whose Id equals RevokeUid.
                // If none matches, RevokeUserName is left unset.
                var raccount = new MasterService(_WorkContext).GetAll(true).FirstOrDefault(p => p.Id == xorder.RevokeUid);
                if (raccount != null) {
                    res.OrderInfo.RevokeUserName = raccount.UserName;
                }
            }

            //是否有小时消费的计时状态，有找出所有的计时项目
            List<OrderGoodsTimeDetail> timeDetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
            //获取点菜订单
            List<RestaurantOrderDetail> olst = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);

            //商品信息
            List<string> ptGoodsIds = olst.Where(p => p.GoodsType == (int)DBEnums.GoodsMode.Material).Select(p => p.GoodsID).ToList();
            // Goods rows are loaded only for ids taken from lines of Material mode, so the later
            // per-line goods lookups are answered from this set alone.
            List<GoodsInfo> ptgoods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && ptGoodsIds.Contains(p.Id));
            //规格信息
            List<string> specsIds = olst.Where(p=>!string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToList();
            // Spec rows are fetched for every line that has a non-blank SpecsID, whatever its
            // goods mode.
            List<GoodsSpecs> gsspecs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id));
            //做法信息
            List<OrderDetailGoodsFlavor> odetailflavor = _OrderDetailGoodsFlavorRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);

            //获取餐厅点单菜单记录
            List<RestaurantOrderLog> allDCorders = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderId == xorder.Id);
            // These ids limit the detail query on the next line to lines that belong to ordering
            // records of this consumption order. The current-record, other-record and refund lists
            // are all cut from that one result.
            List<string> alldcorderIds = allDCorders.Select(p=>p.Id).ToList();
            //获取已点订单菜单
            List<RestaurantOrderDetail> allylorderdetails = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id && alldcorderIds.Contains(p.RestaurantOrderId));

            //获取当前点单菜单
            var currentOrderDetails = allylorderdetails.Where(p => p.RestaurantOrderId == rorder.Id);
            //当前订单点菜信息
            if (currentOrderDetails != null) {
                // Walks the lines of this ordering record only. The sequence comes from Where, so
                // the null check above it always passes.
                foreach (var item in currentOrderDetails)
                {
                    // Price and total start from the stored line values. Timed lines of a settled
                    // order replace them below.
                    var detail = new RestaurantOrderDetailInfoDto();
                    detail.RDetailID = item.Id;
                    detail.GoodsID = item.GoodsID;
                    detail.GoodsImg = item.GoodsImg;
                    detail.GoodsType = item.GoodsType;
                    detail.GoodsCode = item.GoodsCode;
                    detail.GoodsName = item.GoodsName;
                    detail.DiscountPrice = item.Price;
                    detail.TotalMoney = item.TotalMoney;
                    detail.SpecsName = "";
                    // Timed lines get a start time, an end time and a duration text instead of
                    // spec or flavor text. They are never added to the header total.
                    if (detail.GoodsType == (int)DBEnums.GoodsMode.Time)
                    {
                        // The timing row is matched by comparing the string form of its Id with
                        // the line's OrderDetailID.
                        var otimedetail = timeDetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                        if (otimedetail != null)
                        {
                            // Number is the remaining quantity plus the refunded quantity, and
                            // RefundableQty is the remaining quantity. For example, Quanity 2 and
                            // RefundedQty 1 give Number 3 and RefundableQty 2.
                            detail.Number = item.Quanity + item.RefundedQty;
                            detail.RefundableQty = item.Quanity;
                            detail.StartTime = otimedetail.StartTime;
                            // When settled, the end time and both money fields come from the
                            // timing row's stored values. When unsettled, the clock runs to now
                            // and the line's own Price and TotalMoney are kept.
                            if (xorder.IsResting == (int)YesOrNo.Yes)
                            {
                                detail.EndTime = otimedetail.EndTime;
                                detail.DiscountPrice = otimedetail.DiscountMoney;
                                detail.TotalMoney = otimedetail.DiscountMoney;
                            }
                            else
                            {
                                // now is converted by ToLongValue so that StartTime and EndTime
                                // share one numeric form for the NumberToDate parsing below.
                                detail.EndTime = now.ToLongValue();
                            }
                            // Both numeric times are formatted by NumberToDate into the given date
                            // pattern and parsed back, so their difference can be taken as a
                            // TimeSpan.
                            DateTime dstart = DateTime.Parse(detail.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                            DateTime dend = DateTime.Parse(detail.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                            // The int cast drops partial minutes, so 89.7 elapsed minutes count as
                            // 89.
                            decimal ctotalMinute = (decimal)(int)(dend.Subtract(dstart).TotalMinutes);
                            string strChargingDuration = "";
                            // Below 60 minutes only minutes are shown. Otherwise whole hours are
                            // followed by leftover minutes, and the minutes part is dropped when
                            // it is zero: 125 gives "2小时5分钟", and 120 gives "2小时".
                            if (ctotalMinute < 60)
                            {
                                strChargingDuration = ctotalMinute.ToString() + "分钟";
                            }
                            else
                            {
                                decimal chourNum = Math.Floor(ctotalMinute / 60);
                                decimal cminuteNum = Math.Floor(ctotalMinute % 60);
                                strChargingDuration = chourNum.ToString() + "小时" + (cminuteNum > 0 ? cminuteNum.ToString() + "分钟" : "");
                            }

                            detail.ChargingDuration = strChargingDuration;
                        }
                        else {
                            // With no matching timing row, the stored duration text is shown and
                            // the line counts as one unit that cannot be refunded.
                            detail.ChargingDuration = item.ChargingDuration;
                            detail.Number = 1;
                            detail.RefundableQty = 0;
                        }
                    }
                    else
                    {
                        // Non-timed lines use the same quantity rule as timed lines: remaining
                        // plus refunded for Number, remaining for RefundableQty.
                        detail.Number = item.Quanity + item.RefundedQty;
                        detail.RefundableQty = item.Quanity;

                        // SpecsName starts from the goods' own SpecsName. A multi-spec good with a
                        // SpecsID replaces it with the spec detail text when the spec row is
                        // found. Any other found good uses flavor text from the first flavor row
                        // whose OrderDetailID matches the line. When nothing matches, the earlier
                        // value stays.
                        var cgoods = ptgoods.FirstOrDefault(g => g.Id == item.GoodsID);
                        if (cgoods != null)
                        {
                            if (!string.IsNullOrWhiteSpace(cgoods.SpecsName))
                            {
                                detail.SpecsName = cgoods.SpecsName;
                            }
                            if (cgoods.SpecsType == (int)DBEnums.GoodsSpecMode.ManySpecifi && !string.IsNullOrWhiteSpace(item.SpecsID))
                            {
                                var spec = gsspecs.FirstOrDefault(s => s.Id == item.SpecsID);
                                if (spec != null)
                                {
                                    detail.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                }
                            }
                            else
                            {
                                var gflavors = odetailflavor.Find(p => p.OrderDetailID == item.OrderDetailID);
                                if (gflavors != null)
                                {
                                    detail.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(gflavors.GoodsFlavorJson, true);
                                }
                            }
                        }

                        //未结账时，非称重商品金额累计至总金额
                        if (xorder.IsResting != (int)YesOrNo.Yes && item.GoodsType != (int)DBEnums.GoodsMode.Weigh)
                        {
                            // Only unsettled, non-weighed lines are added. For example, lines of
                            // 30 and 20 plus a weighed line of 50 give a running total of 50.
                            res.OrderInfo.TotalMoney += detail.TotalMoney;
                        }
                    }
                    // Timed and non-timed lines both land in the same list, keeping the order of
                    // the query result.
                    res.OrderDetailList.Add(detail);
                }
            }

            //通过联合订单查询其他的订单信息
            if (rorder.OrderFlag > 0) {
                //获取已点订单详情
                var ylos = allylorderdetails.Where(p => p.RestaurantOrderId != rorder.Id);
                // Lines from the other ordering records on the same consumption order are mapped
                // with the same rules as above, with one exception: settled timed lines here keep
                // the line's Price and TotalMoney instead of the timing row's DiscountMoney.
                if (ylos != null && ylos.Any())
                {
                    foreach (var item in ylos)
                    {
                        var detail = new RestaurantOrderDetailInfoDto();
                        detail.RDetailID = item.Id;
                        detail.GoodsID = item.GoodsID;
                        detail.GoodsImg = item.GoodsImg;
                        detail.GoodsType = item.GoodsType;
                        detail.GoodsCode = item.GoodsCode;
                        detail.GoodsName = item.GoodsName;
                        detail.DiscountPrice = item.Price;
                        detail.TotalMoney = item.TotalMoney;
                        detail.SpecsName = "";
                        if (detail.GoodsType == (int)DBEnums.GoodsMode.Time)
                        {
                            var otimedetail = timeDetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                            if (otimedetail != null)
                            {
                                detail.Number = item.Quanity + item.RefundedQty;
                                detail.RefundableQty = item.Quanity;
                                detail.StartTime = otimedetail.StartTime;
                                if (xorder.IsResting == (int)YesOrNo.Yes)
                                {
                                    // Unlike the current-record loop, only the end time is taken
                                    // from the timing row here. The money fields stay as copied
                                    // from the line.
                                    detail.EndTime = otimedetail.EndTime;
                                }
                                else
                                {
                                    detail.EndTime = now.ToLongValue();
                                }
                                DateTime dstart = DateTime.Parse(detail.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                DateTime dend = DateTime.Parse(detail.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                decimal ctotalMinute = (decimal)(int)(dend.Subtract(dstart).TotalMinutes);
                                string strChargingDuration = "";
                                if (ctotalMinute < 60)
                                {
                                    strChargingDuration = ctotalMinute.ToString() + "分钟";
                                }
                                else
                                {
                                    decimal chourNum = Math.Floor(ctotalMinute / 60);
                                    decimal cminuteNum = Math.Floor(ctotalMinute % 60);
                                    strChargingDuration = chourNum.ToString() + "小时" + (cminuteNum > 0 ? cminuteNum.ToString() + "分钟" : "");
                                }

                                detail.ChargingDuration = strChargingDuration;
                            }
                            else {
                                detail.ChargingDuration = item.ChargingDuration;
                                detail.Number = 1;
                                detail.RefundableQty = 0;
                            }
                        }
                        else
                        {
                            detail.Number = item.Quanity + item.RefundedQty;
                            detail.RefundableQty = item.Quanity;

                            var cgoods = ptgoods.FirstOrDefault(g => g.Id == item.GoodsID);
                            if (cgoods != null)
                            {
                                if (!string.IsNullOrWhiteSpace(cgoods.SpecsName))
                                {
                                    detail.SpecsName = cgoods.SpecsName;
                                }
                                if (cgoods.SpecsType == (int)DBEnums.GoodsSpecMode.ManySpecifi && !string.IsNullOrWhiteSpace(item.SpecsID))
                                {
                                    var spec = gsspecs.FirstOrDefault(s => s.Id == item.SpecsID);
                                    if (spec != null)
                                    {
                                        detail.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                    }
                                }
                                else
                                {
                                    var gflavors = odetailflavor.Find(p => p.OrderDetailID == item.OrderDetailID);
                                    if (gflavors != null)
                                    {
                                        detail.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(gflavors.GoodsFlavorJson, true);
                                    }
                                }
                            }

                            //未结账时，非称重商品金额累计至总金额
                            if (xorder.IsResting != (int)YesOrNo.Yes && item.GoodsType != (int)DBEnums.GoodsMode.Weigh)
                            {
                                // This adds to the same header total, so an unsettled total covers
                                // every ordering record of the consumption order when OrderFlag >
                                // 0.
                                res.OrderInfo.TotalMoney += detail.TotalMoney;
                            }
                        }
                        // These lines are kept apart from OrderDetailList so the current record's
                        // own lines can be told from its siblings'.
                        res.OtherOrderDetailList.Add(detail);
                    }
                }
            }

            //退菜信息
            var reyorder = allylorderdetails.Where(p=>p.RefundedQty > 0);
            // Refund lines are drawn from all ordering records regardless of OrderFlag. A line
            // with a refund therefore also appears in one of the two lists above.
            if (reyorder != null && reyorder.Any())
            {
                foreach (var item in reyorder)
                {
                    var detail = new RestaurantOrderDetailInfoDto();
                    detail.RDetailID = item.Id;
                    detail.GoodsID = item.GoodsID;
                    detail.GoodsImg = item.GoodsImg;
                    detail.GoodsType = item.GoodsType;
                    detail.GoodsCode = item.GoodsCode;
                    detail.GoodsName = item.GoodsName;
                    detail.SpecsName = "";
                    if (detail.GoodsType == (int)DBEnums.GoodsMode.Time)
                    {
                        // A refunded timed line is shown as zero remaining and one refundable
                        // unit, with both price and total set to the line's TotalMoney.
                        detail.ChargingDuration = item.ChargingDuration;
                        detail.Number = 0;
                        detail.RefundableQty = 1;
                        detail.DiscountPrice = item.TotalMoney;
                        detail.TotalMoney = item.TotalMoney;
                    }
                    else
                    {
                        detail.DiscountPrice = item.Price;
                        detail.TotalMoney = item.TotalMoney;
                        // Here RefundableQty carries the refunded quantity, not the remaining one.
                        // Quanity 2 and RefundedQty 1 give Number 3 and RefundableQty 1.
                        detail.Number = item.Quanity + item.RefundedQty;
                        detail.RefundableQty = item.RefundedQty;

                        var cgoods = ptgoods.FirstOrDefault(g => g.Id == item.GoodsID);
                        if (cgoods != null)
                        {
                            if (!string.IsNullOrWhiteSpace(cgoods.SpecsName))
                            {
                                detail.SpecsName = cgoods.SpecsName;
                            }
                            if (cgoods.SpecsType == (int)DBEnums.GoodsSpecMode.ManySpecifi && !string.IsNullOrWhiteSpace(item.SpecsID))
                            {
                                var spec = gsspecs.FirstOrDefault(s => s.Id == item.SpecsID);
                                if (spec != null)
                                {
                                    detail.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                }
                            }
                            else
                            {
                                var gflavors = odetailflavor.Find(p => p.OrderDetailID == item.OrderDetailID);
                                if (gflavors != null)
                                {
                                    detail.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(gflavors.GoodsFlavorJson, true);
                                }
                            }
                        }
                    }
                    // Refund lines never change the header total.
                    res.ReturnOrderDetailList.Add(detail);
                }
            }

            // An unsettled order reports the accumulated line total as DiscountMoney. For a
            // settled order, the same value is also assigned again inside the branch below.
            res.OrderInfo.DiscountMoney = xorder.IsResting == (int)YesOrNo.Yes ? xorder.DiscountMoney : res.OrderInfo.TotalMoney;
            //订单结算时优惠信息
            if (xorder.IsResting == (int)YesOrNo.Yes)
            {
                //获取支付方式信息
                res.Payments = new OrderLogService(_WorkContext).GetConsumeOrderPayments(xorder.Id);

                // A settled order's header amounts are copied from the consumption order,
                // replacing the total accumulated from the lines.
                res.OrderInfo.CouponAmount = xorder.CouponAmount;
                res.OrderInfo.ZeroAmount = xorder.ZeroAmount;
                res.OrderInfo.SingleAmount = xorder.SingleAmount;
                res.OrderInfo.ActivityAmount = xorder.ActivityAmount;
                res.OrderInfo.DiscountMoney = xorder.DiscountMoney;
                res.OrderInfo.TotalMoney = xorder.TotalMoney;
                // TotalDiscount adds the four copied amounts and the output's RebateMoney.
                res.OrderInfo.TotalDiscount = res.OrderInfo.CouponAmount + res.OrderInfo.ZeroAmount+res.OrderInfo.SingleAmount + res.OrderInfo.ActivityAmount + res.OrderInfo.RebateMoney;
                var lsact= new List<OrderActivityDto>();
                //折扣优惠
                var cact = new OrderActivityDto();
                cact.ActTypeName = "优惠信息";
                System.Text.StringBuilder ssb = new System.Text.StringBuilder();
                // The summary entry is added only when the four discount amounts sum above zero.
                // Each nonzero part is appended inside the parentheses without a separator. For
                // example, activity 5 and coupon 3 give "优惠￥8.00(活动优惠￥5.00电子券优惠￥3.00)".
                decimal disMoney = xorder.CouponAmount + xorder.ZeroAmount+xorder.SingleAmount + xorder.ActivityAmount;
                if (disMoney > 0)
                {
                    if (ssb.Length > 0)
                    {
                        ssb.Append(",");
                    }
                    ssb.AppendFormat("优惠￥{0}", disMoney.ToString("f2"));

                    ssb.Append("(");
                    if (xorder.ActivityAmount > 0)
                    {
                        ssb.AppendFormat("活动优惠￥{0}", xorder.ActivityAmount.ToString("f2"));
                    }

                    //优惠劵
                    if (xorder.CouponAmount > 0)
                    {
                        ssb.AppendFormat("电子券优惠￥{0}", xorder.CouponAmount.ToString("f2"));
                    }
                    //抹零优惠
                    if (xorder.ZeroAmount > 0)
                    {
                        ssb.AppendFormat("抹零优惠￥{0}", xorder.ZeroAmount.ToString("f2"));
                    }
                    //整单优惠
                    if (xorder.SingleAmount > 0)
                    {
                        ssb.AppendFormat("整单优惠￥{0}", xorder.SingleAmount.ToString("f2"));
                    }
                    ssb.Append(")");
                    cact.ActMsg = ssb.ToString();
                    lsact.Add(cact);
                }
                //活动信息
                cact = new OrderActivityDto();
                // A fresh builder collects the activity entry, with a comma before every part
                // after the first.
                ssb = new System.Text.StringBuilder();
                cact.ActTypeName = "优惠活动";
                //赠送余额
                if (_MoneyLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.ChangeType == (int)DBEnums.AccBillTypeMode.Award))
                {
                    if (ssb.Length > 0)
                    {
                        ssb.Append(",");
                    }
                    // Existence is checked first. The award money logs for this bill code are then
                    // summed and formatted with RemoveZeroNum.
                    ssb.AppendFormat("赠送余额{0}元", _MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.ChangeType == (int)DBEnums.AccBillTypeMode.Award).Sum(p => p.ChangeMoney).RemoveZeroNum());
                }
                //赠送积分
                if (_PointLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.PointType == (int)DBEnums.PointBillTypeMode.Award))
                {
                    if (ssb.Length > 0)
                    {
                        ssb.Append(",");
                    }
                    // Award point logs are handled the same way, summing ChangePoint.
                    ssb.AppendFormat("赠送积分{0}分", _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.PointType == (int)DBEnums.PointBillTypeMode.Award).Sum(p => p.ChangePoint).RemoveZeroNum());
                }
                //赠送电子券
                List<ActivityLog> lslogs = _ActivityLogRepository.Get(p => p.BillCode == xorder.BillCode && p.CompID == _WorkContext.CompID);
                // Each activity log on this bill is checked against its activity. Only activities
                // flagged to give coupons are listed. Their untransferred send records are grouped
                // by coupon, and each group adds the coupon title with its count, for example
                // "TitleA2张" for two records.
                if (lslogs.Any())
                {
                    foreach (var actlog in lslogs)
                    {
                        var actInfo = _ActivityRepository.Single(p => p.Id == actlog.ActId && p.CompID == _WorkContext.CompID);
                        if (actInfo != null)
                        {
                            if (actInfo.IsGiveConpon == (int)YesOrNo.Yes)
                            {
                                var godconpons = _ConponSendLogRepository.Get(p => p.CompID == actInfo.CompID && p.ActivityUseId == actlog.Id && p.IsTransferred == (int)YesOrNo.No).GroupBy(g => g.ConponID);
                                foreach (var conpon in godconpons)
                                {
                                    // A coupon id that the service cannot find is skipped
                                    // silently.
                                    var cconpon = new ConponService(_WorkContext).GetByID(conpon.Key);
                                    if (cconpon != null)
                                    {
                                        if (ssb.Length > 0)
                                        {
                                            ssb.Append(",");
                                        }
                                        ssb.AppendFormat("{0}{1}张", cconpon.Title, conpon.Count());
                                    }
                                }
                            }
                        }
                    }

                }

                cact.ActMsg = ssb.ToString();
                // The activity entry is added only when it has text. Together with the discount
                // check above, ActInfo can be an empty list for a settled order.
                if (cact.ActMsg.Length > 0)
                {
                    lsact.Add(cact);
                }
                res.ActInfo = lsact;
            }


            // On success the filled DTO is wrapped in a result with status 1, code "000000" and an
            // empty message.
            return new ToResultJson(1, "000000", "", res);
        }
    }
}

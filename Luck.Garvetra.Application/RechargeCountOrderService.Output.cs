/*
 * Assembles read views of a recharge-count order for the current company: a detail view and a
 * ticket message looked up by bill code. The order, its lines, logs and payments are all looked up
 * by the company ID in _WorkContext together with the bill code or order ID. GetDetail fills its
 * result only when both the header and at least one detail line exist. It then adds a one-line
 * promotion summary built from discount amounts, bonus balance, bonus points and coupons sent,
 * followed by the payment breakdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Domain;
using Luck.Server.Domain;
using System.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Utility;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.Data;
using Luck.Weixin.Application;
using Luck.Common.Log4Net;
using Luck.Weixin.DTO;
using Luck.Utils.Printer;
using Luck.Garvetra.SMS;
using Newtonsoft.Json;
using Luck.Common.Redis;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Common.Pay;
using Aop.Api;
using Aop.Api.Response;
using Aop.Api.Request;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {
        /// <summary>
        /// Always returns a new DTO; when no order matches the bill code or the order has no detail
        /// lines, Order, Details, ActInfo and Payments keep their defaults.
        /// </summary>
        public MemRechargeCountOrderDetailOutputDto GetDetail(string OrderCode)
        {
            MemRechargeCountOrderDetailOutputDto memRechargeOrderDetail = new MemRechargeCountOrderDetailOutputDto();
            // The LEFT JOINs keep the order row even when its card, creator, shop, revoking user
            // or level row is missing, leaving those columns empty.
            MemRechargeCountOutputDto orderInfo = _GarvetraDapperHelper.Instance.Single<MemRechargeCountOutputDto>("SELECT a.*,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName,e.UserName AS RevokeUserName,f.LevelName FROM tbl_recharge_count_log a LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID LEFT JOIN tbl_user e ON a.RevokeUid = e.Id LEFT JOIN tbl_member_level f ON b.LevelID = f.Id where a.CompId=@CompId and a.BillCode = @OrderCode", new { CompId = _WorkContext.CompID, OrderCode = OrderCode });
            var orderDetail = _GarvetraDapperHelper.Instance.Get<MemRechargeCountDetailOutputDto>("SELECT * FROM tbl_recharge_count_detail WHERE CompId=@CompId and BillCode = @BillCode", new { CompId = _WorkContext.CompID, BillCode = OrderCode });
            if (orderInfo != null && orderDetail.Any())
            {
                memRechargeOrderDetail.Order = orderInfo;
                // The manual discount is the total minus the discounted amount, e.g. TotalMoney
                // 120 and DiscountMoney 100 give RebateMoney 20.
                memRechargeOrderDetail.Order.RebateMoney = orderInfo.TotalMoney - orderInfo.DiscountMoney;//人为优惠
                memRechargeOrderDetail.Details = orderDetail;
                #region 活动优惠、卡券优惠信息
                List<OrderActivityDto> ActInfo = new List<OrderActivityDto>();
                OrderActivityDto act = new OrderActivityDto();
                StringBuilder ActMsg = new StringBuilder();
                act.ActTypeName = "优惠信息";
                // Folds the four automatic discount kinds into one figure, e.g. 5 + 0.3 + 2 + 10
                // gives 17.3, written as 优惠17.30元 through the f2 format.
                decimal amountTotal = orderInfo.CouponAmount + orderInfo.ZeroAmount + orderInfo.SingleAmount + orderInfo.ActivityAmount;
                if (amountTotal > 0)
                {
                    if (ActMsg.Length > 0)
                    {
                        ActMsg.Append(",");
                    }
                    ActMsg.AppendFormat("优惠{0}元", amountTotal.ToString("f2"));
                }
                //余额
                if (_MoneyLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.ChangeType == (int)MoneyLogChangeTypeEnum.赠送))
                {
                    if (ActMsg.Length > 0)
                    {
                        ActMsg.Append(",");
                    }
                    // Contains only gates this fragment; the matching 赠送 money-log rows are then
                    // fetched and their ChangeMoney summed, so several bonus entries on one bill
                    // show as one total.
                    ActMsg.AppendFormat("赠送余额{0}元", _MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.ChangeType == (int)MoneyLogChangeTypeEnum.赠送, null, true).Sum(p => p.ChangeMoney).RemoveZeroNum());
                }
                //积分
                if (_PointLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.PointType == (int)PointLogTypeEnum.赠送))
                {
                    if (ActMsg.Length > 0)
                    {
                        ActMsg.Append(",");
                    }
                    // Sums ChangePoint over this bill's 赠送 point-log rows.
                    ActMsg.AppendFormat("赠送积分{0}分", _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.PointType == (int)PointLogTypeEnum.赠送, null, true).Sum(p => p.ChangePoint).RemoveZeroNum());
                }
                //卡券
                var actlogs = _ActivityLogRepository.Get(p => p.BillCode == orderInfo.BillCode && p.CompID == _WorkContext.CompID, null, true);
                if (actlogs.Any())
                {
                    foreach (var actlog in actlogs)
                    {
                        var act2 = _ActivityRepository.Single(p => p.Id == actlog.ActId && p.CompID == _WorkContext.CompID, true);
                        if (act2 != null)
                        {
                            //发送卡券
                            if (act2.IsGiveConpon == 1)
                            {
                                // Counts only send logs tied to this activity use and not yet
                                // transferred; grouping by ConponID turns three sends of one
                                // coupon into a single entry such as "title3张".
                                foreach (var group in _ConponSendLogRepository.Get(p => p.CompID == act2.CompID && p.ActivityUseId == actlog.Id && p.IsTransferred == 0, null, true).GroupBy(g => g.ConponID))
                                {
                                    // Coupons that GetByID does not return are skipped, so their
                                    // sends are left out of the summary.
                                    ConponInfo conpon = new ConponService(_WorkContext).GetByID(group.Key);
                                    if (conpon != null)
                                    {
                                        if (ActMsg.Length > 0)
                                        {
                                            ActMsg.Append(",");
                                        }
                                        ActMsg.AppendFormat("{0}{1}张", conpon.Title, group.Count());
                                    }
                                }
                            }
                        }
                    }
                }
                act.ActMsg = ActMsg.ToString();
                // The single 优惠信息 entry is added only when at least one fragment was written;
                // otherwise ActInfo is an empty list.
                if (act.ActMsg.Length > 0)
                {
                    ActInfo.Add(act);
                }
                memRechargeOrderDetail.ActInfo = ActInfo;
                #endregion
                #region 获取实付方式
                // Takes only payments with this order's Id, the recharge-count order type and
                // normal status; Payments stays unset when none match.
                var list = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderInfo.Id && p.OrderType == (int)OrderTypeEnum.充次单 && p.OrderStatus == (int)OrderStatusEnum.正常, null, true);
                if (list != null && list.Count > 0)
                {
                    var OrderPayment = list.Select(p => new OrderPaymentOutputDto
                    {
                        PaymentName = GetPayType(p.PaymentCode),
                        PayAmount = p.PayAmount
                    }).ToList();
                    memRechargeOrderDetail.Payments = OrderPayment;
                }
                #endregion
            }
            return memRechargeOrderDetail;
        }
        public object GetTicketMsgByBillCode(string billcode)
        {
            // The row found by company and bill code goes to CreateRechargeCountTicketMsg without
            // a null check, and that method's result is returned as it is.
            var rechargeCountOrder = _RechargeCountOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == billcode, false);
            return CreateRechargeCountTicketMsg(rechargeCountOrder, false);
        }
    }
}

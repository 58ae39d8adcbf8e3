/*
 * Handles two kinds of restaurant refund in this partial service. RestaurantOrderRefund takes back
 * part of one dish line: it checks the quantity and lowers the line and order totals. For a closed
 * order it then hands the refund to RestaurantReturnGoodsOrder; otherwise it returns the stock.
 * RestaurantCancelOrderRefund revokes a member's whole order after checking the order, its
 * payments and the member's card, account and level, and may refund an online payment through the
 * merchant's quick payment. Both methods stage repository changes, save them with one
 * _UnitOfWork.Commit scoped by _WorkContext's company and shop, and then log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Newtonsoft.Json.Linq;
using Luck.Common.Pay;
using Luck.Garvetra.LogStrategy;
using Luck.Garvetra.CacheStrategy;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using System.Web;
using System.IO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///  餐饮退货操作
    /// </summary>
    public partial class RestaurantOrderDetailService : BusinessService
    {

        /// <summary>
        /// 餐饮退货操作 (没有退单整张单子作废情况)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ToResultJson RestaurantOrderRefund(RestaurantOrderRefundDto param)
        {
            // This default is replaced on every path that reaches the end, either by the
            // return-goods result or by the commit outcome.
            ToResultJson resultJson = new ToResultJson();
            ///退款关联处理
            var modelitem = _IRestaurantOrderDetailRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Id == param.OrderItemId);
            // oldInfo is a second reference to the same entity, not a snapshot, so it also shows
            // the quantity changes made below when it is passed to CreateLog.
            var oldInfo = modelitem;

            #region 退菜

            // The detail is looked up by id within the current company and shop; when none is
            // found the method returns "信息不存在" before anything is staged.
            if (modelitem != null)
            {
                //判断退货数量是否大于0
                if (param.Quanity <= 0)
                {
                    // Zero and negative quantities are rejected here, so the arithmetic below only
                    // ever subtracts a positive amount.
                    return new ToResultJson(0, "000001", "退菜数量必须大于0");
                }
                //判断退货数量是不超过可退数量
                if (modelitem.Quanity - param.Quanity < 0)
                {
                    // Example: a line with Quanity 3 rejects a request for 4 (3 - 4 = -1), while a
                    // request for 3 is allowed and leaves 0.
                    return new ToResultJson(0, "000001", "退菜数量超过可退数量");
                }
            }
            else
            {
                return new ToResultJson(0, "000001", "信息不存在");
            }

            // The parent order is found through the detail's RestaurantOrderId, under the same
            // company and shop scope as the detail.
            var modelOrder = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Id == modelitem.RestaurantOrderId);
            // Example: RefundedQty 1 and Quanity 5 with a refund of 2 become RefundedQty 3 and
            // Quanity 3, so their sum stays the same.
            modelitem.RefundedQty = modelitem.RefundedQty + param.Quanity;
            modelitem.Quanity = modelitem.Quanity - param.Quanity;
            _IRestaurantOrderDetailRepository.Update(modelitem);
            ///费用更新
            modelOrder.TotalMoney = modelOrder.TotalMoney - (param.Quanity * modelitem.Price);
            modelOrder.TotalNum = modelOrder.TotalNum - param.Quanity;
            _RestaurantOrderLogRepository.Update(modelOrder);
            #endregion
            // A closed order is passed to RestaurantReturnGoodsOrder with payment code "010" and
            // the line's TotalMoney, which this method does not change. Any other status only puts
            // the goods back into stock.
            if (modelOrder.Status == (int)StatusTypeEnum.closed)
            {
                ///退款情况处理
                resultJson = this.RestaurantReturnGoodsOrder(new ReturnGoodsBillDto()
                {
                    GoodsID = modelitem.GoodsID,
                    GoodsType = modelitem.GoodsType,
                    Number = param.Quanity,
                    OrderDetailID = modelitem.Id,
                    OrderID = modelOrder.OrderId,
                    PaymentCode = "010",
                    TotalMoney = modelitem.TotalMoney
                });
                // A failed return-goods result is returned at once, so the commit below does not
                // run and the staged detail and order updates are not saved here.
                if (resultJson.status != (int)ResultTypeEnum.Success)
                {
                    return resultJson;
                }
            }
            else
            {
                ///入库库存增加处理
                string msg = string.Empty;
                if (modelitem != null)
                {
                    // Only lines with GoodsType 1 are restocked; other goods types change no stock
                    // and go straight to the commit.
                    if (modelitem.GoodsType == 1)
                    {
                        var stock = _GoodsStockRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.GoodsID == modelitem.GoodsID);
                        // A missing stock row produces an error naming the goods, and the method
                        // returns before committing the staged detail and order updates.
                        if (stock == null) { msg = string.Format("{0}在该店无库存", modelitem.GoodsName); }
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            return new ToResultJson() { code = "000001", msg = msg, status = 0 };
                        }
                        // Example: StockNum 10 with a refund of 2 gives OldQty 10, ChangeQty 2,
                        // NewQty 12. BillCode holds the restaurant order id.
                        var entity = new GoodsStockChangeLog()
                        {
                            Id = IdWorker.Current.nextId(),
                            BillCode = modelitem.RestaurantOrderId,
                            ActionType = (int)OfflineActionsType.撤单,
                            GoodsID = modelitem.GoodsID,
                            GoodsCode = modelitem.GoodsCode,
                            GoodsName = modelitem.GoodsName,
                            BatchCode = "0",
                            ShopID = _WorkContext.ShopID,
                            ChangeShopID = _WorkContext.ShopID,
                            Remark = I18n.T("点餐撤单入库"),
                            OldQty = stock.StockNum,
                            ChangeQty = param.Quanity,
                            SpecsId = "",
                            NewQty = stock.StockNum + param.Quanity
                        };
                        // The stock is set from entity.NewQty so that the stored quantity and the
                        // change log always agree.
                        stock.StockNum = entity.NewQty;
                        entity.Create(_WorkContext.User);
                        _GoodsStockChangeLogRepository.Create(entity);
                        _GoodsStockRepository.Update(stock);
                    }
                }
              }
                // A single commit saves the detail, the order and any stock changes together. On
                // the closed path, this commit runs only after RestaurantReturnGoodsOrder
                // succeeds.
                resultJson = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
                ///记录日志
                this.CreateLog(oldInfo, modelitem, ActionsType.edit, I18n.T("餐饮退菜"), I18n.T("餐饮退菜"), (byte)resultJson.status);
                // The result is 1 with "000000" when the commit succeeds and 0 with "009902" when
                // it fails; the log above records that status either way.
                return resultJson;
            }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        private ToResultJson RestaurantCancelOrderRefund(string openId, string orderId)
        {
            // An empty or null order id gets the same "300901" code as an order that cannot be
            // found.
            if (string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "300901");
            }

            // The order has to match the id, the caller's OpenID and the company, so a caller can
            // only revoke an order carrying their own OpenID.
            OrderLog model = _OrderLogRepository.Single(p => p.Id == orderId && p.OpenID == openId && p.CompID == _WorkContext.CompID);
            if (model == null)
            {
                return new ToResultJson(0, "300901");
            }

            // An order whose RevokeState is already 是 is refused with "300903".
            if (model.RevokeState == (int)RevokeStateEnum.是)
            {
                return new ToResultJson(0, "300903");
            }

            // This check finds payments through model.BillCode with OrderStatus 1, while the
            // payment list further down is loaded through model.Id with OrderStatus 0.
            if (
                _OrderPaymentRepository.Contains(
                    p => p.CompID == _WorkContext.CompID && p.OrderID == model.BillCode && p.OrderStatus == 1))
            {
                return new ToResultJson(0, "300902");
            }

            //会员信息
            MemCard member = _MemCardRepository.Single(
                p => p.Id == model.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // Only a card that is not deleted (IsDelete 0) counts; without one the result is
            // "300001".
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }

            // Card "0000" skips both this State check and the expiry check below; any other card
            // with State 1 is refused with "300031".
            if (member.CardID != "0000" && member.State == 1)
            {
                return new ToResultJson(0, "300031");
            }

            //判断会员卡是否有效
            long currDate = DateTime.Now.ToShortValue();
            // A PassDate of 0 means the card never expires; otherwise it is compared with today's
            // value from ToShortValue.
            if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < currDate)
            {
                return new ToResultJson(0, "300031");
            }

            //会员账户
            MemberAccount memberAccount = _MemberAccountRepository.Single(
                p => p.CompID == _WorkContext.CompID && p.MemID == member.Id);
            // The member's account holds the points and balance that are reversed later, so the
            // method stops here without it.
            if (memberAccount == null)
            {
                return new ToResultJson(0, "300002");
            }

            // The member level must exist before the refund continues, otherwise the result is
            // "300101".
            MemberLevel level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID);
            if (level == null)
            {
                return new ToResultJson(0, "300101");
            }

            // The remark is set only for closed orders. When it stays empty, the final log falls
            // back to "点餐退款失败".
            string remark = "";
            if (model.Status == (byte)StatusTypeEnum.closed)
            {
                remark = "点餐退款";////退款
            }

            model.RevokeRemark = remark;
            ///线上支付退款
            string[] onlinePaymentType = new string[] { "010", "020", "200", "300" };
            List<OrderPayment> orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.OrderStatus == 0).ToList();
            if (orderPaymentList.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
            {
                // Single expects exactly one online payment in the list and throws
                // InvalidOperationException if there are more.
                OrderPayment orderPayment = orderPaymentList.Single(p => onlinePaymentType.Contains(p.PaymentCode));
                ///退款直接退回到支付的账户
                CompPaymentDto item = new ShopMerchantCodeService(_WorkContext)
                    .GetRefundMerchatInfo(orderPayment.PayContent);
                // When quick payment is disabled, the method returns "300907" before anything is
                // staged or committed.
                if (item.IsEnableQuickPayment == (int)TrueOrFalse.True)
                {
                    // The amount is sent as PayAmount times 100, converted to an integer string;
                    // for example, 12.34 becomes "1234".
                    ToResultJson refundResultJson = Refund(item, orderPayment.PayContent, Convert.ToInt32(orderPayment.PayAmount * 100).ToString(), orderPayment.PaymentCode, orderPayment.CreateTime);
                    this.CreateLog(null, new { Order = model, Member = member, MemberAccount = memberAccount }, ActionsType.edit, I18n.T("拒单在线支付退款"),
                      string.Format(refundResultJson.status == (int)(ResultTypeEnum.Success) ? "订单在线支付退款成功,{0}" : "订单在线支付退款失败,{0}", refundResultJson.msg), (byte)refundResultJson.status); //记录日志
                    // When the refund fails, the status flips instead of becoming refunded:
                    // revoked becomes cancled and any other status becomes revoked. The gateway
                    // message is stored as the revoke remark.
                    if (refundResultJson.status != (int)ResultTypeEnum.Success)
                    {
                        if (model.Status == (byte)StatusTypeEnum.revoked)
                        {
                            model.Status = (byte)StatusTypeEnum.cancled;
                        }
                        else
                        {
                            model.Status = (byte)StatusTypeEnum.revoked;
                        }
                        model.RevokeRemark = refundResultJson.msg;
                        ///退款失败
                    }
                    else
                    {
                        model.Status = (int)StatusTypeEnum.refunded;
                    }
                }
                else
                {
                    return new ToResultJson(0, "300907", I18n.T("订单在线支付退款失败,企业已关闭在线支付"));
                }
            }
            else
            {
                // Without an online payment nothing needs refunding through the gateway, so the
                // order counts as refunded at once.
                model.Status = (int)StatusTypeEnum.refunded;
            }

            if (model.Status == (int)StatusTypeEnum.refunded)
            {
                // Each active payment gets an offsetting row with the negated amount and
                // OrderStatus 已撤单; for example, a payment of 50 gets a row of -50. The original
                // rows are left unchanged.
                foreach (var item in orderPaymentList)
                {
                    OrderPayment payment = new OrderPayment
                    {
                        Id = IdWorker.Current.nextId(),
                        OrderID = item.OrderID,
                        OrderStatus = (int)OrderStatusEnum.已撤单,
                        OrderType = item.OrderType,
                        PayAmount = 0 - item.PayAmount,
                        PayContent = item.PayContent,
                        PaymentCode = item.PaymentCode,
                        ShopID = item.ShopID,
                        CompID = _WorkContext.CompID
                    };
                    payment.Create(_WorkContext.User);
                    _OrderPaymentRepository.Create(payment);
                }
            }

            List<PointLog> pointLogList = new List<PointLog>();
            decimal memberOldPoint = 0;
            // Every reversal in this block runs only for refunded orders. A failed online refund
            // skips all of them but still updates and commits the order.
            if (model.Status == (int)StatusTypeEnum.refunded)
            {
                //还原库存
                if (_RestaurantOrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id))
                {
                    foreach (RestaurantOrderDetail item in _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id))
                    {
                        // Only count-based goods (SkuBulkTypeEnum.Number) are restocked. Stock is
                        // matched by the order's own company and shop, not the work context.
                        if (item.GoodsType == (int)SkuBulkTypeEnum.Number)
                        {
                            GoodsStock stock = _GoodsStockRepository.Single(
                                p => p.CompID == model.CompID && p.ShopID == model.ShopID && p.GoodsID == item.GoodsID);

                            if (stock == null)
                            {
                                // A missing stock row ends the method with "300903", naming the
                                // goods and code, before the commit.
                                return new ToResultJson(0, "300903",
                                string.Format("{0}[{1}]库存不存在", item.GoodsName, item.GoodsCode));
                            }
                            // Example: StockNum 8 with an ordered Quanity of 3 is logged as 8, 3,
                            // 11 under the order's BillCode.
                            GoodsStockChangeLog goodsStockChangeLog = new GoodsStockChangeLog
                            {
                                Id = IdWorker.Current.nextId(),
                                BillCode = model.BillCode,
                                ActionType = (int)OfflineActionsType.撤单,
                                GoodsID = item.GoodsID,
                                GoodsCode = item.GoodsCode,
                                GoodsName = item.GoodsName,
                                BatchCode = "0",
                                ShopID = model.ShopID,
                                ChangeShopID = model.ShopID,
                                Remark = I18n.T("点餐撤单入库"),
                                OldQty = stock.StockNum,
                                ChangeQty = item.Quanity,
                                NewQty = stock.StockNum + item.Quanity
                            };
                            stock.StockNum = goodsStockChangeLog.NewQty;
                            goodsStockChangeLog.Create(_WorkContext.User);

                            _GoodsStockChangeLogRepository.Create(goodsStockChangeLog);
                            _GoodsStockRepository.Update(stock);
                        }
                    }
                }

                // memberOldPoint stays 0, and pointLogList is never filled, so both point updates
                // receive false for their flag.
                memberOldPoint = 0;
                ///回扣积分数量
                decimal points = _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == model.BillCode && (p.PointType == (int)PointChangeTypeEnum.抵扣消费 || p.PointType == (int)PointChangeTypeEnum.获赠退回 || p.PointType == (int)PointChangeTypeEnum.优惠劵消费 || p.PointType == (int)PointChangeTypeEnum.点餐训赠 || p.PointType == (int)PointChangeTypeEnum.优惠卷赠送)).Sum(p => p.ChangePoint);
                // The listed point types for this bill are summed. If the total is positive and
                // larger than the account's points, the method returns "300034"; for example, 50
                // against an account holding 30.
                if (points > 0 && memberAccount.Point < points)
                {
                    return new ToResultJson(0, "300034");
                }

                UpdateMemberPoint(model, memberAccount, PointChangeTypeEnum.撤单, 0 - points, I18n.T("撤单变动积分"),
                    (pointLogList.Count > 0), memberOldPoint);

                // Every money log for the bill is summed. A positive total larger than the
                // account's Money returns "300033"; otherwise the negated total is applied.
                decimal money = _MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == model.BillCode).ToList().Sum(p => p.ChangeMoney);
                if (money > 0 && memberAccount.Money < money)
                {
                    return new ToResultJson(0, "300033");
                }

                UpdateMemberMoney(model, memberAccount, MoneyChangeTypeEnum.撤单, 0 - money, I18n.T("撤单变动余额"),
                    false, 0, false);

                    //将积分更新到卡包
                foreach (PointLog item in _PointLogRepository.Get(p => p.CompID == model.CompID && p.ShopID == model.ShopID && p.BillCode == model.BillCode && p.PointType == (int)PointChangeTypeEnum.交易返券).ToList())
                {
                    // Each 交易返券 point entry is reversed on that entry's own member, but only when
                    // both the card and the account are found; entries missing either are skipped
                    // without an error.
                    MemCard cardpackage = _MemCardRepository.Single(
                        p => p.Id == item.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                    //会员账户
                    MemberAccount acc = _MemberAccountRepository.Single(
                        p => p.CompID == _WorkContext.CompID && p.MemID == item.MemID);

                    if (cardpackage != null)
                    {
                        if (acc != null)
                        {
                            UpdateMemberPoint(model, acc, PointChangeTypeEnum.撤单, 0 - item.ChangePoint, I18n.T("撤单变动积分"),
                     (pointLogList.Count > 0), memberOldPoint);
                            ///会员升级
                            this.MemberUpgrade(cardpackage, acc, "", "", true);
                        }
                    }
                }

                ///取消提成
                foreach (StaffCommissionLog item in _StaffCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == model.BillCode).ToList())
                {
                    // Commissions are cancelled by adding rows with Money, Point, Other and
                    // Project negated; the original commission logs stay in place.
                    StaffCommissionLog log = new StaffCommissionLog
                    {
                        Id = IdWorker.Current.nextId(),
                        GoodsID = item.GoodsID,
                        Money = 0 - item.Money,
                        Point = 0 - item.Point,
                        Other = 0 - item.Other,
                        Project = 0 - item.Project,
                        OrderCode = model.BillCode,
                        ClassID = item.ClassID,
                        StaffType = item.StaffType,
                        Remark = I18n.T("点餐撤单"),
                        LevelID = item.LevelID,
                        ShopID = item.ShopID,
                        StaffID = item.StaffID
                    };
                    log.Create(_WorkContext.User);
                    _StaffCommissionLogRepository.Create(log);
                }



                ///更新会员等级
                this.MemberUpgrade(member, memberAccount, "", "", true);


                // The card and account are saved after MemberUpgrade has run on them, so the saved
                // level reflects the reversed totals.
                _MemCardRepository.Update(member);
                _MemberAccountRepository.Update(memberAccount);

                // Revoke is called with the current user only on the refunded path.
                model.Revoke(_WorkContext.User);
            }

            // The order is updated on every path that reaches here, so the flipped status and
            // gateway message from a failed refund are saved too.
            _OrderLogRepository.Update(model);

            ToResultJson toResultJson = new ToResultJson(1, "000000");
            // The commit outcome replaces the status, while the code stays "000000" until the
            // branches below set it.
            toResultJson.status = _UnitOfWork.Commit() ? (int)TrueOrFalse.True : (int)TrueOrFalse.False; ;
            //记录日志
            this.CreateLog(null, new { Order = model, Member = member, MemberAccount = memberAccount }, ActionsType.edit, I18n.T(!string.IsNullOrEmpty(remark) ? remark : "点餐退款失败"),
                LuckEnumUtil.ConvertToDesc((OrderTypeEnum)model.OrderType), (byte)toResultJson.status); //记录日志

            if (toResultJson.status == (int)TrueOrFalse.True)
            {
                // These two calls run after the commit and outside it; they happen only when the
                // save succeeded and the order ended up refunded.
                if (model.Status == (int)StatusTypeEnum.refunded)
                {
                    //更新订单当前状态
                    new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(
                                model.Id, model.BillCode, model.OrderType, model.Source);
                    UpdateCardPackagePoint(model, member, memberAccount);
                }
                else
                {
                    // The commit succeeded but the online refund failed, so the caller gets
                    // "300016" even though the status change was saved.
                    toResultJson = new ToResultJson(0, "300016");
                }
            }
            else
            {
                // A failed commit reports "009902", whatever the refund outcome was.
                toResultJson = new ToResultJson(0, "009902");
            }

            return toResultJson;
        }
    }
}

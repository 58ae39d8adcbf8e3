/*
 * Grants lucky-draw chances to a member and recalculates staff commission for a goods order. The
 * draw method stages its creates and updates and only sets a ref flag, leaving the commit to its
 * caller. The commission method loads the order, its detail lines, member and payments, turns them
 * into DTOs, clears the bill's existing commissions, recomputes them and commits once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System.Data;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 订单服务
    /// </summary>
    public partial class OrderTaskQueueService : BusinessService 
    {
        /// <summary>
        /// Adds draw chances for each game of the given draw type in the current company that is
        /// running now, is active and undeleted, and whose threshold the amount reaches. The flag
        /// is only ever set to true, never reset, so a caller can pass one flag through several
        /// calls.
        /// </summary>
        private void IsSetActivitysLuckDraws(MemCard model, byte luckDrawType, decimal money, ref bool isCommit)
        {
            long time = DateTime.Now.ToLongValue();
            // All of the member's counters are loaded once and matched to each game by game id
            // below.
            var allmmnlist = _MarketingGameMemNumRepository.Get(p => p.MemID == model.Id && p.CompID == _WorkContext.CompID);
            foreach (var item in _MarketingGameRepository.Get(p => p.LuckDrawType == luckDrawType && p.CompID == _WorkContext.CompID
            && p.StartTime <= time && p.EndTime >= time && p.LuckDrawLimit <= money && p.GameState == 1 && p.IsDelete == 0))
            {
                int qty = 1;
                if (item.IsDouble == 1)
                {
                    // Games marked as doubling grant one chance per whole threshold reached,
                    // because the int cast drops the fraction. For example, 250 against a
                    // threshold of 100 gives 2.5, which becomes 2 chances.
                    var times = money / item.LuckDrawLimit;
                    qty *= (int)times;
                }
                var mmn = allmmnlist.Where(p => p.GameID == item.Id).FirstOrDefault();
                // If the member has no counter for this game yet, one is created; otherwise the
                // new chances are added to the stored count.
                if (mmn == null)
                {
                    MarketingGameMemNum games = new MarketingGameMemNum()
                    {
                        Id = IdWorker.Current.nextId(),
                        MemID = model.Id,
                        GameID = item.Id,
                        Qty = qty,
                        CompID = _WorkContext.CompID
                    };
                    _MarketingGameMemNumRepository.Create(games);
                    isCommit = true;
                }
                else
                {
                    mmn.Qty += qty;
                    _MarketingGameMemNumRepository.Update(mmn);
                    isCommit = true;
                }
            }
        }
        /// <summary>
        /// Recomputes staff commission for one order from its stored detail and payment rows, then
        /// saves the result.
        /// </summary>
        public void GoodsConsumeCalculateStaff(string orderid)
        {
            #region 员工绩效结算
            //订单主表
            OrderLog orderInfo = _OrderLogRepository.Single(s => s.Id == orderid, true);
            //商品订单明细表
            List<OrderDetail> orderdetaillist = _OrderDetailRepository.GetAll().Where(s => s.OrderID.Equals(orderid)).ToList();

            //会员信息
            MemCard memModel = _MemCardRepository.Single(s => s.Id.Equals(orderInfo.MemID));

            var orderpaymentlist = _OrderPaymentRepository.GetAll().Where(s => s.OrderID.Equals(orderid)).ToList();

            //组装员工消费提成消费信息
            List<ConsumeOrderDetailInputDto> orderstaff = new List<ConsumeOrderDetailInputDto>();
            foreach (OrderDetail item in orderdetaillist)
            {
                // Each detail line keeps its staff commission assignments as a JSON string, which
                // is read back into DTOs here.
                var staffinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrderStaffCommissionDto>>(item.Staff);

                // Every line gets a fresh GID. The member count card id is filled from the line's
                // batch code.
                orderstaff.Add(new ConsumeOrderDetailInputDto
                {
                    BatchCode = item.BatchCode,
                    GoodsID = item.GoodsID,
                    GoodsType = item.GoodsType,
                    GoodsCode = item.GoodsCode,
                    GoodsName = item.GoodsName,
                    DiscountPrice = item.DiscountPrice,
                    Number = item.Number,
                    TotalMoney = item.TotalMoney,
                    DiscountAmount = item.DiscountAmount,
                    Staffs = staffinfo,
                    CouponAmount = item.CouponAmount,
                    SpecsId = item.SpecsId,
                    OrderDetailID = item.Id,
                    MemberCountCardID = item.BatchCode,
                    IsModify = item.IsModify,
                    GID = IdWorker.Current.nextId(),
                    IndustryObjectID = item.IndustryObjectID,
                    MinDiscount = item.MinDiscount,
                    ClsDiscount = item.ClsDiscount,
                    LevelDiscount = item.LevelDiscount,
                    Specials = item.Specials
                });
            }


            // Only the payment code, amount, content and time are passed on to the commission
            // calculation.
            var orderPayments = new List<OrderPaymentDto>();

            foreach (var item in orderpaymentlist)
            {
                orderPayments.Add(new OrderPaymentDto
                {
                    PaymentCode = item.PaymentCode,
                    PayAmount = item.PayAmount,
                    PayContent = item.PayContent,
                    CreateTime = item.CreateTime
                });
            }


            //计算员工业绩
            DeleteBillCommissions(orderInfo.BillCode);
            // Any commissions already recorded under the order's bill code are removed before this
            // recalculation runs. The second argument is passed as null.
            GoodsConsumeCalculateStaffCommission(orderInfo, null, orderstaff, orderPayments, memModel);
            // The deletion and the new commissions are saved together in a single commit.
            _UnitOfWork.Commit();

            #endregion
        }

    }
}

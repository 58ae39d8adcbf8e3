/*
 * Builds the body of each printed receipt as a list of printer tag strings: top-up, count
 * recharge, sale refund, point adjustment, member extension, withdrawal, transfer, card sale,
 * delivery-app orders, the shift handover report and the queue ticket. Each builder starts an
 * empty list and appends blocks in receipt order. Label and value lines come from
 * PrintTicketAlignText_Tag, separators and blank lines from BasicsPrintTicket_Tag, and detail or
 * payment blocks from shared helpers such as PrintPaymentContent_Tag and
 * PrintConsumeOrderDetailContent_Tag. The builders keep no state between calls; the only shared
 * change is QuickCount writing StyleType into the settings object it is given.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 静态打印库
    /// </summary>
    public partial class LuckPrinter
    {
        #region 新打印动作及内容

        #region  充值
        /// <summary>
        /// 充值动作打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_TOP_UP)]
        private static List<string> PrintTopUpTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Top-up body: charged amount, the gift amount only when it is positive, the credited
            // amount, the payment lines, then points only when positive. A zero gift or zero
            // points prints no line at all, while charged and credited amounts always print even
            // when zero.
            List<string> ticketContentTag = new List<string>();

            //充值金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "充值金额", order.TotalMoney.RemoveZero())));

            //赠送金额
            if (order.GiveMoney > 0)
            {
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "赠送金额", order.GiveMoney.RemoveZero())));
            }

            //实际到账                                  到账金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "到账金额", order.RealMoney.RemoveZero())));

            //支付方式及金额                            支付方式及金额
            ticketContentTag.AddRange(PrintPaymentContent_Tag(order.Payments, pageWidth));

            //获得积分                                  获得积分
            if (order.GivePoint > 0)
            {
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "获得积分", order.GivePoint.RemoveZero())));
            }
            // The order of AddRange calls above is the order the lines appear on paper.
            return ticketContentTag;
        }

        /// <summary>
        /// 充次动作打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_RECHARGE_COUNT)]
        private static List<string> PrintRechargeCountTicketContent_Tag(PrintOrderDto order,
            List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth,CentreDetailSetting centreSet)
        {
            // Count-recharge body: the item table first, then the count total, the shared
            // consumption block and the payment lines, so the table's header and separator frame
            // only the items.
            List<string> ticketContentTag = new List<string>();

            //充次明细    明细
            ticketContentTag.AddRange(PrintRechargeCountDetailContent_Tag(details, pageWidth,centreSet));

            //充次数量  充次数量
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "充次数量", order.TotalNum.RemoveZero())));

            //实付金额                               消费基础内容
            ticketContentTag.AddRange(PrintConsumeBaseContent_Tag(order, pageWidth));

            //支付方式及金额  支付方式及金额
            ticketContentTag.AddRange(PrintPaymentContent_Tag(order.Payments, pageWidth));

            //获得积分  获得积分
            if (order.MemID != order.CompID && order.TotalPoint > 0M)  //充次积分赠送
            {
                // Points print only when the member ID differs from the company ID and the point
                // total is above zero; an order whose member ID equals the company ID prints no
                // points line even when points are set.
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "获得积分", order.TotalPoint.RemoveZero())));
            }
            return ticketContentTag;
        }
        /// <summary>
        /// 充次明细
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintRechargeCountDetailContent_Tag(List<OrderDetailPrintOutputDto> details,
            eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
        {
            // Null or empty details return an empty list, so no header, rows or separator are
            // printed for an order without items.
            List<string> ticketContentTag = new List<string>();
            //明细列表
            if (details != null && details.Count > 0)
            {
                // The column DTO starts empty and is filled by the title builder through ref; the
                // row builder below reads those widths, so the header must be built before any
                // row.
                PrintOrderDetailColumnCharNumDto colDto1 = new PrintOrderDetailColumnCharNumDto();
                string lineTop1 = PrintConsumeOrderDetailTblTitleStr_Tag(ref colDto1, pageWidth,0, centreSet);
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(lineTop1));

                // For each item: an optional name line, the row that uses the header's column
                // layout, then a blank line.
                foreach (OrderDetailPrintOutputDto detail in details)
                {
                    //商品名称
                    if(centreSet.IsOneLineShow==1)
                    {
                        // A separate name line is printed only when IsOneLineShow is 1;
                        // GoodsNameSize above 9 is passed as the second flag, and true as the
                        // third.
                        ticketContentTag.AddRange(PrintTicketAlignText_Tag(detail.GetGoodsNameNOType(),centreSet.GoodsNameSize>9, true));
                    }           

                    //商品信息
                    ticketContentTag.AddRange(PrintConsumeOrderDetailStr_Tag(colDto1, detail, pageWidth, centreSet));
                    //打印空行 处理乱码问题
                    ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                }
                //打印分割线
                ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }
            // One separator follows the whole table, not each row.
            return ticketContentTag;
        }

        #endregion

        /// <summary>
        /// 销售售后动作打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_SALE_REFUND)]
        private static List<string> PrintConsumeRestingTicketContent_Tag(PrintOrderDto order,
            List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
        {
            // Refund body: the consumption item table, the item count, then the payable amount,
            // computed as DiscountMoney minus activity, coupon, rounding and whole-order amounts.
            // For example DiscountMoney 100 with activity 10, coupon 5, rounding 0.5 and
            // whole-order 2 prints 82.5. No payment lines are added here.
            List<string> ticketContentTag = new List<string>();
            //消费明细
            ticketContentTag.AddRange(PrintConsumeOrderDetailContent_Tag(details, pageWidth, centreSet));
            //商品总数
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "商品总数", order.TotalNum.RemoveZero())));
            //应付金额
            decimal orderMoney = order.DiscountMoney - (order.ActivityAmount + order.CouponAmount
                + order.ZeroAmount + order.SingleAmount);
            //应付金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "应付金额", orderMoney.RemoveZero())));

            return ticketContentTag;
        }

        /// <summary>
        /// Append积分调整动作打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_POINT_ADJUST)]
        private static List<string> PrintPointAdjustTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Point-adjustment body: at most one change line chosen by ChangeType, then the
            // balance after the change.
            List<string> ticketContentTag = new List<string>();
            
            // ChangeType 1 labels the amount as points added and 2 as points deducted; any other
            // value adds no change line, so only the resulting balance is printed.
            switch (order.ChangeType)
            {
                case 1:
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", 
                        "增加积分", order.ChangePoint.RemoveZero())));
                    break;
                case 2:
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", 
                        "扣除积分", order.ChangePoint.RemoveZero())));
                    break;
            }
            //变动后积分
            ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", 
                "变动后积分", order.EndPoint.RemoveZero())));
            // The resulting balance always prints, whatever ChangeType was.
            return ticketContentTag;
        }

        /// <summary>
        ///  会员延期动作打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_MEMBER_DELAY)]
        private static List<string> PrintMemberDelayTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Member-extension body: the length of the extension, the new expiry date, the payable
            // amount, and a payment line labelled by MoneyType.
            List<string> ticketContentTag = new List<string>();

            // Stays empty when the new date is not after the old one, in which case the extension
            // line prints a label with no value.
            string delayTime = string.Empty;
            long delayLong = order.DelayTime;
            long passDateLong = order.PassDate;   //过期时间

            // A positive DelayTime is read as the new expiry date in yyyyMMdd form; zero or
            // negative means a card that never expires.
            if (delayLong > 0)
            {
                DateTime passDate;
                // Both numbers must form exact yyyyMMdd dates: ParseExact throws a FormatException
                // otherwise, before TryParse runs. The result is formatted as yyyy-MM-dd and
                // parsed again to get a DateTime.
                DateTime.TryParse(DateTime
                    .ParseExact(passDateLong.ToString(), "yyyyMMdd", new CultureInfo("zh-CN", true))
                    .ToString("yyyy-MM-dd"), out passDate);
                DateTime delayDateTime;
                DateTime.TryParse(DateTime
                   .ParseExact(delayLong.ToString(), "yyyyMMdd", new CultureInfo("zh-CN", true))
                   .ToString("yyyy-MM-dd"), out delayDateTime);

                // The gap is the new date minus the old expiry date; whole dates give a whole
                // number of days, so a new date 30 days after the old one prints 30天.
                TimeSpan delaySpan = (delayDateTime.Subtract(passDate));
                if (delaySpan.TotalDays > 0)
                {
                    // TotalDays is a double, but midnight-to-midnight dates make it integral, so
                    // no fraction shows.
                    delayTime += delaySpan.TotalDays + "天";
                }
            }
            else   //非正数为永久卡
            {
                // Non-positive DelayTime prints the never-expires text as the extension length.
                delayTime = "永久有效";
            }
            //延期时间
            ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "延期时间", delayTime)));
            //到期时间：解析 yyyyMMdd 格式的日期
            string passDateStr = delayLong > 0 ? DateTime
                  .ParseExact(delayLong.ToString(), "yyyyMMdd", new CultureInfo("zh-CN", true))
                  .ToString("yyyy-MM-dd") : "永久有效";

            // The expiry line shows DelayTime (the new date) reformatted as yyyy-MM-dd, or the
            // never-expires text when DelayTime is not positive; PassDate is used only to compute
            // the gap.
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "到期时间", passDateStr)));

            //应付金额及支付方式
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "应付金额", order.Money.RemoveZero())));
            // The payment line repeats order.Money; MoneyType 0 labels it as cash, any other value
            // as paid from balance.
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", 
                order.MoneyType == 0 ? "现金支付" : "余额支付", order.Money.RemoveZero())));

            return ticketContentTag;
        }

        /// <summary>
        ///  会员提现 动作打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_MRMBER_MONEY_WITH_DRAW)]
        private static List<string> PrintMemberMoneyWithdrawalTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Withdrawal body: the withdrawn amount and the deducted amount, both always printed,
            // even when zero.
            List<string> ticketContentTag = new List<string>();
            //提现金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(
                    string.Format("{0}:{1}", "提现金额", order.WithdrawQuota.RemoveZero())));
            //扣除金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(
                    string.Format("{0}:{1}", "扣除金额", order.DeductQuota.RemoveZero())));
            return ticketContentTag;
        }

        /// <summary>
        /// 会员账户互转打印内容
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_MONEY_TRANSFER)]
        private static List<string> PrintMoneyTransferTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Transfer body: the receiving card number, then the transferred and credited amounts,
            // both taken from order.Money. These values are not passed through RemoveZero, so they
            // print in the default string form.
            List<string> ticketContentTag = new List<string>();
            //转入卡号
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(
                    string.Format("{0}:{1}", "转入卡号", order.CardID)));
            //转入金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(
                    string.Format("{0}:{1}", "转入金额", order.Money)));
            //到账金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(
                    string.Format("{0}:{1}", "到账金额", order.Money)));

            return ticketContentTag;
        }

        #region 快捷开单相关操作  

        /// <summary>
        /// 快捷开单Append快捷按钮
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintQuickCountTicketContent_Tag(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth
            , CentreDetailSetting centreSet)
        {
            // Builds the table only for items whose GoodsType is 4; every other item is ignored
            // here.
            List<string> ticketContentTag = new List<string>();
            List<OrderDetailPrintOutputDto> details4 = new List<OrderDetailPrintOutputDto>();
            // Without any type-4 item the list stays empty: no header, rows or blank lines.
            if (details.Any(p => p.GoodsType == 4))
            {
                PrintOrderDetailColumnCharNumDto colDto1 = new PrintOrderDetailColumnCharNumDto();
                // Sets StyleType to 2 on the settings object the caller passed in, so the change
                // stays after this method returns and is seen by later code that uses the same
                // object.
                centreSet.StyleType = 2;
                // Style argument 2 is given here where the count-recharge table passes 0; the ref
                // column DTO is filled before the rows use it.
                string lineTop1 = PrintConsumeOrderDetailTblTitleStr_Tag(ref colDto1, pageWidth, 2, centreSet);
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(lineTop1));
                // Filters the type-4 items once and reuses the list for the rows below.
                details4 = details.Where(p => p.GoodsType == 4).ToList();
                foreach (OrderDetailPrintOutputDto detail in details4)
                {
                    //商品名称
                    if(centreSet.IsOneLineShow == 1)
                    {
                        ticketContentTag.AddRange(PrintTicketAlignText_Tag(detail.GetGoodsNameNOType(),centreSet.GoodsNameSize > 9, true));
                    }                        
                    //商品信息
                    ticketContentTag.AddRange(PrintConsumeOrderDetailStr_Tag(colDto1, detail, pageWidth, centreSet));
                    //打印空行 处理乱码问题
                    ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                }
            }
            // Unlike the count-recharge table, no separator follows the last row.
            return ticketContentTag;
        }
        #endregion

        #region 会员相关
        /// <summary>
        /// 会员相关
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANKYOU_REPORT_SELLING_CARD)]
        private static List<string> PrintSellingCardTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Card-sale body: the card amount as paid amount, then the shared payment lines.
            List<string> ticketContentTag = new List<string>();

            //实付金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "实付金额", order.CardMoney.RemoveZero())));
            ticketContentTag.AddRange(PrintPaymentContent_Tag(order.Payments, pageWidth));
            return ticketContentTag;
        }

        #endregion

        #region 配送APP动作打印内容
        /// <summary>
        ///  独立打印动作
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_MP_GOODS_CONSUME)]
        private static List<string> PrintMpGoodsConsumeTicketContent_Tag(
            PrintOrderDto order, List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth,CentreDetailSetting centreSet)
        {
            // Delivery-app order body: the item table followed by the order totals block built by
            // PrintMpConsumeOrderContent_Tag.
            List<string> ticketContentTag = new List<string>();

            //消费明细
            ticketContentTag.AddRange(PrintConsumeOrderDetailContent_Tag(details, pageWidth, centreSet));

            // 消费小计
            ticketContentTag.AddRange(PrintMpConsumeOrderContent_Tag(order, pageWidth));
            return ticketContentTag;
        }

        /// <summary>
        /// 独立打印动作
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.MP_CONSUME_ORDER_CONTENT)]
        private static List<string> PrintMpConsumeOrderContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Totals block: goods total, postage when positive, order total, separator, discount
            // when positive, payable amount, then one line per payment.
            List<string> ticketContentTag = new List<string>();

            //商品总价                                         商品合计
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "商品合计", order.DiscountMoney.RemoveZero())));

            //运费
            if (order.Postage > 0)
            {
                // Zero or negative postage prints no line but is still added into the totals
                // below.
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "运费", order.Postage.RemoveZero())));
            }

            //订单总计
            decimal orderTotalMoney = order.DiscountMoney + order.Postage;
            // Order total = DiscountMoney + Postage; for example 100 with postage 8 prints 108.
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "订单总计", orderTotalMoney.RemoveZero())));
            //打印分割线
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            // 优惠金额
            decimal discountMoney = order.ActivityAmount + order.CouponAmount
                + order.SingleAmount + order.ZeroAmount;
            // The discount is the sum of activity, coupon, whole-order and rounding amounts and
            // prints only when positive, while the payable line always prints. Continuing the
            // example, discounts 10 + 0 + 5 + 0.5 = 15.5 give a payable of 108 − 15.5 = 92.5.
            if (discountMoney > 0)
            {
                //优惠金额
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "优惠金额", discountMoney.RemoveZero())));
            }
            //应付金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "应付金额", (order.DiscountMoney + order.Postage - discountMoney).RemoveZero())));
            #region 支付方式
            // Payments are listed directly here as name:amount lines, one per entry in
            // order.Payments, without PrintPaymentContent_Tag.
            foreach (OrderPaymentPrintOutputDto pay in order.Payments)
            {
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", pay.PaymentName, pay.PayAmount.RemoveZero())));
            }
            #endregion

            return ticketContentTag;
        }


        /// <summary>
        /// 配送APP-快速开单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [PrintAttribute(PrintAction.THANYOU_MP_QUICK_PAY)]
        private static List<string> PrintMpQuickPayTicketContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Quick-pay body: DiscountMoney printed as the payable amount, the shared payment
            // lines, then points only when TotalPoint is above zero.
            List<string> ticketContentTag = new List<string>();

            //应付金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "应付金额", order.DiscountMoney.RemoveZero())));

            //支付方式及金额
            ticketContentTag.AddRange(
                PrintPaymentContent_Tag(order.Payments, pageWidth));

            //获得积分                                  获得积分
            if (order.TotalPoint > 0)
            {
                // Zero points print no line.
                ticketContentTag.AddRange(
                      PrintTicketAlignText_Tag(string.Format("{0}:{1}", "获得积分", order.TotalPoint.RemoveZero())));
            }
            return ticketContentTag;
        }

        #endregion

        #region 独立打印动作交班报表
        /// <summary>
        /// 独立打印动作交班报表
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        [Common.Extensions.PrintAttribute(PrintAction.THANYOU_SHIFT_TURN_OVER)]
        private static List<string> PrintShiftTurnOverTicketContent_Tag(
            UserShiftTurnoverStatisticsDto ticketMsg, eTicketPageWidth pageWidth)
        {
            // Shift handover report: the shop name, operator and time range, then sections split
            // by separators for card sales and extensions, top-ups and withdrawals, count
            // recharges, consumption, refunds and total income, with an optional remark last. The
            // shop name is passed with the flags false, true, true, as the queue-ticket headings
            // are.
            List<string> ticketContentTag = new List<string>();

            // 打印门店名称
            ticketContentTag.AddRange(PrintTicketAlignText_Tag(ticketMsg.ShopName, false, true, true));

            //操作员
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "操作员", ticketMsg.MasterName)));
            //开始时间
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "开始时间", ticketMsg.StatisticalTime.ToDateTimeStrByLong())));
            //结束时间
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "结束时间", ticketMsg.TurnOverTime.ToDateTimeStrByLong())));

            //打印分割线
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));

            //新增会员
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "新增会员", ticketMsg.OpenCardNum)));
            //售卡工本费
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "售卡工本费", ticketMsg.SaleCardAmount.RemoveZero())));
            // Each detail list below is printed only when it is not null; an empty list adds
            // nothing after its total line, which is printed anyway.
            var saleCardDetailCount = ticketMsg.SaleCardDetail;
            if (saleCardDetailCount != null)
            {
                foreach (ConsumeDetail item in saleCardDetailCount)
                {
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }
            //延期总额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "延期总额", ticketMsg.MemberDelayTotalAmount.RemoveZero())));
            var memberDelayDetailCount = ticketMsg.MemberDelayDetail;
            if (memberDelayDetailCount != null)
            {
                foreach (ConsumeDetail item in memberDelayDetailCount)
                {
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            //打印分割线
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            //充值总额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "充值总额", ticketMsg.TopUpTotalAmount.RemoveZero())));
            //赠送金额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "赠送金额", ticketMsg.TopUpGiveAmount.RemoveZero())));
            var topUpDetailCount = ticketMsg.TopUpDetail;
            if (topUpDetailCount != null)
            {
                foreach (ConsumeDetail item in topUpDetailCount)
                {
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }
            //余额提现
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "余额提现", ticketMsg.WithdrawalCashTotalAmount.RemoveZero())));

            //打印分割线
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            //充次总额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "充次总额", ticketMsg.RechargeCountTotalAmount.RemoveZero())));
            var rechargeCountDetailCount = ticketMsg.RechargeCountDetail;
            if (rechargeCountDetailCount != null)
            {
                foreach (ConsumeDetail item in rechargeCountDetailCount)
                {
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            //充次优惠
            var rechargeCountPreferentialDetailCount = ticketMsg.RechargeCountPreferentialDetail;
            // When the count-recharge discount object is present, all four amounts print, zero
            // values included; it has no activity line, unlike the consumption discount block
            // below.
            if (rechargeCountPreferentialDetailCount != null)
            {
                //折扣优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "折扣优惠", rechargeCountPreferentialDetailCount.DiscountAmount.RemoveZero())));
                //整单优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "整单优惠", rechargeCountPreferentialDetailCount.SingleAmount.RemoveZero())));
                //抹零金额
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "抹零金额", rechargeCountPreferentialDetailCount.ZeroAmount.RemoveZero())));
                //优惠券优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "优惠券优惠", rechargeCountPreferentialDetailCount.CouponAmount.RemoveZero())));
            }

            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));

            //消费总额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "消费总额", ticketMsg.ConsumeTotalAmount.RemoveZero())));
            var consumeDetailCount = ticketMsg.ConsumeDetail;
            if (consumeDetailCount != null)
            {
                foreach (ConsumeDetail item in consumeDetailCount)
                {
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }
            //综合优惠
            var preferentialDetail = ticketMsg.PreferentialDetail;
            if (preferentialDetail != null)
            {
                //折扣优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "折扣优惠", preferentialDetail.DiscountAmount.RemoveZero())));
                //整单优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "整单优惠", preferentialDetail.SingleAmount.RemoveZero())));
                //抹零金额
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "抹零金额", preferentialDetail.ZeroAmount.RemoveZero())));
                //活动优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "活动优惠", preferentialDetail.ActivityAmount.RemoveZero())));
                //优惠券优惠
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "优惠券优惠", preferentialDetail.CouponAmount.RemoveZero())));
            }

            // Postage total is the only headline figure here that is left out when it is not
            // positive.
            if (ticketMsg.PostageTotalAmount > 0)
            {
                //运费总额
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "运费总额", ticketMsg.PostageTotalAmount.RemoveZero())));
            }
            //积分兑换总额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "积分兑换总额", ticketMsg.RedeemTotalPoint.RemoveZero())));

            // The separator goes after the point-redemption line, so the redemption total stays in
            // the consumption section.
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));

            //退款总额
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "退款总额", ticketMsg.ReturnGoodsTotalAmount.RemoveZero())));
            var returnGoodsDetailCount = ticketMsg.ReturnGoodsDetail;
            if (returnGoodsDetailCount != null)
            {
                foreach (ConsumeDetail item in returnGoodsDetailCount)
                {
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));

            //综合总收入
            ticketContentTag.AddRange(
                PrintTicketAlignText_Tag(string.Format("{0}:{1}", "综合总收入", ticketMsg.TotalInCome.RemoveZero())));
            // Income detail rows add 总收入 after each item name, unlike the other detail lists,
            // which print the name alone.
            var totalInComeDetailCount = ticketMsg.TotalInComeDetail;
            if (totalInComeDetailCount != null)
            {
                foreach (ConsumeDetail item in totalInComeDetailCount)
                {
                    // For example, an item named 现金 with amount 200 prints as 现金总收入:200, with the
                    // amount formatted by RemoveZero.
                    ticketContentTag.AddRange(PrintTicketAlignText_Tag(string.Format("{0}总收入:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            //备注
            if (!string.IsNullOrEmpty(ticketMsg.Remark))
            {
                // The remark line is added only when the remark is neither null nor empty.
                ticketContentTag.AddRange(
                    PrintTicketAlignText_Tag(string.Format("{0}:{1}", "备注", ticketMsg.Remark)));
            }

            return ticketContentTag;
        }

        #endregion

        #region 打印出餐单
        /// <summary>
        /// 打印出餐单
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <returns></returns>
        public static List<string> PrintChowlineContent_Tag(ChowlineOrderTicketDto ticketMsg)
        {
            // Queue ticket: each part prints only when its data is present. The order is shop
            // name, queue number, party size and tables ahead, creation time, free text, then two
            // blank lines.
            List<string> ticketContentTag = new List<string>();
            if (!string.IsNullOrWhiteSpace(ticketMsg.ShopName))
            {
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(ticketMsg.ShopName, false, true, true));
            }
            // The number line appears only when ChowlineNo is not blank; ClassName, when not
            // blank, goes in front of the number.
            if (!string.IsNullOrWhiteSpace(ticketMsg.ChowlineNo))
            {
                string title = "您的号码：{0}";
                string content = "";
                if (!string.IsNullOrWhiteSpace(ticketMsg.ClassName))
                {
                    // For example ClassName A and ChowlineNo 012 print 您的号码：A012.
                    content = content + ticketMsg.ClassName;
                }
                if (!string.IsNullOrWhiteSpace(ticketMsg.ChowlineNo))
                {
                    content = content + ticketMsg.ChowlineNo;
                }
                title = string.Format(title, content);
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(title
                    , false, true, true));
            }

            // The waiting line needs a positive PeopleCount; BeforeOrderCount is printed as given,
            // so 0 shows that no tables are ahead.
            if (ticketMsg.PeopleCount > 0)
            {
                string title = "人数：{0}，您前面还有{1}桌在等待";
                title = string.Format(title, ticketMsg.PeopleCount, ticketMsg.BeforeOrderCount);
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(title
                    , false, true, true));
            }
            if (!string.IsNullOrWhiteSpace(ticketMsg.CreateTime))
            {
                // CreateTime is printed as the string supplied, without date parsing.
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(ticketMsg.CreateTime
                    , false, true, true));
            }

            if (!string.IsNullOrWhiteSpace(ticketMsg.TicketContent))
            {
                // TicketContent is the only part passed with false as the last flag; the headings
                // above pass true.
                ticketContentTag.AddRange(PrintTicketAlignText_Tag(ticketMsg.TicketContent
                    , false, true, false));
            }

            #region 打印空行 处理乱码问题
            // Two blank lines close the ticket, each from its own BasicsPrintTicket_Tag call; the
            // region title says they are there to deal with garbled output.
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            #endregion
            #region 打印空行 处理乱码问题
            ticketContentTag.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            #endregion
            // The list holds only tags; this method does not send anything to a printer.
            return ticketContentTag;
        }
        #endregion
        #endregion
    }
}

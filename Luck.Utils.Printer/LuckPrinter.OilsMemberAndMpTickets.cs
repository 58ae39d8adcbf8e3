/*
 * Builds the body text of several receipt types (venue consumption, fuel, recharge-count, retail,
 * point adjustment, membership extension, withdrawal, balance transfer, count deduction, card
 * sales, member quick-pay and goods orders, and restaurant tickets) as one string per call. Each
 * method creates its own StringBuilder, appends lines formatted for model.printer through the
 * shared SetLeftAlignText, SetLeftTextByDoubleSize and split-line helpers, and returns the text
 * for the caller to join with other receipt parts. Ticket methods hand off to detail methods in a
 * fixed order: item lines, then order totals, then payments, then points or giveaways. Nothing is
 * stored between calls, but a few methods change the settings or template objects they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Extensions;

namespace Luck.Utils.Printer
{
    public partial class LuckPrinter
    {
        /// <summary>
        /// 店内消费票等
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <param name="paidAmount"></param>
        /// <returns></returns>
        private static String PrintVenueConsumeBaseContent(PrintOrderDto order, PrinterPushData model, decimal paidAmount)
        {
            // Each amount line is added only when its value is positive, so a zero or negative
            // discount leaves no line at all rather than printing a zero.
            StringBuilder sbBinaryData = new StringBuilder();
            if (order.TotalMoney > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "消费金额", order.TotalMoney.RemoveZero())));
            }
            //是否存在优惠
            decimal totalSales = order.ActivityAmount + order.CouponAmount + order.ZeroAmount + order.SingleAmount;
            // RebateMoney is printed here but is not part of totalSales, so the remaining and
            // payable amounts below subtract only the activity, coupon, rounding and whole-order
            // discounts.
            if (order.RebateMoney > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "折扣优惠", order.RebateMoney.RemoveZero())));
            }
            if (order.SingleAmount > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "整单优惠", order.SingleAmount.RemoveZero())));
            }
            if (order.ZeroAmount > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "抹零优惠", order.ZeroAmount.RemoveZero())));
            }
            if (order.ActivityAmount > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "活动优惠", order.ActivityAmount.RemoveZero())));
            }
            if (order.CouponAmount > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "优惠券优惠", order.CouponAmount.RemoveZero())));
            }

            // Only Resting orders show the paid amount and the remaining balance; the payable line
            // further down is skipped for this type, so the two blocks never print together.
            if (order.Type == (int)eConsumeOrderType.Resting)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "已付金额", paidAmount.RemoveZero())));

                // 剩余需要付款的==应付-实际已优惠-已付
                decimal amount = order.DiscountMoney - totalSales - paidAmount;
                // Worked example: DiscountMoney 100, ActivityAmount 10, CouponAmount 5 and
                // paidAmount 50 give 100 - 15 - 50 = 35 as the remaining amount; a result of zero
                // or less prints nothing.
                if (amount > 0)
                {
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "剩余应付", amount.RemoveZero())));
                }
            }
            // The same total minus discounts, without paidAmount; with the numbers above it would
            // be 85.
            decimal realPayment = order.DiscountMoney - totalSales;
            // This compares the numeric value of the order type with Resting, so it depends on how
            // the enum is ordered: only types whose value is above Resting get this line, and
            // types below it get neither block.
            if (realPayment > 0 && order.Type > (int)eConsumeOrderType.Resting)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "应付金额", realPayment.RemoveZero())));
            }
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 加油票
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintOilsTicketContent(PrintOrderDto order
        , List<OrderDetailPrintOutputDto> details
        , List<GiveawayInfoOutputDto> giveaway
        , PrinterPushData model)
        {
            // Sections are appended in receipt order: fuel lines (ending in a split line when
            // there are any), the base consumption block, payment lines, earned points, then the
            // giveaway block.
            StringBuilder sbBinaryData = new StringBuilder();
            //加油消费明细
            sbBinaryData.Append(PrintOilsDetailContent(details, model));
            //门店加油消费基本信息
            sbBinaryData.Append(PrintConsumeBaseContent(order, model));
            //支付详情
            sbBinaryData.Append(PrintPaymentContent(order.Payments, model));

            // Points appear only when TotalPoint is positive.
            if (order.TotalPoint > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "获得积分", order.TotalPoint.RemoveZero())));
            }

            // The giveaway block starts with its own split line, so both the null check and the
            // Any check stop an empty separator when there are no gifts.
            if (giveaway != null && giveaway.Any())
            {
                //赠品
                sbBinaryData.Append(PrintSplitLine(model));
                sbBinaryData.Append(PrintOilsGiveawayDetailContent(giveaway, model));
            }
            return sbBinaryData.ToString();
        }

        private static String PrintOilsDetailContent(List<OrderDetailPrintOutputDto> details, PrinterPushData model)
        {
            // columnSpanNum is the integer part of a third of the page width; a width of 48 gives
            // 16. Gun number and product name are padded to that width with PadRightChar.
            StringBuilder sbBinaryData = new StringBuilder();
            //文字横向右对齐是每行的消费记录，标签名和值size和margin保持一致
            int columnSpanNum = (int)model.pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                foreach (OrderDetailPrintOutputDto item in details)
                {
                    // The activity text is printed before the nozzle line for its item, with the
                    // cubic-metre sign replaced by the Chinese word.
                    if (!string.IsNullOrEmpty(item.ActivityInfo))
                    {
                        sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "今日活动", item.ActivityInfo.Replace("m³", "立方米"))));
                    }

                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "油枪", item.OilGunNum.PadRightChar(columnSpanNum, ' '))));
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "油品", item.GoodsName.PadRightChar(columnSpanNum, ' '))));
                    // A null MeasureUnit becomes an empty string, so the price and quantity lines
                    // still format and just end with no unit.
                    string measureUnit = item.MeasureUnit ?? "";
                    // Cubic metres are spelled out in words, as in the activity text above.
                    if (measureUnit.Equals("m³"))
                    {
                        measureUnit = "立方米";
                    }
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "单价", (item.Price.ToString() + "元/" + measureUnit))));
                    // The discounted unit price is printed only when it differs from the list
                    // price, so an item with no discount shows one price line.
                    if (item.DiscountPrice != item.Price)
                    {
                        sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "折后单价", (item.DiscountPrice.ToString() + "元/" + measureUnit))));
                    }
                    // Quantity is followed directly by the unit; Number 20 with unit "升" prints
                    // "数量:20升", assuming RemoveZero returns "20" for that value.
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "数量", item.Number.RemoveZero() + measureUnit)));
                }
                // One split line closes the whole fuel block, not each item, and it is skipped
                // when there are no details.
                sbBinaryData.Append(PrintSplitLine(model));
            }
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 加油赠品
        /// </summary>
        /// <param name="giveaway"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintOilsGiveawayDetailContent(List<GiveawayInfoOutputDto> giveaway, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            //文字横向右对齐是每行的消费记录，标签名和值size和margin保持一致
            int columnSpanNum = (int)model.pageWidth / 3;
            if (giveaway != null && giveaway.Any())
            {
                // The heading pads the name label to two thirds of the page (32 at width 48)
                // before the quantity label; each gift quantity line below pads an empty string to
                // the same width, so the counts line up under the heading.
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}{1}", "赠品名称".PadRightChar(columnSpanNum * 2, ' '), "数量")));
                // Each gift takes two lines: the full name on its own line, so long names do not
                // push the count out of its column, then the indented count.
                foreach (GiveawayInfoOutputDto item in giveaway)
                {
                    // 商品名称
                    sbBinaryData.Append(SetLeftAlignText(model.printer, item.GoodsName));
                    // 赠品数量
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}{1}", "".ToString().PadRightChar(columnSpanNum * 2, ' '), item.GiveawayNum.RemoveZero())));
                }
            }
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 充次票
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static String PrintRechargeCountTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            //消费明细
            sbBinaryData.Append(PrintRechargeCountDetailContent(details, model, centreSet));
            // The recharge count is printed after the item table and before the base consumption
            // block.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "充次数量", order.TotalNum.RemoveZero())));
            //店内消费基本信息
            sbBinaryData.Append(PrintConsumeBaseContent(order, model));
            //支付详情
            sbBinaryData.Append(PrintPaymentContent(order.Payments, model));
            //积分
            if (order.MemID != order.CompID && order.TotalPoint > 0)
            {
                // Reached only when MemID differs from CompID and TotalPoint is positive; other
                // recharge-count tickets show no points line.
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "获得积分", order.TotalPoint.RemoveZero())));
            }
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// Prints the item table for recharge-count tickets with style 0; nothing at all, not even
        /// the split line, is printed when details is null or empty.
        /// </summary>
        private static String PrintRechargeCountDetailContent(List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet)
        {
            StringBuilder sbBinaryData = new StringBuilder();

            if (details != null && details.Count > 0)
            {
                // The title call gets this instance by ref and the same instance is then passed to
                // every row call, so the title must be printed before the rows that use it.
                PrintOrderDetailColumnCharNumDto printOrderDetailColumnCharNumModel = new PrintOrderDetailColumnCharNumDto();
                sbBinaryData.Append(PrintConsumeOrderDetailTblTitleStr(ref printOrderDetailColumnCharNumModel, 0, model, centreSet));
                //普通商品
                foreach (OrderDetailPrintOutputDto itemDetail in details)
                {
                    //商品名称一行显示
                    if (centreSet.IsOneLineShow == 1)
                    {
                        // A GoodsNameSize above 9 switches the separate name line to double size;
                        // 9 and below print at normal size.
                        if (centreSet.GoodsNameSize > 9)
                        {
                            sbBinaryData.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(itemDetail)));
                        }
                        else
                        {
                            sbBinaryData.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(itemDetail)));
                        }
                    }
                    // The row itself is always printed, whether or not the name was already shown
                    // on its own line.
                    sbBinaryData.Append(PrintConsumeOrderDetailStr(printOrderDetailColumnCharNumModel, model.pageWidth, itemDetail, model, centreSet));
                }
                sbBinaryData.Append(PrintSplitLine(model));
            }
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 零售票
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static String PrintConsumeRestingTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet)
        {
            // The retail ticket has item lines, the total count and the payable amount only; it
            // prints no payment lines and no discount breakdown.
            StringBuilder sbBinaryData = new StringBuilder();
            //消费明细
            sbBinaryData.Append(PrintConsumeOrderDetailContent(details, model, centreSet));
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "商品总数", order.TotalNum.RemoveZero())));

            //是否存在优惠
            decimal totalSales = order.ActivityAmount + order.CouponAmount + order.ZeroAmount + order.SingleAmount;
            // 剩余需要付款的==应付-实际已优惠
            decimal amount = order.DiscountMoney - totalSales;
            // Printed even when it is zero or negative, unlike the venue ticket, which hides a
            // non-positive payable; DiscountMoney 50 with a 5 coupon prints 45.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "应付金额", amount.RemoveZero())));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 积分调整
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintPointAdjustTicketContent(PrintOrderDto order, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            // ChangeType 1 prints an increase and 2 a deduction, both with ChangePoint; any other
            // value prints no change line, only the resulting balance.
            switch (order.ChangeType)
            {
                case 1:
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "增加积分", order.ChangePoint.RemoveZero())));
                    break;
                case 2:
                    sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "扣除积分", order.ChangePoint.RemoveZero())));
                    break;
            }
            // This line uses a full-width colon, unlike the two change lines above.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "变动后积分", order.EndPoint.RemoveZero())));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 会员延期
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintMemberDelayTicketContent(PrintOrderDto order, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            string delayExp = string.Empty;
            // DelayTime is the new expiry and PassDate the starting date, both held as yyyyMMdd
            // numbers; a DelayTime of zero or less means no expiry.
            long endDate = order.DelayTime;
            long nowDate = order.PassDate;
            //延期时长
            if (endDate > 0)//不是无期限
            {
                DateTime dateBefor;
                // ParseExact throws a FormatException when the number is not an eight-digit
                // yyyyMMdd value, so PassDate must be set whenever DelayTime is positive. The
                // parsed date is printed as yyyy-MM-dd and parsed back with TryParse.
                DateTime.TryParse(DateTime.ParseExact(nowDate.ToString(), "yyyyMMdd", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd"), out dateBefor);//开始时间
                DateTime dateAfter;
                DateTime.TryParse(DateTime.ParseExact(endDate.ToString(), "yyyyMMdd", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd"), out dateAfter);//结束时间
                TimeSpan dateDiff = dateAfter.Subtract(dateBefor);
                // Both dates fall at midnight, so TotalDays is a whole number; a gap of 30 days
                // gives "30天". If the end is not after the start, delayExp stays empty and the
                // line prints with nothing after the label.
                if (dateDiff.TotalDays > 0)
                {
                    delayExp = delayExp + dateDiff.TotalDays.ToString() + "天";
                }
            }
            else
            {
                // Zero or a negative DelayTime prints the permanent label, both here and in the
                // expiry line below.
                delayExp = "永久有效";
            }
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "延期时间", delayExp)));
            // The expiry date is parsed again from endDate rather than reusing dateAfter, with the
            // same yyyyMMdd precondition.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "到期时间", endDate > 0 ? DateTime.ParseExact(endDate.ToString(), "yyyyMMdd", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd") : "永久有效")));
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "应付金额", order.Money.RemoveZero())));
            // MoneyType 0 labels the payment as cash; every other value labels it as balance. The
            // amount comes from order.Money, as in the payable line.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", order.MoneyType == 0 ? "现金支付" : "余额支付", order.Money.RemoveZero())));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 会员余额提现
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintMemberMoneyWithdrawalTicketContent(PrintOrderDto order, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            // Withdrawal and deduction amounts are printed as given; no difference between them is
            // worked out here.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "提现金额", order.WithdrawQuota.RemoveZero())));
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "扣除金额", order.DeductQuota.RemoveZero())));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 余额转账
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintMoneyTransferTicketContent(PrintOrderDto order, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "转入卡号", order.CardID)));
            // Money is formatted directly by string.Format without RemoveZero, and the same value
            // fills both the transfer and credited lines.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "转入金额", order.Money)));
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "到账金额", order.Money)));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 服务次数抵扣票
        /// </summary>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static String PrintQuickCountTicketContent(List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet)
        {
            // Only time-card items are printed, under a style 2 table; when none are present the
            // result is an empty string, and no split line is added either way.
            StringBuilder sbBinaryData = new StringBuilder();
            //过滤次卡
            if (details.Any(a => a.GoodsType == (int)eGoodsType.TimeCard))
            {
                PrintOrderDetailColumnCharNumDto printOrderDetailColumnCharNumModel = new PrintOrderDetailColumnCharNumDto();
                // This sets StyleType on the CentreDetailSetting instance the caller passed in, so
                // the change is still there after the method returns and is seen by any later use
                // of that object.
                centreSet.StyleType = 2;
                sbBinaryData.Append(PrintConsumeOrderDetailTblTitleStr(ref printOrderDetailColumnCharNumModel, 2, model, centreSet));
                // The filter is applied again here, so only TimeCard rows follow the title printed
                // above.
                foreach (var item in details.Where(p => p.GoodsType == (int)eGoodsType.TimeCard).ToList())
                {
                    //商品名称一行显示
                    if (centreSet.IsOneLineShow == 1)
                    {
                        if (centreSet.GoodsNameSize > 9)
                        {
                            sbBinaryData.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(item)));
                        }
                        else
                        {
                            sbBinaryData.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(item)));
                        }
                    }
                    sbBinaryData.Append(PrintConsumeOrderDetailStr(printOrderDetailColumnCharNumModel, model.pageWidth, item, model, centreSet));
                }
            }

            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 出售次卡/出售储值票
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintSellingCardTicketContent(PrintOrderDto order, PrinterPushData model)
        {
            // The amount paid comes from CardMoney rather than the order totals, followed by the
            // payment lines.
            StringBuilder sbBinaryData = new StringBuilder();
            //会员卡
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "实付金额", order.CardMoney.RemoveZero())));
            sbBinaryData.Append(PrintPaymentContent(order.Payments, model));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 会员-快捷买单 小票模板
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private static String PrintMpQuickPayTicketContent(PrintOrderDto order, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            // DiscountMoney is shown as the payable amount without subtracting any discounts,
            // followed by payment lines and, when positive, earned points; all labels use
            // full-width colons.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "应付金额", order.DiscountMoney.RemoveZero())));
            sbBinaryData.Append(PrintPaymentContent(order.Payments, model));
            //积分
            if (order.TotalPoint > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "获得积分", order.TotalPoint.RemoveZero())));
            }
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 会员-商品消费小票
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static String PrintMpGoodsConsumeTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet)
        {
            //消费明细
            StringBuilder sbBinaryData = new StringBuilder();
            // Item lines come from the shared consumption detail printer, then the member order
            // totals, with no payment helper in between.
            sbBinaryData.Append(PrintConsumeOrderDetailContent(details, model, centreSet));
            //会员-商品消费
            sbBinaryData.Append(PrintMpConsumeOrderContent(order, model));
            return sbBinaryData.ToString();
        }

        /// <summary>
        /// 会员-商品消费订单小票模板
        /// </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintMpConsumeOrderContent(PrintOrderDto order, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();

            // Goods total is DiscountMoney; postage is printed only when positive but is always
            // added to the order total.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "商品合计", order.DiscountMoney.RemoveZero())));
            if (order.Postage > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "运费", order.Postage.RemoveZero())));
            }
            //总计
            var sumMoney = order.DiscountMoney + order.Postage;
            // Worked example: DiscountMoney 80 and Postage 10 give an order total of 90.
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "订单总计", sumMoney.RemoveZero())));
            sbBinaryData.Append(PrintSplitLine(model));
            //优惠
            var preferentialMoney = order.ActivityAmount + order.CouponAmount + order.SingleAmount + order.ZeroAmount;
            if (preferentialMoney > 0)
            {
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "优惠金额", preferentialMoney.RemoveZero())));
            }
            // Continuing the example, an ActivityAmount of 5 and a CouponAmount of 5 give a
            // discount line of 10 and a payable amount of 90 - 10 = 80; the payable line is
            // printed whatever its sign.
            var payMoney = order.DiscountMoney + order.Postage - preferentialMoney;
            sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", "应付金额", payMoney.RemoveZero())));
            //支付详情
            foreach (OrderPaymentPrintOutputDto orderPaymentPrintModel in order.Payments)
            {
                // Payments are written here directly, each as name and amount with a full-width
                // colon, rather than through PrintPaymentContent as the other tickets do.
                sbBinaryData.Append(SetLeftAlignText(model.printer, string.Format("{0}：{1}", orderPaymentPrintModel.PaymentName, orderPaymentPrintModel.PayAmount.RemoveZero())));
            }
            return sbBinaryData.ToString();
        }


        /// <summary>
        /// 餐饮消费票据  后台
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static String PrintRestaurantConsumeTicketContent(TicketMsg ticketMsg, PrinterPushData model)
        {
            StringBuilder sbBinaryData = new StringBuilder();
            // Header fields are centred and printed without titles, each followed by nothing; a
            // single split line follows the header section only when it has fields.
            if (ticketMsg.template.header != null && ticketMsg.template.header.Count > 0)
            {
                foreach (TicketField printTemplateModelField in ticketMsg.template.header)
                {
                    // This writes to the template field itself, so the centring stays on the
                    // TicketMsg after the call.
                    printTemplateModelField.align = "center";
                    if (printTemplateModelField.size > 9)
                    {
                        sbBinaryData.Append(PrintNoTitleTicketFieldByDoubleSize(model, printTemplateModelField));
                    }
                    else
                    {
                        sbBinaryData.Append(PrintNoTitleTicketField(model, printTemplateModelField));
                    }
                }
                sbBinaryData.Append(PrintSplitLine(model));
            }
            // Top fields print with their titles, double size when size is above 9, and end with
            // one split line.
            if (ticketMsg.template.top != null && ticketMsg.template.top.Count > 0)
            {
                foreach (TicketField printTemplateModelField in ticketMsg.template.top)
                {
                    if (printTemplateModelField.size > 9)
                    {
                        sbBinaryData.Append(PrintTicketFieldByDoubleSize(model, printTemplateModelField));
                    }
                    else
                    {
                        sbBinaryData.Append(PrintTicketField(model, printTemplateModelField));
                    }
                }
                sbBinaryData.Append(PrintSplitLine(model));
            }

            // The centre section is not printed field by field; it is only searched for the
            // GoodsInfo and TotalNumber entries, whose size and enable values decide how the goods
            // list and the total count are printed.
            bool isGoodsLager = false;
            bool isTotalNumLarge = false;
            bool isShowTotalNum = false;

            //商品列表 商品合计
            var firstField = ticketMsg.template.centre.FirstOrDefault(p => p.key == "GoodsInfo");
            var totalNumField = ticketMsg.template.centre.FirstOrDefault(p => p.key == "TotalNumber");
            // A missing GoodsInfo field leaves goods at normal size.
            if (firstField != null)
            {
                isGoodsLager = firstField.size > 9;
            }
            // The total count is printed only when the TotalNumber field exists and enable is 1;
            // its size above 9 chooses double size.
            if (totalNumField != null && totalNumField.enable == 1)
            {
                isTotalNumLarge = totalNumField.size > 9;
                isShowTotalNum = true;
            }

            if (ticketMsg.details != null && ticketMsg.details.Count > 0)
            {
                // Only base goods, combos, time cards and the two value-card types are listed,
                // each as name, " x" and quantity; other goods types are left out of the list.
                foreach (OrderDetailPrintOutputDto item in ticketMsg.details.Where(p => p.GoodsType == (int)eGoodsType.BaseGoods || p.GoodsType == (int)eGoodsType.Combo || p.GoodsType == (int)eGoodsType.TimeCard || p.GoodsType == (int)eGoodsType.RealValueCard || p.GoodsType == (int)eGoodsType.VirtualValueCard).ToList())
                {
                    if (isGoodsLager)
                    {
                        sbBinaryData.Append(SetLeftTextByDoubleSize(model.printer, item.GoodsName + " x" + item.Number.RemoveZero()));
                    }
                    else
                    {
                        sbBinaryData.Append(SetLeftAlignText(model.printer, item.GoodsName + " x" + item.Number.RemoveZero()));
                    }
                }
                sbBinaryData.Append(PrintSplitLine(model));
            }

            //商品合计
            if (isShowTotalNum)
            {
                if (isTotalNumLarge)
                {
                    // The total sums Number over every detail, including types not shown in the
                    // goods list above, so it can be larger than the listed quantities add up to.
                    sbBinaryData.Append(SetLeftTextByDoubleSize(model.printer, $"商品合计：{ticketMsg.details.Sum(it => it.Number).RemoveZero()}"));
                }
                else
                {
                    sbBinaryData.Append(SetLeftAlignText(model.printer, $"商品合计：{ticketMsg.details.Sum(it => it.Number).RemoveZero()}"));
                }

                sbBinaryData.Append(PrintSplitLine(model));
            }

            if (ticketMsg.template.bottom != null && ticketMsg.template.bottom.Count > 0)
            {
                foreach (TicketField printTemplateModelField in ticketMsg.template.bottom)
                {
                    //付款状态文本调整
                    if (printTemplateModelField.key == "PayState")
                    {
                        // The PayState value is replaced on the template field: IsResting equal to
                        // 1 gives "已支付" and any other value gives "未支付". The change stays on the
                        // field after the call.
                        printTemplateModelField.value = "";
                        if (ticketMsg.order.IsResting != 1)
                        {
                            printTemplateModelField.value = "未支付";
                        }
                        else
                        {
                            printTemplateModelField.value = "已支付";
                        }
                    }
                    // Bottom fields print with titles, and no split line follows this last
                    // section.
                    if (printTemplateModelField.size > 9)
                    {
                        sbBinaryData.Append(PrintTicketFieldByDoubleSize(model, printTemplateModelField));
                    }
                    else
                    {
                        sbBinaryData.Append(PrintTicketField(model, printTemplateModelField));
                    }
                }
            }

            //至少两个空行
            sbBinaryData.Append(NextLine(model.printer, 1));
            // Sunmi printers get two more line feeds on top of the single one already added for
            // every printer.
            if (model.printer == eCloudPrinter.Sunmi)
            {
                sbBinaryData.Append(NextLine(model.printer, 2));
            }

            return sbBinaryData.ToString();
        }
    }
}

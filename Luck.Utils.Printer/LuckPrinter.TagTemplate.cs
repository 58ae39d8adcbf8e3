/*
 * Turns a ticket message and its template into an ordered list of printer markup strings, each one
 * a tag or a piece of tagged text such as <T>…</T>, <C>…</C>, <BR> or <LINE>. The entry point lays
 * out the template's top block, then a body chosen by ticket type, then a divider and the
 * template's bottom block. Every piece is built as its own small list and appended in order, so
 * the position of each AddRange decides where that piece appears on paper. Text lines come from
 * two helpers that pick a tag by size and alignment, and fixed markers come from one switch over
 * tag kinds. Consumption receipts also group their order details by goods type, and each group
 * gets a header row whose column widths depend on the detail style and the paper width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Luck.Common.Extensions;

namespace Luck.Utils.Printer
{
    public partial class LuckPrinter
    {
        #region 打印模板格式化
        /// <summary>
        /// 格式化打印模板
        /// </summary>
        /// <param name="ticketType"></param>
        /// <param name="ticketMsg"></param>
        /// <param name="pageWidth"></param>
        /// <param name="IsDetailSmall"></param>
        /// <returns></returns>
        private static List<string> PrintTicketContent_Tag(TicketTypeEnum ticketType, TicketMsg ticketMsg, eTicketPageWidth pageWidth, int IsDetailSmall)
        {
            // Assembles the whole receipt in this order: top block, type-specific body, a divider,
            // bottom block and a closing line break. ticketMsg.template is read without a null
            // check here and in the top and bottom helpers, so it must be set before this is
            // called.
            List<string> contents = new List<string>();
            //头部标签
            contents.AddRange(PrintTopContent_Tag(ticketMsg, pageWidth));
            // The detail print settings are derived once from the template's centre section and
            // passed to the body builders that print item tables; the top-up, point, delay, card,
            // withdrawal, transfer and quick-pay bodies don't take them.
            var centreSet = PrintTicketCentre(ticketMsg.template.centre, ticketType, IsDetailSmall);
            // A ticket type not listed here, or a listed type with an empty case, gets no body, so
            // its receipt is only the top block, a divider and the bottom block.
            switch (ticketType)
            {
                case TicketTypeEnum.QuickConsume:  //快捷消费
                case TicketTypeEnum.GoodsConsume: //商品消费
                case TicketTypeEnum.SelfPay://自助付
                case TicketTypeEnum.Restaurant://点餐
                case TicketTypeEnum.OnlineOrder: //线上订单
                    // These five ordering scenarios share one layout: item tables, totals and
                    // discounts, payments, then earned points.
                    contents.AddRange(PrintConsumeOrderContent_Tag(ticketMsg.order, ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.RedeemGift: //兑换礼品
                    contents.AddRange(PrintRedeemGiftTicketContent_Tag(ticketMsg.order, ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.VenueConsume://场区消费
                case TicketTypeEnum.VenueDeposit://场区存取
                case TicketTypeEnum.VenueInventory://库存调整
                    contents.AddRange(PrintVenueConsumeTicketContent_Tag(ticketMsg.order, ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.OilsConsume://加油小票
                    // Fuel receipts also receive the giveaway data from the message, and they
                    // don't use the detail settings.
                    contents.AddRange(PrintOilsTicketContent_Tag(ticketMsg.order,
                        ticketMsg.details, ticketMsg.giveaway, pageWidth));
                    break;
                case TicketTypeEnum.TopUp:  //会员充值
                    contents.AddRange(PrintTopUpTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.RechargeCount:  //疗程充值
                    contents.AddRange(PrintRechargeCountTicketContent_Tag(ticketMsg.order, ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.ConsumeResting:  //消费计时
                    contents.AddRange(PrintConsumeRestingTicketContent_Tag(ticketMsg.order, ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.PointAdjust: //积分调整
                    contents.AddRange(PrintPointAdjustTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.MemberDelay:  //会员延期
                    contents.AddRange(PrintMemberDelayTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.MemLevelUp:  //会员升级
                    // Member upgrade reuses the card-sale body, so both print the same fields from
                    // the order.
                    contents.AddRange(PrintSellingCardTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.MemberMoneyWithdrawal:  //会员提现
                    contents.AddRange(PrintMemberMoneyWithdrawalTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.MoneyTransfer: //会员转账
                    contents.AddRange(PrintMoneyTransferTicketContent_Tag(ticketMsg.order,
                        pageWidth));
                    break;
                case TicketTypeEnum.QuickCount:  //快捷计次
                    // Quick count prints from the details alone; the order itself is not passed.
                    contents.AddRange(PrintQuickCountTicketContent_Tag(ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.SellingCard:   //购卡销售
                    contents.AddRange(PrintSellingCardTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.MpConsume:  //团购消费
                case TicketTypeEnum.MpGroup:   //团购创建
                    // Group-buy consumption and group-buy creation share one body.
                    contents.AddRange(PrintMpGoodsConsumeTicketContent_Tag(ticketMsg.order, ticketMsg.details, pageWidth, centreSet));
                    break;
                case TicketTypeEnum.QuickPay:  //快捷缴费
                    contents.AddRange(PrintMpQuickPayTicketContent_Tag(ticketMsg.order, pageWidth));
                    break;
                case TicketTypeEnum.ReturnGoods:   //商品退货
                    break;
                case TicketTypeEnum.WxMallConsume:   //微商城
                    break;
                case TicketTypeEnum.WxRedeemGift:   //微信兑换礼品
                    break;
                case TicketTypeEnum.Chowline: //叫号小票
                    break;
                case TicketTypeEnum.RestaurantOrder://点餐单
                    break;
                case TicketTypeEnum.ReservationOrder://预约票
                    break;
                case TicketTypeEnum.ShiftTurnOver://交班对账单
                    break;
            }
            // This divider always follows the body, even when the body added nothing.
            contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            //尾部标签
            contents.AddRange(PrintBottomContent_Tag(ticketMsg, pageWidth));
            // A final line break after the bottom block, which already ends with two breaks of its
            // own.
            contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));

            return contents;
        }

        #region 小票的顶部
        /// <summary>
        /// 打印模板的顶部内容
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintTopContent_Tag(TicketMsg ticketMsg, eTicketPageWidth pageWidth)
        {
            // Builds the logo, header and top sections in that order. Each section is emitted only
            // when its data is present, and a divider follows a section only when that section
            // produced at least one line.
            List<string> contents = new List<string>();
            //Logo
            if (ticketMsg.template.logo != null && ticketMsg.template.logo.enable == 1 && !string.IsNullOrEmpty(ticketMsg.template.logo.value))
            {
                // The logo marker carries no value; the enable flag and a non-empty value only
                // decide whether the marker is printed.
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.log));
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            }
            //头部
            if (ticketMsg.template.header != null && ticketMsg.template.header.Count > 0)
            {
                List<string> headerindex = new List<string>();
                foreach (TicketField field in ticketMsg.template.header)
                {
                    // Header fields are forced to centre on the template object itself, so the
                    // change stays on the passed-in template after this call; type 1 prints the
                    // bare value centred.
                    field.align = "center";
                    headerindex.AddRange(PrintTicketField_Tag(1, field, pageWidth));
                }
                // The header fields may all be disabled or blank and give no lines; this check
                // keeps a divider from appearing under an empty header.
                if (headerindex.Any())
                {
                    contents.AddRange(headerindex);
                    contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
                }
            }
            //顶部
            if (ticketMsg.template.top != null && ticketMsg.template.top.Count > 0)
            {
                List<string> topIndex = new List<string>();
                foreach (TicketField field in ticketMsg.template.top)
                {
                    // Top fields print as "name：value" lines through type 2.
                    topIndex.AddRange(PrintTicketField_Tag(2, field, pageWidth));
                }
                if (topIndex.Any())
                {
                    contents.AddRange(topIndex);
                    contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
                }
            }

            return contents;
        }
        #endregion

        #region 打印小票的底部
        /// <summary>
        /// 打印模板的底部内容
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintBottomContent_Tag(TicketMsg ticketMsg, eTicketPageWidth pageWidth)
        {
            // Builds the bottom block in this order: bottom fields as "name：value" lines plus a
            // divider, the centred footer, the QR code marker, the centred support line, and then
            // two line breaks that always close the block.
            List<string> contents = new List<string>();
            //底部
            if (ticketMsg.template.bottom != null && ticketMsg.template.bottom.Count > 0)
            {
                List<string> textIndex = new List<string>();
                foreach (TicketField field in ticketMsg.template.bottom)
                {
                    textIndex.AddRange(PrintTicketField_Tag(2, field, pageWidth));
                }
                // This is the same guard as in the top block: the divider is added only if some
                // bottom field produced text.
                if (textIndex.Any())
                {
                    contents.AddRange(textIndex);
                    contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
                }
            }
            //末尾
            if (ticketMsg.template.footer != null)
            {
                // The footer and support fields are not checked for enable or a blank value here,
                // because PrintTicketField_Tag drops them itself when they are disabled or blank.
                TicketField field = ticketMsg.template.footer;
                field.align = "center";
                contents.AddRange(PrintTicketField_Tag(1, field, pageWidth));
            }
            //二维码
            if (ticketMsg.template.qrcode != null && ticketMsg.template.qrcode.enable == 1 && !string.IsNullOrEmpty(ticketMsg.template.qrcode.value))
            {
                // The break before the QR marker separates it from the footer text above it.
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.qrcode));
            }
            //服务热线
            if (ticketMsg.template.support != null)
            {
                // This break is added whenever support is non-null, even if the support field is
                // disabled and prints nothing.
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                TicketField field = ticketMsg.template.support;
                field.align = "center";
                contents.AddRange(PrintTicketField_Tag(1, field, pageWidth));
            }
            contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            return contents;
        }
        #endregion

        #region 格式化打印内容
        /// <summary>
        /// 打印模板的文字内容
        /// </summary>
        /// <param name="type">1:居中打印值，2:打印“名称：值”</param>
        /// <param name="field"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintTicketField_Tag(int type, TicketField field, eTicketPageWidth pageWidth)
        {
            // Returns an empty list when the field is disabled (enable is not 1), when its value
            // is null or whitespace, or when type is neither 1 nor 2. Otherwise it returns one
            // piece of tagged text followed by a line break.
            List<string> keyvalues = new List<string>();
            // A size above 9 switches to the double-size tags. For example, size 12 with type 1
            // gives "<BC>value</BC>", while size 9 gives "<C>value</C>".
            bool isDoubleSize = field.size > 9;
            switch (type)
            {
                case 1:
                    if (field.enable == 1 && !string.IsNullOrWhiteSpace(field.value))
                    {
                        if (isDoubleSize)
                            keyvalues.Add("<BC>" + field.value + "</BC>");
                        else
                            keyvalues.Add("<C>" + field.value + "</C>");
                        keyvalues.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                    }
                    break;
                case 2:
                    if (field.enable == 1 && !string.IsNullOrWhiteSpace(field.value))
                    {
                        // A full-width colon separates name and value, and the name is printed
                        // even when it is empty.
                        string text = string.Format("{0}：{1}", field.name, field.value);
                        if (isDoubleSize)
                            keyvalues.Add("<B>" + text + "</B>");
                        else
                            keyvalues.Add("<T>" + text + "</T>");
                        keyvalues.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                    }
                    break;
            }
            return keyvalues;
        }
        #endregion

        #region 打印字符信息（单行，居中）
        /// <summary>
        /// 打印字符信息
        /// </summary>
        /// <param name="value">字符串信息</param>
        /// <param name="IsDoubleSize">true:2倍字体，false:单倍字体</param>
        /// <param name="IsNewLine">true:打印换行，false:不打印换行</param>
        /// <param name="IsCenter">true:字符信息居中打印，false:字符信息不居中打印</param>
        private static List<string> PrintTicketAlignText_Tag(string value, bool IsDoubleSize = false, bool IsNewLine = true, bool IsCenter = false)
        {
            // Picks one of four tags from the two flags: double and centred gives <BC>, double
            // only gives <B>, centred only gives <C>, and neither gives <T>. The value is wrapped
            // as given, with no escaping or width handling.
            List<string> contents = new List<string>();
            if (IsDoubleSize)//是否2倍字体
            {
                if (IsCenter)
                    contents.Add("<BC>" + value + "</BC>");
                else
                    contents.Add("<B>" + value + "</B>");
            }
            else
            {
                if (IsCenter)
                    contents.Add("<C>" + value + "</C>");
                else
                    contents.Add("<T>" + value + "</T>");
            }
            // When IsNewLine is false the caller must add its own break; otherwise the next text
            // follows on the same line.
            if (IsNewLine)//是否换行
            {
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            }
            return contents;
        }
        #endregion

        #region 打印小票基本格式
        /// <summary>
        /// 打印小票基本格式
        /// </summary>
        private static List<string> BasicsPrintTicket_Tag(PrintTicketTagEnum pttag)
        {
            // Maps a tag kind to its single fixed marker; any other enum value yields an empty
            // list.
            List<string> contents = new List<string>();
            switch (pttag)
            {
                //换行
                case PrintTicketTagEnum.br:
                    contents.Add("<BR>");
                    break;
                //分割线
                case PrintTicketTagEnum.line:
                    contents.Add("<LINE>");
                    break;
                //打印logo
                case PrintTicketTagEnum.log:
                    contents.Add("<LOG>");
                    break;
                //打印二维码
                case PrintTicketTagEnum.qrcode:
                    contents.Add("<QRCODE>");
                    break;
                //切纸指令
                case PrintTicketTagEnum.cut:
                    contents.Add("<CUT>");
                    break;
            }
            return contents;
        }
        #endregion

        #region 打印支付方式
        /// <summary>
        /// 打印支付方式
        /// </summary>
        /// <param name="payments"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintPaymentContent_Tag(List<OrderPaymentPrintOutputDto> payments, eTicketPageWidth pageWidth)
        {
            // Prints one line per payment, in list order; a null or empty list prints nothing.
            List<string> contents = new List<string>();
            if (payments != null && payments.Count > 0)
            {
                foreach (OrderPaymentPrintOutputDto p in payments)
                {
                    //现金支付另打印找零
                    if (p.PaymentName == "现金")
                    {
                        // For the cash payment, PayContent holds the change amount. It is parsed
                        // with Convert.ToDecimal, which throws for non-numeric text, and a null or
                        // empty string means zero change.
                        decimal payCon = 0m;
                        if (!String.IsNullOrEmpty(p.PayContent))
                        {
                            payCon = Convert.ToDecimal(p.PayContent);
                        }
                        // The cash handed over is shown as amount plus change. For example,
                        // PayAmount 95 and PayContent "5" print a payment of 100 and, below it,
                        // change of 5.
                        contents.AddRange(PrintTicketAlignText_Tag(
                            $"{p.PaymentName}支付:{decimal.Add(p.PayAmount, payCon).RemoveZero()}",
                            false, true, false));
                        // The change line is skipped when the change is zero.
                        if (payCon > 0m)
                            contents.AddRange(PrintTicketAlignText_Tag($"{p.PaymentName}找零:{payCon.RemoveZero()}", false, true, false));
                    }
                    else
                    {
                        // Other payment methods print only their amount. Because the match is on
                        // the name, only a payment named exactly "现金" gets the change handling.
                        contents.AddRange(PrintTicketAlignText_Tag($"{p.PaymentName}支付:{p.PayAmount.RemoveZero()}", false, true, false));
                    }
                }
            }
            return contents;
        }
        #endregion

        #region 打印小票基础信息（消费、点餐）

        /// <summary>
        /// 打印小票基础信息（消费、点餐）
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static List<string> PrintConsumeBaseContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            // Prints the order total, each discount that is above zero, and the amount actually
            // paid, one line each.
            List<string> contents = new List<string>();
            contents.AddRange(PrintTicketAlignText_Tag(
                $"{"订单总额"}:{order.TotalMoney.RemoveZero()}",
                false, true, false));
            // DiscountMoney is the total after the percentage discount, so the discount itself is
            // the difference. With a total of 100 and DiscountMoney of 90 the line shows 10; a
            // zero or negative difference prints no line.
            decimal discountCharge = (order.TotalMoney - order.DiscountMoney);
            if (discountCharge > 0)
            {
                contents.AddRange(
                    PrintTicketAlignText_Tag($"{"折扣优惠"}:{discountCharge.RemoveZero()}", false,
                        true, false));
            }

            if (order.ActivityAmount > 0)
            {
                contents.AddRange(
                    PrintTicketAlignText_Tag($"{"活动优惠"}:{order.ActivityAmount.RemoveZero()}",
                        false, true, false));
            }

            if (order.SingleAmount > 0)
            {
                contents.AddRange(
                    PrintTicketAlignText_Tag($"{"整单优惠"}:{order.SingleAmount.RemoveZero()}", false,
                        true, false));
            }

            if (order.ZeroAmount > 0)
            {
                contents.AddRange(
                    PrintTicketAlignText_Tag($"{"抹零优惠"}:{order.ZeroAmount.RemoveZero()}", false,
                        true, false));
            }

            if (order.CouponAmount > 0)
            {
                contents.AddRange(
                    PrintTicketAlignText_Tag($"{"优惠券优惠"}:{order.CouponAmount.RemoveZero()}",
                        false, true, false));
            }

            // The amount paid is always printed, and it is derived here rather than read from the
            // order. With DiscountMoney 90, activity 5, coupon 3, whole-order 0 and rounding 0.5,
            // it prints 81.5.
            var realPay = order.DiscountMoney - order.ActivityAmount - order.CouponAmount - order.SingleAmount - order.ZeroAmount; //折后金额 - 活动 - 优惠券 - 整单优惠 - 抹零
            contents.AddRange(PrintTicketAlignText_Tag($"{"实付金额"}:{realPay.RemoveZero()}", false,
                true, false));

            return contents;
        }
        #endregion

        #region 打印消费类小票信息
        /// <summary>
        /// 打印消费类小票信息
        /// </summary>
        /// <param name="order">订单对象</param>
        /// <param name="details">订单详情列表</param>
        /// <param name="pageWidth">小票纸张宽度：58MM->58,80MM->80</param>
        /// <param name="centreSet">明细打印设置</param>
        private static List<string> PrintConsumeOrderContent_Tag(PrintOrderDto order,
            List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth,
            CentreDetailSetting centreSet)
        {
            // Lays out a consumption body: item tables and the item count when there are details,
            // then the price summary, payments and points.
            List<string> contents = new List<string>();
            if (details != null && details.Count > 0)
            {
                contents.AddRange(PrintConsumeOrderDetailContent_Tag(details, pageWidth, centreSet));
                // The item count comes from the order's TotalNum, not from counting the detail
                // rows.
                contents.AddRange(PrintTicketAlignText_Tag(
                    $"{"商品总数"}:{order.TotalNum.RemoveZero()}", false, true, false));
            }

            contents.AddRange(PrintConsumeBaseContent_Tag(order, pageWidth));

            contents.AddRange(PrintPaymentContent_Tag(order.Payments, pageWidth));
            // Earned points appear only when they are above zero.
            if (order.TotalPoint > 0)
                contents.AddRange(
                    PrintTicketAlignText_Tag($"{"获得积分"}:{order.TotalPoint.RemoveZero()}", false,
                        true, false));
            return contents;
        }
        #endregion
        #region 打印消费类小票商品信息
        /// <summary>
        /// 打印消费类小票商品信息
        /// </summary>
        /// <param name="details">订单详情列表</param>
        /// <param name="pageWidth">小票纸张宽度：58MM->58,80MM->80</param>
        /// <param name="centreSet">明细打印设置</param>
        private static List<string> PrintConsumeOrderDetailContent_Tag(List<OrderDetailPrintOutputDto> details,
            eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
        {
            // Splits the details into up to three tables by GoodsType, each with its own header
            // and closing divider. Types 1, 2 and 5 form the goods table, type 3 the timed-items
            // table and type 4 the count-items table. Details of any other type are not printed, a
            // table is skipped when none of its types occur, and rows keep their input order
            // within each table.
            List<string> contents = new List<string>();
            if (details.Any(p => p.GoodsType == 1 || p.GoodsType == 2 || p.GoodsType == 5))
            {
                // This new width object is replaced inside the title builder through ref, and the
                // widths it fills are then shared by every row of this table.
                PrintOrderDetailColumnCharNumDto areawidth = new PrintOrderDetailColumnCharNumDto();
                string detailTitle = PrintConsumeOrderDetailTblTitleStr_Tag(ref areawidth, pageWidth, 0, centreSet);//0:商品，1:计时，2:计次，3:积分
                contents.AddRange(PrintTicketAlignText_Tag(detailTitle, false, true, false));
                foreach (OrderDetailPrintOutputDto p in details.Where(p => p.GoodsType == 1 || p.GoodsType == 2 || p.GoodsType == 5)
                        .ToList())
                {
                    // When IsOneLineShow is 1, a name line from CommonTool.GetGoodsNameNOType goes
                    // above the row, in double size when GoodsNameSize exceeds 9.
                    if (centreSet.IsOneLineShow == 1)
                    {
                        contents.AddRange(PrintTicketAlignText_Tag(CommonTool.GetGoodsNameNOType(p),
                            centreSet.GoodsNameSize > 9, true, false));
                    }
                    contents.AddRange(PrintConsumeOrderDetailStr_Tag(areawidth, p, pageWidth, centreSet));
                    // Each row is followed by its own line break.
                    contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                }
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }

            if (details.Any(p => p.GoodsType == 3))
            {
                PrintOrderDetailColumnCharNumDto areawidth = new PrintOrderDetailColumnCharNumDto();
                string detailTitle = PrintConsumeOrderDetailTblTitleStr_Tag(ref areawidth, pageWidth, 1, centreSet);//0:商品，1:计时，2:计次，3:积分
                contents.AddRange(PrintTicketAlignText_Tag(detailTitle, false, true, false));
                foreach (OrderDetailPrintOutputDto p in details.Where(p => p.GoodsType == 3).ToList())
                {
                    if (centreSet.IsOneLineShow == 1)
                    {
                        contents.AddRange(PrintTicketAlignText_Tag(CommonTool.GetGoodsNameNOType(p),
                            centreSet.GoodsNameSize > 9, true, false));
                    }
                    contents.AddRange(PrintConsumeOrderDetailStr_Tag(areawidth, p, pageWidth, centreSet));
                    contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                }
                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }

            if (details.Any(p => p.GoodsType == 4))
            {
                PrintOrderDetailColumnCharNumDto areawidth = new PrintOrderDetailColumnCharNumDto();
                // Count items always use style 2 (name, count, remaining). This writes to the
                // shared settings object, so the style stays 2 for anything that reads centreSet
                // afterwards.
                centreSet.StyleType = 2;
                string detailTitle = PrintConsumeOrderDetailTblTitleStr_Tag(ref areawidth, pageWidth, 2, centreSet);//0:商品，1:计时，2:计次，3:积分
                contents.AddRange(PrintTicketAlignText_Tag(detailTitle, false, true, false));

                foreach (OrderDetailPrintOutputDto p in details.Where(p => p.GoodsType == 4).ToList())
                {
                    if (centreSet.IsOneLineShow == 1)
                    {
                        contents.AddRange(PrintTicketAlignText_Tag(CommonTool.GetGoodsNameNOType(p),
                            centreSet.GoodsNameSize > 9, true, false));
                    }
                    contents.AddRange(PrintConsumeOrderDetailStr_Tag(areawidth, p, pageWidth, centreSet));
                    contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                }

                contents.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }

            return contents;
        }
        /// <summary>
        /// 生成明细表头并设置各列占用的字符长度
        /// </summary>
        /// <param name="areawidth"></param>
        /// <param name="pageWidth"></param>
        /// <param name="titletype"></param>
        /// <returns></returns>
        private static string PrintConsumeOrderDetailTblTitleStr_Tag(ref PrintOrderDetailColumnCharNumDto areawidth,
            eTicketPageWidth pageWidth, int titletype, CentreDetailSetting centreSet)
        {
            // Chooses the column labels by titletype, and the column widths by StyleType and paper
            // width. It stores the widths in areawidth and returns the header row. Titletype 1
            // changes the quantity label to duration, titletype 2 changes quantity to count and
            // subtotal to remaining, and titletype 3 changes the price label to points.
            string nameTitle = "商品";
            string priceTitle = "单价";
            string numTitle = "数量";
            string moneyTitle = "小计";
            if (titletype == 1)
            {
                numTitle = "时长";
            }
            else if (titletype == 2)
            {
                numTitle = "次数";
                moneyTitle = "剩余";
            }
            else if (titletype == 3)
            {
                priceTitle = "积分";
            }

            string detailTitle = "";
            // This reassigns the caller's variable, so widths not set by the chosen style keep the
            // object's defaults. A StyleType outside 0 to 4 leaves every width at its default and
            // returns an empty header.
            areawidth = new PrintOrderDetailColumnCharNumDto();
            switch (centreSet.StyleType)
            {
                // Style 0 shows name and subtotal only; the name column is 32 wide on 80mm paper
                // and 22 on other widths.
                case 0:
                    if (pageWidth == eTicketPageWidth.P80MM)
                    {
                        areawidth.gCharNum = 32;
                        areawidth.tCharNum = 16;
                    }
                    else
                    {
                        areawidth.gCharNum = 22;
                        areawidth.tCharNum = 10;
                    }
                    // The last label is not padded, since nothing follows it on the line; its
                    // width is still stored in tCharNum for the rows.
                    detailTitle = $"{nameTitle.PadRightChar(areawidth.gCharNum, ' ')}{moneyTitle}";
                    break;
                // Style 1 adds a price column between name and subtotal.
                case 1:
                    if (pageWidth == eTicketPageWidth.P80MM)
                    {
                        areawidth.gCharNum = 28;
                        areawidth.pCharNum = 10;
                        areawidth.tCharNum = 10;
                    }
                    else
                    {
                        areawidth.gCharNum = 18;
                        areawidth.pCharNum = 8;
                        areawidth.tCharNum = 6;
                    }
                    detailTitle = $"{nameTitle.PadRightChar(areawidth.gCharNum, ' ')}{priceTitle.PadRightChar(areawidth.pCharNum, ' ')}{moneyTitle}";
                    break;
                // Style 2 adds a quantity column instead of price; with titletype 2 it is labelled
                // as count, and the last column as remaining.
                case 2:
                    if (pageWidth == eTicketPageWidth.P80MM)
                    {
                        areawidth.gCharNum = 28;
                        areawidth.nCharNum = 10;
                        areawidth.tCharNum = 10;
                    }
                    else
                    {
                        areawidth.gCharNum = 18;
                        areawidth.nCharNum = 8;
                        areawidth.tCharNum = 6;
                    }
                    detailTitle = $"{nameTitle.PadRightChar(areawidth.gCharNum, ' ')}{numTitle.PadRightChar(areawidth.nCharNum, ' ')}{moneyTitle}";
                    break;
                // Style 3 prints name, price, quantity and subtotal; on 80mm paper the padded
                // columns are 20, 10 and 8 wide.
                case 3:
                    if (pageWidth == eTicketPageWidth.P80MM)
                    {
                        areawidth.gCharNum = 20;
                        areawidth.pCharNum = 10;
                        areawidth.nCharNum = 8;
                        areawidth.tCharNum = 10;
                    }
                    else
                    {
                        areawidth.gCharNum = 10;
                        areawidth.pCharNum = 8;
                        areawidth.nCharNum = 6;
                        areawidth.tCharNum = 8;
                    }
                    detailTitle = $"{nameTitle.PadRightChar(areawidth.gCharNum, ' ')}{priceTitle.PadRightChar(areawidth.pCharNum, ' ')}{numTitle.PadRightChar(areawidth.nCharNum, ' ')}{moneyTitle}";
                    break;
                // Style 4 uses the same widths as style 3 but swaps the order to name, quantity,
                // price and subtotal.
                case 4:
                    if (pageWidth == eTicketPageWidth.P80MM)
                    {
                        areawidth.gCharNum = 20;
                        areawidth.pCharNum = 10;
                        areawidth.nCharNum = 8;
                        areawidth.tCharNum = 10;
                    }
                    else
                    {
                        areawidth.gCharNum = 10;
                        areawidth.pCharNum = 8;
                        areawidth.nCharNum = 6;
                        areawidth.tCharNum = 8;
                    }
                    detailTitle = $"{nameTitle.PadRightChar(areawidth.gCharNum, ' ')}{numTitle.PadRightChar(areawidth.nCharNum, ' ')}{priceTitle.PadRightChar(areawidth.pCharNum, ' ')}{moneyTitle}";
                    break;
            }

            return detailTitle;
        }
        #endregion
        #endregion
    }
}

/*
 * Builds the tagged markup for a cloud receipt printer, sends it through one shared PrintService,
 * and can also register a printer with that service. PrinterData signs a print request with the
 * account user, key and a Unix-seconds timestamp, then asks PrintTicketMsg for the content.
 * PrintTicketMsg picks a layout by TicketTypeEnum, deserializes the JSON ticket into the matching
 * DTO, and appends the strings returned by private section builders. Each section builder ends its
 * lines through SetLeftAlignText, SetCenterAlignText or SetRightAlignText, which wrap text in
 * alignment tags followed by a <BR>. Feed lines and an optional <CUT> from the printer model are
 * appended last, after every layout except a voiced restaurant order.
 */
using Luck.Common.Log4Net;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using YKPrintService.Service;
using YKPrintService.Util;

namespace Luck.Common.Print
{
    /// <summary>
    /// 芯烨函数
    /// </summary>
    public static class XYFunc
    {
        /// <summary>
        /// One PrintService instance held in a static field. AddXYPrinter and PrinterData both use
        /// it for every call in the process, so no per-call service object is created.
        /// </summary>
        public static PrintService service=new PrintService();


        /// <summary>
        /// 注册打印机终端
        /// YKPrintService.Service
        /// </summary>
        /// <param name="model">打印机及开发者账号信息</param>
        /// <returns></returns>
        public static ResultData AddXYPrinter(XYPrinterModel model)
        {
            // The result starts as a failure with code "0" and the default failure message. Only a
            // non-empty Success list in the service reply changes it to code "1" with the success
            // message.
            ResultData result = new ResultData { code = "0", msg = "绑定失败" };
            // The request always carries exactly one printer item. The serial number from the
            // model is used both as its Sn and as its display Name, so the registered name is the
            // serial itself.
            YKPrintService.VO.AddPrinterRequestItem[] items = new YKPrintService.VO.AddPrinterRequestItem[1];
            items[0] = new YKPrintService.VO.AddPrinterRequestItem();
            items[0].Sn = model.sn;
            items[0].Name = model.sn;
            YKPrintService.VO.AddPrinterRequest request = new YKPrintService.VO.AddPrinterRequest();
            request.User = model.User;
            // Timestamp must be set before Sign is computed, because the signature below is built
            // from it together with the account user and key.
            request.Timestamp = ObjectExtension.DateTimeToUnixInt(DateTime.Now).ToString();
            // The signature input is the plain concatenation User + UserKEY + Timestamp, in that
            // order and with no separators. Changing the order or adding a separator hands a
            // different string to HashSignUtil.sign.
            request.Sign = HashSignUtil.sign(model.User + model.UserKEY + request.Timestamp);
            // Debug is sent as the string "0" here and in PrinterData.
            request.Debug = "0";
            request.Items = items;
            var resultJson = service.addPrinters(request);
            // Each link, Data and then Data.Success, is checked for null before Count is read. A
            // reply with no Data or no Success list therefore falls to the failure branch instead
            // of throwing.
            if (resultJson.Data!=null&&resultJson.Data.Success!=null&&resultJson.Data.Success.Count>0)
            {
                result.code = "1";
                result.msg = "绑定成功";
            }
            else
            {
                // On failure, the message shown is the first entry the service put in Fail, if any.
                result.msg = resultJson.Data?.Fail?.FirstOrDefault() ?? result.msg;
            }
            return result;
        }

        /// <summary>
        /// 打印小票
        /// </summary>
        /// <param name="ticketType">打印类型,小票信息</param>
        /// <param name="ticketMsg"></param>
        /// <returns></returns>
        public static string PrinterData(TicketTypeEnum ticketType, string ticketMsg, eTicketPageWidth pageWidth, XYPrinterModel model)
        {
            // Builds and sends one print job for the printer whose serial is model.sn. It returns
            // the service reply serialized as JSON whether or not the call succeeded.
            YKPrintService.VO.PrintRequest request = new YKPrintService.VO.PrintRequest();
            request.User = model.User;
            // Unix time in whole seconds. 621355968000000000 is the .NET tick count of the Unix
            // epoch, and dividing the tick difference by 10000000 (ticks per second) drops the
            // sub-second part. Concatenating with an empty string turns the long into a string.
            request.Timestamp = (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000 + "";
            // Signed the same way as in AddXYPrinter: User, UserKEY and this Timestamp joined with
            // nothing between them.
            request.Sign = HashSignUtil.sign(model.User + model.UserKEY + request.Timestamp);
            request.Debug = "0";
            request.Sn = model.sn;
            // The content is the whole tagged receipt, trailing feed lines and cut tag included.
            // For a restaurant order whose voice is set, PrintTicketMsg returns the empty string,
            // so an empty content is sent.
            request.Content = PrintTicketMsg(ticketType, ticketMsg, pageWidth, model);
            // One copy per job is fixed here, whatever the ticket type.
            request.Copies = 1;
            var result = service.print(request);
            // Any non-zero Code counts as a failure and is logged. The method still returns the
            // serialized reply rather than throwing, so callers must inspect the JSON to learn the
            // outcome.
            if (result.Code != 0)
            {
                // The log holds the full reply, the ticket type and the raw ticket JSON. The model
                // is cut down to an anonymous object of sn, User, line and cut, so UserKEY is not
                // written to the log.
                LoggerHelper.Error($"XY云打印调用失败：\n{JsonConvert.SerializeObject(result)}\nticketType：{ticketType.ToString()}\nticketMsg:{ticketMsg}\nfeModel:{JsonConvert.SerializeObject(new { model.sn, model.User, model.line, model.cut })}");
            }
            return JsonConvert.SerializeObject(result);
        }


        /// <summary>
        /// 拼接小票内容
        /// </summary>
        /// <param name="ticketType"></param>
        /// <param name="ticket"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        public static string PrintTicketMsg(TicketTypeEnum ticketType, string ticket, eTicketPageWidth pageWidth, XYPrinterModel model)
        {
            // Assembles the complete receipt text. Three ticket types carry their own JSON shapes
            // and layouts. Every other type is read as TicketMsg and laid out from its template
            // sections around a type-specific body.
            StringBuilder contentStr = new StringBuilder();
            // OnlineOrder and ShiftTurnOver pass the raw JSON string on, and those helpers
            // deserialize it themselves. Chowline is deserialized here.
            if (ticketType == TicketTypeEnum.OnlineOrder)
            {//线上订单小票
                contentStr.Append(PrintOnlineOrderTicketContent(ticket, pageWidth));
            }
            else if (ticketType == TicketTypeEnum.ShiftTurnOver)
            {//交班打印
                contentStr.Append(PrintShiftTurnOverTicketContent(ticket, pageWidth));
            }
            else if (ticketType == TicketTypeEnum.Chowline)
            {//号码凭据小票
                // Chowline tickets are laid out only by PrintChowlineConsumeTicketContent. No
                // template header, split lines or footer are added around them here.
                ChowlineOrderTicketDto ticketMsg = JsonConvert.DeserializeObject<ChowlineOrderTicketDto>(ticket);
                contentStr.Append(PrintChowlineConsumeTicketContent(ticketMsg, pageWidth));
            }
            else
            {
                // All remaining types share the TicketMsg shape with order, details, template and
                // giveaway. The restaurant branch reads order for the voice test. The other branch
                // reads ticketMsg.template and its lists directly, so those ticket types need a
                // template object.
                TicketMsg ticketMsg = JsonConvert.DeserializeObject<TicketMsg>(ticket);
                if (ticketType == TicketTypeEnum.RestaurantOrder)
                {
                    // A restaurant order with a non-blank voice value returns the empty string at
                    // once. That also skips the feed lines and cut tag, so PrinterData sends empty
                    // content for it.
                    if (!string.IsNullOrWhiteSpace(ticketMsg.order.voice))
                    {//如果为餐饮点菜订单打印，并且存在语音 不打印小票
                        return "";
                    }
                    // Restaurant orders use their own layout built from the whole TicketMsg,
                    // without the header, framing split lines, bottom, footer or support used by
                    // the other types.
                    contentStr.Append(PrintRestaurantConsumeTicketContent(ticketMsg, pageWidth));
                }
                else
                {
                    // Header fields are forced to centre alignment on the deserialized objects
                    // before printing, overriding whatever align the template JSON gave them. They
                    // go through PrintNoTitleTicketField, so only their values print.
                    if (ticketMsg.template.header != null && ticketMsg.template.header.Count > 0)
                    {//页眉  
                        foreach (TicketField field in ticketMsg.template.header)
                        {
                            field.align = "center";
                            contentStr.Append(PrintNoTitleTicketField(field, pageWidth));
                        }
                    }
                    // Top fields keep their own align and go through PrintTicketField. That prints
                    // name and value and drops fields that are disabled or have an empty value.
                    if (ticketMsg.template.top != null && ticketMsg.template.top.Count > 0)
                    {//票身头部
                        foreach (TicketField field in ticketMsg.template.top)
                        {
                            contentStr.Append(PrintTicketField(field, pageWidth));
                        }
                    }
                    // Only ConsumeResting tickets print the hand code, and only when HandCode is
                    // non-empty. The line is cut by SubStringByByte to the numeric page width
                    // value.
                    if (ticketType == TicketTypeEnum.ConsumeResting && !string.IsNullOrEmpty(ticketMsg.order.HandCode))
                    {//非订单
                        contentStr.Append(SetLeftAlignText($"手牌号:{ticketMsg.order.HandCode}".SubStringByByte((int)pageWidth)));
                    }
                    // The body is always framed by a split line above and below, even when the
                    // switch below adds nothing.
                    contentStr.Append(PrintSplitLine(pageWidth));
                    // A ticket type that reaches this switch without a matching case gets no body,
                    // so the two framing split lines print back to back.
                    switch (ticketType)
                    {//票身
                        // Four types share the goods-consume layout. ticketType is passed on so
                        // PrintConsumeOrderContent can add the item-count line for GoodsConsume
                        // only.
                        case TicketTypeEnum.QuickConsume:
                        case TicketTypeEnum.GoodsConsume:
                        case TicketTypeEnum.SelfPay:
                        case TicketTypeEnum.Restaurant:
                            contentStr.Append(PrintGoodsConsumeTicketContent(ticketMsg.order, ticketMsg.details, ticketType, pageWidth));//商品|快速开单
                            break;
                        case TicketTypeEnum.ReturnGoods://退货
                            contentStr.Append(PrintReturnGoodsTicketContent(ticketMsg.order, ticketMsg.details, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.RedeemGift://积分兑礼        
                            contentStr.Append(PrintRedeemGiftTicketContent(ticketMsg.order, ticketMsg.details, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.VenueConsume://消费[场地]
                            contentStr.Append(PrintVenueConsumeTicketContent(ticketMsg.order, ticketMsg.details, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.OilsConsume://消费[油品]
                            // Only the oils layout reads ticketMsg.giveaway. Every other layout
                            // ignores any gifts in the ticket.
                            contentStr.Append(PrintOilsTicketContent(ticketMsg.order, ticketMsg.details, ticketMsg.giveaway, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.TopUp://余额充值
                            contentStr.Append(PrintTopUpTicketContent(ticketMsg.order, pageWidth));
                            break;
                        case TicketTypeEnum.RechargeCount://充次
                            contentStr.Append(PrintRechargeCountTicketContent(ticketMsg.order, ticketMsg.details, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.ConsumeResting://餐饮预付
                            contentStr.Append(PrintConsumeRestingTicketContent(ticketMsg.order, ticketMsg.details, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.PointAdjust://积分调整
                            contentStr.Append(PrintPointAdjustTicketContent(ticketMsg.order, pageWidth));
                            break;
                        case TicketTypeEnum.MemberDelay://会员延期
                            contentStr.Append(PrintMemberDelayTicketContent(ticketMsg.order, pageWidth));
                            break;
                        case TicketTypeEnum.MemberMoneyWithdrawal://会员余额提现
                            contentStr.Append(PrintMemberMoneyWithdrawalTicketContent(ticketMsg.order, pageWidth));
                            break;
                        case TicketTypeEnum.MoneyTransfer://会员卡间余额转账
                            contentStr.Append(PrintMoneyTransferTicketContent(ticketMsg.order, pageWidth));
                            break;
                        // QuickCount receives only the details, not the order, so its body has no
                        // totals, discount or payment lines.
                        case TicketTypeEnum.QuickCount://快速开单
                            contentStr.Append(PrintQuickCountTicketContent(ticketMsg.details, ticketType, pageWidth));
                            break;
                        case TicketTypeEnum.SellingCard://售卡
                            contentStr.Append(PrintSellingCardTicketContent(ticketMsg.order, pageWidth));
                            break;
                        case TicketTypeEnum.MpConsume://小程序商品订单打印
                        case TicketTypeEnum.MpGroup:
                            // MpConsume and MpGroup share one layout. The ticket type is not
                            // passed on, so both print identically.
                            contentStr.Append(PrintMpGoodsConsumeTicketContent(ticketMsg.order, ticketMsg.details, pageWidth));//商品|快速开单
                            break;
                        case TicketTypeEnum.QuickPay://小程序快速开单
                            contentStr.Append(PrintMpQuickConsumeTicketContent(ticketMsg.order, pageWidth));//商品|快速开单
                            break;
                    }
                    contentStr.Append(PrintSplitLine(pageWidth));
                    if (ticketMsg.template.bottom != null && ticketMsg.template.bottom.Count > 0)
                    {//票尾
                        foreach (TicketField field in ticketMsg.template.bottom)
                        {
                            contentStr.Append(PrintTicketField(field, pageWidth));
                        }
                    }
                    // Footer and support are single fields, not lists. Both are forced to centre
                    // alignment, and support is preceded by an extra blank line from SetBr.
                    if (ticketMsg.template.footer != null)
                    {//页脚
                        ticketMsg.template.footer.align = "center";
                        contentStr.Append(PrintNoTitleTicketField(ticketMsg.template.footer, pageWidth));
                    }
                    if (ticketMsg.template.support != null)
                    {
                        //页尾
                        contentStr.Append(SetBr());
                        ticketMsg.template.support.align = "center";
                        contentStr.Append(PrintNoTitleTicketField(ticketMsg.template.support, pageWidth));
                    }
                }
            }
            //自动走纸
            for (int i = 0; i < model.line; i++)
            {
                // model.line sets how many extra line breaks feed paper after the content. A value
                // of zero or less adds none, because the loop does not run.
                contentStr.Append("<BR>");
            }
            // Only a cut value of exactly 1 appends the cut tag. Any other value leaves the paper
            // uncut.
            if (model.cut == 1)
            {//切纸功能
                contentStr.Append("<CUT>");
            }
            return contentStr.ToString();
        }

        #region 消费
        /// <summary>
        /// 商品消费订单打印内容
        /// </summary>
        /// <returns></returns>
        private static string PrintGoodsConsumeTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            // Detail rows come first, then a split line only when there were details, then the
            // totals and payments from PrintConsumeOrderContent.
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintConsumeOrderDetailContent(details, pageWidth));
            if (details != null && details.Count > 0)
            {
                contentStr.Append(PrintSplitLine(pageWidth));
            }
            contentStr.Append(PrintConsumeOrderContent(order, ticketType, pageWidth));
            return contentStr.ToString();
        }
        /// <summary>
        /// 消费订单明细打印
        /// </summary>
        /// <returns></returns>
        private static string PrintConsumeOrderDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // Rows use three columns. The first two are padded by PadRightChar to a third of the
            // numeric page width value, and the third takes what is left. For a width value of 48,
            // nameLenth is 16.
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                // The goods table prints only if at least one detail is goods, recharge or top-up.
                // Count-card details are printed in a separate table below.
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                {//有商品 充值 项目
                    //有上门服务的项目商品
                    var isServer = details.Any(p => p.GoodsType == (int)GoodsTypeEnum.TimeBilling);
                    // The quantity heading becomes 数量/时长 whenever any detail in the list is
                    // time-billed, and 数量 otherwise.
                    var durationStr = isServer ? "数量/时长" : "数量";
                    // This is the heading row for discounted price, quantity and amount. Each item
                    // then takes two lines: its name from CommonTool.GetGoodsName, then the
                    // numbers row under these headings.
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "折后价".PadRightChar(nameLenth), durationStr.PadRightChar(nameLenth), "金额")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp).ToList())
                    {
                        var meaUnitConsume = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                        // Quantity text is the number formatted by RemoveZero, followed by the
                        // measure unit. A null or empty unit adds nothing.
                        var showSize = item.Number.RemoveZero() + meaUnitConsume;
                        if (item.GoodsType == (int)GoodsTypeEnum.TimeBilling)
                        {
                            showSize = item.ChargingDuration;
                        }
                        // The item name line is not cut to the page width. The printer wraps it as
                        // needed.
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), showSize.PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                    }
                }
                // Count-card details form a second table with name, count and remaining columns. A
                // split line separates it from the goods table only when both tables are present.
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Card))
                {//有次卡商品
                    if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                    {
                        contentStr.Append(PrintSplitLine(pageWidth));
                    }
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "商品名称".PadRightChar(nameLenth), "次数".PadRightChar(nameLenth), "剩余")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Card).ToList())
                    {
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        // The first column is blank because the name was printed on the line
                        // above. The remaining column shows OverCount when IsLimit equals
                        // IsLimitEnum.Yes and 不限次 otherwise. Concatenating a null MeasureUnit adds
                        // nothing.
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "".ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + item.MeasureUnit).PadRightChar(nameLenth), item.IsLimit == (int)IsLimitEnum.Yes ? item.OverCount.RemoveZero() : "不限次")));
                    }
                }
            }
            return contentStr.ToString();
        }
        /// <summary>
        /// 消费订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintConsumeOrderContent(PrintOrderDto order, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // The total item count is printed for GoodsConsume only. QuickConsume, SelfPay and
            // Restaurant go straight to the money summary.
            if (ticketType == TicketTypeEnum.GoodsConsume)
            {//商品
                contentStr.Append(SetLeftAlignText($"{"商品总数"}:{order.TotalNum.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }

            // Appends the order total, each discount and the amount actually paid to the same
            // builder, ahead of the payment lines.
            GetConsumeDrawInfo(order, pageWidth, ref contentStr);
            if (order.Payments != null && order.Payments.Count > 0)
            {
                foreach (var item in order.Payments)
                {
                    // Cash payments are matched by the exact payment name 现金, and PayContent holds
                    // the change as a decimal string. The cash line shows the tendered amount
                    // PayAmount + change, then a change line when change is positive. For
                    // PayAmount 95 and PayContent "5" it prints 现金支付:100 and 现金找零:5.
                    if (item.PaymentName == "现金")
                    {
                        decimal giveChange = 0;//找零金额
                        if (!string.IsNullOrEmpty(item.PayContent))
                        {
                            // A PayContent that is not a decimal string makes Convert.ToDecimal
                            // throw, and the exception leaves the whole ticket build.
                            giveChange = Convert.ToDecimal(item.PayContent);
                        }
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{(item.PayAmount + giveChange).RemoveZero()}".SubStringByByte((int)pageWidth)));
                        if (giveChange > 0)
                        {
                            contentStr.Append(SetLeftAlignText($"{item.PaymentName}找零:{giveChange.RemoveZero()}".SubStringByByte((int)pageWidth)));
                        }
                    }
                    else
                    {
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    }

                }
            }
            // Points are shown only when TotalPoint is above zero.
            if (order.TotalPoint > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{order.TotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }
        #endregion 消费

        #region 退货
        /// <summary>
        /// 商品退货
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        private static string PrintReturnGoodsTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            // Return tickets print the detail tables, a split line and the refund summary. The
            // split line is printed even when there are no details.
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintReturnOrderDetailContent(details, pageWidth));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(PrintReturnOrderContent(order, ticketType, pageWidth));
            return contentStr.ToString();
        }


        /// <summary>
        /// 退货订单明细打印
        /// </summary>
        /// <returns></returns>
        private static string PrintReturnOrderDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                {//有商品 充值 项目

                    //有上门服务的项目商品
                    var isServer = details.Any(p => p.GoodsType == (int)GoodsTypeEnum.TimeBilling);
                    var durationStr = isServer ? "数量/时长" : "数量";
                    // Unlike the consume table, the return table puts a separate 商品名称 heading line
                    // above the price, quantity and amount headings.
                    contentStr.Append(SetLeftAlignText(string.Format("{0}", "商品名称")));
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "单价".PadRightChar(nameLenth), durationStr.PadRightChar(nameLenth), "金额")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp).ToList())
                    {
                        var meaUnitConsume = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                        var showSize = item.Number.RemoveZero() + meaUnitConsume;
                        if (item.GoodsType == (int)GoodsTypeEnum.TimeBilling)
                        {
                            showSize = item.ChargingDuration;
                        }
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), showSize.PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                    }
                }
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Card))
                {//有次卡商品
                    if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                    {
                        contentStr.Append(PrintSplitLine(pageWidth));
                    }
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "商品名称".PadRightChar(nameLenth), "次数".PadRightChar(nameLenth), "剩余")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Card).ToList())
                    {
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "".ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + item.MeasureUnit).PadRightChar(nameLenth), item.IsLimit == (int)IsLimitEnum.Yes ? item.OverCount.RemoveZero() : "不限次")));
                    }
                }
            }
            return contentStr.ToString();
        }


        /// <summary>
        /// 退货订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintReturnOrderContent(PrintOrderDto order, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // The refund amount is taken from DiscountMoney. Each payment line is labelled with 退款
            // and its PayAmount, without the cash change handling the consume layouts use.
            contentStr.Append(SetLeftAlignText($"{"商品数量"}:{order.TotalNum.RemoveZero()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"退款金额"}:{order.DiscountMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (order.Payments != null && order.Payments.Count > 0)
            {
                foreach (var item in order.Payments)
                {
                    contentStr.Append(SetLeftAlignText($"{item.PaymentName}退款:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            return contentStr.ToString();
        }
        #endregion 退货

        #region 积分兑礼
        /// <summary>
        /// 积分兑礼
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        private static string PrintRedeemGiftTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            // Redemption tickets always print the gift table, a split line and the redemption
            // totals, with the split line printed even when there are no gifts.
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintRedeemGiftDetailContent(details, pageWidth));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(PrintRedeemGiftContent(order, ticketType, pageWidth));
            return contentStr.ToString();
        }


        /// <summary>
        /// 积分兑礼明细
        /// </summary>
        /// <returns></returns>
        private static string PrintRedeemGiftDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                // Gift tables include only goods and recharge details. Top-up, time-billed and
                // card details are not printed on redemption tickets.
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge))
                {//有商品 充值 项目
                    contentStr.Append(SetLeftAlignText(string.Format("{0}", "礼品名称")));
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "积分".PadRightChar(nameLenth), "数量".PadRightChar(nameLenth), "小计")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge).ToList())
                    {
                        var meaUnitConsume = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                        contentStr.Append(SetLeftAlignText(item.GoodsName));
                        // For gifts, the first column shows DiscountPrice under the 积分 heading and
                        // the third shows TotalMoney under 小计, so the points figures travel in the
                        // money fields. The name line uses GoodsName directly rather than
                        // CommonTool.GetGoodsName.
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + meaUnitConsume).PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                    }
                }
            }
            return contentStr.ToString();
        }

        /// <summary>
        /// 积分兑礼订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintRedeemGiftContent(PrintOrderDto order, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            contentStr.Append(SetLeftAlignText($"{"兑换数量"}:{order.TotalNum.RemoveZero()}".SubStringByByte((int)pageWidth)));
            // The points deducted are read from order.TotalMoney.
            contentStr.Append(SetLeftAlignText($"{"扣除积分"}:{order.TotalMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            return contentStr.ToString();
        }
        #endregion 积分兑礼


        #region 消费订单[场地]
        /// <summary>
        /// 场地消费订单打印
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        private static string PrintVenueConsumeTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            // totalMoney sums the TotalMoney of paid venues that have no overtime entry. It feeds
            // the 已付金额 line and the remaining amount for Opening orders at the end of the method.
            decimal totalMoney = 0;//该订单已支付金额
            //消费明细
            if (details != null && details.Any())
            {
                // count counts down through the venues so a split line goes between venues but not
                // after the last one. A further split line is still added after the loop.
                int count = details.Count;
                foreach (OrderDetailPrintOutputDto item in details)
                {
                    // hasTotalMoney is reset for each venue. It is raised only in the paid branch
                    // without overtime, so a venue with overtime keeps it at zero.
                    decimal hasTotalMoney = 0;//当前场地计算得出的已支付金额
                    contentStr.Append(SetLeftAlignText($"{"场地"}:{item.VenueName}".SubStringByByte((int)pageWidth)));
                    // The inserts at indexes 4, 7, 10, 13 and 16 each allow for the characters
                    // added before them, turning a yyyyMMddHHmmss digit string into yyyy-MM-dd
                    // HH:mm:ss. A string shorter than twelve characters makes Insert throw
                    // ArgumentOutOfRangeException.
                    contentStr.Append(SetLeftAlignText($"{"开始时间"}:{item.StartTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")}".SubStringByByte((int)pageWidth)));
                    contentStr.Append(SetLeftAlignText($"{"结束时间"}:{item.EndTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")}".SubStringByByte((int)pageWidth)));
                    // A non-empty OutTimeLength switches to the time-limited layout: limit length
                    // and charge (marked 已支付 when IsPay is 1), then overtime length and charge. In
                    // this branch nothing is added to totalMoney, even when the venue is paid.
                    if (!string.IsNullOrEmpty(item.OutTimeLength))
                    {//存在超时时间或套餐
                        contentStr.Append(SetLeftAlignText($"{"限时时长"}:{item.TimeLength}".SubStringByByte((int)pageWidth)));
                        if (item.IsPay == 1)
                        {
                            contentStr.Append(SetLeftAlignText($"限时收费:{item.TotalMoney}(已支付)".SubStringByByte((int)pageWidth)));
                        }
                        else
                        {
                            contentStr.Append(SetLeftAlignText($"限时收费:{item.TotalMoney}".SubStringByByte((int)pageWidth)));
                        }
                        contentStr.Append(SetLeftAlignText($"超时时长:{item.OutTimeLength}".SubStringByByte((int)pageWidth)));
                        contentStr.Append(SetLeftAlignText($"超时收费:{item.OutTotalMoney}".SubStringByByte((int)pageWidth)));
                    }
                    else
                    {
                        if (item.IsPay == 1)
                        {//已支付
                            totalMoney += item.TotalMoney;
                            hasTotalMoney += item.TotalMoney;
                        }
                    }
                    // TotalTimeLength and SumTotalMoney are printed as they come, without
                    // RemoveZero.
                    contentStr.Append(SetLeftAlignText($"总时长:{item.TotalTimeLength.ToString()}".SubStringByByte((int)pageWidth)));//开台时长+续费时长
                    contentStr.Append(SetLeftAlignText($"金额小计:{item.SumTotalMoney}".SubStringByByte((int)pageWidth)));
                    if (item.Details != null && item.Details.Count > 0)
                    {
                        contentStr.Append(PrintSplitLine(pageWidth));
                    }
                    else
                    {//没有商品有分割线 场地有多台
                        // With no goods under this venue, a split line follows only when
                        // order.Type is above zero.
                        if (order.Type > 0)
                            contentStr.Append(PrintSplitLine(pageWidth));
                    }
                    if (item.Details != null && item.Details.Count > 0)
                    {//商品消费明细
                        // Goods under a venue are limited to goods, top-up and recharge types.
                        // Each goods TotalMoney is added to item.SumTotalMoney on the DTO itself,
                        // so 合计 is the venue subtotal printed above plus these goods. For a
                        // subtotal of 60 and goods of 10 and 5, 金额小计 shows 60 and 合计 shows 75.
                        foreach (OrderDetailPrintOutputDto goodsItem in item.Details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass||p.GoodsType==(int)GoodsTypeEnum.TopUp || p.GoodsType == (int)GoodsTypeEnum.Recharge).ToList())
                        {
                            var meaUnitConsume = string.IsNullOrEmpty(goodsItem.MeasureUnit) ? "" : goodsItem.MeasureUnit;
                            contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(goodsItem)));
                            contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", goodsItem.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), (goodsItem.Number.RemoveZero() + meaUnitConsume).PadRightChar(nameLenth), goodsItem.TotalMoney.RemoveZero())));
                            item.SumTotalMoney += goodsItem.TotalMoney;
                        }
                        // The split line and 合计 print only when the venue has goods, closing its
                        // goods list.
                        contentStr.Append(PrintSplitLine(pageWidth));
                        contentStr.Append(SetLeftAlignText($"合计:{item.SumTotalMoney}".SubStringByByte((int)pageWidth)));
                    }
                    // Per-venue payment lines and the amount still owed print only for a paid
                    // venue, when the order has more than one venue and order.Type is below zero.
                    if(item.IsPay == 1 && details.Count > 1 && order.Type < 0)
                    {
                        //已支付金额付款详情
                        if (item.Payments != null && item.Payments.Count > 0)
                        {
                            foreach (var pay in item.Payments)
                            {
                                if (pay.PaymentName == "现金")
                                {
                                    decimal giveChange = 0;//找零金额
                                    if (!string.IsNullOrEmpty(pay.PayContent))
                                    {
                                        giveChange = Convert.ToDecimal(pay.PayContent);
                                    }
                                    contentStr.Append(SetLeftAlignText($"{pay.PaymentName}支付:{(pay.PayAmount + giveChange).RemoveZero()}".SubStringByByte((int)pageWidth)));
                                    if (giveChange > 0)
                                    {
                                        contentStr.Append(SetLeftAlignText($"{pay.PaymentName}找零:{giveChange.RemoveZero()}".SubStringByByte((int)pageWidth)));
                                    }
                                }
                                else
                                {
                                    contentStr.Append(SetLeftAlignText($"{pay.PaymentName}支付:{pay.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                                }
                            }
                        }
                        //还需支付
                        decimal needPayMoney = item.SumTotalMoney - hasTotalMoney;
                        // 剩余应付 is the venue's SumTotalMoney, already raised by its goods, less
                        // hasTotalMoney. When the venue has overtime, hasTotalMoney is zero and
                        // the whole subtotal is shown.
                        contentStr.Append(SetLeftAlignText($"剩余应付:{needPayMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    }
                    count--;
                    if (count > 0)
                    {
                        contentStr.Append(PrintSplitLine(pageWidth));
                    }

                }
            }
            contentStr.Append(PrintSplitLine(pageWidth));
            //消费
            if (order.TotalMoney > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"消费金额"}:{order.TotalMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            //优惠
            var preferentialMoney = order.ActivityAmount + order.CouponAmount + order.ZeroAmount + order.SingleAmount;
            // The preferentialMoney sum above adds the activity, coupon, zero and single amounts.
            // RebateMoney is printed as its own line but is not part of that sum, which feeds both
            // the remaining and payable amounts below.
            if (order.RebateMoney > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"折扣优惠"}:{order.RebateMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.SingleAmount > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"整单优惠"}:{order.SingleAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.ZeroAmount > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"抹零优惠"}:{order.ZeroAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.ActivityAmount > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"活动优惠"}:{order.ActivityAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.CouponAmount > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"优惠券优惠"}:{order.CouponAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            // An order whose Type equals Opening shows what was already paid and, if positive,
            // DiscountMoney less preferentialMoney less totalMoney. For DiscountMoney 200,
            // discounts of 20 and 100 paid, 剩余应付 is 80.
            if (order.Type == (int)VenessConsumeOrderTypeEnum.Opening)
            {
                //已付金额
                contentStr.Append(SetLeftAlignText($"{"已付金额"}:{totalMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
                decimal remainMoney = order.DiscountMoney - preferentialMoney - totalMoney;
                if (remainMoney > 0)
                {
                    contentStr.Append(SetLeftAlignText($"{"剩余应付"}:{remainMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            //应付
            decimal payableMoney = order.DiscountMoney - preferentialMoney;
            // The payable line prints only for Type values above Opening and only when positive.
            // An Opening order therefore shows the remaining amount rather than the payable one.
            if (payableMoney > 0 && order.Type > (int)VenessConsumeOrderTypeEnum.Opening)
            {
                contentStr.Append(SetLeftAlignText($"{"应付金额"}:{payableMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            //付款详情
            if (order.Payments != null && order.Payments.Count > 0)
            {
                foreach (var item in order.Payments)
                {
                    // Zero or negative payments are skipped here. Cash change is not split out as
                    // it is in the other layouts.
                    if (item.PayAmount > 0)
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            if (order.TotalPoint > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{order.TotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }
        #endregion 消费订单[场地]

        #region 消费订单[油品]
        /// <summary>
        /// 油品消费订单打印
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        private static string PrintOilsTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, List<GiveawayInfoOutputDto> giveaway, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintOilsDetailContent(details, pageWidth));
            contentStr.Append(PrintSplitLine(pageWidth));
            //订单
            contentStr.Append(PrintOilsContent(order, ticketType, pageWidth));
            // The split line before the gift table appears only when there are gifts.
            // PrintOilsGiveawayDetailContent returns empty otherwise.
            if (giveaway != null && giveaway.Count > 0)
            {
                contentStr.Append(PrintSplitLine(pageWidth));
            }
            //赠送明细
            contentStr.Append(PrintOilsGiveawayDetailContent(giveaway, pageWidth));
            return contentStr.ToString();
        }
        /// <summary>
        /// 油品消费订单明细打印
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintOilsDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                foreach (var item in details)
                {
                    // Each oil detail prints its own block. The activity text has m³ replaced by
                    // 立方米 and is not cut to the page width.
                    if (!string.IsNullOrEmpty(item.ActivityInfo))
                    {
                        contentStr.Append(SetLeftAlignText($"{"今日活动"}:{item.ActivityInfo.Replace("m³", "立方米")}"));
                    }
                    // The gun number and oil name are padded after their labels to a third of the
                    // numeric page width value.
                    contentStr.Append(SetLeftAlignText($"{"油枪"}:{item.OilGunNum.PadRightChar(nameLenth)}"));
                    contentStr.Append(SetLeftAlignText($"{"油品"}:{item.GoodsName.PadRightChar(nameLenth)}"));
                    var meaUnit = item.MeasureUnit ?? "";
                    // The cubic-metre symbol is spelled out as 立方米, as in the activity text above.
                    if (meaUnit.Equals("m³"))
                    {//修改单位
                        meaUnit = "立方米";
                    }
                    // Price and discounted price use plain ToString rather than RemoveZero and
                    // carry a 元/unit suffix. The discounted price line appears only when it
                    // differs from Price.
                    contentStr.Append(SetLeftAlignText($"{"单价"}:{item.Price.ToString()}{"元/" + meaUnit}"));
                    if (item.DiscountPrice != item.Price)
                    {//折后单价不等于单价 则显示
                        contentStr.Append(SetLeftAlignText($"{"折后单价"}:{item.DiscountPrice.ToString()}{"元/" + meaUnit}"));
                    }
                    contentStr.Append(SetLeftAlignText($"{"数量".ToString()}:{item.Number.RemoveZero() + meaUnit}"));
                }
            }
            return contentStr.ToString();
        }

        /// <summary>
        /// 油品消费订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintOilsContent(PrintOrderDto order, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // The oil totals share GetConsumeDrawInfo and the cash change handling of the goods
            // layout, without the item-count line.
            GetConsumeDrawInfo(order, pageWidth, ref contentStr);
            if (order.Payments != null && order.Payments.Count > 0)
            {
                foreach (var item in order.Payments)
                {
                    if (item.PaymentName == "现金")
                    {
                        decimal giveChange = 0;//找零金额
                        if (!string.IsNullOrEmpty(item.PayContent))
                        {
                            giveChange = Convert.ToDecimal(item.PayContent);
                        }
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{(item.PayAmount + giveChange).RemoveZero()}".SubStringByByte((int)pageWidth)));
                        if (giveChange > 0)
                        {
                            contentStr.Append(SetLeftAlignText($"{item.PaymentName}找零:{giveChange.RemoveZero()}".SubStringByByte((int)pageWidth)));
                        }
                    }
                    else
                    {
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    }
                }
            }
            if (order.TotalPoint > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{order.TotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }

        /// <summary>
        /// 油品订单赠送商品明细
        /// </summary>
        /// <param name="giveaway"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintOilsGiveawayDetailContent(List<GiveawayInfoOutputDto> giveaway, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // The gift table uses two columns at half the numeric page width value. Each name line
            // is followed by a row with a blank first column and the gift count.
            int nameLenth = (int)pageWidth / 2;
            if (giveaway != null && giveaway.Any())
            {
                contentStr.Append(SetLeftAlignText(string.Format("{0}{1}", "赠品名称".PadRightChar(nameLenth), "数量")));
                foreach (var item in giveaway)
                {
                    // The name line comes from CommonTool.GetGoodsNameStr, given the gift's name
                    // and goods type.
                    contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsNameStr(item.GoodsName, item.GoodsType)));
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}", "".ToString().PadRightChar(nameLenth), item.GiveawayNum.RemoveZero())));
                }
            }
            return contentStr.ToString();
        }

        #endregion 消费订单[油品]
        #region 余额充值

        private static string PrintTopUpTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {

            StringBuilder contentStr = new StringBuilder();
            // A top-up receipt shows the amount charged, the bonus only when positive, and the
            // amount credited. Each comes from its own order field rather than being computed
            // here.
            contentStr.Append(SetLeftAlignText($"{"充值金额"}:{order.TotalMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (order.GiveMoney > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"赠送金额"}:{order.GiveMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            contentStr.Append(SetLeftAlignText($"{"到账金额"}:{order.RealMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));

            foreach (var item in order.Payments)
            {
                // Same cash handling as the consume layout: the tendered amount goes on the 现金
                // line and the change on its own line when positive.
                if (item.PaymentName == "现金")
                {
                    decimal giveChange = 0;//找零金额
                    if (!string.IsNullOrEmpty(item.PayContent))
                    {
                        giveChange = Convert.ToDecimal(item.PayContent);
                    }
                    contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{(item.PayAmount + giveChange).RemoveZero()}".SubStringByByte((int)pageWidth)));
                    if (giveChange > 0)
                    {
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}找零:{giveChange.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    }
                }
                else
                {
                    contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            //积分
            if (order.GivePoint > 0)
            {
                // Top-up points come from GivePoint, whereas the consume layouts read TotalPoint.
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{order.GivePoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }

        #endregion 余额充值

        #region 充次

        /// <summary>
        /// 充次
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        private static string PrintRechargeCountTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            // Prints the detail table, a split line that appears even with no details, then the
            // count, totals and payments.
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintRechargeCountDetailContent(details, pageWidth));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(PrintRechargeCountContent(order, ticketType, pageWidth));
            return contentStr.ToString();
        }


        /// <summary>
        /// 充次明细
        /// </summary>
        /// <returns></returns>
        private static string PrintRechargeCountDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "折后价".PadRightChar(nameLenth), "数量".PadRightChar(nameLenth), "金额")));
                foreach (var item in details)
                {
                    var meaUnit = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                    contentStr.Append(SetLeftAlignText(item.GoodsName));
                    // The count column shows Number with its unit only when IsLimit is exactly 1,
                    // and 不限次 for any other value. The price column is padded to a third of the
                    // numeric page width value.
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar((nameLenth)), item.IsLimit == 1 ? (item.Number.RemoveZero() + meaUnit).PadRightChar(nameLenth) : "不限次".PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                }
            }
            return contentStr.ToString();
        }

        /// <summary>
        /// 充次订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintRechargeCountContent(PrintOrderDto order, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            //商品数量
            if (order.TotalNum > 0)
            {
                // The recharge count line appears only when TotalNum is above zero.
                contentStr.Append(SetLeftAlignText($"{"充次数量"}:{order.TotalNum.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            GetConsumeDrawInfo(order, pageWidth, ref contentStr);
            if (order.Payments != null && order.Payments.Count > 0)
            {
                foreach (var item in order.Payments)
                {
                    if (item.PaymentName == "现金")
                    {
                        decimal giveChange = 0;//找零金额
                        if (!string.IsNullOrEmpty(item.PayContent))
                        {
                            giveChange = Convert.ToDecimal(item.PayContent);
                        }
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{(item.PayAmount + giveChange).RemoveZero()}".SubStringByByte((int)pageWidth)));
                        if (giveChange > 0)
                        {
                            contentStr.Append(SetLeftAlignText($"{item.PaymentName}找零:{giveChange.RemoveZero()}".SubStringByByte((int)pageWidth)));
                        }
                    }
                    else
                    {
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    }
                }
            }
            // Points print only when MemID differs from CompID and TotalPoint is positive.
            if (order.MemID != order.CompID && order.TotalPoint > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{order.TotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }



        #endregion 充次

        #region 会员延期

        private static string PrintMemberDelayTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // delayTime stays empty when the new expiry is not after the old one, giving a 延期时间:
            // line with nothing after the colon.
            var delayTime = string.Empty;
            var delayDtime = order.DelayTime; //延期后有效期
            var lossDate = order.PassDate;
            // A DelayTime of zero or less means no expiry, which prints as 永久有效 on both the delay
            // and expiry lines.
            if (delayDtime > 0)
            {
                // PassDate and DelayTime are yyyyMMdd integers. Each is parsed exactly,
                // reformatted and parsed again, and the whole-day difference becomes the delay. If
                // DelayTime is 30 days after PassDate, the line reads 延期时间:30天. A value that is
                // not an eight-digit date in that form makes ParseExact throw.
                var dateTime = DateTime.TryParse(DateTime.ParseExact(lossDate.ToString(), "yyyyMMdd", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd"), out DateTime dBeTime);
                var edateTime = DateTime.TryParse(DateTime.ParseExact(delayDtime.ToString(), "yyyyMMdd", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd"), out DateTime dEndTime);
                var ts = dEndTime.Subtract(dBeTime);
                if (ts.TotalDays > 0)
                {
                    delayTime = delayTime + ts.TotalDays.ToString() + "天";
                }
            }
            else
            {
                delayTime = "永久有效";
            }
            contentStr.Append(SetLeftAlignText($"{"延期时间"}:{delayTime}".SubStringByByte((int)pageWidth)));
            // The expiry date is shown as yyyy-MM-dd, parsed again from DelayTime, or 永久有效 when
            // DelayTime is not positive.
            contentStr.Append(SetLeftAlignText($"{"到期时间"}:{(delayDtime > 0 ? DateTime.ParseExact(delayDtime.ToString(), "yyyyMMdd", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd") : "永久有效")}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"应付金额"}:{order.Money.RemoveZero()}".SubStringByByte((int)pageWidth)));
            // The payment label depends only on MoneyType: PayTypeEnum.Cash gives 现金支付 and any
            // other value gives 余额支付. Both this line and 应付金额 show order.Money.
            contentStr.Append(SetLeftAlignText($"{(order.MoneyType == (int)PayTypeEnum.Cash ? "现金支付" : "余额支付")}:{order.Money.RemoveZero()}".SubStringByByte((int)pageWidth)));
            return contentStr.ToString();
        }
        #endregion 会员延期

        #region 会员余额提现
        private static string PrintMemberMoneyWithdrawalTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // Withdrawal tickets print the requested and deducted amounts straight from
            // WithdrawQuota and DeductQuota, with no payment lines.
            contentStr.Append(SetLeftAlignText($"{"提现金额"}:{order.WithdrawQuota.RemoveZero()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"扣除金额"}:{order.DeductQuota.RemoveZero()}".SubStringByByte((int)pageWidth)));
            return contentStr.ToString();
        }
        #endregion 会员余额提现

        #region 会员卡间余额转账


        private static string PrintMoneyTransferTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {

            StringBuilder contentStr = new StringBuilder();
            // Transfer tickets print the target card, then order.Money twice, once as transferred
            // and once as credited, without RemoveZero.
            contentStr.Append(SetLeftAlignText($"{"转入卡号"}:{order.CardID}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"转入金额"}:{order.Money}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"到账金额"}:{order.Money}".SubStringByByte((int)pageWidth)));
            return contentStr.ToString();
        }
        #endregion 会员卡间余额转账
        #region 积分调整

        /// <summary>
        /// 积分调整
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        private static string PrintPointAdjustTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // ChangeType 0 prints the points added and 1 prints the points deducted. Every other
            // value prints only 积分清零 without an amount. The balance after the change follows in
            // every case.
            switch (order.ChangeType)
            {
                case 0://增加
                    contentStr.Append(SetLeftAlignText($"{"增加积分"}:{order.ChangePoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    break;
                case 1://扣除
                    contentStr.Append(SetLeftAlignText($"{"扣除积分"}:{order.ChangePoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    break;
                default://清零
                    contentStr.Append(SetLeftAlignText("积分清零".SubStringByByte((int)pageWidth)));
                    break;
            }
            contentStr.Append(SetLeftAlignText($"{"变动后积分"}:{order.EndPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            return contentStr.ToString();
        }

        #endregion 积分调整


        #region 餐饮预付

        private static string PrintConsumeRestingTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            // The prepaid restaurant ticket shows the detail tables, a split line, and the count
            // and payable amount, with no payment lines.
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintConsumeRestingDetailContent(details, pageWidth));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(PrintConsumeRestingContent(order, ticketType, pageWidth));
            return contentStr.ToString();
        }


        /// <summary>
        /// 餐饮消费订单明细打印
        /// </summary>
        /// <returns></returns>
        private static string PrintConsumeRestingDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                // Unlike the other detail tables, time-billed details are included in this goods
                // table.
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TimeBilling || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                {//有商品 充值 项目

                    //有上门服务的项目商品
                    var isServer = details.Any(p => p.GoodsType == (int)GoodsTypeEnum.TimeBilling);
                    var durationStr = isServer ? "数量/时长" : "数量";
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "折后价".PadRightChar(nameLenth), durationStr.PadRightChar(nameLenth), "金额")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TimeBilling || p.GoodsType == (int)GoodsTypeEnum.TopUp).ToList())
                    {
                        var meaUnitConsume = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                        var showSize = item.Number.RemoveZero() + meaUnitConsume;
                        // For a time-billed row, the quantity column shows ChargingDuration
                        // instead of number and unit.
                        if (item.GoodsType == (int)GoodsTypeEnum.TimeBilling)
                        {
                            showSize = item.ChargingDuration;
                        }
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), showSize.PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                    }
                }
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Card))
                {//有次卡商品
                    // The split line before the card table checks goods, recharge and top-up but
                    // not time-billed. A ticket with only time-billed and card details therefore
                    // has no line between the two tables.
                    if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                    {
                        contentStr.Append(PrintSplitLine(pageWidth));
                    }
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "商品名称".PadRightChar(nameLenth), "次数".PadRightChar(nameLenth), "剩余")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Card).ToList())
                    {
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "".ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + item.MeasureUnit).PadRightChar(nameLenth), item.IsLimit == (int)IsLimitEnum.Yes ? item.OverCount.RemoveZero() : "不限次")));
                    }
                }
            }
            return contentStr.ToString();
        }

        /// <summary>
        /// 消费订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintConsumeRestingContent(PrintOrderDto order, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            contentStr.Append(SetLeftAlignText($"{"商品总数"}:{order.TotalNum.RemoveZero()}".SubStringByByte((int)pageWidth)));
            //应付金额
            var payMoney = order.DiscountMoney - (order.ActivityAmount + order.CouponAmount + order.ZeroAmount + order.SingleAmount);
            // Payable is DiscountMoney less the activity, coupon, zero and single amounts. For
            // DiscountMoney 120 with 10 activity and 2 zero, it prints 108.
            contentStr.Append(SetLeftAlignText($"{"应付金额"}:{payMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            return contentStr.ToString();
        }
        #endregion 餐饮预付

        #region 快速开单

        /// <summary>
        /// 快速开单订单打印
        /// </summary>
        /// <param name="details"></param>
        /// <param name="pageWidth"></param>
        private static string PrintQuickCountTicketContent(List<OrderDetailPrintOutputDto> details, TicketTypeEnum ticketType, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            //次卡部分（不支持销卡，过期等不能打印）
            if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Card))
            {//次卡数据展示
                // Only count-card details are printed. Any other detail type on a QuickCount
                // ticket is left out.
                contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "商品名称".PadRightChar(nameLenth), "次数".PadRightChar(nameLenth), "剩余")));
                foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Card).ToList())
                {
                    contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                    // The count column here is Number alone, with no measure unit appended.
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "".ToString().PadRightChar(nameLenth), item.Number.RemoveZero().PadRightChar(nameLenth), item.IsLimit == (int)IsLimitEnum.Yes ? item.OverCount.RemoveZero() : "不限次")));
                }
            }

            return contentStr.ToString();
        }

        #endregion 快速开单

        #region 售卡

        private static string PrintSellingCardTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // The amount paid comes from CardMoney. Payment lines follow, with cash change split
            // out as in the other layouts.
            contentStr.Append(SetLeftAlignText($"{"实付金额"}:{order.CardMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));

            if(order.Payments!=null&& order.Payments.Count > 0)
            {
                foreach (var item in order.Payments)
                {
                    if (item.PaymentName == "现金")
                    {
                        decimal giveChange = 0;//找零金额
                        if (!string.IsNullOrEmpty(item.PayContent))
                        {
                            giveChange = Convert.ToDecimal(item.PayContent);
                        }
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{(item.PayAmount + giveChange).RemoveZero()}".SubStringByByte((int)pageWidth)));
                        if (giveChange > 0)
                        {
                            contentStr.Append(SetLeftAlignText($"{item.PaymentName}找零:{giveChange.RemoveZero()}".SubStringByByte((int)pageWidth)));
                        }
                    }
                    else
                    {
                        contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                    }
                }
            }
          
            return contentStr.ToString();
        }

        #endregion 售卡

        /// <summary>
        /// 小程序--------------快速开单打印
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintMpQuickConsumeTicketContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // Mini-program quick pay shows DiscountMoney as the payable amount. Each payment is
            // labelled by its plain name, without the 支付 suffix or change handling.
            contentStr.Append(SetLeftAlignText($"{"应付金额"}:{order.DiscountMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            foreach (var item in order.Payments)
            {
                contentStr.Append(SetLeftAlignText($"{item.PaymentName}:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.TotalPoint > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{order.TotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }

        #region 小程序商品消费订单
        /// <summary>
        /// 小程序商品消费订单打印内容
        /// </summary>
        /// <returns></returns>
        private static string PrintMpGoodsConsumeTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            // Prints the detail tables, a split line that always appears, then the mini-program
            // totals.
            StringBuilder contentStr = new StringBuilder();
            //消费明细
            contentStr.Append(PrintMpConsumeOrderDetailContent(details, pageWidth));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(PrintMpConsumeOrderContent(order, pageWidth));
            return contentStr.ToString();
        }
        /// <summary>
        /// 小程序消费订单明细打印
        /// </summary>
        /// <returns></returns>
        private static string PrintMpConsumeOrderDetailContent(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            int nameLenth = (int)pageWidth / 3;
            if (details != null && details.Count > 0)
            {
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                {//有商品 充值 项目
                    // The mini-program goods table labels its third column 合计 and prints no item
                    // count.
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "单价".PadRightChar(nameLenth), "数量".PadRightChar(nameLenth), "合计")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp).ToList())
                    {
                        var meaUnitConsume = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + meaUnitConsume).PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                    }
                }
                if (details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Card))
                {//有次卡商品
                    // Cards here always show OverCount as the remaining value. The IsLimit test
                    // used by the other card tables is not applied, and there is no split line
                    // between the two tables.
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "名称".PadRightChar(nameLenth), "次数".PadRightChar(nameLenth), "剩余")));
                    foreach (var item in details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Card).ToList())
                    {
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "".ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + item.MeasureUnit).PadRightChar(nameLenth), item.OverCount.RemoveZero())));
                    }
                }
            }
            return contentStr.ToString();
        }
        /// <summary>
        /// 小程序消费订单打印
        /// </summary>
        /// <returns></returns>
        private static string PrintMpConsumeOrderContent(PrintOrderDto order, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // Lines in this block use the full-width colon ：, unlike the ASCII colon used
            // elsewhere.
            contentStr.Append(SetLeftAlignText($"{"商品合计"}：{order.DiscountMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));

            //运费
            if (order.Postage > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"运费"}：{order.Postage.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            // The order total adds postage to DiscountMoney, and payable subtracts all four
            // discount amounts from that total. For DiscountMoney 50, postage 6, activity 3 and
            // coupon 5, it prints 订单总计 56, 优惠金额 8 and 应付金额 48.
            var orderTotalMoney = order.DiscountMoney + order.Postage;
            contentStr.Append(SetLeftAlignText($"{"订单总计"}：{orderTotalMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(PrintSplitLine(pageWidth));
            //优惠
            var preferentialMoney = order.ActivityAmount + order.CouponAmount + order.SingleAmount + order.ZeroAmount;
            if (preferentialMoney > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"优惠金额"}：{preferentialMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            contentStr.Append(SetLeftAlignText($"{"应付金额"}：{(order.DiscountMoney + order.Postage - preferentialMoney).RemoveZero()}".SubStringByByte((int)pageWidth)));
            // Payments are printed by name and amount only.
            foreach (var item in order.Payments)
            {
                contentStr.Append(SetLeftAlignText($"{item.PaymentName}：{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }
        #endregion 小程序商品消费订单

        #region 餐饮点菜订单
        /// <summary>
        /// 餐饮点菜订单打印
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintRestaurantConsumeTicketContent(TicketMsg ticketMsg, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();

            // This layout writes its own markup instead of the alignment helpers, so each line
            // carries its own <BR>. The shop name is centred and bold, with a blank line after it.
            if (!string.IsNullOrWhiteSpace(ticketMsg.order.ShopName))
            {//店铺名称
                contentStr.Append($"<C><B>{ticketMsg.order.ShopName}</B></C><BR><BR>");
            }
            if (ticketMsg.template.top != null && ticketMsg.template.top.Count > 0)
            {
                foreach (TicketField field in ticketMsg.template.top)
                {
                    //台号或叫号 打印不同的抬头
                    if (field.key == "DeskNo" && !string.IsNullOrWhiteSpace(field.value))
                    {
                        // DeskNo and CallNo print bold headings only when their values are
                        // non-blank. BillCode and CreateTime print even when empty, and top fields
                        // with any other key are skipped.
                        contentStr.Append($"<B>台号：{field.value}</B><BR><BR>");
                    }
                    else if (field.key == "CallNo" && !string.IsNullOrWhiteSpace(field.value))
                    {
                        contentStr.Append($"<B>叫号：{field.value}</B><BR><BR>");
                    }
                    else if (field.key == "BillCode")
                    {//订单号
                        contentStr.Append($"单号：{field.value}</B><BR>");
                    }
                    else if (field.key == "CreateTime")
                    {//订单时间
                        contentStr.Append($"时间：{field.value}</B><BR>");
                    }
                }
            }
            contentStr.Append(PrintSplitLine(pageWidth));
            // Two columns at half the numeric page width value: the name on its own line, then a
            // row whose quantity is pushed right by PadLeftChar under the 数量 heading.
            int nameLenth = (int)pageWidth / 2;
            if (ticketMsg.details != null && ticketMsg.details.Count > 0)
            {
                contentStr.Append(string.Format("{0}{1}<BR>", "名称".PadRightChar(nameLenth), "数量".PadLeftChar(nameLenth)));
                // All five listed goods types print in one list, without the separate card table
                // used by the other layouts.
                foreach (var item in ticketMsg.details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.Card || p.GoodsType == (int)GoodsTypeEnum.TopUp || p.GoodsType == (int)GoodsTypeEnum.TimeBilling).ToList())
                {
                    contentStr.Append(string.Format("{0}<BR>", CommonTool.GetGoodsName(item)));
                    contentStr.Append(string.Format("{0}{1}<BR>", "".PadRightChar(nameLenth), item.Number.RemoveZero().PadLeftChar(nameLenth)));
                }
            }
            // After this split line, the count sums Number only over details whose IsWeighable is
            // 0, so weighed items are left out of 商品合计.
            contentStr.Append(PrintSplitLine(pageWidth));
            //计算商品总数
            contentStr.Append($"商品合计：{ticketMsg.details.Where(it=>it.IsWeighable==0).Sum(it => it.Number).RemoveZero()}<BR>");
            // Any IsResting value other than 1 marks the order as unpaid in bold.
            if (ticketMsg.order.IsResting != 1)
            {//未预付则显示
                contentStr.Append("<B>订单未支付</B><BR>");
            }
            contentStr.Append(PrintSplitLine(pageWidth));
            // The remark is printed bold even when empty. The three line breaks after it add to
            // the feed lines PrintTicketMsg appends.
            contentStr.Append($"<B>" + $"备注：{ticketMsg.order.Remark}" + "</B><BR><BR><BR>");
            return contentStr.ToString();
        }
        #endregion 餐饮点菜订单

        #region 号码凭据订单
        /// <summary>
        /// 号码凭据订单打印
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintChowlineConsumeTicketContent(ChowlineOrderTicketDto ticketMsg, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();

            // Every line is centred except TicketContent, which is left-aligned and not cut to the
            // page width.
            if (!string.IsNullOrWhiteSpace(ticketMsg.ShopName))
            {//店铺名称
                contentStr.Append(SetCenterAlignText(ticketMsg.ShopName));
            }
            if (!string.IsNullOrWhiteSpace(ticketMsg.ChowlineNo))
            {//号码凭据
                // The number line joins ClassName and ChowlineNo with nothing between them. For
                // ClassName A and ChowlineNo 12, it reads 您的号码：A12.
                string resultStr = "您的号码：{0}";
                string noName = "";
                if (!string.IsNullOrWhiteSpace(ticketMsg.ClassName))
                {
                    noName += ticketMsg.ClassName;
                }
                if (!string.IsNullOrWhiteSpace(ticketMsg.ChowlineNo))
                {
                    noName += ticketMsg.ChowlineNo;
                }
                resultStr = string.Format(resultStr, noName);
                contentStr.Append(SetCenterAlignText(resultStr));
            }
            // The people line appears only when PeopleCount is above zero. BeforeOrderCount is
            // printed as given, zero included.
            if (ticketMsg.PeopleCount > 0)
            {//总用餐人数
                string peopleStr = "人数：{0}，您前面还有{1}桌在等待";
                peopleStr = string.Format(peopleStr, ticketMsg.PeopleCount, ticketMsg.BeforeOrderCount);
                contentStr.Append(SetCenterAlignText(peopleStr));
            }
            if (!string.IsNullOrWhiteSpace(ticketMsg.CreateTime))
            {//创建时间
                contentStr.Append(SetCenterAlignText(ticketMsg.CreateTime));
            }
            if (!string.IsNullOrWhiteSpace(ticketMsg.TicketContent))
            {//补充小票信息
                contentStr.Append(SetLeftAlignText(ticketMsg.TicketContent));
            }

            return contentStr.ToString();
        }
        #endregion 号码凭据订单

        #region 线上订单小票接单前打印

        /// <summary>
        /// 打印微信小票
        /// </summary>
        /// <param name="TicketJson">小票信息</param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintOnlineOrderTicketContent(string TicketJson, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // Online-order tickets carry their own JSON shape. A null ticket, template, order or
            // details makes this return the empty string, though PrintTicketMsg still appends the
            // feed lines and cut tag after it.
            TicketCloudTemplateConfigDto ticket = JsonConvert.DeserializeObject<TicketCloudTemplateConfigDto>(TicketJson);//解析小票内容
            int nameLenth = (int)pageWidth / 3;
            if (ticket == null || ticket.template == null || ticket.order == null || ticket.details == null)
            {
                return "";
            }
            if (ticket.template.header != null)
            {//页眉
                foreach (TicketField field in ticket.template.header)
                {
                    field.align = "center";
                    contentStr.Append(PrintNoTitleTicketField(field, pageWidth));
                }
            }
            // Top fields with a value print as name:value cut to the page width, without looking
            // at enable or align. The split line after them prints only when top is not null.
            if (ticket.template.top != null)
            {//页头
                foreach (TicketField field in ticket.template.top)
                {
                    if (!string.IsNullOrEmpty(field.value))
                    {
                        contentStr.Append(SetLeftAlignText($"{field.name}:{field.value}".SubStringByByte((int)pageWidth)));
                    }
                }
                contentStr.Append(PrintSplitLine(pageWidth));
            }
            if (ticket.details != null && ticket.details.Any())
            {
                // Here the split line closes the goods table itself, and the card table follows
                // with no separator of its own.
                if (ticket.details.Any(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp))
                {//有商品 充值 项目
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "单价".PadRightChar(nameLenth), "数量".PadRightChar(nameLenth), "金额")));
                    foreach (var item in ticket.details.Where(p => p.GoodsType == (int)GoodsTypeEnum.GoodsClass || p.GoodsType == (int)GoodsTypeEnum.Recharge || p.GoodsType == (int)GoodsTypeEnum.TopUp).ToList())
                    {
                        var meaUnitConsume = string.IsNullOrEmpty(item.MeasureUnit) ? "" : item.MeasureUnit;
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", item.DiscountPrice.RemoveZero().ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + meaUnitConsume).PadRightChar(nameLenth), item.TotalMoney.RemoveZero())));
                    }
                    contentStr.Append(PrintSplitLine(pageWidth));
                }
                if (ticket.details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Card))
                {//有次卡商品
                    contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "商品名称".PadRightChar(nameLenth), "次数".PadRightChar(nameLenth), "剩余")));
                    foreach (var item in ticket.details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Card).ToList())
                    {
                        contentStr.Append(SetLeftAlignText(CommonTool.GetGoodsName(item)));
                        contentStr.Append(SetLeftAlignText(string.Format("{0}{1}{2}", "".ToString().PadRightChar(nameLenth), (item.Number.RemoveZero() + item.MeasureUnit).PadRightChar(nameLenth), item.IsLimit == (int)IsLimitEnum.Yes ? item.OverCount.RemoveZero() : "不限次")));
                    }
                }
            }
            // TotalNum is printed without RemoveZero. Payable is DiscountMoney less the four
            // discount amounts, and payments print without cash change handling.
            contentStr.Append(SetLeftAlignText($"{"商品总数"}:{ticket.order.TotalNum}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"消费金额"}:{ticket.order.DiscountMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            decimal preferentialMoney = ticket.order.ActivityAmount + ticket.order.CouponAmount + ticket.order.ZeroAmount + ticket.order.SingleAmount;
            if (preferentialMoney > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"优惠金额"}:{preferentialMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            decimal goodsPayableMoney = ticket.order.DiscountMoney - preferentialMoney;
            contentStr.Append(SetLeftAlignText($"{"应付金额"}:{goodsPayableMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.order.Payments != null)
            {
                foreach (var item in ticket.order.Payments)
                {
                    contentStr.Append(SetLeftAlignText($"{item.PaymentName}支付:{item.PayAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            if (ticket.order.TotalPoint > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"获得积分"}:{ticket.order.TotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            contentStr.Append(PrintSplitLine(pageWidth));
            // Bottom fields with an empty value are skipped before PrintTicketField, which also
            // checks enable. The footer prints only with a non-empty value, centred.
            if (ticket.template.bottom != null)
            {//页尾
                foreach (TicketField field in ticket.template.bottom)
                {
                    if (!string.IsNullOrEmpty(field.value))
                    {
                        contentStr.Append(PrintTicketField(field, pageWidth));
                    }
                }
            }
            if (ticket.template.footer != null)
            {//页底
                if (!string.IsNullOrEmpty(ticket.template.footer.value))
                {
                    ticket.template.footer.align = "center";
                    contentStr.Append(PrintNoTitleTicketField(ticket.template.footer, pageWidth));
                }
            }
            // Support prints centred after a blank line whenever it is present, even if its value
            // is empty.
            if (ticket.template.support != null)
            {//落款 技术支持
                contentStr.Append(SetBr());
                ticket.template.support.align = "center";
                contentStr.Append(PrintNoTitleTicketField(ticket.template.support, pageWidth));
            }
            return contentStr.ToString();
        }

        #endregion 线上订单小票接单前打印

        #region 交班打印

        /// <summary>
        /// 服务端交班打印
        /// </summary>
        /// <param name="TicketJson"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintShiftTurnOverTicketContent(string TicketJson, eTicketPageWidth pageWidth)
        {
            StringBuilder contentStr = new StringBuilder();
            // The shift handover report is read into UserShiftTurnoverStatisticsDto. Its sections
            // come in a fixed order separated by split lines, and each detail list adds one
            // name:amount line per entry when the list is not null.
            UserShiftTurnoverStatisticsDto ticket = JsonConvert.DeserializeObject<UserShiftTurnoverStatisticsDto>(TicketJson);
            contentStr.Append(SetCenterAlignText(ticket.ShopName));
            contentStr.Append(SetLeftAlignText($"{"操作员"}:{ticket.MasterName}".SubStringByByte((int)pageWidth)));
            // StatisticalTime and TurnOverTime are numbers turned into text and then formatted by
            // NumberToDate.
            contentStr.Append(SetLeftAlignText($"{"开始时间"}:{ticket.StatisticalTime.ToString().NumberToDate()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"结束时间"}:{ticket.TurnOverTime.ToString().NumberToDate()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(SetLeftAlignText($"{"新增会员"}:{ticket.OpenCardNum}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"售卡工本费"}:{ticket.SaleCardAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.SaleCardDetail != null)
            {
                foreach (var item in ticket.SaleCardDetail)
                {
                    contentStr.Append(SetLeftAlignText($"{item.name}:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            contentStr.Append(SetLeftAlignText($"{"延期金额"}:{ticket.MemberDelayTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.MemberDelayDetail != null)
            {
                foreach (var item in ticket.MemberDelayDetail)
                {
                    contentStr.Append(SetLeftAlignText($"{item.name}:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(SetLeftAlignText($"{"充值总额"}:{ticket.TopUpTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(SetLeftAlignText($"{"赠送金额"}:{ticket.TopUpGiveAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.TopUpDetail != null)
            {
                foreach (var item in ticket.TopUpDetail)
                {
                    contentStr.Append(SetLeftAlignText($"{item.name}:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            contentStr.Append(SetLeftAlignText($"{"余额提现"}:{ticket.WithdrawalCashTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(SetLeftAlignText($"{"充次总额"}:{ticket.RechargeCountTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.RechargeCountDetail != null)
            {
                foreach (var item in ticket.RechargeCountDetail)
                {
                    contentStr.Append(SetLeftAlignText($"{item.name}:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            //充次优惠
            if (ticket.RechargeCountPreferentialDetail != null)
            {
                // The recharge-count and consume discount blocks print all four amounts, zeros
                // included, whenever their detail object exists.
                contentStr.Append(SetLeftAlignText($"{"折扣优惠"}:{ticket.RechargeCountPreferentialDetail.DiscountAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                contentStr.Append(SetLeftAlignText($"{"整单优惠"}:{ticket.RechargeCountPreferentialDetail.SingleAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                contentStr.Append(SetLeftAlignText($"{"抹零金额"}:{ticket.RechargeCountPreferentialDetail.ZeroAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                contentStr.Append(SetLeftAlignText($"{"优惠券优惠"}:{ticket.RechargeCountPreferentialDetail.CouponAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(SetLeftAlignText($"{"消费总额"}:{ticket.ConsumeTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.ConsumeDetail != null)
            {
                foreach (var item in ticket.ConsumeDetail)
                {
                    contentStr.Append(SetLeftAlignText($"{item.name}:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            //优惠
            if (ticket.PreferentialDetail != null)
            {
                contentStr.Append(SetLeftAlignText($"{"折扣优惠"}:{ticket.PreferentialDetail.DiscountAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                contentStr.Append(SetLeftAlignText($"{"整单优惠"}:{ticket.PreferentialDetail.SingleAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                contentStr.Append(SetLeftAlignText($"{"抹零金额"}:{ticket.PreferentialDetail.ZeroAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                contentStr.Append(SetLeftAlignText($"{"优惠券优惠"}:{ticket.PreferentialDetail.CouponAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            //运费统计
            if (ticket.PostageTotalAmount > 0)
            {
                // Postage appears only when positive. The other totals in this report always
                // print.
                contentStr.Append(SetLeftAlignText($"{"运费总额"}:{ticket.PostageTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }

            contentStr.Append(SetLeftAlignText($"{"积分兑换总额"}:{ticket.RedeemTotalPoint.RemoveZero()}".SubStringByByte((int)pageWidth)));
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(SetLeftAlignText($"{"退款总额"}:{ticket.ReturnGoodsTotalAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.ReturnGoodsDetail != null)
            {
                foreach (var item in ticket.ReturnGoodsDetail)
                {
                    contentStr.Append(SetLeftAlignText($"{item.name}:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            //综合总收入统计
            contentStr.Append(PrintSplitLine(pageWidth));
            contentStr.Append(SetLeftAlignText($"{"综合总收入"}:{ticket.TotalInCome.RemoveZero()}".SubStringByByte((int)pageWidth)));
            if (ticket.TotalInComeDetail != null)
            {
                foreach (var item in ticket.TotalInComeDetail)
                {
                    // Income per channel is labelled with the entry name followed by 总收入.
                    contentStr.Append(SetLeftAlignText($"{item.name}总收入:{item.amount.RemoveZero()}".SubStringByByte((int)pageWidth)));
                }
            }
            if (!string.IsNullOrEmpty(ticket.Remark))
            {//备注
                contentStr.Append(SetLeftAlignText($"{"备注"}:{ticket.Remark}".SubStringByByte((int)pageWidth)));
            }
            return contentStr.ToString();
        }

        #endregion 交班打印

        #region 消费统计
        /// <summary>
        /// 获取打印消费小票参数
        /// </summary>
        /// <param name="order"></param>
        /// <param name="pageWidth"></param>
        /// <param name="contentStr"></param>
        private static void GetConsumeDrawInfo(PrintOrderDto order, eTicketPageWidth pageWidth, ref StringBuilder contentStr)
        {
            // The order total uses plain ToString, while every other amount here goes through
            // RemoveZero.
            contentStr.Append(SetLeftAlignText($"{"订单总额"}:{order.TotalMoney.ToString()}".SubStringByByte(((int)pageWidth))));
            //折扣优惠
            decimal rebateMoney = order.TotalMoney - order.DiscountMoney;
            // The discount saving is TotalMoney less DiscountMoney and prints only when positive.
            if (rebateMoney > 0)
            {
                contentStr.Append(SetLeftAlignText($"{"折扣优惠"}:{rebateMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.ActivityAmount > 0)
            {//活动节日优惠金额
                contentStr.Append(SetLeftAlignText($"{"活动优惠"}:{order.ActivityAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.SingleAmount > 0)
            {//单笔优惠金额
                contentStr.Append(SetLeftAlignText($"{"整单优惠"}:{order.SingleAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.ZeroAmount > 0)
            {//抹零优惠金额
                contentStr.Append(SetLeftAlignText($"{"抹零优惠"}:{order.ZeroAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            if (order.CouponAmount > 0)
            {//优惠券优惠金额
                contentStr.Append(SetLeftAlignText($"{"优惠券优惠"}:{order.CouponAmount.RemoveZero()}".SubStringByByte((int)pageWidth)));
            }
            // The paid amount subtracts the activity, coupon, single and zero amounts from
            // DiscountMoney, not from TotalMoney. For TotalMoney 100, DiscountMoney 90, activity
            // 5, single 2 and zero 0.5, the ticket shows 折扣优惠 10 and 实付金额 82.5.
            decimal handMoney = order.DiscountMoney - order.ActivityAmount - order.CouponAmount - order.SingleAmount - order.ZeroAmount;
            contentStr.Append(SetLeftAlignText($"{"实付金额"}:{handMoney.RemoveZero()}".SubStringByByte((int)pageWidth)));
        }
        #endregion 消费统计

        #region 共用方法
        /// <summary>
        /// 获取小票中带标题的内容
        /// </summary>
        /// <param name="field"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintTicketField(TicketField field, eTicketPageWidth pageWidth)
        {
            string result = string.Empty;
            // Disabled fields return the empty string. Enabled fields with an empty value also
            // print nothing.
            if (field.enable == (int)FieldEnableTypeEnum.Yes)
            {//是否打印
                if (string.IsNullOrEmpty(field.value))
                {//内容为空不打印
                    return "";
                }
                string text = $"{field.name}：{field.value}";
                // The remark field is matched by comparing key with the name of
                // TicketTemplateKeyEnum.Remark, and is wrapped in bold tags. field.key must not be
                // null, because Equals is called on it.
                if (field.key.Equals(TicketTemplateKeyEnum.Remark.ToString()))
                {//备注信息则变大
                    text = $"<B>{field.name}：{field.value}</B>";
                }
                // Any align other than right or center, null included, falls back to left.
                // pageWidth is not used here, so this text is not cut to the page width.
                switch (field.align)
                {//位置
                    case "right":
                        result = SetRightAlignText(text);
                        break;
                    case "center":
                        result = SetCenterAlignText(text);
                        break;
                    case "left":
                    default:
                        result = SetLeftAlignText(text);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取小票中不带标题的内容
        /// </summary>
        /// <param name="field"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        private static string PrintNoTitleTicketField(TicketField field, eTicketPageWidth pageWidth)
        {
            string result = string.Empty;
            if (field.enable == (int)FieldEnableTypeEnum.Yes)
            {//是否打印
                if (string.IsNullOrEmpty(field.value))
                {
                    // A null or empty value is replaced by the empty string on the field object.
                    // An enabled field with no value therefore still prints an empty aligned line
                    // with its line break.
                    field.value = "";
                }
                switch (field.align)
                {//位置
                    case "right":
                        result = SetRightAlignText(field.value.SubStringByByte((int)pageWidth));
                        break;
                    case "center":
                        result = SetCenterAlignText(field.value.SubStringByByte((int)pageWidth));
                        break;
                    case "left":
                    default:
                        result = SetLeftAlignText(field.value.SubStringByByte((int)pageWidth));
                        break;
                }
            }
            return result;
        }


        /// <summary>
        /// 获取打印线
        /// </summary>
        /// <returns></returns>
        private static string PrintSplitLine(eTicketPageWidth pageWidth)
        {
            // The split line is as many '-' characters as the numeric page width value,
            // left-aligned and ending in a line break.
            return SetLeftAlignText("".PadRightChar((int)pageWidth, '-'));
        }
        #endregion 共用方法

        #region 打印指令

        //<C>居中</C>
        //<L>居左</L>
        //<R>居右</R>
        //<BR>换行

        private static string SetLeftAlignText(string value)
        {
            // Every line helper closes its text with <BR>, so callers never add their own break
            // after it.
            StringBuilder str = new StringBuilder();
            str.Append("<L>");
            str.Append(value);
            str.Append("</L>");
            str.Append("<BR>");
            return str.ToString();
        }
        private static string SetCenterAlignText(string value)
        {
            StringBuilder str = new StringBuilder();
            str.Append("<C>");
            str.Append(value);
            str.Append("</C>");
            str.Append("<BR>");
            return str.ToString();
        }
        private static string SetRightAlignText(string value)
        {
            StringBuilder str = new StringBuilder();
            str.Append("<R>");
            str.Append(value);
            str.Append("</R>");
            str.Append("<BR>");
            return str.ToString();
        }
        /// <summary>
        /// A bare line break, used before the support field to leave one blank line.
        /// </summary>
        private static string SetBr()
        {
            StringBuilder str = new StringBuilder();
            str.Append("<BR>");
            return str.ToString();
        }
        private static string SetLOGOIMG(string base64Str)
        {
            // Wraps a base64 string in the LOGO and LC tags, followed by a line break.
            StringBuilder str = new StringBuilder();
            str.Append("<LOGO>");
            str.Append("<LC>");
            str.Append(base64Str);
            str.Append("</LC>");
            str.Append("</LOGO>");
            str.Append("<BR>");
            return str.ToString();
        }
        #endregion
    }
}

/*
 * Builds printer output for a shop's cloud receipt printers: shift-turnover, queue-number and
 * reservation slips as text, voice broadcast payloads for payments, and tag lists for tag-mode
 * printing. The text builders append one aligned line per field through SetCenterAlignText or
 * SetLeftAlignText, passing model.printer each time, and add separators with PrintSplitLine.
 * GetConsumeCallContent picks the broadcast format by printer type: Feie gets a BROADCASTVOICE
 * markup of index codes and values, while Sunmi and HK504 get a plain sentence. PuchTicketMsg_Tag
 * deserializes the JSON ticket by its ticket type, passes it to the matching _Tag builder, then
 * appends line-break and cut tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;

namespace Luck.Utils.Printer
{
    public partial class LuckPrinter
    {
        /// <summary>
        /// 报打小票模式
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static string PrintShiftTurnOverTicketContent(UserShiftTurnoverStatisticsDto ticketMsg, PrinterPushData model)
        {
            // The report is split into blocks by PrintSplitLine: header (shop, operator, start and
            // end time), card sales and delays, top-ups and withdrawals, recharge counts,
            // consumption with postage and points, refunds, then income. Each block's total line
            // is printed even when its detail list is null, so an idle shift still shows every
            // total.
            var printStr = new StringBuilder();
            printStr.Append(SetCenterAlignText(model.printer, ticketMsg.ShopName));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "操作员", ticketMsg.MasterName)));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "开始时间", ticketMsg.StatisticalTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"))));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "结束时间", ticketMsg.TurnOverTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"))));
            printStr.Append(PrintSplitLine(model));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "新增会员", ticketMsg.OpenCardNum)));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "售卡工本费", ticketMsg.SaleCardAmount.RemoveZero())));
            // A null detail list only drops its per-item lines. An empty list prints nothing
            // extra. Each item prints as its own name and amount.
            if (ticketMsg.SaleCardDetail != null)
            {
                foreach (var item in ticketMsg.SaleCardDetail)
                {
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "延期总额", ticketMsg.MemberDelayTotalAmount.RemoveZero())));
            if (ticketMsg.MemberDelayDetail != null)
            {
                foreach (var item in ticketMsg.MemberDelayDetail)
                {
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            printStr.Append(PrintSplitLine(model));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "充值总额", ticketMsg.TopUpTotalAmount.RemoveZero())));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "赠送金额", ticketMsg.TopUpGiveAmount.RemoveZero())));
            if (ticketMsg.TopUpDetail != null)
            {
                foreach (var item in ticketMsg.TopUpDetail)
                {
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }


            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "余额提现", ticketMsg.WithdrawalCashTotalAmount.RemoveZero())));

            printStr.Append(PrintSplitLine(model));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "充次总额", ticketMsg.RechargeCountTotalAmount.RemoveZero())));
            if (ticketMsg.RechargeCountDetail != null)
            {
                foreach (var item in ticketMsg.RechargeCountDetail)
                {
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }
            // When present, this block always prints four lines, even for zero values. Unlike the
            // consumption block below, it has no activity-discount line.
            if(ticketMsg.RechargeCountPreferentialDetail != null)
            {
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "折扣优惠", ticketMsg.RechargeCountPreferentialDetail.DiscountAmount.RemoveZero())));
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "整单优惠", ticketMsg.RechargeCountPreferentialDetail.SingleAmount.RemoveZero())));

                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "抹零金额", ticketMsg.RechargeCountPreferentialDetail.ZeroAmount.RemoveZero())));
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "优惠券优惠", ticketMsg.RechargeCountPreferentialDetail.CouponAmount.RemoveZero())));
            }

            printStr.Append(PrintSplitLine(model));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "消费总额", ticketMsg.ConsumeTotalAmount.RemoveZero())));
            if (ticketMsg.ConsumeDetail != null)
            {
                foreach (var item in ticketMsg.ConsumeDetail)
                {
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }
            // Same layout as the recharge-count discounts, plus an extra 活动优惠 line, for five lines
            // in all.
            if(ticketMsg.PreferentialDetail != null)
            {
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "折扣优惠", ticketMsg.PreferentialDetail.DiscountAmount.RemoveZero())));
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "整单优惠", ticketMsg.PreferentialDetail.SingleAmount.RemoveZero())));

                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "抹零金额", ticketMsg.PreferentialDetail.ZeroAmount.RemoveZero())));
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "活动优惠", ticketMsg.PreferentialDetail.ActivityAmount.RemoveZero())));
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "优惠券优惠", ticketMsg.PreferentialDetail.CouponAmount.RemoveZero())));
            }

            // Postage is the only total printed conditionally. A zero or negative
            // PostageTotalAmount leaves the line out entirely.
            if (ticketMsg.PostageTotalAmount > 0)
            {
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "运费总额", ticketMsg.PostageTotalAmount.RemoveZero())));
            }
            // The points total uses the same RemoveZero formatting as the money amounts and closes
            // the consumption block before the split line.
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "积分兑换总额", ticketMsg.RedeemTotalPoint.RemoveZero())));
            printStr.Append(PrintSplitLine(model));

            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "退款总额", ticketMsg.ReturnGoodsTotalAmount.RemoveZero())));
            if (ticketMsg.ReturnGoodsDetail != null)
            {
                foreach (var item in ticketMsg.ReturnGoodsDetail)
                {
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            printStr.Append(PrintSplitLine(model));
            printStr.Append(SetLeftAlignText(model.printer,
                string.Format("{0}:{1}", "综合总收入", ticketMsg.TotalInCome.RemoveZero())));
            if (ticketMsg.TotalInComeDetail != null)
            {
                foreach (var item in ticketMsg.TotalInComeDetail)
                {
                    // The label gets a fixed suffix, so a detail named 微信 prints as 微信总收入 followed
                    // by its amount, which sets these lines apart from the plain name:amount lines
                    // above.
                    printStr.Append(SetLeftAlignText(model.printer,
                        string.Format("{0}总收入:{1}", item.name, item.amount.RemoveZero())));
                }
            }

            // The remark is the only free-text field and is left out when null or empty. No split
            // line goes before it.
            if (!string.IsNullOrEmpty(ticketMsg.Remark))
            {
                printStr.Append(SetLeftAlignText(model.printer,
                    string.Format("{0}:{1}", "备注", ticketMsg.Remark)));
            }
            // Unlike the chowline and reservation builders, this one appends no NextLine feed at
            // the end.
            return printStr.ToString();
        }

        /// <summary>
        /// 到号机小票
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <returns></returns>
        public static string PrintChowlineContent(ChowlineOrderTicketDto ticketMsg, PrinterPushData model)
        {
            // Every field on the queue slip is optional. A DTO with all fields blank and
            // PeopleCount 0 still yields the two trailing line feeds.
            var printStr = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(ticketMsg.ShopName))
            {
                printStr.Append(SetCenterAlignText(model.printer, ticketMsg.ShopName));
            }
            if (!string.IsNullOrWhiteSpace(ticketMsg.ChowlineNo))
            {
                // The number line joins the class name and the number with no separator. For
                // example, ClassName "A" and ChowlineNo "012" give 您的号码：A012, and a blank
                // ClassName gives 您的号码：012.
                string chowlineStr = "您的号码：{0}";
                string chowText = "";
                if (!string.IsNullOrWhiteSpace(ticketMsg.ClassName))
                {
                    chowText += ticketMsg.ClassName;
                }
                if (!string.IsNullOrWhiteSpace(ticketMsg.ChowlineNo))
                {
                    chowText += ticketMsg.ChowlineNo;
                }
                chowlineStr = string.Format(chowlineStr, chowText);
                printStr.Append(SetCenterAlignText(model.printer, chowlineStr));
            }

            // The waiting count is printed only together with the party size. For example,
            // PeopleCount 4 and BeforeOrderCount 3 give 人数：4，您前面还有3桌在等待. With PeopleCount 0, the
            // line is dropped even if tables are waiting.
            if (ticketMsg.PeopleCount > 0)
            {
                string countStr = "人数：{0}，您前面还有{1}桌在等待";
                countStr = string.Format(countStr, ticketMsg.PeopleCount, ticketMsg.BeforeOrderCount);
                printStr.Append(SetCenterAlignText(model.printer, countStr));
            }

            if (!string.IsNullOrWhiteSpace(ticketMsg.CreateTime))
            {
                printStr.Append(SetCenterAlignText(model.printer, ticketMsg.CreateTime));
            }

            if (!string.IsNullOrWhiteSpace(ticketMsg.TicketContent))
            {
                printStr.Append(SetLeftAlignText(model.printer, ticketMsg.TicketContent));
            }
            // Two feeds follow the last line so the slip can be torn off clear of the text.
            printStr.Append(NextLine(model.printer, 2));
            // The Replace runs on the whole assembled string, so it removes every ordinary space
            // character. That includes spaces inside ShopName, CreateTime (a date and time
            // separated by a space would print run together), TicketContent, and any spaces
            // returned by the alignment helpers.
            return printStr.ToString().Replace(" ", "");
        }
        /// <summary>
        /// 预约单小票内容
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <returns></returns>
        public static string ReservationOrderTicketContent(ReservationOrderTicketDto ticketMsg, PrinterPushData model)
        {
            // Only ShopName and TecNickName are optional. Every other field is always printed, and
            // string.Format renders a null value as empty, so a missing value still produces a
            // bare label line.
            var printStr = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(ticketMsg.ShopName))
            {
                printStr.Append(SetCenterAlignText(model.printer, ticketMsg.ShopName));
            }
            printStr.Append(SetCenterAlignText(model.printer, "预约单"));
            printStr.Append(PrintSplitLine(model));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "预约单号", ticketMsg.ResCode)));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "预约人", ticketMsg.CustomerName)));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "手机号", ticketMsg.Mobile)));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "预约日期", ticketMsg.ResDate)));
            // The weekday text and the time slot share one line, separated by a single space,
            // after the 预约时间 label.
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1} {2}", "预约时间", ticketMsg.ResDateWeeks, ticketMsg.TimeSlot)));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "预约项目", ticketMsg.GoodsName)));
            if(!string.IsNullOrWhiteSpace(ticketMsg.TecNickName))
            {
                printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "预约服务人员", ticketMsg.TecNickName)));
            }
             printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "预约人数", ticketMsg.CustomerNum)));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "下单时间", ticketMsg.CreateTime)));
            printStr.Append(SetLeftAlignText(model.printer, string.Format("{0}:{1}", "备注", ticketMsg.Remark)));

            // Three feeds end the reservation slip, one more than the queue slip.
            printStr.Append(NextLine(model.printer, 3));
            return printStr.ToString();
        }

        /// <summary>
        /// 获取消费播报内容
        /// </summary>
        /// <param name="bdto"></param>
        /// <returns></returns>
        public static string GetConsumeCallContent(eCloudPrinter printer, BroadcastDto bdto)
        {
            var content = "";
            // Sunmi and HK504 share the plain-sentence builder. Any other printer type ignores the
            // BroadcastDto and gets the fixed new-order sentence.
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                case eCloudPrinter.HK504:
                    content = GetSunmiConsumeCallContent(bdto);
                    break;
                case eCloudPrinter.Feie:
                    content = GetFeieConsumeCallContent(bdto);
                    break;
                default:
                    content = "您有一笔新的订单，请注意查收";
                    break;
            }
            return content;
        }

        private static string GetFeieConsumeCallContent(BroadcastDto bdto)
        {
            // The whole payload is wrapped in BROADCASTVOICE. For BroadcastType 1 the wrapper
            // holds a single fixed Index 203 and takes no text from the DTO, unlike the Sunmi
            // path, which speaks CallContent.
            var sb = new StringBuilder();
            sb.Append("<BROADCASTVOICE>");
            if (bdto.BroadcastType == 1)//自定义播报
            {
                sb.Append("<Index>203</Index>");

            }
            else//消费播报
            {
                //加油枪
                if (!string.IsNullOrWhiteSpace(bdto.OilGunNum))
                {
                    int gunnum = 0;
                    // The gun number is emitted only if it parses as an integer. "3" gives
                    // <Number>3</Number> followed by Index 154, while "3A" is skipped without any
                    // error.
                    if (int.TryParse(bdto.OilGunNum, out gunnum))
                    {
                        sb.AppendFormat("<Number>{0}</Number>", gunnum);
                        sb.Append("<Index>154</Index>");
                    }
                }
                if (bdto.Payment != null && bdto.Payment.Any())
                {
                    // yelist groups the balance-type accounts, and zfblist groups Alipay with its
                    // instalment option. qtlist names every payment covered by a named group, so
                    // the final check can find whatever is left.
                    List<string> yelist = "余额,汽油账户,柴油账户,天然气账户,赠送账户".Split(',').ToList();
                    List<string> zfblist = "支付宝,花呗分期".Split(',').ToList();
                    List<string> qtlist = "余额,积分,银行卡,支付宝,微信,花呗分期,汽油账户,柴油账户,天然气账户,赠送账户".Split(',').ToList();
                    // payamt is reused by each group. Each group is summed separately and spoken
                    // only when its sum is above zero. The spoken order is fixed by these blocks,
                    // not by the order of Payment.
                    decimal payamt = 0;
                    if (bdto.Payment.Any(p => p.PaymentName == "微信"))
                    {
                        // Example: payments 微信 10.50 and 微信 5.00 sum to 15.50, which emits Index
                        // 155, Index 158, <Value>15.50</Value>, Index 44. A later 余额 20 then adds
                        // Index 200, <Value>20</Value>, Index 44.
                        payamt = bdto.Payment.Where(p => p.PaymentName == "微信").Sum(p => p.PayAmount);
                        if (payamt > 0)
                        {
                            sb.Append("<Index>155</Index>");//收款
                            sb.Append("<Index>158</Index>");
                            sb.AppendFormat("<Value>{0}</Value>", payamt);
                            sb.Append("<Index>44</Index>");
                        }
                    }
                    // 花呗分期 is merged into the Alipay total rather than announced on its own.
                    if (bdto.Payment.Any(p => zfblist.Contains(p.PaymentName)))
                    {
                        payamt = bdto.Payment.Where(p => zfblist.Contains(p.PaymentName)).Sum(p => p.PayAmount);
                        if (payamt > 0)
                        {
                            sb.Append("<Index>156</Index>");//支付宝收款
                            sb.Append("<Index>158</Index>");
                            sb.AppendFormat("<Value>{0}</Value>", payamt);
                            sb.Append("<Index>44</Index>");
                        }
                    }
                    // The balance-deduction group writes its own code and no 158 code, unlike the
                    // WeChat, Alipay and bank-card groups.
                    if (bdto.Payment.Any(p => yelist.Contains(p.PaymentName)))
                    {
                        payamt = bdto.Payment.Where(p => yelist.Contains(p.PaymentName)).Sum(p => p.PayAmount);
                        if (payamt > 0)
                        {
                            sb.Append("<Index>200</Index>");//余额抵扣
                            sb.AppendFormat("<Value>{0}</Value>", payamt);
                            sb.Append("<Index>44</Index>");
                        }
                    }
                    // Points are matched by exact name and summed like money. The PayAmount sum is
                    // spoken as the value.
                    if (bdto.Payment.Any(p => p.PaymentName == "积分"))
                    {
                        payamt = bdto.Payment.Where(p => p.PaymentName == "积分").Sum(p => p.PayAmount);
                        if (payamt > 0)
                        {
                            sb.Append("<Index>201</Index>");//积分抵扣
                            sb.AppendFormat("<Value>{0}</Value>", payamt);
                            sb.Append("<Index>44</Index>");
                        }
                    }
                    if (bdto.Payment.Any(p => p.PaymentName == "银行卡"))
                    {
                        payamt = bdto.Payment.Where(p => p.PaymentName == "银行卡").Sum(p => p.PayAmount);
                        if (payamt > 0)
                        {
                            sb.Append("<Index>202</Index>");//银行卡消费
                            sb.Append("<Index>158</Index>");
                            sb.AppendFormat("<Value>{0}</Value>", payamt);
                            sb.Append("<Index>44</Index>");
                        }
                    }
                    // Anything not in qtlist goes into one combined total with no channel prefix.
                    // "赠送账户" counts toward the balance total above and is also in qtlist, so
                    // it is not announced a second time here.
                    if (bdto.Payment.Any(p => !qtlist.Contains(p.PaymentName)))
                    {
                        // Example: a single payment named 现金 for 8 gives Index 158,
                        // <Value>8</Value>, Index 44. Several unlisted names are added together
                        // into one value.
                        payamt = bdto.Payment.Where(p => !qtlist.Contains(p.PaymentName)).Sum(p => p.PayAmount);
                        if (payamt > 0)
                        {
                            sb.Append("<Index>158</Index>");
                            sb.AppendFormat("<Value>{0}</Value>", payamt);
                            sb.Append("<Index>44</Index>");
                        }
                    }
                }
                else
                {
                    // A consumption broadcast with a null or empty Payment list falls back to the
                    // same fixed Index 203 used for custom broadcasts.
                    sb.Append("<Index>203</Index>");
                }
            }
            sb.Append("</BROADCASTVOICE>");
            return sb.ToString();
        }
        private static string GetSunmiConsumeCallContent(BroadcastDto bdto)
        {
            // The default sentence remains when a custom broadcast has blank CallContent, or when
            // a consumption broadcast has no payments.
            var content = "您有一笔新的订单，请注意查收";
            if (bdto.BroadcastType == 1)//自定义播报
            {
                if (!string.IsNullOrWhiteSpace(bdto.CallContent))
                {
                    content = bdto.CallContent;
                }
            }
            else//消费播报
            {
                if (bdto.Payment != null && bdto.Payment.Any())
                {
                    var sb = new StringBuilder();
                    //加油枪
                    if (!string.IsNullOrWhiteSpace(bdto.OilGunNum))
                    {
                        // The gun number is used as raw text with no integer check, unlike the
                        // Feie path. "3" becomes 3号枪.
                        sb.AppendFormat("{0}号枪", bdto.OilGunNum);
                    }
                    // One phrase is added per payment, in list order, with no grouping, no zero
                    // filter and no separator. For example, 积分 5 then 微信 10 give 积分抵扣5元微信收款10元,
                    // after any gun prefix.
                    foreach (var p in bdto.Payment)
                    {
                        if (p.PaymentName.Equals("积分"))
                        {
                            sb.AppendFormat("{0}抵扣{1}元", p.PaymentName, p.PayAmount);
                        }
                        else
                        {
                            sb.AppendFormat("{0}收款{1}元", p.PaymentName, p.PayAmount);
                        }
                    }
                    content = sb.ToString();
                }
            }
            return content;
        }
        /// <summary>
        /// 构建小票数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static List<string> PuchTicketMsg_Tag(TagPrinterDto dto)
        {
            // resultList is replaced by whatever list the chosen builder returns. The feed and cut
            // tags are then appended to that list.
            var resultList = new List<string>();

            switch (dto.ticketType)
            {
                case TicketTypeEnum.QuickConsume:
                case TicketTypeEnum.GoodsConsume:
                case TicketTypeEnum.ReturnGoods:
                case TicketTypeEnum.RedeemGift:
                case TicketTypeEnum.VenueConsume:
                case TicketTypeEnum.OilsConsume:
                case TicketTypeEnum.TopUp:
                case TicketTypeEnum.RechargeCount:
                case TicketTypeEnum.ConsumeResting:
                case TicketTypeEnum.PointAdjust:
                case TicketTypeEnum.MemberDelay:
                case TicketTypeEnum.MemberMoneyWithdrawal:
                case TicketTypeEnum.MoneyTransfer:
                case TicketTypeEnum.QuickCount:
                case TicketTypeEnum.SellingCard:
                case TicketTypeEnum.MpConsume:
                case TicketTypeEnum.MpGroup:
                case TicketTypeEnum.QuickPay:
                case TicketTypeEnum.SelfPay:
                case TicketTypeEnum.Restaurant:
                case TicketTypeEnum.VenueDeposit:
                case TicketTypeEnum.VenueInventory:
                case TicketTypeEnum.MemLevelUp:
                case TicketTypeEnum.OnlineOrder:
                    // All these ticket types share the TicketMsg shape and one builder. The ticket
                    // type is passed along so the builder can vary its output per type.
                    var cticketMsg = Newtonsoft.Json.JsonConvert.DeserializeObject<TicketMsg>(dto.ticketStr);
                    resultList = PrintTicketContent_Tag(dto.ticketType, cticketMsg, dto.pageWidth, dto.IsDetailSmall);
                    break;
                case TicketTypeEnum.ShiftTurnOver:
                    // Shift turnover and restaurant orders are the only special types that take
                    // pageWidth. Chowline and reservation tags are built without it.
                    resultList = PrintShiftTurnOverTicketContent_Tag(Newtonsoft.Json.JsonConvert.DeserializeObject<UserShiftTurnoverStatisticsDto>(dto.ticketStr), dto.pageWidth);
                    break;
                case TicketTypeEnum.Chowline:
                    resultList = PrintChowlineContent_Tag(Newtonsoft.Json.JsonConvert.DeserializeObject<ChowlineOrderTicketDto>(dto.ticketStr));
                    break;
                case TicketTypeEnum.RestaurantOrder:
                    resultList = PrintRestaurantConsumeTicketContent_Tag(Newtonsoft.Json.JsonConvert.DeserializeObject<TicketMsg>(dto.ticketStr), dto.pageWidth);
                    break;
                case TicketTypeEnum.ReservationOrder:
                    resultList = ReservationOrderTicketContent_Tag(Newtonsoft.Json.JsonConvert.DeserializeObject<ReservationOrderTicketDto>(dto.ticketStr));
                    break;
                // These two types, and any type not listed, leave resultList empty. The result
                // then holds only the feed and cut tags added below.
                case TicketTypeEnum.WxMallConsume:
                case TicketTypeEnum.WxRedeemGift:
                    
                    break;
            }
            //换行
            if (dto.LineNum > 1)
            {
                // Feeds are added only when LineNum is above 1, one br tag per count. LineNum 3
                // gives three br tags, but LineNum 1 gives none.
                for (int i = 0; i < dto.LineNum; i++)
                {
                    resultList.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
                }
            }
            //切刀
            if (dto.Cut == 1)
            {
                // The cut tag is appended last and only when Cut is exactly 1, so any other value
                // leaves the paper uncut.
                resultList.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.cut));
            }
            return resultList;
        }
    }
}

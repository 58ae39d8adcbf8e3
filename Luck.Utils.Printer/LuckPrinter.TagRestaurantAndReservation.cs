/*
 * Builds two tickets as lists of print lines by appending the string lists that the
 * PrintTicketField_Tag, PrintTicketAlignText_Tag and BasicsPrintTicket_Tag helpers return. The
 * restaurant ticket follows its template in order: header fields forced to centre, top fields,
 * filtered goods lines, an optional total, bottom fields, then three br entries. The reservation
 * ticket uses a fixed order of labelled fields and ends with the same three br entries. Both
 * methods only collect strings; sending them to a printer happens elsewhere.
 */
using Luck.Common.Extensions;

using System.Collections.Generic;
using System.Linq;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 打印位置构造 整合易联云和飞蛾的内容
    /// 先实现餐厅的打印，再根据需要实现其余打印
    /// </summary>
    public partial class LuckPrinter
    {
        /// <summary>
        /// ticketMsg.template and template.centre are read without null checks, so they must be
        /// set; header, top, bottom and details may be null or empty and then print nothing.
        /// </summary>
        private static List<string> PrintRestaurantConsumeTicketContent_Tag(TicketMsg ticketMsg, eTicketPageWidth pageWidth)
        {
            List<string> sb = new List<string>();

            //店铺名称
            if (ticketMsg.template.header != null && ticketMsg.template.header.Count > 0)
            {
                foreach (var head in ticketMsg.template.header)
                {
                    // align is overwritten on the caller's own template entries, so every header
                    // entry keeps "center" after this call.
                    head.align = "center";
                    sb.AddRange(PrintTicketField_Tag(1, head, pageWidth));
                }
            }
            if (ticketMsg.template.top != null && ticketMsg.template.top.Count > 0)
            {
                foreach (var head in ticketMsg.template.top)
                {
                    sb.AddRange(PrintTicketField_Tag(2, head, pageWidth));

                }
                // The separator after the top fields appears only when at least one top field
                // exists.
                sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }
            bool isGoodsInfoDFont = false;
            bool isTotalNumberDFont = false;
            bool isOutputTotalNumber = false;
            // Only the size of GoodsInfo is read, and both the size and enable of TotalNumber;
            // these decide the font flag for goods lines and whether the total prints.
            var crttMsgGoodsInfo = ticketMsg.template.centre.FirstOrDefault(p => p.key == "GoodsInfo");
            var crttMsgTotalNumber = ticketMsg.template.centre.FirstOrDefault(p => p.key == "TotalNumber");
            if (crttMsgGoodsInfo != null)
            {
                // A size above Tag_N switches goods lines to the large-font flag; without a
                // GoodsInfo entry they stay normal size, and GoodsInfo's enable is not checked.
                isGoodsInfoDFont = crttMsgGoodsInfo.size > (int)eTicketFontType.Tag_N;
            }
            // The total line prints only when the TotalNumber entry exists with enable equal to 1.
            if (crttMsgTotalNumber != null && crttMsgTotalNumber.enable == 1)
            {
                isTotalNumberDFont = crttMsgTotalNumber.size > (int)eTicketFontType.Tag_N;
                isOutputTotalNumber = true;
            }
            if (ticketMsg.details != null && ticketMsg.details.Count > 0)
            {
                // Only these five goods types print; details of other types are skipped here but
                // still count in the total below.
                var printOrderlist = ticketMsg.details.Where(p => p.GoodsType == (int)eOrderGoodsType.普通商品 || p.GoodsType == (int)eOrderGoodsType.折扣商品
                 || p.GoodsType == (int)eOrderGoodsType.团购 || p.GoodsType == (int)eOrderGoodsType.加减点以及菜品
                 || p.GoodsType == (int)eOrderGoodsType.套餐
                ).ToList();
                // Each printed line has the form "{GoodsName} x{Number}", with the number passed
                // through RemoveZero.
                foreach (var p in printOrderlist)
                {
                    //去掉服务员要求打印方式为多行  2023-07-10  
                    sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0} x{1}", p.GoodsName, p.Number.RemoveZero()), isGoodsInfoDFont));
                }
                // The separator after goods appears only when details has entries.
                sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }
            if (isOutputTotalNumber)
            {
                // Sums Number across every detail, including types the goods filter left out.
                sb.AddRange(PrintTicketAlignText_Tag($"商品合计:{ticketMsg.details.Sum(it => it.Number).RemoveZero()}", isTotalNumberDFont));
                sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            }
            if (ticketMsg.template.bottom != null && ticketMsg.template.bottom.Count > 0)
            {
                foreach (var bottom in ticketMsg.template.bottom)
                {
                    // PayState is recomputed on each call: blank when order.IsResting is 1,
                    // otherwise "未支付", written into the template entry itself.
                    if (bottom.key == "PayState")
                    {
                        bottom.value = "";
                        if (ticketMsg.order.IsResting != 1)
                        {
                            bottom.value = "未支付";
                        }
                    }
                    sb.AddRange(PrintTicketField_Tag(2, bottom, pageWidth));
                }
            }
            //只易联云需要 2025-05-28
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            // Three br entries end every restaurant ticket, even when no other section printed
            // anything.
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            return sb;


        }
        /// <summary>
        /// 预约单
        /// </summary>
        /// <param name="ticketMsg"></param>
        /// <returns></returns>
        public static List<string> ReservationOrderTicketContent_Tag(ReservationOrderTicketDto ticketMsg)
        {
            List<string> sb = new List<string>();

            //店铺名称
            if (!string.IsNullOrWhiteSpace(ticketMsg.ShopName))
            {
                // The shop name and the title pass a fourth argument of true that the detail lines
                // omit; the shop name appears only when it is not blank.
                sb.AddRange(PrintTicketAlignText_Tag(ticketMsg.ShopName, false, true, true));
            }
            sb.AddRange(PrintTicketAlignText_Tag("预约单", false, true, true));
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
            //预约单号
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "预约单号", ticketMsg.ResCode), false, true));
            //预约人
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "预约人", ticketMsg.CustomerName), false, true));
            //手机号
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "手机号", ticketMsg.Mobile), false, true));
            //预约日期
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "预约日期", ticketMsg.ResDate), false, true));
            //预约时间
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1} {2}", "预约时间", ticketMsg.ResDateWeeks, ticketMsg.TimeSlot), false, true));
            //预约项目
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "预约项目", ticketMsg.GoodsName), false, true));
            //预约服务人员
            if (!string.IsNullOrWhiteSpace(ticketMsg.TecNickName))
            {
                // Only the staff line is skipped when its value is blank; the other fields print
                // even when empty, e.g. a null Remark gives "备注:".
                sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "预约服务人员", ticketMsg.TecNickName), false, true));
            }
            //预约人数
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "预约人数", ticketMsg.CustomerNum), false, true));
            //下单时间
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "下单时间", ticketMsg.CreateTime), false, true));
            //备注
            sb.AddRange(PrintTicketAlignText_Tag(string.Format("{0}:{1}", "备注", ticketMsg.Remark), false, true));

            //只易联云需要 2025-09-05
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            // Ends with three br entries, like the restaurant ticket.
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            sb.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            return sb;

        }

    }
}

/*
 * Builds the printable body text of receipt tickets for consumption, top-up, gift redemption and
 * venue orders by appending formatted lines to a StringBuilder and returning the string. Each
 * ticket method prints its item table through one pair of helpers.
 * PrintConsumeOrderDetailTblTitleStr picks column widths and writes the header, and
 * PrintConsumeOrderDetailStr reuses those widths to lay out each item row, spreading long cells
 * over extra lines. The header must be built before the rows of its section because it fills the
 * width object the rows read. Layout comes from CentreDetailSetting (column style, text sizes,
 * one-line name mode, combo and unit flags) and from the page width in PrinterPushData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Extensions;
using Luck.Common.Utility;

namespace Luck.Utils.Printer
{
    public partial class LuckPrinter
    {
        #region 消耗
        /// <summary>
        ///  消耗
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static string PrintConsumeOrderContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet) {
            var builder = new StringBuilder();
            // The item table and the total-count line appear only when details is non-null and
            // non-empty. The base section and payments are printed either way, and points are
            // printed whenever TotalPoint is positive.
            if (details != null && details.Count > 0) {
                builder.Append(PrintConsumeOrderDetailContent(details, model, centreSet));
                // The count comes from order.TotalNum as stored on the order, not from a sum over
                // the printed rows.
                builder.Append(SetLeftAlignText(model.printer,
                    $"{"商品总数"}:{order.TotalNum.RemoveZero()}"));
            }
            builder.Append(PrintConsumeBaseContent(order, model));
            builder.Append(PrintPaymentContent(order.Payments, model));
            if (order.TotalPoint > 0) {
                builder.Append(SetLeftAlignText(model.printer,
                    $"{"获得积分"}:{order.TotalPoint.RemoveZero()}"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 消费订单详情
        /// </summary>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static string PrintConsumeOrderDetailContent(List<OrderDetailPrintOutputDto> details, PrinterPushData model,
            CentreDetailSetting centreSet)
        {
            var builder = new StringBuilder();
            var combos = new List<OrderDetailPrintOutputDto>();
            // Items are printed in up to three sections, each with its own header and closing
            // separator: goods, score goods and combos together, then stored items, then
            // recharge-count items. A section with no matching detail is skipped entirely, so an
            // order holding only stored items prints only the second table.
            if (details.Any(p => p.GoodsType == (int)GoodsCategoryEnum.Goods || p.GoodsType == (int)GoodsCategoryEnum.ScoreGoods || p.GoodsType == (int)GoodsCategoryEnum.Combo)) {
                var areawidth = new PrintOrderDetailColumnCharNumDto();
                // The header call replaces areawidth through ref. The rows below must therefore
                // read the object it leaves behind, not the one created on the line above.
                builder.Append(PrintConsumeOrderDetailTblTitleStr(ref areawidth, 0, model, centreSet));
                foreach (var det in details.Where(p => p.GoodsType == (int)GoodsCategoryEnum.Goods || p.GoodsType == (int)GoodsCategoryEnum.ScoreGoods || p.GoodsType == (int)GoodsCategoryEnum.Combo).ToList()) {
                    // In one-line mode the name gets its own line above the row, in double size
                    // when GoodsNameSize is above Size26. The row itself then leaves its name
                    // column blank.
                    if (centreSet.IsOneLineShow == 1) {
                        if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                            builder.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(det)));
                        }
                        else {
                            builder.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(det)));
                        }
                    }
                    // Every row of a section shares one areawidth, so each column starts at the
                    // same position as its header label.
                    builder.Append(PrintConsumeOrderDetailStr(areawidth, model.pageWidth, det, model, centreSet));
                }
                builder.Append(PrintSplitLine(model));
            }
            if (details.Any(p => p.GoodsType == (int)GoodsCategoryEnum.Stored)) {
                var areawidth = new PrintOrderDetailColumnCharNumDto();
                builder.Append(PrintConsumeOrderDetailTblTitleStr(ref areawidth, 1, model, centreSet));
                foreach (var det in details.Where(p => p.GoodsType == (int)GoodsCategoryEnum.Stored).ToList()) {
                    if (centreSet.IsOneLineShow == 1) {
                        if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                            builder.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(det)));
                        }
                        else {
                            builder.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(det)));
                        }
                    }
                    builder.Append(PrintConsumeOrderDetailStr(areawidth, model.pageWidth, det, model, centreSet));
                }
                builder.Append(PrintSplitLine(model));
            }
            if (details.Any(p => p.GoodsType == (int)GoodsCategoryEnum.RechargeCount)) {
                var areawidth = new PrintOrderDetailColumnCharNumDto();
                // Recharge-count rows are forced into style 2 (name, count, remaining). The
                // assignment writes to the caller's settings object, so style 2 stays in effect
                // after this method returns, for anything that later reads centreSet.
                centreSet.StyleType = 2;
                builder.Append(PrintConsumeOrderDetailTblTitleStr(ref areawidth, 2, model, centreSet));
                foreach (var det in details.Where(p => p.GoodsType == (int)GoodsCategoryEnum.RechargeCount).ToList()) {
                    if (centreSet.IsOneLineShow == 1) {
                        if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                            builder.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(det)));
                        }
                        else {
                            builder.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(det)));
                        }
                    }
                    builder.Append(PrintConsumeOrderDetailStr(areawidth, model.pageWidth, det, model, centreSet));
                }
                builder.Append(PrintSplitLine(model));
            }
            return builder.ToString();
        }

        /// <summary>
        /// titletype only changes labels. A value of 1 renames the quantity column, 2 renames
        /// quantity and subtotal, and 3 renames the price column; any other value keeps the
        /// defaults. A renamed label is only visible if the current StyleType shows that column.
        /// </summary>
        private static string PrintConsumeOrderDetailTblTitleStr(ref PrintOrderDetailColumnCharNumDto areawidth, int titletype, PrinterPushData model, CentreDetailSetting centreSet) {
            var glabel = "商品";
            var plabel = "单价";
            var nlabel = "数量";
            var tlabel = "小计";
            switch (titletype) {
                case 1:
                    nlabel = "时长";
                    break;
                case 2:
                    nlabel = "次数";
                    tlabel = "剩余";
                    break;
                case 3:
                    plabel = "积分";
                    break;
            }
            var title = "";
            // The ref parameter is replaced with a fresh object, so any widths the caller set are
            // discarded. Widths for columns a style does not show stay 0.
            areawidth = new PrintOrderDetailColumnCharNumDto();
            // Each StyleType sets pad widths that add up to 48 characters on 80mm paper and 32
            // otherwise; for example, style 3 on 80mm gives 24+8+8+8. The last label is not
            // padded. A StyleType outside 0–4 leaves every width at 0 and returns an empty title.
            if (centreSet.StyleType == 0) {
                if (model.pageWidth == eTicketPageWidth.P80MM) {
                    areawidth.gCharNum = 32;
                    areawidth.tCharNum = 16;
                }
                else {
                    areawidth.gCharNum = 22;
                    areawidth.tCharNum = 10;
                }
                title = SetLeftAlignText(model.printer, $"{glabel.PadRightChar(areawidth.gCharNum, ' ')}{tlabel}");
            }
            else if (centreSet.StyleType == 1) {
                if (model.pageWidth == eTicketPageWidth.P80MM) {
                    areawidth.gCharNum = 28;
                    areawidth.pCharNum = 10;
                    areawidth.tCharNum = 10;
                }
                else {
                    areawidth.gCharNum = 18;
                    areawidth.pCharNum = 8;
                    areawidth.tCharNum = 6;
                }
                title = SetLeftAlignText(model.printer,
                    $"{glabel.PadRightChar(areawidth.gCharNum, ' ')}{plabel.PadRightChar(areawidth.pCharNum, ' ')}{tlabel}");
            }
            else if (centreSet.StyleType == 2) {
                if (model.pageWidth == eTicketPageWidth.P80MM) {
                    areawidth.gCharNum = 28;
                    areawidth.nCharNum = 10;
                    areawidth.tCharNum = 10;
                }
                else {
                    areawidth.gCharNum = 18;
                    areawidth.nCharNum = 8;
                    areawidth.tCharNum = 6;
                }
                title = SetLeftAlignText(model.printer,
                    $"{glabel.PadRightChar(areawidth.gCharNum, ' ')}{nlabel.PadRightChar(areawidth.nCharNum, ' ')}{tlabel}");
            }
            else if (centreSet.StyleType == 3) {
                if (model.pageWidth == eTicketPageWidth.P80MM) {
                    areawidth.gCharNum = 24;
                    areawidth.pCharNum = 8;
                    areawidth.nCharNum = 8;
                    areawidth.tCharNum = 8;
                }
                else {
                    areawidth.gCharNum = 14;
                    areawidth.pCharNum = 6;
                    areawidth.nCharNum = 6;
                    areawidth.tCharNum = 6;
                }
                title = SetLeftAlignText(model.printer,
                    $"{glabel.PadRightChar(areawidth.gCharNum, ' ')}{plabel.PadRightChar(areawidth.pCharNum, ' ')}{nlabel.PadRightChar(areawidth.nCharNum, ' ')}{tlabel}");
            }else if (centreSet.StyleType == 4) {
                if (model.pageWidth == eTicketPageWidth.P80MM) {
                    areawidth.gCharNum = 24;
                    areawidth.pCharNum = 8;
                    areawidth.nCharNum = 8;
                    areawidth.tCharNum = 8;
                }
                else {
                    areawidth.gCharNum = 14;
                    areawidth.pCharNum = 6;
                    areawidth.nCharNum = 6;
                    areawidth.tCharNum = 6;
                }
                title = SetLeftAlignText(model.printer,
                    $"{glabel.PadRightChar(areawidth.gCharNum, ' ')}{nlabel.PadRightChar(areawidth.nCharNum, ' ')}{plabel.PadRightChar(areawidth.pCharNum, ' ')}{tlabel}");
            }

            return title;
        }

        /// <summary>
        /// 消费详情字符串
        /// </summary>
        /// <param name="areawidth"></param>
        /// <param name="pageWidth"></param>
        /// <param name="det"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static string PrintConsumeOrderDetailStr(PrintOrderDetailColumnCharNumDto areawidth, eTicketPageWidth pageWidth, OrderDetailPrintOutputDto det, PrinterPushData model, CentreDetailSetting centreSet) {
            var builder = new StringBuilder();
            var goodsName = CommonTool.GetGoodsNameNOType(det);
            var g = "";
            var p = "";
            var n = "";
            var t = "";
            var gs = new string[0];
            var ps = new string[0];
            var ns = new string[0];
            var ts = new string[0];
            var isSizeGoodsName = false;
            var isSizePrice = false;
            var isSizeNumber = false;
            var isSizeSubtotal = false;
            // These four values are the header's pad widths. Each cell piece is padded to them,
            // which fixes where the next column starts.
            var gCharNum = areawidth.gCharNum;
            var pCharNum = areawidth.pCharNum;
            var nCharNum = areawidth.nCharNum;
            var tCharNum = areawidth.tCharNum;
            //再次重新计算适合宽度下的字符数 page 32
            var newareawidth = new PrintOrderDetailColumnCharNumDto();
            switch (centreSet.StyleType) {
                case 0:
                    newareawidth = new PrintOrderDetailColumnCharNumDto {
                        gCharNum = 10,
                        pCharNum = 0,
                        nCharNum = 0,
                        tCharNum = 10
                    };
                    if (pageWidth == eTicketPageWidth.P80MM) {
                        newareawidth.gCharNum = 14;
                        newareawidth.tCharNum = 12;
                    }
                    break;
                case 1:
                    newareawidth = new PrintOrderDetailColumnCharNumDto {
                        gCharNum = 8,
                        pCharNum = 4,
                        nCharNum = 0,
                        tCharNum = 6
                    };
                    if (pageWidth == eTicketPageWidth.P80MM) {
                        newareawidth.gCharNum = 12;
                        newareawidth.pCharNum = 8;
                        newareawidth.tCharNum = 8;
                    }

                    break;
                case 2:
                    newareawidth = new PrintOrderDetailColumnCharNumDto {
                        gCharNum = 8,
                        pCharNum = 0,
                        nCharNum = 4,
                        tCharNum = 6
                    };
                    if (pageWidth == eTicketPageWidth.P80MM) {
                        newareawidth.gCharNum = 12;
                        newareawidth.nCharNum = 8;
                        newareawidth.tCharNum = 8;
                    }
                    break;
                case 3:
                    newareawidth = new PrintOrderDetailColumnCharNumDto {
                        gCharNum = 6,
                        pCharNum = 4,
                        nCharNum = 4,
                        tCharNum = 6
                    };
                    if (pageWidth == eTicketPageWidth.P80MM) {
                        newareawidth.gCharNum = 10;
                        newareawidth.pCharNum = 6;
                        newareawidth.nCharNum = 6;
                        newareawidth.tCharNum = 8;
                    }
                    break;
                case 4:
                    newareawidth = new PrintOrderDetailColumnCharNumDto {
                        gCharNum = 6,
                        pCharNum = 4,
                        nCharNum = 4,
                        tCharNum = 6
                    };
                    if (pageWidth == eTicketPageWidth.P80MM) {
                        newareawidth.gCharNum = 10;
                        newareawidth.pCharNum = 6;
                        newareawidth.nCharNum = 6;
                        newareawidth.tCharNum = 8;
                    }
                    break;
            }

            // In one-line mode the combo contents are listed before the row, under the name line
            // the caller printed; in split mode the same list comes after all of the row's lines.
            // Each component quantity is multiplied by the ordered number, so Qty 2 with Number 3
            // prints x6. A Qty of -99 prints the 不限次 label instead.
            if (centreSet.IsOneLineShow == 1 && centreSet.IsPrintComboDetail == 1 && det.GoodsType == 5 && det.ComboGoodsDetail != null && det.ComboGoodsDetail.Any()) {
                foreach (var c in det.ComboGoodsDetail) {
                    string qty = c.Qty == -99 ? "不限次" : (c.Qty * det.Number).RemoveZero();

                    if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                        builder.Append(SetLeftAlignLineText(model.printer, true, $"  {c.GoodsName} x{qty}"));
                    } else {
                        builder.Append(SetLeftAlignLineText(model.printer, false, $"  {c.GoodsName} x{qty}"));
                    }
                    builder.Append(NextLine(model.printer, 1));
                }  
            }

            // When IsUnitShow is 1, the measure unit is appended to the quantity text, and a null
            // or empty unit adds nothing. For charging-time items the whole text, unit included,
            // is then replaced by ChargingDuration.
            var number = det.Number.RemoveZero();
            if (centreSet.IsUnitShow == 1) {
                var unitname = string.IsNullOrEmpty(det.MeasureUnit) ? "" : det.MeasureUnit;
                number += unitname;
            }

            if (det.GoodsType == (int)GoodsCategoryEnum.ChargingTime) {
                number = det.ChargingDuration;
            }

            // An enlarged name (size above Size26) halves both the split length and the pad width;
            // for example, 14 and 32 become 7 and 16 in style 0 on 80mm. Price, number and
            // subtotal get the same halving below, each driven by its own size setting.
            isSizeGoodsName = centreSet.GoodsNameSize > PrintTextSize.Size26;
            if (isSizeGoodsName) {
                newareawidth.gCharNum = newareawidth.gCharNum / 2;
                gCharNum = gCharNum / 2;
            }
            // Only split mode (IsOneLineShow 0) splits the name into gs. In one-line mode gs stays
            // empty and the name column is filled with spaces, because the name was already
            // printed on its own line.
            if (centreSet.IsOneLineShow == 0) {
                gs = CommonUtil.SplitByLen(goodsName, newareawidth.gCharNum);
                g = SetLeftAlignLineText(model.printer, isSizeGoodsName,
                    $"{gs[0].PadRightChar(gCharNum, ' ')}");
            } else {
                g = SetLeftAlignLineText(model.printer, isSizeGoodsName,
                    $"{"".PadRightChar(gCharNum, ' ')}");
            }
            
            // Price cells are built only for styles 1, 3 and 4, and number cells only for styles
            // 2, 3 and 4. For the other styles ps or ns stay empty and p or n stay empty strings,
            // so they add neither text nor extra lines.
            if (centreSet.StyleType == 1 || centreSet.StyleType ==3 || centreSet.StyleType == 4) {
                isSizePrice = centreSet.PriceSize > PrintTextSize.Size26;
                if (isSizePrice) {
                    newareawidth.pCharNum = newareawidth.pCharNum / 2;
                    pCharNum = pCharNum / 2;
                }

                // The price column shows DiscountPrice formatted through RemoveZero.
                ps = CommonUtil.SplitByLen(det.DiscountPrice.RemoveZero(), newareawidth.pCharNum);
                p = SetLeftAlignLineText(model.printer, isSizePrice, $"{ps[0].PadRightChar(pCharNum, ' ')}");
            }

            if (centreSet.StyleType == 2 || centreSet.StyleType ==3 || centreSet.StyleType == 4) {
                isSizeNumber = centreSet.NumberSize > PrintTextSize.Size26;
                if (isSizeNumber) {
                    newareawidth.nCharNum = newareawidth.nCharNum / 2;
                    nCharNum = nCharNum / 2;
                }

                // This tests the ticket type from the settings, not the row's goods type. On a
                // recharge-count ticket, every row with IsLimit 0 therefore shows 不限次 in the
                // number column.
                if (centreSet.TicketType == TicketTypeEnum.RechargeCount&&det.IsLimit == 0) {
                    number = "不限次";
                }
                ns = CommonUtil.SplitByLen( number , newareawidth.nCharNum);
                n = SetLeftAlignLineText(model.printer, isSizeNumber, $"{ns[0].PadRightChar(nCharNum, ' ')}");
            }

            isSizeSubtotal = centreSet.SubtotalSize > PrintTextSize.Size26;
            if (isSizeSubtotal) {
                newareawidth.tCharNum = newareawidth.tCharNum / 2;
                tCharNum = tCharNum / 2;
            }
            //类型重复充次取未核销次数
            ts = CommonUtil.SplitByLen(det.GoodsType == (int)GoodsCategoryEnum.RechargeCount ? det.IsLimit == 1 ? det.OverCount.RemoveZero():"不限次" : det.TotalMoney.RemoveZero(), newareawidth.tCharNum);
            t = SetLeftAlignLineText(model.printer, isSizeSubtotal,
                $"{ts[0].PadRightChar(tCharNum, ' ')}");
            // The first line joins the first piece of each shown cell in the style's column order.
            // Styles 3 and 4 differ only in swapping the price and number cells.
            switch (centreSet.StyleType) {
                case 0:
                    builder.Append($"{g}{t}{NextLine(model.printer, 1)}");
                    break;
                case 1:
                    builder.Append($"{g}{p}{t}{NextLine(model.printer, 1)}");
                    break;
                case 2:
                    builder.Append($"{g}{n}{t}{NextLine(model.printer, 1)}");
                    break;
                case 3:
                    builder.Append($"{g}{p}{n}{t}{NextLine(model.printer, 1)}");
                    break;
                case 4:
                    builder.Append($"{g}{n}{p}{t}{NextLine(model.printer, 1)}");
                    break;
            }

            // max is the number of printed lines the row needs. For example, if the name splits
            // into three pieces and the other cells into one each, max is 3 and two continuation
            // lines follow.
            var max = new[] {
                gs.Length,
                ps.Length,
                ns.Length,
                ts.Length
            }.Max();
            if (max > 1) //多余一行;
            {
                // Each continuation line prints the i-th piece of every cell, or spaces of that
                // column's width once a cell has run out, so later columns keep their positions.
                // The name column is always padded even when gs is empty. When ps, ns or ts is
                // empty, p, n or t keep their earlier value.
                for (var i = 1; i < max; i++) {
                    if (gs.Length != 0) {
                        if (gs.Length > i) {
                            g = SetLeftAlignLineText(model.printer, isSizeGoodsName,
                                $"{gs[i].PadRightChar(gCharNum, ' ')}");
                        } else {
                            g = SetLeftAlignLineText(model.printer, isSizeGoodsName,
                                $"{"".PadRightChar(gCharNum, ' ')}");
                        }
                    } else {
                        g = SetLeftAlignLineText(model.printer, isSizeGoodsName,
                            $"{"".PadRightChar(gCharNum, ' ')}");
                    }
                    if (ps.Length != 0) {
                        if (ps.Length > i) {
                            p = SetLeftAlignLineText(model.printer, isSizePrice,
                                $"{ps[i].PadRightChar(pCharNum, ' ')}");
                        } else {
                            p = SetLeftAlignLineText(model.printer, isSizePrice,
                                $"{"".PadRightChar(pCharNum, ' ')}");
                        }
                    }
                    if (ns.Length != 0) {
                        if (ns.Length > i) {
                            n = SetLeftAlignLineText(model.printer, isSizeNumber,
                                $"{ns[i].PadRightChar(nCharNum, ' ')}");
                        } else {
                            n = SetLeftAlignLineText(model.printer, isSizeNumber,
                                $"{"".PadRightChar(nCharNum, ' ')}");
                        }
                    }
                    if (ts.Length != 0) {
                        if (ts.Length > i) {
                            t = SetLeftAlignLineText(model.printer, isSizeSubtotal,
                                $"{ts[i].PadRightChar(tCharNum, ' ')}");
                        } else {
                            t = SetLeftAlignLineText(model.printer, isSizeSubtotal,
                                $"{"".PadRightChar(tCharNum, ' ')}");
                        }
                    }
                    switch (centreSet.StyleType) {
                        case 0:
                            builder.Append($"{g}{t}{NextLine(model.printer, 1)}");
                            break;
                        case 1:
                            builder.Append($"{g}{p}{t}{NextLine(model.printer, 1)}");
                            break;
                        case 2:
                            builder.Append($"{g}{n}{t}{NextLine(model.printer, 1)}");
                            break;
                        case 3:
                            builder.Append($"{g}{p}{n}{t}{NextLine(model.printer, 1)}");
                            break;
                        case 4:
                            builder.Append($"{g}{n}{p}{t}{NextLine(model.printer, 1)}");
                            break;
                    }
                }
            }
            // Split-mode combo list, printed after the row and all of its continuation lines.
            if (centreSet.IsOneLineShow == 0 && centreSet.IsPrintComboDetail == 1 && det.GoodsType == 5 && det.ComboGoodsDetail != null && det.ComboGoodsDetail.Any()) {
                foreach (var c in det.ComboGoodsDetail) {
                    string qty = c.Qty == -99 ? "不限次" : (c.Qty * det.Number).RemoveZero();

                    if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                        builder.Append(SetLeftAlignLineText(model.printer, true, $"  {c.GoodsName} x{qty}"));
                    } else {
                        builder.Append(SetLeftAlignLineText(model.printer, false, $"  {c.GoodsName} x{qty}"));
                    }
                    builder.Append(NextLine(model.printer, 1));
                }  
            }

            return builder.ToString();
        }
        #endregion 消耗

        #region 充值
        /// <summary>
        /// Prints the top-up amount, the gift amount only when positive, the credited RealMoney,
        /// the payments, and the gift points only when positive. These labels use a full-width
        /// colon, unlike the other ticket sections.
        /// </summary>
        private static string PrintTopUpTicketContent(PrintOrderDto order, PrinterPushData model) {
            var builder = new StringBuilder();
            builder.Append(SetLeftAlignText(model.printer,
                $"{"充值金额"}：{order.TotalMoney.RemoveZero()}"));
            if (order.GiveMoney > 0) {
                builder.Append(SetLeftAlignText(model.printer,
                    $"{"赠送金额"}：{order.GiveMoney.RemoveZero()}"));
            }

            builder.Append(SetLeftAlignText(model.printer,
                $"{"到账金额"}：{order.RealMoney.RemoveZero()}"));
            builder.Append(PrintPaymentContent(order.Payments, model));

            if (order.GivePoint > 0) {
                builder.Append(SetLeftAlignText(model.printer,
                    $"{"获得积分"}：{order.GivePoint.RemoveZero()}"));
            }

            return builder.ToString();
        }
        #endregion

        #region 签单
        /// <summary>
        /// 核兑
        /// </summary>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static string PrintRedeemGiftTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet) {
            // The redemption body is the goods table, a separator, then TotalNum under the
            // quantity label and TotalMoney under the 扣除积分 label. With null or empty details, the
            // separator and both totals are still printed.
            var builder = new StringBuilder();
            builder.Append(PrintRedeemGiftDetailContent(details, model, centreSet));
            builder.Append(PrintSplitLine(model));
            builder.Append(SetLeftAlignText(model.printer,
                $"{"兑换数量"}:{order.TotalNum.RemoveZero()}"));
            builder.Append(SetLeftAlignText(model.printer,
                $"{"扣除积分"}:{order.TotalMoney.RemoveZero()}"));
            return builder.ToString();
        }

        /// <summary>
        /// 核兑订单详情
        /// </summary>
        /// <param name="details"></param>
        /// <param name="model"></param>
        /// <param name="centreSet"></param>
        /// <returns></returns>
        private static string PrintRedeemGiftDetailContent(List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet) {
            var builder = new StringBuilder();
            var combos = new List<OrderDetailPrintOutputDto>();
            if (details != null && details.Count > 0) {
                // Only goods and score goods are listed, under titletype 3, so the price header
                // reads 积分. Combos, stored items and other types are left out, and this method
                // adds no closing separator; its caller does.
                if (details.Any(p => p.GoodsType == (int)GoodsCategoryEnum.Goods || p.GoodsType == (int)GoodsCategoryEnum.ScoreGoods)) {
                    var areawidth = new PrintOrderDetailColumnCharNumDto();
                    builder.Append(PrintConsumeOrderDetailTblTitleStr(ref areawidth, 3, model, centreSet));
                    foreach (var det in details.Where(p => p.GoodsType == (int)GoodsCategoryEnum.Goods || p.GoodsType == (int)GoodsCategoryEnum.ScoreGoods).ToList()) {
                        if (centreSet.IsOneLineShow == 1) {
                            if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                                builder.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(det)));
                            } else {
                                builder.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(det)));
                            }
                        }

                        builder.Append(PrintConsumeOrderDetailStr(areawidth, model.pageWidth, det, model, centreSet));
                    }
                }
            }
            return builder.ToString();
        }
        #endregion

        #region 场地
        /// <summary>
        /// Prints one block per venue detail, then the order-wide base section, payments and
        /// points. payMoneyTotal sums the TotalMoney of every venue marked paid (IsPay 1) across
        /// all blocks and is passed to PrintVenueConsumeBaseContent.
        /// </summary>
        private static string PrintVenueConsumeTicketContent(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, PrinterPushData model, CentreDetailSetting centreSet) {
            var builder = new StringBuilder();
            var payMoneyTotal = 0m;
            if (details != null && details.Any()) {
                // times counts the blocks still to print, so a separator goes between blocks but
                // not after the last one. The separator after the loop closes the whole venue
                // section.
                var times = details.Count;

                foreach (var o in details) {
                    // Holds only this venue's paid amount, used further down to work out what is
                    // still owed on it.
                    var payMoneySum = 0m; //结龚节点的支付

                    builder.Append(SetLeftAlignText(model.printer, $"{"场地"}:{o.VenueName}"));
                    // Start and end times are rendered by inserting separators into the ToString
                    // text at fixed positions; for example, 12345678901234 becomes 1234-56-78
                    // 90:12:34. Each index counts the characters already inserted before it.
                    // string.Insert throws when an index passes the end, so the text needs at
                    // least 12 characters.
                    builder.Append(SetLeftAlignText(model.printer,
                        $"{"开始时间"}:{o.StartTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")}"));
                    builder.Append(SetLeftAlignText(model.printer,
                        $"{"结束时间"}:{o.EndTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")}"));
                    // A non-empty OutTimeLength selects the timed layout: limit length, limit
                    // charge, overtime length and overtime charge. The limit charge is marked 已支付
                    // and counted as paid when IsPay is 1. Otherwise no charge lines are printed,
                    // and a paid venue's TotalMoney is only added to both sums.
                    if (!string.IsNullOrEmpty(o.OutTimeLength)) {
                        builder.Append(SetLeftAlignText(model.printer, $"{"限时时长"}:{o.TimeLength}"));
                        if (o.IsPay == 1) {
                            builder.Append(SetLeftAlignText(model.printer,
                                $"限时收费:{o.TotalMoney.RemoveZero()}({"已支付"})"));
                            payMoneyTotal += o.TotalMoney;
                            payMoneySum += o.TotalMoney;
                        } else {
                            builder.Append(SetLeftAlignText(model.printer,
                                $"限时收费:{o.TotalMoney.RemoveZero()}"));
                        }

                        builder.Append(SetLeftAlignText(model.printer, $"超时时长:{o.OutTimeLength}"));

                        // OutTotalMoney is text. decimal.Parse throws on null or non-numeric
                        // values, which stops the whole ticket from being built.
                        builder.Append(SetLeftAlignText(model.printer,
                            $"超时收费:{decimal.Parse(o.OutTotalMoney).RemoveZero()}"));
                    } else if (o.IsPay == 1) {
                        payMoneyTotal += o.TotalMoney;
                        payMoneySum += o.TotalMoney;
                    }
                    builder.Append(SetLeftAlignText(model.printer,
                        $"总时长:{o.TotalTimeLength.ToString()}"));
                    // 金额小计 prints SumTotalMoney before the goods loop below adds each item's total
                    // to it.
                    builder.Append(SetLeftAlignText(model.printer,
                        $"金额小计:{o.SumTotalMoney.RemoveZero()}"));
                    //商品显示
                    if (o.Details!=null&&o.Details.Count>0) {
                        // A separator comes before the goods table. It is also printed on its own
                        // when the venue has no goods but order.Type is positive.
                        builder.Append(PrintSplitLine(model));
                    }else if (order.Type>0) {
                        builder.Append(PrintSplitLine(model));
                    }
                    // The header is printed whenever Details is non-empty, but only goods, score
                    // goods and combos become rows.
                    if (o.Details != null && o.Details.Count > 0) {                    
                        var areawidth = new PrintOrderDetailColumnCharNumDto();
                        builder.Append(PrintConsumeOrderDetailTblTitleStr(ref areawidth, 0, model, centreSet));
                        foreach (var det in o.Details.Where(p =>
                                     p.GoodsType == (int)GoodsCategoryEnum.Goods ||
                                     p.GoodsType == (int)GoodsCategoryEnum.ScoreGoods ||
                                     p.GoodsType == (int)GoodsCategoryEnum.Combo).ToList()) {
                            if (centreSet.IsOneLineShow == 1) {
                                if (centreSet.GoodsNameSize > PrintTextSize.Size26) {
                                    builder.Append(SetLeftTextByDoubleSize(model.printer, CommonTool.GetGoodsNameNOType(det)));
                                }
                                else {
                                    builder.Append(SetLeftAlignText(model.printer, CommonTool.GetGoodsNameNOType(det)));
                                }
                            }
                            builder.Append(PrintConsumeOrderDetailStr(areawidth, model.pageWidth, det, model, centreSet));
                            // Each listed item's TotalMoney is added into the venue's
                            // SumTotalMoney on the detail object itself, so the 合计 line shows the
                            // earlier subtotal plus the goods. For example, 50 plus items of 10
                            // and 5 prints 65.
                            o.SumTotalMoney = det.TotalMoney + o.SumTotalMoney;
                        }

                        builder.Append(PrintSplitLine(model));
                    
                        builder.Append(SetLeftAlignText(model.printer,
                            $"合计:{o.SumTotalMoney.RemoveZero()}"));
                    }
                    
                    // Per-venue payments and the amount still due are shown only for a paid venue
                    // on an order with more than one venue and a negative order.Type. The amount
                    // due is the goods-inclusive SumTotalMoney minus this venue's paid amount; for
                    // example, 65 minus 50 leaves 15.
                    if (o.IsPay == 1 && details.Count > 1 && order.Type < 0) {
                        builder.Append(PrintPaymentContent(o.Payments, model));
                        var surplus = o.SumTotalMoney - payMoneySum;
                        builder.Append(SetLeftAlignText(model.printer,
                            $"剩余应付:{surplus.RemoveZero()}"));
                    }

                    times--;
                    if (times > 0) {
                        builder.Append(PrintSplitLine(model));
                    }
                }
            }
            builder.Append(PrintSplitLine(model));
            // The base section receives the paid total gathered across all venue blocks, so it
            // must be built after the loop has finished.
            builder.Append(PrintVenueConsumeBaseContent(order, model, payMoneyTotal));
            builder.Append(PrintPaymentContent(order.Payments, model));
            if (order.TotalPoint > 0) {
                builder.Append(SetLeftAlignText(model.printer,
                    $"{"获得积分"}:{order.TotalPoint.RemoveZero()}"));
            }

            return builder.ToString();
        }
        #endregion
    }
}

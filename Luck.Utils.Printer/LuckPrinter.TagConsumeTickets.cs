/*
 * Builds the tagged text lines for several receipt layouts: goods detail rows, gift-redemption
 * tickets, venue consumption tickets and fuel-station tickets. Every method returns a new
 * List<string> assembled from PrintTicketAlignText_Tag and BasicsPrintTicket_Tag output, and
 * callers append these lists in order to form the ticket. Table-style sections first call
 * PrintConsumeOrderDetailTblTitleStr_Tag, which fills column widths by ref. Those widths are then
 * passed to PrintConsumeOrderDetailStr_Tag for each detail row. The venue ticket also writes back
 * into its detail objects, adding goods totals into each venue's SumTotalMoney.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Utils.Printer.Dto;
#endregion

namespace Luck.Utils.Printer
{
  #region 打印机类
  /// <summary>
  /// 打印类
  /// </summary>
  public partial class LuckPrinter
  {
    /// <summary>
    /// 商品信息打印
    /// </summary>
    /// <param name="areawidth"></param>
    /// <param name="det"></param>
    /// <param name="pageWidth"></param>
    /// <param name="centreSet"></param>
    /// <returns></returns>
    static List<string> PrintConsumeOrderDetailStr_Tag(PrintOrderDetailColumnCharNumDto areawidth, OrderDetailPrintOutputDto det, eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
    {
      // Builds one detail item as one or more table rows, plus combo component lines when enabled.
      // Two width sets are used: the caller's areawidth values (copied below) pad each cell to its
      // column, while the local orderDetailColumnSetDto chosen by StyleType decides where cell
      // content is cut into continuation lines.
      List<string> lStr = new List<string>();
      string gName = CommonTool.GetGoodsNameNOType(det);
      string goodsStr = "";
      string PriceStr = "";
      string numberStr = "";
      string totalStr = "";
      string[] goodsStrArr = new string[] { };
      string[] priceStrArr = new string[] { };
      string[] numberStrArr = new string[] { };
      string[] totalStrArr = new string[] { };
      bool bSmallG = false;
      bool bSmallP = false;
      bool bSmallN = false;
      bool bSmallT = false;
      int gCharNum = areawidth.gCharNum;
      int pCharNum = areawidth.pCharNum;
      int nCharNum = areawidth.nCharNum;
      int tCharNum = areawidth.tCharNum;
      PrintOrderDetailColumnCharNumDto orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto();
      // StyleType picks the columns: 0 is goods and total; 1 adds price; 2 adds number; 3 and 4
      // have all four. The 80mm page gets wider split widths. For example, style 0 splits goods at
      // 10 characters, or 14 on P80MM. Any other StyleType keeps the default-constructed widths,
      // and the final switch adds no row for it.
      switch (centreSet.StyleType)
      {
        case 0:
          orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto() { gCharNum = 10, pCharNum = 0, nCharNum = 0, tCharNum = 10 };
          if (pageWidth == eTicketPageWidth.P80MM)
          {
            orderDetailColumnSetDto.gCharNum = 14;
            orderDetailColumnSetDto.tCharNum = 12;
          }

          break;
        case 1:
          orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto() { gCharNum = 8, pCharNum = 4, nCharNum = 0, tCharNum = 6 };
          if (pageWidth == eTicketPageWidth.P80MM)
          {
            orderDetailColumnSetDto.gCharNum = 12;
            orderDetailColumnSetDto.pCharNum = 8;
            orderDetailColumnSetDto.tCharNum = 8;
          }
          break;
        case 2:
          orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto() { gCharNum = 8, pCharNum = 0, nCharNum = 4, tCharNum = 6 };
          if (pageWidth == eTicketPageWidth.P80MM)
          {
            orderDetailColumnSetDto.gCharNum = 12;
            orderDetailColumnSetDto.nCharNum = 8;
            orderDetailColumnSetDto.tCharNum = 8;
          }
          break;
        case 3:
          orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto() { gCharNum = 4, pCharNum = 6, nCharNum = 5, tCharNum = 5 };
          if (pageWidth == eTicketPageWidth.P80MM)
          {
            orderDetailColumnSetDto.gCharNum = 8;
            orderDetailColumnSetDto.pCharNum = 8;
            orderDetailColumnSetDto.nCharNum = 6;
            orderDetailColumnSetDto.tCharNum = 8;
          }
          break;
        case 4:
          orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto() { gCharNum = 4, pCharNum = 6, nCharNum = 4, tCharNum = 6 };
          if (pageWidth == eTicketPageWidth.P80MM)
          {
            orderDetailColumnSetDto.gCharNum = 8;
            orderDetailColumnSetDto.pCharNum = 8;
            orderDetailColumnSetDto.nCharNum = 6;
            orderDetailColumnSetDto.tCharNum = 8;
          }
          break;
      }
      //根据参数，调整列宽；
      if (centreSet.IsOneLineShow == 1)
      {
        //1、是否一行展示
        if (centreSet.IsPrintComboDetail == 1 && det.GoodsType == (int)eGoodsType.Group && det.ComboGoodsDetail != null && det.ComboGoodsDetail.Any())
        {
          //2、套餐商品是否需要展示构成
          foreach (var com in det.ComboGoodsDetail)
          {
            // In one-line mode the combo's components are listed before the row. A component Qty
            // of -99 prints the unlimited label; otherwise the quantity is Qty times the line's
            // Number. For example, Qty 2 with Number 3 prints "x6".
            var comgoodsDetailInfo = "  " + $"{com.GoodsName} x{(com.Qty == new decimal(-99) ? "不限次" : (com.Qty * det.Number).RemoveZero())}";
            lStr.AddRange(PrintTicketAlignText_Tag(comgoodsDetailInfo, centreSet.GoodsNameSize > 9, false, false));
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
          }
        }
      }
      // The number cell text is the quantity with trailing zeros removed, optionally followed by
      // the unit. It is replaced by ChargingDuration for venue goods, and later by the unlimited
      // label for unlimited recharge-count tickets.
      string attrNumStr = det.Number.RemoveZero();
      if (centreSet.IsUnitShow == 1)
      {
        string pricingStr = string.IsNullOrEmpty(det.MeasureUnit) ? "" : det.MeasureUnit;
        attrNumStr += pricingStr;
      }
      if (det.GoodsType == (int)eGoodsType.Venue)      //按场地类型时
      {
        attrNumStr = det.ChargingDuration;
      }
      // A font size above 9 halves both the split width and the pad width with integer division.
      // For example, a split width of 14 becomes 7, and 5 becomes 2.
      bSmallG = centreSet.GoodsNameSize > 9;    //判断商品信息列是否需要小号字体
      if (bSmallG)
      {
        orderDetailColumnSetDto.gCharNum = orderDetailColumnSetDto.gCharNum / 2;  //列宽为两行
        gCharNum = gCharNum / 2;  //列宽为两行
      }
      if (centreSet.IsOneLineShow == 0)
      {
        // In multi-line mode the name is cut into chunks; chunk 0 goes on the first row and the
        // rest go on continuation rows. In one-line mode the goods cell is blank padding, because
        // callers print the name on its own line first.
        goodsStrArr = CommonUtil.SplitByLen(gName, orderDetailColumnSetDto.gCharNum);   //内容拆分
        goodsStr = PrintTicketAlignText_Tag(goodsStrArr[0].PadRightChar(gCharNum, ' '), bSmallG, false, false)[0];  //根据列宽，补空格
      }
      else
      {
        goodsStr = PrintTicketAlignText_Tag("".PadRightChar(gCharNum, ' '), bSmallG, false, false)[0];  //根据列宽，补空格
      }
      // Price is computed only for styles that show it. For other styles priceStrArr stays empty
      // and adds nothing to the row count.
      if (centreSet.StyleType == 1 || centreSet.StyleType == 3 || centreSet.StyleType == 4)
      {
        //根据列宽，填充字符
        bSmallP = centreSet.PriceSize > 9;
        if (bSmallP)
        {
          orderDetailColumnSetDto.pCharNum = orderDetailColumnSetDto.pCharNum / 2;  //列宽为两行
          pCharNum = pCharNum / 2;  //列宽为两行
        }
        priceStrArr = CommonUtil.SplitByLen(det.DiscountPrice.RemoveZero(), orderDetailColumnSetDto.pCharNum);   //内容拆分
        PriceStr = PrintTicketAlignText_Tag(priceStrArr[0].PadRightChar(pCharNum, ' '), bSmallP, false, false)[0];  //根据列宽，补空格

      }
      if (centreSet.StyleType == 2 || centreSet.StyleType == 3 || centreSet.StyleType == 4)
      {
        bSmallN = centreSet.NumberSize > 9;
        if (bSmallN)
        {
          orderDetailColumnSetDto.nCharNum = orderDetailColumnSetDto.nCharNum / 2;  //列宽为两行
          nCharNum = nCharNum / 2;  //列宽为两行
        }
        // For a recharge-count ticket whose detail has the NotTime charge type, the number cell
        // shows the unlimited label instead of the quantity.
        if (centreSet.TicketType == TicketTypeEnum.RechargeCount && det.IsLimit == (int)eChargeType.NotTime)
          attrNumStr = "不限次";
        numberStrArr = CommonUtil.SplitByLen(attrNumStr, orderDetailColumnSetDto.nCharNum);   //内容拆分
        numberStr = PrintTicketAlignText_Tag(numberStrArr[0].PadRightChar(nCharNum, ' '), bSmallN, false, false)[0];  //根据列宽，补空格
      }
      bSmallT = centreSet.SubtotalSize > 9;
      if (bSmallT)
      {
        orderDetailColumnSetDto.tCharNum = orderDetailColumnSetDto.tCharNum / 2;  //列宽为两行
        tCharNum = tCharNum / 2;  //列宽为两行
      }
      // VIP goods show a count instead of money in the total cell: OverCount when the charge type
      // is HaveTime, otherwise the unlimited label. All other goods show TotalMoney.
      totalStrArr = CommonUtil.SplitByLen((det.GoodsType == (int)eGoodsType.VIP) ? (det.IsLimit == (int)eChargeType.HaveTime ? det.OverCount.RemoveZero() : "不限次") : det.TotalMoney.RemoveZero(), orderDetailColumnSetDto.tCharNum);   //内容拆分
      totalStr = PrintTicketAlignText_Tag(totalStrArr[0].PadRightChar(tCharNum, ' '), bSmallT,false,false)[0];  //根据列宽，补空格
      // Styles 3 and 4 differ only in the order of the price and number cells.
      switch (centreSet.StyleType)
      {
        case 0:
          lStr.Add($"{goodsStr}{totalStr}");
          break;
        case 1:
          lStr.Add($"{goodsStr}{PriceStr}{totalStr}");
          break;
        case 2:
          lStr.Add($"{goodsStr}{numberStr}{totalStr}");
          break;
        case 3:
          lStr.Add($"{goodsStr}{PriceStr}{numberStr}{totalStr}");
          break;
        case 4:
          lStr.Add($"{goodsStr}{numberStr}{PriceStr}{totalStr}");
          break;
        default:
          break;
      }
      // The number of output rows is the longest split among the cells. For example, a name cut
      // into 3 chunks with a one-chunk total gives two continuation rows, where the total cell is
      // blank padding.
      int maxLen = (new int[] { goodsStrArr.Length, priceStrArr.Length, numberStrArr.Length, totalStrArr.Length }).Max(); //最大行数
      if (maxLen > 1)
      {
        for (int i = 1; i < maxLen; i++)
        {
          // The goods cell is always rebuilt; an empty goods array, as in one-line mode, yields
          // padding. The other cells are rebuilt only when their column was computed, so unused
          // columns keep their empty string.
          if (goodsStrArr.Length > 0)
          {
            if (goodsStrArr.Length > i)
            {
              goodsStr = PrintTicketAlignText_Tag(goodsStrArr[i].PadRightChar(gCharNum, ' '), bSmallG, false, false)[0];
            }
            else
            {
              //占位
              goodsStr = PrintTicketAlignText_Tag("".PadRightChar(gCharNum, ' '), bSmallG, false, false)[0];
            }
          }
          else
          {
            //占位
            goodsStr = PrintTicketAlignText_Tag("".PadRightChar(gCharNum, ' '), bSmallG, false, false)[0];
          }
          if (priceStrArr.Length > 0)
          {
            if (priceStrArr.Length > i)
            {
              PriceStr = PrintTicketAlignText_Tag(priceStrArr[i].PadRightChar(pCharNum, ' '), bSmallP, false, false)[0];
            }
            else
            {
              //占位
              PriceStr = PrintTicketAlignText_Tag("".PadRightChar(pCharNum, ' '), bSmallP, false, false)[0];
            }
          }
          if (numberStrArr.Length > 0)
          {
            if (numberStrArr.Length > i)
            {
              numberStr = PrintTicketAlignText_Tag(numberStrArr[i].PadRightChar(nCharNum, ' '), bSmallN, false, false)[0];
            }
            else
            {
              //占位
              numberStr = PrintTicketAlignText_Tag("".PadRightChar(nCharNum, ' '), bSmallN, false, false)[0];
            }
          }
          if (totalStrArr.Length > 0)
          {
            if (totalStrArr.Length > i)
            {
              totalStr = PrintTicketAlignText_Tag(totalStrArr[i].PadRightChar(tCharNum, ' '), bSmallT, false, false)[0];
            }
            else
            {
              //占位
              totalStr = PrintTicketAlignText_Tag("".PadRightChar(tCharNum, ' '), bSmallT, false, false)[0];
            }
          }
          // Each continuation row is preceded by a line-break tag, so rows do not run together.
          lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
          switch (centreSet.StyleType)
          {
            case 0:
              lStr.Add($"{goodsStr}{totalStr}");
              break;
            case 1:
              lStr.Add($"{goodsStr}{PriceStr}{totalStr}");
              break;
            case 2:
              lStr.Add($"{goodsStr}{numberStr}{totalStr}");
              break;
            case 3:
              lStr.Add($"{goodsStr}{PriceStr}{numberStr}{totalStr}");
              break;
            case 4:
              lStr.Add($"{goodsStr}{numberStr}{PriceStr}{totalStr}");
              break;
            default:
              break;
          }
        }
      }
      // In multi-line mode the combo components follow the table rows, each preceded by a break;
      // one-line mode printed them earlier.
      if (centreSet.IsOneLineShow == 0)
      {
        //1、是否一行展示
        if (centreSet.IsPrintComboDetail == 1 && det.GoodsType == (int)eGoodsType.Group && det.ComboGoodsDetail != null && det.ComboGoodsDetail.Any())
        {
          //2、套餐商品是否需要展示构成
          foreach (var com in det.ComboGoodsDetail)
          {
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));
            var comgoodsDetailInfo = "  " + $"{com.GoodsName} x{(com.Qty == new decimal(-99) ? "不限次" : (com.Qty * det.Number).RemoveZero())}";
            lStr.AddRange(PrintTicketAlignText_Tag(comgoodsDetailInfo, centreSet.GoodsNameSize > 9, false, false));
          }
        }
      }
      return lStr;
    }


    #region 兑换礼品打印

    /// <summary>
    /// 兑换礼品小票
    /// </summary>
    /// <param name="order"></param>
    /// <param name="details"></param>
    /// <param name="pageWidth"></param>
    /// <returns></returns>
    static List<string> PrintRedeemGiftTicketContent_Tag(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
    {
      // Layout order is the item table, a separator line, then totals. The order's TotalMoney is
      // printed as the deducted points.
      List<string> lStr = new List<string>();
      lStr.AddRange(PrintRedeemGiftDetailContent_Tag(details, pageWidth, centreSet));               //兑换礼品内容打印
      lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
      lStr.AddRange(PrintTicketAlignText_Tag($"{"兑换数量"}:{order.TotalNum.RemoveZero()}", false, true, false));
      lStr.AddRange(PrintTicketAlignText_Tag($"{"扣除积分"}:{order.TotalMoney.RemoveZero()}", false, true, false));
      return lStr;
    }


    /// <summary>
    /// 兑换礼品商品详情打印
    /// </summary>
    /// <param name="details"></param>
    /// <param name="pageWidth"></param>
    /// <returns></returns>
    static List<string> PrintRedeemGiftDetailContent_Tag(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
    {
      List<string> lStr = new List<string>();
      // Null or empty details, or details with no goods or service items, produce an empty list
      // with no title either.
      if (details != null && details.Count > 0)
      {
        //判断选中的商品是否有商品类型
        if (details.Any(p => p.GoodsType == (int)eGoodsType.Goods || p.GoodsType == (int)eGoodsType.Service))
        {
          //只打印商品和服务类型内容
          PrintOrderDetailColumnCharNumDto orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto();
          // Title type 3 only labels the price column as points; title and rows both take the
          // configured StyleType. The title builder fills the widths passed by ref, and every row
          // then reuses them.
          string titleStr = PrintConsumeOrderDetailTblTitleStr_Tag(ref orderDetailColumnSetDto, pageWidth, 3, centreSet);
          // The title uses the widths that the call above stored in orderDetailColumnSetDto, and
          // every row below is padded with them.
          lStr.AddRange(PrintTicketAlignText_Tag(titleStr, false, true, false));

          // Only goods and service items are printed; other goods types in the list are skipped.
          foreach (var det in details.Where(p => p.GoodsType == (int)eGoodsType.Goods || p.GoodsType == (int)eGoodsType.Service).ToList())
          {
            if (centreSet.IsOneLineShow == 1)
            {
              // In one-line mode the row's goods cell is blank, so the name must be printed here
              // on its own line.
              lStr.AddRange(PrintTicketAlignText_Tag(CommonTool.GetGoodsNameNOType(det), centreSet.GoodsNameSize > 9, true, false));  //商品名称独占一行
            }
            lStr.AddRange(PrintConsumeOrderDetailStr_Tag(orderDetailColumnSetDto, det, pageWidth, centreSet));
            // A break after each item separates consecutive items.
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));  //隔行打印

          }
        }
      }
      return lStr;
    }
    #endregion


    #region 场地消费打印
    /// <summary>
    /// 场地消费小票
    /// </summary>
    /// <param name="order"></param>
    /// <param name="details"></param>
    /// <param name="pageWidth"></param>
    /// <returns></returns>
    static List<string> PrintVenueConsumeTicketContent_Tag(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth, CentreDetailSetting centreSet)
    {
      List<string> lStr = new List<string>();
      // dscSum totals the TotalMoney of every venue detail marked paid, and is passed on as the
      // amount already paid. dtlDscMoney below holds the same figure for a single venue.
      decimal dscSum = 0;//非改价订单的支付总金额要优惠处理
      if (details != null && details.Any())
      {
        // cIndex counts the venues not yet printed, so the separator at the loop's end falls
        // between venues and not after the last one.
        int cIndex = details.Count;
        foreach (var det in details)
        {
          decimal dtlDscMoney = 0;
          lStr.AddRange(PrintTicketAlignText_Tag($"{"场地"}:{det.VenueName}", false, true, false));
          lStr.AddRange(PrintTicketAlignText_Tag($"{"开始时间"}:{det.StartTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss")}", false, true, false));
          lStr.AddRange(PrintTicketAlignText_Tag($"{"结束时间"}:{det.EndTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss")}", false, true, false));
          //限时打印
          if (!string.IsNullOrEmpty(det.OutTimeLength))
          {
            lStr.AddRange(PrintTicketAlignText_Tag($"{"限时时长"}:{det.TimeLength}", false, true, false));
            if (det.IsPay==1)
            {
              lStr.AddRange(PrintTicketAlignText_Tag($"限时收费:{det.TotalMoney.RemoveZero()}(已支付)", false, true, false));
              dscSum = dscSum + det.TotalMoney;
              dtlDscMoney = dtlDscMoney + det.TotalMoney;
            }
            else
            {
              lStr.AddRange(PrintTicketAlignText_Tag($"限时收费:{det.TotalMoney.RemoveZero()}", false, true, false));
            }
           
            lStr.AddRange(PrintTicketAlignText_Tag($"超时时长:{det.OutTimeLength}", false, true, false));
            lStr.AddRange(PrintTicketAlignText_Tag($"限时超时收费收费:{det.OutTotalMoney}", false, true, false));
          }
          else
          {
            if(det.IsPay == 1)
            {
              dscSum = dscSum + det.TotalMoney;
              dtlDscMoney = dtlDscMoney + det.TotalMoney;
            }
           
          }
          lStr.AddRange(PrintTicketAlignText_Tag($"{"总时长"}:{det.TotalTimeLength}", false, true, false));
          lStr.AddRange(PrintTicketAlignText_Tag($"金额小计:{det.SumTotalMoney.RemoveZero()}", false, true, false));

          // A separator precedes the goods table when there are goods. Without goods, it is still
          // printed for order types above Normal.
          if (det.Details != null && det.Details.Count > 0)
          {
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
          }
          else if (order.Type > (int)eConsumeOrderType.Normal)
          {
            //非普通订单根据是否有商品决定分割线
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
          }
          if (det.Details != null && det.Details.Count > 0)
          {
           
            // Title type 0 keeps the goods column labels. The widths it fills by ref are reused
            // for every row of this venue.
            PrintOrderDetailColumnCharNumDto orderDetailColumnSetDto = new PrintOrderDetailColumnCharNumDto();
            // Title type 0 keeps the goods labels; title and rows both take the configured StyleType.
            string titleStr = PrintConsumeOrderDetailTblTitleStr_Tag(ref orderDetailColumnSetDto, pageWidth, 0, centreSet);
            lStr.AddRange(PrintTicketAlignText_Tag(titleStr, false, true, false));
            //场地单下的商品只打印商品、服务和套餐
            foreach (var det2 in det.Details.Where(p => p.GoodsType == (int)eGoodsType.Goods || p.GoodsType == (int)eGoodsType.Service || p.GoodsType == (int)eGoodsType.Group).ToList())
            {
              if (centreSet.IsOneLineShow == 1)
              {
                lStr.AddRange(PrintTicketAlignText_Tag(CommonTool.GetGoodsNameNOType(det2), centreSet.GoodsNameSize > 9, true, false));  //商品名称独占一行
              }
              lStr.AddRange(PrintConsumeOrderDetailStr_Tag(orderDetailColumnSetDto, det2, pageWidth, centreSet));
              lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.br));  //隔行打印
              // SumTotalMoney is increased on the caller's detail object, so the total below
              // covers the venue plus its goods. For example, a subtotal of 50 with goods of 10
              // and 5 prints 65. The subtotal line above was printed before this addition.
              det.SumTotalMoney = det2.TotalMoney + det.SumTotalMoney;
            }
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));            
            lStr.AddRange(PrintTicketAlignText_Tag($"合计:{det.SumTotalMoney.RemoveZero()}", false, true, false));

          }
          // A per-venue payment block appears only when that venue is paid, the order has more
          // than one venue, and the order type is below Normal. The remaining amount is the
          // goods-inclusive total minus what this venue paid, for example 65 - 50 = 15.
          if (det.IsPay == 1 && details.Count > 1&& order.Type< (int)eConsumeOrderType.Normal)
          { //场地支付打印,多个场地结算支付记录多笔
            lStr.AddRange(PrintPaymentContent_Tag(det.Payments, pageWidth));            
            var paidAmount = det.SumTotalMoney - dtlDscMoney;//剩余应付
            lStr.AddRange(PrintTicketAlignText_Tag($"剩余应付:{paidAmount.RemoveZero()}", false, true, false));
            
          }
          cIndex = cIndex - 1;//已完成的减一賦值給cIndex
          if (cIndex > 0)
          {
            lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
          }       
        }
        
      }
      // This separator is always printed, even with no details, so the order summary is set apart
      // from the venue blocks.
      lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
      // The paid venue total from the loop becomes the summary's already-paid amount.
      lStr.AddRange(PrintVenueConsumeBaseContent_Tag(order, pageWidth, dscSum));
     //订单一单多场地，最后进行支付记录汇总
      lStr.AddRange(PrintPaymentContent_Tag(order.Payments, pageWidth)); //订单支付记录打印
      // Points are shown only when some were earned.
      if (order.TotalPoint > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"获得积分"}:{order.TotalPoint.RemoveZero()}", false, true, false));
      }
      return lStr;
    }


    /// <summary>
    /// 场地基础打印
    /// </summary>
    /// <param name="order"></param>
    /// <param name="pageWidth"></param>
    /// <param name="dtlDscMoney"></param>
    /// <returns></returns>
    static List<string> PrintVenueConsumeBaseContent_Tag(PrintOrderDto order, eTicketPageWidth pageWidth, decimal dtlDscMoney)
    {
      // Each amount line is printed only when its value is positive.
      List<string> lStr = new List<string>();
      if (order.TotalMoney > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"消费金额"}:{order.TotalMoney.RemoveZero()}", false, true, false));
      }

      // The summed discounts are activity, coupon, rounding (zero) and whole-order (single)
      // amounts. RebateMoney is printed but is not part of this sum.
      decimal dscSum = order.ActivityAmount + order.CouponAmount + order.ZeroAmount + order.SingleAmount; //优惠金額

      if (order.RebateMoney > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"折扣优惠"}:{order.RebateMoney.RemoveZero()}", false, true, false));
      }

      if (order.SingleAmount > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"整单优惠"}:{order.SingleAmount.RemoveZero()}", false, true, false));
      }

      if (order.ZeroAmount > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"抹零优惠"}:{order.ZeroAmount.RemoveZero()}", false, true, false));
      }

      if (order.ActivityAmount > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"活动优惠"}:{order.ActivityAmount.RemoveZero()}", false, true, false));
      }

      if (order.CouponAmount > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"优惠券优惠"}:{order.CouponAmount.RemoveZero()}", false, true, false));
      }
      // For append orders the remaining amount is DiscountMoney minus the summed discounts minus
      // the paid amount, shown only when positive. For example, 100 - 10 - 50 prints 40.
      if (order.Type== (int)eConsumeOrderType.append)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"已付金额"}:{dtlDscMoney.RemoveZero()}", false, true, false));
        var paidAmount = order.DiscountMoney - dscSum  - dtlDscMoney;//剩余应付
        if (paidAmount > 0)
        {
          lStr.AddRange(PrintTicketAlignText_Tag($"{"剩余应付"}:{paidAmount.RemoveZero()}", false, true, false));
        }
      }
      
      // The payable amount is printed only for order types greater than append, and only when it
      // is positive.
      decimal disSum = order.DiscountMoney - dscSum;
      if (disSum > 0 && order.Type > (int)eConsumeOrderType.append)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"应付金额"}:{disSum.RemoveZero()}", false, true, false));
      }

      return lStr;
    }

    #endregion

    #region 油站小票

    /// <summary>
    /// 油站小票
    /// </summary>
    /// <param name="order"></param>
    /// <param name="details"></param>
    /// <param name="pageWidth"></param>
    /// <returns></returns>
    static List<string> PrintOilsTicketContent_Tag(PrintOrderDto order, List<OrderDetailPrintOutputDto> details, List<GiveawayInfoOutputDto> giveaway, eTicketPageWidth pageWidth)
    {
      // Order of sections: fuel details, base order info, payments, points if positive, then the
      // giveaway block after a separator when giveaways exist.
      List<string> lStr = new List<string>();
      lStr.AddRange(PrintOilsDetailContent_Tag(details, pageWidth));               //油站内容打印
      lStr.AddRange(PrintConsumeBaseContent_Tag(order, pageWidth));                    //基础信息打印
      lStr.AddRange(PrintPaymentContent_Tag(order.Payments, pageWidth));               //支付方式打印
      if (order.TotalPoint > 0)
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"获得积分"}:{order.TotalPoint.RemoveZero()}", false, true, false));
      }
      if (giveaway != null && giveaway.Any())
      {
        lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
        lStr.AddRange(PrintOilsGiveawayDetailContent_Tag(giveaway, pageWidth));                    //油站赠品内容
      }
      return lStr;
    }

    /// <summary>
    /// Prints each fuel detail as labelled lines for activity, nozzle, product, unit price,
    /// optional discounted price and quantity. A single separator follows all details, and nothing
    /// is printed for null or empty input.
    /// </summary>
    static List<string> PrintOilsDetailContent_Tag(List<OrderDetailPrintOutputDto> details, eTicketPageWidth pageWidth)
    {
      List<string> lStr = new List<string>();
      if (details != null && details.Count > 0)
      {
        foreach (var det in details)
        {
          if (!string.IsNullOrEmpty(det.ActivityInfo))
          {
            // The "m³" symbol is replaced by the Chinese word for cubic metre, in the activity
            // text here and in the unit below.
            lStr.AddRange(PrintTicketAlignText_Tag($"{"今日活动"}:{det.ActivityInfo.Replace("m³", "立方米")}", false, true, false));
          }

          lStr.AddRange(PrintTicketAlignText_Tag($"{"油枪"}:{det.OilGunNum}", false, true, false));
          lStr.AddRange(PrintTicketAlignText_Tag($"{"油品"}:{det.GoodsName}", false, true, false));
          string pricingStr = det.MeasureUnit ?? "";
          if (pricingStr.Equals("m³"))
          {
            pricingStr = "立方米";
          }
          // The unit price uses plain ToString, so unlike quantities it keeps its trailing zeros.
          lStr.AddRange(PrintTicketAlignText_Tag($"{"单价"}:{(det.Price.ToString() + "元/" + pricingStr)}", false, true, false));
          // The discounted price line appears only when it differs from the list price.
          if (det.DiscountPrice != det.Price)
          {
            lStr.AddRange(PrintTicketAlignText_Tag($"{"折后单价"}:{(det.DiscountPrice.ToString() + "元/" + pricingStr)}", false, true, false));
          }
          lStr.AddRange(PrintTicketAlignText_Tag($"{"数量"}:{(det.Number.RemoveZero() + pricingStr)}", false, true, false));



        }
        lStr.AddRange(BasicsPrintTicket_Tag(PrintTicketTagEnum.line));
      }

      return lStr;
    }


    /// <summary>
    /// Prints a two-column giveaway list: a title, then two lines per giveaway, the name and then
    /// the quantity.
    /// </summary>
    static List<string> PrintOilsGiveawayDetailContent_Tag(List<GiveawayInfoOutputDto> giveaway, eTicketPageWidth pageWidth)
    {
      List<string> lStr = new List<string>();
      // Column width comes from the page-width enum's numeric value divided by three. The name
      // column is padded to two thirds of it, so each quantity lines up under the quantity
      // heading.
      int titleSetCharNum = (int)pageWidth / 3;
      if (giveaway != null && giveaway.Any())
      {
        lStr.AddRange(PrintTicketAlignText_Tag($"{"赠品名称".PadRightChar(titleSetCharNum * 2, ' ')}{"数量"}", false, true, false)); //1、打印列标题
        foreach (var det in giveaway)
        {
          lStr.AddRange(PrintTicketAlignText_Tag(det.GoodsName, false, true, false)); //隔行打印
          lStr.AddRange(PrintTicketAlignText_Tag($"{"".ToString().PadRightChar(titleSetCharNum * 2, ' ')}{det.GiveawayNum.RemoveZero()}", false, true, false)); //隔行打印
        }
      }

      return lStr;
    }


  }
    #endregion
}
#endregion

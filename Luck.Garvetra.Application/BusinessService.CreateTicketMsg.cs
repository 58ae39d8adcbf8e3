/*
 * Builds the dynamic message that a receipt printer consumes for one order. It copies the order
 * header into a print DTO and attaches merged payment lines. It then fills a details list whose
 * shape depends on the order type: goods rows plus timed-goods rows, venue rows with their goods
 * nested under them, or fuel rows. Every lookup is scoped to the current company from
 * _WorkContext. The result always carries the template, version, order id and order type, but
 * giveaway and details appear only when the code reaches the branch that assigns them.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Security.Policy;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService:ServiceBase
    {
        /// <summary>
        /// 订单小票消息体（打印）
        /// </summary>
        public dynamic CreateTicketMsg(OrderLog model,bool IsRest= false)
        {
            // ExpandoObject gains a member only when one is assigned, so consumers may find
            // giveaway or details missing rather than null; reading an absent member through
            // dynamic throws a RuntimeBinderException.
            dynamic order = new ExpandoObject();

            //订单信息
            var orderDto = new OrderLogPrintOutputDto();
            // ValueInjecter's InjectFrom copies properties whose names and types match from the
            // order entity; everything set below overrides or adds to that copy.
            orderDto.InjectFrom(model);
            // Null codes become empty strings, so the printed message never carries null for the
            // hand code or the water bill code.
            orderDto.HandCode = !string.IsNullOrEmpty(orderDto.HandCode) ? orderDto.HandCode : "";
            orderDto.WaterBillCode= !string.IsNullOrEmpty(model.WaterBillCode) ? model.WaterBillCode : "";

            //支付方式
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.PayAmount > 0);

            // The payment-type catalogue supplies the display name for each stored payment code;
            // payments are matched to it by code alone.
            var paymenttype = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);

            List<OrderPaymentPrintOutputDto> orderPaymentPrintOutputDtos = new List<OrderPaymentPrintOutputDto>();
            // Only payments with a positive amount were loaded, so zero or refund-style rows never
            // reach the receipt.
            foreach (var item in payments)
            {
                var paymentdto = paymenttype.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                // A payment whose code has no catalogue entry is dropped silently, so its amount
                // is missing from the printed payment list.
                if (paymentdto != null)
                {
                    orderPaymentPrintOutputDtos.Add(new OrderPaymentPrintOutputDto()
                    {
                        PaymentName = paymentdto.PaymentName,
                        PayAmount = item.PayAmount.RemoveZeroNum(),
                        PayContent = item.PayContent
                    });
                }
            }

            // Stays empty when no payment matched, so Payments is then an empty list rather than
            // null.
            List<OrderPaymentPrintOutputDto> dtos = new List<OrderPaymentPrintOutputDto>();
            if (orderPaymentPrintOutputDtos != null && orderPaymentPrintOutputDtos.Any())
            {
                // Cash rows keep the tendered or change figure as text in PayContent; it is summed
                // here because the grouping below discards PayContent.
                decimal chargeAmount = 0;
                foreach (var paydto in orderPaymentPrintOutputDtos)
                {
                    if (paydto.PaymentName == "现金")
                    {
                        if (!string.IsNullOrEmpty(paydto.PayContent))
                        {
                            // Convert.ToDecimal throws a FormatException if PayContent is not
                            // numeric text, which aborts the whole message.
                            chargeAmount += Convert.ToDecimal(paydto.PayContent);
                        }
                    }
                }

                // Merges rows that share a payment name and sums their amounts; for example, two
                // cash rows of 20 and 30 become one cash line of 50.
                dtos = orderPaymentPrintOutputDtos.GroupBy(it => new { it.PaymentName }).Select(g => new OrderPaymentPrintOutputDto()
                {
                    PaymentName = g.Key.PaymentName,
                    PayAmount = g.Sum(it => it.PayAmount)
                }).ToList();

                // The cash total is written back onto the merged cash line. For example,
                // PayContent values of 5 and 2.5 give a merged cash line showing 7.5.
                if (chargeAmount > 0)
                {
                    foreach (var paydto in dtos)
                    {
                        if (paydto.PaymentName == "现金")
                        {
                            paydto.PayContent = chargeAmount.RemoveZero();
                        }
                    }
                }
            }
            // Assigned even when empty, so the printed order always has a payment list.
            orderDto.Payments = dtos;

            // RebateMoney is the header total minus the discount, both taken from the injected
            // copy of the order; for example, 100 and 15 give 85.
            orderDto.RebateMoney = orderDto.TotalMoney - orderDto.DiscountMoney;
            orderDto.IsRest = IsRest;

            // The header goes on the message before the details are built; later steps only add
            // sibling members.
            order.order = orderDto;


            //商品信息

            var details = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);

            // Timed-goods rows must match both the order id and the order's creation time, so rows
            // recorded under a different creation time are not printed.
            var resttime= _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.OrderCreateTime == model.CreateTime);

            var goodsIds=details.Select(p=>p.GoodsID).ToList();
            var resttimeGoodsIds = resttime.Select(p => p.GoodsID).ToList();
            // Goods ids from ordinary and timed rows are merged, so a single goods query serves
            // both loops below; duplicates only repeat a value inside Contains.
            goodsIds.AddRange(resttimeGoodsIds);
            // Only non-blank spec ids are collected, which keeps the spec query limited to rows
            // that reference a spec.
            var specsIds =details.Where(p=>!string.IsNullOrWhiteSpace(p.SpecsId)).Select(p=>p.SpecsId).ToArray();


            // goodsInfos and goodsSpecss are in-memory lookups reused by every branch of the
            // switch below; no further goods queries are made per row.
            var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID==_WorkContext.CompID && goodsIds.Contains(p.Id));
            var goodsSpecss = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id));
            //赠送
            var details1 = _GoodsGiveawayLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID==model.Id);
            // giveaway is added only when giveaway logs exist, so receipts without gifts lack the
            // member entirely.
            if (details1 != null && details1.Any())
            {
                var list = new List<GiveawayInfoOutputDto>();
                foreach (var item2 in details1)
                {
                    list.Add(new GiveawayInfoOutputDto()
                    {
                        GoodsName = item2.GoodsName,
                        GoodsType = item2.GoodsType,
                        GiveawayNum = item2.GiveawayNum
                    });
                }
                order.giveaway = list;
            }


            #region 明细
            // The stored integer is cast to the nullable enum; a value outside the listed cases
            // falls through to default and no details member is set.
            OrderTypeEnum? orderTypeEnum = (OrderTypeEnum?)model.OrderType;

            var orderDetailGoodsFlavors =new List<OrderDetailGoodsFlavor>();
            switch (orderTypeEnum)
            {
                case OrderTypeEnum.Cashier:
                case OrderTypeEnum.Retail:
                case OrderTypeEnum.WaiMai:
                case OrderTypeEnum.CateringReturnTickets:
                case OrderTypeEnum.CateringEndReturnTickets:
                case OrderTypeEnum.Recharge:
                case OrderTypeEnum.Deposit:
                case OrderTypeEnum.Refund:
                case OrderTypeEnum.CateringAdditional:
                    // Flavors are loaded only for this group of order types, because only this
                    // branch looks them up.
                    orderDetailGoodsFlavors = _OrderDetailGoodsFlavorRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                    var detailDtos = new List<OrderDetailPrintOutputDto>();
                    foreach (var item in details)
                    {
                        var detailDto = new OrderDetailPrintOutputDto();
                        detailDto.GoodsType = item.GoodsType;
                        detailDto.GoodsCode = item.GoodsCode;
                        detailDto.GoodsName = item.GoodsName;
                        detailDto.DiscountPrice = item.DiscountPrice.RemoveZeroNum();
                        detailDto.Number = item.Number.RemoveZeroNum(); ;
                        detailDto.TotalMoney = item.TotalMoney.RemoveZeroNum();
                        // A PassDate of -1 and an IsLimit of 1 are the defaults printed when no
                        // member count card is found.
                        detailDto.PassDate = -1;
                        detailDto.IsLimit = 1;
                        // A card lookup is made for every row of a retail order, or for count-type
                        // goods in other order types. It uses the row's BatchCode as the card id
                        // and ignores deleted cards.
                        if (model.OrderType == (int)OrderTypeEnum.Retail || item.GoodsType == (int)GoodsTypeEnum.Count)
                        {
                            var isLimitObj = _MemberCountCardRepository.Find(x => x.Id == item.BatchCode && x.CompID == _WorkContext.CompID && x.IsDelete == 0);

                            if (isLimitObj != null)
                            {
                                detailDto.IsLimit = isLimitObj.IsLimit;
                                detailDto.PassDate = isLimitObj.PassDate;
                            }
                        }
                        // Remaining count: a resting order prints the stored OverCount. Otherwise
                        // the quantity just used is subtracted; for example, OverCount 10 with
                        // Number 2 prints 8.
                        detailDto.OverCount = model.IsResting == 1?item.OverCount.RemoveZeroNum():(item.OverCount - item.Number).RemoveZeroNum();
                        //商品附属信息
                        detailDto.MeasureUnit = "";
                        // Placeholders are set first so that combo rows, which skip the goods
                        // lookup, still print an empty unit, no weighing flag, an empty spec and
                        // an empty combo list.
                        detailDto.IsWeighable = 0;
                        detailDto.SpecsName = "";
                        detailDto.ComboGoodsDetail = new List<PrinterComboGoodsDetailDto>();
                        if (item.GoodsType != (int)GoodsTypeEnum.Combo)
                        {
                            var goods = goodsInfos.FirstOrDefault(p => p.Id == item.GoodsID);

                            //判断是否有规格
                            if (!string.IsNullOrWhiteSpace(item.SpecsId))
                            {
                                detailDto.SpecsName = "";
                                //获取规格详细信息
                                var old = goodsSpecss.FirstOrDefault(p => p.Id == item.SpecsId);
                                //处理规格信息
                                if (old != null)
                                {
                                    // The spec detail is turned into a printable string by
                                    // GoodsSpecsService; if the spec id is not found, SpecsName
                                    // stays empty.
                                    detailDto.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(old.SpecsDetail);
                                }
                            }
                            else
                            {
                                // Without a spec id, the goods record's own spec name is the
                                // default, and a flavor string replaces it below.
                                detailDto.SpecsName = goods.SpecsName;

                                detailDto.GoodsFlavorStr = "";
                                // The flavor is matched by goods id only, so when the same goods
                                // appears on several rows, each of them prints the first flavor
                                // record found.
                                var orderFlavorObj = orderDetailGoodsFlavors.Find(p=>p.GoodsID==item.GoodsID);
                                //判断是否有口味
                                if (orderFlavorObj != null)
                                {
                                    detailDto.GoodsFlavorStr = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(orderFlavorObj.GoodsFlavorJson, false);
                                }
                                //处理口味信息
                                if (!string.IsNullOrWhiteSpace(detailDto.GoodsFlavorStr))
                                {
                                    // A non-blank flavor string takes the spec column's place on
                                    // the receipt.
                                    detailDto.SpecsName = detailDto.GoodsFlavorStr;
                                }
                            }

                            detailDto.MeasureUnit = goods.MeasureUnit;
                            detailDto.IsWeighable = goods.IsWeighable;

                        }
                        else if (!String.IsNullOrWhiteSpace(item.ComboDetail))
                        {
                            // ComboDetail holds a JSON array of combo items. A Qty of -99 is
                            // printed as the fixed unlimited-use text instead of a number.
                            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ComboGoodsDetail>>(item.ComboDetail);
                            if (list != null && list.Any())
                            {
                                //套餐明细
                                detailDto.ComboGoodsDetail = list.Select(p => new PrinterComboGoodsDetailDto()
                                {
                                    GoodsName = p.GoodsName,
                                    Qty = p.Qty == -99 ? "不限次" : p.Qty.ToString() //"不限次"
                                }).ToList();
                            }

                        }

                        detailDtos.Add(detailDto);
                    }


                    #region 计时商品
                    // Timed goods are appended after the ordinary rows in the same details list,
                    // so they print last.
                    if (resttime != null && resttime.Any())
                    {
                        foreach (var itemtime in resttime)
                        {
                            var goods = goodsInfos.FirstOrDefault(p => p.Id == itemtime.GoodsID);


                            var detailDto = new OrderDetailPrintOutputDto();
                            detailDto.GoodsType = itemtime.GoodsType;
                            detailDto.GoodsCode = itemtime.GoodsCode;
                            detailDto.GoodsName = itemtime.GoodsName;
                            // The unit price comes from the current goods record rather than from
                            // the timed row, and the quantity is fixed at 1 per timed row.
                            detailDto.DiscountPrice = goods.Price;
                            detailDto.Number = 1;

                            //计算时长
                            if (itemtime.EndTime == itemtime.StartTime)
                            {
                                detailDto.ChargingDuration = "00:00";
                            }
                            else
                            {
                                // Start and end are numeric stamps; NumberToDate formats each one
                                // as date-time text, which DateTime.Parse then reads back.
                                DateTime start = DateTime.Parse(StringExtension.NumberToDate(itemtime.StartTime.ToString(), "yyyy-MM-dd HH:mm:ss"));

                                DateTime end = DateTime.Parse(StringExtension.NumberToDate(itemtime.EndTime.ToString(), "yyyy-MM-dd HH:mm:ss"));
                                // Whole minutes only, since the cast to int drops seconds; for
                                // example, 7 minutes 50 seconds counts as 7.
                                var total = (decimal)(int)end.Subtract(start).TotalMinutes;

                                string s = "";
                                // Under an hour, minutes are padded to two digits: 7 gives 00:07
                                // and 45 gives 00:45.
                                if (total < 60)
                                {
                                    if (total < 10)
                                    {
                                        s = "00:0" + Convert.ToInt32(total);
                                    }
                                    else
                                    {
                                        s = "00:" + Convert.ToInt32(total);
                                    }
                                }
                                else
                                {
                                    // From an hour upward, both parts are zero-padded: 135 minutes
                                    // gives 02:15. Hours above 99 print in full, so 6000 minutes
                                    // gives 100:00.
                                    decimal hour = Math.Floor(total / 60);
                                    decimal fen = Math.Floor(total % 60);
                                    string str_hour = hour > 9 ? hour.ToString() : ("0" + hour.ToString());
                                    string str_fen = fen > 9 ? fen.ToString() : ("0" + fen.ToString());
                                    s = str_hour + ":" + str_fen;
                                }


                                detailDto.ChargingDuration = s;
                            }
                            // The line total is the timed row's discounted amount, not the price
                            // multiplied by the duration.
                            detailDto.TotalMoney = itemtime.DiscountMoney.RemoveZeroNum();
                            detailDto.PassDate = -1;
                            detailDto.IsLimit = 1;

                            //商品附属信息
                            detailDto.MeasureUnit = "";
                            detailDto.IsWeighable = 0;
                            detailDto.SpecsName = "";
                            // The empty placeholders just above are overwritten here with the
                            // goods record's unit and weighing flag.
                            detailDto.MeasureUnit = goods.MeasureUnit;
                            detailDto.IsWeighable = goods.IsWeighable;

                            detailDtos.Add(detailDto);
                        }
                    }
                    #endregion



                    // For this group, details is a flat list of goods rows followed by timed rows.
                    order.details = detailDtos;
                    break;
                // Venue-type orders print one row per venue segment instead of goods rows; goods
                // are nested under their segments further down.
                case OrderTypeEnum.SessionBilled:
                case OrderTypeEnum.Venue:

                    var details3 = new List<OrderVenueDetailPrintOutputDto>();
                    var venueDetails = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                    if (venueDetails != null && venueDetails.Count > 0)
                    {
                        // A ChargesType of 0 marks an overtime segment. Any other value is a
                        // booked segment, which may absorb a linked overtime segment.
                        var bookingDetails = venueDetails.Where(x => x.ChargesType != 0).ToList();
                        var overtimeDetails = venueDetails.Where(x => x.ChargesType == 0).ToList();
                        if (bookingDetails != null && bookingDetails.Count > 0)
                        {
                            foreach (var p in bookingDetails)
                            {
                                var detailDto = new OrderVenueDetailPrintOutputDto();
                                detailDto.Id = p.Id;
                                detailDto.Price = p.Price;
                                detailDto.StartTime = p.StartTime;
                                detailDto.EndTime = p.EndTime;
                                detailDto.Point = p.Point;
                                detailDto.IsPay = p.IsPay;
                                detailDto.Payments = new List<OrderPaymentPrintOutputDto>();
                                detailDto.TotalMoney = p.TotalMoney;
                                detailDto.VenueName = p.VenueName;
                                detailDto.OrderVenueId = p.OrderVenueId;
                                // TimeLength covers the booked period only and is taken before
                                // EndTime may be extended by overtime.
                                detailDto.TimeLength = CommonUtil.GetTimeLength(detailDto.StartTime, detailDto.EndTime);
                                detailDto.SumTotalMoney = p.TotalMoney;
                                #region 外超计费

                                if (!string.IsNullOrEmpty(detailDto.OrderVenueId))
                                {
                                    // The overtime segment is matched by its Id against the main
                                    // row's OrderVenueId. Once found, it is removed from overtimeDetails so
                                    // it is not printed again as a standalone row below.
                                    var item1 = overtimeDetails.Find(x => x.Id == p.OrderVenueId);
                                    if (item1 != null)
                                    {
                                        if (item1.NoCharge == (int)NoChargeStatus.YesService)
                                        {
                                            // A segment served free of charge shows an overtime
                                            // amount of 0, so the money parsed below is zero.
                                            detailDto.OutTotalMoney = "0";
                                            detailDto.OutTimeLength = CommonUtil.GetTimeLength(item1.StartTime, item1.EndTime);
                                        }
                                        else
                                        {
                                            detailDto.OutTotalMoney = item1.TotalMoney.RemoveZero();
                                            detailDto.OutTimeLength = CommonUtil.GetTimeLength(item1.StartTime, item1.EndTime);
                                        }
                                        // Moving the end time to the overtime's end makes
                                        // TotalTimeLength below span both the booking and its
                                        // overtime.
                                        detailDto.EndTime = item1.EndTime;
                                        // The amount is parsed before the free-of-charge label
                                        // replaces the text, because Convert.ToDecimal would throw
                                        // on that label.
                                        decimal overtimeMoney = Convert.ToDecimal(detailDto.OutTotalMoney);
                                        if (item1.NoCharge == (int)NoChargeStatus.YesService)
                                        {
                                            detailDto.OutTotalMoney = "0 (不计费)";
                                        }

                                        // The combined figure adds booking and overtime money; for
                                        // example, 100 plus 30 gives 130.
                                        detailDto.SumTotalMoney = detailDto.SumTotalMoney + overtimeMoney;
                                        overtimeDetails.Remove(item1);

                                    }
                                }
                                #endregion
                                detailDto.TotalTimeLength = CommonUtil.GetTimeLength(detailDto.StartTime, detailDto.EndTime);
                                details3.Add(detailDto);
                            }
                        }
                        // Overtime segments that no booking claimed print as rows of their own.
                        if (overtimeDetails != null && overtimeDetails.Count > 0)
                        {
                            foreach (var p in overtimeDetails)
                            {
                                var detailDto = new OrderVenueDetailPrintOutputDto();
                                detailDto.Id = p.Id;
                                detailDto.Price = p.Price;
                                detailDto.StartTime = p.StartTime;
                                detailDto.Point = p.Point;
                                detailDto.IsPay = p.IsPay;
                                detailDto.VenueName = p.VenueName;
                                detailDto.NoCharge = p.NoCharge;
                                detailDto.EndTime = p.EndTime;
                                // A free overtime row prints a sum of 0, with the no-charge text
                                // appended to its duration.
                                if (detailDto.NoCharge == (int)NoChargeStatus.YesService)
                                {
                                    detailDto.SumTotalMoney = 0;
                                    detailDto.TotalTimeLength = CommonUtil.GetTimeLength(detailDto.StartTime, detailDto.EndTime) + " " + "不计费";
                                }
                                else
                                {
                                    detailDto.SumTotalMoney = p.TotalMoney;
                                    detailDto.TotalTimeLength = CommonUtil.GetTimeLength(detailDto.StartTime, detailDto.EndTime);
                                }

                                details3.Add(detailDto);
                            }
                        }
                    }
                    // Goods are nested only when the order has detail rows; otherwise each venue
                    // row keeps whatever Details value its DTO starts with.
                    if (details.Any())//garvetra.v9.1.1需求修改，修改单订单多信息打包问题
                    {
                        var orderVenues = details3;
                        string orderVenue = "";
                        //获取每个场地的订单信息
                        foreach (var item in orderVenues)
                        {
                            if (item.Id == orderVenue)
                            {
                                orderVenue = "";
                            }
                            else
                            {
                                var detailDtos3 = new List<OrderDetailPrintOutputDto> { };
                                // A goods row belongs to a venue row when its IndustryObjectID
                                // equals that venue row's Id. Rows matching no venue id are not
                                // printed in this branch.
                                foreach (var itm in details.Where(o => o.IndustryObjectID == item.Id))
                                {
                                    var detailDto = new OrderDetailPrintOutputDto();
                                    detailDto.GoodsType = itm.GoodsType;
                                    detailDto.GoodsCode = itm.GoodsCode;
                                    detailDto.GoodsName = itm.GoodsName;
                                    detailDto.DiscountPrice = itm.DiscountPrice.RemoveZeroNum();
                                    detailDto.Number = itm.Number.RemoveZeroNum();
                                    detailDto.TotalMoney = itm.TotalMoney.RemoveZeroNum();
                                    detailDto.MeasureUnit = "";
                                    detailDto.IsWeighable = 0;
                                    detailDto.SpecsName = "";
                                    detailDto.ComboGoodsDetail = new List<PrinterComboGoodsDetailDto>();
                                    // This mirrors the goods-row logic above but has no flavor,
                                    // count-card or remaining-count handling.
                                    if (itm.GoodsType != (int)GoodsTypeEnum.Combo)
                                    {
                                        var goods = goodsInfos.FirstOrDefault(p => p.Id == itm.GoodsID);

                                        //判断是否有规格
                                        if (!string.IsNullOrWhiteSpace(itm.SpecsId))
                                        {
                                            //获取规格详细信息
                                            var old = goodsSpecss.FirstOrDefault(p => p.Id == itm.SpecsId);
                                            //处理规格信息
                                            if (old != null)
                                            {
                                                detailDto.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(old.SpecsDetail);
                                            }
                                        }
                                        else
                                        {
                                            detailDto.SpecsName = goods.SpecsName;
                                        }

                                        detailDto.MeasureUnit = goods.MeasureUnit;
                                        detailDto.IsWeighable = goods.IsWeighable;

                                    }
                                    else if (!String.IsNullOrWhiteSpace(itm.ComboDetail))
                                    {
                                        var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ComboGoodsDetail>>(itm.ComboDetail);
                                        if (list != null && list.Any())
                                        {
                                            //套餐明细
                                            detailDto.ComboGoodsDetail = list.Select(p => new PrinterComboGoodsDetailDto()
                                            {
                                                GoodsName = p.GoodsName,
                                                Qty = p.Qty == -99 ? "不限次" : p.Qty.ToString() //"不限次"
                                            }).ToList();
                                        }

                                    }
                                    detailDtos3.Add(detailDto);
                                }

                                item.Details = detailDtos3;
                            }
                        }
                    }
                    // For venue orders, details is the list of venue rows, each carrying its own
                    // nested goods.
                    order.details = details3;
                    break;
                // Fuel orders print one row per order detail, enriched with the pump gun number
                // and discount text from the fuel detail table.
                case OrderTypeEnum.Oils:
                    var details4 = new List<OilsOrderDetailPrintOutputDto>();

                    var details5 = _OilsOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);//garvetra.v9.1.2需求修改，油站小票打印问题

                    foreach (var item in details)
                    {
                        string discountInfo = string.Empty;
                        string OilGunNum = string.Empty;
                        string opertorType = string.Empty;
                        // The member card is looked up again on every row with the same filter;
                        // its level id is stored in opertorType, which nothing below reads.
                        var memCard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == model.MemID && p.IsDelete == 0);
                        if (memCard != null)
                        {
                            opertorType = memCard.LevelID;
                        }
                        // The fuel detail is matched by fuel id against the goods id, taking the
                        // first match; when none exists, the gun number and activity text print
                        // empty.
                        var oilsCustomOpert = details5.Where(p => p.OilsID == item.GoodsID).FirstOrDefault();
                        if (oilsCustomOpert != null)
                        {
                            discountInfo = oilsCustomOpert.DiscountInfo;
                            OilGunNum = oilsCustomOpert.OilGunNum;
                        }
                        var detailDto = new OilsOrderDetailPrintOutputDto
                        {
                            GoodsType = item.GoodsType,
                            GoodsCode = string.IsNullOrEmpty(item.GoodsCode) ? "" : item.GoodsCode,
                            GoodsName = item.GoodsName,
                            DiscountPrice = item.DiscountPrice.RemoveZeroNum(),
                            Number = item.Number.RemoveZeroNum(),
                            TotalMoney = item.TotalMoney.RemoveZeroNum(),
                            Price = item.Price.RemoveZeroNum(),
                            MeasureUnit = item.Unit,
                            OilGunNum = OilGunNum,
                            ActivityInfo = discountInfo
                        };


                        details4.Add(detailDto);
                    }

                    order.details = details4;
                    break;
                // Rest orders, and any type not listed, get no details member; only the header,
                // payments and optional giveaway are sent.
                case OrderTypeEnum.Rest:
                    break;
                default:break;
            }
            #endregion
            // The template is chosen from the same order and rest flag, after all content members
            // have been set.
            order.template = GetTicketTemplateMsg(model, IsRest);
            // The version number is fixed at 0 for every message this method builds.
            order.APIVersionNumber = 0;
            order.OrderID = model.Id;
            order.OrderType = model.OrderType;
            return order;
        }
    }
}

/*
 * Builds a dynamic payload for a cloud-printed receipt from one order record. It copies the order
 * into a print DTO and attaches payment lines, named from the configured payment types. It then
 * fills `details` with a shape chosen by order type: goods lines for sales orders, venue lines
 * with their goods nested under them for venue orders, or fuel lines with discount text for
 * refuelling orders. Every repository query is filtered by the current context's company ID. Last,
 * it attaches a template from GetTicketCloudTemplateMsg, passing the reprint flag through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        #region 云打印票据
        /// <summary>
        /// 创建云打印票据
        /// </summary>
        /// <param name="model">单据流水</param>
        /// <param name="IsRest">是否重打，非必填项</param>
        /// <returns>云打印票据</returns>
        public dynamic CreateCloudTicketMsg(OrderLog model, bool IsRest = false)
        {
            // An ExpandoObject lets callers read order, details and template as dynamic members.
            // Details is assigned only for the order types listed in the switch, so any other type
            // yields a payload without a details member.
            dynamic print = new System.Dynamic.ExpandoObject();
            var order = new OrderLogPrintOutputDto();
            order.InjectFrom(model);
            // Null HandCode is normalised to an empty string, so the receipt never carries a null
            // hand code.
            order.HandCode = string.IsNullOrEmpty(order.HandCode) ? "" : order.HandCode;
            // Only payment rows with a positive amount are printed; rows at zero or below are left
            // off the receipt.
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.PayAmount > 0);
            var paymentTypes = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            var orderPayments = new List<OrderPaymentPrintOutputDto>();
            // A payment whose code matches no entry in the payment type list is dropped without
            // error. When codes repeat in that list, the first match supplies the name.
            foreach(var item in payments)
            {
                var paymentType = paymentTypes.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (paymentType != null)
                {
                    var paymentName = paymentType.PaymentName;
                    // Codes 002 and 003 get the suffix 支付 appended to their configured name; a
                    // type named X prints as X支付.
                    if (paymentType.PaymentCode == "002" || paymentType.PaymentCode == "003")
                    {
                        paymentName += "支付";
                    }
                    orderPayments.Add(new OrderPaymentPrintOutputDto
                    {
                        PaymentName = paymentName,
                        PayAmount = item.PayAmount.RemoveZeroNum()
                    });
                }
            }
            order.Payments = orderPayments;
            print.order = order;
            // Order details are loaded once and reused by every branch below: as plain lines, as
            // goods nested under venues, or as fuel lines.
            var orderDetails = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
            // Goods and spec IDs are gathered first so that goods and specs load in two queries
            // instead of one per line. Blank spec IDs are excluded.
            var goodsIds = orderDetails.Select(p => p.GoodsID).ToArray();
            var specsIds = orderDetails.Where(p => !string.IsNullOrWhiteSpace(p.SpecsId)).Select(p => p.SpecsId).ToArray();
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID
                                              && goodsIds.Contains(p.Id));
            var specs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID
                                              && specsIds.Contains(p.Id));

            // OrderType is cast to the enum. Values with no case here fall out of the switch and
            // leave details unset.
            switch ((OrderTypeEnum)model.OrderType)
            {
                case OrderTypeEnum.商品销售:
                case OrderTypeEnum.商品销售_点餐:
                case OrderTypeEnum.餐饮销售:
                case OrderTypeEnum.快速收银:
                case OrderTypeEnum.电子卡销售:
                case OrderTypeEnum.实体卡销售:
                case OrderTypeEnum.进销退_销售:
                case OrderTypeEnum.通用场景_商品销售:
                case OrderTypeEnum.通用场景_电子卡交易:
                    var details = new List<OrderDetailPrintOutputDto>();
                    foreach (var itm in orderDetails)
                    {
                        var detail = new OrderDetailPrintOutputDto();
                        detail.GoodsType = itm.GoodsType;
                        detail.GoodsCode = itm.GoodsCode;
                        detail.GoodsName = itm.GoodsName;
                        detail.DiscountPrice = itm.DiscountPrice.RemoveZeroNum();
                        detail.Number = itm.Number.RemoveZeroNum();
                        detail.TotalMoney = itm.TotalMoney.RemoveZeroNum();
                        detail.OverCount = itm.OverCount.RemoveZeroNum();
                        // Unit, weighable flag and spec name start empty or 0, so lines that skip
                        // the goods lookup still print defined values.
                        detail.MeasureUnit = "";
                        detail.IsWeighable = 0;
                        detail.SpecsName = "";
                        // Lines with GoodsType 5 skip the goods and spec lookup and keep the
                        // defaults set above.
                        if (itm.GoodsType != 5)
                        {
                            var good = goods.FirstOrDefault(p => p.Id == itm.GoodsID);
                            // When a line has a spec ID, its spec name is built from the spec's
                            // SpecsDetail by GoodsSpecsService. Otherwise it falls back to the
                            // goods record's own SpecsName.
                            if (!string.IsNullOrWhiteSpace(itm.SpecsId))
                            {
                                var spec = specs.FirstOrDefault(p => p.Id == itm.SpecsId);
                                detail.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                            }
                            else
                            {
                                detail.SpecsName = good.SpecsName;
                            }
                            detail.MeasureUnit = good.MeasureUnit;
                            detail.IsWeighable = good.IsWeighable;
                        }
                        details.Add(detail);
                    }
                    print.details = details;
                    break;
                case OrderTypeEnum.场地销售:
                case OrderTypeEnum.场地卡销售:
                    var venues = new List<OrderVenueDetailPrintOutputDto>();
                    var orderVenueDetails = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                    if (orderVenueDetails != null && orderVenueDetails.Count > 0)
                    {
                        // Rows with a nonzero ChargesType are printed first. Rows with ChargesType
                        // 0 go into a separate mutable list, so rows already printed through a
                        // link can be removed from it.
                        var venueList = orderVenueDetails.Where(x => x.ChargesType != 0).ToList();
                        var venueLists = orderVenueDetails.Where(x => x.ChargesType == 0).ToList();

                        // 反向； 套餐
                        if (venueList != null && venueList.Count > 0)
                        {
                            foreach (var p in venueList)
                            {
                                var venDetail = new OrderVenueDetailPrintOutputDto();
                                venDetail.Id = p.Id;
                                venDetail.Price = p.Price;
                                venDetail.StartTime = p.StartTime;
                                venDetail.EndTime = p.EndTime;
                                // An EndTime of 0 is replaced by BillingTime, so open-ended rows
                                // still print an end value.
                                if (p.EndTime == 0)
                                {
                                    venDetail.EndTime = p.BillingTime;
                                }
                                venDetail.Point = p.Point;
                                venDetail.IsPay = p.IsPay;
                                venDetail.TotalMoney = p.TotalMoney;
                                venDetail.VenueName = p.VenueName;
                                // Suffixes stack. A row with ChargesType 2 and IsPay 1 prints as
                                // Name(套餐)(已付).
                                if (p.ChargesType == 1)
                                {
                                    venDetail.VenueName = venDetail.VenueName + "(反向)";
                                }
                                else if (p.ChargesType == 2)
                                {
                                    venDetail.VenueName = venDetail.VenueName + "(套餐)";
                                }
                                if (p.IsPay == 1)
                                {
                                    venDetail.VenueName = venDetail.VenueName + "(已付)";
                                }
                                venDetail.OrderVenueId = p.OrderVenueId;
                                venues.Add(venDetail);
                                // 超时场地
                                if (!string.IsNullOrEmpty(p.OrderVenueId))
                                {
                                    var super = venueLists.Find(x => x.Id == p.OrderVenueId);
                                    if (super != null)
                                    {
                                        var supers = new OrderVenueDetailPrintOutputDto();
                                        supers.Id = super.Id;
                                        supers.Price = super.Price;
                                        supers.StartTime = super.StartTime;
                                        supers.EndTime = super.EndTime;
                                        supers.Point = super.Point;
                                        supers.IsPay = super.IsPay;
                                        supers.TotalMoney = super.TotalMoney;
                                        supers.VenueName = super.VenueName;
                                        // A linked row shows 超时 when IsOverTime is 1. It shows 不计费
                                        // when NoCharge is 1, and its printed total is then forced
                                        // to 0.
                                        if (super.IsOverTime == 1)
                                        {
                                            supers.VenueName = supers.VenueName + "(超时)";
                                        }
                                        if (super.NoCharge == 1)
                                        {
                                            supers.VenueName = supers.VenueName + "(不计费)";
                                            supers.TotalMoney = 0;
                                        }
                                        venues.Add(supers);
                                        // Removing the linked row keeps it from being printed
                                        // again, with the 正向 suffix, by the loop over the
                                        // remaining rows.
                                        venueLists.Remove(super);

                                    }
                                }
                            }
                        }
                        // 正常计费场地                       
                        if (venueLists != null && venueLists.Count > 0)
                        {
                            foreach (var p in venueLists)
                            {
                                var venDetail = new OrderVenueDetailPrintOutputDto();
                                venDetail.Id = p.Id;
                                venDetail.Price = p.Price;
                                venDetail.StartTime = p.StartTime;
                                venDetail.EndTime = p.EndTime;
                                venDetail.Point = p.Point;
                                venDetail.IsPay = p.IsPay;
                                venDetail.TotalMoney = p.TotalMoney;
                                // Every remaining ChargesType 0 row is marked 正向. NoCharge 1 also
                                // appends 不计费 and zeroes the printed total.
                                venDetail.VenueName = p.VenueName + "(正向)";
                                if (p.NoCharge == 1)
                                {
                                    venDetail.VenueName = venDetail.VenueName + "(不计费)";
                                    venDetail.TotalMoney = 0;
                                }
                                venues.Add(venDetail);
                            }
                        }
                    }
                    // Goods lines are nested under the venue whose Id equals the line's
                    // IndustryObjectID. sid carries state across iterations. For venues [A linked
                    // to B, B], A's goods are assigned to B and A gets an empty list, and sid
                    // becomes B. When the loop reaches B, it matches sid, so sid is cleared and B
                    // is skipped. B therefore keeps A's goods, and lines tied to B's own Id are
                    // not collected.
                    if (orderDetails.Any())
                    {
                        var sid = "";
                        foreach (var item in venues)
                        {
                            if (item.Id == sid)
                            {
                                sid = "";
                                continue;
                            }
                            var indus = new List<OrderDetailPrintOutputDto>();

                            foreach (var itm in orderDetails.Where(o => o.IndustryObjectID == item.Id))
                            {
                                var indu = new OrderDetailPrintOutputDto();
                                indu.GoodsType = itm.GoodsType;
                                indu.GoodsCode = itm.GoodsCode;
                                indu.GoodsName = itm.GoodsName;
                                indu.DiscountPrice = itm.DiscountPrice.RemoveZeroNum();
                                indu.Number = itm.Number.RemoveZeroNum();
                                indu.TotalMoney = itm.TotalMoney.RemoveZeroNum();
                                indu.MeasureUnit = "";
                                indu.IsWeighable = 0;
                                indu.SpecsName = "";
                                // Goods and spec resolution matches the sales branch, except that
                                // a spec ID with no loaded spec leaves SpecsName empty.
                                if (itm.GoodsType != 5)
                                {
                                    var good = goods.FirstOrDefault(p => p.Id == itm.GoodsID);
                                    if (!string.IsNullOrWhiteSpace(itm.SpecsId))
                                    {
                                        var spec = specs.FirstOrDefault(p => p.Id == itm.SpecsId);
                                        if (spec != null)
                                        {
                                            indu.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                        }
                                    }
                                    else
                                    {
                                        indu.SpecsName = good.SpecsName;
                                    }
                                    indu.MeasureUnit = good.MeasureUnit;
                                    indu.IsWeighable = good.IsWeighable;
                                }
                                indus.Add(indu);
                            }

                            // Find returns the first venue entry with a matching Id. An empty
                            // OrderVenueId means the item keeps its own goods.
                            var ovd = string.IsNullOrEmpty(item.OrderVenueId) ? null : venues.Find(x => x.Id == item.OrderVenueId);
                            if (ovd != null)
                            {
                                ovd.Details = indus;
                                sid = ovd.Id;
                                item.Details = new List<OrderDetailPrintOutputDto>();
                            }
                            else
                            {
                                item.Details = indus;
                            }
                        }
                    }
                    // The venue list is assigned even when empty. If the order has no detail
                    // lines, the venue entries get no Details lists at all.
                    print.details = venues;

                    break;
                case OrderTypeEnum.加油:
                    var oilsDetails = new List<OilsOrderDetailPrintOutputDto>();
                    // Fuel detail rows are loaded once and matched to each order line by
                    // IndustryObjectID to supply the gun number.
                    var orderOilsDetails = _OilsOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                    foreach (var item in orderDetails)
                    {
                        string ActivityInfo = string.Empty;
                        var levelId = string.Empty;
                        // The member card is queried on every iteration with the same filter. If
                        // no card is found, levelId stays empty and the discount lookups run with
                        // an empty level ID.
                        var memCard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == model.MemID && p.IsDelete == 0);
                        if (memCard != null)
                        {
                            levelId = memCard.LevelID;
                        }
                        // 获取门店下会员级别对应的油品优惠
                        var dic = _OilsDiscountSpecruleRepository.Single(p =>
                                                    p.LevelID == levelId
                                                    && p.OilGoodID == item.GoodsID
                                                    && p.ShopID == _WorkContext.ShopID);

                        // A rule specific to this shop, member level and fuel goods takes
                        // precedence. Only when none exists does the level-wide discount further
                        // down apply.
                        if (dic != null)
                        {
                            // Type 1 means a fixed amount off per unit and prints only when the
                            // amount is nonzero. Type 2 means a rate and prints only when the rate
                            // is not 1. For unit 升 and rate 0.9, 0.9 × 10 = 9, formatted by
                            // RemoveZero, gives 每升9折.
                            if ((dic.ConsumType == 1 && dic.ConsumMoney != 0) || (dic.ConsumType == 2 && dic.ConsumMoney != 1))
                            {
                                ActivityInfo = dic.ConsumType == 1 ? "每" + item.Unit + "优惠" + dic.ConsumMoney.RemoveZero() + "元" : "每" + item.Unit + (dic.ConsumMoney * 10).RemoveZero() + "折";
                            }
                        }
                        else
                        {
                            // 按会员等级优惠
                            var od = _OilsDiscountRepository.Single(p =>
                                                     p.LevelID == levelId);
                            if (od != null)
                            {
                                // Same rule as the shop-specific case. With neither rule found, or
                                // with a zero amount or a rate of 1, ActivityInfo stays empty.
                                if ((od.ConsumType == 1 && od.ConsumMoney != 0) || (od.ConsumType == 2 && od.ConsumMoney != 1))
                                {
                                    ActivityInfo = od.ConsumType == 1 ? "每" + item.Unit + "优惠" + od.ConsumMoney.RemoveZero() + "元" : "每" + item.Unit + (od.ConsumMoney * 10).RemoveZero() + "折";
                                }
                            }
                        }

                        // Null goods codes print as empty. The gun number comes from the first
                        // fuel detail whose Id equals the line's IndustryObjectID, or empty when
                        // none matches.
                        var oild = new OilsOrderDetailPrintOutputDto()
                        {
                            GoodsType = item.GoodsType,
                            GoodsCode = string.IsNullOrEmpty(item.GoodsCode) ? "" : item.GoodsCode,
                            GoodsName = item.GoodsName,
                            DiscountPrice = item.DiscountPrice.RemoveZeroNum(),
                            Number = item.Number.RemoveZeroNum(),
                            TotalMoney = item.TotalMoney.RemoveZeroNum(),
                            Price = item.Price.RemoveZeroNum(),
                            MeasureUnit = item.Unit,
                            OilGunNum = orderOilsDetails.Where(p => p.Id == item.IndustryObjectID).FirstOrDefault() != null ? orderOilsDetails.Where(p => p.Id == item.IndustryObjectID).FirstOrDefault().OilGunNum : string.Empty,
                            ActivityInfo = ActivityInfo,
                        };
                        oilsDetails.Add(oild);
                    }
                    print.details = oilsDetails;

                    break;

            }
            // The template is attached last. The reprint flag is passed to
            // GetTicketCloudTemplateMsg unchanged, along with the order.
            print.template = GetTicketCloudTemplateMsg(model, IsRest);
            return print;
        }


        #endregion
    }
}

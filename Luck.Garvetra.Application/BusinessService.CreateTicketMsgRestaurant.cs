/*
 * Builds a dynamic print payload for a restaurant order log entry, read within the current
 * company. The entry's order is copied into a print DTO, and its positive payments are summed per
 * payment name. The order's positive-quantity detail lines are filtered, and only take-things
 * orders get their details turned into print rows. The payload also carries a ticket template
 * built from the order.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Luck.Common.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Extensions;
using Omu.ValueInjecter;
namespace Luck.Garvetra.Application
{
    public partial class BusinessService: ServiceBase
    {
        public dynamic CreateTicketMsgRestaurant(string orderId)
        {
            dynamic data = new ExpandoObject();
            // Single is used for the log entry and the order, and the rest of the method
            // dereferences both results with no null check.
            var infos = _RestaurantOrderLogRepository.Single(p => p.Id == orderId && p.CompID == _WorkContext.CompID);
            var status = new[] { 5, 6, 7, 8, 9 };
            var statusRes = new[] { 3, 4 };
            // Collects Ids of log rows for the same order whose Status is 5 to 9 or whose
            // RestaurantStatus is 3 or 4; these Ids later exclude detail rows.
            var infosList = _RestaurantOrderLogRepository.GetAll().Where(p => p.OrderId == infos.OrderId && (status.Contains(p.Status) || statusRes.Contains(p.RestaurantStatus)) && p.CompID == _WorkContext.CompID).Select(it => it.Id).ToList();
            var model = _OrderLogRepository.Single(p => p.Id == infos.OrderId && p.CompID == _WorkContext.CompID);
            var order = new OrderLogPrintOutputDto();
            order.InjectFrom(model);
            order.HandCode = !string.IsNullOrEmpty(order.HandCode) ? order.HandCode : "";
            var payList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            var temppayments = new List<OrderPaymentPrintOutputDto>();
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.PayAmount > 0);
            // Payments whose code matches no entry in the payment list are left off the ticket.
            foreach (var item in payments)
            {
                var payType = payList.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (payType != null)
                {
                    temppayments.Add(new OrderPaymentPrintOutputDto { PaymentName = payType.PaymentName, PayAmount = item.PayAmount.RemoveZeroNum(), PayContent = item.PayContent });
                }

            }
            var infosPayments = new List<OrderPaymentPrintOutputDto>();
            if (temppayments != null && temppayments.Any())
            {
                // PayContent is summed only for rows named "现金". Convert.ToDecimal throws if that
                // text is not numeric.
                decimal cashAmont = 0;
                foreach (var pay in temppayments)
                {
                    if (pay.PaymentName == "现金" && !string.IsNullOrEmpty(pay.PayContent))
                    {
                        cashAmont += Convert.ToDecimal(pay.PayContent);
                    }
                }
                // Grouping by name sums PayAmount but drops PayContent. For example, two "现金"
                // payments of 50 and 20 with PayContent "50" and "20" become one row with
                // PayAmount 70 and no PayContent, until the total is set again below.
                infosPayments = temppayments.GroupBy(it => new { it.PaymentName }).Select(g => new OrderPaymentPrintOutputDto
                {
                    PaymentName = g.Key.PaymentName,
                    PayAmount = g.Sum(it => it.PayAmount)
                }).ToList();
                if (cashAmont > 0)
                {
                    foreach (var pay in infosPayments)
                    {
                        if (pay.PaymentName == "现金")
                        {
                            pay.PayContent = cashAmont.RemoveZero();
                        }
                    }
                }
            }
            order.Payments = infosPayments;
            // Derived from fields injected from the order, e.g. TotalMoney 100 and DiscountMoney
            // 15 give 85.
            order.RebateMoney = order.TotalMoney - order.DiscountMoney;
            order.BillCode = infos.BillCode;
            data.order = order;
            bool re = (infosList != null) ? infosList.Any() : false;
            List<RestaurantOrderDetail> orderDetailList = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID ==model.Id && p.Quanity > 0);
            if (orderDetailList!=null && orderDetailList.Any())
            {
                // With matching log Ids, a line must both be absent from them and have IsUpload 0.
                // Without them, only IsUpload 0 is required. An empty or null list from Get skips
                // this filter.
                orderDetailList = orderDetailList.Where(it => re ? (!infosList.Contains(it.Id) && it.IsUpload == 0) : it.IsUpload == 0).ToList();

            }
            var goodsIds = orderDetailList.Select(p => p.GoodsID).ToArray();
            var goodInfo = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id));
            // Only this order type gets data.details, so other payloads lack that member.
            if (model.OrderType == (int)OrderTypeEnum.Takethings)
            {
                List<OrderDetailPrintOutputDto> details = new List<OrderDetailPrintOutputDto>();
                foreach (var itm in orderDetailList)
                {
                    OrderDetailPrintOutputDto detailPrintOutputDto = new OrderDetailPrintOutputDto();
                    detailPrintOutputDto.GoodsType = itm.GoodsType;
                    detailPrintOutputDto.GoodsCode = itm.GoodsCode;
                    detailPrintOutputDto.GoodsName = itm.GoodsName;
                    detailPrintOutputDto.DiscountPrice = itm.Price;
                    detailPrintOutputDto.Number = itm.Quanity.RemoveZeroNum();
                    detailPrintOutputDto.TotalMoney = (itm.Quanity * itm.Price);
                    detailPrintOutputDto.IsLimit = (int)IsLimit.Limit;
                    detailPrintOutputDto.PassDate = (long)PassDateType.OnlyUseTodayPerDay;
                    detailPrintOutputDto.MeasureUnit = "";
                    detailPrintOutputDto.IsWeighable = 0;
                    detailPrintOutputDto.SpecsName = "";
                    // Material lines keep the empty spec, unit and weighable defaults. Other lines
                    // copy them from the goods record with the same Id.
                    if (itm.GoodsType != (int)GoodsType.Material)
                    {
                        var infoGood = goodInfo.FirstOrDefault(p => p.Id == itm.GoodsID);
                        detailPrintOutputDto.SpecsName = infoGood.SpecsName;
                        detailPrintOutputDto.MeasureUnit = infoGood.MeasureUnit;
                        detailPrintOutputDto.IsWeighable = infoGood.IsWeighable;
                    }
                    details.Add(detailPrintOutputDto);
                }
                data.details = details;
            }

            // BillCode is copied onto the order entity before it is passed to
            // GetTicketTemplateMsg.
            model.BillCode = infos.BillCode;
            data.template = GetTicketTemplateMsg(model);
            return data;
        }
    }
}

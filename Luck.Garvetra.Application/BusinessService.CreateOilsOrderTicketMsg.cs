/*
 * Builds the print data for one order's receipt as a dynamic object holding the order summary, its
 * payments grouped by payment name, line items shaped by order type, and a filled ticket template.
 * Payments, details, goods, specs and oil-fill rows come from the repositories, always filtered by
 * the company ID in _WorkContext. Member card, level, staff, operator and shop come from service
 * classes built on the same context. The template's enabled header, top and bottom fields are
 * copied into a TicketTemplateConfig with their values set, and the whole result is null when the
 * order's member card cannot be found.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// Callers must handle a null return, which happens only when the member card lookup fails.
        /// Data loading and header filling have already run by that point. A non-null result always
        /// carries order, IsPrintLogo, IsPrintQrcode and template, but details is set only for the
        /// order types handled in the switch below.
        /// </summary>
        public object CreateOilsOrderTicketMsg(OrderLog model)
        {
            // 小票模板参数                
            dynamic config = new System.Dynamic.ExpandoObject();
            #region 设置普通订单号
            // Copies matching properties from the order log onto the print DTO, and HandCode is
            // then normalised so a null prints as an empty string.
            var order = new OrderLogPrintOutputDto();
            order.InjectFrom(model);
            order.HandCode = !string.IsNullOrEmpty(order.HandCode) ? order.HandCode : "";
            #endregion
            #region 设置支付数据
            // Only payments with a positive amount are loaded, so zero or negative tenders never
            // reach the receipt.
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.PayAmount > 0);
            var paymentContents = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            var orderPayments = new List<OrderPaymentPrintOutputDto>();
            foreach (var one in payments)
            {
                // A payment whose code is not in the payment-type list is dropped silently, so its
                // amount will not show on the receipt even though it was paid.
                var paymentContent = paymentContents.FirstOrDefault(p => p.PaymentCode == one.PaymentCode);
                if (paymentContent != null)
                {
                    orderPayments.Add(new OrderPaymentPrintOutputDto
                    {
                        PaymentName = paymentContent.PaymentName,
                        PayAmount = one.PayAmount.RemoveZeroNum(),
                        PayContent = one.PayContent
                    });
                }
            }
            var orderLogPayments_ = new List<OrderPaymentPrintOutputDto>();
            if (orderPayments != null && orderPayments.Any())
            {
                // For cash rows, PayContent holds a numeric string, which is summed separately as
                // the amount handed over. Convert.ToDecimal throws if a non-empty PayContent is
                // not a valid number.
                var cashPayAmount = orderPayments.Where(it => it.PaymentName == "现金"
                && !string.IsNullOrEmpty(it.PayContent))
                    .Sum(it => Convert.ToDecimal(it.PayContent));

                // Merges rows that share a payment name into one line with the summed PayAmount.
                // For example, two cash payments of 50 and 30 become one cash line of 80.
                // PayContent is not carried over by the grouping and is only restored for cash
                // below.
                orderLogPayments_ = orderPayments.GroupBy(it => new { it.PaymentName })
                    .Select(g => new OrderPaymentPrintOutputDto
                    {
                        PaymentName = g.Key.PaymentName,
                        PayAmount = g.Sum(it => it.PayAmount)
                    }).ToList();

                // The summed cash PayContent goes onto the merged cash line. Continuing the
                // example, PayContent values "100" and "50" make it 150 beside a PayAmount of 80.
                // Other payment types print with no PayContent.
                if (cashPayAmount > 0)
                {
                    foreach (var one in orderLogPayments_)
                    {
                        if (one.PaymentName == "现金")
                        {
                            one.PayContent = cashPayAmount.RemoveZero();
                        }
                    }
                }
            }
            order.Payments = orderLogPayments_;
            #endregion
            #region 返利金额
            // For example, a TotalMoney of 100 with a DiscountMoney of 85 gives a RebateMoney of
            // 15. The values come from the injected DTO, so they match the order log's fields of
            // the same name.
            order.RebateMoney = order.TotalMoney - order.DiscountMoney;
            #endregion
            config.order = order;
            #region 订单明细数据
            // Goods and spec IDs are collected first so that goods info and specs can each be
            // loaded in one query. Blank spec IDs are left out of the lookup.
            var OrderDetails = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
            var goodsIds = OrderDetails.Select(p => p.GoodsID).ToArray();
            var specsIds = OrderDetails.Where(p => !string.IsNullOrWhiteSpace(p.SpecsId))
                .Select(p => p.SpecsId).ToArray();
            var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id));
            var goodsSpecs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id));
            // The order type decides how details is built. General sale and top-up types get the
            // goods detail shape, oil filling gets the oil detail shape, and every other type
            // leaves config.details unset.
            switch ((OrderTypeEnum)model.OrderType)
            {
                // 商品售卖
                case OrderTypeEnum.GoodsSale:
                // 营业外收入
                case OrderTypeEnum.Profit:
                // 集点账户充值
                case OrderTypeEnum.PointPay:
                // 会员卡账户充值
                case OrderTypeEnum.MemCardPay:
                // 套餐充值
                case OrderTypeEnum.MemCountCardPay:
                // 集点券充值
                case OrderTypeEnum.MemCouponPay:
                // 活动申购
                case OrderTypeEnum.PromotionPay:
                // 积分兑换
                case OrderTypeEnum.MemIntegral:
                    var details = new List<OrderDetailPrintOutputDto>();
                    foreach (var one in OrderDetails)
                    {
                        OrderDetailPrintOutputDto detailPrint = new OrderDetailPrintOutputDto();
                        detailPrint.GoodsType = one.GoodsType;
                        detailPrint.GoodsCode = one.GoodsCode;
                        detailPrint.GoodsName = one.GoodsName;
                        detailPrint.DiscountPrice = one.DiscountPrice.RemoveZeroNum();
                        detailPrint.Number = one.Number.RemoveZeroNum();
                        detailPrint.TotalMoney = one.TotalMoney.RemoveZeroNum();
                        // -1 is the default pass date. Only count-card top-ups replace it, using
                        // the member count card whose Id equals the detail's BatchCode and which
                        // is not deleted.
                        detailPrint.PassDate = -1;
                        if (model.OrderType == (int)OrderTypeEnum.MemCountCardPay)
                        {
                            var memberCountCard = _MemberCountCardRepository.Single(x => x.Id == one.BatchCode && x.CompID == _WorkContext.CompID && x.IsDelete == 0);
                            if (memberCountCard != null)
                            {
                                detailPrint.PassDate = memberCountCard.PassDate;
                            }
                        }
                        detailPrint.OverCount = one.OverCount.RemoveZeroNum();
                        detailPrint.MeasureUnit = "";
                        detailPrint.IsWeighable = 0;
                        detailPrint.SpecsName = "";
                        // Rows with GoodsType 5 skip the goods lookup and keep the empty unit,
                        // zero weighable flag and empty spec name set just above. All other rows
                        // need their goods record found in goodsInfos.
                        if (one.GoodsType != 5)
                        {
                            var goods = goodsInfos.FirstOrDefault(p => p.Id == one.GoodsID);
                            // A row with a spec ID takes its display name from that spec's detail
                            // via GoodsSpecsService. Without one, it uses the goods record's own
                            // SpecsName.
                            if (!string.IsNullOrWhiteSpace(one.SpecsId))
                            {
                                var spec = goodsSpecs.FirstOrDefault(p => p.Id == one.SpecsId);
                                detailPrint.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                            }
                            else
                            {
                                detailPrint.SpecsName = goods.SpecsName;
                            }
                            detailPrint.MeasureUnit = goods.MeasureUnit;
                            detailPrint.IsWeighable = goods.IsWeighable;
                        }
                        details.Add(detailPrint);
                    }
                    config.details = details;
                    break;
                // 加油
                case OrderTypeEnum.OilsOilFilling:
                    var OilsDetails = new List<OilsOrderDetailPrintOutputDto>();
                    // Oil-fill rows are loaded once for the order and matched to each detail by
                    // OilsID equal to GoodsID. When several rows share a goods ID, only the first
                    // supplies the gun number and discount info. With no match, both print as
                    // empty strings.
                    var OilsOrderDetails = _OilsOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                    foreach (var one in OrderDetails)
                    {
                        var OilsActivityInfo = string.Empty;
                        var OilGunNum = string.Empty;
                        var ItemS = OilsOrderDetails.Where(p => p.OilsID == one.GoodsID).FirstOrDefault();
                        if (ItemS != null)
                        {
                            OilsActivityInfo = ItemS.DiscountInfo;
                            OilGunNum = ItemS.OilGunNum;
                        }
                        var noreThanOne = new OilsOrderDetailPrintOutputDto
                        {
                            GoodsType = one.GoodsType,
                            GoodsCode = !string.IsNullOrEmpty(one.GoodsCode) ? one.GoodsCode : "",
                            GoodsName = one.GoodsName,
                            DiscountPrice = one.DiscountPrice.RemoveZeroNum(),
                            Number = one.Number.RemoveZeroNum(),
                            TotalMoney = one.TotalMoney.RemoveZeroNum(),
                            Price = one.Price.RemoveZeroNum(),
                            MeasureUnit = one.Unit,
                            OilGunNum = OilGunNum,
                            ActivityInfo = OilsActivityInfo

                        };
                        OilsDetails.Add(noreThanOne);


                    }
                    config.details = OilsDetails;
                    break;
                // 现金挂账还款
                case OrderTypeEnum.CheckingRefundOrder:
                // 场地消费
                case OrderTypeEnum.ConsumeVenue:
                    break;
                default:
                    break;

            }
            #endregion
            #region 小票设置
            // The logo and QR code fields in the config are blank placeholders. Whether they print
            // is controlled only by the IsPrintLogo and IsPrintQrcode flags on config.
            var ticketConfig = new TicketTemplateConfig();
            var ticket = _PrintTemplate.TicketTemplate;
            config.IsPrintLogo = ticket.logo.enable;
            #region 暂不需要门店logo
            ticketConfig.logo = new TicketField { name = "", key = "", align = "", value = "" };
            #endregion
            #region 标题区
            // Disabled header fields are left out. The enabled ones are the template's own
            // TicketField objects, not copies, so the values and sizes set below are written into
            // _PrintTemplate.TicketTemplate itself.
            var header = ticket.header.Where(p => p.enable == 1);
            if (header != null && header.Any())
            {
                foreach (var one in header)
                {
                    switch (one.key)
                    {
                        case "ShopName":
                            one.value = _WorkContext.ShopName;
                            break;
                        case "TicketType":
                            // A member-card top-up whose IsResting is not 1 gets the fixed
                            // held-order title. The two venue-consumption types get their own
                            // titles, and every other type uses the description of its
                            // OrderTypeEnum value.
                            if ((model.IsResting != 1) && (model.OrderType == (int)OrderTypeEnum.MemCardPay))
                            {
                                one.value = "会员挂单";
                            }
                            else if (model.OrderType == (int)OrderTypeEnum.ConsumeVenueEarnestMoney)
                            {
                                one.value = "场地消费（预付款）";
                            }
                            else if (model.OrderType == (int)OrderTypeEnum.ConsumeVenueWithConsume)
                            {
                                one.value = "场地消费清单";
                            }
                            else
                            {
                                one.value = ((OrderTypeEnum)model.OrderType).ConvertToDesc();
                            }
                            break;
                        default:
                            break;
                    }
                    // Header, top, bottom and footer all get this same adjustment, where a stored
                    // size of 8 is printed as 9 and every other size is kept.
                    one.size = one.size == 8 ? 9 : one.size;
                }
                ticketConfig.header = header.ToList();
            }
            else
            {
                ticketConfig.header = new List<TicketField>();
            }
            #endregion
            #region 重心区域-小票会员信息
            // The lookup includes deleted cards, so receipts for orders of since-deleted members
            // still print. If no card is found, the method returns null after the header has
            // already been filled.
            var memCard = new MemCardService(_WorkContext).GetByIDHaveDel(model.MemID);
            if (memCard == null)
            {
                return null;
            }
            var top = ticket.top.Where(p => p.enable == 1).ToList();
            #region 散客
            // Card ID "0000" is the walk-in case named by this region. Balance, points and plate
            // number fields are taken off its receipt, and only the first field with each key is
            // removed.
            if (memCard.CardID == "0000")
            {
                var money = top.FirstOrDefault(x => x.key == "Money");
                if (money != null)
                {
                    top.Remove(money);
                }
                var point = top.FirstOrDefault(x => x.key == "Point");
                if (point != null)
                {
                    top.Remove(point);
                }
                var plateNumber = top.FirstOrDefault(x => x.key == "PlateNumber");
                if (plateNumber != null)
                {
                    top.Remove(plateNumber);
                }
            }
            #endregion
            // For both venue-consumption order types, a walk-in gets no member section at all, and
            // a member's section loses its bill-code field.
            if (model.OrderType == (int)OrderTypeEnum.ConsumeVenueEarnestMoney || model.OrderType == (int)OrderTypeEnum.ConsumeVenueWithConsume)
            {
                if (memCard.CardID == "0000")
                {
                    top = new List<TicketField>();
                }
                else
                {
                    var billCode = top.FirstOrDefault(x => x.key == "BillCode");
                    if (billCode != null)
                    {
                        top.Remove(billCode);
                    }
                }
            }
            else if (model.OrderType == (int)OrderTypeEnum.MemberSettlement && model.MemID == _WorkContext.CompID.ToString())
            {
                //若是会员卡结算单，且结算会员是公司体系默认会员卡（即结算前台消费者的），小票只打单据编码
                var billCode = top.FirstOrDefault(x => x.key == "BillCode");
                // The default company card is recognised by MemID equal to the company ID as a
                // string. Its member section is rebuilt to hold only the bill code, or nothing
                // when the template has no enabled bill-code field.
                top = new List<TicketField>();
                if (billCode != null)
                {
                    top.Add(billCode);
                }
            }
            if (top != null && top.Any())
            {
                if (memCard.CardID != "0000")
                {
                    // For a member's oil-fill order, a CurrentOilMoney field is inserted right
                    // after the Money field and copies its size, alignment and flags. The label
                    // follows OilsClassID, where "1", "2" and "3" select the gasoline, diesel and
                    // natural-gas account names. Any other class leaves the name empty, so no
                    // field is inserted.
                    if (model.OrderType == (int)OrderTypeEnum.OilsOilFilling)
                    {
                        var Money = top.FirstOrDefault(x => x.key == "Money");
                        if (Money != null)
                        {
                            // Find is used here, which returns one oil-fill row, and only that
                            // row's OilsClassID picks the account label, even if the order has
                            // several oil rows.
                            var oilsItem = _OilsOrderDetailRepository.Find(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                            if (oilsItem != null)
                            {
                                var index = top.IndexOf(Money);
                                var accountCurrentOilMoney = new TicketField
                                {
                                    name = "",
                                    key = "CurrentOilMoney",
                                    size = Money.size,
                                    align = Money.align,
                                    value = model.CurrentOilMoney.RemoveZero(),
                                    bold = Money.bold,
                                    iscustom = Money.iscustom,
                                    enable = Money.enable
                                };
                                if (oilsItem.OilsClassID == "1")
                                {
                                    accountCurrentOilMoney.name = "汽油账户";
                                }
                                else if (oilsItem.OilsClassID == "2")
                                {
                                    accountCurrentOilMoney.name = "柴油账户";
                                }
                                else if (oilsItem.OilsClassID == "3")
                                {
                                    accountCurrentOilMoney.name = "天然气账户";
                                }
                                if (!string.IsNullOrWhiteSpace(accountCurrentOilMoney.name))
                                {
                                    top.Insert(index + 1, accountCurrentOilMoney);
                                }
                            }
                        }
                    }
                }
                foreach (var one in top)
                {
                    switch (one.key)
                    {
                        case "BillCode":
                            one.value = model.BillCode;
                            break;
                        case "CardID":
                            one.value = memCard.CardID;
                            break;
                        case "OutCardID":
                            one.value = !string.IsNullOrEmpty(memCard.OutCardID) ? memCard.OutCardID : "";
                            break;
                        case "CardName":
                            one.value = memCard.CardName;
                            // When the template's IsPrivite flag is 1, the name keeps only its
                            // first character followed by two asterisks.
                            if (_PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(memCard.CardName))
                            {
                                one.value = memCard.CardName.Substring(0, 1) + "**";
                            }
                            break;
                        case "LevelName":
                            var memberLevel = new MemberLevelService(_WorkContext).GetByID(memCard.LevelID);
                            one.value = memberLevel != null ? memberLevel.LevelName : string.Empty;
                            break;
                        case "Mobile":
                            one.value = memCard.Mobile;
                            // When IsPrivite is 1, a number of 11 or more characters keeps its
                            // first three and the four starting at index 7, so "12345678901"
                            // prints as "123****8901". Shorter numbers keep only their first
                            // character.
                            if (_PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(memCard.Mobile))
                            {
                                if (memCard.Mobile.Length < 11)
                                {
                                    one.value = memCard.Mobile.Substring(0, 1) + "****";
                                }
                                else
                                {
                                    one.value = memCard.Mobile.Substring(0, 3) + "****" + memCard.Mobile.Substring(7, 4);
                                }
                            }
                            break;
                        case "Money":
                            if (memCard.CardID == "0000")
                            {
                                one.value = "0";
                            }
                            else
                            {
                                // CurrentMoney and CurrentPoint are read from the order log, not
                                // from the card, so the receipt shows the values recorded with the
                                // order.
                                one.value = model.CurrentMoney.RemoveZero();
                            }
                            break;
                        case "Point":
                            if (memCard.CardID == "0000")
                            {
                                one.value = "0";
                            }
                            else
                            {
                                one.value = model.CurrentPoint.RemoveZero();
                            }
                            break;
                        case "PlateNumber":
                            one.value = memCard.PlateNumber;
                            break;
                        default:
                            break;
                    }
                    one.size = one.size == 8 ? 9 : one.size;
                }
                ticketConfig.top = top.ToList();
            }
            else
            {
                ticketConfig.top = new List<TicketField>();
            }
            #endregion
            #region 底部区域-小票其他信息
            // The operator and the shop are each loaded once, before the loop, for all bottom
            // fields. A missing user, shop or empty value prints as an empty string.
            if (ticket.bottom.Any(p => p.enable == 1))
            {
                var itms = ticket.bottom.Where(p => p.enable == 1).ToList();
                var user = new MasterService(_WorkContext).GetByID(model.CreateUid);
                var shopInfo = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
                foreach (var one in itms)
                {
                    switch (one.key)
                    {
                        case "CreateTime":
                            // For venue earnest-money orders, the creation-time field is
                            // relabelled as the table-opening time, and only its label changes.
                            if (model.OrderType == (int)OrderTypeEnum.ConsumeVenueEarnestMoney)
                            {
                                one.name = "开台时间";
                            }
                            one.value = model.CreateTime.ToString().ToDate();
                            break;
                        case "LinkMobile":
                            one.value = shopInfo != null ? (!string.IsNullOrEmpty(shopInfo.LinkMobile) ? shopInfo.LinkMobile : "") : "";
                            break;
                        case "UserName":
                            one.value = user != null ? (!string.IsNullOrEmpty(user.UserName) ? user.UserName : "") : "";
                            break;
                        case "Address":
                            one.value = shopInfo != null ? (!string.IsNullOrEmpty(shopInfo.Address) ? shopInfo.Address : "") : "";
                            break;
                        case "Remark":
                            one.value = model.Remark;
                            break;
                        case "StaffStr":
                            one.value = "";
                            // Staff are found through commission logs whose OrderCode equals this
                            // order's BillCode. Duplicate staff IDs are collapsed, and the
                            // matching staff names are joined with commas. If no staff are found,
                            // the field prints empty.
                            var staffCommissionLogs = _StaffCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == model.BillCode);
                            var staffIds = staffCommissionLogs.Select(p => p.StaffID).ToList();
                            if (staffIds != null && staffIds.Any())
                            {
                                staffIds = staffIds.Distinct().ToList();
                                var commissionLogs_ = new StaffInfoService(_WorkContext).GetAllList(true).Where(p => staffIds.Contains(p.Id)).Select(x => x.StaffName).ToList().Join(",");
                                if (!string.IsNullOrWhiteSpace(commissionLogs_))
                                {
                                    one.value = commissionLogs_;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    one.size = one.size == 8 ? 9 : one.size;
                }
                ticketConfig.bottom = itms;
            }
            else
            {
                ticketConfig.bottom = new List<TicketField>();
            }
            #endregion
            #region 版权所有区
            // The technical-support line is added only for this one agent tag. For all other
            // agents ticketConfig.support is not set.
            if (_WorkContext.AgentTag == "welrelix")
            {
                ticketConfig.support = new TicketField { value = $"技术支持：云帆收银系统", enable = 1 };
            }
            #endregion
            #region 页脚
            if (ticket.footer.enable == 1)
            {
                // The footer object is assigned by reference, so the size change on the next line
                // also changes the template's own footer.
                ticketConfig.footer = ticket.footer;
                ticketConfig.footer.size = ticketConfig.footer.size == 8 ? 9 : ticketConfig.footer.size;
            }
            #endregion
            #region 设置二维码
            // Both branches copy the QR code's enable flag, so IsPrintQrcode equals
            // ticket.qrcode.enable whether it is 0 or not.
            if (ticket.qrcode.enable == 0)
            {
                config.IsPrintQrcode = 0;
            }
            else
            {
                config.IsPrintQrcode = ticket.qrcode.enable;
            }
            ticketConfig.qrcode = new TicketField { name = "", key = "", align = "", value = "" };
            #endregion
            config.template = ticketConfig;
            #endregion
            return config;
        }
    }
}

/*
 * Builds the print payload for a recharge-count order. CreateRechargeCountTicketMsg collects the
 * order fields, the payments whose status is 0, and the detail lines (with a breakdown for combo
 * lines) into an ExpandoObject. It then calls GetRechargeCountTicketTemplateMsg, which fills the
 * enabled fields of the shared ticket template from the shop, the member card, the staff and the
 * creating user. The IsRest flag reaches both methods: it is stored on the order DTO and adds a
 * reprint marker to the ticket type header. Every header, top and bottom field of size 8, and the
 * footer, is raised to size 9.
 */
using System;
using System.Collections.Generic; using System.Data;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Pay;
using Newtonsoft.Json;
using System.Dynamic;
using Luck.Server.Application;
using Luck.Garvetra.Data.Enums;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {
        #region 打印单据

        /// <summary>
        /// 创建打印内容
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public dynamic CreateRechargeCountTicketMsg(RechargeCountOrder model, bool IsRest = false)
        {
            // The dynamic result gets the members order, details, template, OrderID and OrderType,
            // assigned in that order below.
            dynamic content = new ExpandoObject();
            var order = new OrderLogPrintOutputDto();
            order.InjectFrom(model);
            var list = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id, null, true);
            var payList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            List<OrderPaymentPrintOutputDto> payments = new List<OrderPaymentPrintOutputDto>();
            // Only payment rows with OrderStatus 0 are printed. A row whose PaymentCode has no
            // match in the payment type list from AllPaymentList(true) is dropped, not printed
            // without a name.
            foreach (var item in _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.OrderStatus == 0, null, true))
            {
                var paymentType = payList.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (paymentType != null)
                {
                    payments.Add(new OrderPaymentPrintOutputDto()
                    {
                        PaymentName = paymentType.PaymentName,
                        PayAmount = item.PayAmount.RemoveZeroNum(),
                        PayContent = item.PayContent
                    });
                }
            }
            order.Payments = payments;
            order.IsRest = IsRest;
            content.order = order;
            var detailplist = new List<OrderDetailPrintOutputDto>();
            var details = this._RechargeCountDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id, null, true);
            if (details != null && details.Any())
            {
                // Measure units are looked up only for non-combo lines, with one goods query for
                // all of them, not one query per line.
                var goodsIds = details.Where(p => p.IsCombo == 0).Select(p => p.GoodsID).ToList();
                var goodsCache = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id), null, false);


                foreach (var item in details)
                {

                    // Every line starts as GoodsType 2 with an empty MeasureUnit. Both are changed
                    // below only when the goods or combo data are found.
                    var newDetail = new OrderDetailPrintOutputDto()
                    {
                        GoodsType = 2,
                        GoodsCode = item.GoodsCode,
                        GoodsName = item.GoodsName,
                        DiscountPrice = item.DiscountPrice.RemoveZeroNum(),
                        Number = item.Number.RemoveZeroNum(),    
                        TotalMoney = item.TotalMoney.RemoveZeroNum(),
                        IsLimit = item.IsLimit,
                        MeasureUnit = ""
                    };
                    // If the goods record is not found, MeasureUnit stays as the empty string set
                    // above.
                    if (item.IsCombo == 0 && goodsCache.Any(p => p.Id == item.GoodsID))
                    {
                        newDetail.MeasureUnit = goodsCache.FirstOrDefault(p => p.Id == item.GoodsID).MeasureUnit;

                    }
                    // ComboGoodsDetail is always an empty list rather than null, even for
                    // non-combo lines.
                    newDetail.ComboGoodsDetail = new List<PrinterComboGoodsDetailDto>();
                    // A line counts as a combo only when IsCombo is 1 and ComboDetail holds
                    // non-blank JSON. A combo flag with blank detail keeps GoodsType 2 and an
                    // empty breakdown.
                    if (item.IsCombo == 1 && !String.IsNullOrWhiteSpace(item.ComboDetail))
                    {
                        newDetail.GoodsType = 5;
                        List<CountComboDetail> comboDetails = JsonConvert.DeserializeObject<List<CountComboDetail>>(item.ComboDetail);
                        if (comboDetails != null)
                        {
                            var ccgoodsIds = comboDetails.Select(x => x.GoodsID).ToList();
                            // Goods for the combo's items are fetched with one query per combo
                            // line.
                            var ccgoods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && ccgoodsIds.Contains(p.Id), null, true);
                            if (ccgoods != null)
                            {
                                foreach (var itm in comboDetails)
                                {
                                    // Combo items whose goods record is missing are skipped.
                                    // IsLimit is 0 only when Qty equals -99: Qty 3 gives IsLimit 1
                                    // and prints "3", while Qty -99 gives IsLimit 0 and prints
                                    // "-99".
                                    if (ccgoods.Any(p => p.Id == itm.GoodsID))
                                        newDetail.ComboGoodsDetail.Add(new PrinterComboGoodsDetailDto() { 
                                            GoodsName = ccgoods.FirstOrDefault(p => p.Id == itm.GoodsID).GoodsName, 
                                            Qty = itm.Qty.ToString(), 
                                            IsLimit = itm.Qty != -99 ? 1 : 0 
                                        });
                                }
                            }
                        }
                    }

                    detailplist.Add(newDetail);
                }
            }
            content.details = detailplist;

            #region 导出打印结构配置
            // IsRest is passed on so the template header can mark the ticket as a reprint.
            content.template = GetRechargeCountTicketTemplateMsg(model, IsRest);
            #endregion

            content.OrderID = model.Id;
            content.OrderType = (int)Luck.Garvetra.Data.Enums.OrderTypeEnum.RechargeCount;
            return content;
        }
        
        /// <summary>
        /// 获取JS打印模版结构
        /// </summary>
        private dynamic GetRechargeCountTicketTemplateMsg(RechargeCountOrder model, bool IsRest = false)
        {
            TicketTemplateConfig temp = new TicketTemplateConfig();
            // The fields are read from PrintTemplate.TicketTemplate, and their values are written
            // onto those same field objects. The filtered lists placed into temp therefore hold
            // the template's own objects.
            TicketTemplateConfig thetemp = PrintTemplate.TicketTemplate;
            // The logo is copied only when enabled. Otherwise temp keeps whatever logo its
            // constructor gives it.
            if (thetemp.logo.enable == 1)
            {
                temp.logo = thetemp.logo;
            }


            //头部表头厂家不可改
            var header = thetemp.header.Where(p => p.enable == 1);
            foreach (var item in header)
            {
                switch (item.key)
                {
                    case "ShopName":
                        item.value = _WorkContext.ShopName;
                        break;
                    case "TicketType":
                        // The ticket type text is the description of the RechargeCount enum value.
                        // On a reprint the full-width bracketed reprint suffix is appended.
                        item.value = LuckEnumUtil.ConvertToDesc(Luck.Garvetra.Data.Enums.OrderTypeEnum.RechargeCount);
                        if (IsRest)
                        {
                            item.value = item.value + "（重打）";
                        }
                        break;
                }
                // Font size 8 is raised to 9; every other size is left as is. The same rule is
                // applied to the top and bottom fields and to the footer.
                item.size = item.size == 8 ? 9 : item.size;

            }
            temp.header = header.ToList();

            //top表头 厂家可改
            var memCard = new MemCardService(_WorkContext).GetByID(model.MemID);
            var top = thetemp.top.Where(p => p.enable == 1);
            foreach (var item in top)
            {
                switch (item.key)
                {
                    case "BillCode":
                        item.value = model.BillCode;
                        break;
                    case "CardID":
                        item.value = "";
                        if (memCard != null)
                        {
                            item.value = memCard.CardID;
                        }
                        break;
                    case "OutCardID":
                        item.value = "";
                        if (memCard != null)
                        {
                            item.value = memCard.OutCardID;
                        }
                        break;
                    case "CardName":
                        item.value = "";
                        if (memCard != null)
                        {
                            item.value = memCard.CardName;
                            // With privacy printing on, only the first character of the name is
                            // kept, so "Smith" prints as "S**".
                            if (PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(memCard.CardName))
                            {
                                item.value = memCard.CardName.Substring(0, 1) + "**";
                            }
                        }
                        break;
                    case "LevelName":
                        item.value = string.Empty;
                        var level = memCard != null ? new MemberLevelService(_WorkContext).GetByID(memCard.LevelID) : null;
                        if (level != null)
                        {
                            item.value = level.LevelName;
                            // A rate of 1 or a rate of 0 or less prints the level name alone. A
                            // rate of 0.85 is multiplied by 10 to 8.5, formatted by RemoveZero and
                            // printed with the discount suffix.
                            if (level.DiscountPercent != 1 && level.DiscountPercent > 0)
                            {
                                item.value = item.value + "(" + (level.DiscountPercent * 10).RemoveZero() + "折)";
                            }
                        }
                        break;
                    case "Mobile":
                        item.value = "";
                        if (memCard != null)
                        {
                            item.value = memCard.Mobile;
                            if (PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(memCard.Mobile))
                            {
                                // With privacy on, numbers shorter than 11 characters keep only
                                // their first character. Others keep characters 0–2 and 7–10, so
                                // 13812345678 prints as 138****5678. Any characters after index 10
                                // are not printed.
                                if (memCard.Mobile.Length < 11)
                                {
                                    item.value = memCard.Mobile.Substring(0, 1) + "****";
                                }
                                else
                                {
                                    item.value = memCard.Mobile.Substring(0, 3) + "****" + memCard.Mobile.Substring(7, 4);
                                }
                            }
                        }
                        break;
                    case "Money":
                        // Money and Point print the balances stored on the order, not values read
                        // from the card.
                        item.value = model.CurrentMoney.RemoveZero();
                        break;
                    case "Point":
                        item.value = model.CurrentPoint.RemoveZero();
                        break;
                    case "PlateNumber":
                        item.value = "";
                        if (memCard != null)
                        {
                            item.value = memCard.PlateNumber;
                        }
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            temp.top = top.ToList();

            // The template's centre section is used only when temp has no centre items of its own.
            if (!(temp.centre != null && temp.centre.Any()))
            {
                temp.centre = thetemp.centre;
            }

            var bottom = thetemp.bottom.Where(p => p.enable == 1).ToList();
            // The creating user and the order's shop may not be found. The UserName, LinkMobile
            // and Address fields then print empty strings.
            var master = new MasterService(_WorkContext).GetByID(model.CreateUid);

            var singleShop = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
            string staffStr = "";
            // Each detail line keeps its staff as a JSON array of OrderStaffCommissionDto. Empty
            // values and the literal text "null" are skipped before deserializing.
            var staffIds = this._RechargeCountDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id, null, false).Select(p => p.Staff).ToList();
            var staffList = new List<OrderStaffCommissionDto>();
            foreach (var item in staffIds)
            {
                if (!string.IsNullOrEmpty(item) && item != "null")
                {
                    var itemlist = JsonConvert.DeserializeObject<List<OrderStaffCommissionDto>>(item);
                    staffList.AddRange(itemlist);
                }
            }
            // staffIds is reused: it now holds the staff ids from the parsed commission entries
            // instead of the raw JSON strings.
            staffIds = staffList.Select(p => p.StaffId).ToList();

            if (staffIds != null && staffIds.Any())
            {
                // Duplicates are removed because one staff member can appear on several lines.
                // Names are joined with commas in the order of the full staff list, not the order
                // on the ticket.
                staffIds = staffIds.Distinct().ToList();
                var AllstaffList = new StaffInfoService(_WorkContext).GetAllList(true);
                staffStr = AllstaffList.Where(p => staffIds.Contains(p.Id)).Select(p => p.StaffName).ToList().Join(",");
            }
            foreach (var item in bottom)
            {
                switch (item.key)
                {
                    case "CreateTime":
                        // The creation time is turned into text first and then formatted by
                        // ToDate.
                        item.value = model.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        item.value = singleShop != null ? singleShop.LinkMobile : string.Empty;
                        break;
                    case "UserName":
                        item.value = master != null ? master.UserName : string.Empty;
                        break;
                    case "StaffStr":
                        item.value = !string.IsNullOrEmpty(staffStr) ? staffStr : string.Empty;
                        break;
                    case "Address":
                        item.value = singleShop != null ? singleShop.Address : string.Empty;
                        break;
                    case "Remark":
                        item.value = model.Remark;
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;

            }
            temp.bottom = bottom;

            // The footer is copied only when enabled, and its size gets the same 8-to-9 change as
            // the other sections.
            if (thetemp.footer.enable == 1)
            {
                temp.footer = thetemp.footer;
                temp.footer.size = temp.footer.size == 8 ? 9 : temp.footer.size;
            }

            if (thetemp.qrcode.enable == 1)
            {
                temp.qrcode = thetemp.qrcode;
            }
            // A technical support line is added only for the agent tag checked here. For all other
            // agents, support is left as temp has it.
            if (_WorkContext.AgentTag == "welrelix")
            {
                temp.support = new TicketField() { value = "技术支持：星河收银系统", enable = 1 };
            }
            return temp;
        }

        #endregion
    }
}

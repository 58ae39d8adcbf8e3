/*
 * Builds the data for reprinting a member top-up receipt, by filling a ticket template with values
 * from the stored order, the member card, the shop, the staff and the payments. The order is
 * looked up first, then its member; either lookup failing ends the call with a code-0 result and
 * no template work. Each template section (header, top, bottom) is filtered to enabled fields,
 * filled by matching each field's key, and has font size 8 raised to 9. The filled template and an
 * order summary with payment lines and granted points are returned together in one result object.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Entity.Infrastructure;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    public partial class TopUpOrderService : BusinessService
    {
        /// <summary>
        /// Returns code 1 with data holding template, order, OrderID and OrderType on success;
        /// IsRest marks the receipt as a reprint in the ticket title and in the order summary.
        /// </summary>
        public ToResultJson TopUpOrderRePrint(string orderId, bool IsRest = false)
        {
            // The order must belong to the current company, so an existing id from another company
            // gets the same not-found result.
            var orderInfo = _TopUpOrderRepository.Single(p => p.Id == orderId && p.CompID == _WorkContext.CompID, false);
            if (orderInfo == null)
            {
                return new ToResultJson(0, "300006");
            }

            // Only a card that is not deleted counts, so an order whose member was deleted cannot
            // be reprinted.
            var mem = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)DeleteEnum.Normal && p.Id == orderInfo.MemID, false);
            if (mem == null)
            {
                return new ToResultJson(0, "300001");
            }
            mem.DeepCopyByReflect<MemCard>();
            dynamic obj = new ExpandoObject();
            dynamic SetPrint = new ExpandoObject();
            TicketTemplateConfig TicketContent = PrintTemplate.TicketTemplate;
            // Logo, footer and qrcode are copied only when enabled; a disabled one is left off
            // SetPrint entirely rather than set to null.
            if (TicketContent.logo.enable == 1)
            {
                SetPrint.logo = TicketContent.logo;
            }
            // Only enabled fields reach the output; fields whose key matches no case keep the
            // value already in the template.
            var header = TicketContent.header.Where(p => p.enable == 1).ToList();
            foreach (var item in header)
            {
                switch (item.key)
                {
                    case "ShopName":
                        item.value = _WorkContext.ShopName;
                        break;
                    case "TicketType":
                        // The ticket title gets the reprint suffix appended when IsRest is true.
                        item.value = "会员充值";
                        if (IsRest)
                        {
                            item.value += "（重打）";
                        }
                        break;
                }

                // Size 8 is raised to 9 and every other size is kept, e.g. 8 becomes 9 and 12
                // stays 12; the same rule runs in each section.
                item.size = item.size == 8 ? 9 : item.size;
            }
            SetPrint.header = header;
            var top = TicketContent.top.Where(p => p.enable == 1).ToList();
            foreach (var item in top)
            {
                switch (item.key)
                {
                    case "BillCode":
                        item.value = orderInfo.BillCode;
                        break;
                    case "CardID":
                        item.value = mem.CardID;
                        break;
                    case "OutCardID":
                        item.value = mem.OutCardID;
                        break;
                    case "CardName":
                        item.value = mem.CardName;
                        // With privacy on, only the first character of the name is kept, e.g.
                        // "Zhang" prints as "Z**"; an empty name is printed as is.
                        if (PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(mem.CardName))
                        {
                            item.value = mem.CardName.Substring(0, 1) + "**";
                        }
                        break;
                    case "LevelName":
                        item.value = string.Empty;
                        var mLevel = new MemberLevelService(_WorkContext).GetByID(mem.LevelID);
                        if (mLevel != null)
                        {
                            item.value = mLevel.LevelName;
                            // The discount is printed only for a percent above 0 and not equal to
                            // 1, scaled by ten: 0.85 becomes 8.5 and is passed to RemoveZero for
                            // the label.
                            if (mLevel.DiscountPercent != 1 && mLevel.DiscountPercent > 0)
                            {
                                item.value += $"({(mLevel.DiscountPercent * 10).RemoveZero()}折)";
                            }
                        }
                        break;
                    case "Mobile":
                        item.value = mem.Mobile;
                        if (PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(mem.Mobile))
                        {
                            // Numbers of 11 or more characters keep the first three and characters
                            // 8 to 11, e.g. "13812345678" prints as "138****5678"; shorter ones
                            // keep only the first character, e.g. "12345" prints as "1****".
                            if (mem.Mobile.Length < 11)
                            {
                                item.value = mem.Mobile.Substring(0, 1) + "****";
                            }
                            else
                            {
                                item.value = mem.Mobile.Substring(0, 3) + "****" + mem.Mobile.Substring(7, 4);
                            }
                        }
                        break;
                    case "Money":
                        // The label depends on the order's account type: 1, 2 and 3 each get their
                        // own account label, and any other value keeps the default balance label.
                        // The value is the balance recorded on the order.
                        item.name = "会员余额";
                        if (orderInfo.AccountType == 1)
                        {
                            item.name = "汽油账户";
                        }
                        else if (orderInfo.AccountType == 2)
                        {
                            item.name = "柴油账户";
                        }else if(orderInfo.AccountType == 3)
                        {
                            item.name = "天然气账户";
                        }
                        item.value = orderInfo.CurrentMoney.RemoveZero();
                        break;
                    case "Point":
                        item.value = orderInfo.CurrentPoint.RemoveZero();
                        break;
                    case "PlateNumber":
                        item.value = mem.PlateNumber;
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            SetPrint.top = top;
            // The centre section is always sent as an empty list.
            SetPrint.centre = new List<TicketField>();
            var bottom = TicketContent.bottom.Where(p => p.enable == 1).ToList();
            var createUser = new MasterService(_WorkContext).GetByID(orderInfo.CreateUid);
            var shop = new ShopInfoService(_WorkContext).GetByID(orderInfo.ShopID);
            string userName = "";
            List<string> staffIds=null;
             // Staff are found through commission log rows that share the order's bill code, so an
             // order with no such rows prints an empty staff field.
             staffIds = _StaffCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == orderInfo.BillCode).Select(p => p.StaffID).ToList();
            if (staffIds != null && staffIds.Any())
            {
                // Duplicate IDs are dropped before the names are joined with commas; IDs not found
                // among staff are silently left out.
                staffIds = staffIds.Distinct().ToList();
                userName = new StaffInfoService(_WorkContext).GetAllList(true).Where(p => staffIds.Contains(p.Id)).Select(p => p.StaffName).ToList().Join(",");
            }
            foreach (var item in bottom)
            {
                switch (item.key)
                {
                    case "CreateTime":
                        item.value = orderInfo.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        item.value = shop == null ? string.Empty : shop.LinkMobile;
                        break;
                    case "UserName":
                        item.value = (createUser ==null)?string.Empty:createUser.UserName;
                        break;
                    case "Address":
                        item.value = shop == null ? string.Empty : shop.Address;
                        break;
                    case "Remark":
                        item.value = orderInfo.Remark;
                        break;
                    case "StaffStr":
                        item.value =string.IsNullOrEmpty(userName)?string.Empty: userName;
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            SetPrint.bottom = bottom;
            if (TicketContent.footer.enable == 1)
            {
                SetPrint.footer = TicketContent.footer;
                // The footer size gets the same 8-to-9 raise as the other fields, and only when
                // the footer is enabled.
                SetPrint.footer.size = SetPrint.footer.size == 8 ? 9 : SetPrint.footer.size;
            }
            if (TicketContent.qrcode.enable == 1)
            {
                SetPrint.qrcode = TicketContent.qrcode;
            }
            // The support line is added only for this exact agent tag.
            if (_WorkContext.AgentTag == "welrelix")
            {
                SetPrint.support = new TicketField()
                {
                    value = "技术支持：纳客收银系统",
                    enable = 1
                };
            }
            obj.template = SetPrint;
            List<OrderPaymentPrintOutputDto> payContent = new List<OrderPaymentPrintOutputDto>();
            // Payment rows are limited to normal top-up payments of this order; a row whose
            // payment code is not in the payment type list is skipped and does not appear on the
            // ticket.
            var paymentList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            var obj1 = _OrderPaymentRepository.Get(p => p.CompID == orderInfo.CompID && p.OrderID == orderInfo.Id && p.OrderType == (byte)OrderTypeEnum.Topup && p.OrderStatus == (byte)OrderPaymentStatus.Normal, null, false);
            foreach (var item in obj1)
            {
                var currPayment = paymentList.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (currPayment != null)
                {
                    OrderPaymentPrintOutputDto tmp = new OrderPaymentPrintOutputDto();
                    tmp.PaymentName = currPayment.PaymentName;
                    tmp.PayAmount = item.PayAmount.RemoveZeroNum();
                    tmp.PayContent = item.PayContent;
                    payContent.Add(tmp);
                }
            }

            // Points granted by activities are summed over every log row with this bill code; with
            // no rows GivePoint stays 0.
            var actLog = _ActivityLogRepository.Get(p => p.BillCode == orderInfo.BillCode && p.CompID == _WorkContext.CompID);
            decimal GivePoint = 0;
            if (actLog.Any())
            {
                foreach (var item in actLog)
                {
                    GivePoint += item.GivePoint;
                }
            }
            // Money amounts pass through RemoveZeroNum before output; IsRest is repeated here so
            // the caller can tell a reprint from the order data.
            var order = new { OrderID = orderInfo.Id, BillCode = orderInfo.BillCode, TotalMoney = orderInfo.TotalMoney.RemoveZeroNum(), GiveMoney = orderInfo.GiveMoney.RemoveZeroNum(), RealMoney = orderInfo.RealMoney.RemoveZeroNum(), GivePoint = GivePoint.RemoveZeroNum(), PayContent = payContent, IsRest = IsRest };
            obj.order = order;
            obj.OrderID = orderInfo.Id;
            // OrderType lets the caller tell this receipt from other order types sharing the same
            // print result shape.
            obj.OrderType = (int)OrderTypeEnum.Topup;

            return new ToResultJson(1, "000000") { data = obj };
        }
    }
}

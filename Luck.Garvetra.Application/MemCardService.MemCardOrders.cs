/*
 * Builds printable receipt data for member-card orders, lists those orders page by page, and loads
 * the detail of a single order. GetSellingCardTicketTemplateMsg reads the shop's print template
 * and fills the values of its enabled fields from the card, the order, the shop, the creating user
 * and the commission log. GetMemCardOrderByPaged builds a SQL filter string over
 * tbl_member_sellingcard_log and joins card, user, shop and payment data. GetMemCardOrderByDetail
 * runs a parameterized join, then adds payment names through GetPayType and, for delay orders, the
 * delay result through GetDelayTypeName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using DM = Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 储值卡
    /// </summary>
    public partial class MemCardService : ServiceBase
    {
        #region 储值卡

        /// <summary>
        /// 储值卡单据获取小票模板信息
        /// </summary>
        /// <param name="member"></param>
        /// <param name="model"></param>
        /// <param name="IsRest"></param>
        /// <returns></returns>
        public TicketTemplateConfig GetSellingCardTicketTemplateMsg(DM.MemCard member, DM.SellingCardOrder model, bool IsRest = false)
        {
            TicketTemplateConfig data = new TicketTemplateConfig();
            // The template is read from the shop's print configuration. Every later section copies
            // only the fields whose enable flag is 1.
            ShopPrintTemplateOutputDto shopPrintTemplateOutputDto = new ShopPrintTemplateService(_WorkContext).GetByShopID();
            var config = shopPrintTemplateOutputDto.TicketTemplate;
            //Logo
            if (config.logo.enable == 1)
            {
                // A disabled logo is replaced with an empty field rather than left null.
                data.logo = config.logo;
            }
            else
            {
                data.logo = new TicketField { name = "", key = "", align = "", value = "" };
            }
            //header
            var headerNames = config.header.Where(p => p.enable == 1);
            // TicketField is a class, since its members are assigned inside foreach. The values
            // written here therefore change the field objects held by the loaded template.
            foreach (var item in headerNames)
            {
                //更新动态key值
                switch (item.key)
                {
                    case "ShopName":
                        item.value = _WorkContext.ShopName;
                        break;
                    case "TicketType":
                        // The title is the description text of the order-type enum. A reprint
                        // appends a marker, so the copy can be told apart from the first print.
                        item.value = LuckEnumUtil.ConvertToDesc((OrderTypeEnum)model.OrderType);
                        if (IsRest)
                        {
                            item.value += "（重打）";
                        }
                        break;
                }
            }
            // The header is filled before the member check below. A null member still returns
            // null, never a ticket with only a header.
            data.header = headerNames.ToList();
            //top
            if (member == null)
            {
                return null;
            }
            var TopNames = config.top.Where(p => p.enable == 1).ToList();
            // For checkout and renewal orders, the card ID "0000" clears the whole top section.
            // Any other card keeps every enabled top field except BillCode.
            if (model.OrderType == (int)OrderTypeEnum.CleanAccount || model.OrderType == (int)OrderTypeEnum.ConsumeSellingCard)//结账单|续费/续次
            {
                if (member.CardID == "0000")//散客
                {
                    TopNames = new List<TicketField>();
                }
                else
                {
                    var BillCodeModel = TopNames.FirstOrDefault(x => x.key == "BillCode");
                    if (BillCodeModel != null)
                    {
                        TopNames.Remove(BillCodeModel);
                    }
                }
            }
            else if (model.OrderType == (int)OrderTypeEnum.SellingCard && model.MemID == _WorkContext.CompID.ToString())
            {
                var BillCodeModel = TopNames.FirstOrDefault(x => x.key == "BillCode");
                TopNames = new List<TicketField>();
                if (BillCodeModel != null)
                {
                    TopNames.Add(BillCodeModel);
                }
            }
            foreach (var item in TopNames)
            {
                //更新动态key值
                switch (item.key)
                {
                    case "BillCode":
                        item.value = model.BillCode;
                        break;
                    case "CardID":
                        item.value = member.CardID;
                        break;

                    case "OutCardID":
                        item.value = !string.IsNullOrEmpty(member.OutCardID) ? member.OutCardID : "";
                        break;
                    case "CardName":
                        item.value = member.CardName;
                        if (shopPrintTemplateOutputDto.IsPrivite == 1 && !string.IsNullOrEmpty(member.CardName))
                        {
                            // In private mode, only the first character of the name is shown,
                            // followed by "**".
                            item.value = member.CardName.Substring(0, 1) + "**";
                        }
                        break;
                    case "LevelName":
                        item.value = "";
                        // Each LevelName field causes one level lookup. A missing level leaves the
                        // value empty.
                        var memberLevel = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        if (memberLevel != null)
                        {
                            item.value = memberLevel.LevelName;
                            // The discount suffix appears only for a percent strictly between 0
                            // and 1 in effect, and never for 1. It is multiplied by ten, so 0.85
                            // becomes 8.5 before RemoveZero formats it, giving "(8.5折)".
                            if (memberLevel.DiscountPercent != 1 && memberLevel.DiscountPercent > 0)
                            {
                                item.value += "(" + (memberLevel.DiscountPercent * 10).RemoveZero() + "折)";
                            }
                        }
                        break;
                    case "Mobile":
                        item.value = member.Mobile;
                        if (shopPrintTemplateOutputDto.IsPrivite == 1 && !string.IsNullOrEmpty(member.Mobile))
                        {
                            // In private mode, a mobile number shorter than 11 characters keeps
                            // only its first character. A longer one keeps the first three and the
                            // four characters starting at index 7, so "13812345678" prints as
                            // "138****5678".
                            if (member.Mobile.Length < 11)
                            {
                                item.value = member.Mobile.Substring(0, 1) + "****";
                            }
                            else
                            {
                                item.value = member.Mobile.Substring(0, 3) + "****" + member.Mobile.Substring(7, 4);
                            }
                        }
                        break;
                    case "Money":
                        // Money and Point print the order's current amounts, passed through
                        // RemoveZero.
                        item.value = model.CurrentMoney.RemoveZero();
                        break;
                    case "Point":
                        item.value = model.CurrentPoint.RemoveZero();
                        break;
                    case "PlateNumber": //车牌号
                        item.value = member.PlateNumber;
                        break;
                }
            }
            data.top = TopNames.ToList();
            //centre
            if (data.centre == null || !data.centre.Any())
            {
                data.centre = new List<TicketField>();
            }
            //bottom
            var bottomNames = config.bottom.Where(p => p.enable == 1).ToList();
            var user = new MasterService(_WorkContext).GetByID(model.CreateUid);
            var ShopInfo = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
            var staffStr = "";
            List<string> staffIds = null;
            // Staff names come from the commission log rows that share this order's BillCode.
            // Duplicate staff IDs are removed, the IDs are matched against the full staff list,
            // and the names are joined with commas.
            staffIds = _StaffCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID
                        && p.OrderCode == model.BillCode, null, false).Select(p => p.StaffID).ToList();
            if (staffIds != null && staffIds.Any())
            {
                staffIds = staffIds.Distinct().ToList();
                staffStr = new StaffInfoService(_WorkContext).GetAllList(true).Where(p => staffIds.Contains(p.Id)).Select(p => p.StaffName).ToList().Join(",");
            }
            foreach (var item in bottomNames)
            {
                //更新动态key值
                switch (item.key)
                {
                    case "CreateTime":
                        // An order type of -1 relabels the creation-time field as an opening time.
                        if (model.OrderType == -1)
                        {
                            item.name = "开台时间";
                        }
                        item.value = model.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        // A missing shop or an empty field value prints as an empty string in both
                        // cases.
                        item.value = ShopInfo != null ? (!string.IsNullOrEmpty(ShopInfo.LinkMobile) ? ShopInfo.LinkMobile : "") : string.Empty;
                        break;
                    case "UserName":
                        item.value = user != null ? (!string.IsNullOrEmpty(user.UserName) ? user.UserName : "") : string.Empty;
                        break;
                    case "StaffStr":    //营销人员
                        item.value = !string.IsNullOrEmpty(staffStr) ? staffStr : string.Empty;
                        break;
                    case "Address":
                        item.value = ShopInfo != null ? (!string.IsNullOrEmpty(ShopInfo.Address) ? ShopInfo.Address : "") : string.Empty;
                        break;
                    case "Remark":
                        item.value = "";
                        break;
                }
            }
            // Footer and QR code are copied only when enabled. Otherwise they keep whatever value
            // a new TicketTemplateConfig has.
            data.bottom = bottomNames;
            //footer
            if (config.footer.enable == 1)
            {
                data.footer = config.footer;
            }
            //qrcode
            if (config.qrcode.enable == 1)
            {
                data.qrcode = config.qrcode;
            }
            //技术支持
            if (_WorkContext.AgentTag == "welrelix")
            {
                data.support = new TicketField { value = "技术支持：星云收银系统", enable = 1 };
            }
            return data;
        }

        /// <summary>
        /// 储值订单分页查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="dto"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<MemCardOrderDto> GetMemCardOrderByPaged(int page, int rows, out int total, MemCardOrderFilterDto dto, string sort = "CreateTime", bool isAsc = false)
        {
            // Results are returned through list and total. An early return leaves total at 0 and
            // the list empty.
            total = 0;
            List<MemCardOrderDto> list = new List<MemCardOrderDto>();
            var sbWhere = new StringBuilder();
            // The filter always starts with the company and the revoke state, so the clause is
            // never empty.
            sbWhere.AppendFormat("CompID = {0} AND RevokeState = {1}", _WorkContext.CompID, dto.RevokeState);
            // A user whose current shop differs from MShopID is limited to that shop, and
            // dto.ShopID is ignored. Only users in MShopID can filter by any shop.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("ShopID = '{0}'", _WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("ShopID = '{0}'", SqlEscape(dto.ShopID.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(dto.UserID))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("CreateUid = '{0}'", SqlEscape(dto.UserID.Trim()));
            }
            // A time bound of 0 means no bound on that side.
            if (dto.BTime != 0)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("CreateTime>={0}", dto.BTime);
            }
            if (dto.ETime != 0)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("CreateTime<= {0}", dto.ETime);
            }
            if (dto.CardMoney_Start != null)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("CardMoney >= {0}", dto.CardMoney_Start.Value);
            }
            if (dto.CardMoney_End != null)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("CardMoney <= {0}", dto.CardMoney_End.Value);
            }
            if (!string.IsNullOrWhiteSpace(dto.Remark))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("Remark like '%{0}%'", SqlEscape(dto.Remark.Trim()));
            }
            // The CardID keyword is checked against card number, mobile and name, and each test
            // queries the card table. Only the kinds that match become conditions, joined with OR.
            // With no match at all, the method returns an empty list before running the paged
            // query.
            if (!string.IsNullOrEmpty(dto.CardID))
            {
                var cardConditions = new List<string>();
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == dto.CardID))
                {
                    cardConditions.Add(string.Format("CardID='{0}'", SqlEscape(dto.CardID)));
                }
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == dto.CardID))
                {
                    cardConditions.Add(string.Format("Mobile='{0}'", SqlEscape(dto.CardID)));
                }
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardName.Contains(dto.CardID)))
                {
                    cardConditions.Add(string.Format("CardName like '%{0}%'", SqlEscape(dto.CardID)));
                }
                // With one condition the subquery reads "... AND CardID='x')". With two or more,
                // the conditions are grouped in parentheses first, for example "(CardID='x' OR
                // Mobile='x'))".
                if (cardConditions.Count > 0)
                {
                    sbWhere.AppendFormat(" AND MemID in (SELECT Id FROM tbl_member_card WHERE CompID = {0} AND ", _WorkContext.CompID);
                    if (cardConditions.Count == 1)
                    {
                        sbWhere.Append(cardConditions[0] + ")");
                    }
                    else
                    {
                        sbWhere.AppendFormat("({0}))", cardConditions.ListToString(" OR "));
                    }
                }
                else
                {
                    return list;
                }
            }
            if (!string.IsNullOrWhiteSpace(dto.BillCode))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("BillCode = '{0}'", SqlEscape(dto.BillCode.Trim()));
            }
            if (!string.IsNullOrEmpty(dto.FlowNo))
            {
                sbWhere.Append(" AND ");
                // FlowNo matches PayContent on the log table itself, not the payment-joined column
                // of the same name.
                sbWhere.AppendFormat("PayContent = '{0}'", SqlEscape(dto.FlowNo));
            }
            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("MemID = '{0}'", SqlEscape(dto.MemID.Trim()));
            }

            var whereStr = "";
            if (!string.IsNullOrEmpty(sbWhere.ToString()))
            {
                // The filter is applied as an Id subquery over the log table, so its columns need
                // no alias even though the outer query joins several tables.
                whereStr = string.Format(@" where a.Id IN (SELECT Id FROM tbl_member_sellingcard_log  where {0})", sbWhere.ToString());
            }
            // The sort name is put directly into the SQL, so it may contain only letters, digits,
            // underscore and dot. Any other value falls back to CreateTime, and an empty sort adds
            // no ORDER BY.
            if (!string.IsNullOrEmpty(sort) && !Regex.IsMatch(sort, @"^[A-Za-z0-9_.]+$"))
            {
                sort = "CreateTime";
            }
            var sortStr = "";
            if (!string.IsNullOrEmpty(sort))
            {
                sortStr = string.Format("  1=1 ORDER BY {0} {1}", sort, isAsc == true ? "ASC" : "DESC");
            }
            // Card, user and shop come from left joins, so orders without a match still appear
            // with null names. Payments join only rows with OrderStatus 0 and one of the three
            // listed codes. PayContent is exposed only for those codes and is empty otherwise.
            string strSql = string.Format("(SELECT a.*,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName,case p.PaymentCode when '020' then p.PayContent when '010' then p.PayContent  when '200' then p.PayContent else '' end PayContent FROM tbl_member_sellingcard_log a " +
                            "LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID " +
                            "LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID " +
                            "LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID " +
                            "Left JOIN tbl_order_payment p ON a.CompID = p.CompID AND a.Id = p.OrderId and (p.PaymentCode='020' or p.PaymentCode='010'or p.PaymentCode='200') and p.OrderStatus=0 {0}) o", whereStr
                );
            // The paged helper receives the wrapped query aliased as o, the sort text and the list
            // of columns to return, and sets total.
            list = _GarvetraDapperHelper.Instance.GetPaged<MemCardOrderDto>(page, rows, strSql, sortStr, out total, "Id,BillCode,CreateTime,CardID,CardName,Mobile,Avatar,CardMoney,OrderType,UserName,ShopName,Remark,PayContent".Split(','));
            return list;
        }

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlEscape(string value)
        {
            // Null and empty strings are returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslashes are doubled first, then single quotes, so O'Brien becomes O''Brien
            // inside the quoted literal.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }


        /// <summary>
        /// 储值订单详情查询
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public MemCardOrderDetailDto GetMemCardOrderByDetail(string orderId)
        {
            // Unlike the paged list, this query uses parameters. The revoke user's join has no
            // company condition, while the level is joined through the card's LevelID.
            MemCardOrderDetailDto dto = _GarvetraDapperHelper.Instance.Single<MemCardOrderDetailDto>("SELECT a.*,b.CardID,b.CardName,b.Mobile,b.Avatar,b.PassDate,c.UserName,d.ShopName,e.UserName AS RevokeUserName,f.LevelName " + "FROM tbl_member_sellingcard_log a LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID " + "LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID " + "LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID " + "LEFT JOIN tbl_user e ON a.RevokeUid = e.Id " + "LEFT JOIN tbl_member_level f ON b.LevelID = f.Id where a.Id = @id AND a.CompID = @compId", new { id = orderId, compId = _WorkContext.CompID });
            if (dto != null)
            {
                // The order entity is loaded again to get its type and IndustryObjectID, which the
                // dto query does not supply for the steps below.
                var orderInfo = _SellingCardOrderRepository.Single(p => p.Id == dto.Id && p.CompID == _WorkContext.CompID, true);
                if (orderInfo != null)
                {
                    // Only payments with the same order type and OrderStatus 0 are listed. Each
                    // code is turned into a display name through GetPayType, and an unknown code
                    // gives an empty name.
                    var orderPaymentModel = _OrderPaymentRepository.Get(p =>
                        p.CompID == orderInfo.CompID
                        && p.OrderID == orderInfo.Id
                        && p.OrderType == orderInfo.OrderType
                        && p.OrderStatus == 0, null, true).ToList();
                    if (orderPaymentModel != null && orderPaymentModel.Count > 0)
                    {
                        var payments = orderPaymentModel.Select(p => new OrderPaymentOutputDto
                        {
                            PaymentName = GetPayType(p.PaymentCode),
                            PayAmount = p.PayAmount
                        }).ToList();
                        dto.Payments = payments;
                    }
                    // For a delay order, IndustryObjectID points to the delay log. PassDate is
                    // overwritten with the new expiry time from that log.
                    if (orderInfo.OrderType == (int)OrderTypeEnum.DelayTime && !string.IsNullOrEmpty(orderInfo.IndustryObjectID))
                    {
                        var delayLogModel = _MemberDelayLogRepository.Find(p => p.Id == orderInfo.IndustryObjectID && p.CompID == orderInfo.CompID);
                        if (delayLogModel != null)
                        {
                            dto.PassDate = delayLogModel.DelayTime.ToString();
                            dto.DelayTime = "";
                            // The delay text joins count and unit, so DelayNum 3 with DelayType 30
                            // gives "3月". A count of 0 or less leaves the text empty.
                            if (delayLogModel.DelayNum > 0)
                            {
                                dto.DelayTime = (delayLogModel.DelayNum.ToString() + GetDelayTypeName(delayLogModel.DelayType)).ToString();
                            }
                        }
                    }
                }
            }
            return dto;
        }


        /// <summary>
        /// 获取延期单位
        /// </summary>
        /// <param name="delayType"></param>
        /// <returns></returns>
        private string GetDelayTypeName(int delayType)
        {
            // The delay type is a day count, and only 1, 7, 30 and 365 have units. Any other value
            // returns an empty string, so the caller shows the bare number.
            string typeName = string.Empty;
            switch (delayType)
            {
                case 1:
                    typeName = "天";
                    break;
                case 7:
                    typeName = "周";
                    break;
                case 30:
                    typeName = "月";
                    break;
                case 365:
                    typeName = "年";
                    break;
                default:
                    break;
            }
            return typeName;
        }

        /// <summary>
        /// 获取支付方式
        /// </summary>
        /// <param name="payType"></param>
        /// <returns></returns>
        public string GetPayType(string payType)
        {
            // Each call creates the service and loads the full payment-type list again. The first
            // entry whose code matches gives the name, and no match returns an empty string.
            var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            var payname = customPaymentTypeService.AllPaymentList(true).FirstOrDefault(p => p.PaymentCode == payType);
            if (payname != null)
            {
                return payname.PaymentName;
            }
            return string.Empty;
        }
        #endregion
    }

}

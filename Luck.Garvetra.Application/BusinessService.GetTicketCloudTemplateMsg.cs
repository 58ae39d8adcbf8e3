/*
 * Builds the content of a cloud-printed receipt for one order, starting from the configured ticket
 * template. It keeps only the enabled rows of the header, top and bottom sections and fills their
 * values from the order, the member card, the shop and the order's receiving-way records. The
 * header is filled before the member card lookup, and the method returns null when that card is
 * missing. Row names and values are written onto the template's own TicketField objects. The logo,
 * footer, QR code and support line are copied or added according to their enable flags and the
 * agent tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO;
using Luck.TuyaIoT;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 业务逻辑
    /// </summary>
    public partial class BusinessService : ServiceBase
    {
        #region 小票打印

        /// <summary>
        /// 获取小票内容
        /// </summary>
        /// <returns></returns>
        public TicketCloudTemplateConfig GetTicketCloudTemplateMsg(OrderLog model, bool IsRest = false)
        {
            var result = new TicketCloudTemplateConfig();
            // The filtered lists below hold the same TicketField objects as this template, so
            // every name or value written later also lands on the template's own fields.
            var TicketCloudTemplate = this._PrintTemplate.TicketCloudTemplate;
            #region Logo部分
            // The logo is copied only when enabled. Otherwise a placeholder with empty name, key,
            // align and value is set, so result.logo is never left unset.
            if (TicketCloudTemplate.logo.enable == 1)
            {
                result.logo = TicketCloudTemplate.logo;
            }
            else
            {
                result.logo = new TicketField()
                {
                    name = "",
                    key = "",
                    align = "",
                    value = ""
                };
            }
            #endregion
            #region 头部
            // Only rows with enable equal to 1 are kept, in template order. Keys other than
            // ShopName and TicketType keep the value configured in the template.
            List<TicketField> header = TicketCloudTemplate.header.Where(p => p.enable == 1).ToList();
            foreach (var headerItems in header)
            {
                switch (headerItems.key)
                {
                    case "ShopName":
                        headerItems.value = this._WorkContext.ShopName;
                        break;
                    case "TicketType":
                        // Member billing orders not marked IsResting = 1 get the fixed label, and
                        // every other order uses the description of its OrderType. On a reprint
                        // (IsRest true) the suffix is appended to either label, so label X becomes
                        // X（重打）.
                        if (model.IsResting != 1&&model.OrderType == (int)OrderTypeEnum.MemberBiling)
                        {
                            headerItems.value = "会员挂单";
                        }
                        else
                            headerItems.value = ((OrderTypeEnum)model.OrderType).ConvertToDesc();

                        if (IsRest)
                        {
                            headerItems.value = headerItems.value + "（重打）";
                        }
                        break;
                    default:
                        break;
                }
            }
            result.header = header.ToList();
            #endregion
            #region 上
            // The member card is looked up by model.MemID. If none is found the method returns
            // null and drops the header already built, so callers must handle a null result.
            MemCard memCard = new MemCardService(this._WorkContext).GetByIDHaveDel(model.MemID); //会员
            if (memCard == null)
            {
                return null;
            }
            List<TicketField> top = TicketCloudTemplate.top.Where(p => p.enable == 1).ToList();
            // For card ID "0000" the CardName and Mobile rows are removed, so no member name or
            // phone is printed.
            if (memCard.CardID == "0000")
            {
                var cardItem = top.FirstOrDefault(x => x.key == "CardName");
                if (cardItem != null)
                {
                    top.Remove(cardItem);
                }
                var mobileItem = top.FirstOrDefault(x => x.key == "Mobile");
                if (mobileItem != null)
                {
                    top.Remove(mobileItem);
                }
            }
            // The Time row is removed when LogisticsWay is 0, relabelled for 1 and 3, and keeps
            // its template name for any other value such as 2.
            var deliveryItem = top.FirstOrDefault(x => x.key == "Time");
            if (deliveryItem != null)
            {
                switch (model.LogisticsWay)
                {
                    case 0:
                        top.Remove(deliveryItem);
                        break;
                    case 1:
                        deliveryItem.name = "自提时间";
                        break;
                    case 3:
                        deliveryItem.name = "期望送达";
                        break;

                    default:
                        break;
                }
            }

            // Receiving-way record for this order within the current company. It may be null,
            // which is why later reads use ?. or skip their row.
            var m_ReceivingWay = _MPMallOrderReceivingWayRepository.Find(x => x.OrderID == model.Id && x.CompID == this._WorkContext.CompID);

            // Mall orders with LogisticsWay 1 print no Time row at all, even though the switch
            // above relabelled it.
            if (model.OrderType == (int)OrderTypeEnum.MPReal && model.LogisticsWay == 1)
            {
                var deliveryItem1 = top.FirstOrDefault(x => x.key == "Time");
                if (deliveryItem1 != null)
                {
                    top.Remove(deliveryItem1);
                }
            }

            foreach (var topItems in top)
            {
                switch (topItems.key)
                {
                    case "LogisticsWay":
                        // Values 0 to 3 map to fixed labels. Any other LogisticsWay leaves the
                        // template's configured value in place.
                        switch (model.LogisticsWay)
                        {
                            case 0:
                                topItems.value = "快递";
                                break;
                            case 1:
                                topItems.value = "自提";
                                break;
                            case 2:
                                topItems.value = "门店核销";
                                break;
                            case 3:
                                topItems.value = "同城配送";
                                break;

                            default:
                                break;
                        }
                        break;
                    case "Time":
                        if (model.LogisticsWay == 1)
                        {
                            long dt = 0;
                            var strStart = "";
                            if (model.OrderType == (int)OrderTypeEnum.MPReal)
                            {
                                // Moves on to the next top item without setting a value for mall
                                // orders.
                                continue;
                            }
                            // The start stamp is read as a digit string: its first 12 digits are
                            // cut and separators are inserted at positions 4, 7, 10 and 13. For
                            // example, 12345678901234 becomes 1234-56-78 90:12. A stamp with fewer
                            // than 12 digits makes Substring throw.
                            if (m_ReceivingWay?.WriteOffStartTime > 0)
                            {
                                dt = m_ReceivingWay.WriteOffStartTime;
                                strStart = dt.ToString().Substring(0, 12).Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":");
                            }
                            var strEnd = "";
                            if (m_ReceivingWay?.WriteOffEndTime > 0)
                            {
                                dt = m_ReceivingWay.WriteOffEndTime;
                                // The end stamp prints only digits 8 to 11 as a time, so
                                // 12345678901234 gives 90:12. With neither stamp set, both sides
                                // are empty and the row reads just "-".
                                strEnd = dt.ToString().Substring(8, 4).Insert(2, ":");
                            }
                            topItems.value = strStart + "-" + strEnd;
                        }
                        else if (model.LogisticsWay == 3)
                        {
                            //配送时间
                            long dt = 0;
                            var strCityExpressStartTime = "";
                            // Same formatting as the pick-up window, applied to the same-city
                            // delivery start and end stamps.
                            if (m_ReceivingWay?.CityExpressStartTime > 0)
                            {
                                dt = m_ReceivingWay.CityExpressStartTime;
                                strCityExpressStartTime = dt.ToString().Substring(0, 12).Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":");
                            }
                            var strCityExpressEndTime = "";
                            if (m_ReceivingWay?.CityExpressEndTime > 0)
                            {
                                dt = m_ReceivingWay.CityExpressEndTime;
                                strCityExpressEndTime = dt.ToString().Substring(8, 4).Insert(2, ":");
                            }
                            topItems.value = strCityExpressStartTime + "-" + strCityExpressEndTime;
                        }
                        break;
                    case "BillCode":
                        topItems.value = model.BillCode;
                        break;
                    case "CreateTime":
                        topItems.value = model.CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                        break;
                    case "CardName":
                        topItems.value = memCard.CardName;
                        // When IsPrivite equals 是 and the name is non-empty, only the first
                        // character is printed, followed by **.
                        if (this.PrintTemplate.IsPrivite == (int)PublicEnums.CommonEnum.是&&!string.IsNullOrEmpty(memCard.CardName))
                        {
                            topItems.value = memCard.CardName.Substring(0, 1) + "**";
                        }
                            break;
                    case "Mobile":
                        topItems.value = memCard.Mobile;
                        if (this.PrintTemplate.IsPrivite == (int)PublicEnums.CommonEnum.是 && !string.IsNullOrEmpty(memCard.Mobile))
                        {
                            // When masking, an 11-character number such as 12345678901 prints as
                            // 123****8901. Shorter numbers keep only their first character plus
                            // ****, and longer ones still show only characters 7 to 10 after the
                            // mask.
                            if (memCard.Mobile.Length < 11)
                            {
                                topItems.value = memCard.Mobile.Substring(0, 1) + "****";
                            }
                            else
                            {
                                topItems.value = memCard.Mobile.Substring(0, 3) + "****" + memCard.Mobile.Substring(7, 4);
                            }
                        }
                           
                        break;
                    default:
                        break;
                }
            }
            result.top = top.ToList();
            #endregion
            #region 底部
            var bottom = TicketCloudTemplate.bottom.Where(p => p.enable == 1).ToList();

            // The shop record is read only for pick-up orders, where its name replaces the
            // address.
            var model_shop = _ShopRepository.Find(x => x.Id == model.ShopID);
            switch (model.LogisticsWay)
            {
                case 1://提货点

                    // Take(1) relabels only the first matching Name or Address row. For
                    // LogisticsWay 2 or other values both rows keep their template names.
                    foreach (var f in bottom.Where(x => x.key == "Name").Take(1)) f.name = "提货人";
                    foreach (var f in bottom.Where(x => x.key == "Address").Take(1)) f.name = "提货门店";
                    break;
                case 0:
                case 3:
                    foreach (var f in bottom.Where(x => x.key == "Name").Take(1)) f.name = "收货人";
                    foreach (var f in bottom.Where(x => x.key == "Address").Take(1)) f.name = "收货地址";
                    break;
                default:
                    break;
            }


            // Both start as empty objects rather than null. If no mall receiving-way record is
            // found, the address stays this empty object and the Name row is built from its empty
            // fields.
            WxMallOrderReceivingWay wx_m_ReceivingWay = new WxMallOrderReceivingWay();
            WxMallConsigneeAddress model_delivery_way = new WxMallConsigneeAddress();
            if (model.OrderType == (int)OrderTypeEnum.MPReal)
            {
                //小程序线上
                wx_m_ReceivingWay = _wx_mall_order_receiving_wayRepository.Find(x => x.CompID == this._WorkContext.CompID && x.OrderID == model.Id);
                if (wx_m_ReceivingWay != null)
                {
                    model_delivery_way = _wx_mall_consignee_addressRepository.Find(x => x.CompID == this._WorkContext.CompID && x.Id == wx_m_ReceivingWay.ConsigneeID);
                }
            }
            foreach (var bottomItems in bottom)
            {
                switch (bottomItems.key)
                {
                    case "Name"://收件人
                        // Cleared first, so every continue below leaves an empty value instead of
                        // the template's.
                        bottomItems.value = "";
                        // Mall orders read consignee data from the mall address record; other
                        // orders read the receiving-way record found earlier.
                        if (model.OrderType == (int)OrderTypeEnum.MPReal)
                        {
                            //小程序线上
                            if (model_delivery_way == null)
                                continue;

                            bottomItems.value = model_delivery_way.Consignee+"," + model_delivery_way.Mobile;
                            continue;
                        }
                        if (m_ReceivingWay == null)
                            continue;
                        bottomItems.value = m_ReceivingWay.Name + "," + m_ReceivingWay.Mobile;
                        break;
                    case "Address"://地址
                        // Pick-up orders print the shop name instead of a delivery address.
                        if (model.LogisticsWay == 1)
                        {
                            bottomItems.value = model_shop.ShopName;
                        }
                        else
                        {
                            bottomItems.value = "";
                            if (model.OrderType == (int)OrderTypeEnum.MPReal)
                            {
                                //小程序线上
                                if (model_delivery_way == null)
                                    continue;
                                // Missing parts are set to "" on the fetched record itself before
                                // joining. The parts are concatenated with no separator, province
                                // first, then city, area and address.
                                if (string.IsNullOrEmpty(model_delivery_way.Province))
                                    model_delivery_way.Province = "";
                                if (string.IsNullOrEmpty(model_delivery_way.City))
                                    model_delivery_way.City = "";
                                if (string.IsNullOrEmpty(model_delivery_way.Area))
                                    model_delivery_way.Area = "";
                                if (string.IsNullOrEmpty(model_delivery_way.Address))
                                    model_delivery_way.Address = "";

                                bottomItems.value = model_delivery_way.Province + model_delivery_way.City + model_delivery_way.Area + model_delivery_way.Address;
                                continue;
                            }

                            if (m_ReceivingWay == null)
                                continue;

                            // Same normalising and joining as for mall orders, applied to the
                            // receiving-way record.
                            if (string.IsNullOrEmpty(m_ReceivingWay.Province))
                                m_ReceivingWay.Province = "";
                            if (string.IsNullOrEmpty(m_ReceivingWay.City))
                                m_ReceivingWay.City = "";
                            if (string.IsNullOrEmpty(m_ReceivingWay.Area))
                                m_ReceivingWay.Area = "";
                            if (string.IsNullOrEmpty(m_ReceivingWay.Address))
                                m_ReceivingWay.Address = "";

                            bottomItems.value = m_ReceivingWay.Province + m_ReceivingWay.City + m_ReceivingWay.Area + m_ReceivingWay.Address;
                        }
                        break;
                    case "Remark":
                        // The order's remark is printed as stored, which may be null or empty.
                        bottomItems.value = model.Remark;
                        break;
                    default:
                        break;
                }
            }
            // The filtered bottom list is assigned directly, unlike header and top, which are
            // copied with ToList.
            result.bottom = bottom;
            // The footer and QR code are copied only when enabled; otherwise this method leaves
            // result.footer and result.qrcode unset.
            if (TicketCloudTemplate.footer.enable == 1)
            {
                result.footer = TicketCloudTemplate.footer;
            }
            if (TicketCloudTemplate.qrcode.enable == 1)
            {
                result.qrcode = TicketCloudTemplate.qrcode;
            }
            // The support line is added only for the "welrelix" agent tag.
            if (this._WorkContext.AgentTag == "welrelix")
            {
                result.support = new TicketField()
                {
                    value = "技术支持：星辰收银系统",
                    enable = 1
                };
            }
            #endregion
            return result;
        }

        #endregion
    }
}

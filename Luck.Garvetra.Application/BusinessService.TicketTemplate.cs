/*
 * Turns one order into receipt print data by filling the shop's print template, section by
 * section, with values from the order, its member card and sub-card detail, restaurant and oil
 * records, staff and shop data. GetTicketTemplateMsg walks the sections in a fixed order: logo,
 * header, member fields, body, bottom, footer, QR code and support line. Header, top and bottom
 * fields are first filtered to enabled ones, then rearranged, then filled in a switch on each
 * field's key. Fields whose key no switch handles keep the value they already carry.
 * CloudTicketById looks up an order by id within the current company and passes it to
 * CreateCloudTicketMsg.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Common.Utility;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Data;
    using Luck.Garvetra.Data.Enums;
    using Luck.Garvetra.Domain;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// Fills the receipt fields for one order from the shop's print template. It returns null
        /// when the order's member card cannot be found, even though the header has already been
        /// filled. The header, top, bottom and footer fields are the template's own objects, not
        /// copies, except the renamed sub-card balance field. Every value and size written here stays on _PrintTemplate.TicketTemplate and is
        /// seen by the next call.
        /// </summary>
        public TicketTemplateConfig GetTicketTemplateMsg(OrderLog model, bool IsRest = false)
        {
            //初始化票据模版端数据
            var msg = new TicketTemplateConfig();
            // All later reads and writes go through this one template object, so changes made
            // below also land on _PrintTemplate.
            var soleTicketTemplate = _PrintTemplate.TicketTemplate;

            #region lgo
            // A disabled logo is replaced by a blank field instead of null, so callers always get
            // a logo object.
            if (soleTicketTemplate.logo.enable == 1)
            {
                msg.logo = soleTicketTemplate.logo;
            }
            else
            {
                msg.logo = new TicketField() { name = "", key = "", align = "", value = "" };
            }
            #endregion

            #region header
            // Where is lazy, so Any, foreach and ToList each run the filter again. The loop only
            // changes value and size, not enable, so every pass sees the same fields.
            var headers = soleTicketTemplate.header.Where(p => p.enable == 1);
            if (headers != null && headers.Any())
            {
                foreach (var items in headers)
                {
                    switch (items.key)
                    {
                        case "ShopName":
                            items.value = _WorkContext.ShopName;
                            break;
                        case "TicketType":
                            // Checks run in this order: OrderType 2 with IsResting other than 1,
                            // then -1, then -2, then the enum description. So OrderType 2 with
                            // IsResting 1 falls through to the enum text.
                            if (model.IsResting != 1 && model.OrderType == 2)
                            {
                                items.value = "会员挂单";
                            }
                            else if (model.OrderType == -1)
                            {
                                items.value = "场地消费（预付款）";
                            }
                            else if (model.OrderType == -2)
                            {
                                items.value = "场地消费清单";
                            }
                            else
                            {
                                items.value = ((OrderTypeEnum)model.OrderType).ConvertToDesc();
                            }
                            // The reprint suffix is added after whichever label was chosen above.
                            if (IsRest)
                            {
                                items.value += "（重打）";
                            }
                            break;
                    }
                    // Only size 8 is raised to 9; every other size passes through unchanged. The
                    // same mapping is repeated for top, bottom and footer fields.
                    items.size = items.size == 8 ? 9 : items.size;
                }
                msg.header = headers.ToList();
            }
            else
            {
                msg.header = new List<TicketField>();
            }
            #endregion

            #region MemberMsg
            // Looks up the member card by the order's MemID; the top section below needs its
            // CardID and other fields.
            var memInfo = new MemCardService(_WorkContext).GetByIDHaveDel(model.MemID);
            if (memInfo == null)
            {
                return null;
            }
            //判断是否VIP会员
            var topField = soleTicketTemplate.top.Where(p => p.enable == 1).ToList();
            // For card ID "0000", the Money, Point and PlateNumber fields are dropped; only the
            // first field with each key is removed.
            if (memInfo.CardID == "0000")
            {
                var moneyField = topField.FirstOrDefault(x => x.key == "Money");
                if (moneyField != null)
                {
                    topField.Remove(moneyField);
                }
                var pointField = topField.FirstOrDefault(x => x.key == "Point");
                if (pointField != null)
                {
                    topField.Remove(pointField);
                }
                var plateNumberField = topField.FirstOrDefault(x => x.key == "PlateNumber");
                if (plateNumberField != null)
                {
                    topField.Remove(plateNumberField);
                }
            }

            // For OrderType 22 the restaurant record must have OrderFlag 0 or 1, or OrderFlag 2
            // with Id equal to UnionOrderId. OrderFlag 0 shows CallNo under 叫号; any other matching
            // flag shows DeskNo under 台号.
            if (model.OrderType == 22)
            {
                var restaurantLog = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.OrderId == model.Id && (p.OrderFlag == 0 || p.OrderFlag == 1 || (p.OrderFlag == 2 && p.Id == p.UnionOrderId)));
                if (restaurantLog != null)
                {
                    topField.Insert(0, new TicketField()
                    {
                        name = restaurantLog.OrderFlag == 0 ? "叫号" : "台号",
                        key = "RestaurantNo",
                        size = 11,
                        align = "left",
                        value = restaurantLog.OrderFlag == 0 ? restaurantLog.CallNo : restaurantLog.DeskNo,
                        bold = 1,
                        iscustom = 0,
                        enable = 1
                    });
                }
            }
            //是否存在水单号
            if (!string.IsNullOrEmpty(model.WaterBillCode))
            {
                // The water bill line is added only when the template shows BillCode, and it
                // copies that field's size, alignment, bold and custom flags.
                if (topField.Any(x => x.key == "BillCode"))
                {
                    var billCodeField = topField.FirstOrDefault(x => x.key == "BillCode");
                    if (billCodeField != null)
                    {
                        topField.Insert(0, new TicketField()
                        {
                            name = "水单号",
                            key = "WaterBillCode",
                            size = billCodeField.size,
                            align = billCodeField.align,
                            value = model.WaterBillCode,
                            bold = billCodeField.bold,
                            iscustom = billCodeField.iscustom,
                            enable = 1
                        });
                    }
                }
            }
            //是否有手牌号
            if (model.IsResting == 0 && !string.IsNullOrEmpty(model.HandCode))
            {
                // Each extra line is inserted at index 0, so the last one inserted ends up first.
                // For example, with all three present the order is HandCode, WaterBillCode,
                // RestaurantNo, then the template fields.
                topField.Insert(0, new TicketField()
                {
                    name = "手牌号",
                    key = "HandCode",
                    size = 9,
                    align = "left",
                    value = model.HandCode,
                    bold = 0,
                    iscustom = 0,
                    enable = 1
                });
            }
            //预付款会员消费规则特殊处理
            if (model.OrderType == -1 || model.OrderType == -2)
            {
                if (memInfo.CardID == "0000")
                {
                    topField = new List<TicketField>();
                }
                else
                {
                    var billCodeField = topField.FirstOrDefault(x => x.key == "BillCode");
                    if (billCodeField != null)
                    {
                        topField.Remove(billCodeField);
                    }
                }
            }
            //来客会员消费打印特殊处理
            else if (model.OrderType == 9 && model.MemID == _WorkContext.CompID.ToString())
            {
                var billCodeField = topField.FirstOrDefault(x => x.key == "BillCode");
                if (billCodeField != null)
                {
                    topField = new List<TicketField>
                    {
                        billCodeField
                    };
                }
            }
            if (topField != null && topField.Any())
            {
                // Loaded once and reused in the fill loop below. The sub-card path runs only when
                // the order has a non-blank DaughterID and this detail has a non-blank Id; the
                // same three-part test recurs in the CardName, Mobile, Money and PlateNumber
                // cases.
                var daughterCardDetail = _OrderDaughterCardDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                if (!string.IsNullOrWhiteSpace(model.DaughterID) && daughterCardDetail != null && !string.IsNullOrWhiteSpace(daughterCardDetail.Id))
                {
                    //使用子卡时需将“卡号”替换为“主卡卡号”而不是直接删除
                    var cardIDField = topField.FirstOrDefault(x => x.key == "CardID");
                    if (cardIDField != null)
                    {
                        // The name is changed on the template's own CardID object, not on a copy.
                        cardIDField.name = "主卡卡号";
                        //复制一个为子卡卡号
                        var index = topField.IndexOf(cardIDField);
                        // The sub-card field copies CardID's layout and sits right after it. Its
                        // value is replaced in the loop below by the DauCardID case.
                        TicketField dauCardField = new TicketField()
                        {
                            name = "子卡卡号",
                            key = "DauCardID",
                            size = cardIDField.size,
                            align = cardIDField.align,
                            value = cardIDField.value,
                            bold = cardIDField.bold,
                            iscustom = cardIDField.iscustom,
                            enable = cardIDField.enable
                        };
                        topField.Insert(index + 1, dauCardField);
                    }
                    //使用子卡时直接删除对应的卡号，因为对应的主卡卡号已经有对应的数据了
                    var outCardIDField = topField.FirstOrDefault(x => x.key == "OutCardID");
                    if (outCardIDField != null)
                    {
                        // OutCardID, LevelName and Point are removed on the sub-card path; only
                        // the first field with each key goes.
                        topField.Remove(outCardIDField);
                    }
                    var levelNameField = topField.FirstOrDefault(x => x.key == "LevelName");
                    if (levelNameField != null)
                    {
                        topField.Remove(levelNameField);
                    }
                    var pointField = topField.FirstOrDefault(x => x.key == "Point");
                    if (pointField != null)
                    {
                        topField.Remove(pointField);
                    }
                    //卡余额，替换名称为 可用额度
                    var moneyField = topField.FirstOrDefault(x => x.key == "Money");
                    if (moneyField != null)
                    {
                        // The Money slot gets a new object named 可用额度, so the template's own Money
                        // field keeps its name. The value is set again by the Money case in the
                        // loop.
                        topField[topField.IndexOf(moneyField)] = new TicketField()
                        {
                            name = "可用额度",
                            key = moneyField.key,
                            size = moneyField.size,
                            align = moneyField.align,
                            value = moneyField.value,
                            bold = moneyField.bold,
                            iscustom = moneyField.iscustom,
                            enable = moneyField.enable
                        };
                    }
                }
                else if (memInfo.CardID != "0000" && model.OrderType == 10 && _WorkContext.SoftModuleJson.Contains("oils.oilsaccount"))
                {
                    var moneyField = topField.FirstOrDefault(x => x.key == "Money");
                    if (moneyField != null)
                    {
                        // Find is used here as one record; its OilsClassID picks the label.
                        var currentOilsList = _OilsOrderDetailRepository.Find(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                        if (currentOilsList != null)
                        {
                            var index = topField.IndexOf(moneyField);
                            var newAccountField = new TicketField()
                            {
                                name = "",
                                key = "CurrentOilMoney",
                                size = moneyField.size,
                                align = moneyField.align,
                                value = model.CurrentOilMoney.RemoveZero(),
                                bold = moneyField.bold,
                                iscustom = moneyField.iscustom,
                                enable = moneyField.enable
                            };
                            // OilsClassID "1", "2" and "3" map to the three account labels. Any
                            // other ID leaves the name empty, and the line is then not inserted.
                            if (currentOilsList.OilsClassID == "1")
                            {
                                newAccountField.name = "汽油账户";
                            }
                            else if (currentOilsList.OilsClassID == "2")
                            {
                                newAccountField.name = "柴油账户";
                            }
                            else if (currentOilsList.OilsClassID == "3")
                            {
                                newAccountField.name = "天然气账户";
                            }
                            if (!string.IsNullOrWhiteSpace(newAccountField.name))
                            {
                                // Inserted right after Money. Its key CurrentOilMoney has no case
                                // in the loop, so the CurrentOilMoney value set above is kept.
                                topField.Insert(index + 1, newAccountField);
                            }
                        }
                    }
                }
                // Keys without a case here keep their preset values, for example RestaurantNo,
                // WaterBillCode, HandCode, CurrentOilMoney and custom fields.
                foreach (var items in topField)
                {
                    switch (items.key)
                    {
                        case "BillCode":
                            items.value = model.BillCode;
                            break;
                        case "CardID":
                            items.value = memInfo.CardID;
                            break;
                        case "DauCardID":
                            // The DauCardID field is only added on the sub-card path above, where
                            // daughterCardDetail was checked to be non-null.
                            items.value = daughterCardDetail.DauCardID;
                            break;
                        case "OutCardID":
                            items.value = !string.IsNullOrEmpty(memInfo.OutCardID) ? memInfo.OutCardID : "";
                            break;
                        case "CardName":
                            if (!string.IsNullOrWhiteSpace(model.DaughterID) && daughterCardDetail != null && !string.IsNullOrWhiteSpace(daughterCardDetail.Id))
                            {
                                items.value = daughterCardDetail.DauCardName;
                                if (_PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(daughterCardDetail.DauCardName))
                                {
                                    // With IsPrivite set to 1, a name keeps its first character
                                    // plus "**"; for example "Alice" prints as "A**". The masking
                                    // only runs on a non-empty name.
                                    items.value = $"{daughterCardDetail.DauCardName.Substring(0, 1)}**";
                                }
                            }
                            else
                            {
                                items.value = memInfo.CardName;
                                if (_PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(memInfo.CardName))
                                {
                                    items.value = $"{memInfo.CardName.Substring(0, 1)}**";
                                }
                            }
                            break;
                        case "LevelName":
                            items.value = string.Empty;
                            // The field starts empty so it stays blank when the level cannot be
                            // found.
                            var levelInfo = new MemberLevelService(_WorkContext).GetByID(memInfo.LevelID);
                            if (levelInfo != null)
                            {
                                items.value = levelInfo.LevelName;
                                // The discount suffix is shown only for DiscountPercent above 0
                                // and not 1. For example, 0.85 times 10 gives 8.5, which is
                                // formatted by RemoveZero and followed by 折.
                                if (levelInfo.DiscountPercent != 1 && levelInfo.DiscountPercent > 0)
                                {
                                    items.value += $"({(levelInfo.DiscountPercent * 10).RemoveZero()}折)";
                                }
                            }
                            break;
                        case "Mobile":
                            if (!string.IsNullOrWhiteSpace(model.DaughterID) && daughterCardDetail != null && !string.IsNullOrWhiteSpace(daughterCardDetail.Id))
                            {
                                items.value = daughterCardDetail.DauMobile;
                                if (_PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(daughterCardDetail.DauMobile))
                                {
                                    // Mobiles shorter than 11 characters keep only their first
                                    // character before "****". Longer ones keep the first 3 and
                                    // the 4 characters at index 7 to 10; for example "13812345678"
                                    // becomes "138****5678".
                                    if (daughterCardDetail.DauMobile.Length < 11)
                                    {
                                        items.value = daughterCardDetail.DauMobile.Substring(0, 1) + "****";
                                    }
                                    else
                                    {
                                        items.value = daughterCardDetail.DauMobile.Substring(0, 3) + "****" + daughterCardDetail.DauMobile.Substring(7, 4);
                                    }
                                }
                            }
                            else
                            {
                                items.value = memInfo.Mobile;
                                if (_PrintTemplate.IsPrivite == 1 && !string.IsNullOrEmpty(memInfo.Mobile))
                                {
                                    if (memInfo.Mobile.Length < 11)
                                    {
                                        items.value = memInfo.Mobile.Substring(0, 1) + "****";
                                    }
                                    else
                                    {
                                        items.value = memInfo.Mobile.Substring(0, 3) + "****" + memInfo.Mobile.Substring(7, 4);
                                    }
                                }
                            }
                            break;
                        case "Money":
                            // Card "0000" prints 0. A sub-card prints SurplusQuota when
                            // IsLimitQuota is 1, else the 不限额 text. Every other card prints the
                            // order's CurrentMoney.
                            if (memInfo.CardID == "0000")
                            {
                                items.value = "0";
                            }
                            else if (!string.IsNullOrWhiteSpace(model.DaughterID) && daughterCardDetail != null && !string.IsNullOrWhiteSpace(daughterCardDetail.Id))
                            {
                                if (daughterCardDetail.IsLimitQuota == 1)
                                {
                                    items.value = daughterCardDetail.SurplusQuota.RemoveZero();
                                }
                                else
                                {
                                    items.value = "不限额";
                                }
                            }
                            else
                            {
                                items.value = model.CurrentMoney.RemoveZero();
                            }
                            break;
                        case "Point":
                            // Point follows the same "0000" rule as Money but has no sub-card
                            // branch. It uses the order's CurrentPoint.
                            if (memInfo.CardID == "0000")
                            {
                                items.value = "0";
                            }
                            else
                            {
                                items.value = model.CurrentPoint.RemoveZero();
                            }
                            break;
                        case "PlateNumber":
                            // The plate comes from the sub-card detail when the sub-card test
                            // holds, otherwise from the member card.
                            if (!string.IsNullOrWhiteSpace(model.DaughterID) && daughterCardDetail != null && !string.IsNullOrWhiteSpace(daughterCardDetail.Id))
                            {
                                items.value = daughterCardDetail.PlateNumber;
                            }
                            else
                            {
                                items.value = memInfo.PlateNumber;
                            }
                            break;
                    }
                    items.size = items.size == 8 ? 9 : items.size;
                }
                msg.top = topField.ToList();
            }
            else
            {
                msg.top = new List<TicketField>();
            }
            #endregion

            #region body
            // The body rows are taken from the template only when the new config has no centre
            // entries of its own.
            if (msg.centre == null || !msg.centre.Any())
            {
                msg.centre = soleTicketTemplate.centre;
            }
            #endregion

            #region bottom
            if (soleTicketTemplate.bottom.Any(p => p.enable == 1))
            {
                // Staff and shop data are loaded only when at least one bottom field is enabled.
                var bottomFields = soleTicketTemplate.bottom.Where(p => p.enable == 1).ToList();
                var masterMsg = new MasterService(_WorkContext).GetByID(model.CreateUid);
                var shopData = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
                string wxConllectors = "";
                List<string> staffIds = null;
                // For IsResting 2, 3 or 4, staff IDs come from the commission log. Otherwise they
                // are parsed from the staff JSON stored on the order's detail and time-detail
                // rows.
                if (model.IsResting == 2 || model.IsResting == 3 || model.IsResting == 4)
                {
                    // 如果是追加、并台或已结的单，需要专门去取服务人员
                    staffIds = _OrderCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).Select(p => p.StaffID).ToList();
                }
                else
                {
                    var orderDetailStaffs = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).Select(p => p.Staff).ToList();
                    if (orderDetailStaffs != null)
                    {
                        var orderDetailTimeStaffs = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id)
                            .Select(p => p.Staff).ToList();
                        if (orderDetailTimeStaffs != null && orderDetailTimeStaffs.Count > 0)
                        {
                            orderDetailStaffs.AddRange(orderDetailTimeStaffs);
                        }
                        List<OrderStaffCommissionDto> arr = new List<OrderStaffCommissionDto>();
                        // Each Staff value holds a JSON list of OrderStaffCommissionDto. Empty
                        // strings and the literal text "null" are skipped before parsing.
                        foreach (string itmz in orderDetailStaffs)
                        {
                            if (!string.IsNullOrEmpty(itmz) && itmz != "null")
                            {
                                var r = JsonConvert.DeserializeObject<List<OrderStaffCommissionDto>>(itmz);
                                arr.AddRange(r);
                            }
                        }
                        staffIds = arr.Select(p => p.StaffId).ToList();
                    }
                }
                if (staffIds != null && staffIds.Any())
                {
                    // Duplicate IDs are dropped, and the matching staff names are then joined with
                    // commas into one string for the StaffStr field.
                    staffIds = staffIds.Distinct().ToList();
                    wxConllectors = new StaffInfoService(_WorkContext)
                        .GetAllList(true)
                        .Where(p => staffIds.Contains(p.Id))
                        .Select(p => p.StaffName).ToList()
                        .Join(",");
                }
                if (bottomFields != null && bottomFields.Any())
                {
                    foreach (var items in bottomFields)
                    {
                        switch (items.key)
                        {
                            case "CreateTime":
                                // For OrderType -1 the CreateTime label becomes 开台时间; the time
                                // itself is formatted through ToDate.
                                if (model.OrderType == -1)
                                {
                                    items.name = "开台时间";
                                }
                                items.value = model.CreateTime.ToString().ToDate();
                                break;
                            case "LinkMobile":
                                // Prints an empty string when the shop is missing or its
                                // LinkMobile is null; Address below follows the same rule.
                                items.value = shopData != null ? shopData.LinkMobile != null ? shopData.LinkMobile : "" : "";
                                break;
                            case "UserName":
                                // The operator is the master account found by the order's
                                // CreateUid; a missing account or user name prints as an empty
                                // string.
                                items.value = masterMsg != null ? masterMsg.UserName != null ? masterMsg.UserName : "" : "";
                                break;
                            case "StaffStr":
                                items.value = !string.IsNullOrEmpty(wxConllectors) ? wxConllectors : "";
                                break;
                            case "Address":
                                items.value = shopData != null ? shopData.Address != null ? shopData.Address : "" : "";
                                break;
                            case "Remark":
                                // Remark is copied as it is, null included.
                                items.value = model.Remark;
                                break;
                        }
                        items.size = items.size == 8 ? 9 : items.size;
                    }
                    msg.bottom = bottomFields;
                }
                else
                {
                    msg.bottom = new List<TicketField>();
                }
            }
            else
            {
                msg.bottom = new List<TicketField>();
            }
            #endregion

            #region footer
            // When the footer is disabled, msg.footer is not assigned here; the QR code below
            // follows the same rule.
            if (soleTicketTemplate.footer.enable == 1)
            {
                msg.footer = soleTicketTemplate.footer;
                msg.footer.size = msg.footer.size == 8 ? 9 : msg.footer.size;
            }
            #endregion

            #region 二维码
            if (soleTicketTemplate.qrcode.enable == 1)
            {
                msg.qrcode = soleTicketTemplate.qrcode;
            }
            #endregion

            #region support
            // The support line is added only when AgentTag is "welrelix".
            if (_WorkContext.AgentTag == "welrelix")
            {
                msg.support = new TicketField()
                {
                    value = "技术支持：示例收银系统",
                    enable = 1
                };
            }
            #endregion

            return msg;
        }

        /// <summary>
        /// 根据订单ID获取云票据信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public object CloudTicketById(string id, bool IsRest = false)
        {
            // The lookup is limited to the current company, so an id from another company gives
            // null.
            var model = _OrderLogRepository.Single(x => x.CompID == _WorkContext.CompID && x.Id == id);
            if (model != null)
            {
                // The order found is passed on together with the reprint flag.
                return CreateCloudTicketMsg(model, IsRest);
            }
            return null;
        }
    }
}

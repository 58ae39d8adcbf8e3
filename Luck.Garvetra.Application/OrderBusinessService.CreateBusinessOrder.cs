/*
 * Records an order that was paid outside the system against the business operation for its type.
 * It first looks for an existing record of the same external trade number and returns that record
 * if one is found. Otherwise it deserializes OrderInfoJson into the DTO for the order type and
 * stamps the chosen payments with that trade number and the pay time. It then passes the bill to
 * the matching service. Some branches first switch the shared _WorkContext to another shop and
 * operator, or hold a Redis key per member or per reservation slot, before the service runs. Card
 * ids reported by the goods saves are collected in cardList, and their cached entries are removed
 * in the case itself, in the general catch and again in finally.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Domain;
using Luck.Server.Application;
using System.Web;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 补单对象
    /// </summary>
    public partial class OrderBusinessService : BusinessService
    {

        /// <summary>
        /// Returns a ToResultJson. When the trade number is already recorded the result has status
        /// 1 and code 000000. Otherwise the result comes from the service the order type selects.
        /// An order type with no case, or a branch that does nothing, keeps the initial failure
        /// result. Exceptions raised inside the switch are caught and reported through the result's
        /// msg and code instead of reaching the caller. The restaurant branch's inner handler
        /// rethrows its exception, and this outer handler catches it.
        /// </summary>
        public ToResultJson CreateBusinessOrder(TodoOrder order)
        {
            // Every order type starts from this failure result: status 0, code 009901. The catch
            // blocks change msg, and code for Redis timeouts, on whichever result object is
            // current when they run. A result already returned by a service therefore keeps its
            // own status and code, and only its message is replaced.
            ToResultJson resultToResultJson = new ToResultJson(0, "009901", "操作失败");
            // The goods save methods fill this list through a ref parameter. It is created here,
            // not left null, so the catch block can call Any() on it before any case has run.
            List<string> cardList = new List<string>();
            try
            {
                // Logs the trade number at the start of the duplicate check, and the check is
                // logged again when it ends, so a stall between the two log lines points to the
                // lookup query.
                LoggerHelper.Info("订单是否已存在开始" + order.OutTradeNo);
                // Gift-card write-offs are checked for duplicates in their own freight log table.
                // Every other type is checked against order payments whose PayContent holds the
                // external trade number, because the stamping code below writes that number into
                // PayContent.
                if (order.OrderType == (int)OrderTypeEnum.ExchangeGiftCardWriteOff)
                {
                    // The trade number goes straight into the SQL text, with each backslash and
                    // single quote doubled first. For example, O'1 becomes O''1. When OutTradeNo
                    // is null, the ?. operator gives null and string.Format renders it as an empty
                    // string.
                    var marketingGiftCardWriteOffFreightLogInfo = _GarvetraDapperWriteHelper.Instance.Single<MarketingGiftCardWriteOffFreightLog>(string.Format("SELECT * FROM tbl_marketing_giftcard_writeoff_freightlog WHERE CompID={0} AND OutTradeNo='{1}' ", order.CompID, order.OutTradeNo?.Replace("\\", "\\\\").Replace("'", "''")));
                    if (marketingGiftCardWriteOffFreightLogInfo != null)
                    {
                        // A repeated notification for the same trade number returns success with
                        // the existing log Id in extend, so the caller can treat the repeat as
                        // done without creating a second record. The finally block still runs, but
                        // cardList is empty at this point.
                        return new ToResultJson(1, "000000", "单据已存在")
                        {
                            extend = marketingGiftCardWriteOffFreightLogInfo.Id.ToString()
                        };
                    }
                }
                else
                {
                    // Only payment rows with OrderStatus 0 count as existing. A row for this trade
                    // number in any other status lets the order be processed again.
                    var module = _GarvetraDapperWriteHelper.Instance.Single<OrderPayment>(string.Format("SELECT * FROM tbl_order_payment WHERE CompID={0} AND PayContent='{1}' AND OrderStatus=0", order.CompID, order.OutTradeNo?.Replace("\\", "\\\\").Replace("'", "''")));
                    if (module != null)
                    {
                        // extend carries the OrderID of the payment row already found, so the
                        // caller gets the same order id on a repeat as on the first run.
                        return new ToResultJson(1, "000000", "单据已存在")
                        {
                            extend = module.OrderID
                        };
                    }
                }
                LoggerHelper.Info("订单是否已存在结束" + order.OutTradeNo);
                // memberId is shared by the oil and mini-program payment cases. When it is
                // non-blank, the save runs while this call holds the per-member Redis key. When it
                // is blank, the save runs directly without that key.
                string memberId = string.Empty;
                // nowTime is the current local time as a long value. The self-service oil branch
                // uses it for the payment it appends. Card activation uses it as the order time
                // when the notification carries no PayTime.
                long nowTime = DateTimeExtension.ToLongValue(DateTime.Now);
                // Each case deserializes OrderInfoJson into its own DTO type. JSON that
                // deserializes to null, or that lacks a nested object the case reads, raises a
                // NullReferenceException, which the general catch turns into a failed result with
                // the exception message.
                switch (order.OrderType)
                {
                    case (int)OrderTypeEnum.QuickConsumption:
                        // Quick consumption: the payments are stamped and the order time is set
                        // before the bill is saved.
                        QuickConsumeBillDto quickConsumeBillDTO = JsonConvert.DeserializeObject<QuickConsumeBillDto>(order.OrderInfoJson);
                        // Only payments with codes 010, 020, 005, 021, 200 or 300 are stamped with
                        // the trade number and pay time. Other codes keep the values from the
                        // JSON. A 005 payment also takes order.PayType as its code, after it has
                        // been stamped. For example, with PayType 021, a payment of 005 for 50 is
                        // saved as 021 for 50 with PayContent set to OutTradeNo.
                        foreach (OrderPaymentDto item in quickConsumeBillDTO.Payments)
                        {
                            if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                            {
                                item.PayContent = order.OutTradeNo;
                                item.CreateTime = order.PayTime;
                                if (item.PaymentCode == "005")
                                {
                                    item.PaymentCode = order.PayType;
                                };
                            }
                        }
                        // The order date becomes the moment of payment rather than the moment this
                        // notification is processed, so a delayed notification still dates the
                        // record by when the customer paid.
                        quickConsumeBillDTO.Order.CreateTime = order.PayTime;
                        resultToResultJson = new OrderLogService(_WorkContext).SaveQuickConsumeOrder(quickConsumeBillDTO, 1);
                        break;
                    case (int)OrderTypeEnum.GoodsConsumption:
                        GoodsConsumeBillDto goodsConsumeBillDTO = JsonConvert.DeserializeObject<GoodsConsumeBillDto>(order.OrderInfoJson);
                        foreach (OrderPaymentDto item in goodsConsumeBillDTO.Payments)
                        {
                            if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                            {
                                item.PayContent = order.OutTradeNo;
                                item.CreateTime = order.PayTime;
                                if (item.PaymentCode == "005")
                                {
                                    item.PaymentCode = order.PayType;
                                };
                            }
                        }
                        goodsConsumeBillDTO.Order.CreateTime = order.PayTime;
                        // Besides saving, SaveGoodsConsumeOrder adds card ids to cardList through
                        // the ref parameter, and those ids drive the cache removals that follow.
                        resultToResultJson = new OrderLogService(_WorkContext).SaveGoodsConsumeOrder(goodsConsumeBillDTO, ref cardList, 1);
                        // Each reported card's cached entry is removed under a key built from
                        // _WorkContext.CompCode. The finally block removes the same ids again
                        // using order.CompCode.
                        if (cardList.Any())
                        {
                            foreach (var card in cardList)
                            {
                                LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", _WorkContext.CompCode, card));
                            }
                        }
                        break;
                    case (int)OrderTypeEnum.WxMallConsumption:
                        // The mall message is copied field by field into a
                        // WxGoodsConsumeOrderInputDto. Only CreateTime comes from the
                        // notification, as the pay time, instead of from the message.
                        MallPayMessageNewDto mallPayMessageDTO = JsonConvert.DeserializeObject<MallPayMessageNewDto>(order.OrderInfoJson);
                        var input = new WxGoodsConsumeOrderInputDto();
                        input.Status = mallPayMessageDTO.Status;
                        input.LogisticsWay = mallPayMessageDTO.LogisticsWay;
                        input.ConsigneeID = mallPayMessageDTO.ConsigneeID;
                        input.Postage = mallPayMessageDTO.Postage;
                        input.MemID = mallPayMessageDTO.MemID;
                        input.BillCode = mallPayMessageDTO.BillCode;
                        input.TotalMoney = mallPayMessageDTO.TotalMoney;
                        input.DiscountMoney = mallPayMessageDTO.DiscountMoney;
                        input.CouponAmount = mallPayMessageDTO.CouponAmount;
                        input.ActivityAmount = mallPayMessageDTO.ActivityAmount;
                        input.ZeroAmount = mallPayMessageDTO.ZeroAmount;
                        input.SingleAmount = mallPayMessageDTO.SingleAmount;
                        input.Source = mallPayMessageDTO.Source;
                        input.OrderType = mallPayMessageDTO.OrderType;
                        input.CreateTime = order.PayTime;
                        WxGoodsConsumeBillDto wxGoodsConsumeBillDto = new WxGoodsConsumeBillDto();
                        wxGoodsConsumeBillDto.Order = input;
                        wxGoodsConsumeBillDto.Details = mallPayMessageDTO.Details;
                        List<OrderPaymentDto> orderPaymentDtos = mallPayMessageDTO.Payments;
                        // In this case only 010 payments receive the trade number and pay time. A
                        // 005 payment is not rewritten here, unlike the counter-sale cases.
                        foreach (var p in orderPaymentDtos)
                        {
                            if (p.PaymentCode == "010")
                            {
                                p.PayContent = order.OutTradeNo;
                                p.CreateTime = order.PayTime;
                            }
                        }
                        wxGoodsConsumeBillDto.Payments = orderPaymentDtos;
                        // Staff commissions and activities are replaced with empty lists whatever
                        // the message contained. Coupons and the member password are carried over
                        // from the message.
                        wxGoodsConsumeBillDto.Staffs = new List<OrderStaffCommissionDto>();
                        wxGoodsConsumeBillDto.Activities = new List<OrderUseActivityDto>();
                        wxGoodsConsumeBillDto.Conpons = mallPayMessageDTO.Conpons;
                        wxGoodsConsumeBillDto.MemberPwd = mallPayMessageDTO.MemberPwd;
                        OrderLogService olgService = new OrderLogService(_WorkContext);
                        resultToResultJson = olgService.SaveWxMallConsumeOrder(wxGoodsConsumeBillDto);
                        break;
                    case (int)OrderTypeEnum.VenueFee:
                        // Venue fee: only the payments are stamped. The order's CreateTime is left
                        // as it was deserialized, not replaced by the pay time.
                        VenueConsumeBillDto venueConsumeBillDTO = JsonConvert.DeserializeObject<VenueConsumeBillDto>(order.OrderInfoJson);
                        foreach (OrderPaymentDto item in venueConsumeBillDTO.Payments)
                        {
                            if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                            {
                                item.PayContent = order.OutTradeNo;
                                item.CreateTime = order.PayTime;
                                if (item.PaymentCode == "005")
                                {
                                    item.PaymentCode = order.PayType;
                                };
                            }
                        }
                        resultToResultJson = new OrderLogService(_WorkContext).NewSaveVenueConsumeOrder(venueConsumeBillDTO, 1);
                        break;
                    case (int)OrderTypeEnum.OpenInverseVenue:
                        // The code list here has no 200 or 300, so payments with those codes keep
                        // the PayContent and CreateTime from the JSON.
                        InverseVenueConsumeDto inverseVenueConsumeDTO = JsonConvert.DeserializeObject<InverseVenueConsumeDto>(order.OrderInfoJson);
                        foreach (OrderPaymentDto item in inverseVenueConsumeDTO.Payments)
                        {
                            if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021")
                            {
                                item.PayContent = order.OutTradeNo;
                                item.CreateTime = order.PayTime;
                                if (item.PaymentCode == "005")
                                {
                                    item.PaymentCode = order.PayType;
                                };
                            }
                        }
                        resultToResultJson = new OrderLogService(_WorkContext).OpenInverseVenueConsumeOrder(inverseVenueConsumeDTO, 1);
                        break;
                    case (int)OrderTypeEnum.OilConsumption:
                        // Source 1 reads an OilsOrderDto. Any other Source reads a
                        // SelfOilsOrderDto, whose PayDetail holds the actual bill.
                        if (order.Source == 1)
                        {
                            OilsOrderDto oilsOrder1DTO = JsonConvert.DeserializeObject<OilsOrderDto>(order.OrderInfoJson);
                            foreach (OrderPaymentDto item in oilsOrder1DTO.Payments)
                            {
                                if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                {
                                    item.PayContent = order.OutTradeNo;
                                    item.CreateTime = order.PayTime;
                                    if (item.PaymentCode == "005")
                                    {
                                        item.PaymentCode = order.PayType;
                                    };
                                }
                            }
                            oilsOrder1DTO.Order.CreateTime = order.PayTime;
                            // The member id comes from the bill's order. A bill without a MemID
                            // sets no memberId and is saved in the else branch below without
                            // taking the member key.
                            if (oilsOrder1DTO != null && oilsOrder1DTO.Order != null && !string.IsNullOrWhiteSpace(oilsOrder1DTO.Order.MemID))
                            {
                                memberId = oilsOrder1DTO.Order.MemID;
                            }
                            if (!string.IsNullOrWhiteSpace(memberId))
                            {
                                // Per-member key loop. The loop treats a true return from StringNX
                                // on MemberConsumeLimit:{CompCode}:{memberId} as holding the key.
                                // While holding it, it saves and then deletes the key. A false
                                // return means another caller holds the key. Once 10 seconds have
                                // passed since the first attempt, this call deletes the key so a
                                // later pass can take it. There is no pause between attempts. For
                                // example, if the holder takes 12 seconds, the key is removed on
                                // the first pass after the 10-second mark.
                                DateTime aquireLockTime1 = DateTime.Now;
                                bool aquireLock1 = true;
                                while (aquireLock1)
                                {
                                    var lockResult1 = LuckCache.CacheInstance.StringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId), memberId);
                                    if (lockResult1)
                                    {
                                        // If the save throws, the delete on the next line is
                                        // skipped. The outer catch blocks then remove the key only
                                        // when order.MemID is non-blank, using order.MemID rather
                                        // than memberId.
                                        resultToResultJson = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(oilsOrder1DTO, 1);
                                        LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                    }
                                    else
                                    {
                                        DateTime checkTimeNow1 = DateTime.Now;
                                        var checkTime1 = checkTimeNow1.Subtract(aquireLockTime1);
                                        if (checkTime1.TotalSeconds >= 10)
                                        {
                                            LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                        }
                                    }
                                    // The loop ends after the pass that took the key. It keeps
                                    // polling while StringNX returns false.
                                    aquireLock1 = !lockResult1;
                                }
                            }
                            else
                            {
                                // A bill without a member id is saved without the member key.
                                resultToResultJson = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(oilsOrder1DTO, 1);
                            }
                        }
                        else
                        {
                           SelfOilsOrderDto selfOilsOrderDto = JsonConvert.DeserializeObject<SelfOilsOrderDto>(order.OrderInfoJson);
                            // The outer DTO and the nested PayDetail order both take the pay time,
                            // so whichever service path runs below records the time of payment.
                            selfOilsOrderDto.CreateTime = order.PayTime;
                            selfOilsOrderDto.PayDetail.Order.CreateTime = order.PayTime;
                            // 边界：没签到门店缺少关键属性进行业务操作
                            if (!string.IsNullOrWhiteSpace(selfOilsOrderDto.PayDetail.Masterid))
                            {
                                // When the bill names a Masterid that exists, _WorkContext is
                                // switched to that operator and their shop. The services built
                                // afterwards from _WorkContext then record this shop and operator,
                                // which is why this step comes before any service below is
                                // created.
                                var masterInfo = new MasterService(_WorkContext).GetByID(selfOilsOrderDto.PayDetail.Masterid);
                                if (masterInfo != null)
                                {
                                    ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(masterInfo.ShopID);
                                    if (shopInfo != null)
                                    {
                                        // MShopID is set from the company's cached main-shop
                                        // lookup, while ShopID is the operator's own shop. The
                                        // rest of the context identifies the operator.
                                        _WorkContext.MShopID = new ShopInfoService(_WorkContext).GetCacheMShopByCompID().Id;
                                        _WorkContext.ShopID = shopInfo.Id;
                                        _WorkContext.ShopName = shopInfo.ShopName;
                                        _WorkContext.RoleID = masterInfo.RoleId;
                                        _WorkContext.UserName = masterInfo.UserName;
                                        _WorkContext.UID = masterInfo.Id;
                                        _WorkContext.UserCode = masterInfo.UserAccount;
                                        // A new OnlineUser replaces _WorkContext.User, with a
                                        // fresh session GUID written as 32 hex digits without
                                        // hyphens. UID is the operator's id and CompID is the
                                        // current company.
                                        var user = new OnlineUser
                                        {
                                            UID = masterInfo.Id,
                                            CompID = _WorkContext.CompID,
                                            GuidSession = Guid.NewGuid().ToString("N"),
                                            CreateTime = DateTime.Now,
                                        };
                                        _WorkContext.User = user;
                                    }
                                    // Automatic commissions apply only to marketing payments,
                                    // where TopupId is non-empty, and only when SoftModuleJson
                                    // contains the text staff.automaticcommission. This is a
                                    // substring test on the JSON text, not a parsed lookup.
                                    if (!string.IsNullOrEmpty(selfOilsOrderDto.TopupId) && _WorkContext.SoftModuleJson.Contains("staff.automaticcommission"))
                                    {
                                        // The candidates are the staff whose AscriptionUserID
                                        // equals the operator's id. GetAllList(false) is filtered
                                        // in memory.
                                        var StaffList = new StaffInfoService(_WorkContext).GetAllList(false).Where(p => p.AscriptionUserID == masterInfo.Id);
                                        // Any Staffs list from the message is discarded here. If
                                        // no staff qualifies, the bill is saved with an empty
                                        // list.
                                        selfOilsOrderDto.PayDetail.Staffs = new List<OrderStaffCommissionDto>();//业绩
                                        foreach (var staff in StaffList)
                                        {
                                            if (staff != null && !string.IsNullOrWhiteSpace(staff.AutomaticCommissionType))
                                            {
                                                // One staff member can add two entries, both with
                                                // CommissionMoney 0. Take a staff member with
                                                // IsSales 1 and IsCount 1 whose
                                                // AutomaticCommissionType lists both the
                                                // SalesPromoter and ClockPromoter values. That staff
                                                // member adds a Type 0 entry here and a Type 1 entry
                                                // below. With IsPay and IsSales both 0, only the
                                                // Type 1 entry can be added.
                                                if (staff.IsPay == 1 || staff.IsSales == 1)//提成或业绩其中一个开启
                                                {
                                                    if (staff.AutomaticCommissionType.Split(',').Contains(((int)StaffCommissionType.SalesPromoter).ToString()))//业绩已开启
                                                    {
                                                        selfOilsOrderDto.PayDetail.Staffs.Add(new OrderStaffCommissionDto() { StaffId = staff.Id, CommissionMoney = 0, Remark = "自动提成", StaffName = staff.StaffName, Type = 0 });
                                                    }
                                                }
                                                if (staff.IsCount == 1 && staff.AutomaticCommissionType.Split(',').Contains(((int)StaffCommissionType.ClockPromoter).ToString()))
                                                {
                                                    selfOilsOrderDto.PayDetail.Staffs.Add(new OrderStaffCommissionDto() { StaffId = staff.Id, CommissionMoney = 0, Remark = "自动提成", StaffName = staff.StaffName, Type = 1 });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A positive PayMoney becomes an extra payment carrying order.PayType
                            // and the trade number, dated nowTime instead of the pay time. For
                            // example, PayMoney 25.5 appends a payment of 25.5. PayMoney 0 appends
                            // nothing.
                            if (selfOilsOrderDto.PayMoney > 0)
                            {
                                selfOilsOrderDto.PayDetail.Payments.Add(new OrderPaymentDto
                                {
                                    PaymentCode = order.PayType,
                                    PayAmount = selfOilsOrderDto.PayMoney,
                                    PayContent = order.OutTradeNo,
                                    CreateTime = nowTime
                                });
                            }
                            if (selfOilsOrderDto != null && selfOilsOrderDto.PayDetail != null && selfOilsOrderDto.PayDetail.Order != null && !string.IsNullOrWhiteSpace(selfOilsOrderDto.PayDetail.Order.MemID))
                            {
                                memberId = selfOilsOrderDto.PayDetail.Order.MemID;
                            }
                            // A non-empty TopupId sends the whole self-service DTO to
                            // OilsConsumePayByMarketing. Otherwise only PayDetail goes to
                            // SaveOilsConsumeOrder. Both paths use the same member-key loop
                            // whenever a member id is known.
                            if (!string.IsNullOrEmpty(selfOilsOrderDto.TopupId))
                            {
                                if (!string.IsNullOrWhiteSpace(memberId))
                                {
                                    DateTime aquireLockTime1 = DateTime.Now;
                                    bool aquireLock1 = true;
                                    while (aquireLock1)
                                    {
                                        var lockResult1 = LuckCache.CacheInstance.StringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId), memberId);
                                        if (lockResult1)
                                        {
                                            resultToResultJson = new OilsOrderService(_WorkContext).OilsConsumePayByMarketing(selfOilsOrderDto);
                                            LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                        }
                                        else
                                        {
                                            DateTime checkTimeNow1 = DateTime.Now;
                                            var checkTime1 = checkTimeNow1.Subtract(aquireLockTime1);
                                            if (checkTime1.TotalSeconds >= 10)
                                            {
                                                LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                            }
                                        }
                                        aquireLock1 = !lockResult1;
                                    }
                                }
                                else
                                {
                                    resultToResultJson = new OilsOrderService(_WorkContext).OilsConsumePayByMarketing(selfOilsOrderDto);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(memberId))
                            {
                                DateTime aquireLockTime1 = DateTime.Now;
                                bool aquireLock1 = true;
                                while (aquireLock1)
                                {
                                    var lockResult1 = LuckCache.CacheInstance.StringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId), memberId);
                                    if (lockResult1)
                                    {
                                        resultToResultJson = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(selfOilsOrderDto.PayDetail, 1);
                                        LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                    }
                                    else
                                    {
                                        DateTime checkTimeNow1 = DateTime.Now;
                                        var checkTime1 = checkTimeNow1.Subtract(aquireLockTime1);
                                        if (checkTime1.TotalSeconds >= 10)
                                        {
                                            LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                        }
                                    }
                                    aquireLock1 = !lockResult1;
                                }
                            }
                            else
                            {
                                resultToResultJson = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(selfOilsOrderDto.PayDetail, 1);
                            }
                        }
                        break;
                    case (int)OrderTypeEnum.TopUp:
                        if (order.Source == 1)
                        {
                            #region 只买产品
                            // Source 1 top-up: the JSON is already a full TopupBillDto. Its order
                            // time and payments are stamped, and it goes to TopUp unchanged
                            // otherwise.
                            TopupBillDto oldTopupBillDto = JsonConvert.DeserializeObject<TopupBillDto>(order.OrderInfoJson);
                            oldTopupBillDto.Order.CreateTime = order.PayTime;
                            TopUpOrderService oldTopUpOrderService = new TopUpOrderService(_WorkContext);
                            foreach (OrderPaymentDto item in oldTopupBillDto.Payments)
                            {
                                if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                {
                                    item.PayContent = order.OutTradeNo;
                                    item.CreateTime = order.PayTime;
                                    if (item.PaymentCode == "005")
                                    {
                                        item.PaymentCode = order.PayType;
                                    };
                                }
                            }


                            resultToResultJson = oldTopUpOrderService.TopUp(oldTopupBillDto, 1);
                            #endregion
                        }
                        else
                        {
                            #region 买卡+充值
                            // For other sources, a single payment message is expanded into a
                            // complete TopupBillDto.
                            SweepPayMessageDto topupMallPayMessageDto = JsonConvert.DeserializeObject<SweepPayMessageDto>(order.OrderInfoJson);
                            TopUpOrderDto currentTopupOrderDto = new TopUpOrderDto();
                            // InjectFrom copies the message's properties into the order DTO where
                            // name and type match. BillType and CreateTime are then overwritten
                            // with the notification's order type and pay time.
                            currentTopupOrderDto.InjectFrom(topupMallPayMessageDto);
                            currentTopupOrderDto.BillType = order.OrderType;
                            currentTopupOrderDto.CreateTime = order.PayTime;

                            List<OrderPaymentDto> currentOrderPaymentDtos = new List<OrderPaymentDto>();
                            // The bill gets exactly one payment, built from the message's code and
                            // amount, with PayContent set to the trade number.
                            OrderPaymentDto currentOrderPaymentDto = new OrderPaymentDto
                            {
                                PaymentCode = topupMallPayMessageDto.PaymentCode,
                                PayAmount = topupMallPayMessageDto.PayAmount,
                                PayContent = order.OutTradeNo,
                                CreateTime = order.PayTime,
                            };
                            currentOrderPaymentDtos.Add(currentOrderPaymentDto);

                            List<OrderStaffCommissionDto> currentOrderStaffCommissionDtos = new List<OrderStaffCommissionDto>();
                            List<OrderActivityLogDto> currentOrderActivityLogs = new List<OrderActivityLogDto>();
                            // The activity log list holds one entry for the message's ActivityId.
                            // With no ActivityId, the list is replaced by null, not left empty.
                            if (!string.IsNullOrEmpty(topupMallPayMessageDto.ActivityId))
                            {
                                OrderActivityLogDto OrderActivityLog = new OrderActivityLogDto
                                {
                                    ActivityId = topupMallPayMessageDto.ActivityId
                                };
                                currentOrderActivityLogs.Add(OrderActivityLog);
                            }
                            else
                            {
                                currentOrderActivityLogs = null;
                            }

                            //调整Redis中的会员卡指定会员卡门店ID
                            if (new WxRechargeSettingService(_WorkContext).GetModel().IsMemShop == 1)
                            {
                                // When the recharge setting IsMemShop is 1, the top-up is credited
                                // to the member card's shop, and to the card's creator when that
                                // creator is found. _WorkContext is changed before the
                                // TopUpOrderService below is built from it.
                                var currentMemCardService = new MemCardService(_WorkContext);
                                var currentMemCardInfo = currentMemCardService.GetByID(currentTopupOrderDto.MemID);
                                if (currentMemCardInfo == null)
                                {
                                    // A missing member card ends the case with code 300001. The
                                    // break leaves the switch, so the top-up is not made.
                                    resultToResultJson = new ToResultJson(0, "300001");
                                    break;
                                }
                                else
                                {
                                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(currentMemCardInfo.ShopID);
                                    if (shopInfo != null)
                                    {
                                        _WorkContext.ShopID = shopInfo.Id;
                                        _WorkContext.ShopName = shopInfo.ShopName;
                                        var createMasterInfo = new MasterService(_WorkContext).GetByID(currentMemCardInfo.CreateUid);
                                        if (createMasterInfo != null)
                                        {
                                            _WorkContext.RoleID = createMasterInfo.RoleId;
                                            _WorkContext.UID = createMasterInfo.Id;
                                            _WorkContext.UserCode = createMasterInfo.UserAccount;
                                            _WorkContext.UserName = createMasterInfo.UserName;
                                            // This updates the existing User object in place
                                            // instead of replacing it, so _WorkContext.User has to
                                            // be set already. If the creator is not found, the
                                            // shop changes but the operator stays as it was.
                                            _WorkContext.User.UID = createMasterInfo.Id;
                                        }
                                    }
                                }
                            }


                            // Staffs is an empty list. Activitys is null when the message had no
                            // ActivityId.
                            TopupBillDto currentTopupBillDTO = new TopupBillDto
                            {
                                Order = currentTopupOrderDto,
                                Payments = currentOrderPaymentDtos,
                                Staffs = currentOrderStaffCommissionDtos,
                                Activitys = currentOrderActivityLogs
                            };
                            TopUpOrderService topUpOrderService = new TopUpOrderService(_WorkContext);
                            resultToResultJson = topUpOrderService.TopUp(currentTopupBillDTO, 1);

                            #endregion
                        }
                        break;
                    case (int)OrderTypeEnum.RechargeCountCard:
                        // Count-card recharge follows the usual pattern: set the order time, stamp
                        // the payments, then call RechargeCount.
                        RechargeCountBillDto rechargeCountBillDTO = JsonConvert.DeserializeObject<RechargeCountBillDto>(order.OrderInfoJson);
                        rechargeCountBillDTO.Order.CreateTime = order.PayTime;
                        RechargeCountOrderService rechargeCountOrderService = new RechargeCountOrderService(_WorkContext);
                        foreach (OrderPaymentDto item in rechargeCountBillDTO.Payments)
                        {
                            if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                            {
                                item.PayContent = order.OutTradeNo;
                                item.CreateTime = order.PayTime;
                                if (item.PaymentCode == "005")
                                {
                                    item.PaymentCode = order.PayType;
                                };
                            }
                        }
                        resultToResultJson = rechargeCountOrderService.RechargeCount(rechargeCountBillDTO, 1);
                        break;
                    case (int)OrderTypeEnum.ReservationDeposit:
                        DepositMPIndependentPayPublicOrderDto depositMPIndependentPayPublicOrderDTO = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                        // Only reservations whose source is ERP or DigitalMembershipCard are
                        // handled. Any other source, and a payload without Data, leave the initial
                        // failure result.
                        if (depositMPIndependentPayPublicOrderDTO != null && depositMPIndependentPayPublicOrderDTO.Data != null)
                        {
                            PayReservationOrderInputDto PayReservationOrderModel = depositMPIndependentPayPublicOrderDTO.Data;
                            if (PayReservationOrderModel != null)
                            {
                                if (PayReservationOrderModel.Order.Source == (int)ReservationSourceEnum.ERP || PayReservationOrderModel.Order.Source == (int)ReservationSourceEnum.DigitalMembershipCard)
                                {
                                    #region ERP的订金走付款单逻辑
                                    // The deposit is matched to the stored reservation by its Id.
                                    // When no reservation is found, the case ends with code 360015
                                    // and no deposit is recorded.
                                    ReservationOrder erpReservationOrderModel = new AdvanceChargeService(_WorkContext).GetReservationOrderInfo(depositMPIndependentPayPublicOrderDTO.Data.Order.Id);
                                    if (erpReservationOrderModel == null)
                                    {
                                        resultToResultJson = new ToResultJson(0, "360015");
                                        break;
                                    }
                                    // Bill code, member, shop and party size come from the stored
                                    // reservation, not from the message. Only the Id, the payments
                                    // and the member password come from the payload. IsToShop is
                                    // always false here.
                                    ReservationOrderDepositDto erpReservationDepositModel = new ReservationOrderDepositDto();
                                    erpReservationDepositModel.Id = depositMPIndependentPayPublicOrderDTO.Data.Order.Id;
                                    erpReservationDepositModel.BillCode = erpReservationOrderModel.BillCode;
                                    erpReservationDepositModel.MemID = erpReservationOrderModel.MemID;
                                    erpReservationDepositModel.ShopID = erpReservationOrderModel.ShopID;
                                    erpReservationDepositModel.CustomerNum = erpReservationOrderModel.CustomerNum;
                                    erpReservationDepositModel.IsToShop = false;
                                    erpReservationDepositModel.Payments = depositMPIndependentPayPublicOrderDTO.Data.Payments;
                                    erpReservationDepositModel.MemberPwd = depositMPIndependentPayPublicOrderDTO.Data.Order.MemberPwd;//门店传的预约订单预收转移会员密码
                                    // Deposit payments follow the same stamping rule: six codes
                                    // receive the trade number and pay time, and 005 is replaced
                                    // with order.PayType.
                                    foreach (DepositPaymentDto item in erpReservationDepositModel.Payments)
                                    {
                                        if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                        {
                                            item.PayContent = order.OutTradeNo;
                                            item.CreateTime = order.PayTime;
                                            if (item.PaymentCode == "005")
                                            {
                                                item.PaymentCode = order.PayType;
                                            };
                                        }
                                    }
                                    resultToResultJson = new AdvanceChargeService(_WorkContext).HandleReservationOrderDeposit(erpReservationDepositModel);
                                    #endregion




                                }
                            }
                        }
                        break;
                    case (int)OrderTypeEnum.WxMallGroupBuyConsumption:
                        // Group-buy payments come from the mini-program and are rebuilt into an
                        // MPGoodsConsumeBillDto before they are saved.
                        MpGroupConsumeBillDto mallPayMessageMpDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(order.OrderInfoJson);
                        var mallMpinput = new MPGoodsConsumeOrderInputDto();
                        // The order status follows from the delivery choice. LogisticsWay None
                        // gives TobeWriteOff. Any other value gives TobeDelivery.
                        mallMpinput.Status = mallPayMessageMpDto.Order.LogisticsWay == (int)LogisticsWayEnum.None ? (int)ConsumeOrderStatusEnum.TobeWriteOff : (int)ConsumeOrderStatusEnum.TobeDelivery;
                        mallMpinput.LogisticsWay = mallPayMessageMpDto.Order.LogisticsWay;
                        mallMpinput.ConsigneeID = mallPayMessageMpDto.Order.ConsigneeID;
                        mallMpinput.Postage = mallPayMessageMpDto.Order.Postage;
                        mallMpinput.BillCode = mallPayMessageMpDto.Order.BillCode;
                        mallMpinput.TotalMoney = mallPayMessageMpDto.Order.TotalMoney;
                        mallMpinput.DiscountMoney = mallPayMessageMpDto.Order.DiscountMoney;
                        mallMpinput.CouponAmount = mallPayMessageMpDto.Order.CouponAmount;
                        mallMpinput.ActivityAmount = mallPayMessageMpDto.Order.ActivityAmount;
                        mallMpinput.ZeroAmount = mallPayMessageMpDto.Order.ZeroAmount;
                        mallMpinput.SingleAmount = mallPayMessageMpDto.Order.SingleAmount;
                        mallMpinput.DeliveryAddress = mallPayMessageMpDto.Order.DeliveryAddress;
                        mallMpinput.WriteOffStartTime = mallPayMessageMpDto.Order.WriteOffStartTime;
                        mallMpinput.WriteOffEndTime = mallPayMessageMpDto.Order.WriteOffEndTime;
                        mallMpinput.DeliveryStartTime = mallPayMessageMpDto.Order.DeliveryStartTime;
                        mallMpinput.DeliveryEndTime = mallPayMessageMpDto.Order.DeliveryEndTime;
                        mallMpinput.MemID = mallPayMessageMpDto.Order.MemID;
                        // Source does not come from the message. It is always MiniEFilter for this
                        // order type.
                        mallMpinput.Source = (int)OrderInputSourceType.MiniEFilter;//取值错误就取固定值为5
                        mallMpinput.OrderType = mallPayMessageMpDto.Order.OrderType;
                        mallMpinput.OpenID = mallPayMessageMpDto.OpenID;
                        mallMpinput.Remark = mallPayMessageMpDto.Order.Remark;
                        mallMpinput.ShopId = mallPayMessageMpDto.Order.ShopId;
                        MPGoodsConsumeBillDto mpGoodsConsumeBillDto = new MPGoodsConsumeBillDto();
                        mpGoodsConsumeBillDto.Order = mallMpinput;
                        mpGoodsConsumeBillDto.MemberPwd = mallPayMessageMpDto.MemberPwd;
                        mpGoodsConsumeBillDto.Details = mallPayMessageMpDto.Details;
                        mpGoodsConsumeBillDto.ConsigneeInfo = mallPayMessageMpDto.ConsigneeInfo;
                        List<OrderPaymentDto> orderPaymentMpDtos = mallPayMessageMpDto.Payments;
                        // Only 010 payments receive the trade number and pay time. Staff
                        // commissions and activities are then set to empty lists.
                        foreach (var p in orderPaymentMpDtos)
                        {
                            if (p.PaymentCode == "010")
                            {
                                p.PayContent = order.OutTradeNo;
                                p.CreateTime = order.PayTime;
                            }
                        }
                        mpGoodsConsumeBillDto.Payments = orderPaymentMpDtos;
                        mpGoodsConsumeBillDto.Staffs = new List<OrderStaffCommissionDto>();
                        mpGoodsConsumeBillDto.Activities = new List<OrderUseActivityDto>();
                        mpGoodsConsumeBillDto.Conpons = mallPayMessageMpDto.Conpons;
                        OrderLogService olgMpService = new OrderLogService(_WorkContext);
                        resultToResultJson = olgMpService.SaveMPMallConsumeOrder(mpGoodsConsumeBillDto);
                        break;
                    case (int)OrderTypeEnum.WxMallMpConsumption:
                        // Mini-program mall orders reuse the group-buy DTO as it stands. Only the
                        // status is derived from LogisticsWay and the 010 payments are stamped
                        // before SaveMpConsumeOrder.
                        MpGroupConsumeBillDto groupConsumeBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(order.OrderInfoJson);
                        groupConsumeBillDto.Order.Status = groupConsumeBillDto.Order.LogisticsWay == (int)LogisticsWayEnum.None ? (int)ConsumeOrderStatusEnum.TobeWriteOff : (int)ConsumeOrderStatusEnum.TobeDelivery;
                        List<OrderPaymentDto> orderPaymentDtoST = groupConsumeBillDto.Payments;
                        foreach (var p in orderPaymentDtoST)
                        {
                            if (p.PaymentCode == "010")
                            {
                                p.PayContent = order.OutTradeNo;
                                p.CreateTime = order.PayTime;
                            }
                        }
                        groupConsumeBillDto.Payments = orderPaymentDtoST;
                        OrderLogService olgMpSTService = new OrderLogService(_WorkContext);
                        resultToResultJson = olgMpSTService.SaveMpConsumeOrder(groupConsumeBillDto);
                        break;
                    case (int)OrderTypeEnum.WxMallMpQuickPay:
                        MpQuickPayInputDto mpQuickPayInput = JsonConvert.DeserializeObject<MpQuickPayInputDto>(order.OrderInfoJson);
                        var mpQuickPayService = new MpQuickPayService(_WorkContext);
                        // With an ActivityId, the quick payment goes through the marketing path,
                        // using the trade number, the pay time and the shop currently in
                        // _WorkContext.
                        if (!string.IsNullOrEmpty(mpQuickPayInput.ActivityId))
                        {
                            mpQuickPayInput.OutTradeNo = order.OutTradeNo;
                            mpQuickPayInput.CreateTime = order.PayTime;
                            mpQuickPayInput.ShopID = _WorkContext.ShopID;
                            resultToResultJson = mpQuickPayService.MpQuickPayByMarketing(mpQuickPayInput);
                        }
                        else
                        {
                            // Without an activity, a plain quick-consume bill is built. Coupon,
                            // activity, rounding, single and point amounts are all zero, and the
                            // totals come from the input.
                            QuickConsumeBillDto QuickConsumeBillDto = new QuickConsumeBillDto();
                            QuickConsumeBillDto.Order = new ConsumeOrderInputDto();
                            QuickConsumeBillDto.MemberPwd = mpQuickPayInput.MemberPwd;
                            QuickConsumeBillDto.Order.ActivityAmount = 0;
                            QuickConsumeBillDto.Order.CouponAmount = 0;
                            QuickConsumeBillDto.Order.ZeroAmount = 0;
                            QuickConsumeBillDto.Order.SingleAmount = 0;
                            QuickConsumeBillDto.Order.MemID = mpQuickPayInput.MemID;
                            QuickConsumeBillDto.Order.TotalMoney = mpQuickPayInput.OrderTotalMoney;
                            QuickConsumeBillDto.Order.DiscountMoney = mpQuickPayInput.OrderDiscountMoney;
                            QuickConsumeBillDto.Order.TotalPoint = 0;
                            QuickConsumeBillDto.Order.CreateTime = order.PayTime;
                            QuickConsumeBillDto.OpenID = mpQuickPayInput.OpenID;
                            List<OrderPaymentDto> quickPayPayments = new List<OrderPaymentDto>();
                            // For example, PayWeChat 30 and PayMoney 20 give two payments: 010 for
                            // 30, carrying the trade number and pay time, and 002 for 20 with
                            // neither. When both are 0, the payment list stays empty.
                            if (mpQuickPayInput.PayWeChat > 0)
                            {
                                quickPayPayments.Add(new OrderPaymentDto { PaymentCode = "010", PayAmount = mpQuickPayInput.PayWeChat, PayContent = order.OutTradeNo, CreateTime = order.PayTime });
                            }
                            if (mpQuickPayInput.PayMoney > 0)
                            {
                                quickPayPayments.Add(new OrderPaymentDto { PaymentCode = "002", PayAmount = mpQuickPayInput.PayMoney });
                            }
                            QuickConsumeBillDto.Payments = quickPayPayments;
                            QuickConsumeBillDto.Staffs = new List<OrderStaffCommissionDto>();
                            QuickConsumeBillDto.Activities = new List<OrderUseActivityDto>();
                            QuickConsumeBillDto.Conpons = new List<OrderUseConponDto>();
                            resultToResultJson = mpQuickPayService.SaveMpQuickPay(QuickConsumeBillDto);
                        }
                        break;
                    case (int)OrderTypeEnum.PrepaidCardPhoneSelfService:
                        SelfRechargePayInfo currentmqttModel = JsonConvert.DeserializeObject<SelfRechargePayInfo>(order.OrderInfoJson);
                        // SmsService is created without the work context. It is given the bill
                        // code and the trade number to record the online payment.
                        resultToResultJson = new SmsService().OptionSmsOnlinePayLog(currentmqttModel, order.BillCode, order.OutTradeNo);
                        if (resultToResultJson.status == 1)
                        {
                            // On success, data is expected to hold a boxed int shop id. Null gives
                            // shop 0. A value of any other type makes the cast throw, and the
                            // general catch handles it.
                            int shopId = resultToResultJson.data != null ? (int)resultToResultJson.data : 0;
                            // Quanity is parsed with int.Parse, so non-numeric text throws a
                            // FormatException that the general catch reports.
                            int quanity = int.Parse(currentmqttModel.Product.Quanity);
                            new ShopInfoService(_WorkContext).SynchroMessageNumberByShop(shopId, quanity);
                        }
                        break;
                    case (int)OrderTypeEnum.MemberManagement:
                        //处理开卡订单，支付方式在这里才有，只是需要更新会员卡
                        MemCardInputDto currentMemCardInput = JsonConvert.DeserializeObject<MemCardInputDto>(order.OrderInfoJson);
                        // Trade number, pay time and PayType are copied onto the card input so
                        // that the card save records the payment.
                        currentMemCardInput.OutTradeNo = order.OutTradeNo;
                        currentMemCardInput.CreateTime = order.PayTime;
                        currentMemCardInput.PaymentCode = order.PayType;
                        // The card input is converted to a name-to-value dictionary, which the
                        // generic required-field check below reads by FieldValue.
                        System.Collections.Generic.Dictionary<string, string> jsonDic = currentMemCardInput.ConvertToDic();
                        var customService = new CustomFieldsService(_WorkContext);
                        var customList = customService.GetCustomFields(CustomTypeEnum.Member, false, true);
                        // Only fields defined by the system and marked required are checked here.
                        // Custom fields are checked further down.
                        foreach (var item in customList.Where(x => x.IsCustom == (int)CustomFieldSourceEnum.System && x.IsRequired == (int)WhetherEnum.True).ToList())
                        {
                            if (item.FieldValue == "Birthday")
                            {
                                // The three birthday parts are joined as Y-M-D and parsed. For
                                // example, 1990, 2 and 30 gives 1990-2-30, which does not parse,
                                // so the call returns an error. This check applies to new and
                                // existing cards alike.
                                DateTime birthday = new DateTime();
                                if (!DateTime.TryParse($"{currentMemCardInput.BirthdayYear}-{currentMemCardInput.BirthdayMonth}-{currentMemCardInput.BirthdayDay}", out birthday))
                                {
                                    resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName} ，必须填写");
                                    return resultToResultJson;
                                }
                            }
                            else if (item.FieldValue == "RefererCardID")
                            {
                                // Referrer, password and staff are required only for a new card,
                                // which is one whose Id is empty. An existing card passes these
                                // three checks even when the value is blank.
                                if (string.IsNullOrEmpty(currentMemCardInput.Id) && string.IsNullOrEmpty(currentMemCardInput.Referer))
                                {
                                    resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}， 必须填写");
                                    return resultToResultJson;
                                }
                            }
                            else if (item.FieldValue == "PassWord")
                            {
                                if (string.IsNullOrEmpty(currentMemCardInput.Id) && string.IsNullOrEmpty(currentMemCardInput.PassWord))
                                {
                                    resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}， 必须填写");
                                    return resultToResultJson;
                                }
                            }
                            else if (item.FieldValue == "Staff")
                            {
                                if (string.IsNullOrEmpty(currentMemCardInput.Id) && string.IsNullOrEmpty(currentMemCardInput.Staff))
                                {
                                    resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}， 必须填写");
                                    return resultToResultJson;
                                }
                            }
                            else if (string.IsNullOrWhiteSpace(jsonDic[item.FieldValue]))
                            {
                                // Any other required system field is read from jsonDic by its
                                // FieldValue. A FieldValue with no matching key makes the indexer
                                // throw a KeyNotFoundException, which the general catch reports
                                // instead of this message.
                                resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}， 必须填写");
                                return resultToResultJson;
                            }

                        }
                        // A card ID must be 1 to 20 ASCII letters or digits. For example, AB12
                        // passes, while AB-12 and an empty ID fail.
                        Regex r = new Regex(@"^[0-9a-zA-Z]{1,20}$");
                        if (!r.IsMatch(currentMemCardInput.CardID))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"会员卡号必须是字母,数字组成,输入长度1-20位字符");
                            break;
                        }
                        // A card name may be empty. Otherwise it must be 1 to 20 characters drawn
                        // from the listed Unicode ranges, ASCII letters and digits, underscore or
                        // the middle dot.
                        Regex r1 = new Regex(@"^[\u4e00-\u9fff\u2400-\u4dff\uf900-\ufaffa-zA-Z0-9_\·]{1,20}$");
                        if (!string.IsNullOrEmpty(currentMemCardInput.CardName) && !r1.IsMatch(currentMemCardInput.CardName))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"会员名称必须是字母,数字,汉字和字符·组成,输入长度20位以内字符");
                            break;
                        }
                        Regex r2 = new Regex(@"^1[3456789]\d{9}$");
                        // The mobile format check runs only when IsVerifyMobileForRegister is
                        // NotSupported. It then needs 11 digits, starting with 1 followed by 3 to
                        // 9. For example, 13800000000 passes and 12800000000 fails.
                        if ((new SysArgumentService(_WorkContext).GetCacheByCompID(false).IsVerifyMobileForRegister == (int)IsVerifyMobile.NotSupported)
                            && !string.IsNullOrEmpty(currentMemCardInput.Mobile) && !r2.IsMatch(currentMemCardInput.Mobile))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"手机号码不正确");
                            break;
                        }
                        Regex r3 = new Regex(@"^[^\u4e00-\u9fa5]{3,20}$");
                        if (!string.IsNullOrEmpty(currentMemCardInput.PassWord) && !r3.IsMatch(currentMemCardInput.PassWord))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"输入密码长度3-20位字符，不包含中文");
                            break;
                        }
                        // A non-empty identity code must match one of two forms. The first is 15
                        // digits. The second is 18 characters, where the last may be X. Both forms
                        // carry two-digit month and day fields.
                        Regex r4 = new Regex(@"^[1-9]\d{7}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}$|^[1-9]\d{5}[1-9]\d{3}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}([0-9]|X)$");
                        if (!string.IsNullOrEmpty(currentMemCardInput.IdentityCode) && !r4.IsMatch(currentMemCardInput.IdentityCode))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"身份证号格式错误");
                            break;
                        }
                        Regex r5 = new Regex(@"^[a-zA-Z0-9_\u4E00-\u9FA5\-]{0,100}$");
                        if (!string.IsNullOrEmpty(currentMemCardInput.Address) && !r5.IsMatch(currentMemCardInput.Address))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"需要输入0-100个字，包含中文、字母、数字、下划线、-符号");
                            break;
                        }
                        // CardMoney and Money each reject only negative values. Zero passes.
                        if (currentMemCardInput.CardMoney < 0)
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"售卡工本费不能小于0");
                            break;
                        }
                        // A non-empty plate number has 7 or 8 characters: a region character, one
                        // uppercase letter, 4 or 5 uppercase letters or digits, then one final
                        // character from the listed set.
                        Regex r6 = new Regex(@"^\s{0}$|^[京津沪渝冀豫云辽黑湘皖鲁新苏浙赣鄂桂甘晋蒙陕吉闽贵粤青藏川宁琼使领A-Z]{1}[A-Z]{1}([A-Z0-9]{4}|[A-Z0-9]{5})[A-Z0-9挂学警港澳]{1}$");
                        if (!string.IsNullOrEmpty(currentMemCardInput.PlateNumber) && !r6.IsMatch(currentMemCardInput.PlateNumber))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"请输入正确车牌号（如：京XXXXXX）");
                            break;
                        }
                        // A non-empty OutCardID must be at most 20 ASCII letters or digits.
                        Regex r7 = new Regex(@"^[0-9a-zA-Z]{0,20}$");
                        if (!string.IsNullOrEmpty(currentMemCardInput.OutCardID) && !r7.IsMatch(currentMemCardInput.OutCardID))
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"卡面号必须是字母,数字");
                            break;
                        }
                        if (currentMemCardInput.Money < 0)
                        {
                            resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"账户余额不能小于0");
                            break;
                        }
                        // The custom-sourced field definitions are checked against the values
                        // supplied in CustomFields.
                        var customList1 = customList.Where(x => x.IsCustom == (int)CustomFieldSourceEnum.Custom).ToList();
                        var customNumbers = currentMemCardInput.CustomFields;
                        // When the input has no CustomFields at all, every custom field check is
                        // skipped, including the required ones.
                        if (customNumbers != null)
                        {
                            foreach (var item in customList1)
                            {
                                // SingleOrDefault throws when two supplied values share one
                                // CustomID. The general catch then reports the exception message.
                                var customNumber = customNumbers.SingleOrDefault(p => p.CustomID == item.Id);
                                if (customNumber == null)
                                {
                                    // A required custom field with no value fails only for an
                                    // existing card (Id non-blank) and only when its FieldName is
                                    // not PassWord. In every other case the missing field is
                                    // skipped.
                                    if (item.IsRequired == 1 && !string.IsNullOrWhiteSpace(currentMemCardInput.Id) && item.FieldName != "PassWord")
                                    {
                                        resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}，必须填写");
                                        return resultToResultJson;
                                    };
                                    continue;
                                }
                                var modelValue = customNumber.ModelValue;
                                if (item.IsRequired == 1)
                                {
                                    // Each required value is checked by field type. A Number value
                                    // of 12.5 passes and abc fails. A date must parse with
                                    // DateTime.TryParse. Text and DropDown values must not be
                                    // blank.
                                    switch ((CustomFieldTypeEnum)item.FieldType)
                                    {
                                        case CustomFieldTypeEnum.Text:
                                            if (string.IsNullOrWhiteSpace(modelValue))
                                            {
                                                resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}，必须填写");
                                                return resultToResultJson;
                                            }
                                            break;
                                        case CustomFieldTypeEnum.Number:
                                            decimal tempNumber = 0;
                                            if (!decimal.TryParse(modelValue, out tempNumber))
                                            {
                                                resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}，必须是一个数字");
                                                return resultToResultJson;
                                            }
                                            break;
                                        case CustomFieldTypeEnum.Data:
                                            DateTime dateTime = DateTime.Now;
                                            if (!DateTime.TryParse(modelValue, out dateTime))
                                            {
                                                resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}，必须是一个日期");
                                                return resultToResultJson;
                                            }
                                            break;
                                        case CustomFieldTypeEnum.DropDown:
                                            if (string.IsNullOrWhiteSpace(modelValue))
                                            {
                                                resultToResultJson = new ToResultJson(RespondType.Error, RespondCode.InsufficientField, $"{item.FieldName}，必须选择一项");
                                                return resultToResultJson;
                                            }
                                            break;
                                    }
                                }
                                // Each supplied value receives the Type from its field definition.
                                // This runs for optional fields as well as required ones.
                                customNumbers.Single(p => p.CustomID == item.Id).CustomType = item.Type;
                            }
                        }

                        resultToResultJson = new MemCardService(_WorkContext).SaveMemberManagement(currentMemCardInput);
                        break;
                    case (int)OrderTypeEnum.MPIndependentPayPublicOrder://微信小程序独立支付的单
                        // memberId is cleared again, so this case decides on the member key using
                        // only its own bill.
                        memberId = string.Empty;
                        MPIndependentPayPublicOrderDto MPOldTopupBillDto = JsonConvert.DeserializeObject<MPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                        MPOldTopupBillDto.PayDetail.Order.CreateTime = order.PayTime;
                        // 边界：没签到门店缺少关键属性进行业务操作
                        if (!string.IsNullOrWhiteSpace(MPOldTopupBillDto.PayDetail.Masterid))
                        {
                            // This case looks up the operator with GetContailDeleteByID, whereas
                            // the self-service oil case uses GetByID. The context switch and staff
                            // commissions that follow are the same as in that case.
                            var masterInfo = new MasterService(_WorkContext).GetContailDeleteByID(MPOldTopupBillDto.PayDetail.Masterid);
                            if (masterInfo != null)
                            {
                                ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(masterInfo.ShopID);
                                if (shopInfo != null)
                                {
                                    _WorkContext.MShopID = new ShopInfoService(_WorkContext).GetCacheMShopByCompID().Id;
                                    _WorkContext.ShopID = shopInfo.Id;
                                    _WorkContext.ShopName = shopInfo.ShopName;
                                    _WorkContext.RoleID = masterInfo.RoleId;
                                    _WorkContext.UserName = masterInfo.UserName;
                                    _WorkContext.UID = masterInfo.Id;
                                    _WorkContext.UserCode = masterInfo.UserAccount;
                                    var user = new OnlineUser
                                    {
                                        UID = masterInfo.Id,
                                        CompID = _WorkContext.CompID,
                                        GuidSession = Guid.NewGuid().ToString("N"),
                                        CreateTime = DateTime.Now,
                                    };
                                    _WorkContext.User = user;
                                }
                                if (!string.IsNullOrEmpty(MPOldTopupBillDto.TopupId) && _WorkContext.SoftModuleJson.Contains("staff.automaticcommission"))
                                {
                                    var StaffList = new StaffInfoService(_WorkContext).GetAllList(false).Where(p => p.AscriptionUserID == masterInfo.Id);
                                    MPOldTopupBillDto.PayDetail.Staffs = new List<OrderStaffCommissionDto>();//业绩
                                    foreach (var staff in StaffList)
                                    {
                                        if (staff != null && !string.IsNullOrWhiteSpace(staff.AutomaticCommissionType))
                                        {
                                            if (staff.IsPay == 1 || staff.IsSales == 1)//提成或业绩其中一个开启
                                            {
                                                if (staff.AutomaticCommissionType.Split(',').Contains(((int)StaffCommissionType.SalesPromoter).ToString()))//业绩已开启
                                                {
                                                    MPOldTopupBillDto.PayDetail.Staffs.Add(new OrderStaffCommissionDto() { StaffId = staff.Id, CommissionMoney = 0, Remark = "自动提成", StaffName = staff.StaffName, Type = 0 });
                                                }
                                            }
                                            if (staff.IsCount == 1 && staff.AutomaticCommissionType.Split(',').Contains(((int)StaffCommissionType.ClockPromoter).ToString()))
                                            {
                                                MPOldTopupBillDto.PayDetail.Staffs.Add(new OrderStaffCommissionDto() { StaffId = staff.Id, CommissionMoney = 0, Remark = "自动提成", StaffName = staff.StaffName, Type = 1 });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The appended payment is dated with the pay time here, whereas the
                        // self-service oil case uses nowTime.
                        if (MPOldTopupBillDto.PayMoney > 0)
                        {
                            MPOldTopupBillDto.PayDetail.Payments.Add(new OrderPaymentDto
                            {
                                PaymentCode = order.PayType,
                                PayAmount = MPOldTopupBillDto.PayMoney,
                                PayContent = order.OutTradeNo,
                                CreateTime = order.PayTime
                            });
                        }
                        if (MPOldTopupBillDto != null && MPOldTopupBillDto.PayDetail != null && MPOldTopupBillDto.PayDetail.Order != null && !string.IsNullOrWhiteSpace(MPOldTopupBillDto.PayDetail.Order.MemID))
                        {
                            memberId = MPOldTopupBillDto.PayDetail.Order.MemID;
                        }
                        // A non-empty TopupId sends the whole DTO to MPIndependentPayByMarketing.
                        // Otherwise PayDetail goes to MPIndependentPayOrder. Either path takes the
                        // per-member key first when a member id is known.
                        if (!string.IsNullOrEmpty(MPOldTopupBillDto.TopupId))
                        {
                            if (!string.IsNullOrWhiteSpace(memberId))
                            {
                                DateTime aquireLockTime1 = DateTime.Now;
                                bool aquireLock1 = true;
                                while (aquireLock1)
                                {
                                    var lockResult1 = LuckCache.CacheInstance.StringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId), memberId);
                                    if (lockResult1)
                                    {
                                        resultToResultJson = new OrderLogService(_WorkContext).MPIndependentPayByMarketing(MPOldTopupBillDto);
                                        LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                    }
                                    else
                                    {
                                        DateTime checkTimeNow1 = DateTime.Now;
                                        var checkTime1 = checkTimeNow1.Subtract(aquireLockTime1);
                                        if (checkTime1.TotalSeconds >= 10)
                                        {
                                            LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                        }
                                    }
                                    aquireLock1 = !lockResult1;
                                }
                            }
                            else
                            {
                                resultToResultJson = new OrderLogService(_WorkContext).MPIndependentPayByMarketing(MPOldTopupBillDto);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(memberId))
                        {
                            DateTime aquireLockTime = DateTime.Now;
                            bool aquireLock = true;
                            while (aquireLock)
                            {
                                var lockResult = LuckCache.CacheInstance.StringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId), memberId);
                                if (lockResult)
                                {
                                    resultToResultJson = new OrderLogService(_WorkContext).MPIndependentPayOrder(MPOldTopupBillDto.PayDetail, 1);
                                    LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                }
                                else
                                {
                                    DateTime checkTimeNow = DateTime.Now;
                                    var checkTime = checkTimeNow.Subtract(aquireLockTime);
                                    if (checkTime.TotalSeconds >= 10)
                                    {
                                        LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, memberId));
                                    }
                                }
                                aquireLock = !lockResult;
                            }
                        }
                        else
                        {
                            resultToResultJson = new OrderLogService(_WorkContext).MPIndependentPayOrder(MPOldTopupBillDto.PayDetail, 1);
                        }
                        break;
                    case (int)OrderTypeEnum.Restaurant:
                        if (order.Source == (int)OrderInputSourceType.Restaurant)
                        {
                            MPRestaurantConsumeBillDto restaurantConsumeBillDto = JsonConvert.DeserializeObject<MPRestaurantConsumeBillDto>(order.OrderInfoJson);
                            // Restaurant-sourced bills are stored as already paid. Only their 010
                            // payments receive the trade number and pay time.
                            restaurantConsumeBillDto.Order.Status = (int)ConsumeOrderStatusEnum.OrderPayAlreadyPaid;
                            foreach (OrderPaymentDto item in restaurantConsumeBillDto.Payments)
                            {
                                if (item.PaymentCode == "010")
                                {
                                    item.PayContent = order.OutTradeNo;
                                    item.CreateTime = order.PayTime;
                                }
                            }
                            // When the bill belongs to another shop, _WorkContext moves to that
                            // shop and to the operator returned by GetSupperMaster. Nothing
                            // changes if the shop is not found.
                            if (restaurantConsumeBillDto.ShopID != _WorkContext.ShopID)
                            {
                                ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(restaurantConsumeBillDto.ShopID);
                                if (shopInfo != null)
                                {
                                    _WorkContext.ShopID = shopInfo.Id;
                                    _WorkContext.ShopName = shopInfo.ShopName;
                                    var master = new MasterService(_WorkContext).GetSupperMaster();//EAS要求固定用最高权限的管理员
                                    _WorkContext.RoleID = master.RoleId;
                                    _WorkContext.UserName = master.UserName;
                                    _WorkContext.UID = master.Id;
                                    _WorkContext.UserCode = master.UserAccount;
                                    var user = new OnlineUser
                                    {
                                        UID = master.Id,
                                        CompID = _WorkContext.CompID,
                                        GuidSession = Guid.NewGuid().ToString("N"),
                                        CreateTime = DateTime.Now,
                                    };
                                    _WorkContext.User = user;
                                }
                            }
                            // The cached desk entry is removed whether the save succeeds or
                            // throws. A failure is logged and then rethrown, so the outer catch
                            // logs it again and writes its message into the result.
                            try
                            {
                                restaurantConsumeBillDto.Order.CreateTime = order.PayTime;
                                resultToResultJson = new MPRestaurantService(_WorkContext).SaveRestaurantAccountOrderLog(restaurantConsumeBillDto);
                                if (!string.IsNullOrWhiteSpace(restaurantConsumeBillDto.Order.DeskNo))
                                {
                                    LuckCache.CacheInstance.StringDelete(string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, restaurantConsumeBillDto.Order.DeskNo));
                                }
                            }
                            catch (Exception ex)
                            {
                                if (!string.IsNullOrWhiteSpace(restaurantConsumeBillDto.Order.DeskNo))
                                {
                                    LuckCache.CacheInstance.StringDelete(string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, restaurantConsumeBillDto.Order.DeskNo));
                                }
                                LoggerHelper.Error("补单失败" + ex.Message + ex.InnerException?.ToString(), ex);
                                throw ex;
                            }
                        }
                        else
                        {
                            RestaurantGoodsConsumeBillDto restaurantGoodsConsumeBillDto = JsonConvert.DeserializeObject<RestaurantGoodsConsumeBillDto>(order.OrderInfoJson);
                            // The branch depends on whether a RoomID is present. With a RoomID,
                            // the bill is saved as a restaurant goods consumption and the room's
                            // cached entry is removed afterwards.
                            if (!string.IsNullOrEmpty(restaurantGoodsConsumeBillDto.Order.RoomID))
                            {
                                #region 已授权版PayOrLoss
                                foreach (OrderPaymentDto item in restaurantGoodsConsumeBillDto.Payments)
                                {
                                    // This code list has no 200 or 300, so payments with those
                                    // codes keep the PayContent and CreateTime from the JSON.
                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021")
                                    {
                                        item.PayContent = order.OutTradeNo;
                                        item.CreateTime = order.PayTime;
                                        if (item.PaymentCode == "005")
                                        {
                                            item.PaymentCode = order.PayType;
                                        };
                                    }
                                }
                                restaurantGoodsConsumeBillDto.Order.CreateTime = order.PayTime;
                                resultToResultJson = new OrderLogService(_WorkContext).SaveRestaurantGoodsConsume(restaurantGoodsConsumeBillDto, ref cardList, 1);

                                // Card cache keys here are built from order.CompCode, not from
                                // _WorkContext.CompCode as in the goods consumption case.
                                if (cardList != null)
                                {
                                    if (cardList.Any())
                                    {
                                        foreach (var card in cardList)
                                        {
                                            LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", order.CompCode, card));
                                        }
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(restaurantGoodsConsumeBillDto.Order.RoomID))
                                {
                                    // The room key is removed only after the save returns. If the
                                    // save throws, the key stays until another path removes it.
                                    LuckCache.CacheInstance.StringDelete(string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, restaurantGoodsConsumeBillDto.Order.RoomID));
                                }
                                #endregion
                            }
                            else
                            {
                                #region 未授权版
                                // Without a RoomID, the bill is copied into a plain
                                // GoodsConsumeBillDto. The Payments list is assigned by reference,
                                // so the stamping below also changes
                                // restaurantGoodsConsumeBillDto.Payments.
                                GoodsConsumeBillDto goodsConsumeBillDTO1 = new GoodsConsumeBillDto();
                                goodsConsumeBillDTO1.Payments = restaurantGoodsConsumeBillDto.Payments;
                                goodsConsumeBillDTO1.Staffs = restaurantGoodsConsumeBillDto.Staffs;
                                goodsConsumeBillDTO1.Activities = restaurantGoodsConsumeBillDto.Activities;
                                goodsConsumeBillDTO1.Conpons = restaurantGoodsConsumeBillDto.Conpons;
                                goodsConsumeBillDTO1.Order = restaurantGoodsConsumeBillDto.Order;
                                goodsConsumeBillDTO1.Details = restaurantGoodsConsumeBillDto.Details;
                                goodsConsumeBillDTO1.DaughterID = restaurantGoodsConsumeBillDto.DaughterID;
                                goodsConsumeBillDTO1.MemberPwd = restaurantGoodsConsumeBillDto.MemberPwd;
                                goodsConsumeBillDTO1.APIVersionNumber = restaurantGoodsConsumeBillDto.APIVersionNumber;
                                goodsConsumeBillDTO1.IotReceiptSend = restaurantGoodsConsumeBillDto.IotReceiptSend;
                                goodsConsumeBillDTO1.IotDeviceID = restaurantGoodsConsumeBillDto.IotDeviceID;
                                goodsConsumeBillDTO1.IotFtoken = restaurantGoodsConsumeBillDto.IotFtoken;
                                goodsConsumeBillDTO1.IotAlipayUID = restaurantGoodsConsumeBillDto.IotAlipayUID;
                                goodsConsumeBillDTO1.RegressionDepositList = restaurantGoodsConsumeBillDto.RegressionDepositList;
                                foreach (OrderPaymentDto item in goodsConsumeBillDTO1.Payments)
                                {
                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021")
                                    {
                                        item.PayContent = order.OutTradeNo;
                                        item.CreateTime = order.PayTime;
                                        if (item.PaymentCode == "005")
                                        {
                                            item.PaymentCode = order.PayType;
                                        };
                                    }
                                }
                                goodsConsumeBillDTO1.Order.CreateTime = order.PayTime;
                                resultToResultJson = new OrderLogService(_WorkContext).SaveGoodsConsumeOrder(goodsConsumeBillDTO1, ref cardList, 1);
                                if (cardList != null)
                                {
                                    if (cardList.Any())
                                    {
                                        foreach (var card in cardList)
                                        {
                                            LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", order.CompCode, card));
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                        break;
                    //电子券的支持
                    case (int)OrderTypeEnum.ExchangeGiftCardWriteOff:
                        ExchangeGiftCardWriteOffInputDto exchangeGiftCardWriteOffInputDto = JsonConvert.DeserializeObject<ExchangeGiftCardWriteOffInputDto>(order.OrderInfoJson);
                        // Gift-card write-offs and member upgrades always record the payment code
                        // 010, whatever order.PayType says.
                        exchangeGiftCardWriteOffInputDto.PaymentCode = "010";
                        exchangeGiftCardWriteOffInputDto.OutTradeNo = order.OutTradeNo;
                        exchangeGiftCardWriteOffInputDto.CreateTime = order.PayTime;
                        resultToResultJson = new MarketingGiftcardService(_WorkContext).ExchangeGiftCardWriteOff(exchangeGiftCardWriteOffInputDto);
                        break;
                    case (int)OrderTypeEnum.CouponWehchat:
                        CouponWechatDto couponWechatDto = JsonConvert.DeserializeObject<CouponWechatDto>(order.OrderInfoJson);
                        // A coupon purchase gets only the trade number. The pay time is not copied
                        // onto the DTO.
                        couponWechatDto.OutTradeNo = order.OutTradeNo;
                        resultToResultJson = new ConponService(_WorkContext).WxReceiveCompVolumePay(couponWechatDto);
                        break;
                    case (int)OrderTypeEnum.WxMemLevelUP:
                    case (int)OrderTypeEnum.WxMemTimeExtended:
                        // Level upgrades and time extensions use the same DTO and the same
                        // handler.
                        WxMemLevelUpPayDto wxMemLevelUpPayDto = JsonConvert.DeserializeObject<WxMemLevelUpPayDto>(order.OrderInfoJson);
                        wxMemLevelUpPayDto.PaymentCode = "010";
                        wxMemLevelUpPayDto.OutTradeNo = order.OutTradeNo;
                        wxMemLevelUpPayDto.CreateTime = order.PayTime;
                        resultToResultJson = new MemberLevelService(_WorkContext).SaveWxMemLevelUp(wxMemLevelUpPayDto);
                        break;
                    case (int)OrderTypeEnum.PaymentDeposit:
                        PaymentDepositDto paymentDepositDto = JsonConvert.DeserializeObject<PaymentDepositDto>(order.OrderInfoJson);

                        // The deposit payments are turned into a list of advance-charge entries
                        // that share the hanging order, shop and member from the order.
                        AddAdvanceChargeListDto addAdvanceChargeList = new AddAdvanceChargeListDto();
                        List<AddAdvanceChargeDto> addAdvanceChargeListTemp = new List<AddAdvanceChargeDto>();

                        foreach (var item in paymentDepositDto.Payments)
                        {
                            if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                            {
                                item.PayContent = order.OutTradeNo;
                                item.CreateTime = order.PayTime;
                                if (item.PaymentCode == "005")
                                {
                                    item.PaymentCode = order.PayType;
                                };
                            }

                            // Each payment gets its own item object, so every list entry keeps
                            // its own payment's values; for two payments of 30 and 20, the entries
                            // read 30 and 20.
                            AddAdvanceChargeDto addAdvanceChargeItem = new AddAdvanceChargeDto();
                            addAdvanceChargeItem.HangingOrderID = paymentDepositDto.Order.HangingOrderID;
                            addAdvanceChargeItem.ShopID = paymentDepositDto.Order.ShopID;
                            addAdvanceChargeItem.MemberID = paymentDepositDto.Order.MemID;
                            addAdvanceChargeItem.PaymentAmount = item.PayAmount;
                            // The code is read after the 005 rewrite. With PayType 021, a 005
                            // payment of 40 becomes an entry of 021 for 40.
                            addAdvanceChargeItem.PaymentCode = item.PaymentCode;
                            // Every entry carries the trade number, including payments whose code
                            // was not in the stamping list.
                            addAdvanceChargeItem.PayContent = order.OutTradeNo;
                            addAdvanceChargeListTemp.Add(addAdvanceChargeItem);
                        }
                        addAdvanceChargeList.AddAdvanceChargeList = addAdvanceChargeListTemp;
                        resultToResultJson = new AdvanceChargeService(_WorkContext).HandleHangingOrderDeposit(addAdvanceChargeList);
                        break;
                    //预留单的支付
                    case (int)OrderTypeEnum.MPIndependentReservationDeposit://微信小程序预留单定金支付
                        // An empty-string ServiceMode in the raw JSON is rewritten to the number 0
                        // before deserialization. The replace matches only that exact text with no
                        // spaces, so "ServiceMode": "" is left unchanged.
                        order.OrderInfoJson = order.OrderInfoJson.Replace("\"ServiceMode\":\"\"", "\"ServiceMode\":0");
                        DepositMPIndependentPayPublicOrderDto odepositMPIndependentPayPublicOrderDTO = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                        if (odepositMPIndependentPayPublicOrderDTO != null && odepositMPIndependentPayPublicOrderDTO.Data != null)
                        {
                            PayReservationOrderInputDto PayReservationOrderModel = odepositMPIndependentPayPublicOrderDTO.Data;
                            if (PayReservationOrderModel != null)
                            {
                                // ERP and DigitalMembershipCard reservations take the deposit
                                // path, which is identical to the ReservationDeposit case. Every
                                // other source books the reservation itself.
                                if (PayReservationOrderModel.Order.Source == (int)ReservationSourceEnum.ERP || PayReservationOrderModel.Order.Source == (int)ReservationSourceEnum.DigitalMembershipCard)
                                {
                                    #region ERP的订金走付款单逻辑
                                    ReservationOrder erpReservationOrderModel = new AdvanceChargeService(_WorkContext).GetReservationOrderInfo(odepositMPIndependentPayPublicOrderDTO.Data.Order.Id);
                                    if (erpReservationOrderModel == null)
                                    {
                                        resultToResultJson = new ToResultJson(0, "360015");
                                        break;
                                    }
                                    ReservationOrderDepositDto erpReservationDepositModel = new ReservationOrderDepositDto();
                                    erpReservationDepositModel.Id = odepositMPIndependentPayPublicOrderDTO.Data.Order.Id;
                                    erpReservationDepositModel.BillCode = erpReservationOrderModel.BillCode;
                                    erpReservationDepositModel.MemID = erpReservationOrderModel.MemID;
                                    erpReservationDepositModel.ShopID = erpReservationOrderModel.ShopID;
                                    erpReservationDepositModel.CustomerNum = erpReservationOrderModel.CustomerNum;
                                    erpReservationDepositModel.IsToShop = false;
                                    erpReservationDepositModel.Payments = odepositMPIndependentPayPublicOrderDTO.Data.Payments;
                                    erpReservationDepositModel.MemberPwd = odepositMPIndependentPayPublicOrderDTO.Data.Order.MemberPwd;//门店传的预约订单预收转移会员密码
                                    foreach (DepositPaymentDto item in erpReservationDepositModel.Payments)
                                    {
                                        if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                        {
                                            item.PayContent = order.OutTradeNo;
                                            item.CreateTime = order.PayTime;
                                            if (item.PaymentCode == "005")
                                            {
                                                item.PaymentCode = order.PayType;
                                            };
                                        }
                                    }
                                    resultToResultJson = new AdvanceChargeService(_WorkContext).HandleReservationOrderDeposit(erpReservationDepositModel);
                                    #endregion

                                }
                                else
                                {
                                    DateTime aquireLockTime = DateTime.Now;
                                    bool aquireLock = true;
                                    while (aquireLock)
                                    {
                                        // Slot key loop. The key
                                        // ReservationOrder:{CompCode}:{ProjectID}_{TecID}_{ResDate}
                                        // holds the TimeSlot. A true return from StringSetNE is
                                        // treated as holding the slot. A caller that fails deletes
                                        // the key once 10 seconds have passed since its first
                                        // attempt, then tries again.
                                        var lockResult = LuckCache.CacheInstance.StringSetNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, PayReservationOrderModel.Order.ProjectID, PayReservationOrderModel.Order.TecID, PayReservationOrderModel.Order.ResDate), PayReservationOrderModel.Order.TimeSlot);
                                        if (lockResult)
                                        {
                                            ReservationOrderService orderService = new ReservationOrderService(_WorkContext);
                                            //设置付款方式
                                            if (PayReservationOrderModel.Payments.Count > 0)
                                            {
                                                // Payments are stamped only while the slot key is
                                                // held. Reading Count assumes Payments is not null.
                                                foreach (DepositPaymentDto item in PayReservationOrderModel.Payments)
                                                {
                                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                                    {
                                                        item.PayContent = order.OutTradeNo;
                                                        item.CreateTime = order.PayTime;
                                                        if (item.PaymentCode == "005")
                                                        {
                                                            item.PaymentCode = order.PayType;
                                                        };
                                                    }
                                                }
                                            }

                                            // A reservation with no Id is new. It falls back to
                                            // the guest member when no MemID is given, starts with
                                            // Status 0, and is added with its payments. An
                                            // existing reservation is edited, and only its Order
                                            // part is passed.
                                            if (string.IsNullOrWhiteSpace(PayReservationOrderModel.Order.Id))
                                            {
                                                // 首次预约未选会员，讲预约关联游客会员
                                                if (string.IsNullOrWhiteSpace(PayReservationOrderModel.Order.MemID))
                                                {
                                                    var guest = new MemCardService(_WorkContext).GetGuest();
                                                    PayReservationOrderModel.Order.MemID = guest.Id;
                                                }
                                                PayReservationOrderModel.Order.Status = 0;
                                                resultToResultJson = orderService.AddReservationOrderInfo(PayReservationOrderModel);
                                            }
                                            else
                                            {
                                                resultToResultJson = orderService.EditReservationOrderInfo(PayReservationOrderModel.Order);
                                            }
                                            // The key is deleted after the add or edit returns. If
                                            // either call throws, the key stays and the outer
                                            // catch does not remove it.
                                            LuckCache.CacheInstance.StringDeleteNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, PayReservationOrderModel.Order.ProjectID, PayReservationOrderModel.Order.TecID, PayReservationOrderModel.Order.ResDate));
                                        }
                                        else
                                        {
                                            DateTime checkTimeNow = DateTime.Now;
                                            var checkTime = checkTimeNow.Subtract(aquireLockTime);
                                            if (checkTime.TotalSeconds >= 10)
                                            {
                                                LuckCache.CacheInstance.StringDeleteNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, PayReservationOrderModel.Order.ProjectID, PayReservationOrderModel.Order.TecID, PayReservationOrderModel.Order.ResDate));
                                            }
                                        }
                                        aquireLock = !lockResult;
                                    }


                                }

                            }
                        }
                        break;
                    //自助激活微信回调通知业务处理_验证会员邮寄信息后处理
                    case (int)OrderTypeEnum.ActivateCardSelfService:
                        VerificationAccountPayDto hangToVerificationAccountPayDto = JsonConvert.DeserializeObject<VerificationAccountPayDto>(order.OrderInfoJson);
                        if (hangToVerificationAccountPayDto != null)
                        {
                            // A card missing for this company makes memCard null, so the next line
                            // throws and the general catch reports the error.
                            var memCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == hangToVerificationAccountPayDto.MemID);
                            memCard.State = (int)BillStateEnum.Open;
                            if (hangToVerificationAccountPayDto.TimeCardQty > 0)
                            {
                                // PassDate counts the activation day itself. For example,
                                // TimeCardQty 30 sets the date 29 days from today. A quantity of 0
                                // leaves PassDate unchanged.
                                memCard.PassDate = DateTime.Now.AddDays(hangToVerificationAccountPayDto.TimeCardQty - 1).ToShortValue();
                            }
                            var account = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == hangToVerificationAccountPayDto.MemID);
                            SellingCardOrder order1 = new SellingCardOrder();
                            var id = IdWorker.Current.nextId();
                            // The bill code is derived from the new snowflake-style id and is
                            // returned in extend on success.
                            var code2 = SingleNumGenerator.AutoGenerateBillCode(id);
                            order1.Id = id;
                            order1.BillCode = code2;
                            order1.MemID = hangToVerificationAccountPayDto.MemID;
                            order1.CardMoney = order.Amount;
                            order1.Source = order.Source;
                            order1.ShopID = memCard.ShopID;
                            order1.CompID = _WorkContext.CompID;
                            order1.CreateUid = _WorkContext.UID;
                            // A PayTime of 0 falls back to nowTime, the time this call started.
                            order1.CreateTime = order.PayTime != 0 ? order.PayTime : nowTime;
                            order1.OrderType = (int)OrderTypeEnum.ActivateCardSelfService;
                            // The balance and points are recorded before the activity gifts and
                            // MemberUpgrade below change the account, so the order keeps the
                            // values from before activation.
                            order1.CurrentMoney = account.Money;
                            order1.CurrentPoint = account.Point;
                            _SellingCardOrderRepository.Create(order1);
                            // A payment row is written only for a positive card fee. The row takes
                            // its amount from order.Amount, the same value as CardMoney.
                            if (order1.CardMoney > 0)
                            {
                                OrderPayment orderPaymentt = new OrderPayment
                                {
                                    Id = IdWorker.Current.nextId(),
                                    OrderType = (int)OrderTypeEnum.ActivateCardSelfService,
                                    OrderStatus = (int)OrderStatusEnum.Normal,
                                    OrderID = order1.Id,
                                    ShopID = memCard.ShopID,
                                    PaymentCode = order.PayType,
                                    PayAmount = order.Amount,
                                    PayContent = order.OutTradeNo,
                                    MemID = hangToVerificationAccountPayDto.MemID
                                };
                                // Create(_WorkContext.User) fills the audit fields first.
                                // CreateTime and OrderTime are then overwritten with the order's
                                // time, so the payment row carries the same time as the
                                // selling-card order.
                                orderPaymentt.Create(_WorkContext.User);
                                orderPaymentt.CreateTime = order1.CreateTime;
                                orderPaymentt.OrderTime = order1.CreateTime;
                                _OrderPaymentRepository.Create(orderPaymentt);
                            }
                            //判断是不是通过推荐进来的
                            var currentmMemCardService = new MemCardService(_WorkContext);
                            // A Referer other than the string 0 is looked up. If the referrer's
                            // card exists and matching consumption-gift activities are found, one
                            // reward log is written per activity.
                            if (memCard.Referer != "0")
                            {
                                var refMemCard = currentmMemCardService.GetByID(memCard.Referer);
                                if (refMemCard != null)
                                {
                                    var nowtime = DateTime.Now;
                                    bool IsExist = false;
                                    var ReferrerActivitys = currentmMemCardService.IsNewGift(refMemCard, memCard, nowtime, (int)ActivityTypeEnum.ConsumptionGift, out IsExist);
                                    if (IsExist && ReferrerActivitys != null && ReferrerActivitys.Any())//是否满足条件满足条件
                                    {
                                        foreach (var item in ReferrerActivitys)
                                        {
                                            // Each reward is logged as not yet received, with zero
                                            // money, points and coupons, and with the activity
                                            // rule serialized in full. The actual giving happens
                                            // elsewhere.
                                            ActivityRewardLog arlL = new ActivityRewardLog();
                                            arlL.Id = IdWorker.Current.nextId();
                                            arlL.RegMemID = memCard.Id;
                                            arlL.RefMemID = refMemCard.Id;
                                            arlL.ActID = item.Id;
                                            arlL.ActType = item.ActType;
                                            arlL.RewardState = (int)ReceiveGiftStateEnum.NotReceive;
                                            arlL.SendTime = 0;
                                            arlL.GiveMoney = 0;
                                            arlL.GivePoint = 0;
                                            arlL.GiveConpon = "";
                                            arlL.GiveConponFail = "";
                                            arlL.ActivityRule = JsonConvert.SerializeObject(item);
                                            arlL.ShopID = memCard.ShopID;
                                            arlL.CompID = _WorkContext.CompID;
                                            arlL.CreateUid = _WorkContext.UID;
                                            arlL.CreateTime = nowtime.ToLongValue();
                                            _ActivityRewardLogRepository.Create(arlL);
                                        }
                                    }
                                }
                            }
                            Dictionary<string, string> couponDic = new Dictionary<string, string>();
                            List<object> orderActivitys = new List<object>();
                            List<object> orderConpons = new List<object>();
                            DateTime nowActtime = DateTime.Now;
                            bool IsExisted = false;
                            // Card-opening gifts are applied straight to memCard and account
                            // through UseActivity, which fills couponDic, orderActivitys and
                            // orderConpons by ref.
                            var CardActivitys = currentmMemCardService.IsNewGift(memCard, null, nowActtime, (int)ActivityTypeEnum.CardingGift, out IsExisted);
                            if (IsExisted && CardActivitys != null && CardActivitys.Any())//是否满足条件
                            {
                                foreach (var item in CardActivitys)
                                {
                                    currentmMemCardService.UseActivity(item, memCard, account, nowActtime, ref couponDic, ref orderActivitys, ref orderConpons);
                                }
                            }
                            // The upgrade runs after the gifts, so it sees the changed account.
                            // Card and account are updated only after both steps.
                            new BusinessService(_WorkContext).MemberUpgrade(memCard, account, string.Empty, string.Empty, true);
                            _MemCardRepository.Update(memCard);
                            _MemberAccountRepository.Update(account);


                            var sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                            // The SMS is sent only when template HYGSSDTZ is enabled, the card's
                            // mobile number passes IsMobile and system SMS is switched on. It is
                            // built from the card's details and the shop name.
                            if ((new SMSMsgTemplateService(_WorkContext)).GetTemplateMsg("HYGSSDTZ").IsAble == (int)IsAble.Open && memCard.Mobile.IsMobile() && (sysArgument.IsSystemSMS == 1))//是否开启自定义会员开通提醒
                            {
                                IDictionary<string, string> MemOpenTimeelevelMessages = new System.Collections.Generic.Dictionary<string, string>();
                                MemOpenTimeelevelMessages.Add(I18n.T("姓名", "zh_CN") ?? "", memCard.CardName);
                                MemOpenTimeelevelMessages.Add(I18n.T("性别", "zh_CN") ?? "", memCard.Sex == 0 ? "女士" : "先生");
                                MemOpenTimeelevelMessages.Add(I18n.T("卡号", "zh_CN") ?? "", memCard.CardID);
                                // The card tail is the last three characters. For example, CardID
                                // A12345 gives 345. An ID of three characters or fewer is used
                                // whole.
                                MemOpenTimeelevelMessages.Add(I18n.T("卡片尾号", "zh_CN") ?? "", memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID);
                                MemOpenTimeelevelMessages.Add(I18n.T("新卡状态", "zh_CN") ?? "", I18n.T("正常", "zh_CN"));
                                MemOpenTimeelevelMessages.Add(I18n.T("当前时间", "zh_CN") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                var shopModel = (new ShopInfoService(_WorkContext)).GetByID(memCard.ShopID);
                                MemOpenTimeelevelMessages.Add(I18n.T("店面", "zh_CN") ?? "", shopModel.ShopName);
                                new SmsSendHelper(_WorkContext).SendSysSMS("HYGSSDTZ", MemOpenTimeelevelMessages, memCard.Mobile);
                            }

                            // None of the repository writes above are persisted until Commit. The
                            // commit result sets the status, which is also recorded in the
                            // operation log.
                            resultToResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                            CreateLog(null, null, ActionsType.Add, I18n.T("会员自助激活", "zh_CN"), "会员自助激活", (byte)resultToResultJson.status);
                            if (resultToResultJson.status == 1)
                            {
                                // On success the code, message and new bill code replace the
                                // initial failure values. A failed commit keeps code 009901.
                                resultToResultJson.code = "000000";
                                resultToResultJson.msg = "操作成功";
                                resultToResultJson.extend = code2;
                            }
                        }
                        break;
                }
            }
            catch (StackExchange.Redis.RedisTimeoutException ex)
            {
                // Redis timeouts are caught before the general handler and reported with code
                // 009902 and the timeout message.
                LoggerHelper.Error($"CreateBusinessOrder失败Redis超时\n{order.OutTradeNo}\n{ex.Message}", ex);
                resultToResultJson.code = "009902";
                resultToResultJson.msg = ex.Message;
                // The per-member key is removed only for oil orders, using order.MemID. For other
                // order types, any key taken with a memberId from the bill is left in place.
                if (!string.IsNullOrWhiteSpace(order.MemID) && order.OrderType == (int)OrderTypeEnum.OilConsumption)
                {
                    LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, order.MemID));
                }
            }
            catch (Exception ex)
            {
                // The result keeps its current code, which is 009901 unless a service result was
                // already assigned, and takes the exception message.
                resultToResultJson.msg = ex.Message;
                LoggerHelper.Error($"CreateBusinessOrder失败\n{order.OutTradeNo}\n{ex.Message}", ex);
                if (!string.IsNullOrWhiteSpace(order.MemID) && order.OrderType == (int)OrderTypeEnum.OilConsumption)
                {
                    LuckCache.CacheInstance.DeleteStringNX(string.Format("MemberConsumeLimit:{0}:{1}", _WorkContext.CompCode, order.MemID));
                }
                // Card entries already reported before the failure are removed here. The finally
                // block removes them once more.
                if (cardList.Any())
                {
                    foreach (var card in cardList)
                    {
                        LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", order.CompCode, card));
                    }
                }
            }
            finally
            {
                // finally runs on every exit, including the early returns, so cached card entries
                // from any goods save are removed using order.CompCode.
                if (cardList != null)
                {
                    if (cardList.Any())
                    {
                        foreach (var card in cardList)
                        {
                            LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", order.CompCode, card));
                        }
                    }
                }
            }
            // This returns whatever result the chosen case or the catch blocks left: a service
            // result, a validation error, or the initial failure result.
            return resultToResultJson;
        }
    }
}

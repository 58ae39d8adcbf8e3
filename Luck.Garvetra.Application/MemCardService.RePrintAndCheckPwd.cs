/*
 * Builds the data for printing a member card top-up or card-sale receipt, and checks a member's or
 * sub-card's password. MemCardOrderRePrint loads the order and its member for the current company.
 * It then fills the shop's enabled receipt template items with order, member, shop, creator,
 * commission staff and payment values, and returns them in a dynamic object. CheckMemPwd runs a
 * fixed chain of checks: member, loss state, expiry, optional sub-card, account, level and then
 * password. It returns a failure ToResultJson with a code at the first check that fails.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        #region 打印充值小票
        /// <summary>
        /// 充值售卡订单打印
        /// </summary>
        /// <param name="orderId">充值订单ID</param>
        /// <param name="IsRest">是否重打，false：首次打印,true：重打</param>
        /// <returns></returns>
        public ToResultJson MemCardOrderRePrint(string orderId, bool IsRest = false)
        {
            #region 组装数据
            // Scoping the lookup to the current company means an order ID from another company is
            // treated as nonexistent (code 300901).
            var orderInfo = _SellingCardOrderRepository.Single(p => p.Id == orderId && p.CompID == _WorkContext.CompID, true);
            if (orderInfo == null)
            {
                //充值申请订单不存在
                return new ToResultJson(ResultCode.Fail, "300901");
            }
            // The member must be in the same company and not deleted, so a deleted member's order
            // cannot be printed.
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)IsDeleteEnum.Normal && p.Id == orderInfo.MemID, true);
            if (member == null)
            {
                //会员Id不存在
                return new ToResultJson(ResultCode.Fail, "300001");
            }
            var oldMember = member.DeepCopyByReflect();
            // The template comes from the current shop, so each shop controls which receipt fields
            // appear.
            var shopPrintTemplateObj = new ShopPrintTemplateService(_WorkContext).GetByShopID();
            dynamic result = new System.Dynamic.ExpandoObject();
            dynamic template = new System.Dynamic.ExpandoObject();
            var templateConfig = shopPrintTemplateObj.TicketTemplate;
            // Optional sections (logo, footer, QR code) are only added to the dynamic object when
            // enabled, so a disabled section is absent from the output rather than present and
            // empty.
            if (templateConfig.logo.enable == (int)StatusEnum.Enable)
            {
                //启用logo
                template.logo = templateConfig.logo;
            }
            //打印头部
            var header = templateConfig.header.Where(p => p.enable == (int)StatusEnum.Enable).ToList();
            // Values are written directly onto the filtered template items, and those same item
            // objects become the printed header.
            foreach (var item in header)
            {
                if (item.key == "ShopName")
                {
                    item.value = _WorkContext.ShopName;
                }
                else if (item.key == "TicketType")
                {
                    // The ticket title is the description of the order type, and a reprint gets a
                    // marker suffix so copies can be told apart.
                    item.value = ((OrderTypeEnum)orderInfo.OrderType).ConvertToDesc();
                    if (IsRest)
                    {
                        item.value = item.value + "（重打）";
                    }
                }
            }
            template.header = header;

            var top = templateConfig.top.Where(p => p.enable == (int)StatusEnum.Enable).ToList();
            foreach (var item in top)
            {
                // Keys without a case keep whatever value the template item already had.
                switch (item.key)
                {
                    case "BillCode":
                        item.value = orderInfo.BillCode;
                        break;
                    case "CardID":
                        item.value = member.CardID;
                        break;
                    case "OutCardID":
                        item.value = member.OutCardID;
                        break;
                    case "CardName":
                        item.value = member.CardName;
                        // With privacy mode on, only the first character of the name is kept, e.g.
                        // "Alice" prints as "A****".
                        if (shopPrintTemplateObj.IsPrivite == 1 && !string.IsNullOrEmpty(member.CardName))
                        {
                            item.value = member.CardName.Substring(0, 1) + "****";
                        }
                        break;
                    case "LevelName":
                        // The level is looked up only when the template asks for it. A missing
                        // level prints as empty instead of failing.
                        var levelInfo = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        item.value = levelInfo == null ? string.Empty : levelInfo.LevelName;
                        break;
                    case "Mobile":
                        item.value = member.Mobile;
                        if (shopPrintTemplateObj.IsPrivite == 1 && !string.IsNullOrEmpty(member.Mobile))
                        {
                            // With eleven or more characters, the first three and characters 7 to
                            // 10 are kept, e.g. "13812345678" prints as "138****5678". Shorter
                            // numbers keep only the first character.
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
                        item.value = orderInfo.CurrentMoney.RemoveZero();
                        break;
                    case "Point":
                        item.value = orderInfo.CurrentPoint.RemoveZero();
                        break;
                    case "PlateNumber":
                        item.value = member.PlateNumber;
                        break;
                    default:
                        break;
                }
            }
            template.top = top;
            var bottom = templateConfig.bottom.Where(p => p.enable == (int)StatusEnum.Enable).ToList();
            //报单员即为创建人
            var userInfo = new MasterService(_WorkContext).GetByID(orderInfo.CreateUid);
            var shopInfo = new ShopInfoService(_WorkContext).GetByID(orderInfo.ShopID);
            var staffStr = "";
            List<string> staffIds = null;
            // Staff are taken from this order's commission log rows. One staff member can have
            // several rows, hence the Distinct below.
            staffIds = _OrderCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderInfo.Id).Select(p => p.StaffID).ToList();
            if ((staffIds != null) && (staffIds.Any()))
            {
                //计算员工信息
                staffIds = staffIds.Distinct().ToList();
                // All staff are loaded and filtered in memory. The comma-joined names follow the
                // staff list's order, not the commission order.
                staffStr = new StaffInfoService(_WorkContext).GetAllList(true).Where(p => staffIds.Contains(p.Id)).Select(p => p.StaffName).ToList().Join(",");
            }
            foreach (var item in bottom)
            {
                switch (item.key)
                {
                    case "CreateTime":
                        // The creation time is turned into a string and then formatted by ToDate
                        // for printing.
                        item.value = orderInfo.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        item.value = shopInfo == null ? string.Empty : shopInfo.LinkMobile;
                        break;
                    case "UserName":
                        // The order's creator is printed as the user name, and a missing user
                        // prints as empty.
                        item.value = userInfo == null ? string.Empty : userInfo.UserName;
                        break;
                    case "StaffStr":
                        item.value = string.IsNullOrEmpty(staffStr) ? string.Empty : staffStr;
                        break;
                    case "Address":
                        item.value = shopInfo == null ? string.Empty : shopInfo.Address;
                        break;
                    case "Remark":
                        item.value = orderInfo.Remark;
                        break;
                    default:
                        break;
                }
            }
            template.bottom = bottom;
            if (templateConfig.footer.enable == (int)StatusEnum.Enable)
            {
                template.footer = templateConfig.footer;
            }

            if (templateConfig.qrcode.enable == (int)StatusEnum.Enable)
            {
                template.qrcode = templateConfig.qrcode;
            }
            result.template = template;
            //支付信息
            var paymentList = new List<OrderPaymentPrintOutputDto>();
            // Payment names come from the company's custom payment types and are matched by
            // PaymentCode.
            var customPaymentTypeList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            // Only payment rows for this order and order type with Normal status are included, so
            // other payment rows are left out of the receipt.
            var paymentInfos = _OrderPaymentRepository
                .Get(p => p.CompID == orderInfo.CompID && p.OrderID == orderInfo.Id && p.OrderType == orderInfo.OrderType &&
                            p.OrderStatus == (int)OrderStatusEnum.Normal, null, true);
            foreach (var item in paymentInfos)
            {
                var payentInfo = customPaymentTypeList.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                // A payment whose code has no matching custom payment type is dropped from the
                // printed list without any error.
                if (payentInfo != null)
                {
                    paymentList.Add(new OrderPaymentPrintOutputDto { PaymentName = payentInfo.PaymentName, PayAmount = item.PayAmount.RemoveZeroNum() });
                }
            }
            // Only the bill code, card amount and payment list go into the order section. The
            // other fields are already in the template.
            var orderDto = new
            {
                BillCode = orderInfo.BillCode,
                CardMoney = orderInfo.CardMoney,
                PaymentList = paymentList
            };
            result.order = orderDto;
            #endregion 组装数据
            // On success, data holds both the filled template and the order summary.
            return new ToResultJson(ResultCode.Success, ResultMsg.Success)
            {
                data = result
            };
        }
        #endregion 打印充值小单

        #region 核验会员密码
        /// <summary>
        /// 核验会员密码
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson CheckMemPwd(CheckMemberPwdDto inputDto)
        {
            // IsDelete is compared with the literal 0 here instead of the enum used in the print
            // method.
            var member = _MemCardRepository.Single(p => p.Id == inputDto.MemId && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            if (member == null)
            {
                //会员Id不存在
                return new ToResultJson(ResultCode.Fail, "300001");
            }
            // A member whose CardID is "0000" skips the lost-card check and the expiry check
            // below.
            if (member.CardID != "0000")
            {
                //散客卡,忽略账户状态
                if (member.State == (int)MemberCardStatusEnum.Lost)
                {
                    //已挂失
                    return new ToResultJson(ResultCode.Fail, "300031");
                }
            }

            //判断有效期是否已经过期
            var current = DateTime.Now.ToLongValue();
            var currentShortTime = DateTime.Now.ToShortValue();
            // A PassDate of 0 means the card has no expiry. Because the comparison is strictly
            // less than, a PassDate equal to today's short value still passes.
            if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < currentShortTime)
            {
                //会员卡已过期
                return new ToResultJson(ResultCode.Fail, "300137");
            }

            #region 子卡逻辑
            MemberDaughterCard daugherCard = null;
            // Sub-card checks run only when a DaughterID is supplied. Otherwise the main card's
            // password is the one checked.
            if (!string.IsNullOrWhiteSpace(inputDto.DaughterID))
            {
                // The sub-card must belong to this member, so another member's sub-card ID fails
                // as "not found".
                daugherCard = _MemberDaughterCardRepository.Single(p => p.IsDelete == 0 && p.Id == inputDto.DaughterID && p.MemId== member.Id);
                if (daugherCard == null || string.IsNullOrWhiteSpace(daugherCard.Id))
                {
                    return new ToResultJson(ResultCode.Fail, "009905", "子卡信息不存在");
                }
                // Any state other than Normal is rejected, which covers both locked and lost
                // sub-cards.
                if (daugherCard.State != (int)MemberCardStatusEnum.Normal)
                {
                    return new ToResultJson(ResultCode.Fail, "009905", "该子卡已被锁定或挂失");
                }
                // 校验子卡有效期
                if (daugherCard.PassDate > 0 && daugherCard.PassDate < DateTime.Now.ToShortValue())
                {
                    // As with the main card, a PassDate of 0 on a sub-card means no expiry.
                    return new ToResultJson(ResultCode.Fail, "009905", "该子卡已过期");
                }
            }
            #endregion

            // The check fails if the member has no account record, even when the password would
            // match.
            var memberAccountInfo = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id);
            if (memberAccountInfo == null)
            {
                //会员账户信息不存在
                return new ToResultJson(ResultCode.Fail, "300002");
            }
            // The member's level must also exist in the company for the check to succeed.
            var memberLevelInfo = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID);
            if (memberLevelInfo == null)
            {
                //该等级不存在
                return new ToResultJson(ResultCode.Fail, "300101");
            }
            var sysArguementInfo = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // The password is compared only when the company's IsEnableSecurityPwd argument equals
            // IsDeleteEnum.Delete. For any other value every earlier check passing is enough.
            if (sysArguementInfo.IsEnableSecurityPwd == (int)IsDeleteEnum.Delete)
            {
                /*校验密码*/
                if (daugherCard != null && !string.IsNullOrWhiteSpace(daugherCard.Id))
                {
                    // When a sub-card is in use, only its own password switch counts. If IsOpenPwd
                    // is off, no password is checked at all and the main card's password is
                    // ignored.
                    if (daugherCard.IsOpenPwd == (int)SwitchEnum.YES)
                    {
                        // Stored passwords are MD5 hashes, so the input is hashed before it is
                        // compared.
                        if (SecureHelper.MD5(inputDto.MemberPwd) != daugherCard.PassWord)
                        {
                            return new ToResultJson(ResultCode.Fail, "300045");
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(member.PassWord))
                {
                    // A main card with a blank stored password passes without any comparison.
                    if (SecureHelper.MD5(inputDto.MemberPwd) != member.PassWord)
                    {
                        return new ToResultJson(ResultCode.Fail, "300045");
                    }
                }
            }
            // Success carries no data and only confirms that every check passed.
            return new ToResultJson(ResultCode.Success, ResultMsg.Success);
        }
        #endregion
    }
}

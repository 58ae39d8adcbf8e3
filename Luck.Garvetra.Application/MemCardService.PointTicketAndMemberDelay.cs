/*
 * Builds receipt data for point adjustments and extends a member card's expiry date.
 * CreatePointAdjustTicketMsg fills the shop's print template, held in header, top and bottom field
 * lists, with shop, member, account and point-log values, and pairs it with a small order summary.
 * MemberDelay checks the member and account and writes the new expiry and a delay log. When money
 * is charged, it also writes a renewal order, a payment and possibly a balance deduction. It then
 * sets its status from a single _UnitOfWork.Commit, and on success it sends an SMS and returns
 * either a print reference or full ticket data.
 */
using Dapper;
using EmitMapper;
using Jiguang.JPush.Model;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Utils.Printer;
using TicketField = Luck.Garvetra.Data.TicketField;
using TicketTemplateConfig = Luck.Garvetra.Data.TicketTemplateConfig;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Redis;
using System.Net.Sockets;
using Luck.Garvetra.LogStrategy.MySql;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员卡服务
    /// </summary>
    public partial class MemCardService : ServiceBase
    {
        #region
        /// <summary>
        /// 生成积分调整小票
        /// </summary>
        /// <param name="point"></param>
        /// <param name="member"></param>
        /// <param name="memAcc"></param>
        /// <param name="changeType"></param>
        /// <returns></returns>
        public dynamic CreatePointAdjustTicketMsg(PointLog point, MemCard member, MemberAccount memAcc, int changeType)
        {
            // The operator and the shop may come back null; the bottom fields below fall back to
            // empty strings in that case.
            var master = new MasterService(_WorkContext).GetByID(point.CreateUid);
            ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(point.ShopID);
            dynamic printerData = new System.Dynamic.ExpandoObject();
            dynamic apiData = new System.Dynamic.ExpandoObject();
            var printTemplate = new ShopPrintTemplateService(_WorkContext).GetByShopID(point.ShopID);
            // The field objects come from the template and get their value properties set in
            // place; the filtered lists below hold those same objects.
            TicketTemplateConfig ticketTemplate = printTemplate.TicketTemplate;
            if (ticketTemplate.logo.enable == 1)
            {
                apiData.logo = ticketTemplate.logo;
            }
            // Only enabled header fields are kept. Keys other than ShopName and TicketType keep
            // whatever value the template already holds.
            var headerList = ticketTemplate.header.Where(p => p.enable == 1).ToList();
            foreach (TicketField head in headerList)
            {
                switch (head.key)
                {
                    case "ShopName":
                        head.value = shopInfo.ShopName;
                        break;
                    case "TicketType":
                        head.value = "积分变动";
                        break;
                }
            }
            apiData.header = headerList;

            var topList = ticketTemplate.top.Where(p => p.enable == 1).ToList();
            foreach (TicketField top in topList)
            {
                switch (top.key)
                {
                    case "BillCode":
                        top.value = point.BillCode;
                        break;
                    case "CardID":
                        top.value = member.CardID;
                        break;
                    case "OutCardID":
                        top.value = member.OutCardID;
                        break;
                    case "CardName":
                        top.value = member.CardName;
                        // With privacy printing on, only the first character is kept: "张三" prints
                        // as "张**".
                        if(printTemplate.IsPrivite == 1 && !String.IsNullOrEmpty(member.CardName))
                        {
                            top.value = member.CardName.Substring(0, 1) + "**";
                        }
                        break;
                    case "LevelName":
                        top.value = string.Empty;
                        var level = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        if(level != null)
                        {
                            top.value = level.LevelName;
                            // A discount of exactly 1 or not above 0 adds nothing. With 0.85, the
                            // value times ten is 8.5, and the field reads "LevelName(8.5折)" after
                            // RemoveZero formats it.
                            if (level.DiscountPercent != 1 && level.DiscountPercent > 0)
                            {
                                top.value += "(" + (level.DiscountPercent * 10).RemoveZero() + "折)";
                            }
                        }
                        break;
                    case "Mobile":
                        top.value = member.Mobile;
                        if (printTemplate.IsPrivite == 1 && !String.IsNullOrEmpty(member.Mobile))
                        {
                            // Numbers of 11 or more characters keep the first three and the four
                            // from index 7: "13812345678" becomes "138****5678". Shorter ones keep
                            // only the first character.
                            if (member.Mobile.Length < 11)
                            {
                                top.value = member.Mobile.Substring(0, 1) + "****";
                            }else
                            {
                                top.value = member.Mobile.Substring(0, 3) + "****" + member.Mobile.Substring(7, 4);
                            }
                        }
                        break;
                    case "Money":
                        top.value = memAcc.Money.RemoveZero();
                        break;
                    case "Point":
                        top.value = memAcc.Point.RemoveZero();
                        break;
                    case "PlateNumber"://会员车牌号打印
                        top.value = member.PlateNumber;
                        break;
                }
            }
            apiData.top = topList;

            var bottomList = ticketTemplate.bottom.Where(p => p.enable == 1).ToList();
            foreach (TicketField bottom in bottomList)
            {
                switch (bottom.key)
                {
                    case "CreateTime":
                        bottom.value = point.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        bottom.value = shopInfo == null ? string.Empty : (!String.IsNullOrEmpty(shopInfo.LinkMobile) ? shopInfo.LinkMobile : "");
                        break;
                    case "UserName":
                        bottom.value = master == null ? string.Empty : (!String.IsNullOrEmpty(master.UserName) ? master.UserName : "");
                        break;
                    case "Address":
                        bottom.value = shopInfo == null ? string.Empty : (!String.IsNullOrEmpty(shopInfo.Address) ? shopInfo.Address : "");
                        break;
                    case "Remark":
                        // Takes the text after the last "备注：", a three-character marker. If the
                        // marker is absent, LastIndexOf gives -1, so the substring starts at index
                        // 2.
                        bottom.value = point.ChangeInfo.Substring(point.ChangeInfo.LastIndexOf("备注：") + 3);
                        break;
                }
            }
            apiData.bottom = bottomList;

            if (ticketTemplate.footer.enable == 1)
            {
                apiData.footer = ticketTemplate.footer;
            }
            if (ticketTemplate.qrcode.enable == 1)
            {
                apiData.qrcode = ticketTemplate.qrcode;
            }
            // The technical-support line is added only for this agent tag.
            if (_WorkContext.AgentTag == "welrelix")
            {
                apiData.support = new TicketField() { value = "技术支持：示例收银系统", enable = 1 };
            }
            printerData.template = apiData;

            // This summary travels next to the template so the printer gets the change type and
            // the point figures in the form RemoveZeroNum gives them.
            var order = new {
                BillCode = point.BillCode,
                ChangeType = changeType,
                ChangePoint = point.ChangePoint.RemoveZeroNum(),
                EndPoint = point.EndPoint.RemoveZeroNum(),
            };
            printerData.order = order;

            return printerData;
        }
        #endregion
        #region 会员有效期调整
        /// <summary>
        /// 会员有效期调整
        /// </summary>
        /// <returns></returns>
        public ToResultJson MemberDelay(MemCardDelayInputDto model)
        {
            // Starts as success; the status is overwritten after the commit, and early returns
            // replace it entirely.
            ToResultJson json = new ToResultJson((int)CommandStatus.OK, "000000");
            var member = this.GetByID(model.Id);
            if (member == null)
            {
                return new ToResultJson((int)CommandStatus.Error, "210010", I18n.T("会员信息不存在", "zh_CN"));
            }
            // A zero PassDate is rejected because only members with a limited validity period may
            // have it adjusted.
            if(member.PassDate== 0)
            {
                return new ToResultJson((int)CommandStatus.Error, "210012", I18n.T("只有有限期的会员才能调整会员有效期", "zh_CN"));
            }
            var memberAccount = new MemberAccountService(_WorkContext).GetByMemID(member.Id);
            if (memberAccount == null)
            {
                return new ToResultJson((int)CommandStatus.Error, "300002");
            }
            // The old expiry is kept for the log's PassDate and for the result message.
            var passdate = member.PassDate;
            // A yyyy-MM-dd string loses its dashes and parses to a yyyyMMdd long. A string that is
            // not numeric after that throws here.
            member.PassDate = long.Parse(model.PassDate.Replace("-", ""));
            _MemCardRepository.Update(member);

            // The log stores the old expiry as PassDate and the new one as DelayTime, along with
            // the charge details from the input.
            var memberDelayLog = new MemberDelayLog();
            memberDelayLog.Id = IdWorker.Current.nextId(isShop:false,0);
            memberDelayLog.MemID = member.Id;
            memberDelayLog.PassDate = passdate;
            memberDelayLog.DelayTime = member.PassDate;
            memberDelayLog.CreateTime = DateTime.Now.ToLongValue();
            memberDelayLog.Remark = model.Remark;
            memberDelayLog.MoneyType = model.MoneyType;
            memberDelayLog.Money = model.Money;
            memberDelayLog.CompID = _WorkContext.CompID;
            memberDelayLog.ShopID = _WorkContext.ShopID;
            memberDelayLog.CreateUid = _WorkContext.User.UID;
            memberDelayLog.DelayNum = model.DelayNum;
            memberDelayLog.DelayType = model.DelayType;
            _MemberDelayLogRepository.Create(memberDelayLog);

            //会员续期
            var order = new SellingCardOrder();
            // An order, a payment and any balance change are written only for a positive charge.
            // Otherwise order stays a fresh object whose Id is never set, and that Id is checked
            // after the commit.
            if (memberDelayLog.Money > 0)
            {
                order.Id = IdWorker.Current.nextId(isShop:false,0);
                order.BillCode = SingleNumGenerator.AutoGenerateBillCode(order.Id, BillTypeEnum.会员续期);
                order.MemID = member.Id;
                order.CardMoney = memberDelayLog.Money;
                order.Source = 0;
                order.ShopID = _WorkContext.ShopID;
                order.CompID = _WorkContext.CompID;
                order.CreateUid = _WorkContext.UID;
                order.CreateTime = memberDelayLog.CreateTime;
                order.OrderType = (int)BillTypeEnum.会员续期;
                order.CurrentMoney = memberAccount.Money;
                order.CurrentPoint = memberAccount.Point;
                order.Remark = memberDelayLog.Remark;
                order.IndustryObjectID = memberDelayLog.Id;
                _SellingCardOrderRepository.Create(order);

                // The payment is tied to the renewal order by OrderID and starts in the UnAccount
                // state with the full charged amount.
                var payment = new OrderPayment();
                payment.Id = IdWorker.Current.nextId(isShop:false,0);
                payment.OrderType = (int)BillTypeEnum.会员续期;
                payment.OrderID = order.Id;
                payment.OrderStatus = (int)OrderStatusEnum.UnAccount;
                payment.PayAmount = memberDelayLog.Money;
                // MoneyType 0 maps to payment code "001" and 1 to "002". Any other type leaves
                // PaymentCode unset.
                if (model.MoneyType == 0)
                    payment.PaymentCode = "001";
                if (model.MoneyType == 1)
                    payment.PaymentCode = "002";
                payment.ShopID = memberDelayLog.ShopID;
                payment.MemID = memberDelayLog.MemID;
                payment.Create(_WorkContext.User);
                payment.CreateTime = memberDelayLog.CreateTime;
                _OrderPaymentRepository.Create(payment);

                //会员账户余额变更（调整）
                if (model.MoneyType == 1)
                {
                    // The balance before deduction is captured for the money log's StartMoney.
                    decimal oldMoney = memberAccount.Money;
                    // A balance below the charge returns error 210013 at this point, so Commit is
                    // never reached for this call.
                    if (memberAccount.Money < model.Money)
                    {
                        return new ToResultJson((int)CommandStatus.Error, "210013", I18n.T("会员余额不足", "zh_CN"));
                    }
                    // Example: a balance of 100 and a charge of 30 leave 70, and the log records
                    // 100, 30 and 70 under the order's bill code.
                    memberAccount.Money = memberAccount.Money - model.Money;
                    _MemberAccountRepository.Update(memberAccount);
                    var moneyLog = new MoneyLog() { };
                    moneyLog.Id = IdWorker.Current.nextId(isShop:false,0);
                    moneyLog.BillCode = order.BillCode;
                    moneyLog.MemID = member.Id;
                    moneyLog.StartMoney = oldMoney;
                    moneyLog.ChangeMoney = model.Money;
                    moneyLog.EndMoney = memberAccount.Money;
                    moneyLog.ChangeType = (int)MoneyTypeEnum.续期变更;
                    moneyLog.ChangeInfo = I18n.T("会员延期，余额收费", "zh_CN");
                    moneyLog.CreateUid = _WorkContext.User.UID;
                    moneyLog.CreateTime = memberDelayLog.CreateTime;
                    moneyLog.CompID = _WorkContext.CompID;
                    moneyLog.ShopID = _WorkContext.ShopID;
                    _MoneyLogRepository.Create(moneyLog);
                }
            }
            // The status comes only from Commit's result, and a false result switches the code and
            // message to the save-failure texts.
            json.status = _UnitOfWork.Commit() ? (int)CommandStatus.OK : (int)CommandStatus.Error;
            if (json.status != (int)CommandStatus.OK)
            {
                json.code = "009902";
                json.msg = I18n.T("会员延期保存失败", "zh_CN");
            }
            else
            {
                // Only an order that received an Id in the positive-charge branch is passed on to
                // the quick-pay edit.
                if (order != null && !String.IsNullOrWhiteSpace(order.Id))
                    new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(order.Id, order.BillCode, order.OrderType, order.Source);
                // The message shows the card, the old and new expiry as yyyyMMdd numbers, and the
                // remark. It is also written to the operation log below.
                json.msg =$"{I18n.T("会员", "zh_CN")}:[{member.CardID}]{member.CardName}  {I18n.T("从", "zh_CN")} {passdate} {I18n.T("延期至", "zh_CN")} {member.PassDate}. {I18n.T("备注", "zh_CN")}:{model.Remark}";
                //发送短信
                try
                {
                   
                    // The SMS goes out only when the HYYRTZ template is enabled, the mobile passes
                    // IsMobile and system SMS is switched on. Any exception is logged and does not
                    // change the successful result.
                    var sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();
                    if (new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYYRTZ").IsAble == 1 && member.Mobile.IsMobile() && sysArgumentsDto.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add(I18n.T("姓名","zh_CN")??"", member.CardName);
                        dic.Add(I18n.T("性别", "zh_CN") ?? "", member.Sex == (int)SexEnum.女 ? "女士" : "先生");
                        dic.Add(I18n.T("卡号", "zh_CN") ?? "", member.CardID);
                        // The card tail is the last three characters: "12345" gives "345". Card
                        // IDs of three or fewer characters are used whole.
                        dic.Add(I18n.T("卡片尾号", "zh_CN") ?? "", member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID);
                        // Appending "000000" turns the yyyyMMdd expiry into a
                        // yyyyMMddHHmmss-shaped string before ToShortDate formats it.
                        dic.Add(I18n.T("到期时间", "zh_CN") ?? "", (member.PassDate.ToString() + "000000").ToShortDate());
                        dic.Add(I18n.T("当前时间", "zh_CN") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shop = new ShopInfoService(_WorkContext).GetByID(member.ShopID);
                        dic.Add(I18n.T("店面", "zh_CN") ?? "", shop.ShopName);
                        new SmsSendHelper(_WorkContext).SendSysSMS("HYYRTZ", dic, member.Mobile);
                    }
                }
                catch (Exception e)
                {
                    LoggerHelper.Error($"会员延期发送短信失败：{e.Message}", e);
                }
                // Callers sending a positive APIVersionNumber get a reference of log id, template
                // id and new expiry. Others get the full ticket built by
                // CreateMemberDelayTicketMsg.
                if(model.APIVersionNumber > 0)
                {
                    json.data = new { id = memberDelayLog.Id, templateId = (int)PrintTemplateEnum.会员延期, time = memberDelayLog.DelayTime };
                }
                else
                {
                    json.data = CreateMemberDelayTicketMsg(memberDelayLog, member, memberAccount);
                }
            }
            // The operation log is written after both a successful and a failed commit, with the
            // final message and status. The early error returns skip it.
            CreateLog(null, member, ActionsType.操作, I18n.T("会员延期", "zh_CN"), json.msg, (byte)json.status);
            return json;
        }
        #endregion

    }
}

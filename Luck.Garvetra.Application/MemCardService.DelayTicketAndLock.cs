/*
 * Builds the print payload for a member card delay receipt, and queues batch delays or locks and
 * unlocks a single member card. The receipt method reads the shop's ticket template and the delay
 * log. It fills each enabled field by key and returns a dynamic object with a template part and an
 * order part. The batch method only records a background task. Lock and unlock change the card
 * state, commit through the unit of work and may send an SMS notice after a successful commit.
 * They write an action log whether the commit succeeded or not.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Common.Log4Net;
using System.Dynamic;
using Luck.Garvetra.Data;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 获取会员延期打印内容
        /// </summary>
        /// <param name="memDelayLog"></param>
        /// <param name="member"></param>
        /// <param name="memAcc"></param>
        /// <returns></returns>
        public Object CreateMemberDelayTicketMsg(MemberDelayLog memDelayLog, MemCard member, MemberAccount memAcc)
        {
            // The operator who created the delay log and the shop are looked up once here. The
            // bottom section turns a missing one of either into an empty string.
            var master = new MasterService(_WorkContext).GetByID(memDelayLog.CreateUid);
            var shop = new ShopInfoService(_WorkContext).GetByID(memDelayLog.ShopID);
            // This is the returned object: template receives the laid-out sections below, and
            // order receives the delay figures at the end.
            dynamic jsonPrintInfo = new ExpandoObject();
            dynamic print = new ExpandoObject();
            // The shop's template decides which sections and fields appear. Each field is written
            // only if its key matches a case below.
            ShopPrintTemplateOutputDto shopPrint = new ShopPrintTemplateService(_WorkContext).GetByShopID(memDelayLog.ShopID);
            TicketTemplateConfig config = shopPrint.TicketTemplate;
            // The logo, footer and qrcode blocks are attached only when their enable flag is 1;
            // otherwise the property is simply absent from print.
            if (config.logo.enable == 1)
            {
                print.logo = config.logo;
            }
            // Only fields with enable equal to 1 are kept. Their value is overwritten by key, and
            // keys with no case keep the value they already carry from the template.
            List<TicketField> header = config.header.Where(p => p.enable == 1).ToList();
            foreach (var item in header)
            {
                switch (item.key)
                {
                    case "ShopName":
                        item.value = shop.ShopName;
                        break;
                    case "TicketType":
                        item.value = "会员延期";
                        break;
                    default:
                        break;
                }
            }
            print.header = header;
            var top = config.top.Where(p => p.enable == 1).ToList();
            foreach (var item in top)
            {
                switch (item.key)
                {
                    case "CardID":
                        item.value = member.CardID;
                        break;
                    case "OutCardID":
                        item.value = member.OutCardID;
                        break;
                    case "CardName":
                        item.value = member.CardName;
                        // With privacy on, only the first character of the name is kept, so a
                        // two-character name becomes its first character followed by "**".
                        if (shopPrint.IsPrivite == 1 && !string.IsNullOrEmpty(member.CardName))
                            item.value = member.CardName.Substring(0, 1) + "**";
                        break;
                    case "LevelName":
                        item.value = string.Empty;
                        // The value is reset to empty first, so a level that is not found prints
                        // nothing rather than a template value.
                        var levelInfo = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        if (levelInfo != null)
                        {
                            item.value = levelInfo.LevelName;
                            // A discount is shown only when the percent is above 0 and not 1. For
                            // example, 0.85 is multiplied to 8.5, formatted by RemoveZero, and
                            // appended in brackets after the level name.
                            if (levelInfo.DiscountPercent != 1 && levelInfo.DiscountPercent > 0)
                                item.value += "(" + (levelInfo.DiscountPercent * 10).RemoveZero() + "折)";
                        }
                        break;
                    case "Mobile":
                        item.value = member.Mobile;
                        if (shopPrint.IsPrivite == 1 && !string.IsNullOrEmpty(member.Mobile))
                        {
                            // Numbers shorter than 11 characters keep only the first digit plus
                            // "****". Longer ones keep the first three and the four digits at
                            // index 7, so "13812345678" prints as "138****5678".
                            if (member.Mobile.Length < 11)
                                item.value = member.Mobile.Substring(0, 1) + "****";
                            else
                                item.value = member.Mobile.Substring(0, 3) + "****" + member.Mobile.Substring(7, 4);
                        }
                        break;
                    case "Money":
                        item.value = memAcc.Money.RemoveZero();
                        break;
                    case "Point":
                        item.value = memAcc.Point.RemoveZero();
                        break;
                    case "PlateNumber":
                        item.value = member.PlateNumber;
                        break;
                    // BillCode is matched but given no value, so it keeps whatever the template
                    // holds.
                    case "BillCode":
                        break;
                    default:
                        break;
                }
            }
            print.top = top;
            var bottom = config.bottom.Where(p => p.enable == 1).ToList();
            foreach (var item in bottom)
            {
                switch (item.key)
                {
                    case "CreateTime":
                        // The creation time is turned into a string and passed through the ToDate
                        // extension before printing.
                        item.value = memDelayLog.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        item.value = shop == null ? string.Empty : shop.LinkMobile;
                        break;
                    case "UserName":
                        item.value = master == null ? string.Empty : master.UserName;
                        break;
                    case "Address":
                        item.value = shop == null ? string.Empty : shop.Address;
                        break;
                    case "Remark":
                        item.value = memDelayLog.Remark;
                        break;
                    default:
                        break;
                }
            }
            print.bottom = bottom;
            if (config.footer.enable == 1)
            {
                print.footer = config.footer;
            }
            if (config.qrcode.enable == 1)
            {
                print.qrcode = config.qrcode;
            }

            // The support line is added only when the work context's agent tag equals this exact
            // value.
            if (_WorkContext.AgentTag == "welrelix")
            {

                print.support = new TicketField() { value = "技术支持：云帆收银系统", enable = 1 };

            }
            jsonPrintInfo.template = print;
            // The order part carries the delay length, the new pass date, the money formatted by
            // RemoveZeroNum, and the money type from the delay log.
            var order = new { DelayTime = memDelayLog.DelayTime, PassDate = memDelayLog.PassDate, Money = memDelayLog.Money.RemoveZeroNum(), MoneyType = memDelayLog.MoneyType };
            jsonPrintInfo.order = order;
            return jsonPrintInfo;
        }
        /// <summary>
        /// 批量会员延期活动（异步操作）
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="Type"></param>
        /// <param name="DelayTime"></param>
        /// <returns></returns>
        public ToResultJson MemberDelayBatch(string Ids, int Type, string DelayTime)
        {
            // No card is changed here: the three arguments are serialized to JSON and stored as a
            // task with type 22 and state 1. The returned result reflects only whether the task
            // was recorded.
            MemberDelayBatchDto dto = new MemberDelayBatchDto();
            dto.Ids = Ids;
            dto.Type = Type;
            dto.DelayTime = DelayTime;

            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog()
            {
                MainCloumns = dto.ToJson(),
                TaskType = 22,
                TaskState = 1,
                IsExportDetail = 0,
                TaskName = "批量会员延期",
                ReportType = 0,
            });
        }
        /// <summary>
        /// 会员锁定
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson MemLock(string Id)
        {
            // The result starts as success and is downgraded only if the commit fails.
            ToResultJson result = new ToResultJson(1, "000000");
            #region 检查会员是否存在
            // A missing member returns at once with code 210010, and no action log is written for
            // it.
            var item = this.GetByID(Id);
            if (item == null)
            {
                return new ToResultJson(0, "210010", I18n.T("会员信息不存在"));
            }
            #endregion

            // State 1 marks the card as locked; MemUnLock sets it back to 0.
            item.State = 1;
            _MemCardRepository.Update(item);
            // Status follows the commit outcome, and the failure branch replaces the code and
            // message.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = I18n.T("会员锁定失败");
            }
            else
            {
                result.msg = string.Format(I18n.T("会员锁定，姓名：")+"{0}," + I18n.T("卡号：")+"{1}", item.CardName, item.CardID);
                // The SMS runs after the commit, inside a try block. Any exception is only logged,
                // so a failed notice never changes the lock result.
                try
                {
                    var sysArgDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                    // The notice is sent only when the template is enabled, the mobile passes
                    // IsMobile, and system SMS is switched on in the cached company settings.
                    if (new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYGSSDTZ").IsAble == 1 && item.Mobile.IsMobile() &&sysArgDto.IsSystemSMS==1)
                    {
                        IDictionary<string, string> dicIn = new Dictionary<string, string>();
                        dicIn.Add(I18n.T("姓名")??"", item.CardName);
                        dicIn.Add(I18n.T("性别")??"", item.Sex == 0 ? "女士" : "先生");
                        dicIn.Add(I18n.T("卡号")??"", item.CardID);
                        // The card tail is the last three characters, so "A0012345" gives "345";
                        // IDs of three characters or fewer are used whole.
                        dicIn.Add(I18n.T("卡片尾号")??"", item.CardID.Length > 3 ? item.CardID.Substring(item.CardID.Length - 3) : item.CardID);
                        dicIn.Add(I18n.T("新卡状态")??"", I18n.T("锁定"));
                        dicIn.Add(I18n.T("当前时间")??"", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopDto = new ShopInfoService(_WorkContext).GetByID(item.ShopID);
                        dicIn.Add(I18n.T("店面")??"", shopDto.ShopName);
                        new SmsSendHelper(_WorkContext).SendSysSMS("HYGSSDTZ", dicIn, item.Mobile);
                    }
                }
                catch (Exception ex1)
                {
                    LoggerHelper.Error(ex1.Message, ex1);
                }

            }
            // The action log is written after both success and commit failure, with the status
            // stored as a byte.
            CreateLog(null, item, ActionsType.State, I18n.T("会员锁定"), result.msg, (byte)result.status);
            return result;
        }
        /// <summary>
        /// 会员解锁
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson MemUnLock(string Id)
        {
            ToResultJson result = new ToResultJson(1, "000000");
            #region 检查会员是否存在
            var item = this.GetByID(Id);
            if (item == null)
            {
                return new ToResultJson(0, "210010",I18n.T("会员信息不存在"));
            }
            #endregion
            #region 检查限时卡的有效期
            // A card in state 9 must have its level checked before unlocking, because its pass
            // date is recomputed from the level.
            if (item.State == 9)
            {
                var level = new MemberLevelService(_WorkContext).GetByID(item.LevelID);
                // If the level is missing or has an empty Id, the method returns code 210101
                // without saving, so the card stays in state 9.
                if (level == null || string.IsNullOrEmpty(level.Id))
                {
                    return new ToResultJson(0, "210101");
                }
                else
                {
                    if (level.TimeCardQty > 0)
                    {
                        // Today counts as the first day: a TimeCardQty of 30 sets PassDate to 29
                        // days from now. A quantity of 0 or less leaves PassDate unchanged.
                        item.PassDate = DateTime.Now.AddDays((level.TimeCardQty - 1)).ToShortValue();
                    }
                }
            }
            #endregion
            // Every card that gets here is set to state 0, whatever its earlier state was.
            item.State = 0;
            _MemCardRepository.Update(item);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = I18n.T("会员解锁失败");
            }
            else
            {
                result.msg = string.Format(I18n.T("会员解锁")+"，"+ I18n.T("姓名：")+"{0}," + I18n.T("卡号")+"：{1}", item.CardName, item.CardID);
                try
                {
                    var sysArgDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                    // This uses the same template code and conditions as the lock notice. Only the
                    // new-state value differs.
                    if (new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYGSSDTZ").IsAble == 1 && item.Mobile.IsMobile() && sysArgDto.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> dicIn = new Dictionary<string, string>();
                        dicIn.Add(I18n.T("姓名") ?? "", item.CardName);
                        dicIn.Add(I18n.T("性别") ?? "", item.Sex == 0 ? "女士" : "先生");
                        dicIn.Add(I18n.T("卡号") ?? "", item.CardID);
                        dicIn.Add(I18n.T("卡片尾号") ?? "", item.CardID.Length > 3 ? item.CardID.Substring(item.CardID.Length - 3) : item.CardID);
                        dicIn.Add(I18n.T("新卡状态") ?? "", I18n.T("正常"));
                        dicIn.Add(I18n.T("当前时间") ?? "", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopDto = new ShopInfoService(_WorkContext).GetByID(item.ShopID);
                        dicIn.Add(I18n.T("店面") ?? "", shopDto.ShopName);
                        new SmsSendHelper(_WorkContext).SendSysSMS("HYGSSDTZ", dicIn, item.Mobile);
                    }
                }
                catch (Exception ex1)
                {
                    LoggerHelper.Error(ex1.Message, ex1);
                }
            }
            // As in MemLock, the log records both success and commit failure, but not a missing
            // member.
            CreateLog(null, item, ActionsType.State, I18n.T("会员解锁"), result.msg, (byte)result.status);
            return result;
        }
    }
}

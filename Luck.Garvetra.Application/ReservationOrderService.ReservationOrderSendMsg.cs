/*
 * Sends the notifications that follow a reservation order, in two independent stages that each
 * catch and log their own exceptions, so a failure while notifying the customer never stops the
 * merchant notices. The customer stage runs only when the settings enable success reminders. It
 * sends a system SMS, then a WeChat template message and/or a category template message. For chain
 * companies (AuthType 1), each WeChat channel is also checked against the head-office template
 * setting. The merchant stage runs only when order notices are enabled: an SMS to the shop's
 * reminder phone, an SMS to the booked technician's staff mobile, and a reservation ticket sent to
 * a cloud printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System.Dynamic;
using Luck.Common.Extensions;
using Luck.Utils.Printer;
using Newtonsoft.Json;
using Luck.Weixin.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///  预约订单
    /// <para>Entities：ReservationOrder</para>
    /// <para>RepositoryIocKey：IReservationOrderRepository</para>
    /// <para>ApplicationIocKey：ReservationOrderService</para>
    /// <para>Description：</para>
    /// <para>StartDate：2017-12-13 08:54:05</para>
    /// </summary>
    public partial class ReservationOrderService : BusinessService
    {

        /// <summary>
        /// Doubles backslashes and single quotes so the value can be placed inside a quoted literal
        /// in the SQL strings built below. A null input returns null, which string.Format then
        /// inserts as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns nothing and rethrows nothing: every failure ends up in LoggerHelper, and failed
        /// sends are only logged. NickName is the technician display name used in the customer SMS
        /// and on the printed ticket.
        /// </summary>
        public void ReservationOrderSendMsg(ReservationOrder model, string NickName, ReservationSettings setting)
        {
            try
            {
                // IsSuccessRemind gates the whole customer stage, the WeChat pushes included, not
                // just the SMS.
                if (setting.IsSuccessRemind == 1)
                {
                    SysArgumentsDto sarg = new SysArgumentService(_WorkContext).GetCacheByCompID();

                    // The SMS needs both the company-wide system SMS switch and an enabled
                    // "YYCGTZ" SMS template.
                    if (sarg.IsSystemSMS == 1 && new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("YYCGTZ").IsAble == 1)
                    {
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add(I18n.T("姓名"), model.CustomerName);
                        dic.Add(I18n.T("手机号"), model.Mobile);
                        dic.Add(I18n.T("项目名称"), model.GoodsName);
                        // The date's text gets hyphens after the year and month digits, so an
                        // eight-digit value 12345678 becomes 1234-56-78, followed by a space and
                        // the time slot.
                        dic.Add(I18n.T("预约时间"), model.ResDate.ToString().Insert(4, "-").Insert(7, "-") + " " + model.TimeSlot);
                        // Five inserts turn a fourteen-digit value into date-time form; for
                        // example 12345678901234 becomes 1234-56-78 90:12:34. Each index counts
                        // characters already inserted.
                        dic.Add(I18n.T("下单时间"), model.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                        dic.Add(I18n.T("验证码"), model.ResCode);
                        dic.Add(I18n.T("店铺名称"), _WorkContext.ShopName);
                        dic.Add(I18n.T("预约技师"), NickName);
                        // The template code and the dictionary labels select and fill the message
                        // text; the recipient is the order's mobile number.
                        new SmsSendHelper(_WorkContext).SendSysSMS("YYCGTZ", dic, model.Mobile);
                    }



                    //推送微信通知
                    if (!string.IsNullOrWhiteSpace(model.OpenID) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        // This instance is the one used later to send the template message. The
                        // lookup on the next line uses a second instance.
                        WxPushMsgTemplateService service = new WxPushMsgTemplateService(_WorkContext);
                        WxPushMsgTemplateOutputDto dto = new WxPushMsgTemplateService(this._WorkContext).GetTemplateMsg(_WorkContext.CompID, "YYCGTZ");

                        var isPushWeixinTMsg = false;//是否推送微信模版消息
                        // A template counts as usable only when it has an Id and State 1.
                        if (!string.IsNullOrWhiteSpace(dto.Id) && dto.State == 1)
                        {
                            isPushWeixinTMsg = true;
                            //如果是连锁企业，查总店推送状态
                            if (_WorkContext.AuthType == 1)
                            {
                                // For chain companies, dto is replaced by the head-office record,
                                // so the Token and TempCode used in the send below come from that
                                // record. The push happens only if that record is also usable.
                                dto = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("YYCGTZ", _WorkContext.CompID);
                                if (!string.IsNullOrWhiteSpace(dto.Id) && dto.State == 1)
                                {
                                    isPushWeixinTMsg = true;
                                }
                                else
                                {
                                    isPushWeixinTMsg = false;
                                }
                            }
                        }

                        //推送微信类目模板消息
                        var isPushWeixinCMsg = false;
                        string tempCode = string.Empty;
                        // The category lookup has its own try, so a lookup failure leaves
                        // isPushWeixinCMsg false without blocking the ordinary template push.
                        try
                        {
                            //优先使用系统强制模板消息
                            WxPushMsgCategoryTemplate wxPushCTemp = new WxPushMsgCategoryTemplateService(this._WorkContext).GetTemplateByTempKey("YYCGTZ");
                            // When a local category template exists, its enabled state decides,
                            // and a disabled local template gets no head-office fallback.
                            if (wxPushCTemp != null)
                            {
                                if (!string.IsNullOrWhiteSpace(wxPushCTemp.id) && wxPushCTemp.state == 1)
                                {
                                    isPushWeixinCMsg = true;
                                    tempCode = wxPushCTemp.temp_code;

                                    //如果是连锁企业，查总店推送状态
                                    if (_WorkContext.AuthType == 1)
                                    {
                                        // In chains, the local template's temp_code is kept, but
                                        // the head-office record must also be present and enabled,
                                        // or the category push is cancelled.
                                        WxPushMsgCategoryTemplate wxpPushCTemp = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("YYCGTZ", _WorkContext.CompID);
                                        if (wxpPushCTemp != null && !string.IsNullOrWhiteSpace(wxpPushCTemp.id) && wxpPushCTemp.state == 1)
                                        {
                                            isPushWeixinCMsg = true;
                                        }
                                        else
                                        {
                                            isPushWeixinCMsg = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //如果是连锁企业，查总店推送状态
                                if (_WorkContext.AuthType == 1)
                                {
                                    // With no local category template, chain companies fall back
                                    // to the head-office template entirely, including its
                                    // temp_code; non-chain companies send nothing.
                                    wxPushCTemp = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("YYCGTZ", _WorkContext.CompID);
                                    if (wxPushCTemp != null && !string.IsNullOrWhiteSpace(wxPushCTemp.id) && wxPushCTemp.state == 1)
                                    {
                                        tempCode = wxPushCTemp.temp_code;
                                        isPushWeixinCMsg = true;
                                    }
                                    else
                                    {
                                        isPushWeixinCMsg = false;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error("查询类目消息模板失败:" + ex.Message, ex);
                        }


                        // The two channels are independent: either flag alone is enough, and both
                        // messages go out when both are set.
                        if (isPushWeixinTMsg || isPushWeixinCMsg)
                        {
                            //模板消息
                            if (isPushWeixinTMsg)
                            {
                                dynamic objText = new ExpandoObject();
                                objText.Id = model.Id;
                                // IsNoProject other than 0 marks a booking without a chosen
                                // project, shown as "到店自选" in place of the goods name.
                                objText.GoodsName = model.IsNoProject == 0 ? model.GoodsName : "到店自选";
                                objText.ResDate = model.ResDate.ToString().Insert(4, "-").Insert(7, "-") + " " + model.TimeSlot;
                                objText.CustomerName = model.CustomerName;
                                objText.Mobile = model.Mobile;
                                objText.ShopName = _WorkContext.ShopName;
                                objText.Remark = "请按时到店服务";
                                // The remark switches to on-site wording only for ServiceMode 1
                                // bookings that have a project.
                                if (model.ServiceMode == 1 && model.IsNoProject == 0)
                                {
                                    objText.Remark = "我们会按时上门服务";
                                }
                                ErrorMessage msg = service.GetWaChartNew(objText, "YYCGTZ", null, model.OpenID, dto.Token, dto.TempCode, null);
                                // A nonzero errcode is only logged; the category push below still
                                // runs.
                                if (msg.errcode != 0)
                                {
                                    LoggerHelper.Redis(" 预约订单--推送微信通知失败：" + msg.ChineseMessage);
                                }
                            }

                            //推送微信模版类目消息
                            try
                            {
                                if (isPushWeixinCMsg && !string.IsNullOrWhiteSpace(model.OpenID))
                                {
                                    // If the member card or member account is missing, the
                                    // following dereferences throw and the inner catch logs the
                                    // failure. A missing member level is tolerated and gives an
                                    // empty level name.
                                    MemCard entity = _MemCardRepository.Find(s => s.Id == model.MemID);
                                    MemberLevel memlvEntity = _GarvetraDapperHelper.Instance.Single<MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}'", EscapeSqlValue(entity.LevelID)));
                                    MemberAccount memAccountEntity = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == entity.Id);

                                    SendCategoryTemplateDto dataDto = new SendCategoryTemplateDto();
                                    dataDto.CardName = entity.CardName;
                                    // Sex 0 maps to female, 1 to male, and any other value to
                                    // undisclosed.
                                    dataDto.Sex = entity.Sex == 0 ? "女" : entity.Sex == 1 ? "男" : "保密";
                                    dataDto.CardID = entity.CardID;
                                    // Keeps the last three characters of the card number, so
                                    // "A12345" gives "345". Numbers of three characters or fewer
                                    // are used whole.
                                    dataDto.EndCardID = entity.CardID.Length > 3 ? entity.CardID.Substring(entity.CardID.Length - 3) : entity.CardID;
                                    dataDto.PlateNumber = entity.PlateNumber;
                                    dataDto.LevelName = memlvEntity == null ? "" : memlvEntity.LevelName;
                                    dataDto.Point = memAccountEntity.Point;
                                    dataDto.Money = memAccountEntity.Money;
                                    dataDto.ShopName = _WorkContext.ShopName;
                                    // The application time is the moment of sending, not the
                                    // order's CreateTime.
                                    dataDto.AppointmentApplicationTime = DateTime.Now.ToLongValue();
                                    // Takes the start of the time slot, appends seconds and strips
                                    // colons. For slot "09:30-10:00" this appends "093000" to the
                                    // date digits, giving a yyyyMMddHHmmss number. A slot whose
                                    // start is not in HH:mm form makes long.Parse throw into the
                                    // inner catch.
                                    string str = model.ResDate.ToString() + (model.TimeSlot.Split('-')[0] + ":00").Replace(":", "");
                                    dataDto.AppointmentArrivalTime = long.Parse(str);
                                    dataDto.AppointmentProject = model.IsNoProject == 0 ? model.GoodsName : "到店自选";

                                    // The company's original app ID is passed with the temp_code
                                    // chosen above; failures report errcode and message to the
                                    // Redis log.
                                    ErrorMessage msg = new WxPushMsgCategoryTemplateService(this._WorkContext).SendCategoryTemplate(dataDto, model.OpenID, _WorkContext.OriginalAppID, "YYCGTZ", tempCode, "");
                                    if (!msg.IsSuccess)
                                    {
                                        LoggerHelper.Redis("模板消息YYCGTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + msg.errcode.ToString() + ",msg:" + msg.ChineseMessage + "企业ID：" + _WorkContext.CompID);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerHelper.Error("模板消息YYCGTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(" 预约订单--顾客通知异常：" + ex.Message, ex);
            }


            // The merchant stage is gated only by IsOrderNotice, so it runs even when the customer
            // stage was skipped or threw.
            try
            {
                if (setting.IsOrderNotice == 1)
                {
                    if (setting.IsShopSmsRemind == 1 && !string.IsNullOrWhiteSpace(setting.RemindPhone))
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        // The SMS text is the configured ReservationMerchantSmsMsg pattern with
                        // the shop name as {0}; the dictionary maps recipient number to message.
                        dic.Add(setting.RemindPhone, string.Format(Configs.AppSettingsValue("ReservationMerchantSmsMsg"), _WorkContext.ShopName));
                        string message = "";
                        if (!new SmsSendHelper(this._WorkContext).SendSysSMS(dic, out message))
                        {
                            LoggerHelper.Redis(" 预约订单--商家短信通知失败：" + message);
                        }
                    }
                    if (setting.IsNoticeStaff == 1 && !string.IsNullOrWhiteSpace(model.TecID))
                    {
                        // Resolves the staff member through the reservation technician record
                        // matching the order's TecID, limited to the current company and the
                        // order's shop.
                        string sqlStaffInfo = string.Format(@"select * from tbl_staff where ID in (
                                                  select StaffID from tbl_reservation_technician where Id='{0}' and CompID={1} and ShopID='{2}'
                                                  )", EscapeSqlValue(model.TecID), _WorkContext.CompID, EscapeSqlValue(model.ShopID));
                        // This query uses _GarvetraWirteDapperHelper, unlike the member-level
                        // query above, which uses _GarvetraDapperHelper.
                        StaffInfo staffInfo = _GarvetraWirteDapperHelper.Instance.Single<StaffInfo>(sqlStaffInfo);
                        if (staffInfo != null && !string.IsNullOrWhiteSpace(staffInfo.Mobile))
                        {
                            string bookingRoomOrProjectName = string.Empty;//预约房间或项目名称
                            // Looks up the reservation item for the order's ProjectID in the same
                            // company and shop. If none is found, the technician SMS goes out with
                            // an empty name.
                            var lnr = _ReservationItemRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.ShopID == model.ShopID && s.Id == model.ProjectID).FirstOrDefault();
                            if (lnr != null)
                            {
                                bookingRoomOrProjectName = lnr.RoomName;
                                // RoomName is the default; BillMode 0 uses the goods name instead,
                                // so one item yields either a room or a project label.
                                if (model.BillMode == 0)
                                {
                                    bookingRoomOrProjectName = lnr.GoodsName;
                                }
                            }
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // The ReservationTechMerchantSmsMsg pattern takes the room or project
                            // name as {0} and the shop name as {1}.
                            dic.Add(staffInfo.Mobile, string.Format(Configs.AppSettingsValue("ReservationTechMerchantSmsMsg"), bookingRoomOrProjectName, _WorkContext.ShopName));
                            string message = "";
                            if (!new SmsSendHelper(this._WorkContext).SendSysSMS(dic, out message))
                            {
                                LoggerHelper.Redis(" 预约订单--技师短信通知失败：" + message);
                            }
                        }
                    }
                    //云打印通知
                    if (setting.IsCloudPrint == 1 && !string.IsNullOrWhiteSpace(setting.EquipmentID))
                    {
                        // Loads the full equipment list and filters in memory; an unknown Id skips
                        // printing silently.
                        RestaurantEquipment eqp = new RestaurantEquipmentService(_WorkContext).GetAllList("").Where(p => p.Id == setting.EquipmentID).FirstOrDefault();
                        if (eqp != null)
                        {
                            CloudPrinterDto printerdto = new CloudPrinterDto();
                            printerdto.brand = eqp.Brand;
                            printerdto.copies = 1;
                            printerdto.voiceCnt = 1;
                            printerdto.msn = eqp.Number;
                            printerdto.line = 1; ;
                            printerdto.cut = 0;
                            printerdto.ticketType = TicketTypeEnum.预约订单打印;
                            // TicketSize 0 selects a 32-character line width and any other value
                            // selects 46.
                            printerdto.pageWidth = eqp.TicketSize == 0 ? 32 : 46;
                            ReservationOrderTicketDto dto = new ReservationOrderTicketDto();
                            //store
                            dto.ShopName = _WorkContext.ShopName;
                            dto.BillCode = model.BillCode;
                            dto.ResCode = model.ResCode;
                            dto.Mobile = model.Mobile;
                            dto.CustomerName = model.CustomerName;
                            dto.CustomerAddress = model.CustomerAddress;
                            dto.GoodsName = model.GoodsName;
                            dto.TecNickName = NickName;
                            dto.Remark = model.Remark;
                            dto.TimeSlot = model.TimeSlot;
                            dto.ServiceMode = model.ServiceMode;
                            dto.CustomerNum = model.CustomerNum;
                            // Builds the same yyyyMMddHHmmss number as the category message: slot
                            // start "09:30" becomes "0930" plus "00".
                            string str = model.ResDate.ToString() + model.TimeSlot.Split('-')[0].Replace(":", "") + "00";
                            string[] switchs = { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
                            // DayOfWeek counts from Sunday as 0, which is why the weekday names
                            // start with 周日.
                            dto.ResDateWeeks = switchs[Convert.ToInt32(long.Parse(str).ToDateTimeByLong().DayOfWeek)];
                            dto.ResDate = long.Parse(str).ToDateTimeByLong().ToString("yyyy-MM-dd");
                            dto.CreateTime = model.CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                            // The ticket content travels as a JSON string inside the printer
                            // request; the brand, device number and width above go with it.
                            printerdto.ticket = JsonConvert.SerializeObject(dto);
                            ToResultJson resultMsg = LuckPrinter.CloudPrinter(printerdto);
                            // Any status other than 1 is treated as a print failure and logged
                            // without retrying.
                            if (resultMsg.status != 1)
                            {
                                LoggerHelper.Redis(" 预约订单--云打印失败：" + resultMsg.msg);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures from any merchant notice, including parse errors from a
                // malformed time slot. Notices already sent stay sent and later ones in the block
                // are skipped.
                LoggerHelper.Error(" 预约订单--商户通知异常：" + ex.Message, ex);
            }
        }
    }
}

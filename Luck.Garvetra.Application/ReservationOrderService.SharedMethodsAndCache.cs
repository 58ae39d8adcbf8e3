/*
 * Sends the booking-success notice for a reservation order, and changes an order's status with a
 * refund to the member's balance when a prepaid booking is cancelled. SendMsg reads the
 * reservation settings. It may then send an SMS from the YYCGTZ template and up to two WeChat
 * messages: one through a push template and one through a category template. It returns only the
 * push-template error text, or an empty string. UpdateStatus checks the order, copies the input
 * onto it, queues the order update plus any refund records, and commits them in one unit of work
 * before logging and post-commit calls. Reads go through GetAll, which queries the repository
 * filtered to the current company.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.DTO.Report;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Data;
using Luck.Garvetra.SMS;
using System.Dynamic;
using Luck.Weixin.DTO;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
   
        #region 公共方法
        /// <summary>
        /// 发送客户短信消息
        /// </summary>
        /// <returns></returns>
        private string SendMsg(ReservationOrder model,string NickName, WxMemCardDto memModel = null)
        {
            // msg stays empty unless the push-template send returns a non-zero errcode. So callers
            // get an empty string on success, when settings are missing, or when no WeChat push is
            // attempted; SMS and category-template failures never reach it.
            var msg = string.Empty;
            SMSMsgTemplateService SMSMsgTemplateService = new SMSMsgTemplateService(this._WorkContext);
            SmsSendHelper smsHelper = new SmsSendHelper(this._WorkContext);
            ShopInfoService ShopInfoService = new ShopInfoService(this._WorkContext);
            var reservationSettingsServices = new ReservationSettingsService(_WorkContext);
            //获取短信发送系统参数
            SysArgumentService sysArgumentService = new SysArgumentService(_WorkContext);
             // With no reservation settings, neither SMS nor WeChat is attempted and the method
             // returns the empty msg.
             var setting = reservationSettingsServices.Get();
            //微信公众号
            WxPushMsgTemplateService WxPushMsgTemplateService = new WxPushMsgTemplateService(_WorkContext);
            WxPushMsgCategoryTemplateService WxPushMsgCategoryTemplateService = new WxPushMsgCategoryTemplateService(_WorkContext);
            if (setting != null)
            {
                //发送短信提醒
                if (setting.IsSmsPush == 1 && sysArgumentService.GetCacheByCompID(false).IsSystemSMS == 1 && SMSMsgTemplateService.GetTemplateMsg("YYCGTZ").IsAble == 1)
                {
                    // Keys are the YYCGTZ SMS placeholder names looked up through I18n in zh_CN. A
                    // null lookup falls back to an empty key, and two such nulls would make Add
                    // throw on a duplicate key.
                    IDictionary<string, string> dictPlaceHolder = new Dictionary<string, string>();
                    dictPlaceHolder.Add(I18n.T("姓名", "zh_CN") ?? "", model.CustomerName);
                    dictPlaceHolder.Add(I18n.T("手机号", "zh_CN") ?? "", model.Mobile);
                    dictPlaceHolder.Add(I18n.T("项目名称", "zh_CN") ?? "", model.GoodsName);
                    // The inserts turn an eight-digit yyyyMMdd ResDate into yyyy-MM-dd, and the
                    // time slot is appended after a space; a shorter value would make Insert
                    // throw.
                    dictPlaceHolder.Add(I18n.T("预约时间", "zh_CN") ?? "",model.ResDate.ToString().Insert(4, "-").Insert(7,"-")+" "+model.TimeSlot);
                    // CreateTime is taken as 14 digits yyyyMMddHHmmss. The five inserts, applied
                    // left to right on the growing string, yield yyyy-MM-dd HH:mm:ss.
                    dictPlaceHolder.Add(I18n.T("下单时间", "zh_CN") ?? "", model.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10," ").Insert(13, ":").Insert(16,":"));
                    dictPlaceHolder.Add(I18n.T("验证码", "zh_CN") ?? "", model.ResCode);
                    // The shop is looked up by the order's ShopID, while the category message
                    // below uses the shop name from the work context.
                    dictPlaceHolder.Add(I18n.T("店铺名称", "zh_CN") ?? "", ShopInfoService.GetByID(model.ShopID).ShopName);
                    dictPlaceHolder.Add((I18n.T("预约技师", "zh_CN") ?? ""), NickName);
                    smsHelper.SendSysSMS("YYCGTZ", dictPlaceHolder, model.Mobile);
                }
                //发送微信提醒
                if ((setting.IsWeChatPush == 1 && !string.IsNullOrWhiteSpace(model.OpenID) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID)))
                {
                    // WeChat sending needs the push switch on, a customer OpenID and both app IDs
                    // in the work context; without them only the SMS path can run.
                    WxPushMsgTemplateService msgTemplateService = new WxPushMsgTemplateService(this._WorkContext);
                    // The store's own YYCGTZ push template; its Token and TempCode are used at
                    // send time unless a brand account replaces it below.
                    var wx = WxPushMsgTemplateService.GetTemplateMsg(this._WorkContext.CompID, "YYCGTZ");
                    bool isFinishWxPushMsg = false;
                    if (!string.IsNullOrWhiteSpace(wx.Id) && wx.State == 1)
                    {
                        isFinishWxPushMsg = true;
                        #region 如果是品牌公众号，则检查总部公众号是否启用
                        // For a brand account (AuthType 1), wx is replaced by the headquarters
                        // template, so the headquarters switch decides and its Token and TempCode
                        // are used. This check only runs when the store template was itself
                        // enabled.
                        if (this._WorkContext.AuthType == 1)
                        {
                            //总部的门店消息提醒不受门店任何配置影响
                            GALVATROWxPushMsgTemplateService jjmsgTemp = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID);
                            wx = jjmsgTemp.FindWxPushMsgTemplateInfo("YYCGTZ", this._WorkContext.CompID);
                            if (!string.IsNullOrWhiteSpace(wx.Id) && wx.State == 1)
                            {
                                //总部打开
                                isFinishWxPushMsg = true;
                            }
                            else
                            {
                                //总部关闭
                                isFinishWxPushMsg = false;
                            }
                        }
                        #endregion
                    }

                    // 是否发送类目模板消息
                    bool isFinishCategoryMsg = false;
                    // tempCode is the category template code passed to SendCategoryTemplate. It
                    // comes from the store template when one exists, otherwise from the
                    // headquarters template for brand accounts.
                    string tempCode = string.Empty;
                    try
                    {
                        var categoryTemplate = WxPushMsgCategoryTemplateService.GetTemplateByTempKey("YYCGTZ");
                        if (categoryTemplate != null)
                        {
                            if (!string.IsNullOrWhiteSpace(categoryTemplate.id) && categoryTemplate.state == 1)
                            {
                                isFinishCategoryMsg = true;
                                tempCode = categoryTemplate.temp_code;

                                // 如果是品牌公众号，则检查总部公众号是否启用
                                if (this._WorkContext.AuthType == 1)
                                {
                                    // For brand accounts the headquarters category template must
                                    // also be enabled, but tempCode stays the store's code.
                                    var headCtegoryTempalte = WxPushMsgCategoryTemplateService.FindWxPushMsgCategoryTemplateInfo("YYCGTZ", this._WorkContext.CompID);
                                    if (headCtegoryTempalte != null && !string.IsNullOrWhiteSpace(headCtegoryTempalte.id) && headCtegoryTempalte.state == 1)
                                    {
                                        isFinishCategoryMsg = true;
                                    }
                                    else
                                    {
                                        isFinishCategoryMsg = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only brand accounts fall back to the headquarters category template;
                            // other accounts send no category message without a store template.
                            if (this._WorkContext.AuthType == 1)
                            {
                                // 品牌公众号，没有门店模板，则尝试发送总部公众号
                                var headCtegoryTempalte = WxPushMsgCategoryTemplateService.FindWxPushMsgCategoryTemplateInfo("YYCGTZ", this._WorkContext.CompID);
                                if (headCtegoryTempalte != null && !string.IsNullOrWhiteSpace(headCtegoryTempalte.id) && headCtegoryTempalte.state == 1)
                                {
                                    tempCode = headCtegoryTempalte.temp_code;
                                    isFinishCategoryMsg = true;
                                }
                                else
                                {
                                    isFinishCategoryMsg = false;
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // A lookup failure is logged, and the flags keep whatever was set before
                        // the exception, so the push-template path can still run.
                        LoggerHelper.Error("查询类目消息模板失败:" + ex.Message, ex);
                    }

                    // The two ways are independent, so a customer can receive both messages when
                    // both templates are enabled.
                    if (isFinishWxPushMsg || isFinishCategoryMsg)
                    {
                        #region 第一种方式，上层组织好消息，然后发送
                        if (isFinishWxPushMsg)
                        {
                            dynamic data = new ExpandoObject();
                            data.Id = model.Id;
                            data.GoodsName = model.GoodsName;
                            data.ResDate = model.ResDate.ToString().Insert(4, "-").Insert(7, "-") + " " + model.TimeSlot;
                            data.CustomerName = model.CustomerName;
                            data.Mobile = model.Mobile;
                            data.ShopName = ShopInfoService.GetByID(model.ShopID).ShopName;
                            // The member DTO, when given, is copied into a MemCard by matching
                            // property names. An rt.errcode other than 0 becomes the method's
                            // return text.
                            ErrorMessage rt = msgTemplateService.GetWaChartNew(data, "YYCGTZ", memModel == null ? null : (MemCard)new MemCard().InjectFrom(memModel), model.OpenID, wx.Token, wx.TempCode, null);
                            if (rt.errcode != 0)
                            {
                                msg = rt.ChineseMessage;
                            }
                        }
                        #endregion

                        #region 第二种方式，采用类目模板发送
                        try
                        {
                            // Card, level and account are read fresh by MemID rather than taken
                            // from memModel.
                            if (isFinishCategoryMsg && !string.IsNullOrWhiteSpace(model.OpenID))
                            {
                                // 根据会员id获取会员卡
                                var memCard = _MemCardRepository.Find(s => s.Id == model.MemID);
                                // 会员等级
                                var memberLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}'", memCard.LevelID));
                                var memberAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memCard.Id, true);
                                var model1 = new SendCategoryTemplateDto();
                                model1.CardName = memCard.CardName;
                                // Sex 0 and 1 map to two labels, and any other value maps to a
                                // third.
                                model1.Sex = memCard.Sex == 0 ? "女" : (memCard.Sex == 1 ? "男" : "保密");
                                model1.CardID = memCard.CardID;
                                // Keeps the last three characters of the card number, or the whole
                                // number when it has three or fewer.
                                model1.EndCardID = memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID; // 尾号
                                model1.PlateNumber = memCard.PlateNumber;
                                model1.LevelName = memberLevel == null ? "" : memberLevel.LevelName;
                                model1.Point = memberAccount.Point;
                                model1.Money = memberAccount.Money;
                                model1.ShopName = _WorkContext.ShopName;
                                model1.AppointmentApplicationTime = DateTime.Now.ToLongValue();
                                // Builds a 14-digit yyyyMMddHHmmss value. For TimeSlot
                                // 09:30-10:00, the start 09:30 becomes 09:30:00, the colons are
                                // removed to give 093000, and this is appended to the eight-digit
                                // ResDate before long.Parse.
                                string dateTime = model.ResDate.ToString() + (model.TimeSlot.Split('-')[0] + ":00").Replace(":", "");
                                model1.AppointmentArrivalTime = long.Parse(dateTime);
                                model1.AppointmentProject = model.GoodsName;
                                var wechatMessage = WxPushMsgCategoryTemplateService.SendCategoryTemplate(model1, model.OpenID, _WorkContext.OriginalAppID, "YYCGTZ", tempCode, "");
                                // A failed send is only logged, through the Redis logger, and does
                                // not change msg.
                                if (!wechatMessage.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息YYCGTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + wechatMessage.errcode.ToString() + ",msg:" + wechatMessage.ChineseMessage + "企业ID：" + _WorkContext.CompID.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception here, such as from a malformed TimeSlot or a missing
                            // card or account, is logged and swallowed, so SendMsg still returns.
                            LoggerHelper.Error("模板消息YYCGTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
                        }
                        #endregion
                    }

                }
            }
            return msg;

        }
        /// <summary>
        /// 修改订单状态
        /// </summary>
        /// <param name="inputDto">Id 和状态（Status），等</param>
        /// <returns></returns>
        public ToResultJson UpdateStatus(ReservationOrderStatus inputDto)
        {
            // Returns a ToResultJson carrying a status and a code. The early returns reject a
            // missing order, PaymentType 1 orders and orders already in status 2, all before any
            // change is made.
            ToResultJson result = new ToResultJson();
            var sourceModel = GetByID(inputDto.Id);
            if (sourceModel == null)
            {
                return new ToResultJson(0, "250001");
            }
            if (sourceModel.PaymentType == 1)
            {
                return new ToResultJson(0, "250003");
            }
            if (sourceModel.Status == 2)
            {
                return new ToResultJson(0, "301002");
            }
            //预约订单配置
            var ReservationSettingsServices = new ReservationSettingsService(_WorkContext);
            // Settings are read to decide whether a status-4 order may still change; status 2 has
            // already returned above.
            var setting = ReservationSettingsServices.Get();
            //验证预约配置设定
            if (sourceModel.Status == 4 || sourceModel.Status == 2)
            {
                if (setting.IsAllowCancelAfterPay == 0)
                {
                    return new ToResultJson(0, "250004");
                }
            }
            // The deep copy is taken before InjectFrom changes the loaded entity, so the refund
            // check and the audit log can compare the old and new status.
            var oldModel = sourceModel.DeepCopyByReflect();
            var model = sourceModel;
            // Copies matching properties from the input, such as Id and Status, onto the loaded
            // order. Modify then stamps the current user before the update is queued.
            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            _ReservationOrderRepository.Update(model);
            // Only prepaid bookings (PaymentType 2) return money to the member's balance, and only
            // when the booking turns cancelled (5 by the member, 6 by the shop): another status, or
            // a booking already cancelled, gets no second refund.
            if (model.PaymentType == 2 && model.Status != oldModel.Status && (model.Status == 5 || model.Status == 6))
            {
                var memberAccountServices = new MemberAccountService(_WorkContext);
                // With no account for the member, the status still changes but no refund is
                // recorded.
                var memberAccount = memberAccountServices.GetByMemID(model.MemID);
                if (memberAccount != null)
                {
                    MoneyLog moneyLog = new MoneyLog();
                    moneyLog.Id = IdWorker.Current.nextId();
                    moneyLog.BillCode = model.BillCode;
                    moneyLog.MemID = model.MemID;
                    // The log records the balance before, the change and the balance after. A
                    // balance of 100 and a TotalMoney of 30 give StartMoney 100, ChangeMoney 30
                    // and EndMoney 130, matching the account update below.
                    moneyLog.StartMoney = memberAccount.Money;
                    moneyLog.ChangeMoney = model.TotalMoney;
                    moneyLog.EndMoney = memberAccount.Money + model.TotalMoney;
                    moneyLog.ChangeType = 12;
                    moneyLog.ChangeInfo = "取消预约订单：" + model.BillCode;
                    moneyLog.ShopID = _WorkContext.ShopID;
                    moneyLog.Create(_WorkContext.User);
                    moneyLog.SetTenantId(_WorkContext.User);
                    _MoneyLogRepository.Create(moneyLog);
                    memberAccount.Money = memberAccount.Money + model.TotalMoney;
                    _MemberAccountRepository.Update(memberAccount);
                    //增加电子支付记录
                    var orderPayment = new OrderPayment();
                    // A payment record of the same amount is tied to the order Id with order type
                    // 15, alongside the money log.
                    orderPayment.Id = IdWorker.Current.nextId();
                    orderPayment.OrderID = model.Id;
                    orderPayment.PaymentCode = "002";
                    orderPayment.PayAmount = model.TotalMoney;
                    orderPayment.PayContent = "";
                    orderPayment.OrderType = (int)OrderPayment_OrderType.OrderPayment_OrderType15;
                    orderPayment.OrderStatus = (int)OrderPayment_OrderStatus.OrderPayment_OrderStatus1;
                    orderPayment.ShopID = _WorkContext.ShopID;
                    orderPayment.Create(_WorkContext.User);
                    orderPayment.SetTenantId(_WorkContext.User);
                    _OrderPaymentRepository.Create(orderPayment);
                }
            }
            // Commit persists the order update together with the money log, account balance and
            // payment record, so they succeed or fail together.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The audit log is written whether or not the commit succeeded, with the commit result
            // as its status.
            CreateLog(oldModel, model, ActionsType.Modify, I18n.T("预约订单管理", "zh_CN"), "", (byte)result.status);
            if (result.status == 1)
            {
                // Cache removal and the quick-pay record update run only after a successful
                // commit.
                RemoveCacheList();
                //成功之后修改掌宝收钱记录
                var shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);
                shopMerchantCodeService.LuckPayMentQuickPayEditNew(model.Id, model.BillCode, (int)OrderPayment_OrderType.OrderPayment_OrderType15, model.Source);
                return new ToResultJson(1, "000000");
            }
            else
                return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 根据ID获取单笔预约订单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ReservationOrder GetByID(string id)
        {
            // Searches only the current company's orders, since GetAll filters by CompID; returns
            // null when none matches.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }
        #endregion
        #region 缓存处理
        public IQueryable<ReservationOrder> GetAll(bool includeDelete = false)
        {
            // Reads go through GetCacheList and GetList, so callers get the repository query
            // rather than a stored copy.
            return GetCacheList();
        }



        public void RemoveCacheList()
        {
        }
        private IQueryable<ReservationOrder> GetCacheList()
        {
            // Passes the repository query straight through; no list is held between calls.
            return GetList();
        }
        private IQueryable<ReservationOrder> GetList()
        {
            // Scopes reads to the work context's CompID. The query is deferred, so filters added
            // by callers such as GetByID run together with it.
            return _ReservationOrderRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);

        }
        #endregion

    }
}

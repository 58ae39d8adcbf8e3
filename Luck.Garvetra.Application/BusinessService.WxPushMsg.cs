/*
 * Sends a WeChat template message to a member after an order event, chosen by a template key. The
 * method first requires both app IDs in the work context and a card number other than "0000". It
 * then checks a value-added service subscription read from the ValueService JSON, and looks up the
 * member's openID. Next it picks a template: the company template, a replacement from the GALVATRO
 * lookup when AuthType is 1, or HYXFTX as a fallback for XFCGTZ. It builds a per-key ExpandoObject
 * payload and hands it to GetWaChartNew, logging send failures instead of rethrowing them.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Newtonsoft.Json;
using Luck.Weixin.DTO;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 业务服务
    /// </summary>
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 微信模板消息推送
        /// </summary>
        /// <param name="model"></param>
        /// <param name="templateKey"></param>
        public void WxPushMsg(OrderLog model, MemCard member, MemberAccount memberAccount, string templateKey, MemberDaughterCard memdaucard = null)
        {
            // Nothing happens when either app ID is blank or the card is "0000". The member
            // argument is dereferenced here, so it must not be null.
            if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace( _WorkContext.OriginalAppID) && member.CardID != "0000")
            {
                // Stays true unless a subscription check below finds the service missing or
                // expired. In that case the reason is logged and nothing is sent.
                bool isopen = true;
                // With AuthType 0 the subscription is checked only for the "welrelix" agent tag. Any
                // other tag leaves isopen true and sends without a check.
                if (_WorkContext.AuthType == 0)
                {
                    if (_WorkContext.AgentTag == "welrelix")
                    {
                        // ValueService must deserialize to a list, because Find is called on the
                        // result directly.
                        var waServiceList = JsonConvert.DeserializeObject<List<WelrelixValueServiceLog>>(_WorkContext.ValueService);
                        // Because && binds tighter than ||, an entry matches when its name matches
                        // and either it belongs to the current shop with IsPermanent 2 or 3, or it
                        // has IsPermanent 0 or 1 for any shop. For example, an entry for another
                        // shop with IsPermanent 1 still matches. Find returns the first match.
                        var waService = waServiceList.Find(x => x.ServiceName == "微信通知" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1)));
                        if (waService == null)
                        {
                            LoggerHelper.Redis(_WorkContext.CompCode + "未开通微信通知增值服务");
                            isopen = false;
                        }
                        else
                        {
                            // Only IsPermanent 0 and 3 expire here. PassDate is turned into that
                            // day's 23:59:59, so a service with today's PassDate still counts as
                            // open until midnight. Types 1 and 2 never expire.
                            if ((waService.IsPermanent == 0 || waService.IsPermanent == 3) && DateTime.Parse(waService.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now)
                            {
                                LoggerHelper.Redis(_WorkContext.CompCode + "微信通知增值服务已过期");
                                isopen = false;
                            }
                        }
                    }
                }
                else
                {
                    var waServiceList = JsonConvert.DeserializeObject<List<WelrelixValueServiceLog>>(_WorkContext.ValueService);
                    // Uses the same shop and IsPermanent rule as the welrelix branch, but looks
                    // for the "会员久久" service. This branch is taken for every AuthType other than
                    // 0.
                    var waService = waServiceList.Find(x => x.ServiceName == "会员久久" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1)));
                    if (waService == null)
                    {
                        LoggerHelper.Redis(_WorkContext.CompCode + "未开通会员久久");
                        isopen = false;
                    }
                    else
                    {
                        if (waService.IsPermanent == 0 || waService.IsPermanent == 3)
                        {
                            // This expiry test compares PassDate and the current time after
                            // passing both through ToShortValue. It does not use the end-of-day
                            // string from the AuthType 0 branch.
                            if (waService.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())
                            {
                                LoggerHelper.Redis(_WorkContext.CompCode + "会员久久增值服务已过期");
                                isopen = false;
                            }
                        }
                    }
                }
                if (isopen)
                {
                    var weixinService = new WxMemberService(_WorkContext);
                    // The openID is looked up for this member under the authorizer app ID. An
                    // empty result ends the method without sending or logging.
                    var openID = weixinService.GetOpenID(member.Id, _WorkContext.AuthorizerAppID, 0);
                    string templateId = string.Empty;
                    if (!string.IsNullOrEmpty(openID))
                    {
                        var templateService = new WxPushMsgTemplateService(_WorkContext);
                        // The result is read without a null check, so GetTemplateMsg must return
                        // an object; a missing template shows up as a blank Id.
                        var templateModel = templateService.GetTemplateMsg(_WorkContext.CompID, templateKey);
                        bool flag = false;
                        #region  自定义模板替换为平台模板
                        // flag becomes true only when the company template exists and has State 1.
                        // With AuthType 1 the template is then replaced by the GALVATRO lookup,
                        // which must also have an Id, State 1 and a non-blank TempCode. Otherwise
                        // flag and templateId are cleared again.
                        if(!string.IsNullOrWhiteSpace(templateModel.Id))
                        {
                            //0：关闭 1：开启（未启用平台模板）
                            if(templateModel.State==1)
                            {
                                templateId = templateModel.TempCode;
                                flag = true;
                                if(_WorkContext.AuthType == 1)
                                {
                                    //云商（默认）
                                    templateModel = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo(templateKey,_WorkContext.CompID);
                                    if(!string.IsNullOrWhiteSpace(templateModel.Id) && templateModel.State == 1 && !string.IsNullOrWhiteSpace(templateModel.TempCode))
                                    {
                                        templateId = templateModel.TempCode;
                                        flag = true;
                                    }
                                    else
                                    {
                                        templateId = string.Empty;
                                        flag = false;
                                    }    
                                }
                            }
                        }
                        // The balance shown is Money, plus GiveMoney when the module list enables
                        // it. For example, Money 100 with GiveMoney 20 gives 120.
                        var balance = memberAccount.Money;
                        //是否启用赠送金额
                        if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount"))
                        {
                            balance += memberAccount.GiveMoney;
                        }
                        // The fallback applies only to XFCGTZ. templateKey is reassigned, so the
                        // switch below builds the HYXFTX payload. templateId is not refreshed
                        // here, because the send reads TempCode from templateModel. In the
                        // AuthType 1 case this path does not require a non-blank TempCode.
                        if (!flag || string.IsNullOrWhiteSpace(templateId))
                        {
                            //如果充值取消，替换自定义消费通知使用消费提醒平台模板
                            if (templateKey == "XFCGTZ")
                            {
                                templateKey = "HYXFTX";
                                templateModel = templateService.GetTemplateMsg(_WorkContext.CompID, templateKey);
                                flag = false;
                                if (!string.IsNullOrWhiteSpace(templateModel.Id) && templateModel.State == 1 )
                                {
                                    flag = true;
                                    if (_WorkContext.AuthType == 1)
                                    {
                                        //云商（默认）
                                        templateModel = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo(templateKey, _WorkContext.CompID);
                                        if (!string.IsNullOrWhiteSpace(templateModel.Id) && templateModel.State == 1 )
                                        {
                                            flag = true;
                                        }
                                        else
                                        {
                                            flag = false;
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        // When no usable template was found, the method returns without sending
                        // and without a log entry.
                        if (flag == true)
                        {
                            // Id is always set. The other members depend on the key, so the
                            // template formatter must only read fields its own key provides.
                            dynamic wxtempmodel = new ExpandoObject();
                            wxtempmodel.Id = model.Id;
                            switch (templateKey)
                            {
                                case "HYCZTZ":
                                    wxtempmodel.CardID = member.CardID; 
                                    wxtempmodel.PayMoney = model.TotalMoney.RemoveZero();
                                    wxtempmodel.Money = balance.RemoveZero();
                                    wxtempmodel.ShopName = _WorkContext.ShopName;
                                    wxtempmodel.CreateTime = model.CreateTime;
                                    break;
                                case "HYXFTX":
                                    wxtempmodel.CardID = member.CardID;
                                    // The amount is DiscountMoney less activity, zero, single and
                                    // coupon amounts. For example, 100 − 10 − 0.5 − 0 − 5 gives
                                    // 84.5.
                                    wxtempmodel.DiscountMoney = (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero();
                                    wxtempmodel.TotalPoint = model.TotalPoint.RemoveZero();
                                    wxtempmodel.Money = balance.RemoveZero();
                                    wxtempmodel.Point = memberAccount.Point.RemoveZero();
                                    wxtempmodel.ShopName = _WorkContext.ShopName;
                                    wxtempmodel.CreateTime = model.CreateTime;
                                    wxtempmodel.TotalMoney = model.TotalMoney.RemoveZero();
                                    // DauCardID is always present. DauCardName, SurplusQuota and
                                    // IsLimitQuota exist only when a daughter card with an Id was
                                    // passed.
                                    wxtempmodel.DauCardID = string.Empty;
                                    if (memdaucard != null && !string.IsNullOrWhiteSpace(memdaucard.Id))
                                    {
                                        wxtempmodel.DauCardID = memdaucard.DauCardID;
                                        wxtempmodel.DauCardName = memdaucard.DauCardName;
                                        wxtempmodel.SurplusQuota = memdaucard.SurplusQuota.RemoveZero();
                                        wxtempmodel.IsLimitQuota = memdaucard.IsLimitQuota;
                                    }
                                    wxtempmodel.AccountType = "";
                                    // Oil account details are added only for OrderType 10 with the
                                    // oils module enabled and a matching oils detail row.
                                    // OilsClassID "1", "2" or "3" selects the petrol, diesel or
                                    // natural gas balance. Any other value leaves AccountType
                                    // empty and OilsAccountMoney unset in this payload.
                                    if(model.OrderType == 10 && _WorkContext.SoftModuleJson.Contains("oils.oilsaccount"))
                                    {
                                        //油卡账户
                                        var oilsOrderDetailModel = this._OilsOrderDetailRepository.Find(p => p.CompID == this._WorkContext.CompID && p.OrderID == model.Id);
                                        if(oilsOrderDetailModel != null)
                                        {
                                            switch(oilsOrderDetailModel.OilsClassID)
                                            {
                                                //汽油
                                                case "1":
                                                    wxtempmodel.AccountType = "汽油账户";
                                                    wxtempmodel.OilsAccountMoney = memberAccount.PetrolMoney.RemoveZero();
                                                    break;
                                                //柴油
                                                case "2":
                                                    wxtempmodel.AccountType = "柴油账户";
                                                    wxtempmodel.OilsAccountMoney = memberAccount.DieselOilMoney.RemoveZero();
                                                    break;
                                                //天然气
                                                case "3":
                                                    wxtempmodel.AccountType = "天然气账户";
                                                    wxtempmodel.OilsAccountMoney = memberAccount.NaturalGasMoney.RemoveZero();
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                                case "XFCGTZ":
                                    wxtempmodel.CardID = member.CardID;
                                    wxtempmodel.CardName = member.CardName;
                                    wxtempmodel.DiscountMoney = (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero();
                                    wxtempmodel.TotalPoint = model.TotalPoint.RemoveZero();
                                    wxtempmodel.Money = balance.RemoveZero();
                                    wxtempmodel.ShopName = _WorkContext.ShopName;
                                    wxtempmodel.DauCardID = string.Empty;
                                    if (memdaucard != null && !string.IsNullOrWhiteSpace(memdaucard.Id))
                                    {
                                        wxtempmodel.DauCardID = memdaucard.DauCardID;
                                        wxtempmodel.DauCardName = memdaucard.DauCardName;
                                        wxtempmodel.SurplusQuota = memdaucard.SurplusQuota.RemoveZero();
                                        wxtempmodel.IsLimitQuota = memdaucard.IsLimitQuota;
                                    }
                                    //获取消费商品列表{商品名称：商品数量 ，...}
                                    List<MemWxOrderDetailDto> lstOrderDetail = new List<MemWxOrderDetailDto>();
                                    // Ordinary order lines for this company and order are copied
                                    // into the detail list first. Timed goods lines are appended
                                    // after them.
                                    var orderDetailList = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                                    if(orderDetailList != null && orderDetailList.Any())
                                    {
                                        lstOrderDetail.AddRange(orderDetailList.Select(p => new MemWxOrderDetailDto
                                        {
                                            GoodsName = p.GoodsName,
                                            Number = p.Number,
                                            Unit = p.Unit,
                                            GoodsType = p.GoodsType
                                        }).ToList());
                                    }
                                    // Each timed goods line becomes one detail entry whose Unit is
                                    // a duration text rather than a unit name.
                                    var orderGoodsTimeDetailList = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                                    if(orderGoodsTimeDetailList != null && orderGoodsTimeDetailList.Any())
                                    {
                                        foreach(var info in orderGoodsTimeDetailList)
                                        {
                                            //计算开始时间到结束时间，以小时计
                                            var startTime = DateTime.Parse(info.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                                            var endTime = DateTime.Parse(info.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                                            //时段开始结束时间之间间隔差分钟
                                            decimal Minute = (int)endTime.Subtract(startTime).TotalMinutes;
                                            string Hour = "";
                                            // Below 60 minutes only minutes are shown. From 60
                                            // upward, a whole number of hours drops the minute
                                            // part, so 120 gives "2小时". An end before the start
                                            // gives a negative count, which also falls into this
                                            // branch.
                                            if(Minute < 60)
                                                Hour = Minute.ToString() + "分钟";
                                            else
                                            {
                                                //除以60分钟，获取除以后的整数的小时，取出整数小时后的分钟，如
                                                //35分钟除以60分钟 Hour = 0 Minute = 35
                                                //100分钟除以60分钟 Hour = 1 Minute = 40
                                                decimal nHour = Math.Floor(Minute / 60);
                                                decimal mMinute = Math.Floor(Minute % 60);
                                                Hour = nHour.ToString() + "小时" + (mMinute > 0 ? mMinute.ToString() + "分钟" : "");
                                            }

                                            // Number takes RefundableQty from the timed line, not
                                            // an ordered quantity.
                                            lstOrderDetail.Add(new MemWxOrderDetailDto
                                            {
                                                GoodsName = info.GoodsName,
                                                Number = info.RefundableQty,
                                                Unit = Hour,
                                                GoodsType = info.GoodsType
                                            });
                                        }
                                    }
                                    wxtempmodel.OrderDetail = lstOrderDetail;
                                    // Both fields are preset, so they exist even without an oils
                                    // match. The labels in this branch are the bare fuel names,
                                    // while the HYXFTX branch adds "账户".
                                    wxtempmodel.AccountType = "";
                                    wxtempmodel.OilsAccountMoney = 0;
                                    if (model.OrderType == 10 && _WorkContext.SoftModuleJson.Contains("oils.oilsaccount"))
                                    {
                                        //油卡账户
                                        var oilsOrderDetailModel = this._OilsOrderDetailRepository.Find(p => p.CompID == this._WorkContext.CompID && p.OrderID == model.Id);
                                        if (oilsOrderDetailModel != null)
                                        {
                                            switch (oilsOrderDetailModel.OilsClassID)
                                            {
                                                //汽油
                                                case "1":
                                                    wxtempmodel.AccountType = "汽油";
                                                    wxtempmodel.OilsAccountMoney = memberAccount.PetrolMoney.RemoveZero();
                                                    break;
                                                //柴油
                                                case "2":
                                                    wxtempmodel.AccountType = "柴油";
                                                    wxtempmodel.OilsAccountMoney = memberAccount.DieselOilMoney.RemoveZero();
                                                    break;
                                                //天然气
                                                case "3":
                                                    wxtempmodel.AccountType = "天然气";
                                                    wxtempmodel.OilsAccountMoney = memberAccount.NaturalGasMoney.RemoveZero();
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                                // These keys, and any key not listed, send a payload that holds
                                // only Id, because the switch has no default branch.
                                case "HYXCTZ":
                                    break;
                                case "HYLPDHTZ":
                                    // ExcPoint is taken from DiscountMoney. GiftList joins the
                                    // goods names of the order lines with single spaces.
                                    wxtempmodel.ExcPoint = model.DiscountMoney.RemoveZero();
                                    wxtempmodel.Money = balance.RemoveZero();
                                    wxtempmodel.Point = memberAccount.Point.RemoveZero();
                                    wxtempmodel.CreateTime = model.CreateTime;
                                    wxtempmodel.GiftList = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).Select(p => p.GoodsName).ToArray().Join(" ");
                                    break;
                                case "HYMMXGTZ":
                                    break;
                                case "HYXXBGTZ":
                                    break;
                                case "HYJCXFTZ":
                                    break;
                                case "HYYHQZS":
                                    break;
                            }

                            try
                            {
                                // The token and TempCode come from templateModel, not from
                                // templateId. An empty order remark is passed as null.
                                ErrorMessage errorMessage = templateService.GetWaChartNew(wxtempmodel, templateKey, member, openID, templateModel.Token, templateModel.TempCode, string.IsNullOrEmpty(model.Remark) ? null : model.Remark);
                                // A non-success reply is logged with its error code and message. A
                                // thrown exception is caught and logged with the template code, so
                                // neither case reaches the caller.
                                if (!errorMessage.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息HYCZTZ发送失败,CompCode:" + _WorkContext.CompCode + ",openId:" + openID + ",code:" + errorMessage.errcode + ",msg:" + errorMessage.ChineseMessage);
                                }
                            }
                            catch
                            {
                                LoggerHelper.Error("模板消息HYCZTZ发送失败模板ID:" + templateModel.TempCode + "CompCode:" + _WorkContext.CompCode + ",openId:" + openID, null);
                            }
                        }
                    }
                }
            }
        }
    }
}

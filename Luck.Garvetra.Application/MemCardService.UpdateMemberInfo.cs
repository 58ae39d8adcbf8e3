/*
 * Updates one member card of the current company from an input DTO, writes its custom field
 * values, and commits both with a single unit-of-work commit. A snapshot of the card from before
 * the edit and the edited state go to CreateLog together with the commit outcome. Only after a
 * successful commit does it copy a changed card name onto cards that list this card as referer. It
 * then sends a templated SMS when the level changed and a WeChat template push when the context
 * has app IDs and the member has an OpenID, all inside one catch-all block, so notification
 * failures are only logged and never change the returned result.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using static Dapper.SqlMapper;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
    /// <summary>
    /// Returns status SUCCESS or ERROR, with code "009901" when no card matches the Id within the
    /// current CompID and "009902" when the commit fails.
    /// </summary>
    private ToResultJson UpdateMemberInfo(MemCardInputDto inputDto)
        {
            // The lookup is scoped to the company, so an Id that belongs to another company yields
            // null and returns the "009901" error.
            var Model = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
            if (Model == null)
            {
                return new ToResultJson(ResultCode.ERROR, "009901");
            }
            bool IsChangeCardname = false;
            // The name is compared before Model is overwritten below, because the flag later
            // drives the referer-name update.
            if (!inputDto.CardName.Equals(Model.CardName))
            {
                IsChangeCardname = true;
            }

            #region  日志*****
            // The existing custom field values are loaded once; they are the "before" half of the
            // log and the lookup that decides between create and update below.
            var _Model_CustomFieldValue = _CustomFieldValueRepository.Get(p => p.CompID == _WorkContext.CompID && p.ModelID == Model.Id && p.CustomType == (int)CustomTypeEnum.会员);
            // Model is mutated in place further down, so the deep copy is what keeps the pre-edit
            // state; _after holds that earlier state and is passed as CreateLog's first argument.
            dynamic _after = new { Model = Model.DeepCopyByReflect(), Model_CustomFieldValue = _Model_CustomFieldValue };
            #endregion
            #region 客户自定义字段
            var _classObj = new CustomFieldsService(_WorkContext);
            var fieldRes = _classObj.GetCustomFields(CustomTypeEnum.会员);
     
          
            #endregion
            //用于判断会员等级是否发生改变(发生改变推送消息)
            if (string.IsNullOrEmpty(inputDto.LevelID))
            {
                // An empty LevelID means "keep the current level". With stored level "A" and input
                // "", LevelID becomes "A" and isLevelHandle is false, so no level SMS is sent.
                inputDto.LevelID = Model.LevelID;
            }
            bool isLevelHandle = Model.LevelID != inputDto.LevelID;
            // Saved before the level is overwritten so the SMS can name the old level.
            var oldLevelId = Model.LevelID;

            // These fields are copied unconditionally, so null or empty input values overwrite
            // stored ones, unlike SwingCardPoint and ShopID, which are only applied when
            // non-empty.
            Model.CardName = inputDto.CardName;
            Model.Mobile = inputDto.Mobile;
            Model.Sex = inputDto.Sex;
            Model.BirthdayType = inputDto.BirthdayType;
            Model.BirthdayYear = inputDto.BirthdayYear;
            Model.BirthdayMonth = inputDto.BirthdayMonth;
            Model.BirthdayDay = inputDto.BirthdayDay;
            Model.LevelID = inputDto.LevelID;
            Model.IdentityCode = inputDto.IdentityCode;
            Model.Address = inputDto.Address;
            Model.Remark = inputDto.Remark;
            Model.Avatar = inputDto.Avatar;
            Model.PlateNumber = inputDto.PlateNumber;
            if (!string.IsNullOrEmpty(inputDto.SwingCardPoint))
            {
                // Convert.ToInt32 throws on non-numeric text, and nothing catches it here, so the
                // method exits before Update or any commit runs.
                Model.SwingCardPoint = Convert.ToInt32(inputDto.SwingCardPoint);
            }
            if (!string.IsNullOrEmpty(inputDto.ShopID))
            {
                Model.ShopID = inputDto.ShopID;
            }
            Model.OutCardID = inputDto.OutCardID;
            Model.Modify(_WorkContext.User);
            _MemCardRepository.Update(Model);

            //处理会员自定义字段
            if (inputDto.CustomFields != null && inputDto.CustomFields.Any())
            {
                foreach (var item in inputDto.CustomFields)
                {
                    // Existing values are matched by CustomID. Where none matches, a new row is
                    // created with an Id from IdWorker.
                    var o = _Model_CustomFieldValue.FirstOrDefault(p => p.CustomID == item.CustomID);
                    if (o == null)
                    {
                        o = new CustomFieldValue();
                        // InjectFrom copies same-named properties from the input item, so Id,
                        // ModelID and CompID are assigned afterwards to override whatever the item
                        // carried.
                        o.InjectFrom(item);
                        o.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                        o.ModelID = Model.Id;
                        o.CompID = _WorkContext.CompID;
                        _CustomFieldValueRepository.Create(o);
                    }
                    else
                    {
                        // ModelID and CompID are reassigned after injection for the same reason,
                        // so an existing row stays tied to this card and company.
                        o.InjectFrom(item);
                        o.ModelID = Model.Id;
                        o.CompID = _WorkContext.CompID;
                        _CustomFieldValueRepository.Update(o);
                    }
                }
            }
            var _result = new ToResultJson(ResultCode.SUCCESS, "000000");
            // The code stays "000000" here; only status reflects the commit's boolean result, and
            // the failure branch at the end replaces the code.
            _result.status = _UnitOfWork.Commit() == true ? ResultCode.SUCCESS : ResultCode.ERROR;

            #region 日志*****
            // The log is written whether or not the commit succeeded, with the status cast to
            // byte. Its after-state uses the input custom fields, not the saved entities.
            CreateLog(_after, new { Model = Model, Model_CustomFieldValue = inputDto.CustomFields }, ActionsType.修改, "会员管理".T(), string.Format("修改会员【{0}】信息", Model.CardID), (byte)_result.status);
            #endregion
            if (_result.status == ResultCode.SUCCESS)
            {
                _result.msg = "修改成功".T();
                if (IsChangeCardname)
                {
                    // Only non-deleted cards of the same company whose RefererCardID equals this
                    // CardID are updated. The second Commit's result is ignored and does not
                    // affect _result.
                    var UpCardReResult = _MemCardRepository.Get(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0 && m.RefererCardID == Model.CardID);
                    foreach (var Model2 in UpCardReResult)
                    {
                        Model2.RefererName = Model.CardName;
                        _MemCardRepository.Update(Model2);
                    }
                    _UnitOfWork.Commit();
                }


                //  执行发送短信
                try
                {
                    var classObjSms = new SMSMsgTemplateService(_WorkContext);
                    var result = classObjSms.GetTemplateMsg("HYSJJTZ");
                    // The SMS goes out only when the level changed and the template is enabled.
                    if (isLevelHandle && result.IsAble == (int)YesOrNo.Yes)
                    {
                        var sendDic = new Dictionary<string, string>();
                        sendDic.Add("姓名".T() ?? "", Model.CardName);
                        sendDic.Add("性别".T() ?? "", Model.Sex == 0 ? "女士" : "先生");
                        sendDic.Add("卡号".T() ?? "", Model.CardID);
                        // The last three characters of the card number: "100234" gives "234",
                        // while "12" is used whole.
                        sendDic.Add("卡片尾号".T() ?? "", Model.CardID.Length > 3 ? Model.CardID.Substring(Model.CardID.Length - 3) : Model.CardID);
                        // Any exception from these lookups jumps to the catch below and also skips
                        // the WeChat push that follows.
                        sendDic.Add("旧等级".T() ?? "", new MemberLevelService(_WorkContext).GetByID(oldLevelId).LevelName);
                        sendDic.Add("新等级".T() ?? "", new MemberLevelService(_WorkContext).GetByID(Model.LevelID).LevelName);
                        sendDic.Add("当前时间".T() ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var ShopInfo = new ShopInfoService(_WorkContext).GetByID(Model.ShopID);
                        sendDic.Add("店面".T() ?? "", ShopInfo.ShopName);
                        var classObj = new SmsSendHelper(_WorkContext);
                        classObj.SendSysSMS("HYSJJTZ", sendDic, Model.Mobile);
                    }


                    //推送消息
                    if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        var LOLDClassObject = new WxMemberService(_WorkContext);
                        var memberOpenID = LOLDClassObject.GetOpenID(Model.Id, _WorkContext.AuthorizerAppID);
                        if (!string.IsNullOrWhiteSpace(memberOpenID))
                        {
                            var WxPushMsgTemplateService = new WxPushMsgTemplateService(_WorkContext);
                            var CodeKey = "HYXXBGTZ";
                            var WxPushMsgTemplateResult = WxPushMsgTemplateService.GetTemplateMsg(_WorkContext.CompID, CodeKey);
                            bool canPush = false;
                            if (!string.IsNullOrWhiteSpace(WxPushMsgTemplateResult.Id) && WxPushMsgTemplateResult.State == (int)Core.YesOrNo.Yes)
                            {
                                //授权企业公众号 & 开启
                                canPush = true;
                                // Under self configuration, the company-level template is replaced
                                // by the one from the other service, which must exist and be
                                // enabled itself. Its Token and TempCode are then the ones used
                                // for sending.
                                if (_WorkContext.AuthType == (int)AuthTypes.自主配置)
                                {
                                    //授权企业公众号 & 自主配置 获取会员自身公众号配置的模板消息
                                    WxPushMsgTemplateResult = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo(CodeKey, _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(WxPushMsgTemplateResult.Id) && WxPushMsgTemplateResult.State == (int)Core.YesOrNo.Yes)
                                    {
                                        //授权企业公众号 & 自主配置 & 开启状态
                                        canPush = true;
                                    }
                                    else
                                    {
                                        canPush = false;
                                    }
                                }
                            }
                            if (canPush)
                            {
                                ErrorMessage notifyResult = WxPushMsgTemplateService.GetWaChartNew(null, CodeKey,Model, memberOpenID, WxPushMsgTemplateResult.Token, WxPushMsgTemplateResult.TempCode, "会员基础信息修改");
                                if (!notifyResult.IsSuccess)
                                {
                                    // A failed push is only logged; the result already returned as
                                    // success is unchanged.
                                    LoggerHelper.Redis("模板消息" + CodeKey + "发送失败,code:" + notifyResult.errcode.ToString() + ",msg:" + notifyResult.ChineseMessage);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One catch covers both the SMS and the push, so errors are logged without
                    // altering the successful result.
                    LoggerHelper.Error(ex.Message, ex);
                }

            }
            else
            {
                // A failed commit reports "009902", which differs from the "009901" used for a
                // missing card.
                _result.code = "009902";
                _result.msg = "修改失败".T();
            }
            return _result;
        }

    }
}

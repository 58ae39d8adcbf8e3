/*
 * Builds the WeChat marketing status shown for the current company and shop, and removes the
 * company's WeChat authorization. FindWechartMarketingInfo loads the company record and its
 * value-service logs. It sets the membership, push, card, mall and gift-card flags from logs that
 * are either shop-level for the current shop or company-level. When the company has an
 * OriginalAppID it also fills the official-account profile, and it always finishes with the
 * agent's contact details. SelectGALVATRO chooses between the full and query editions of the
 * membership service and sets the membership flags from the company's stored service state, while
 * DeleteCompAuthorizeInfo unlinks the account, refreshes the cached company info and logs the
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.IRepository;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Data;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Every method works on the company and shop held in the ChainWorkContext passed to the base
    /// class, and creates a new CompService for each lookup.
    /// </summary>
    public class WechartMarketingService : Luck.Garvetra.Application.ServiceBase
    {

        public WechartMarketingService(ChainWorkContext _WorkContext) : base(_WorkContext) { }

        /// <summary>
        /// Always returns a DTO, even when the company record is missing; in that case only CompID,
        /// IsAuthorize 0 and the agent contact fields are set.
        /// </summary>
        public WechartMarketingDto FindWechartMarketingInfo()
        {
            WechartMarketingDto model = new WechartMarketingDto();
            model.IsAuthorize = 0;
            model.CompID = _WorkContext.CompID;
            // A null record skips every flag and profile step and goes straight to the agent
            // contact details.
            var compinfo = new Luck.Server.Application.CompService().GetCompInfoByCode(_WorkContext.CompCode);
            if (compinfo != null)
            {
                // These are the logs for all of the company's shops and services, narrowed by the
                // predicates below. In every predicate && binds tighter than ||, so a log
                // qualifies when it is a shop-level type for the current ShopID or a company-level
                // type for any shop.
                var comps = new Luck.Server.Application.CompService().GetCompValueServiceLogs(compinfo.ID, compinfo.AgentTag);

                // Without an OriginalAppID the account is not linked, and the flags come only from
                // the membership logs.
                if (string.IsNullOrEmpty(compinfo.OriginalAppID))
                {
                    // Either edition of the membership service passes this test; SelectGALVATRO
                    // then decides which of them counts.
                    if (comps != null && comps.Any(p => ((p.ServiceName == "会员久久" || p.ServiceName == "会员久久查询版") && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))))
                    {
                        // The returned log is dereferenced without a null check. Reaching here
                        // means the Any above matched at least one membership log, so SelectGALVATRO
                        // finds either the full or the query edition.
                        var logInfo = SelectGALVATRO(comps, compinfo.OriginalAppID, ref model);
                        // The full edition turns on both push and card, while the query edition
                        // turns on only the card.
                        if (logInfo.ServiceName == "会员久久")
                        {
                            model.IsHaveWeChatPush = 1;
                            model.IsHaveWechatCard = 1;
                        }
                        else
                        {
                            model.IsHaveWeChatPush = 0;
                            model.IsHaveWechatCard = 1;
                        }
                    }
                    else
                    {
                        // With no qualifying membership log, the service is reported as absent and
                        // expired, and the push and card flags keep their initial values.
                        model.IsHaveMemjiujiu = 0;
                        model.IsMemjiujiuExpire = 1;
                    }
                }
                else
                {

                    // AuthType 1 gets the same log-based flags as an unlinked account. The
                    // difference is that SelectGALVATRO now receives a non-empty OriginalAppID,
                    // which changes how its expired state 2 is reported.
                    if (compinfo.AuthType == 1)
                    {
                        if (comps != null && comps.Any(p => ((p.ServiceName == "会员久久" || p.ServiceName == "会员久久查询版") && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))))
                        {
                            var logInfo = SelectGALVATRO(comps, compinfo.OriginalAppID, ref model);
                            if (logInfo.ServiceName == "会员久久")
                            {
                                model.IsHaveWeChatPush = 1;
                                model.IsHaveWechatCard = 1;
                            }
                            else
                            {
                                model.IsHaveWeChatPush = 0;
                                model.IsHaveWechatCard = 1;
                            }
                        }
                        else
                        {
                            model.IsHaveMemjiujiu = 0;
                            model.IsMemjiujiuExpire = 1;
                        }
                    }
                    else
                    {
                        // These two agent tags get push and card without any log check, and their
                        // membership flags are left untouched.
                        if (compinfo.AgentTag == "luck" || compinfo.AgentTag == "ruijie")
                        {
                            model.IsHaveWeChatPush = 1;
                            model.IsHaveWechatCard = 1;
                        }
                        else if (model.IsHaveMemjiujiu != 0 && model.IsMemjiujiuExpire != 1 && comps != null && comps.Any(p => ((p.ServiceName == "会员久久" || p.ServiceName == "会员久久查询版") && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))))
                        {
                            if (comps != null && comps.Any(p => (p.ServiceName == "微信通知" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))))
                            {
                                var weChatPushCompLog = comps.Where(p => (p.ServiceName == "微信通知" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))).FirstOrDefault();
                                // A log is valid when its type is permanent, or when it is
                                // time-limited with a positive PassDate whose day has not yet
                                // ended. Because the time is pinned to 23:59:59, the service stays
                                // valid through the whole expiry day. A log that is found but
                                // expired leaves IsHaveWeChatPush unchanged.
                                if (weChatPushCompLog != null && (weChatPushCompLog.IsPermanent == (int)PermanentType.ShopPermanent || weChatPushCompLog.IsPermanent == (int)PermanentType.CompPermanent || (weChatPushCompLog.PassDate > 0 && DateTime.Parse(weChatPushCompLog.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now)))
                                {
                                    model.IsHaveWeChatPush = 1;
                                }
                            }
                            else
                            {
                                // Push is off only when no qualifying push log exists at all.
                                model.IsHaveWeChatPush = 0;
                            }

                            // Only the agent account "sunmi" has its card flag checked against
                            // logs; every other account gets the card on this path.
                            if (compinfo.AgentAccount == "sunmi")
                            {
                                // For accounts other than the "welrelix" tag, this test passes
                                // whenever comps is non-null. The card flag then rests on whether
                                // a valid "微信会员卡" log exists.
                                if (comps != null && (compinfo.AgentTag != "welrelix" || comps.Any(p => (p.ServiceName == "微信会员卡" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll))))))
                                {
                                    // FirstOrDefault takes the first qualifying log in list order,
                                    // so when several exist only that one is validated.
                                    var wechatCardLog = comps.Where(p => (p.ServiceName == "微信会员卡" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))).FirstOrDefault();
                                    if (wechatCardLog != null && (wechatCardLog.IsPermanent == (int)PermanentType.ShopPermanent || wechatCardLog.IsPermanent == (int)PermanentType.CompPermanent || (wechatCardLog.PassDate > 0 && DateTime.Parse(wechatCardLog.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now)))
                                    {
                                        model.IsHaveWechatCard = 1;
                                    }
                                    else
                                    {
                                        model.IsHaveWechatCard = 0;
                                    }
                                }
                                else
                                {
                                    model.IsHaveWechatCard = 0;
                                }
                            }
                            else
                            {
                                model.IsHaveWechatCard = 1;
                            }
                        }
                        else
                        {
                            model.IsHaveMemjiujiu = 0;
                            model.IsMemjiujiuExpire = 1;
                        }
                    }
                }

                // The role permission grants the micro mall outright, and the log check runs only
                // as a fallback.
                if (_WorkContext.RolePermissions.Contains("wechat.mall"))
                {
                    model.IsHaveMicoMall = 1;
                }
                else
                {

                    if (comps != null && comps.Any(p => (p.ServiceName == "微商城" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))))
                    {
                        var microMall = comps.Where(p => (p.ServiceName == "微商城" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))).FirstOrDefault();
                        // This uses the same validity rule as the push check. On failure nothing
                        // is written, so IsHaveMicoMall keeps its initial value.
                        if (microMall != null && (microMall.IsPermanent == (int)PermanentType.ShopPermanent || microMall.IsPermanent == (int)PermanentType.CompPermanent || (microMall.PassDate > 0 && DateTime.Parse(microMall.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now)))
                        {
                            model.IsHaveMicoMall = 1;
                        }
                    }
                }
                // Gift cards follow the same pattern: the permission grants them, and otherwise a
                // valid "礼品卡" log is needed.
                if (_WorkContext.RolePermissions.Contains("marketing.center.giftcard"))
                {
                    model.IsHaveGiftCard = 1;
                }
                else
                {
                    if (comps != null && comps.Any(p => (p.ServiceName == "礼品卡" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))))
                    {
                        var giftCard = comps.Where(p => (p.ServiceName == "礼品卡" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll)))).FirstOrDefault();
                        if (giftCard != null && (giftCard.IsPermanent == (int)PermanentType.ShopPermanent || giftCard.IsPermanent == (int)PermanentType.CompPermanent || (giftCard.PassDate > 0 && DateTime.Parse(giftCard.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now)))
                        {
                            model.IsHaveGiftCard = 1;
                        }
                    }
                }

                // Profile and authorization details are filled only for a linked account, with the
                // company record supplying the starting values.
                if (!string.IsNullOrEmpty(compinfo.OriginalAppID))
                {
                    model.IsAuthorize = 1;
                    model.CompName = compinfo.CompName;
                    model.NickName = compinfo.NickName;
                    model.QRCode = compinfo.QRCode;
                    model.VerifyType = compinfo.VerifyType;
                    model.ServiceType = compinfo.ServiceType;
                    model.PrincipalName = compinfo.PrincipalName;
                    model.Alias = compinfo.Alias;
                    model.AuthType = compinfo.AuthType;
                    // The membership company ID starts from this lookup and is replaced by the
                    // agent's MemjiujiuCompID when the agent has a non-zero one.
                    var memjiujiucompid = new Luck.Server.Application.CompService().GetMemjiujiuCompID(_WorkContext.CompID);
                    if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
                    {
                        var agent = new Luck.Server.Application.CompService().GetAgentByAccount(_WorkContext.AgentAccount);

                        if (agent != null && agent.MemjiujiuCompID != 0)
                        {
                            memjiujiucompid = agent.MemjiujiuCompID.ToString();
                        }
                    }
                    // For AuthType 1 the displayed profile comes from the WeChat authorization of
                    // the membership company. Without a record whose Id is positive, the account
                    // is reported as not authorized, although the profile fields copied above
                    // remain.
                    if (model.AuthType == 1)
                    {
                        var json = new Luck.Server.Application.CompService().GetCompWxAuthInfo(Convert.ToInt32(memjiujiucompid));
                        if (json != null && json.Id > 0)
                        {
                            model.NickName = json.NickName;
                            model.QRCode = json.QRCode;
                            model.VerifyType = json.VerifyType;
                            model.ServiceType = json.ServiceType;
                            model.PrincipalName = json.PrincipalName;
                            model.Alias = json.Alias;
                            model.AuthPlat = json.AuthPlat;
                        }
                        else
                        {
                            model.IsAuthorize = 0;
                        }
                    }
                    // A company that is itself the membership company is reported as AuthType 2,
                    // overriding the value copied from compinfo.
                    if (_WorkContext.CompID.ToString() == memjiujiucompid)
                    {
                        model.AuthType = 2;
                    }
                    // Test accounts and companies with a non-zero CompType are marked as not
                    // deletable; DeleteCompAuthorizeInfo refuses the same accounts unless isDD is
                    // true.
                    if (compinfo.IsTest == 1 || compinfo.CompType != 0)
                    {
                        model.IsDeleteWeChat = 0;
                    }
                    var roles = new MasterRoleService(_WorkContext).GetRolePermissionsByClient();

                    // The permissions are joined with commas and searched as text, so any
                    // permission whose name contains this string also matches.
                    if (roles.ListToString(",").Contains("reservation.manager.technician"))
                    {
                        model.isHaveAppointment = 1;     //预约签到开通状态  1是开通  0是未货去开通
                    }

                    // The field starts empty so it is set even when no card exists or its Id is
                    // blank.
                    model.WeChatCardUrl = "";

                    var weChatCard = new WxCardPackageService(_WorkContext).GetWeChatCardInfo();
                    if (weChatCard != null && !string.IsNullOrWhiteSpace(weChatCard.Id))
                    {
                        string weChatCardUrl = "";
                        // The activation URL comes back through the out parameter.
                        Luck.Weixin.Application.WxApiHelper.ActivateGetUrl(_WorkContext.CompID, weChatCard.card_id, weChatCard.card_id, out weChatCardUrl);
                        model.WeChatCardUrl = weChatCardUrl;
                    }
                }
            }

            // Without an agent account, the "official" agent record supplies the contact details;
            // this step runs even when the company record was not found.
            var agentAccount = string.IsNullOrWhiteSpace(_WorkContext.AgentAccount) ? "official" : _WorkContext.AgentAccount;

            // 取代理商信息
            var agentInfo = new Luck.Server.Application.CompService().GetAgentByAccount(agentAccount);
            // This is the base address for agent QR-code images. With the empty default, the
            // result is just a path starting with a slash.
            string qrCodeUrl = Configs.AppSettingsValue("QrCodeSkinUrl", "");
            if (agentInfo != null)
            {
                model.HotLine = agentInfo.HotLine;
                model.CustomerQQ = agentInfo.CustomerQQ;
                model.QrCode = "";
                if (!string.IsNullOrWhiteSpace(agentInfo.QrCode))
                    model.QrCode = qrCodeUrl + "/" + agentInfo.QrCode;
            }
            else
            {
                // These fixed contacts are used when no agent record is found.
                model.HotLine = "4000-000-000";
                model.CustomerQQ = "10000000";
                model.QrCode = "";
            }

            return model;

        }

        /// <summary>
        /// 删除三方平台,接口授权关系
        /// </summary>
        public ToResultJson DeleteCompAuthorizeInfo(bool isDD = false)
        {
            // The auth type comes from the work context, not from the company record loaded next,
            // and it selects which cleanup runs below.
            var authtype = _WorkContext.AuthType;
            var compinfo = new Luck.Server.Application.CompService().GetCompInfoByCode(_WorkContext.CompCode);

            // isDD skips the guard for test accounts and non-zero CompType, which is the only
            // place compinfo is read.
            if (!isDD)
            {
                if (compinfo.IsTest == 1 || compinfo.CompType != 0)
                {
                    return new ToResultJson(0, "009901", "该账号不允许删除对接");
                }
            }

            if (authtype == 0)
            {
                // For AuthType 0 the custom menu is deleted before the authorization is removed.
                Luck.Weixin.Application.MenuHelper.Delete(_WorkContext.CompID);
            }

            var r = Luck.Weixin.Application.WxCommService.DeleteCompAuthorizeInfo(_WorkContext.CompID);

            // Cleanup runs only when the unlink reports status 1, and the cached company info is
            // refreshed so later reads get fresh company data.
            if(r.status==1)
            {
                new Luck.Server.Application.CompService().RefreshCompInfoByCode(_WorkContext.CompCode);
				try
				{
					// For AuthType 1, all template messages in both template services are
					// disabled. Any exception here is swallowed, so the unlink result is still
					// logged and returned.
					if (authtype==1)
					{
						new Luck.Garvetra.Application.WxPushMsgTemplateService(_WorkContext).EnableAllWxTempMsg((int)YesOrNo.No);
						new Luck.Garvetra.Application.WxPushMsgCategoryTemplateService(_WorkContext).EnableAllWxTempMsg((int)YesOrNo.No);
					}
				    
				}
				catch(Exception)
				{

				}
            }

           
            // The action is logged whether or not the unlink succeeded, with its status cast to a
            // byte as the outcome.
            this.CreateLog(null, null,Core.ActionsType.Changed, Core.I18n.T("删除微信对接","zh_CN"), "", (byte)r.status);
            return r;
        }

        /// <summary>
        /// Returns the membership log that applies. That is the full edition, unless it is
        /// time-limited and expired before today while a qualifying query-edition log exists. When
        /// no full-edition log qualifies, the query edition is used, and the result is null if
        /// neither qualifies.
        /// </summary>
        private Luck.Server.DTO.WelrelixValueServiceLog SelectGALVATRO(List<Server.DTO.WelrelixValueServiceLog> logList, string OriginalAppID, ref WechartMarketingDto model)
        {
            var log = logList.FirstOrDefault(p => (p.ServiceName == "会员久久" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll))));
            if (log != null)
            {
                // The expiry test compares dates only, through ToShortValue, so a log expiring
                // today still counts, and permanent types never switch to the query edition.
                if (((log.IsPermanent == (int)PermanentType.CompNoPermanentAll || log.IsPermanent == (int)PermanentType.ShopNoPermanentAll) && log.PassDate > 0 && log.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue()) && logList.Any(x => x.ServiceName == "会员久久查询版" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == (int)PermanentType.ShopPermanent || x.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (x.IsPermanent == (int)PermanentType.CompPermanent || x.IsPermanent == (int)PermanentType.CompNoPermanentAll))))
                {
                    log = logList.FirstOrDefault(p => (p.ServiceName == "会员久久查询版" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll))));

                }
            }
            else
            {
                log = logList.FirstOrDefault(p => (p.ServiceName == "会员久久查询版" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (int)PermanentType.ShopPermanent || p.IsPermanent == (int)PermanentType.ShopNoPermanentAll) || (p.IsPermanent == (int)PermanentType.CompPermanent || p.IsPermanent == (int)PermanentType.CompNoPermanentAll))));
            }
            // The flags come from the company's stored service state, not from the chosen log; the
            // log only supplies MemjiujiuPassDate.
            switch (new Luck.Server.Application.CompService().GetCompGALVATROState(_WorkContext.CompID, _WorkContext.AgentTag))
            {
                // States 0 and 4 are treated the same: the service is absent and expired.
                case 0://未开通
                case 4:

                    model.IsHaveMemjiujiu = 0;
                    model.IsMemjiujiuExpire = 1;
                    break;
                case 2://过期
                    // In the expired state, an unlinked account is reported as having no
                    // membership at all. A linked one is reported as having it but expired, with
                    // the pass date shown for time-limited logs.
                    if (string.IsNullOrEmpty(OriginalAppID))
                    {
                        model.IsHaveMemjiujiu = 0;
                        model.IsMemjiujiuExpire = 1;
                    }
                    else
                    {
                        model.IsHaveMemjiujiu = 1;
                        model.IsMemjiujiuExpire = 1;
                        if (log.IsPermanent == (int)PermanentType.CompNoPermanentAll || log.IsPermanent == (int)PermanentType.ShopNoPermanentAll)
                        {
                            model.MemjiujiuPassDate = log.PassDate.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    break;
                // State 3 sets the service as present and IsMemjiujiuExpire to 1, which matches
                // the linked expired case but leaves out the pass date.
                case 3://永久
                    model.IsHaveMemjiujiu = 1;
                    model.IsMemjiujiuExpire = 1;
                    break;
                // In the active state the service is present and not expired, and the pass date is
                // filled only for time-limited types.
                case 1://正常
                    model.IsHaveMemjiujiu = 1;
                    model.IsMemjiujiuExpire = 0;
                    if (log.IsPermanent == (int)PermanentType.CompNoPermanentAll || log.IsPermanent == (int)PermanentType.ShopNoPermanentAll)
                    {
                        model.MemjiujiuPassDate = log.PassDate.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                    }
                    break;
            }
            return log;
        }
    }
}

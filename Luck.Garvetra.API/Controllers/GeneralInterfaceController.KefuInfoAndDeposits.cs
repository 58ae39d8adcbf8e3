/*
 * Serves a set of POST actions on the general-interface controller, each wrapping its outcome in a
 * ToResultJson. Most actions read the work context stored under "ApiWorkContext" in the request
 * properties and pass it to CompService, ShopInfoService or AdvanceChargeService. The two
 * [Anonymous] actions skip the context and share login QR-code state in LuckCache under keys of
 * the form global:LoginQrCodeToken:{token}. FindLoginQrCodeToken creates such an entry, and
 * FindLoginQrCodeInfoByToken is polled to read it. GetKefuInfo picks the customer-service contact
 * and a renewal reminder from the tenant's agent tag, type, state and expiry.
 */
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using ResultCode = Luck.Server.Domain.Enumerations.ResultCode;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web.Http;
using Newtonsoft.Json;
using Luck.Server.Domain.Entities;
using Luck.Common.Extensions;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用类接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 通用轮询查询售后是否开启
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShouhouIsShow([FromBody] string param_style)
        {
            // The context comes from the request properties and is kept in the controller field
            // _WorkContext. A stored null returns BuessFail with status 0 before any service is
            // created.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                // The service builds the whole response from the agent account, agent tag and
                // company type, and it is returned unchanged.
                return new CompService().GetShouhouIsShow(_WorkContext.AgentAccount, _WorkContext.AgentTag, _WorkContext.CompType);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as CustomValidException with the data-format message.
                // The caught exception's InnerException is passed on, not the exception itself, so
                // the message is the same whatever the cause.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }


        /// <summary>
        /// 拼团配置广告
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGroupBuyAdvertView([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                // Unlike the after-sales query, this call is keyed by company ID, company code and
                // agent account.
                return new CompService().GetGroupBuyAdvertView(_WorkContext.CompID, _WorkContext.CompCode, _WorkContext.AgentAccount);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }

        /// <summary>
        /// 获取二维码唯一标识
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson FindLoginQrCodeToken([FromBody] string param_style)
        {
            // Anonymous actions cast the parameter property straight to a string dictionary. The
            // deposit actions below re-deserialize its ToString() instead.
            var dic = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            try
            {
                var oldToken = string.Empty;
                // OldToken is optional. When the key is missing, TryGetValue sets oldToken to
                // null, and the deletion step below is skipped.
                dic.TryGetValue("OldToken", out oldToken);
                var deviceSn = string.Empty;
                // DeviceSN must be present and non-empty, or the request fails with
                // ParameterError.
                if (!dic.TryGetValue("DeviceSN", out deviceSn) || string.IsNullOrEmpty(deviceSn))
                {
                    return new ToResultJson(0, ResultCode.ParameterError, "设备SN不能为空");
                }

                //如果重新获取token，则先将之前的token对应的信息删除
                if (!string.IsNullOrWhiteSpace(oldToken))
                {
                    // The key format must match the one used in FindLoginQrCodeInfoByToken
                    // exactly, or a refreshed token would leave its old entry behind.
                    var oldRedisKey = string.Format("global:LoginQrCodeToken:{0}", oldToken);
                    if (LuckCache.CacheInstance.StringExist(oldRedisKey))
                    {
                        LuckCache.CacheInstance.StringDelete(oldRedisKey);
                    }
                }

                // Sixteen bytes from the cryptographic random generator form the unique part of
                // the token.
                var tokenBytes = new byte[16];
                using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                {
                    rng.GetBytes(tokenBytes);
                }
                // BitConverter gives pairs joined by dashes, such as bytes 0x0A,0xFF giving
                // "0A-FF" and then "0aff". Sixteen bytes therefore give 32 lowercase hex
                // characters.
                var token = BitConverter.ToString(tokenBytes).Replace("-", "").ToLowerInvariant();
                // A fixed two-character suffix is appended, making a 34-character token.
                token = $"{token}{"J2"}";
                // A new token starts in the NotScan state with empty company code and master
                // account.
                var info = new LoginQrCodeDto()
                {
                    State = (int)QrCodeState.NotScan,
                    CompCode = "",
                    MasterAccount = ""
                };
                // The entry expires one minute after creation. After that, the lookup action
                // answers with its placeholder state instead of this record.
                LuckCache.CacheInstance.StringSet(string.Format("global:LoginQrCodeToken:{0}", token), Newtonsoft.Json.JsonConvert.SerializeObject(info), DateTime.Now.AddMinutes(1));
                // The client receives the token and a fixed SignalR group name.
                var data = new { Token = token, SignalRGroup = "jdhysy_scan" };
                return new ToResultJson(1, ResultCode.Success, "操作成功", data);
            }
            catch (Exception ex)
            {
                // Anonymous actions log the error and return BuessFail rather than rethrowing as
                // the context-bound actions do.
                LoggerHelper.Error("获取登录二维码唯一标识异常：" + ex.Message, ex);
                return new ToResultJson(0, ResultCode.BuessFail);
            }
        }

        /// <summary>
        /// 根据登录二维码唯一标识查询相关信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson FindLoginQrCodeInfoByToken([FromBody] string param_style)
        {
            var dic = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            try
            {
                var token = string.Empty;
                // Token is required. Missing or empty values return ParameterError.
                if (!dic.TryGetValue("Token", out token) || string.IsNullOrEmpty(token))
                {
                    return new ToResultJson(0, ResultCode.ParameterError, "二维码唯一标识不能为空");
                }

                LoginQrCodeDto info = null;
                var redisKey = string.Format("global:LoginQrCodeToken:{0}", token);
                // Existence is checked before reading. A blank cached string is treated like a
                // missing entry, so info stays null.
                if (LuckCache.CacheInstance.StringExist(redisKey))
                {
                    var cacheJsonStr = LuckCache.CacheInstance.StringGet(redisKey);
                    if (!string.IsNullOrWhiteSpace(cacheJsonStr))
                    {
                        info = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginQrCodeDto>(cacheJsonStr);
                    }
                }

                // A missing, expired or blank entry still yields a success response, carrying a
                // placeholder with State 3 and empty strings.
                if (info == null)
                {
                    info = new LoginQrCodeDto()
                    {
                        State = 3,
                        CompCode = "",
                        MasterAccount = ""
                    };
                }

                // When the state has reached Confrim, the cache entry is removed after reading.
                // This response still carries the confirmed data, but the next poll for the same
                // token gets the placeholder.
                if(info.State == (int)QrCodeState.Confrim)
                {
                    LuckCache.CacheInstance.StringDelete(redisKey);
                }

                return new ToResultJson(1, ResultCode.Success, "操作成功", info);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("查询登录二维码信息异常：" + ex.Message, ex);
                return new ToResultJson(0, ResultCode.BuessFail);
            }
        }



        /// <summary>
        /// 获取客服信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetKefuInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            // The DTO is created outside the try block, so ImageServerPath (the ImageDomain
            // setting, default empty) is set on every successful response. That includes tenants
            // whose tag matches neither branch below.
            var outDto = new KefuOutputDto();
            outDto.ImageServerPath = Configs.AppSettingsValue("ImageDomain", "");
            try
            {
                // Both an unknown company and a company with IsCustomized equal to 1 return
                // NoAccountData.
                var compInfo = new CompService().RefreshCompInfoByCode(_WorkContext.CompCode);
                if (compInfo == null)
                {
                    return new ToResultJson(0, ResultCode.NoAccountData);
                }

                if (compInfo.IsCustomized == 1)
                {
                    return new ToResultJson(0, ResultCode.NoAccountData);
                }
                // The open configuration is looked up by the company's agent tag. Only the luck
                // branch reads it, through StoreManagement.
                var openConfigInfo = WxCommService.GetWxOpenConfig(compInfo.AgentTag);
                var shopService = new ShopInfoService(_WorkContext);
                // The shop must exist for every tag, not only the branches that read its expiry. A
                // missing shop returns status 0 with a literal code string.
                var shopInfo = shopService.GetByID(_WorkContext.ShopID);
                if (shopInfo == null)
                {
                    return new ToResultJson(0, "100026");
                }

                var compServer = new CompService();
                // The luck branch tests the work context's AgentTag, while the welrelix branch
                // tests compInfo.AgentTag. If neither matches, only the image path and the final
                // flag override apply.
                if (_WorkContext.AgentTag == "luck")
                {
                    // With no agent account, the contact comes from compInfo.KefuID. If KefuID is
                    // 0 or no record is found, the contact fields stay unset.
                    if (string.IsNullOrEmpty(_WorkContext.AgentAccount))
                    {
                        if (compInfo.KefuID != 0)
                        {
                            var kefuInfo = compServer.GetCustomerInfo(compInfo.KefuID);
                            if (kefuInfo != null)
                            {
                                outDto.HotLine = "";
                                outDto.CustomerQQ = "";
                                // A null head image becomes empty. Otherwise, the fixed skin host
                                // prefix is replaced by the QrCodeSkinUrl setting.
                                outDto.HeadImage = kefuInfo.HeadImage != null ? kefuInfo.HeadImage.Replace("http://skin1.images.example", Configs.AppSettingsValue("QrCodeSkinUrl", "")) : "";
                                outDto.WechatNumber = kefuInfo.WechatNumber;
                                outDto.WechatQRCode = kefuInfo.WechatQRCode;
                                outDto.CustomerNickName = kefuInfo.NickName;
                            }
                        }
                    }
                    else
                    {
                        // With an agent account, the contact is the customer record of the
                        // company's creator (CreateUid).
                        var kefuInfo = compServer.GetCustomerInfo(compInfo.CreateUid);
                        // The agent fallback is used when there is no record, or when head image,
                        // WeChat number, QR code and nickname are all empty.
                        if (kefuInfo == null || (string.IsNullOrEmpty(kefuInfo.HeadImage) && string.IsNullOrEmpty(kefuInfo.WechatNumber) && string.IsNullOrEmpty(kefuInfo.WechatQRCode) && string.IsNullOrEmpty(kefuInfo.NickName)))
                        {
                            // A blank agent account on the company falls back to the "official"
                            // agent account.
                            var account = string.IsNullOrWhiteSpace(compInfo.AgentAccount) ? "official" : compInfo.AgentAccount;

                            var agentInfo = compServer.GetAgentByAccount(account);
                            // The agent must exist with a non-zero Id. Otherwise, no contact
                            // fields are filled.
                            if (agentInfo != null && agentInfo.Id != 0)
                            {
                                var skinUrl = Configs.AppSettingsValue("QrCodeSkinUrl", "");
                                outDto.HotLine = agentInfo.HotLine;
                                outDto.CustomerQQ = agentInfo.CustomerQQ;
                                outDto.HeadImage = outDto.ImageServerPath + "/images/service-official.png";
                                outDto.WechatNumber = "";
                                outDto.WechatQRCode = "";
                                if (!string.IsNullOrWhiteSpace(agentInfo.QrCode))
                                {
                                    // The agent's QR code path is joined to the skin URL with a
                                    // slash. A blank code leaves WechatQRCode empty.
                                    outDto.WechatQRCode = skinUrl + "/" + agentInfo.QrCode;
                                }

                                outDto.CustomerNickName = "官方客服";
                                // This clears RemindMsg, but the reminder block below overwrites
                                // it for non-Org types and for Org states 1 to 3.
                                outDto.RemindMsg = "";
                            }
                        }
                        else
                        {
                            outDto.HotLine = "";
                            outDto.CustomerQQ = "";
                            outDto.HeadImage = kefuInfo.HeadImage != null ? kefuInfo.HeadImage.Replace("http://skin1.images.example", Configs.AppSettingsValue("QrCodeSkinUrl", "")) : "";
                            outDto.WechatNumber = kefuInfo.WechatNumber;
                            outDto.WechatQRCode = kefuInfo.WechatQRCode;
                            outDto.CustomerNickName = kefuInfo.NickName;
                        }
                    }

                    // When StoreManagement is 1, the reminder uses the shop's ExpirationTime
                    // measured from the current moment. Otherwise it uses the company's ExpiryAt
                    // measured from midnight today.
                    if (openConfigInfo.StoreManagement == 1)
                    {
                        // Companies that are not of the Org type get the plain service greeting
                        // with flag 0.
                        if (compInfo.CompType != (int)CompType.Org)
                        {
                            outDto.RemindMsg = I18n.T("哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！");
                            outDto.IsOpenCustomerRemind = 0;
                        }
                        else
                        {
                            if (compInfo.State == 1)
                            {
                                var expirationTime = shopInfo.ExpirationTime.ToDateTimeByLong();
                                // One day is added so the expiry date itself still counts as
                                // usable. For example, if expiry converts to 10:00 today and it is
                                // now 16:00, tempDate is 10:00 tomorrow and the span is 0.75 days.
                                var tempDate = expirationTime.AddDays(1);
                                var tempSpanDuring = tempDate.Subtract(DateTime.Now);

                                // The fractional day count passes through CommonUtil.Precision
                                // with 2 before the comparisons and before it appears in the
                                // message.
                                var tempDays = CommonUtil.Precision(Convert.ToDecimal(tempSpanDuring.TotalDays), 2);
                                // A trial with days left gets flag 2 and the remaining count. A
                                // count of zero or less gets flag 1 with the expired-trial text.
                                if (tempDays > 0)
                                {
                                    outDto.IsOpenCustomerRemind = 2;
                                    outDto.RemindMsg = string.Format(I18n.T("哈喽，您当前登录的是试用账户，还可试用{0}天，请及时联系客服购买正式版！"), tempDays);
                                }
                                else
                                {
                                    outDto.IsOpenCustomerRemind = 1;
                                    outDto.RemindMsg = I18n.T("哈喽，您的试用账户已到期，请及时联系客服购买正式版！");
                                }
                            }
                            else if (compInfo.State == 2)
                            {
                                outDto.RemindMsg = I18n.T("哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！");
                                outDto.IsOpenCustomerRemind = 0;
                            }
                            else if (compInfo.State == 3)
                            {
                                var expirationTime = shopInfo.ExpirationTime.ToDateTimeByLong();
                                var tempDate = expirationTime.AddDays(1);
                                var tempSpanDuring = tempDate.Subtract(DateTime.Now);

                                var tempDays = CommonUtil.Precision(Convert.ToDecimal(tempSpanDuring.TotalDays), 2);
                                // State 3 uses tiers. Zero or less is expired (flag 1). Above 0 up
                                // to 15 gets a countdown with flag 2. Above 15 up to 30 gets a
                                // countdown with flag 0. More than 30 gets the greeting.
                                if (tempDays <= 0)
                                {
                                    outDto.RemindMsg = I18n.T("哈喽，您的账户已到期，请及时联系客服进行续费使用！");
                                    outDto.IsOpenCustomerRemind = 1;
                                }
                                else
                                {
                                    // For example, 10.5 days gives flag 2, 20 days gives the
                                    // countdown with flag 0, and 45 days falls through to the
                                    // greeting.
                                    if (tempDays <= 15 && tempDays > 0)
                                    {
                                        outDto.RemindMsg = string.Format(I18n.T("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！"), tempDays);
                                        outDto.IsOpenCustomerRemind = 2;
                                    }
                                    else if (tempDays <= 30 && tempDays > 15)
                                    {
                                        outDto.RemindMsg = string.Format(I18n.T("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！"), tempDays);
                                        outDto.IsOpenCustomerRemind = 0;
                                    }
                                    else
                                    {
                                        outDto.RemindMsg = I18n.T("哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！");
                                        outDto.IsOpenCustomerRemind = 0;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (compInfo.CompType != (int)CompType.Org)
                        {
                            outDto.RemindMsg = I18n.T("哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！");
                            outDto.IsOpenCustomerRemind = 0;
                        }
                        else
                        {
                            if (compInfo.State == 1)
                            {
                                var tempDate = compInfo.ExpiryAt.ToDateTimeByLong();
                                tempDate = tempDate.AddDays(1);
                                // Subtracting today's midnight gives whole-day spans when expiry
                                // is at midnight. For example, expiry at today 00:00 gives
                                // tomorrow 00:00 minus today 00:00, which is 1 day and still
                                // counts as positive.
                                var tempSpanDuring = tempDate.Subtract(DateTime.Now.Date);

                                var tempDays = CommonUtil.Precision(Convert.ToDecimal(tempSpanDuring.TotalDays), 2);
                                if (tempDays > 0)
                                {
                                    outDto.IsOpenCustomerRemind = 2;
                                    outDto.RemindMsg = string.Format(I18n.T("哈喽，您当前登录的是试用账户，还可试用{0}天，请及时联系客服购买正式版！"), tempDays);
                                }
                                else
                                {
                                    outDto.IsOpenCustomerRemind = 1;
                                    outDto.RemindMsg = I18n.T("哈喽，您的试用账户已到期，请及时联系客服购买正式版！");
                                }
                            }
                            else if (compInfo.State == 2)
                            {
                                outDto.RemindMsg = I18n.T("哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！");
                                outDto.IsOpenCustomerRemind = 0;
                            }
                            else if (compInfo.State == 3)
                            {
                                // Same three tiers as the store-managed State 3 case, but using
                                // the company's expiry measured from today's date.
                                var tempDate = compInfo.ExpiryAt.ToDateTimeByLong();
                                tempDate = tempDate.AddDays(1);
                                var tempSpanDuring = tempDate.Subtract(DateTime.Now.Date);

                                var tempDays = CommonUtil.Precision(Convert.ToDecimal(tempSpanDuring.TotalDays), 2);
                                if (tempDays <= 0)
                                {
                                    outDto.RemindMsg = I18n.T("哈喽，您的账户已到期，请及时联系客服进行续费使用！");
                                    outDto.IsOpenCustomerRemind = 1;
                                }
                                else
                                {
                                    if (tempDays <= 15 && tempDays > 0)
                                    {
                                        outDto.RemindMsg = string.Format(I18n.T("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！"), tempDays);
                                        outDto.IsOpenCustomerRemind = 2;
                                    }
                                    else if (tempDays <= 30 && tempDays > 15)
                                    {
                                        outDto.RemindMsg = string.Format(I18n.T("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！"), tempDays);
                                        outDto.IsOpenCustomerRemind = 0;
                                    }
                                    else
                                    {
                                        outDto.RemindMsg = I18n.T("哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！");
                                        outDto.IsOpenCustomerRemind = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (compInfo.AgentTag == "welrelix")
                {
                    // welrelix tenants always take the contact from KefuID, with no agent
                    // fallback. A zero or unknown ID leaves the contact fields unset.
                    if (compInfo.KefuID != 0)
                    {
                        var kefuInfo = compServer.GetCustomerInfo(compInfo.KefuID);
                        if (kefuInfo != null)
                        {
                            outDto.HotLine = "";
                            outDto.CustomerQQ = "";
                            outDto.HeadImage = kefuInfo.HeadImage != null ? kefuInfo.HeadImage.Replace("http://skin1.images.example", Configs.AppSettingsValue("QrCodeSkinUrl", "")) : "";
                            outDto.WechatNumber = kefuInfo.WechatNumber;
                            outDto.WechatQRCode = kefuInfo.WechatQRCode;
                            outDto.CustomerNickName = kefuInfo.NickName;
                        }
                    }

                    // Here the non-zero CompType test replaces the Org comparison used in the luck
                    // branch.
                    if (compInfo.CompType != 0)
                    {
                        outDto.RemindMsg = I18n.T("哈喽！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~");
                        outDto.IsOpenCustomerRemind = 0;
                    }
                    else
                    {
                        // State 1 mirrors the luck trial logic, reading the shop's expiry, with
                        // welrelix wording.
                        if (compInfo.State == 1)
                        {
                            var expirationTime = shopInfo.ExpirationTime.ToDateTimeByLong();
                            var tempDate = expirationTime.AddDays(1);
                            var tempSpanDuring = tempDate.Subtract(DateTime.Now);

                            var tempDays = CommonUtil.Precision(Convert.ToDecimal(tempSpanDuring.TotalDays), 2);
                            if (tempDays > 0)
                            {
                                outDto.IsOpenCustomerRemind = 2;
                                outDto.RemindMsg = string.Format(I18n.T("哈喽，您当前登录的是试用账户，还可试用{0}天！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~"), tempDays);
                            }
                            else
                            {
                                outDto.IsOpenCustomerRemind = 1;
                                outDto.RemindMsg = I18n.T("哈喽，您的试用账户已到期，请购买正式版继续使用！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~");
                            }
                        }
                        else
                        {
                            // Any state other than 1 is handled by ExpirationTime. A value of 0
                            // gets the greeting with flag 0, a positive value runs the day tiers,
                            // and a negative value leaves RemindMsg unset.
                            if (shopInfo.ExpirationTime == 0)
                            {
                                outDto.RemindMsg = I18n.T("哈喽！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~");
                                outDto.IsOpenCustomerRemind = 0;
                            }
                            else if (shopInfo.ExpirationTime > 0)
                            {
                                var expirationTime = shopInfo.ExpirationTime.ToDateTimeByLong();
                                var tempDate = expirationTime.AddDays(1);
                                var tempSpanDuring = tempDate.Subtract(DateTime.Now);

                                var tempDays = CommonUtil.Precision(Convert.ToDecimal(tempSpanDuring.TotalDays), 2);
                                if (tempDays <= 0)
                                {
                                    outDto.RemindMsg = I18n.T("哈喽，您的账户已到期！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~");
                                    outDto.IsOpenCustomerRemind = 1;
                                }
                                else
                                {
                                    if (tempDays <= 15 && tempDays > 0)
                                    {
                                        outDto.RemindMsg = string.Format(I18n.T("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~"), tempDays);
                                        outDto.IsOpenCustomerRemind = 2;
                                    }
                                    else if (tempDays <= 30 && tempDays > 15)
                                    {
                                        outDto.RemindMsg = string.Format(I18n.T("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~"), tempDays);
                                        outDto.IsOpenCustomerRemind = 0;
                                    }
                                    else
                                    {
                                        outDto.RemindMsg = I18n.T("哈喽！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~");
                                        outDto.IsOpenCustomerRemind = 0;
                                    }
                                }
                            }
                        }
                    }
                }

                // Final override: test companies and any company with a non-zero CompType never
                // have the reminder flag raised, whatever the branches above chose.
                if (compInfo.IsTest == 1 || compInfo.CompType != 0)
                {
                    outDto.IsOpenCustomerRemind = 0;
                }
            }
            catch (Exception ex)
            {
                // Failures inside the lookup are logged and turned into BuessFail instead of being
                // rethrown.
                LoggerHelper.Error("获取客服信息异常：" + ex.Message, ex);
                return new ToResultJson(0, ResultCode.BuessFail);
            }

            // On success, the first argument is JsonResult.Success rather than the literal 1 used
            // elsewhere in this file.
            return new ToResultJson(JsonResult.Success, ResultCode.Success, "操作成功", outDto);
        }

        /// <summary>
        /// 标记为预收款订单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson AddAdvanceChargeLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                // The raw parameter property is serialized text, deserialized into the list DTO.
                // The service's result is returned as-is.
                var model = JsonConvert.DeserializeObject<AddAdvanceChargeListDto>(Request.Properties["ApiActionParameters"].ToString());
                return new AdvanceChargeService(_WorkContext).HandleHangingOrderDeposit(model);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }

        /// <summary>
        /// 获取会员储值充值列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDepositPayList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                // No request parameters are read. The list depends only on the work context.
                return new AdvanceChargeService(_WorkContext).GetPayList();
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }

        /// <summary>
        /// 充值会员储值
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RegressionDeposit([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                var model = JsonConvert.DeserializeObject<RegressionDepositInputDto>(Request.Properties["ApiActionParameters"].ToString());
                // The deposit type is always SettlementDeposit and the last argument is an empty
                // string. A null model throws inside the try block and surfaces as
                // CustomValidException.
                return new AdvanceChargeService(_WorkContext).RegressionDeposit(model.Data, model.SourceType, (int)DepositType.SettlementDeposit, "");
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }

        /// <summary>
        /// 充值设置（会员储值结算页面、充值会员储值页面）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDepositPaySetting([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                // GoodsID and MemberID are optional, and a missing key leaves null. The id
                // argument stays an empty string.
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var id = string.Empty;
                var memberId = string.Empty;
                var goodsId = string.Empty;
                dic.TryGetValue("GoodsID", out goodsId);
                dic.TryGetValue("MemberID", out memberId);
                var list = new AdvanceChargeService(_WorkContext).GetDepositPaySetting(id, memberId, goodsId);
                // The settings are wrapped under a List property with an empty message.
                return new ToResultJson(JsonResult.Success, ResultCode.Success, "", new { List = list });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }

        /// <summary>
        /// 会员充值明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSettlementDepositLogList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }

            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var billCode = string.Empty;
                // BillCode is required. Missing or empty values return OrderAbsences.
                if (!dic.TryGetValue("BillCode", out billCode) || string.IsNullOrEmpty(billCode))
                {
                    return new ToResultJson(0, ResultCode.OrderAbsences);
                }

                var sourceType = string.Empty;
                // SourceType defaults to "0". A non-numeric value makes Convert.ToInt32 throw,
                // which is reported as CustomValidException.
                if (!dic.TryGetValue("SourceType", out sourceType) || string.IsNullOrEmpty(sourceType))
                {
                    sourceType = "0";
                }

                // The query passes 0 as the first argument and always filters on SettlementDeposit
                // for the given bill code and source type.
                var list = new AdvanceChargeService(_WorkContext).GetAdvanceChargeLogs(0, billCode, (int)DepositType.SettlementDeposit, Convert.ToInt32(sourceType));
                return new ToResultJson(JsonResult.Success, ResultCode.Success, "", new { List = list });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }

        /// <summary>
        /// 撤销充值单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RevokeAdvanceCharge([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.BuessFail);
            }
            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var id = string.Empty;
                // A missing Id key sets id to null, so both a missing and an empty Id return
                // OrderAbsences.
                dic.TryGetValue("Id", out id);
                if (string.IsNullOrEmpty(id))
                {
                    return new ToResultJson(0, ResultCode.OrderAbsences);
                }
                // The service's revocation result is returned unchanged.
                return new AdvanceChargeService(_WorkContext).RevokeAdvanceCharge(id);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException);
            }
        }
    }
}

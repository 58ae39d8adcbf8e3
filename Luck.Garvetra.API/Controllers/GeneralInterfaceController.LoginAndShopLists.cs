/*
 * Handles operator login to the store system and serves shop, operator and staff-class lookup
 * lists. LoginQyWechat maps a WeChat session to a bound operator, and LoginTrial signs in with
 * fixed trial credentials for the company code in configuration. Both logins check the company and
 * shop state, then build a ChainWorkContext with decrypted connection strings, cache an OnlineUser
 * and sync the SMS balance. They then issue a one-day JWT carrying that session id and return a
 * MasterLoginOutputDto. SynchroSmsNumber runs the same SMS balance sync from a single object
 * argument. The list actions read the ChainWorkContext stored under
 * Request.Properties["ApiWorkContext"], assign it to the _WorkContext field and query services
 * bound to it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Data.Enums;
using Newtonsoft.Json;
using Luck.Garvetra.Application;
using Luck.Garvetra.SMS;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Utility;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;
using Luck.Server.Application;
using ServiceBase = Luck.Garvetra.Application.ServiceBase;
using Luck.Weixin.Application;
using Luck.Server.DTO;
using Luck.Weixin.DTO;
using Luck.Common.Core;
using IOFile = System.IO.File;
namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {        
        /// <summary>
        /// 同步短信数量
        /// </summary>
        /// <param name="argument"></param>
        private void SynchroSmsNumber(object argument)
        {
            // The as cast gives null for any argument that is not a SynchroSmsNumberDto, and the
            // guard below then skips all work; the catch block re-checks syncDto and compInfo
            // before using them in the log text.
            var syncDto = argument as SynchroSmsNumberDto;
            try
            {
                // Nothing is synced unless the company has SMS enabled (SmsState greater than 0)
                // and both the DTO and its compInfo are present.
                if (syncDto != null && syncDto.compInfo != null && syncDto.compInfo.SmsState > 0)
                {
                    // The credential pair comes from SmsEvent when it has text, otherwise from
                    // SmsAd; the initial two-slot array is always replaced by the Split result in
                    // either branch.
                    string[] smsKeys = new string[2];
                    if (!string.IsNullOrEmpty(syncDto.compInfo.SmsEvent))
                    {
                        // Splitting on '|' turns "abc|xyz" into ["abc","xyz"]; the first segment
                        // becomes the first lookup key and the second segment the second.
                        smsKeys = syncDto.compInfo.SmsEvent.Split('|');
                    }
                    else
                    {
                        // Reached when SmsEvent is null or empty; if SmsAd is null the Split
                        // throws, and the catch below logs the failure.
                        smsKeys = syncDto.compInfo.SmsAd.Split('|');
                    }
                    // A value without '|' splits into one element and is skipped here; segments
                    // beyond the second are ignored.
                    if (smsKeys.Length >= 2)
                    {
                        // When the lookup returns an SMS account, its Balance is written through a
                        // ShopInfoService bound to the DTO's own workContext, not to any
                        // controller state.
                        var smsInfo = AppSMSService.GetSmsInfoGallery(smsKeys[0], smsKeys[1]);
                        if (null != smsInfo)
                        {
                            var shopService = new ShopInfoService(syncDto.workContext);
                            // The balance is passed together with a literal 0 as the second
                            // argument.
                            shopService.SynchroMessageNumberByShop(smsInfo.Balance, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, with the company code or an empty string, and are never
                // rethrown, so the caller gets no signal that the sync failed.
                LoggerHelper.Error("短信同步失败：\n" + (syncDto != null && syncDto.compInfo != null ? syncDto.compInfo.CompCode : ""), ex);
            }
        }

        #region 系统登录
        #region 代理通过微信小程序登录门店系统
        /// <summary>
        /// 代理通过微信小程序登录门店系统
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson LoginQyWechat([FromBody]string param_style)
        {
            // Inputs come from the request property "ApiActionParameters", cast directly to
            // Dictionary<string,string>; the string bound from the body is not read by this
            // action.
            var param = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];            
            Jscode2sessionResult model = null;
            try
            {
                // A conversion exception and a null result both end in the same "009901" response.
                model = param.ConvertToEntity<Jscode2sessionResult>();
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }
            
            var _CompService = new CompService();
            //查询绑定
            var staffQyUser = _CompService.FindBindForWechat(model);            
            if (staffQyUser == null)
            {
                return new ToResultJson(0, "990116");//您的企业微信没有绑定门店系统账号
            }
                        
            var compInfoDTO = _CompService.GetCompInfoByID(staffQyUser.CompID);
            // The checks run in order: company, then DbState, then CompStatus, then transfer log.
            // CompStatus 0 is already rejected here with "100001", so the "100002" check below
            // only catches other values (e.g. CompStatus 2 passes this line and fails there).
            if (compInfoDTO == null || compInfoDTO.SystemType != 3 || compInfoDTO.CompStatus == 0|| compInfoDTO.EmailState == 96)
            {
                return new ToResultJson(0, "100001"); //没有查到企业店铺运营平台
            }
            if (compInfoDTO.DbState != 0)
            {
                return new ToResultJson(0, "000004"); //较验未通过
            }

            if (compInfoDTO.CompStatus != 1)
            {
                return new ToResultJson(0, "100002"); //企业号不可用
            }

            // Only a transfer log whose State is 0 or 1 blocks login; no log, or any other state,
            // lets login continue.
            var transfer = _CompService.GetCompTransferLogInfo(compInfoDTO.ID);
            if (transfer != null)
            {
                if (transfer.State == 0 || transfer.State == 1) //保存或转移中
                {
                    return new ToResultJson(0, "100021"); //迁移中，该账号无法登录
                }
            }
                        
            // The context is filled field by field before any service is created, because every
            // service below is constructed from it. Each of the four connection strings decrypts
            // its own stored value and combines it with the same DBServerID.
            ChainWorkContext workContext = new ChainWorkContext();
            workContext.IsHttpAjax = WebHelper.IsAjax();
            workContext.IP = WebHelper.GetIP();
            workContext.Url = WebHelper.GetUrl();
            workContext.UrlReferrer = WebHelper.GetUrlReferrer();
            workContext.CompID = compInfoDTO.ID;
            workContext.CompCode = compInfoDTO.CompCode;
            workContext.CompName = compInfoDTO.CompName;
            workContext.AgentTag = compInfoDTO.AgentTag;
            workContext.State = compInfoDTO.State;
            workContext.SystemType = compInfoDTO.SystemType;
            workContext.ExpiryAt = compInfoDTO.ExpiryAt;
            workContext.CustomSkin = compInfoDTO.CustomSkin;
            workContext.VersionType = compInfoDTO.VersionType;
            workContext.CompUserNum = compInfoDTO.UserNum;
            workContext.DBServerID = compInfoDTO.DBServerID;
            workContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.DbInfo));
            workContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.ReadDbInfo));
            workContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.LogDbInfo));
            workContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.ReadLogDbInfo));
            workContext.SmsState = compInfoDTO.SmsState;
            workContext.SmsEvent = compInfoDTO.SmsEvent;
            workContext.SmsAd = compInfoDTO.SmsAd;
            // Source is fixed to QYWECHAT, so the switch below always takes the default arm and
            // sets ClientType to API.
            workContext.Source = LoginSource.QYWECHAT;
            switch (workContext.Source)
            {
                case LoginSource.OA:
                    workContext.ClientType = ClientTypeEnum.OA;
                    break;
                case LoginSource.WEB://兼容调用门店后台的WEB
                case LoginSource.CC_API:
                    workContext.ClientType = ClientTypeEnum.PC;
                    break;
                case LoginSource.WECHAT:
                    workContext.ClientType = ClientTypeEnum.WECHAT;
                    break;
                case LoginSource.QYWECHAT:
                default:
                    workContext.ClientType = ClientTypeEnum.API;
                    break;
            }

            // MasterService is created with the finished context; its cached list is removed
            // before the operator is read by MasterId.
            MasterService _MasterService = new MasterService(workContext);            
            _MasterService.RemoveCacheList();
            
            //获取操作员信息
            Master master = _MasterService.GetByID(staffQyUser.MasterId);
            // The configuration is looked up by the company's AgentTag and decides which expiry
            // rules apply. When it is null, neither the shop checks nor the company expiry check
            // runs.
            Luck.Server.Domain.Entities.WxOpenConfig Configs = WxCommService.GetWxOpenConfig(compInfoDTO.AgentTag);
            // shop stays null unless a configuration exists. The Type/PassDate override further
            // down needs it non-null together with StoreManagement == 1.
            ShopInfo shop = null;
            if (Configs != null)
            {
                // Shop-managed mode: the operator's shop must exist and must not have State 2. Its
                // ExpirationTime must be 0 or not earlier than the current time as a long value.
                if (Configs.StoreManagement == 1)
                {
                    shop = new ShopInfoService(workContext).GetByID(master.ShopID);
                    if (shop == null)
                    {
                        return new ToResultJson(0, "100026"); //门店信息不存在，无法登录
                    }
                    if (shop.State == 2)//系统冻结
                    {
                        return new ToResultJson(0, "100026"); //系统被冻结
                    }
                    //判断系统服务是否过期
                    if (shop.ExpirationTime < DateTimeExtension.ToLongValue(DateTime.Now))
                    {
                        // An ExpirationTime of 0 is always less than now, but this test lets it
                        // through, so 0 acts as no expiry limit.
                        if (shop.ExpirationTime != 0)
                        {
                            return new ToResultJson(0, "100027"); //系统服务已过期
                        }
                    }
                }
                else
                {
                    // In the other mode a missing shop is allowed and only IsDelete == 1 rejects.
                    // Expiry is then judged on the company's ExpiryAt, and only when the company
                    // State is not 2.
                    shop = new ShopInfoService(workContext).GetByID(master.ShopID);
                    if (shop != null && shop.IsDelete == 1)
                    {
                        return new ToResultJson(0, "100033"); //系统被冻结
                    }
                    if (compInfoDTO.State != 2)
                    {
                        //判断系统服务是否过期
                        if (compInfoDTO.ExpiryAt.ToDateTimeByLong().Date < DateTime.Now.Date)
                        {
                            return new ToResultJson(0, "100010");//系统服务已过期
                        }
                    }
                }
            }
            //查询企业微信角色
            var staffMaster = new StaffMasterService(workContext).GetByMaster(staffQyUser.MasterId);
            if (staffMaster != null && !String.IsNullOrWhiteSpace(staffMaster.openid))
            {
                if (staffMaster.Role <= 0)
                {
                    return new ToResultJson(0, "990118");//您没有权限登录系统
                }                    
            }
            else
            {
                return new ToResultJson(0, "990115");
            }
          
            
            //设置当前在线用户

            OnlineUser online = new OnlineUser()
            {
                UID = master.Id,
                CompID = compInfoDTO.ID,
                GuidSession = Guid.NewGuid().ToString("N"),
                CreateTime = DateTime.Now,
            };
            // The session is stored in the "onlineusers" cache under
            // "{CompID}_{MasterId}_qywechat"; company 12 and operator 7 give "12_7_qywechat". The
            // 32-character GUID ("N" format) generated above is also the JWT SessionId.
            LuckCache.CacheInstance.Set<OnlineUser>("onlineusers", string.Format("{0}_{1}_qywechat", compInfoDTO.ID,master.Id), online);
            workContext.User = online;            
            workContext.RoleID = master.RoleId;

            // 同步短信数量
             if (null != compInfoDTO)
            {
                // Repeats the SMS balance sync of SynchroSmsNumber inline, using the context built
                // for this login.
                if (compInfoDTO.SmsState > 0)
                {
                    string[] daArr = new string[2];
                    if (!string.IsNullOrEmpty(compInfoDTO.SmsEvent))
                    {
                        daArr = compInfoDTO.SmsEvent.Split('|');
                    }
                    else
                    {
                        daArr = compInfoDTO.SmsAd.Split('|');
                    }
                    var _SmsInfo = AppSMSService.GetSmsInfoGallery(daArr[0], daArr[1]);
                    if (null != _SmsInfo)
                    {
                        var _ShopService = new ShopInfoService(workContext);
                        _ShopService.SynchroMessageNumberByShop(_SmsInfo.Balance, 0);
                    }
                }
            }
            //JWT票据
            JWTToken token = new JWTToken
            {
                CompCode = compInfoDTO.CompCode,
                SessionId = online.GuidSession,
                UserId = master.Id,
                ExpiryAt = DateTime.Now.AddDays(1),
                LoginIP = WebHelper.GetIP(),
                LoginAt = DateTime.Now,
                Source = LoginSource.QYWECHAT,
            };
            // The token expires one day after login and carries the session GUID, operator id, IP
            // and source. JWTHelper.Create is called with an empty string as its second argument.
            string Token = JWTHelper.Create(token, "");                    
           
            //数据出参
            var shopService = new ShopInfoService(workContext);
            // loginShop may be null; ShopName and ShopMobile then fall back to empty strings.
            ShopInfo loginShop = shopService.GetByID(master.ShopID);
            MasterLoginOutputDto masterDto = new MasterLoginOutputDto()
            {
                CompID = master.CompID,
                CompCode = compInfoDTO.CompCode,
                CompName = compInfoDTO.CompName,
                MShopID = shopService.GetCacheMShopByCompID().Id,
                MasterID = master.Id,
                MasterAccount = master.UserAccount,
                MasterName = master.UserName,
                RoleId = master.RoleId,
                ShopID = master.ShopID,
                ShopName = loginShop != null ? loginShop.ShopName : "",
                ShopMobile = loginShop != null ? loginShop.LinkMobile : "",
                VersionType = workContext.VersionType,
                VersionName = compInfoDTO.VersionName,
                Mobile = master.Mobile,
                M1Type = compInfoDTO.M1Type,
                CustomSkin = workContext.CustomSkin,
                Type = compInfoDTO.State,
                PassDate = compInfoDTO.ExpiryAt.ToDateTimeByLong()
            };

            // 兼容新系统
            if (Configs != null && Configs.StoreManagement == 1 && shop != null)
            {
                // For shop-managed companies the output is overridden. Company State 1 gives Type
                // 1 with the shop's expiry. Otherwise a positive shop ExpirationTime gives Type 3,
                // and 0 gives Type 2 with PassDate one hundred years from today.
                if (compInfoDTO.State == 1)
                {
                    masterDto.Type = 1; //试用期限
                    masterDto.PassDate = shop.ExpirationTime.ToDateTimeByLong();
                }
                else if (shop.ExpirationTime > 0)
                {
                    masterDto.Type = 3; //免费试用
                    masterDto.PassDate = shop.ExpirationTime.ToDateTimeByLong();
                }
                else
                {
                    masterDto.Type = 2; //免费使用期限
                    masterDto.PassDate = DateTime.Now.Date.AddYears(100);
                }
            }
    
            masterDto.IsShangMiCashier = compInfoDTO.IsShangMiCashier;

            //增加天数
            TimeSpan ts = masterDto.PassDate.AddDays(1).Subtract(DateTime.Now.Date);
            masterDto.ExpireDays = masterDto.Type == 2 ? 0 : int.Parse(ts.TotalDays.ToString("f0"));

            #region 查询快速收款相关参数
            // The quick-payment fields are filled only when a merchant-code record exists with
            // status 1; otherwise they keep their defaults.
            ShopMerchantCodePayOutDto shopMerchantCode = new ShopMerchantCodeService(workContext).FindShopPayMerchantCodeInfo(master.ShopID, 1, false);
            if (shopMerchantCode != null && shopMerchantCode.status == 1)
            {
                masterDto.IsEnableQuickPayment = 1; //是否启用快速收款，0不启用1启用
                masterDto.MerchantCode = shopMerchantCode.PayMerchantCode;
                masterDto.TerminalID = shopMerchantCode.PayTerminalID;
                masterDto.SignKey = shopMerchantCode.PaySignKey;
                masterDto.PayChannelType = shopMerchantCode.PayChannelType;
            }
            #endregion           

            masterDto.Token = Token;
            // 最新的角色权限
            SysArgumentService sysArgumentService = new SysArgumentService(workContext);
            masterDto.SysArguments = sysArgumentService.GetCacheByCompID();
            //图片服务器地址
            masterDto.ImageServerPath = Core.Configs.AppSettingsValue("ImageDomain", "");
            // The SMS flag and signature returned to the client depend only on the SmsAd
            // credentials, even when SmsEvent was the one used for the balance sync above.
            if (!string.IsNullOrEmpty(workContext.SmsAd))
            {
                string[] daArr = workContext.SmsAd.Split('|');
                string ak = daArr[0];
                string sk = daArr[1];
                var _SmsInfo = AppSMSService.GetSmsInfoGallery(ak, sk);
                if (null != _SmsInfo)
                {
                    masterDto.SmsState = 1;
                    masterDto.SmsSign = _SmsInfo.UserSign;
                }
                else
                {
                    masterDto.SmsState = 0;
                    masterDto.SmsSign = "";
                }
            }
            else
            {
                masterDto.SmsState = 0;
                masterDto.SmsSign = "";
            }
            //兼容增加权限功能
            if (workContext.ClientType != ClientTypeEnum.API)
            {
                // For this action ClientType is always API, so this block is skipped. Where it
                // does run, an empty permission list fails the login after the session has already
                // been cached and the token created.
                masterDto.PermissionJson = new MasterRoleService(workContext).GetRolePermissionsByClient().ListToString(",");
                if (masterDto.PermissionJson == "")
                {
                    return new ToResultJson(0, "100014");
                }
            }
            // HavePwd is 0 for test companies or any nonzero CompType, and 1 otherwise.
            if (compInfoDTO.IsTest == 1 || compInfoDTO.CompType != 0)
            {
                masterDto.HavePwd = 0; //测试账号和供应链企业账号不需要验证密码
            }
            else
            {
                masterDto.HavePwd = 1;
            }
            //门店平台端用于判断客户线索是否已联系
            masterDto.AgentAccount = compInfoDTO.AgentAccount;
            // IsQuickPay takes the agent's value only when an agent with a nonzero Id is found for
            // AgentAccount; a blank account or no match gives 1.
            if (!String.IsNullOrWhiteSpace(compInfoDTO.AgentAccount))
            {
                var agentInfo = _CompService.GetAgentByAccount(compInfoDTO.AgentAccount);
                if (agentInfo != null && agentInfo.Id != 0)
                {
                    masterDto.IsQuickPay = agentInfo.IsQuickPay;
                }
                else
                {
                    masterDto.IsQuickPay = 1;
                }
            }
            else
            {
                masterDto.IsQuickPay = 1;
            }
            // staffMaster is non-null here because the role check above returns early otherwise.
            masterDto.QyWechatOpenid = staffMaster.openid;
            // ShopID and the user fields are set before the last-login updates and the log entry
            // below, which read them from workContext.
            workContext.ShopID = master.ShopID;
            workContext.UserName = master.UserName;
            workContext.UserCode = master.UserAccount;
            //修改登录最亲后登录时间
            _CompService.UpdateLastLoginTime(workContext.CompID);
            new ShopInfoService(workContext).UpdateShopLastLoginTime(workContext.ShopID);
            //添加操作日志
            new ServiceBase(workContext).CreateLog(null, master, ActionsType.LOGIN, I18n.T("操作员登录"), "操作员登录成功", 1); //插入日志            

            //登录成功
            return new ToResultJson(1, "000000", "登录成功", masterDto);
        }
        #endregion

        #region 网页端：生成试用账号，获得店铺账号信息
        /// <summary>
        /// Trial login: a fixed account in the company named by the "TrialCompCode" setting, with
        /// the same context, session, token and output steps as the WeChat login.
        /// </summary>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson LoginTrial([FromBody]string param_style)
        {
            var param = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];
            MasterLoginInputDto model = null;
            try
            {
                model = param.ConvertToEntity<MasterLoginInputDto>();
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The company code, account and password are overwritten here, so the only client
            // value that still matters is LoginSource.
            model.CompCode = Core.Configs.AppSettingsValue("TrialCompCode", "");

            // With these fixed values the account and password checks below cannot fail; the
            // company-code check fails only when TrialCompCode is unset or blank.
            model.MasterAccount = "admin";
            model.Password = "123456";

            //验证企业编码
            if (String.IsNullOrEmpty(model.CompCode.Trim()))
            {
                return new ToResultJson(0, "100013"); //没有设置公司编号
            }

            //验证登录账户
            if (String.IsNullOrEmpty(model.MasterAccount))
            {
                return new ToResultJson(0, "100011"); //请输入登录账号
            }

            //验证密码
            if (String.IsNullOrEmpty(model.Password))
            {
                return new ToResultJson(0, "100012"); //请输入登录密码
            }
            
            
            //从总库中查询公司信息(包括缓存)
            var _CompService = new CompService();
            // The trimmed code is used both for the check above and for this lookup.
            var compInfoDTO = _CompService.RefreshCompInfoByCode(model.CompCode.Trim());

            // Same company checks as the WeChat login, without the EmailState test or the
            // transfer-log check. The company expiry is always enforced here (unless State is 2),
            // whatever the store configuration.
            if (compInfoDTO == null || compInfoDTO.SystemType != 3 || compInfoDTO.CompStatus == 0)
            {
                return new ToResultJson(0, "100001"); //没有查到企业店铺运营平台
            }
            if (compInfoDTO.DbState != 0)
            {
                return new ToResultJson(0, "000004"); //较验未通过
            }

            if (compInfoDTO.CompStatus != 1)
            {
                return new ToResultJson(0, "100002"); //企业号不可用
            }
            if (compInfoDTO.State != 2)
            {
                //判断系统服务是否过期
                if (compInfoDTO.ExpiryAt.ToDateTimeByLong().Date < DateTime.Now.Date)
                {
                    return new ToResultJson(0, "100010");//系统服务已过期
                }
            }
            
            ChainWorkContext workContext = new ChainWorkContext();
            workContext.IsHttpAjax = WebHelper.IsAjax();
            workContext.IP = WebHelper.GetIP();
            workContext.Url = WebHelper.GetUrl();
            workContext.UrlReferrer = WebHelper.GetUrlReferrer();
            workContext.CompID = compInfoDTO.ID;
            workContext.CompCode = compInfoDTO.CompCode;
            workContext.CompName = compInfoDTO.CompName;
            workContext.AgentTag = compInfoDTO.AgentTag;
            workContext.State = compInfoDTO.State;
            workContext.SystemType = compInfoDTO.SystemType;
            workContext.ExpiryAt = compInfoDTO.ExpiryAt;
            workContext.CustomSkin = compInfoDTO.CustomSkin;
            workContext.VersionType = compInfoDTO.VersionType;
            workContext.CompUserNum = compInfoDTO.UserNum;
            workContext.DBServerID = compInfoDTO.DBServerID;
            workContext.ConnectString = Core.DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.DbInfo));
            workContext.ReadConnectString = Core.DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.ReadDbInfo));
            workContext.LogConnectString = Core.DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.LogDbInfo));
            workContext.ReadLogConnectString = Core.DBConnectionStrings.GetConnectionStringByMySQL(compInfoDTO.DBServerID, SecureHelper.DecryptConnectionString(compInfoDTO.ReadLogDbInfo));
            workContext.SmsState = compInfoDTO.SmsState;
            workContext.SmsEvent = compInfoDTO.SmsEvent;
            workContext.SmsAd = compInfoDTO.SmsAd;
            // The client's integer is cast straight to LoginSource. Any value not named in the
            // switch, including one the enum does not define, falls to the default arm and becomes
            // API.
            workContext.Source = (LoginSource)model.LoginSource;

            switch (workContext.Source)
            {
                case LoginSource.OA:
                    workContext.ClientType = ClientTypeEnum.OA;
                    break;
                case LoginSource.WEB://兼容调用门店后台的WEB
                case LoginSource.CC_API:
                    workContext.ClientType = ClientTypeEnum.PC;
                    break;
                case LoginSource.WECHAT:
                    workContext.ClientType = ClientTypeEnum.WECHAT;
                    break;
                default:
                    workContext.ClientType = ClientTypeEnum.API;
                    break;
            }

            MasterService _MasterService = new MasterService(workContext);            
            _MasterService.RemoveCacheList();
            //获取操作员信息
            Master master = _MasterService.GetByAccount(model.MasterAccount);
            if (master == null)
            {
                return new ToResultJson(0, "100003");
            }

            if (master.State > 1)
            {
                return new ToResultJson(0, "100005");
            }
            if (String.CompareOrdinal(master.Password, SecureHelper.MD5(model.Password)) != 0)
            {
                return new ToResultJson(0, "100003");
            }
                       
            workContext.RoleID = master.RoleId;
            //设置当前在线用户

            OnlineUser online = new OnlineUser()
            {
                UID = master.Id,
                CompID = compInfoDTO.ID,
                GuidSession = Guid.NewGuid().ToString("N"),
                CreateTime = DateTime.Now
            };
            // The cache key always ends in "_api", whatever LoginSource the client sent.
            LuckCache.CacheInstance.Set<OnlineUser>("onlineusers", string.Format("{0}_{1}_api", compInfoDTO.ID, master.Id), online);
            workContext.User = online;                        
            

            // 同步短信数量
            if (null != compInfoDTO)
            {
                if (compInfoDTO.SmsState > 0)
                {
                    string[] daArr = new string[2];
                    if (!string.IsNullOrEmpty(compInfoDTO.SmsEvent))
                    {
                        daArr = compInfoDTO.SmsEvent.Split('|');
                    }
                    else
                    {
                        daArr = compInfoDTO.SmsAd.Split('|');
                    }
                    var _SmsInfo = AppSMSService.GetSmsInfoGallery(daArr[0], daArr[1]);
                    if (null != _SmsInfo)
                    {
                        var _ShopService = new ShopInfoService(workContext);
                        _ShopService.SynchroMessageNumberByShop(_SmsInfo.Balance, 0);
                    }
                }
            }
            //JWT票据
            JWTToken token = new JWTToken
            {
                CompCode = compInfoDTO.CompCode,
                SessionId = online.GuidSession,
                UserId = master.Id,
                ExpiryAt = DateTime.Now.AddDays(1),
                LoginIP = WebHelper.GetIP(),
                LoginAt = DateTime.Now,
                Source = (LoginSource)model.LoginSource,
            };
            // The token's Source is the client-supplied value, not the API client type chosen
            // above.
            string Token = JWTHelper.Create(token, "");

            //数据出参
            MasterLoginOutputDto masterDto = new MasterLoginOutputDto()
            {
                CompID = master.CompID,
                CompCode = compInfoDTO.CompCode,
                CompName = compInfoDTO.CompName,
                MShopID = new ShopInfoService(workContext).GetCacheMShopByCompID().Id,
                MasterID = master.Id,
                MasterAccount = master.UserAccount,
                MasterName = master.UserName,
                RoleId = master.RoleId,
                ShopID = master.ShopID,
                ShopName = new ShopInfoService(workContext).GetByID(master.ShopID).ShopName,
                VersionType = workContext.VersionType,
                Mobile = master.Mobile,
                M1Type = compInfoDTO.M1Type
            };
            #region 查询快速收款相关参数
            // Same quick-payment lookup as the WeChat login: the fields are filled only for a
            // record with status 1.
            ShopMerchantCodePayOutDto shopMerchantCode = new ShopMerchantCodeService(workContext).FindShopPayMerchantCodeInfo(master.ShopID, 1, false);
            if (shopMerchantCode != null && shopMerchantCode.status == 1)
            {
                masterDto.IsEnableQuickPayment = 1; //是否启用快速收款，0不启用1启用
                masterDto.MerchantCode = shopMerchantCode.PayMerchantCode;
                masterDto.TerminalID = shopMerchantCode.PayTerminalID;
                masterDto.SignKey = shopMerchantCode.PaySignKey;
                masterDto.PayChannelType = shopMerchantCode.PayChannelType;
            }
            #endregion
            
            masterDto.Token = Token;
            // 最新的角色权限
            SysArgumentService sysArgumentService = new SysArgumentService(workContext);
            masterDto.SysArguments = sysArgumentService.GetCacheByCompID();
            //图片服务器地址
            masterDto.ImageServerPath = Core.Configs.AppSettingsValue("ImageDomain", "");
            // Unlike the WeChat login, this output sets no Type, PassDate, ExpireDays,
            // AgentAccount or IsQuickPay.
            masterDto.IsShangMiCashier = compInfoDTO.IsShangMiCashier;
            if (!string.IsNullOrEmpty(workContext.SmsAd))
            {
                string[] daArr = workContext.SmsAd.Split('|');
                string ak = daArr[0];
                string sk = daArr[1];
                var _SmsInfo = AppSMSService.GetSmsInfoGallery(ak, sk);
                if (null != _SmsInfo)
                {
                    masterDto.SmsState = 1;
                    masterDto.SmsSign = _SmsInfo.UserSign;
                }
                else
                {
                    masterDto.SmsState = 0;
                    masterDto.SmsSign = "";
                }
            }
            else
            {
                masterDto.SmsState = 0;
                masterDto.SmsSign = "";
            }
            //兼容增加权限功能
            if (workContext.ClientType != ClientTypeEnum.API)
            {
                // Here ClientType follows LoginSource, so the check can run. For example, WEB maps
                // to PC, and that login then needs a non-empty permission list or it fails with
                // "100014".
                masterDto.PermissionJson = new MasterRoleService(workContext).GetRolePermissionsByClient().ListToString(",");
                if (masterDto.PermissionJson == "")
                {
                    return new ToResultJson(0, "100014");
                }
            }
            if (compInfoDTO.IsTest == 1 || compInfoDTO.CompType != 0)
            {
                masterDto.HavePwd = 0; //测试账号和供应链企业账号不需要验证密码
            }
            else
            {
                masterDto.HavePwd = 1;
            }
            workContext.ShopID = master.ShopID;
            workContext.UserName = master.UserName;
            workContext.UserCode = master.UserAccount;
            //修改登录最亲后登录时间
            _CompService.UpdateLastLoginTime(workContext.CompID);
            new ShopInfoService(workContext).UpdateShopLastLoginTime(workContext.ShopID);
            //添加操作日志
            new ServiceBase(workContext).CreateLog(null, master, ActionsType.LOGIN, I18n.T("操作员登录"), "操作员登录成功", 1); //插入日志            

            //登录成功
            return new ToResultJson(1, "000000", "登录成功", masterDto);
        }
        #endregion
        #endregion

        #region 查询门店列表
        /// <summary>
        /// Unlike the login actions, the list actions need a ChainWorkContext already placed in
        /// Request.Properties["ApiWorkContext"]; a null one returns "009901". Each action assigns
        /// it to the _WorkContext field for the current request.
        /// </summary>
        [HttpPost]
        public ToResultJson GetShopList()
        {
            //工作上下文
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            //获取授权门店
            ShopInfoService _ShopInfoService = new ShopInfoService(_WorkContext);
            // The shop list comes from ShopInfoService bound to the caller's context.
            List<ShopBaseDto> ShopList = _ShopInfoService.BaseList();
            return new ToResultJson(1, "000000", "操作成功", ShopList);
        }
        /// <summary>
        /// 查询PC选择门店列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetPCSelShopList([FromBody]string param_style)
        {
            //工作上下文
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var hasAllMenu = 0;
            // hasAllMenu is 1 only when the caller's shop is the company's MShopID, whose id is
            // also returned as allID.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                hasAllMenu = 1;
            }
            var res = new
            {
                shopList = new ShopInfoService(_WorkContext).BaseList(),
                hasAllMenu = hasAllMenu,
                allID = _WorkContext.MShopID
            };
            return new ToResultJson(1, "000000", "", res);
        }

        /// <summary>
        /// 查询操作人下拉列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMasterList([FromBody]string param_style)
        {
            //工作上下文
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Here the parameters are deserialized from the property's ToString() JSON text,
            // whereas the login actions cast the same property directly to a dictionary.
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            var shopID = string.Empty;
            // TryGetValue leaves shopID null when the key is absent, which the IsNullOrEmpty test
            // below treats like an empty value.
            param.TryGetValue("ShopID", out shopID);
            List<MasterBaseDto> masterList = new List<MasterBaseDto>();
            // A caller whose shop is not MShopID always gets its own shop's operators, and any
            // ShopID parameter is ignored. At MShopID, a non-empty ShopID narrows the list to that
            // shop, and otherwise all operators are returned.
            if (_WorkContext.ShopID != _WorkContext.MShopID) //分店
            {
                masterList = new MasterService(_WorkContext).BaseList(_WorkContext.ShopID);
            }
            else//总店
            {
                if (!String.IsNullOrEmpty(shopID))
                {
                    masterList = new MasterService(_WorkContext).BaseList(shopID);
                }
                else
                {
                    masterList = new MasterService(_WorkContext).BaseList();
                }
            }
            
            return new ToResultJson(1, "000000", "操作成功", masterList);
        }
        [HttpPost]
        public ToResultJson GetStaffClassList()
        {
            //工作上下文
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            
            // Staff classes come from StaffClassService bound to the caller's context; there is no
            // input beyond the context.
            List<StaffClassAPIDto> staffClassList = new StaffClassService(_WorkContext).BaseApiList();
      
            return new ToResultJson(1, "000000", "操作成功", staffClassList);
        }
        #endregion
    }
}

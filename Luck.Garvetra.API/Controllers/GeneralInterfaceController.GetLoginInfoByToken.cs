/*
 * Logs an operator in from a token alone. The token is read from a request header and decoded into
 * a company code, a login source and a user id. The company, operator and shop then pass through a
 * chain of checks, and each failed check returns a status-0 result with a code. After that a
 * ChainWorkContext is built from the company record and passed as shared state to every service
 * created afterwards, and to a background SMS thread; the permission section swaps its ClientType
 * for a moment and then restores it. The context must hold its connection strings before the
 * operator and shop services are built. The result is usually status 1 with a
 * MasterLoginOutputDto, but CompType 2 companies get a version list, and expired shops or
 * companies get status 0 with the full output still attached.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using ServiceBase = Luck.Garvetra.Application.ServiceBase;
using Luck.Server.DTO;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口控制器
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 获取登录信息

        /// <summary>
        /// 获取登录信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetLoginInfoByToken([FromBody]string param_style)
        {
            var actionParameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string token = string.Empty;
            IEnumerable<string> headerValues;
            // The token is read only from the luck_api_token header, not from the posted body;
            // TryGetValues leaves headerValues null when the header is absent, so a missing header
            // reaches the else branch and returns before anything is decoded. If the header
            // repeats, only its first value is used.
            Request.Headers.TryGetValues("luck_api_token", out headerValues);
            //headerValues 是 IEnumerable<String> 类型，有1个值
            if (headerValues != null && headerValues.Any())
            {
                //取出请求header里的session数据
                token = headerValues.FirstOrDefault();
            }
            else
            {
                return new ToResultJson(0, "009901");
            }

            // JWTHelper.Get turns the header value into a JSON string that is deserialized into
            // JWTToken; CompCode and Source feed the input DTO here, and UserId is read later to
            // load the operator, so the token alone identifies both the company and the user.
            JWTToken jwToken = Newtonsoft.Json.JsonConvert.DeserializeObject<JWTToken>(JWTHelper.Get(token, string.Empty));

            var loginInfo = new MasterLoginInputDto();
            loginInfo.CompCode = jwToken.CompCode;
            // The source is stored as an int and cast back to LoginSource when the work context is
            // built; every later per-source branch compares against this int.
            loginInfo.LoginSource = (int)jwToken.Source;

            if (loginInfo == null)
            {
                return new ToResultJson(0, "009901");
            }
            var compService = new CompService();
            // Whitespace-only codes are rejected too, because the second test trims first; for
            // example "  " passes IsNullOrEmpty but becomes "" after Trim.
            if (string.IsNullOrEmpty(loginInfo.CompCode) || string.IsNullOrEmpty(loginInfo.CompCode.Trim()))
            {
                return new ToResultJson(0, "100013");
            }
            // An empty AgentTag defaults to "luck"; the tag is compared with "welrelix" further
            // down, and only a welrelix tag forces the company's own tag to match.
            if (string.IsNullOrEmpty(loginInfo.AgentTag))
            {
                loginInfo.AgentTag = "luck";
            }
            // The lookup uses the trimmed code, so spaces around the code in the token do not
            // cause a miss.
            var comp = compService.RefreshCompInfoByCode(loginInfo.CompCode.Trim());

            if (comp == null)
            {
                return new ToResultJson(0, "100001");
            }
            if (comp.IsCustomized == 1)
            {
                return new ToResultJson(0, "100001");
            }

            // CompType 2 companies stop here with status 1 and, as data, the version list for
            // their agent account and tag instead of a login payload. They skip every status,
            // database and shop check that follows. A null or empty list returns a failure code
            // instead.
            if (comp.CompType == 2)
            {
                var versions = compService.GetCompVersion(comp.AgentAccount, comp.AgentTag);
                if (versions == null || versions.Count == 0)
                {
                    return new ToResultJson(0, "100031");
                }
                return new ToResultJson(1, "000001", "操作成功", versions);
            }

            //1.判断公司账户是否有效
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0 || comp.EmailState == 96 || comp.EmailState == 101)
            {
                return new ToResultJson(0, "100001");
            }
            // EmailState 96 and 101 are refused by the check above, so only 100 reaches this
            // separate message.
            if (comp.EmailState == 100)
            {
                return new ToResultJson(0, "100002", "企业信息正在初始化数据中，请稍后重试");
            }
            //从分享连接进来的nake页面，只能登录nake版本
            if (loginInfo.AgentTag == "welrelix" && comp.AgentTag != loginInfo.AgentTag)
            {
                return new ToResultJson(0, "100001");
            }
            // A company whose DbState is anything other than Normal is refused before its
            // connection strings are decrypted.
            if (comp.DbState != DbStateEnum.Normal)
            {
                return new ToResultJson(0, "000004");
            }

            // CompStatus 0 was already refused above; 2 gets its own code here and any value other
            // than 1 is refused next, so only CompStatus 1 goes on to the server and transfer
            // checks.
            if (comp.CompStatus == 2)
            {
                return new ToResultJson(0, "100030");
            }

            if (comp.CompStatus != 1)
            {
                return new ToResultJson(0, "100002");
            }
            //判断当前数据库是否在该接口服务器下
            var spID = string.Empty;
            // Configs.AppSettingsValue can throw when the key is missing; the exception is logged
            // and spID stays empty, which turns off the server check below rather than failing the
            // login.
            try
            {
                spID = Configs.AppSettingsValue("ServiceDbID");
            }
            catch (Exception)
            {
                LoggerHelper.Error("配置文件缺少 ServiceDbID");
            }

            // ServiceDbID is a comma-separated list of database server ids; for example "3,5"
            // becomes [3, 5], so a company with DBServerID 4 is refused and one with 5 passes. An
            // empty setting skips the check entirely.
            if (!string.IsNullOrEmpty(spID) && !spID.Split(',').Select(int.Parse).ToArray().Contains((comp.DBServerID)))
            {
                return new ToResultJson(0, "100001");
            }


            // Only a transfer log in the Pendding or Ing state blocks login; a null log or any
            // other state lets the company through.
            var compTransferLog = compService.GetCompTransferLogInfo(comp.ID);
            if (compTransferLog != null)
            {
                if (compTransferLog.State == CompTransferLogState.Pendding || compTransferLog.State == CompTransferLogState.Ing)
                {
                    return new ToResultJson(0, "100021");
                }
            }


            // The context gathers company data and request details; every service built below
            // receives it, so it must be filled before MasterService and ShopInfoService are
            // constructed.
            var workContext = new ChainWorkContext();
            workContext.IsHttpAjax = WebHelper.IsAjax();
            workContext.IP = WebHelper.GetIP();
            workContext.Url = WebHelper.GetUrl();
            workContext.UrlReferrer = WebHelper.GetUrlReferrer();
            workContext.CompID = comp.ID;
            workContext.CompCode = comp.CompCode;
            workContext.CompName = comp.CompName;
            workContext.State = comp.State;
            workContext.SystemType = comp.SystemType;
            workContext.ExpiryAt = comp.ExpiryAt;
            workContext.CustomSkin = comp.CustomSkin;
            workContext.VersionType = comp.VersionType;
            workContext.CompUserNum = comp.UserNum;
            workContext.DBServerID = comp.DBServerID;
            workContext.AgentTag = comp.AgentTag;
            // Each of the four stored database descriptors is decrypted with SecureHelper and
            // combined with DBServerID into a MySQL connection string: primary, read, log and
            // read-log.
            workContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.DbInfo));
            workContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.ReadDbInfo));
            workContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.LogDbInfo));
            workContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.ReadLogDbInfo));
            workContext.SmsState = comp.SmsState;
            workContext.SmsEvent = comp.SmsEvent;
            workContext.SmsAd = comp.SmsAd;
            workContext.Source = (LoginSource)loginInfo.LoginSource;
            // Source maps to ClientType. Phone and Welfare share Phone, and PC and Pad map to
            // themselves. Any other source, such as QyWechat or BossAssistant, becomes Manager,
            // which later skips the whole permission section.
            switch (workContext.Source)
            {
                case LoginSource.PC:
                    workContext.ClientType = ClientTypeEnum.PC;
                    break;
                case LoginSource.Phone:
                case LoginSource.Welfare:
                    workContext.ClientType = ClientTypeEnum.Phone;
                    break;
                case LoginSource.Pad:
                    workContext.ClientType = ClientTypeEnum.Pad;
                    break;
                default:
                    workContext.ClientType = ClientTypeEnum.Manager;
                    break;
            }

            var result = new ToResultJson();

            #region 获取操作员信息

            // The operator is loaded by the token's UserId through a MasterService bound to this
            // company's context, so a user id unknown to that company returns the not-found code.
            var master = new MasterService(workContext).GetByID(jwToken.UserId);
            if (master == null)
            {
                return new ToResultJson(0, "100003", "账户信息不存在");//账户不存在
            }
            // The test relies on the AccountState enum order: any state whose value is greater
            // than Lock is refused, while Lock itself and lower values pass.
            if (master.State > AccountState.Lock)
            {
                return new ToResultJson(0, "100005");//锁定
            }
            // The stored password is kept in masterOldPwd because it is encrypted into the SID
            // near the end of the method.
            loginInfo.Password = master.Password;
            var masterOldPwd = master.Password;


            #endregion

            #region     匹配对应的第三方批判台，如果是门店管理模式，判断门店是否到期没有用
            // The third-party platform config is chosen by the company's AgentTag. Its
            // StoreManagement flag decides whether expiry is judged per shop or per company, here
            // and in the type and reminder sections below. A null config ends the login with
            // 009905, but only after the shop lookup.
            var wxconfig = Weixin.Application.WxCommService.GetWxOpenConfig(comp.AgentTag);
            //判断门店信息
            var shopinfoService = new ShopInfoService(workContext);
            // The shop is the operator's ShopID; a missing shop fails with 100026 even before the
            // config null check runs.
            var shopinfo = shopinfoService.GetByID(master.ShopID);
            if (shopinfo == null)
            {
                return new ToResultJson(0, "100026");//门店信息不存在，无法登录
            }
            var isShopExpirationTime = false;
            if (wxconfig != null)
            {
                // In store-management mode a shop with State 2 is refused. A shop counts as
                // expired when its ExpirationTime is non-zero and earlier than now in
                // DateTimeExtension.ToLongValue form, so an ExpirationTime of 0 never expires.
                if (wxconfig.StoreManagement == 1)
                {
                    //判断门店禁用
                    if (shopinfo.State == 2)
                    {
                        return new ToResultJson(0, "100026");//门店信息不存在，无法登录
                    }
                    //判断门店到期
                    if (shopinfo.ExpirationTime < DateTimeExtension.ToLongValue(DateTime.Now) && shopinfo.ExpirationTime != 0)
                    {
                        // Expiry does not stop the login; this flag only switches the final return
                        // to a status-0 result that still carries the full output.
                        isShopExpirationTime = true;
                    }
                }
                else
                {
                    // Without store management, deleted shops are refused, and expiry comes from
                    // the company's ExpiryAt compared by date only, with the check skipped for
                    // comp.State 2. For example, ExpiryAt on the 5th counts as expired on the 6th
                    // but not on the 5th.
                    if (shopinfo.IsDelete == 1)
                    {
                        return new ToResultJson(0, "100033");//门店已删除，无法登录
                    }
                    if (comp.State != 2)
                    {
                        if (comp.ExpiryAt.ToDateTimeByLong().Date < DateTime.Now.Date)
                        {
                            isShopExpirationTime = true;
                        }
                    }
                }
            }
            else
            {
                return new ToResultJson(0, "009905", "企业未进行第三方平台配置");
            }

            #endregion
            // User fields are copied into the context only after the operator and shop checks, and
            // before the context is handed to the SMS sync thread.
            workContext.UID = master.Id;
            workContext.RoleID = master.RoleId;
            workContext.ShopID = master.ShopID;
            workContext.UserName = master.UserName;
            workContext.UserCode = master.UserAccount;

            // SynchroSmsNumber runs on a background thread, so the response never waits for it and
            // the thread does not keep the process alive. The same workContext instance is passed
            // to it, and this method keeps changing that instance afterwards: User is set, and
            // ClientType is swapped during the permission checks.
            Thread Synchrothread = new Thread(new ParameterizedThreadStart(SynchroSmsNumber));
            Synchrothread.IsBackground = true;
            var syncSmsDto = new SynchroSmsNumberDto() { compInfo = comp, workContext = workContext };
            Synchrothread.Start(syncSmsDto);

            var clienttype = loginInfo.LoginSource;
            var loginOutputDto = new MasterLoginOutputDto();

            loginOutputDto.CompID = master.CompID;
            loginOutputDto.CompCode = comp.CompCode;
            loginOutputDto.CompName = comp.CompName;
            // Blank link fields become "" rather than null or whitespace.
            loginOutputDto.LinkName = string.IsNullOrWhiteSpace(comp.LinkName) ? "" : comp.LinkName;
            loginOutputDto.LinkMobile = string.IsNullOrWhiteSpace(comp.LinkMobile) ? "" : comp.LinkMobile;
            // MShopID comes from the company's cached master shop, whatever the operator's own
            // ShopID is.
            loginOutputDto.MShopID = shopinfoService.GetCacheMShopByCompID().Id;
            loginOutputDto.MasterID = master.Id;
            loginOutputDto.MasterAccount = master.UserAccount;
            loginOutputDto.MasterName = master.UserName;
            loginOutputDto.RoleId = master.RoleId;
            loginOutputDto.ShopID = master.ShopID;
            if (shopinfo != null)
            {
                loginOutputDto.ShopName = shopinfo.ShopName;
                loginOutputDto.ShopMobile = shopinfo.LinkMobile;
            }
            else
            {
                loginOutputDto.ShopName = "";
                loginOutputDto.ShopMobile = "";
            }
            loginOutputDto.VersionType = workContext.VersionType;
            loginOutputDto.VersionName = comp.VersionName;
            loginOutputDto.Skin = comp.Skin;
            loginOutputDto.VersionLogo = string.IsNullOrWhiteSpace(comp.VersionLogo) ? "" : comp.VersionLogo;
            loginOutputDto.Mobile = master.Mobile;
            loginOutputDto.M1Type = comp.M1Type;
            loginOutputDto.CustomSkin = workContext.CustomSkin;
            loginOutputDto.Type = comp.State;
            loginOutputDto.PassDate = comp.ExpiryAt.ToDateTimeByLong();
            loginOutputDto.CreateTime = comp.CreateTime;
            loginOutputDto.PemissionType = 0;
            loginOutputDto.IsOpenAccountSecurity = 0;
            loginOutputDto.CompType = comp.CompType;
            // The account security flag starts at 1 only for the "admin" account of a company with
            // IsAlreadyLogin 0. It is cleared at once for test or non-zero CompType companies and
            // is worked out again after the permission section.
            if (master.UserAccount.Equals("admin") && comp.IsAlreadyLogin == 0)
            {
                loginOutputDto.IsOpenAccountSecurity = 1;
            }
            if (comp.IsTest == 1 || comp.CompType != 0)
            {
                loginOutputDto.IsOpenAccountSecurity = 0;
            }
            // In store-management mode the type and pass date come from the shop rather than the
            // company. Companies with State 1 get Type 1 with the shop's expiry, a shop with a
            // positive ExpirationTime gets Type 3, and a shop with ExpirationTime 0 gets Type 2
            // with a pass date 100 years ahead.
            if (wxconfig != null && wxconfig.StoreManagement == 1 && shopinfo != null)
            {
                if (comp.State == 1)
                {
                    loginOutputDto.Type = 1;//试用
                    loginOutputDto.PassDate = shopinfo.ExpirationTime.ToDateTimeByLong();
                }
                else if (shopinfo.ExpirationTime > 0)
                {
                    loginOutputDto.Type = 3;//正式
                    loginOutputDto.PassDate = shopinfo.ExpirationTime.ToDateTimeByLong();
                }
                else
                {
                    loginOutputDto.Type = 2;//永久
                    loginOutputDto.PassDate = DateTime.Now.Date.AddYears(100);

                }
            }
            loginOutputDto.IsShangMiCashier = comp.IsShangMiCashier;
            // Both sides are cut to dates, so the span is a whole number of days and "f0"
            // formatting gives it exactly. For example, PassDate on the 10th with today the 3rd
            // gives 7, and a date two days past gives -2. Type 2 is always reported as 0.
            TimeSpan expireSpan = loginOutputDto.PassDate.Date - DateTime.Now.Date;
            loginOutputDto.ExpireDays = loginOutputDto.Type == 2 ? 0 : int.Parse(expireSpan.TotalDays.ToString("f0"));
            // The merchant lookup may fill loginOutputDto through ref; a status-0 result is
            // returned unchanged as the response, which ends the login.
            var merchantCodeResult = compService.FindPayMerchantCodeInfoByLogin(loginInfo.DeviceSN, comp, workContext, ref loginOutputDto);
            if (merchantCodeResult.status == 0)
            {
                return merchantCodeResult;
            }
            // FenQiNum is reset to "" and filled only when the shop's pay merchant lookup returns
            // status 1; an empty FenQiNum later removes payment code 021 from the list.
            loginOutputDto.FenQiNum = "";
            var payMerchantCodeResult = new ShopMerchantCodeService(workContext).FindShopPayMerchantCodeInfo(workContext.ShopID, 1, false);
            if (payMerchantCodeResult != null && payMerchantCodeResult.status == 1)
            {
                loginOutputDto.IsEnableQuickPayment = 1;
                loginOutputDto.MerchantCode = payMerchantCodeResult.PayMerchantCode;
                loginOutputDto.TerminalID = payMerchantCodeResult.PayTerminalID;
                loginOutputDto.SignKey = payMerchantCodeResult.PaySignKey;
                loginOutputDto.PayChannelType = payMerchantCodeResult.PayChannelType;
                loginOutputDto.FenQiNum = payMerchantCodeResult.FenQiNum;
            }

            #region 写入在线缓存信息

            var user = new Common.Core.OnlineUser();
            var loginModel = 0;
            //写在线缓存信息
            var agentInfo = new CompService().GetAgentByAccount(comp.AgentAccount);
            if (agentInfo != null)
            {
                loginModel = agentInfo.LoginModel;
                if (!string.IsNullOrWhiteSpace(agentInfo.CreateAgent) && loginModel == 0)
                {
                    var sRankAgentInfo = compService.GetAgentByAccount(agentInfo.CreateAgent);
                    if (sRankAgentInfo != null)
                    {
                        loginModel = sRankAgentInfo.LoginModel;
                    }
                }
            }
            // The online user is read from the "onlineusers" cache under the key
            // "{CompID}_{MasterId}_{suffix}". For example, company 12, operator 34 and a QyWechat
            // login read "12_34_qywechat". PC uses the numeric LoginSource.PC value as its suffix.
            if (loginModel > 0)
            {
                if (loginInfo.LoginSource == (int)LoginSource.QyWechat)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_qywechat");
                }
                else if (loginInfo.LoginSource == (int)LoginSource.BossAssistant)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + "BossAssistant");
                }
                else if (loginInfo.LoginSource == (int)LoginSource.PC)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + (int)LoginSource.PC);
                }
                else if (loginInfo.LoginSource == (int)LoginSource.Pad)
                {

                    // Pad uses the "App" suffix only when loginModel is above 0; with loginModel 0
                    // a Pad login falls through to the "api" key.
                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + "App");
                }
                else if (loginInfo.LoginSource == (int)LoginSource.Phone || loginInfo.LoginSource == (int)LoginSource.Welfare)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + "api");
                }
                else
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + "api");
                }
            }
            else
            {
                if (loginInfo.LoginSource == (int)LoginSource.QyWechat)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_qywechat");
                }
                else if (loginInfo.LoginSource == (int)LoginSource.PC)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + (int)LoginSource.PC);
                }
                else if (loginInfo.LoginSource == (int)LoginSource.BossAssistant)
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + "BossAssistant");
                }
                else
                {

                    user = LuckCache.CacheInstance.Get<Common.Core.OnlineUser>("onlineusers", comp.ID + "_" + master.Id + "_" + "api");
                }
            }
            // The cache may hold no entry, so user can be null; Ticketid then becomes "" while the
            // context still stores the null user.
            workContext.User = user;
            // The incoming header token is sent back unchanged.
            loginOutputDto.Token = token;
            loginOutputDto.Ticketid = user != null ? user.GuidSession : "";

            #endregion
            #region   文件程序显示和运行配置

            loginOutputDto.SysArguments = new SysArgumentService(workContext).GetCacheByCompID(false);
            // OilPaymentConfig always starts empty. Entries with codes 006, 007 and 008 are moved
            // out of PaymentConfig into it, so each such entry ends up in only one of the two
            // lists.
            loginOutputDto.SysArguments.OilPaymentConfig = new List<Garvetra.DTO.PaymentConfigDto>();
            if (loginOutputDto.SysArguments.PaymentConfig != null)
            {
                if (loginOutputDto.SysArguments.PaymentConfig.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
                {
                    loginOutputDto.SysArguments.OilPaymentConfig.AddRange(loginOutputDto.SysArguments.PaymentConfig.Where(p => p.code == "006" || p.code == "007" || p.code == "008"));
                    loginOutputDto.SysArguments.PaymentConfig.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
                }
            }
            //pad登录不能使用积分兑换付款方式，微信支付,线上支付
            if (loginInfo.LoginSource == (int)LoginSource.Pad ||
               loginInfo.LoginSource == (int)LoginSource.Welfare)
            {
                // Pad and Welfare clients below API version 100 lose code 021 and every moved
                // 006–008 entry. Every Pad or Welfare client loses codes 200 and 300, whatever its
                // version.
                if (loginInfo.APIVersionNumber < 100)
                {
                    //积分支付
                    if (loginOutputDto.SysArguments.PaymentConfig != null && loginOutputDto.SysArguments.PaymentConfig.Any(p => p.code == "021"))
                    {
                        loginOutputDto.SysArguments.PaymentConfig.RemoveAll(p => p.code == "021");
                    }
                    loginOutputDto.SysArguments.OilPaymentConfig = new List<DTO.PaymentConfigDto>();//兑换券支付
                }
                //微信支付
                if (loginOutputDto.SysArguments.PaymentConfig != null && loginOutputDto.SysArguments.PaymentConfig.Any(p => p.code == "200"))
                {
                    loginOutputDto.SysArguments.PaymentConfig.RemoveAll(p => p.code == "200");
                }
                //线上支付
                if (loginOutputDto.SysArguments.PaymentConfig != null && loginOutputDto.SysArguments.PaymentConfig.Any(p => p.code == "300"))
                {
                    loginOutputDto.SysArguments.PaymentConfig.RemoveAll(p => p.code == "300");
                }
            }

            // Code 021 survives only when the shop merchant lookup above filled FenQiNum, and this
            // holds for every client type.
            if (loginOutputDto.SysArguments.PaymentConfig != null)
            {
                //积分支付
                if (string.IsNullOrEmpty(loginOutputDto.FenQiNum) && loginOutputDto.SysArguments.PaymentConfig.Any(p => p.code == "021"))
                {
                    loginOutputDto.SysArguments.PaymentConfig.RemoveAll(p => p.code == "021");
                }
            }
            loginOutputDto.ImageServerPath = Configs.AppSettingsValue("ImageDomain");
            var billsearchmonthlimit = 0;
            // A missing or non-numeric BillSearchMonthLimit leaves the limit at 0, because
            // TryParse fails without throwing.
            int.TryParse(Configs.AppSettingsValue("BillSearchMonthLimit"), out billsearchmonthlimit);
            loginOutputDto.BillSearchMonthLimit = billsearchmonthlimit;
            // SMS is reported as on only when a signature exists for the operator's shop and the
            // company's SmsAd is non-empty; every other case gives SmsState 0 and an empty sign.
            var smsSign = new SmsSendHelper(workContext).GetSmsSign(workContext.ShopID);
            if (smsSign != null)
            {
                if (!string.IsNullOrEmpty(workContext.SmsAd))
                {
                    loginOutputDto.SmsState = 1;
                    loginOutputDto.SmsSign = smsSign.SmsSign;
                }
                else
                {
                    loginOutputDto.SmsState = 0;
                    loginOutputDto.SmsSign = "";
                }
            }
            else
            {
                loginOutputDto.SmsState = 0;
                loginOutputDto.SmsSign = "";
            }

            #endregion

            #region  权限问题判断

            // Manager clients skip permission loading entirely, so they never get the 100014
            // refusal. Other clients load role permissions twice, once for their own ClientType
            // and once for the opposite side, and each list is joined with commas.
            if (workContext.ClientType != ClientTypeEnum.Manager)
            {
                loginOutputDto.PermissionJson = new MasterRoleService(workContext).GetRolePermissionsByClient().ListToString<string>(",");
                bool havePermission = false;
                // PemissionType records which sides have permissions: 1 when only the phone side
                // has them, 2 when only the other side does, and 3 when both do.
                if (loginOutputDto.PermissionJson.Length > 0)
                {
                    havePermission = true;
                    if (workContext.ClientType == ClientTypeEnum.Phone)
                    {
                        loginOutputDto.PemissionType = 1;
                    }
                    else
                    {
                        loginOutputDto.PemissionType = 2;
                    }
                }
                // ClientType is swapped on the shared context because GetRolePermissionsByClient
                // reads it. PC becomes Phone and Phone becomes PC, while Pad and Welfare keep
                // their type, so for them the second query repeats the first. The original value
                // is restored right after, so later services see the real client type.
                var tempClientType = workContext.ClientType;
                if (workContext.Source == LoginSource.PC)
                {
                    workContext.ClientType = ClientTypeEnum.Phone;
                }
                else if (workContext.Source == LoginSource.Phone)
                {
                    workContext.ClientType = ClientTypeEnum.PC;
                }
                var permissionJson = new MasterRoleService(workContext).GetRolePermissionsByClient().ListToString<string>(",");

                // For example, a PC login with PC permissions "a,b" and phone permissions "c" gets
                // PemissionType 2 on the first pass and 3 here; with no PC permissions it would
                // get 1 here from the swapped Phone type.
                if (permissionJson.Length > 0)
                {
                    if (havePermission)
                    {
                        loginOutputDto.PemissionType = 3;
                    }
                    else
                    {
                        if (workContext.ClientType == ClientTypeEnum.Phone)
                        {
                            loginOutputDto.PemissionType = 1;
                        }
                        else
                        {
                            loginOutputDto.PemissionType = 2;
                        }
                    }
                }
                workContext.ClientType = tempClientType;

                // Login is refused only when both queries come back empty.
                if (loginOutputDto.PermissionJson == "" && permissionJson == "")
                {
                    //没有手机与pc权限
                    return new ToResultJson(0, "100014");
                }
                // For PC logins the returned PermissionJson is replaced by the list loaded under
                // the swapped Phone type.
                if (workContext.Source == LoginSource.PC)
                {
                    loginOutputDto.PermissionJson = permissionJson;
                }
                //存在计数套餐判断是否手机与pc权限
                if (workContext.SoftModuleJson.Contains("goods.manager.countcombo"))
                {
                    loginOutputDto.IsEnableCountCombo = 1;
                }
            }

            #endregion
            // SoftModuleJson is read from the context and is not set anywhere in this method.
            // Negative inventory is forced off unless the string contains
            // "isaallow.negative.inventory"; otherwise the cached SysArguments value is left as it
            // is.
            loginOutputDto.SoftModuleJson = workContext.SoftModuleJson;
            //禁用负库存管理
            if (!workContext.SoftModuleJson.Contains("isaallow.negative.inventory"))
            {
                loginOutputDto.SysArguments.IsAallowNegativeInventory = 0;
            }

            // Companies with State 1 never get the account security prompt. For the others, a
            // company within 7 days of creation shows the next-time button and a per-company-code
            // cache key suppresses the prompt; after 7 days the prompt is forced on.
            loginOutputDto.IsShowNextTimeBtn = 0;
            //正式版不放出
            if (comp.State == 1)
            {
                loginOutputDto.IsOpenAccountSecurity = 0;
            }
            else if (loginOutputDto.IsOpenAccountSecurity == 1)
            {
                var compCreateTime = comp.CreateTime.ToDateTimeByLong();
                //创建时间时间加7天的时间
                var sevenDayTime = compCreateTime.AddDays(7).ToShortValue();
                // For example, a company created on the 1st gets a 7-day mark on the 8th; on the
                // 8th the two values are equal, so the next-time button still shows, and from the
                // 9th the prompt is forced. Both sides are compared in ToShortValue form.
                if (DateTime.Now.ToShortValue() > sevenDayTime)
                {
                    loginOutputDto.IsOpenAccountSecurity = 1;
                }
                else
                {
                    //当前时间小于或者等于创建时间+ 7天
                    loginOutputDto.IsShowNextTimeBtn = 1;
                    if (LuckCache.CacheInstance.StringExist("global:IsOpenAccountSecurity:" + comp.CompCode))
                    {
                        loginOutputDto.IsOpenAccountSecurity = 0;
                    }
                    else
                    {
                        loginOutputDto.IsOpenAccountSecurity = 1;
                    }
                }
            }

            // Test and non-zero CompType companies end with no security prompt and HavePwd 0; all
            // other companies get HavePwd 1.
            if (comp.IsTest == 1 || comp.CompType != 0)
            {
                loginOutputDto.IsOpenAccountSecurity = 0;
                loginOutputDto.HavePwd = 0;
            }
            else
            {
                loginOutputDto.HavePwd = 1;
            }


            loginOutputDto.AgentAccount = comp.AgentAccount;
            if (!string.IsNullOrWhiteSpace(comp.AgentAccount))
            {
                // agentInfo is reloaded here, and this value is used by the recharge SMS and logo
                // sections below. An agent that is missing or has Id 0 sets IsQuickPay to 1, as
                // does a company with no agent account.
                agentInfo = compService.GetAgentByAccount(comp.AgentAccount);
                if (agentInfo != null && agentInfo.Id != 0)
                {
                    loginOutputDto.IsQuickPay = agentInfo.IsQuickPay;
                }
                else
                {
                    loginOutputDto.IsQuickPay = 1;
                }
            }
            else
            {
                loginOutputDto.AgentAccount = "";
                loginOutputDto.IsQuickPay = 1;
            }
            // The login log is written with the restored context before the remaining display
            // fields are filled, so it is recorded even for the expired-shop returns at the end.
            new ServiceBase(workContext).CreateLog(null, master, Luck.Garvetra.Core.ActionsType.MasterLogin, "操作员登录".T("zh_CN"), "操作员登录成功", 1);

            var isEnableOnlineRechargeSms = 0;
            if (shopinfo == null)
            {
                shopinfo = shopinfoService.GetByID(master.ShopID);
            }
            // Online recharge SMS applies only to master shops. With an agent account it follows
            // the agent's flag, or stays 0 if no agent was found; without an agent account it is
            // on.
            if (shopinfo != null && shopinfo.IsMasterShop == (int)IsMasterShopEnum.Yes)
            {
                if (!string.IsNullOrWhiteSpace(comp.AgentAccount))
                {
                    if (agentInfo != null)
                    {
                        isEnableOnlineRechargeSms = agentInfo.IsEnableOnlineRechargeSms;
                    }
                }
                else
                {
                    isEnableOnlineRechargeSms = 1;
                }
            }

            if (isEnableOnlineRechargeSms == 1)
            {
                var url = Configs.AppSettingsValue("OnlineRechargeSmsUrl");
                // Placeholders are filled first, then every remaining "#" becomes "&". For
                // example, the template "/r?c=#compcode##a=#account#" with code C01 and account
                // admin gives "/r?c=C01#a=admin" and then "/r?c=C01&a=admin".
                url = url.Replace("#compcode#", workContext.CompCode).Replace("#account#", master.UserAccount);
                url = url.Replace("#", "&");
                loginOutputDto.OnlineRechargeSmsUrl = url;
            }
            loginOutputDto.isEnableOnlineRechargeSms = isEnableOnlineRechargeSms;
            loginOutputDto.AgentTag = comp.AgentTag;
            if (comp.AgentTag == "welrelix")
            {
                loginOutputDto.WelrelixAppBackGround = Luck.Garvetra.Core.Configs.AppSettingsValue("WelrelixAppBackGround");
                var protocol = "https";
                // The scheme is https unless the host-and-port string contains the tunnel marker,
                // in which case it is http; the URL is that scheme, then the config's PCUrl, then
                // "/case/".
                if (WebHelper.GetHostPort().Contains("ngrok.devtunnel"))
                {
                    protocol = "http";
                }
                loginOutputDto.SysTemUrl = string.Format("{0}://{1}", protocol, wxconfig.PCUrl + "/case/");
            }

            #region 导航菜单
            // The cashier menu settings win when they are non-empty. Only the fallback version
            // menu drops the quick-consume item for Phone logins and has the items named 开卡 and 充值
            // pointed to fixed app pages. Either list is serialized to a JSON string.
            var softVersionMenu = new CashierSettingService(workContext).GetCashierMenuSetting();
            if (softVersionMenu == null || !softVersionMenu.Any())
            {
                softVersionMenu = new SoftVersionService().GetLeftMenu(comp.VersionType);
                if (loginInfo.LoginSource == (int)LoginSource.Phone)
                {
                    //去掉app快速收银功能
                    softVersionMenu = softVersionMenu.Where(p => p.Permissions != "h5.cashier.quickconsume").ToList();
                }
                foreach (var item in softVersionMenu)
                {
                    if (item.MenuName == "开卡")
                    {
                        item.ActionUrl = "/app/other/opencard.html";

                    }
                    if (item.MenuName == "充值")
                    {
                        item.ActionUrl = "/app/other/recharge.html";
                    }
                }
            }
            loginOutputDto.LeftMenu = Newtonsoft.Json.JsonConvert.SerializeObject(softVersionMenu);
            #endregion
            #region 客服提示信息
            // Reminder fields are filled only for AgentTag "luck" and "welrelix"; any other tag
            // leaves IsOpenCustomerRemind at 0 and the contact fields unset. Across the branches,
            // 1 goes with the expired messages, 2 with the countdown messages that need attention,
            // and 0 with everything else.
            loginOutputDto.IsOpenCustomerRemind = 0;
            if (comp.AgentTag == "luck")
            {
                // Without an agent account, the contact comes from the company's KefuID customer
                // record. With one, it comes from the CreateUid customer record, falling back to
                // the agent's hotline, QQ and QR code when that record is missing or all four of
                // its display fields are empty.
                if (string.IsNullOrEmpty(comp.AgentAccount))
                {
                    if (comp.KefuID != 0)
                    {
                        var welrelixCustomerInfo = new CompService().GetCustomerInfo(comp.KefuID);
                        if (welrelixCustomerInfo != null)
                        {
                            loginOutputDto.HotLine = "";
                            loginOutputDto.CustomerQQ = "";
                            loginOutputDto.HeadImage = welrelixCustomerInfo.HeadImage == null ? "" : welrelixCustomerInfo.HeadImage.Replace("http://skin1.imagehost.example", Configs.AppSettingsValue("QrCodeSkinUrl"));
                            loginOutputDto.WechatNumber = welrelixCustomerInfo.WechatNumber;
                            loginOutputDto.WechatQRCode = welrelixCustomerInfo.WechatQRCode;
                            loginOutputDto.CustomerNickName = welrelixCustomerInfo.NickName;
                        }
                    }
                }
                else
                {
                    var welrelixCustomerInfo = new CompService().GetCustomerInfo(comp.CreateUid);
                    if (welrelixCustomerInfo == null || (string.IsNullOrEmpty(welrelixCustomerInfo.HeadImage) && string.IsNullOrEmpty(welrelixCustomerInfo.WechatNumber) && string.IsNullOrEmpty(welrelixCustomerInfo.WechatQRCode) && string.IsNullOrEmpty(welrelixCustomerInfo.NickName)))
                    {
                        var agentAccount = string.IsNullOrWhiteSpace(comp.AgentAccount) ? "official" : comp.AgentAccount;
                        agentInfo = new CompService().GetAgentByAccount(agentAccount);
                        if (agentInfo != null && agentInfo.Id != 0)
                        {
                            var qrCodeSkinUrl = Luck.Garvetra.Core.Configs.AppSettingsValue("QrCodeSkinUrl");
                            loginOutputDto.HotLine = agentInfo.HotLine;
                            loginOutputDto.CustomerQQ = agentInfo.CustomerQQ;
                            loginOutputDto.HeadImage = loginOutputDto.ImageServerPath + "/images/service-official.png";
                            loginOutputDto.WechatNumber = "";
                            loginOutputDto.WechatQRCode = "";
                            if (!string.IsNullOrWhiteSpace(agentInfo.QrCode))
                            {
                                // The QR code path is appended to the QrCodeSkinUrl setting; an
                                // empty QrCode leaves WechatQRCode as "".
                                loginOutputDto.WechatQRCode = qrCodeSkinUrl + "/" + agentInfo.QrCode;
                            }
                            loginOutputDto.CustomerNickName = "官方客服";
                            loginOutputDto.RemindMsg = "";
                        }
                    }
                    else
                    {
                        loginOutputDto.HotLine = "";
                        loginOutputDto.CustomerQQ = "";
                        loginOutputDto.HeadImage = welrelixCustomerInfo.HeadImage == null ? "" : welrelixCustomerInfo.HeadImage.Replace("http://skin1.imagehost.example", Configs.AppSettingsValue("QrCodeSkinUrl"));
                        loginOutputDto.WechatNumber = welrelixCustomerInfo.WechatNumber;
                        loginOutputDto.WechatQRCode = welrelixCustomerInfo.WechatQRCode;
                        loginOutputDto.CustomerNickName = welrelixCustomerInfo.NickName;
                    }
                }
                // wxconfig cannot be null here, because a null config returned earlier.
                // Store-managed companies count days from the shop's expiry, and the others count
                // from the company's ExpiryAt.
                if (wxconfig.StoreManagement == 1)
                {
                    if (comp.CompType != 0)
                    {
                        loginOutputDto.RemindMsg = "哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！".T("zh_CN");
                        loginOutputDto.IsOpenCustomerRemind = 0;
                    }
                    else if (comp.State == 1)
                    {
                        //获取当前公司离到期时间还剩余几天
                        DateTime d1 = shopinfo.ExpirationTime.ToDateTimeByLong();
                        // Adding one day makes the whole expiry day count as remaining. The span
                        // is taken from DateTime.Now, so it includes the time of day: an expiry
                        // stamp at midnight tomorrow with now at noon gives 1.5 days before
                        // CommonUtil.Precision is applied with 2.
                        DateTime expireTime = d1.AddDays(1);
                        TimeSpan d2 = expireTime.Subtract(DateTime.Now);
                        var remainderDay = Common.Utility.CommonUtil.Precision(Convert.ToDecimal(d2.TotalDays), 2);
                        if (remainderDay > 0)
                        {
                            loginOutputDto.IsOpenCustomerRemind = 2;
                            loginOutputDto.RemindMsg = string.Format("哈喽，您当前登录的是试用账户，还可试用{0}天，请及时联系客服购买正式版！".T("zh_CN"), remainderDay);
                        }
                        else
                        {
                            loginOutputDto.IsOpenCustomerRemind = 1;
                            loginOutputDto.RemindMsg = "哈喽，您的试用账户已到期，请及时联系客服购买正式版！".T("zh_CN");
                        }
                    }
                    else if (comp.State == 2)
                    {
                        loginOutputDto.RemindMsg = "哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！".T("zh_CN");
                        loginOutputDto.IsOpenCustomerRemind = 0;
                    }
                    else if (comp.State == 3)
                    {
                        DateTime d1 = shopinfo.ExpirationTime.ToDateTimeByLong();
                        DateTime expireTime = d1.AddDays(1);
                        TimeSpan d2 = expireTime.Subtract(DateTime.Now);
                        //比较时间小于等于0提示已过期
                        var remainderDay = Common.Utility.CommonUtil.Precision(Convert.ToDecimal(d2.TotalDays), 2);

                        // The thresholds are: 0 or less shows the expired message with flag 1; up
                        // to 15 days sets flag 2; over 15 and up to 30 shows the countdown text
                        // with flag 0; above 30 shows the generic text.
                        if (remainderDay <= 0)
                        {
                            loginOutputDto.RemindMsg = "哈喽，您的账户已到期，请及时联系客服进行续费使用！".T("zh_CN");
                            loginOutputDto.IsOpenCustomerRemind = 1;
                        }
                        else if (remainderDay <= 15 && remainderDay > 0)
                        {
                            loginOutputDto.RemindMsg = string.Format("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！".T("zh_CN"), remainderDay);
                            loginOutputDto.IsOpenCustomerRemind = 2;
                        }
                        else if (remainderDay <= 30 && remainderDay > 15)
                        {
                            loginOutputDto.RemindMsg = string.Format("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！".T("zh_CN"), remainderDay);
                            loginOutputDto.IsOpenCustomerRemind = 0;
                        }
                        else
                        {
                            loginOutputDto.RemindMsg = "哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！".T("zh_CN");
                            loginOutputDto.IsOpenCustomerRemind = 0;
                        }
                    }

                }
                else if (comp.CompType != 0)
                {
                    loginOutputDto.RemindMsg = "哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！".T("zh_CN");
                    loginOutputDto.IsOpenCustomerRemind = 0;
                }
                else if (comp.State == 1)
                {
                    //获取当前公司离到期时间还剩余几天
                    DateTime d1 = comp.ExpiryAt.ToDateTimeByLong();
                    DateTime expireTime = d1.AddDays(1);
                    // Here the span is taken from today's date at midnight. When ExpiryAt has no
                    // time part this gives whole days: ExpiryAt today gives 1, and yesterday gives
                    // 0 and the expired message.
                    TimeSpan d2 = expireTime.Subtract(DateTime.Now.Date);
                    var remainderDay = Common.Utility.CommonUtil.Precision(Convert.ToDecimal(d2.TotalDays), 2);
                    if (remainderDay > 0)
                    {
                        loginOutputDto.IsOpenCustomerRemind = 2;
                        loginOutputDto.RemindMsg = string.Format("哈喽，您当前登录的是试用账户，还可试用{0}天，请及时联系客服购买正式版！".T("zh_CN"), remainderDay);
                    }
                    else
                    {
                        loginOutputDto.IsOpenCustomerRemind = 1;
                        loginOutputDto.RemindMsg = "哈喽，您的试用账户已到期，请及时联系客服购买正式版！".T("zh_CN");
                    }
                }
                else if (comp.State == 2)
                {
                    loginOutputDto.RemindMsg = "哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！".T("zh_CN");
                    loginOutputDto.IsOpenCustomerRemind = 0;
                }
                else if (comp.State == 3)
                {
                    DateTime d1 = comp.ExpiryAt.ToDateTimeByLong();
                    DateTime expireTime = d1.AddDays(1);
                    TimeSpan d2 = expireTime.Subtract(DateTime.Now.Date);
                    //比较时间小于等于0提示已过期
                    var remainderDay = Common.Utility.CommonUtil.Precision(Convert.ToDecimal(d2.TotalDays), 2);
                    if (remainderDay <= 0)
                    {
                        loginOutputDto.RemindMsg = "哈喽，您的账户已到期，请及时联系客服进行续费使用！".T("zh_CN");
                        loginOutputDto.IsOpenCustomerRemind = 1;
                    }
                    else if (remainderDay <= 15 && remainderDay > 0)
                    {
                        loginOutputDto.RemindMsg = string.Format("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！".T("zh_CN"), remainderDay);
                        loginOutputDto.IsOpenCustomerRemind = 2;
                    }
                    else if (remainderDay <= 30 && remainderDay > 15)
                    {
                        loginOutputDto.RemindMsg = string.Format("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！".T("zh_CN"), remainderDay);
                        loginOutputDto.IsOpenCustomerRemind = 0;
                    }
                    else
                    {
                        loginOutputDto.RemindMsg = "哈喽，我们将会全心全意为您提供满意周到的咨询服务,也希望您能支持和监督我们的服务！".T("zh_CN");
                        loginOutputDto.IsOpenCustomerRemind = 0;
                    }
                }
            }
            else if (comp.AgentTag == "welrelix")
            {
                // Welrelix companies take contact details only from the KefuID customer record;
                // without one, the contact fields stay unset.
                if (comp.KefuID != 0)
                {
                    var welrelixCustomerInfo = new CompService().GetCustomerInfo(comp.KefuID);
                    if (welrelixCustomerInfo != null)
                    {
                        loginOutputDto.HotLine = "";
                        loginOutputDto.CustomerQQ = "";
                        loginOutputDto.HeadImage = welrelixCustomerInfo.HeadImage == null ? "" : welrelixCustomerInfo.HeadImage.Replace("http://skin1.imagehost.example", Configs.AppSettingsValue("QrCodeSkinUrl"));
                        loginOutputDto.WechatNumber = welrelixCustomerInfo.WechatNumber;
                        loginOutputDto.WechatQRCode = welrelixCustomerInfo.WechatQRCode;
                        loginOutputDto.CustomerNickName = welrelixCustomerInfo.NickName;
                    }
                }

                // The order is CompType first, then State 1, then the shop's ExpirationTime
                // whatever StoreManagement is: 0 gets the generic text, positive values use the
                // same 15- and 30-day thresholds, and a negative value sets no reminder.
                if (comp.CompType != 0)
                {
                    loginOutputDto.RemindMsg = "哈喽！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN");
                    loginOutputDto.IsOpenCustomerRemind = 0;
                }
                else if (comp.State == 1)
                {
                    //获取当前公司离到期时间还剩余几天
                    DateTime d1 = shopinfo.ExpirationTime.ToDateTimeByLong();
                    DateTime expireTime = d1.AddDays(1);
                    TimeSpan d2 = expireTime.Subtract(DateTime.Now);
                    var remainderDay = Common.Utility.CommonUtil.Precision(Convert.ToDecimal(d2.TotalDays), 2);
                    if (remainderDay > 0)
                    {
                        loginOutputDto.IsOpenCustomerRemind = 2;
                        loginOutputDto.RemindMsg = string.Format("哈喽，您当前登录的是试用账户，还可试用{0}天！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN"), remainderDay);
                    }
                    else
                    {
                        loginOutputDto.IsOpenCustomerRemind = 1;
                        loginOutputDto.RemindMsg = "哈喽，您的试用账户已到期，请购买正式版继续使用！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN");
                    }
                }
                else if (shopinfo.ExpirationTime == 0)
                {
                    loginOutputDto.RemindMsg = "哈喽！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN");
                    loginOutputDto.IsOpenCustomerRemind = 0;
                }
                else if (shopinfo.ExpirationTime > 0)
                {
                    DateTime d1 = shopinfo.ExpirationTime.ToDateTimeByLong();
                    DateTime expireTime = d1.AddDays(1);
                    TimeSpan d2 = expireTime.Subtract(DateTime.Now);
                    //比较时间小于等于0提示已过期
                    var remainderDay = Common.Utility.CommonUtil.Precision(Convert.ToDecimal(d2.TotalDays), 2);
                    if (remainderDay <= 0)
                    {
                        loginOutputDto.RemindMsg = "哈喽，您的账户已到期！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN");
                        loginOutputDto.IsOpenCustomerRemind = 1;
                    }
                    else if (remainderDay <= 15 && remainderDay > 0)
                    {
                        loginOutputDto.RemindMsg = string.Format("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN"), remainderDay);
                        loginOutputDto.IsOpenCustomerRemind = 2;
                    }
                    else if (remainderDay <= 30 && remainderDay > 15)
                    {
                        loginOutputDto.RemindMsg = string.Format("哈喽，您的账户还剩余{0}天到期，为了不影响您的正常使用，请及时续费！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN"), remainderDay);
                        loginOutputDto.IsOpenCustomerRemind = 0;
                    }
                    else
                    {
                        loginOutputDto.RemindMsg = "哈喽！我是您的专属智慧经营规划师，加我微信，免费获取门店营销方案~".T("zh_CN");
                        loginOutputDto.IsOpenCustomerRemind = 0;
                    }
                }
            }
            //测试账户或者oem账户或者代理分享账户，不让提示出来
            if (comp.IsTest == 1 || comp.CompType != 0)
            {
                // This runs after every branch, so test and non-zero CompType companies never get
                // a highlighted reminder, whatever message was set.
                loginOutputDto.IsOpenCustomerRemind = 0;
            }
            #endregion

            loginOutputDto.LomoTopLogo = "";
            loginOutputDto.LoginTopLogo = "";
            // Logos are chosen in order. A custom skin uses the lower-cased company code, so code
            // ABC gives "{ImageDomain}/skin/abc/pos/logo.png". Otherwise an OEM agent, or the OEM
            // creating agent of a non-senior agent, uses "!" plus its account. Anything still
            // blank falls back to the welrelix or default skin.
            if (loginOutputDto.CustomSkin != 0)
            {
                loginOutputDto.LomoTopLogo = loginOutputDto.ImageServerPath + "/skin/" + loginOutputDto.CompCode.ToLower() + "/pos/logo.png";
                loginOutputDto.LoginTopLogo = loginOutputDto.ImageServerPath + "/skin/" + loginOutputDto.CompCode.ToLower() + "/pos/logo-login.png";
            }
            else
            {
                // agentInfo is whichever agent record was last loaded above, and each of those
                // loads is done by comp.AgentAccount.
                if (!string.IsNullOrWhiteSpace(comp.AgentAccount) && agentInfo != null)
                {
                    if (agentInfo.IsOEM == 1)
                    {
                        loginOutputDto.LomoTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "!" + agentInfo.Account + "/pos/logo.png"; ;
                        loginOutputDto.LoginTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "!" + agentInfo.Account + "/pos/logo-login.png"; ;
                    }
                    else
                    {
                        if (agentInfo.IsSeniorAgent == 0 && !string.IsNullOrWhiteSpace(agentInfo.CreateAgent))
                        {
                            var createAgentModel = compService.GetAgentByAccount(agentInfo.CreateAgent);
                            if (createAgentModel != null && createAgentModel.IsOEM == 1)
                            {
                                loginOutputDto.LomoTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "!" + createAgentModel.Account + "/pos/logo.png";
                                loginOutputDto.LoginTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "!" + createAgentModel.Account + "/pos/logo-login.png";
                            }
                        }
                    }
                }
            }
            if (string.IsNullOrWhiteSpace(loginOutputDto.LomoTopLogo))
            {
                if (loginOutputDto.AgentTag == "welrelix")
                {
                    loginOutputDto.LomoTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "welrelix" + "/pos/logo.png";
                    loginOutputDto.LoginTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "welrelix" + "/pos/logo-login.png";
                }
                else
                {
                    loginOutputDto.LomoTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "default" + "/pos/logo.png";
                    loginOutputDto.LoginTopLogo = loginOutputDto.ImageServerPath + "/skin/" + "default" + "/pos/logo-login.png";
                }
            }

            // SID is the account and the stored password joined by "|", DES-encrypted with the
            // company's InterfaceKey and URL-encoded; for example account admin becomes "admin|"
            // followed by the stored password before encryption.
            loginOutputDto.SID = HttpUtility.UrlEncode(DESHelper.Encrypt(master.UserAccount + "|" + masterOldPwd, comp.InterfaceKey));
            // An expired shop or company still receives the full output, but with status 0 and
            // code 100027 in store-management mode or 100010 otherwise, so clients must read data
            // even when the status is a failure.
            if (isShopExpirationTime)
            {
                if (wxconfig != null)
                {
                    if (wxconfig.StoreManagement == 1)
                    {
                        return new ToResultJson(0, "100027") { data = loginOutputDto };//有效期到期，登录成功，只能查看和做盘点
                    }
                    else
                    {
                        return new ToResultJson(0, "100010") { data = loginOutputDto };//有效期到期，登录成功，只能查看和做盘点
                    }

                }
                else
                {
                    return new ToResultJson(0, "009905", "企业未进行第三方平台配置");
                }

            }
            // Only this path returns status 1 together with the login output.
            return new ToResultJson(1, "000000", "登录成功", loginOutputDto);
        }
        #endregion
    }
}

using System;
using System.IO;
using System.Net;
using System.Web;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections.Generic;
using Luck.Weixin.DTO;
using Luck.Server.DTO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Luck.Common.Log4Net;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.Application;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 小程序公共服务
    /// </summary>
    public class AppletCommService
    {
        #region 变量
        /// <summary>
        /// Reads use the read connection string and writes use the other one. The write helper is
        /// always used for Update, Add and Execute.
        /// </summary>
        static ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        /// <summary>
        /// Both helpers are static and created once with the class, so every AppletCommService
        /// instance shares them. The methods below read through _ServerDapperHelper even right
        /// after writing through this one, as in FindAuthorizeRequsetInfo, where the authorizer row
        /// is reread after the company row is updated.
        /// </summary>
        static ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);

        #endregion
        #region 小程序信息
        /// <summary>
        /// Reads the company's mini program row by CompID with a fixed column list (ID, CompID,
        /// AppID, AppSecret, IsIndependent, IsNeedAuthorize, IsAuthorize, AuditState) instead of
        /// every column. The other methods in this class load the whole row into CollectMoneyList
        /// with SELECT *.
        /// </summary>
        public MPCollectMoneyListInfoDto FindCollectMoneyListInfo(int compId)
        {
            var sql = string.Format("SELECT ID,CompID,AppID,AppSecret,IsIndependent,IsNeedAuthorize,IsAuthorize,AuditState from tbl_v8_comp_mp_info where CompID={0} ", compId);
            return _ServerDapperHelper.Instance.Single<MPCollectMoneyListInfoDto>(sql);
        }

        /// <summary>
        /// Id is the mini program row's ID, which the authorizer table stores as CollectMoneyID,
        /// not the company ID. To start from a company, look up its row first, as
        /// FindAppUserVersion does.
        /// </summary>
        public CollectMoneyAuthorizer FindCollectMoneyAuthorizerInfo(int Id)
        {
            return _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", Id));
        }

        /// <summary>
        /// Returns the summary of a company's mini program: mode, displayed state, name, head
        /// image, committed version, QR code URL, whether a newer template exists, domain, last
        /// review failure reason and whether the company is formal. Company, row and platform
        /// config must all exist. Any exception, including bad stored JSON or an unparsable
        /// version, is caught and returned as 009902 with the exception message.
        /// </summary>
        public ToResultJson FindAppletBasicsInfo(int compId, string hostPortUrl)
        {
            // Stays at status 0 until every step below has run. The success fields are filled in
            // only at the end, so an early return or the catch never hands out status 1.
            ToResultJson result = new ToResultJson(0, "");
            try
            {
                CompInfo compInfo = _ServerDapperHelper.Instance.Single<CompInfo>(string.Format(" SELECT * from tbl_complist where ID={0}", compId));
                // A company without CompCode is treated as missing, because CompCode is needed as
                // the QR scene and the mini program token.
                if (compInfo == null || string.IsNullOrEmpty(compInfo.CompCode))
                {
                    // Returned before the platform config is read, so a missing company is
                    // reported first even when hostPortUrl has no configuration.
                    return new ToResultJson(0, "009904", "企业信息不存在!");
                }
                //查询小程序信息
                var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compInfo.ID);
                CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
                // ID < 0 counts as missing, so a row with ID 0 still passes. The same check guards
                // the row lookups in the other methods.
                if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
                {
                    return new ToResultJson(0, "009904", "企业小程序信息不存在!");
                }
                //查询平台配置信息
                WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
                //是否独立，是否授权 应用主体 头像 版本 图片 审核说明
                if (openConfig == null)
                {
                    // The platform config found for hostPortUrl supplies the AppID and AppSecret
                    // used for tokens and the PCUrl returned as domainName, so nothing after this
                    // point can run without it.
                    return new ToResultJson(0, "009905", "第三方平台配置不存在!");
                }
                //0-不是，1-是
                int isIndependent = 0;
                //0-不需要授权 1-需要授权待检验 2-不需要授权待检测 3-授权待检测 4-授权待检验 5-检测成功 6- 检测失败
                int isAuthorize = 0;
                // Fallback display name. It is replaced by the agent's program name on the first
                // branch or by the authorised nick name in the authorised branch.
                string appName = "街边易购";
                string appHead = string.Empty;
                string appUserVersion = string.Empty;
                string appQRCode = string.Empty;
                // Becomes 1 only in the authorised independent branch, when no version is stored
                // yet or the newest template is newer than the stored one.
                int isCanUpdate = 0;

                //当小程序为共享小程序（授权没有检测），独立小程序已经检测成功 查询图片信息
                if (collectMoneyInfo.IsIndependent == 0 || (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 0) || (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 1 && collectMoneyInfo.IsAuthorize == 1 && collectMoneyInfo.AuditState == 5))
                {
                    // Three cases arrive here: shared programs (IsIndependent 0), independent ones
                    // that need no authorisation, and authorised independent ones already released
                    // (AuditState 5). All three show the unlimited code generated for the company
                    // rather than the code fetched with the authorizer token.
                    var compInfoModel = new CompService().FindCompInfoByID(compInfo.ID);
                    if (compInfo != null && !string.IsNullOrEmpty(compInfoModel.AgentAccount))
                    {
                        // GetAgentAppIdAndSecret is looked up by the company's AgentAccount, and
                        // its SProgramName replaces the fallback name only when it is non-empty.
                        var authorizationInfo = new CompService().GetAgentAppIdAndSecret(compInfo.AgentAccount);
                        if (authorizationInfo != null && !string.IsNullOrEmpty(authorizationInfo.SProgramName))
                        {
                            appName = authorizationInfo.SProgramName;
                        }
                    }

                    // The QR code is generated once and then served from AppletQRCode. A failed
                    // generation stores an empty string, so the next call tries again.
                    if (string.IsNullOrWhiteSpace(collectMoneyInfo.AppletQRCode))
                    {
                        //获取二维码
                        CreateMpCodeInputDto createShopQRCodeInputDto = new CreateMpCodeInputDto();
                        createShopQRCodeInputDto.CompID = compInfo.ID.ToString();
                        // scene carries CompCode so that the scanned code identifies the shop.
                        // Shared mini programs open the tabbar home page, while independent ones
                        // open pages/index/index.
                        createShopQRCodeInputDto.scene = compInfo.CompCode;
                        //共享
                        if (collectMoneyInfo.IsIndependent == 0 || (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 0))
                        {
                            createShopQRCodeInputDto.page = "pages/tabbar/home";
                        }
                        else
                        {
                            createShopQRCodeInputDto.page = "pages/index/index";
                        }
                        // The same request shape, width 680 and page choice are built again in
                        // both release methods after a successful release, so a change to the QR
                        // request has to be made in all three places.
                        createShopQRCodeInputDto.width = 680;
                        // GetWxaCodeUnlimit is given the company's AgentTag and the request host.
                        // Only status 1 counts. In that case qrCode.data is cast to string and
                        // passed to GetFolderUrl with 3, the company ID and the name mendian.jpg,
                        // and the returned URL is used. Any other status leaves appQRCode empty,
                        // and that empty value is what gets saved below.
                        var qrCode = WxCommService.GetWxaCodeUnlimit(createShopQRCodeInputDto, compInfo.AgentTag, hostPortUrl);
                        if (qrCode.status == 1)
                        {
                            appQRCode = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(3, compInfo.ID, "mendian.jpg", (string)qrCode.data);
                        }
                        // A failure to save the QR URL is ignored. The freshly generated URL is
                        // still returned to the caller.
                        try
                        {
                            collectMoneyInfo.AppletQRCode = appQRCode;
                            // The column list names AppletQRCode alone, so the rest of the loaded
                            // row is passed along but only that column is named for the update.
                            _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AppletQRCode" });
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // A stored URL is returned as is. After a release, both release methods
                        // overwrite it with a freshly generated one.
                        appQRCode = collectMoneyInfo.AppletQRCode;
                    }

                }
                //独立小程序已经授权 通过接口获取小程序码
                else if (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 1 && collectMoneyInfo.IsAuthorize == 1)
                {
                    // An authorised independent program that has not yet reached AuditState 5 gets
                    // its code from GetQRcodeUrl. That method downloads the code with the
                    // authorizer token and stores it again on every call to this method.
                    appQRCode = GetQRcodeUrl(compInfo.ID, openConfig);
                }
                //独立小程序已经授权检测 查询小程序代码版本信息
                if (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 1 && collectMoneyInfo.IsAuthorize == 1)
                {
                    // This block also runs for authorised programs at AuditState 5. Those keep the
                    // QR code from the first branch but take name and head image from the stored
                    // authorizer record and get the version check.
                    var agentInfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
                    if (agentInfo != null)
                    {
                        // user_version is the template version that SmallProgramCommit saved after
                        // its last successful commit. It stays empty until a commit succeeds.
                        appUserVersion = agentInfo.user_version;
                        // Assumes authorizer_info holds the JSON stored at authorisation. An empty
                        // or malformed value throws and ends in the 009902 catch.
                        var authorizerInfo = JsonConvert.DeserializeObject<MPAuthorizerInfoResultDto>(agentInfo.authorizer_info);
                        // The authorised nick name overrides the agent name or fallback chosen
                        // earlier.
                        appName = authorizerInfo.authorizer_info.nick_name;
                        appHead = authorizerInfo.authorizer_info.head_img;
                        TemplateInfo templateLastInfo = null;
                        // The template list belongs to the third-party platform, so it is
                        // requested with the component token rather than the authorizer token.
                        string accessToken = GetAccessTokenStr(openConfig);
                        //检查当前小程序所属模板是不是最新的
                        HttpWebResponse responseTemplate = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/gettemplatelist?access_token={0}", accessToken));
                        // A non-200 reply, an empty body or a non-zero errcode leaves
                        // templateLastInfo null. isCanUpdate then stays 0 and the call still
                        // succeeds.
                        if (responseTemplate.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string resultTemplate = new StreamReader(responseTemplate.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                            if (!string.IsNullOrEmpty(resultTemplate))
                            {
                                //成功
                                GetTemplateListMsg templateMsg = JsonConvert.DeserializeObject<GetTemplateListMsg>(resultTemplate);
                                // create_time decides which template is newest, not user_version.
                                // An empty list makes FirstOrDefault return null.
                                if (templateMsg.errcode == 0)
                                {
                                    //获取按时间最新模板信息
                                    templateLastInfo = templateMsg.template_list.OrderByDescending(o => o.create_time).FirstOrDefault();
                                }
                            }
                        }
                        if (templateLastInfo != null)
                        {
                            if (string.IsNullOrEmpty(agentInfo.user_version))
                            {
                                // Nothing has been committed yet, so any template counts as an
                                // update.
                                isCanUpdate = 1;
                            }
                            else
                            {
                                // Versions are compared part by part as numbers, with a missing
                                // part counting as 0. For example, "1.0.6" is newer than "1.0.5",
                                // which allows an update. A non-numeric
                                // version makes long.Parse throw, which ends in the outer catch
                                // with code 009902.
                                if (AutoUpdateService.CompareVersions(templateLastInfo.user_version, agentInfo.user_version) > 0)
                                {
                                    isCanUpdate = 1;
                                }
                            }
                        }
                    }
                }
                // isIndependent is reported as 0 for shared, 1 for independent without
                // authorisation and 2 for independent with authorisation. Only case 2 exposes the
                // real AuditState. The other two always report 5.
                if (collectMoneyInfo.IsIndependent == 0)
                {
                    isIndependent = 0;
                    isAuthorize = 5;
                }
                else if (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 0)
                {
                    isIndependent = 1;
                    isAuthorize = 5;
                }
                else if (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 1)
                {
                    isIndependent = 2;
                    // For programs that need authorisation, the stored AuditState passes through
                    // unchanged, for example 1 while a review is running, 3 after a rejection or 4
                    // after code is committed. An IsIndependent value other than 0 or 1 matches
                    // none of these cases and leaves isIndependent and isAuthorize both at 0.
                    isAuthorize = collectMoneyInfo.AuditState;
                }
                // Starts as formal (1) and is cleared by the test or type check below. For
                // example, IsTest 0 with CompType 2 gives 0.
                int IsFormal = 1;
                // A test company or any non-zero CompType is reported as not formal.
                if (compInfo.IsTest == 1 || compInfo.CompType != 0)
                {
                    IsFormal = 0;
                }
                var data = new
                {
                    isIndependent = isIndependent,
                    isAuthorize = isAuthorize,
                    appName = appName,
                    appHead = appHead,
                    appUserVersion = appUserVersion,
                    appQRCode = appQRCode,
                    isCanUpdate = isCanUpdate,
                    domainName = "https://" + openConfig.PCUrl,
                    AppletAuditFailReason = collectMoneyInfo.AppletAuditFailReason,
                    IsFormal = IsFormal
                };

                result.status = 1;
                // 000000 is the success code used across this class.
                result.code = "000000";
                result.data = data;
                return result;
            }
            catch (Exception ex)
            {
                // The exception's own message becomes the message returned to the caller.
                return new ToResultJson(0, "009902", ex.Message);
            }
        }


        /// <summary>
        /// Returns an empty string, never null, when the company, its authorizer record or the
        /// version is missing.
        /// </summary>
        public string FindAppUserVersion(int compId)
        {
            // Two lookups: the company's row by CompID, then the authorizer record by that row's
            // ID.
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null)
            {
                return "";
            }
            CollectMoneyAuthorizer collectMoneyAuthorizerInfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
            if (collectMoneyAuthorizerInfo == null)
            {
                return "";
            }
            if (string.IsNullOrEmpty(collectMoneyAuthorizerInfo.user_version))
            {
                collectMoneyAuthorizerInfo.user_version = "";
            }
            return collectMoneyAuthorizerInfo.user_version;
        }


        /// <summary>
        /// 获取授权参数
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        public ToResultJson FindAuthorizeParameterInfo(int compId, string hostPortUrl, string luckapitoken)
        {
            // Returns what a page needs to open the platform's authorisation screen: the platform
            // AppID, a fresh pre_auth_code and the encoded redirect URL. An exception in any step
            // is caught and returned as 009902.
            ToResultJson result = new ToResultJson(0, "");
            try
            {
                WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
                if (openConfig == null)
                {
                    return new ToResultJson(0, "009905", "第三方平台配置不存在!");
                }

                // httpStrType fills the {2} slot below, so it sets only the scheme of the redirect
                // URL.
                string httpStrType = "https";
                // Only the development tunnel host is reached over plain http. Every other host
                // gets https in the redirect.
                if (hostPortUrl.Contains("devtunnel.example"))
                {
                    httpStrType = "http";
                }

                //回跳地址，公众号首页地址
                string redirect_uri = HttpUtility.UrlEncode(string.Format("{2}://{0}{1}", openConfig.MPUrl, "/WeChat/MPBuilder/Index?tooken=" + luckapitoken, httpStrType), System.Text.Encoding.UTF8);

                //获取平台鉴权ticket
                string componentVerifyTicket = string.Empty;
                // The pre-auth code needs the latest verify ticket pushed by the platform. With no
                // stored ticket an empty one is passed and the check below reports failure.
                WxOpenAuthorize wxOpenAuthorize = WxCommService.GetWxOpenAuthorizeInfo("component_verify_ticket", openConfig.AppID);
                if (wxOpenAuthorize != null)
                {
                    componentVerifyTicket = wxOpenAuthorize.AuthorizeInfo;
                }
                // The platform AppID, AppSecret and ticket are handed to Getpre_auth_code. A blank
                // or whitespace reply is the failure checked for and is returned as 009904.
                string pre_auth_code = WxCommService.Getpre_auth_code(openConfig.AppID, openConfig.AppSecret, componentVerifyTicket);
                if (string.IsNullOrWhiteSpace(pre_auth_code))
                {
                    return new ToResultJson(0, "009904", "获取pre_auth_code失败!");
                }
                result.status = 1;
                var data = new
                {
                    appid = openConfig.AppID,
                    pre_auth_code = pre_auth_code,
                    redirect_uri = redirect_uri
                };
                result.code = "000000";
                result.data = data;
                return result;
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009902", ex.Message);
            }
        }

        /// <summary>
        /// 获取授权返回信息
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        public ToResultJson FindAuthorizeRequsetInfo(int compId, string auth_code, string hostPortUrl)
        {
            //应用主体
            string appName = string.Empty;
            // Finishes authorisation after the platform redirects back with auth_code. Given a
            // code and a component token, it exchanges the code, fetches the profile, refuses an
            // original ID already bound to another row, saves AppID, name and state, stores the
            // tokens and then commits code. If either is missing, it only rereads the stored
            // profile. This method has no try/catch, so exceptions reach the caller.
            string appHead = string.Empty;
            string appQRCode = string.Empty;
            // -1 stays in place unless a profile supplies verify_type_info.id. The result turns -1
            // into the unverified label and any other id into the certified label.
            int verify_type_info = -1;
            string signature = string.Empty;

            //查询平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            //是否独立，是否授权 应用主体 头像 版本 图片 审核说明
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //获取授权小程序及授权信息
            CollectMoneyAuthorizer agentinfo = new CollectMoneyAuthorizer();
            // Both platform calls below need this component token. An empty token or an empty
            // auth_code sends the call to the stored-record branch at the end.
            string accessToken = GetAccessTokenStr(openConfig);
            // Without an auth_code the method only rereads the stored authorizer record. It
            // assumes that a record with authorizer_info already exists.
            if (!string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(auth_code))
            {
                // api_query_auth turns auth_code into the authorizer's appid, access token,
                // refresh token and expires_in.
                string authorizationinfoUrl = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_query_auth?component_access_token={0}", accessToken);
                var parameterInfo = new
                {
                    component_appid = openConfig.AppID,
                    authorization_code = auth_code
                };
                HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(authorizationinfoUrl, JsonConvert.SerializeObject(parameterInfo));
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string result = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(result))
                    {

                        QueryAuthDto queryauthInfo = JsonConvert.DeserializeObject<QueryAuthDto>(result);
                        // A reply without authorization_info or appid skips every step below. The
                        // method then still returns status 1 with empty name, head image and
                        // signature.
                        if (queryauthInfo.authorization_info != null && !string.IsNullOrWhiteSpace(queryauthInfo.authorization_info.authorizer_appid))
                        {
                            //得到小程序授权信息，查询小程序的基本信息
                            //小程序基本信息 
                            //appName nick_name authorizer_info.nick_name
                            //appHead head_img authorizer_info.head_img
                            //qrcode_url authorizer_info.qrcode_url
                            //verify_type_info authorizer_info.verify_type_info
                            //signature authorizer_info.signature
                            var getauthorizationinfoUrl = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_get_authorizer_info?component_access_token={0}", accessToken);
                            // The profile call returns nick name, head image, QR URL, verification
                            // type, signature and original ID. The raw reply is stored whole as
                            // authorizer_info, so FindAppletBasicsInfo and the stored-record
                            // branch can read it later without calling the platform.
                            var parameterAccountInfo = new
                            {
                                component_appid = openConfig.AppID,
                                authorizer_appid = queryauthInfo.authorization_info.authorizer_appid
                            };

                            HttpWebResponse AccountResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(getauthorizationinfoUrl, JsonConvert.SerializeObject(parameterAccountInfo));
                            if (AccountResponse.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                string Accountresult = new StreamReader(AccountResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                                if (!string.IsNullOrEmpty(Accountresult))
                                {
                                    MPAuthorizerInfoResultDto MPAuthorizerInfo = JsonConvert.DeserializeObject<MPAuthorizerInfoResultDto>(Accountresult);
                                    // user_name is the original ID. It is checked for use by
                                    // another row and saved as authorizer_origin_id, which
                                    // SmallProgramRelease uses to find the row when a review
                                    // result arrives.
                                    if (MPAuthorizerInfo != null && !string.IsNullOrEmpty(MPAuthorizerInfo.authorizer_info.user_name))
                                    {
                                        // The same original ID may be bound to only one company. A
                                        // match on another CollectMoneyID row refuses the
                                        // authorisation.
                                        var filter = string.Format("SELECT * from tbl_v8_single_mp_authorizer where authorizer_origin_id='{0}' and CollectMoneyID !={1} ", MPAuthorizerInfo.authorizer_info.user_name, collectMoneyInfo.ID);
                                        // The query excludes this row's own CollectMoneyID, so
                                        // authorising the same program again for the same company
                                        // passes.
                                        var agentAuthorizerList = _ServerDapperHelper.Instance.Get<CollectMoneyAuthorizer>(filter);
                                        if (agentAuthorizerList.Any())
                                        {
                                            return new ToResultJson(0, "009904", "该小程序已经被平台其它小程序占用!");
                                        }
                                        appName = MPAuthorizerInfo.authorizer_info.nick_name;
                                        appHead = MPAuthorizerInfo.authorizer_info.head_img;
                                        appQRCode = MPAuthorizerInfo.authorizer_info.qrcode_url;
                                        verify_type_info = MPAuthorizerInfo.authorizer_info.verify_type_info.id;
                                        signature = MPAuthorizerInfo.authorizer_info.signature;
                                        collectMoneyInfo.AppletName = appName;
                                        // After authorising, AuditState 4 marks code ready to be
                                        // submitted, and IsAuthorize 1 switches
                                        // FindAppletBasicsInfo to the authorised branch.
                                        collectMoneyInfo.AuditState = 4;
                                        collectMoneyInfo.IsAuthorize = 1;
                                        // The company row's AppID becomes the authorised program's
                                        // appid returned by api_query_auth.
                                        collectMoneyInfo.AppID = queryauthInfo.authorization_info.authorizer_appid;
                                        var updStr = "AppletName,AuditState,IsAuthorize,AppID".Split(',');
                                        // The authorizer tokens are only written when the company
                                        // row was updated, so a failed update leaves the old
                                        // tokens in place.
                                        int upResult = _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), updStr) > 0 ? 1 : 0;
                                        if (upResult == 1)
                                        {
                                            // The record is reread through the read helper to
                                            // choose between updating it and inserting a new one.
                                            agentinfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
                                            // An existing record, recognised by a non-empty string
                                            // ID, is updated in place. Otherwise a new record with
                                            // a generated ID is inserted, which keeps one record
                                            // per CollectMoneyID.
                                            if (agentinfo != null && !string.IsNullOrWhiteSpace(agentinfo.ID))
                                            {
                                                agentinfo.authorizer_appid = queryauthInfo.authorization_info.authorizer_appid;
                                                agentinfo.authorizer_access_token = queryauthInfo.authorization_info.authorizer_access_token;
                                                agentinfo.authorizer_refresh_token = queryauthInfo.authorization_info.authorizer_refresh_token;
                                                // authorizer_info keeps the full text of the profile
                                                // reply.
                                                agentinfo.authorizer_info = Accountresult;
                                                // ExpirexIn keeps expires_in as text. double.Parse
                                                // on the next line throws if the value is not
                                                // numeric, and with no catch here that exception
                                                // reaches the caller.
                                                agentinfo.ExpirexIn = queryauthInfo.authorization_info.expires_in;
                                                // AddTime stores the expiry moment, now plus
                                                // expires_in. For example, 7200 seconds gives two
                                                // hours ahead. GetAuthorizerAccessToken depends on
                                                // this.
                                                agentinfo.AddTime = DateTime.Now.AddSeconds(double.Parse(queryauthInfo.authorization_info.expires_in)).ToLongValue();
                                                agentinfo.authorizer_origin_id = MPAuthorizerInfo.authorizer_info.user_name;
                                                var updsaStr = "authorizer_appid,authorizer_access_token,authorizer_refresh_token,authorizer_info,ExpirexIn,AddTime,authorizer_origin_id".Split(',');
                                                // The ID is quoted in the where clause because
                                                // authorizer IDs are strings.
                                                _ServerWriteDapperHelper.Instance.Update<CollectMoneyAuthorizer>(agentinfo, "tbl_v8_single_mp_authorizer", string.Format(" Id='{0}'", agentinfo.ID), updsaStr);
                                            }
                                            else
                                            {
                                                agentinfo = new CollectMoneyAuthorizer();
                                                // IdWorker supplies the new record's ID. CreateTime
                                                // is set only on insert, and the update branch above
                                                // leaves it alone.
                                                agentinfo.ID = IdWorker.Current.nextId();
                                                agentinfo.CollectMoneyID = collectMoneyInfo.ID;
                                                agentinfo.authorizer_appid = queryauthInfo.authorization_info.authorizer_appid;
                                                agentinfo.authorizer_access_token = queryauthInfo.authorization_info.authorizer_access_token;
                                                agentinfo.authorizer_refresh_token = queryauthInfo.authorization_info.authorizer_refresh_token;
                                                agentinfo.authorizer_info = Accountresult;
                                                agentinfo.ExpirexIn = queryauthInfo.authorization_info.expires_in;
                                                agentinfo.AddTime = DateTime.Now.AddSeconds(double.Parse(queryauthInfo.authorization_info.expires_in)).ToLongValue();
                                                agentinfo.CreateTime = DateTime.Now.ToLongValue();
                                                agentinfo.authorizer_origin_id = MPAuthorizerInfo.authorizer_info.user_name;

                                                _ServerWriteDapperHelper.Instance.Add<CollectMoneyAuthorizer>(agentinfo, "tbl_v8_single_mp_authorizer", "");
                                            }
                                        }
                                    }
                                    //小程序提交代码并设置代码授权访问地址
                                    ToResultJson commitResult = SmallProgramCommit(compId, hostPortUrl);
                                    // The commit sits inside the check for a non-empty profile
                                    // reply but outside the user_name and update checks.
                                    // SmallProgramCommit reloads the company, row, config and
                                    // authorizer record from compId itself. Only a failed commit
                                    // is returned here. On success the profile result below is
                                    // built instead.
                                    if (commitResult.status == 0)
                                    {
                                        return commitResult;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Stored-record branch: reads the profile saved at authorisation instead of
                // calling the platform.
                agentinfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
                var authorizerInfo = JsonConvert.DeserializeObject<MPAuthorizerInfoResultDto>(agentinfo.authorizer_info);
                appName = authorizerInfo.authorizer_info.nick_name;
                appHead = authorizerInfo.authorizer_info.head_img;
                appQRCode = authorizerInfo.authorizer_info.qrcode_url;
                verify_type_info = authorizerInfo.authorizer_info.verify_type_info.id;
                signature = authorizerInfo.authorizer_info.signature;
            }
            // appQRCode in the result comes from GetQRcodeUrl, which downloads the code with the
            // authorizer token and stores it again, rather than from the profile's qrcode_url.
            var relustData = new
            {
                //  小程序信息表  兼容旧版本改为不重新获取
                appName = appName,
                appHead = appHead,
                appQRCode = GetQRcodeUrl(compId, openConfig),
                AppletTypeDesc = verify_type_info == -1 ? "未认证" : "微信认证",
                //   新增字段
                appSignature = signature,
                AppletCategory = string.IsNullOrWhiteSpace(collectMoneyInfo.AppletCategory) ? "" : collectMoneyInfo.AppletCategory,
                domainName = openConfig.PCUrl,
                ImageDomain = Configs.AppSettingsValue("ImageDomain"),
            };

            // Reaching this point yields status 1, whichever branch above ran.
            return new ToResultJson { data = relustData, code = "000000", status = 1 };
        }

        /// <summary>
        /// Uploads the newest platform template as the authorised program's code. The steps run in
        /// order: authorizer token, template list through the component token, server domains,
        /// privacy settings, and the commit itself only if the domain step was accepted. On success
        /// the template's user_version is saved, and FindAppletBasicsInfo and
        /// SmallProgramUpdateCode compare against it.
        /// </summary>
        public ToResultJson SmallProgramCommit(int compId, string hostPortUrl)
        {
            // Stays at status 0 on every path that does not reach an accepted commit, except where
            // a failure path returns its own result.
            ToResultJson result = new ToResultJson(0, "");
            //查询企业信息
            CompInfo compInfo = _ServerDapperHelper.Instance.Single<CompInfo>(string.Format(" SELECT * from tbl_complist where ID={0}", compId));
            if (compInfo == null || string.IsNullOrEmpty(compInfo.CompCode))
            {
                return new ToResultJson(0, "009904", "企业信息不存在!");
            }
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //查询平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            //获取代码模板最新更新记录
            CollectMoneyAuthorizer agentInfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
            // Committing needs a stored authorizer record, whose authorizer_appid goes into
            // ext_json.
            if (agentInfo != null && !string.IsNullOrEmpty(agentInfo.ID))
            {
                // The empty catch below covers everything from the token to the final update, so
                // an exception returns result as it stands at that moment.
                try
                {
                    string authorizer_access_token = string.Empty;
                    TemplateInfo templateLastInfo = null;
                    //获取授权小程序accessToken
                    authorizer_access_token = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);

                    // The component token is needed here only for the template list.
                    string accessToken = GetAccessTokenStr(openConfig);
                    //检查当前小程序所属模板是不是最新的
                    HttpWebResponse responseTemplate = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/gettemplatelist?access_token={0}", accessToken));
                    if (responseTemplate.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string resultTemplate = new StreamReader(responseTemplate.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                        if (!string.IsNullOrEmpty(resultTemplate))
                        {
                            //成功
                            GetTemplateListMsg templateMsg = JsonConvert.DeserializeObject<GetTemplateListMsg>(resultTemplate);
                            //获取按时间最新模板信息
                            templateLastInfo = templateMsg.template_list.OrderByDescending(o => o.create_time).FirstOrDefault();
                        }
                    }
                    // Templates are ranked by create_time, and the newest is committed whatever
                    // its user_version. No reply or an empty list returns 009904.
                    if (templateLastInfo == null)
                    {
                        return new ToResultJson(0, "009904", "未获取到小程序对应的模板!");
                    }

                    //给授权小程序设置服务器域名
                    string modifydomainUrl = string.Format("https://api.weixin.qq.com/wxa/modify_domain?access_token={0}", authorizer_access_token);
                    // One list holding only the MP host is used for request, socket, upload and
                    // download domains. Each call with action "set" replaces whatever was
                    // configured before.
                    List<string> urlList = new List<string>();
                    urlList.Add(string.Format("https://{0}", openConfig.MPUrl));
                    var modifydParameterInfo = new ModifyDomainDto();
                    modifydParameterInfo.action = "set";
                    modifydParameterInfo.requestdomain = urlList;
                    modifydParameterInfo.wsrequestdomain = urlList;
                    modifydParameterInfo.uploaddomain = urlList;
                    modifydParameterInfo.downloaddomain = urlList;
                    string resultStr = "";
                    // A non-200 reply leaves resultStr empty. The commit is then skipped and
                    // result is returned with status 0 and no message.
                    HttpWebResponse myResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(modifydomainUrl, JsonConvert.SerializeObject(modifydParameterInfo));
                    if (myResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        resultStr = new StreamReader(myResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    }
                    //设置隐私协议
                    string setprivacyUrl = string.Format("https://api.weixin.qq.com/cgi-bin/component/setprivacysetting?access_token={0}", authorizer_access_token);
                    SetPrivacySettingDto setPrivacySettingDto = new SetPrivacySettingDto();
                    // The same four privacy entries are sent on every commit. Editing the list
                    // changes what every authorised mini program declares.
                    setPrivacySettingDto.privacy_ver = 2;
                    setPrivacySettingDto.setting_list = new List<PivacySetting>() {
                        new PivacySetting(){privacy_key = "UserInfo",privacy_text="注册、登录小程序，开发者将在获取你的明示同意后，收集你的微信昵称、头像"},
                         new PivacySetting(){privacy_key = "Location",privacy_text="导航到门店，开发者将在获取你的明示同意后，收集你的位置信息"},
                         new PivacySetting(){privacy_key = "Address",privacy_text="收集你的地址，用于发货"},
                         new PivacySetting(){privacy_key = "PhoneNumber",privacy_text="注册、登录小程序，开发者将在获取你的明示同意后，收集你的手机号"}
                    };
                    setPrivacySettingDto.owner_setting = new OwnerSettingDto() { contact_email = "privacy@shopmail.example", notice_method = "通过公告通知" };
                    string resultPrivacyStr = "";
                    // Null fields are left out of the body so that optional settings not filled in
                    // are not sent as nulls. The log line below serialises the same way so that it
                    // shows exactly what was sent.
                    HttpWebResponse myResponsePrivacy = HttpWebResponseUtility.CreatePostHttpResponseByJson(setprivacyUrl, JsonConvert.SerializeObject(setPrivacySettingDto, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }));
                    if (myResponsePrivacy.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        resultPrivacyStr = new StreamReader(myResponsePrivacy.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    }
                    LoggerHelper.Info("小程序设置隐私，企业号：" + compId.ToString() + "，\n请求参数：" + JsonConvert.SerializeObject(setPrivacySettingDto, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }) + "，\n返回结果：" + resultPrivacyStr);
                    // The commit is gated on the domain response alone. The privacy-setting
                    // response is only logged and never stops the flow.
                    if (!string.IsNullOrEmpty(resultStr) && templateLastInfo != null)
                    {
                        //成功
                        WxJsonResult returnResult = JsonConvert.DeserializeObject<WxJsonResult>(resultStr);
                        // Setting the domains counts as done on errcode 0 and also on 85301. Only
                        // then is code committed, so a domain error stops the commit.
                        if (returnResult.errcode == 0 || (int)returnResult.errcode == 85301)
                        {
                            //代码提交
                            string commitCodeUrl = string.Format("https://api.weixin.qq.com/wxa/commit?access_token={0}", authorizer_access_token);
                            //ext_json 填写appid及企业号字符标识
                            var commitParameterInfo = new
                            {
                                template_id = templateLastInfo.template_id,
                                ext_json = JsonConvert.SerializeObject(new
                                {
                                    extAppid = agentInfo.authorizer_appid,
                                    ext = new
                                    {
                                        token = compInfo.CompCode,
                                        appid = agentInfo.authorizer_appid,
                                        apiBaseUrl = Configs.AppSettingsValue("WeChatDomain")
                                    },
                                    prePluginExample = new { },
                                    plugins = new { },
                                    directCommit = new { }
                                }),
                                user_version = templateLastInfo.user_version,
                                user_desc = templateLastInfo.user_desc
                            };
                            // ext_json is serialised on its own and sent as a string field inside
                            // the body. Its ext block gives the committed code the company's
                            // CompCode as token, the authorizer appid, and the WeChatDomain
                            // setting as apiBaseUrl. user_version and user_desc are copied from
                            // the chosen template.
                            HttpWebResponse responseCommit = HttpWebResponseUtility.CreatePostHttpResponseByJson(commitCodeUrl, JsonConvert.SerializeObject(commitParameterInfo));
                            // A non-200 or empty commit reply leaves status 0 with no message.
                            if (responseCommit.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                string resultCommit = new StreamReader(responseCommit.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                                if (!string.IsNullOrEmpty(resultCommit))
                                {
                                    //成功
                                    WxJsonResult returnCommitResult = JsonConvert.DeserializeObject<WxJsonResult>(resultCommit);
                                    // Commit success is judged by errmsg being "ok", not by
                                    // errcode. The errcode is only used to choose the failure
                                    // text.
                                    result.status = returnCommitResult.errmsg == "ok" ? 1 : 0;
                                    // Only user_version is saved here, and AuditState is left to
                                    // the caller. SmallProgramUpdateCode sets 4 afterwards, and
                                    // FindAuthorizeRequsetInfo has already set 4 before calling.
                                    if (result.status == 1)
                                    {
                                        //更新小程序模板信息
                                        agentInfo.user_version = templateLastInfo.user_version;
                                        var updsaStr = "user_version".Split(',');
                                        _ServerWriteDapperHelper.Instance.Update<CollectMoneyAuthorizer>(agentInfo, "tbl_v8_single_mp_authorizer", string.Format(" Id='{0}'", agentInfo.ID), updsaStr);
                                    }
                                    else
                                    {
                                        // Known commit error codes get a fixed message, and
                                        // anything else gets the generic upload failure text.
                                        // Every case returns code 880001.
                                        string msg = "";
                                        switch ((int)returnCommitResult.errcode)
                                        {
                                            case 85043:
                                                msg = "模版错误";
                                                break;
                                            case 85044:
                                                msg = "代码包超过大小限制";
                                                break;
                                            case 85045:
                                                msg = "ext_json_有不存在的路径";
                                                break;
                                            case 85046:
                                                msg = "tabBar中缺少path";
                                                break;
                                            case 85047:
                                                msg = "pages字段为空";
                                                break;
                                            case 85048:
                                                msg = "ext_json解析失败";
                                                break;
                                            case 80066:
                                                msg = "找不到使用的插件";
                                                break;
                                            case 80067:
                                                msg = "非法的插件版本";
                                                break;
                                            case 80082:
                                                msg = "没有权限使用该插件";
                                                break;
                                            default:
                                                msg = "小程序上传代码失败";
                                                break;
                                        }
                                        return new ToResultJson(0, "880001", msg);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Domain errors use code 880002. Four errcodes get their own message,
                            // and any other errcode is reported as the program being authorised to
                            // another third-party platform.
                            string msg = "";
                            switch ((int)returnResult.errcode)
                            {
                                case 85015:
                                    msg = "该账号不是小程序账号";
                                    break;
                                case 85016:
                                    msg = "域名数量超过限制";
                                    break;
                                case 85017:
                                    msg = "没有新增域名_请确认小程序已经添加了域名或该域名是否没有在第三方平台添加";
                                    break;
                                case 85018:
                                    msg = "域名没有在第三方平台设置";
                                    break;
                                default:
                                    msg = "小程序已授权其它第三方平台，请取消授权后重试";
                                    break;
                            }
                            return new ToResultJson(0, "880002", msg);
                        }
                    }
                }
                catch
                {
                }
            }
            // Also reached when no authorizer row exists. In that case nothing is called and
            // status stays 0.
            return result;
        }



        /// <summary>
        /// 刷新授权接口
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        public ToResultJson FindRefreshAuthorizeInfo(int compId, string hostPortUrl)
        {
            // Fetches the authorised program's current profile from the platform using the stored
            // authorizer_appid. It saves the nick name and the raw profile, refreshes the QR code
            // and returns the same fields as FindAuthorizeRequsetInfo.
            ToResultJson result = new ToResultJson(0, "");
            //获取授权小程序的最新信息
            string appName = string.Empty;
            string appHead = string.Empty;
            string appQRCode = string.Empty;
            string AppletTypeDesc = string.Empty;
            string appSignature = string.Empty;
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            CollectMoneyAuthorizer agentinfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
            //小程序授权信息 authorizer_appid authorizer_info 
            if (agentinfo != null)
            {
                // Without an authorizer record nothing is fetched, and status 0 is returned with
                // no code.
                try
                {
                    //平台配置信息
                    WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
                    if (openConfig == null)
                    {
                        return new ToResultJson(0, "009905", "第三方平台配置不存在!");
                    }

                    string accessToken = GetAccessTokenStr(openConfig);
                    string getauthorizationinfoUrl = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_get_authorizer_info?component_access_token={0}", accessToken);
                    var parameterAccountInfo = new
                    {
                        component_appid = openConfig.AppID,
                        authorizer_appid = agentinfo.authorizer_appid
                    };

                    HttpWebResponse AccountResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(getauthorizationinfoUrl, JsonConvert.SerializeObject(parameterAccountInfo));
                    if (AccountResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string Accountresult = new StreamReader(AccountResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                        if (!string.IsNullOrEmpty(Accountresult))
                        {
                            // If the profile call fails or lacks user_name, the fields stay empty
                            // and nothing is saved. The result is still status 1 with those empty
                            // values.
                            MPAuthorizerInfoResultDto MPAuthorizerInfo = JsonConvert.DeserializeObject<MPAuthorizerInfoResultDto>(Accountresult);
                            if (MPAuthorizerInfo != null && !string.IsNullOrEmpty(MPAuthorizerInfo.authorizer_info.user_name))
                            {
                                //授权小程序信息
                                //小程序基本信息 
                                //appName nick_name authorizer_info.nick_name
                                //appHead head_img authorizer_info.head_img
                                //qrcode_url authorizer_info.qrcode_url
                                //verify_type_info authorizer_info.verify_type_info
                                //signature authorizer_info.signature 
                                appName = MPAuthorizerInfo.authorizer_info.nick_name;
                                appHead = MPAuthorizerInfo.authorizer_info.head_img;
                                appSignature = MPAuthorizerInfo.authorizer_info.signature;
                                // verify_type_info id -1 is shown as unverified, as in
                                // FindAuthorizeRequsetInfo.
                                AppletTypeDesc = MPAuthorizerInfo.authorizer_info.verify_type_info.id == -1 ? "未认证" : "微信认证";
                                // The QR code is downloaded and stored again on every refresh.
                                appQRCode = GetQRcodeUrl(compId, openConfig);

                                //授权名临时保存
                                collectMoneyInfo.AppletName = appName;
                                // Only AppletName and authorizer_info are refreshed here. Tokens
                                // and expiry are left as they are.
                                _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AppletName" });
                                agentinfo.authorizer_info = Accountresult;
                                _ServerWriteDapperHelper.Instance.Update<CollectMoneyAuthorizer>(agentinfo, "tbl_v8_single_mp_authorizer", string.Format(" Id='{0}'", agentinfo.ID), new string[] { "authorizer_info" });
                            }
                        }
                    }
                    var resultDto = new
                    {
                        //  小程序信息表 by original_id = authorizer_info.user_name 
                        appName = appName,
                        appHead = appHead,
                        appQRCode = appQRCode,
                        AppletTypeDesc = AppletTypeDesc,
                        //   新增字段 by original_id
                        appSignature = appSignature,
                        AppletCategory = string.IsNullOrWhiteSpace(collectMoneyInfo.AppletCategory) ? "" : collectMoneyInfo.AppletCategory,
                        domainName = openConfig.PCUrl,
                        ImageDomain = Configs.AppSettingsValue("ImageDomain"),
                    };
                    result.status = 1;
                    result.code = "000000";
                    result.data = resultDto;

                }
                catch
                {
                    // Any failure leaves status 0 with no code or message. Without an authorizer
                    // row, status 0 is returned the same way.
                    result.status = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Downloads the code from get_qrcode with the authorizer token and stores the bytes
        /// through GetOtherUrl under the company ID followed by mendian.jpg, returning that URL.
        /// For example, company 15 stores 15mendian.jpg. A missing row or a non-200 reply returns
        /// an empty string.
        /// </summary>
        public string GetQRcodeUrl(int compId, WxOpenConfig openConfig)
        {
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return "";
            }
            string autheAccessToken = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);

            // The code always points at pages/index/index. The image is stored under the company
            // id with a fixed file name, so each call overwrites the previous one.
            HttpWebResponse myResponse = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/get_qrcode?access_token={0}&path={1}", autheAccessToken, "pages/index/index", Encoding.UTF8));
            byte[] bs = null;
            if (myResponse.StatusCode == HttpStatusCode.OK)
            {
                Stream stream = myResponse.GetResponseStream();
                StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                var ms = new MemoryStream();
                var buff = new byte[1024];
                int c = 0;
                // The body is copied in 1 KB chunks because a binary image cannot go through the
                // StreamReader above.
                while ((c = stream.Read(buff, 0, 1024)) > 0)
                {
                    ms.Write(buff, 0, c);
                }
                ms.Position = 0;
                bs = ms.ToArray();
                return LuckObjectStorage.ObjectStorageInstance.GetOtherUrl(compId, compId.ToString() + "mendian.jpg", bs);
            }
            return "";
        }
        /// <summary>
        /// Builds the component token used for the template list, api_query_auth, the profile calls
        /// and the authorizer token refresh. GetComponentAccessToken receives the platform AppID,
        /// the AppSecret and the stored ticket.
        /// </summary>
        public string GetAccessTokenStr(WxOpenConfig openConfig)
        {
            string componentVerifyTicket = string.Empty;
            // The component token is built from the stored verify ticket. Without a ticket, an
            // empty one is passed on.
            WxOpenAuthorize wxOpenAuthorize = WxCommService.GetInfo("component_verify_ticket", "");
            if (wxOpenAuthorize != null)
            {
                componentVerifyTicket = wxOpenAuthorize.AuthorizeInfo;
            }
            return WxCommService.GetComponentAccessToken(openConfig.AppID, openConfig.AppSecret, componentVerifyTicket);
        }
        /// <summary>
        /// cmId is the mini program row's ID, which the authorizer table stores as CollectMoneyID,
        /// not the company ID.
        /// </summary>
        public string GetAuthorizerAccessToken(int cmId, WxOpenConfig openConfig)
        {
            string authAccessToken = string.Empty;
            CollectMoneyAuthorizer agentinfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", cmId));

            // With no authorizer row, or with AddTime still 0, no token is produced and an empty
            // string is returned. Every caller then sends that empty value as access_token.
            if (agentinfo != null && agentinfo.AddTime > 0)
            {
                // AddTime holds the moment the token expires, not when it was stored. The
                // difference below is expiry minus now. It goes negative once the token has
                // expired, so expired tokens also take the refresh branch.
                TimeSpan authtime = new TimeSpan(agentinfo.AddTime.ToDateTimeByLong().Ticks);
                TimeSpan currenttime = new TimeSpan(DateTime.Now.Ticks);
                // In the expired case, AddTime 12:00 and a current time of 12:30 give -30 minutes.
                // That is also at or below 5, so the token is refreshed.
                TimeSpan temptime = authtime.Subtract(currenttime);
                // Refresh when five minutes or less remain. For example, a token stored at 10:00
                // with expires_in 7200 has AddTime 12:00. At 11:56 there are 4 minutes left, so it
                // is refreshed. At 11:50 the stored token is reused.
                if (temptime.TotalMinutes <= 5)
                {
                    // A refresh is only attempted when a component_verify_ticket record exists for
                    // this platform AppID. Otherwise the method returns an empty token even though
                    // one is due.
                    WxOpenAuthorize WxOpenAuthorizeObj = WxCommService.GetWxOpenAuthorizeInfo("component_verify_ticket", openConfig.AppID);
                    // When a refresh fails, SetAuthorizer may put the platform's error body into
                    // authAccessToken, and that text is then returned as the token.
                    if (WxOpenAuthorizeObj != null)
                    {
                        //刷新token
                        SetAuthorizer(agentinfo, openConfig, ref authAccessToken);
                    }
                }
                else
                {
                    // With more than five minutes left, the stored token is returned without a
                    // platform call.
                    authAccessToken = agentinfo.authorizer_access_token;
                }
            }
            return authAccessToken;
        }
        /// <summary>
        /// Exchanges the stored refresh token for a new access token through api_authorizer_token
        /// and writes the token, refresh token, expires_in and expiry back to the same record.
        /// authorizer_access_token receives the new token. On a non-200 or empty reply it keeps the
        /// value the caller passed in.
        /// </summary>
        public void SetAuthorizer(CollectMoneyAuthorizer AuthorizerInfo, WxOpenConfig openConfig, ref string authorizer_access_token)
        {
            var component_appid = openConfig.AppID;
            // The refresh is made with the component token, not with the expiring authorizer
            // token.
            string componentAccessToken = GetAccessTokenStr(openConfig);
            var authorizeAccountInfoUrl = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_authorizer_token?component_access_token={0}", componentAccessToken);
            var createAccountInfo = new
            {
                component_appid = component_appid,
                authorizer_appid = AuthorizerInfo.authorizer_appid,
                authorizer_refresh_token = AuthorizerInfo.authorizer_refresh_token
            };
            HttpWebResponse Accountresponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(authorizeAccountInfoUrl, JsonConvert.SerializeObject(createAccountInfo));
            if (Accountresponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string Accountresult = new StreamReader(Accountresponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                if (!string.IsNullOrEmpty(Accountresult))
                {
                    // The reply is parsed as a JObject so that the presence of errcode can be
                    // tested directly.
                    JObject jsonObj = (JObject)JsonConvert.DeserializeObject(Accountresult);
                    // Success is recognised by the absence of an errcode field, not by its value.
                    // The token response carries no errcode when it succeeds.
                    if (jsonObj != null && jsonObj.GetValue("errcode") == null)
                    {
                        authorizer_access_token = jsonObj.GetValue("authorizer_access_token").ToString();
                        AuthorizerInfo.authorizer_access_token = jsonObj.GetValue("authorizer_access_token").ToString();
                        AuthorizerInfo.authorizer_refresh_token = jsonObj.GetValue("authorizer_refresh_token").ToString();
                        // expires_in is stored as text and parsed with double.Parse on the next
                        // line, which throws on a non-numeric value.
                        AuthorizerInfo.ExpirexIn = jsonObj.GetValue("expires_in").ToString();
                        // The expiry instant is now plus expires_in seconds. With 7200 at 09:00
                        // the stored AddTime is 11:00. GetAuthorizerAccessToken relies on this
                        // meaning.
                        AuthorizerInfo.AddTime = DateTime.Now.AddSeconds(double.Parse(AuthorizerInfo.ExpirexIn)).ToLongValue();
                        var updStr = "authorizer_access_token,authorizer_refresh_token,ExpirexIn,AddTime".Split(',');
                        // The refresh token is rotated together with the access token. Both must
                        // be persisted, or the next refresh would send a stale refresh token.
                        _ServerWriteDapperHelper.Instance.Update<CollectMoneyAuthorizer>(AuthorizerInfo, "tbl_v8_single_mp_authorizer", string.Format(" Id='{0}'", AuthorizerInfo.ID), updStr);
                    }
                    else
                    {
                        // When the platform answers with an errcode, nothing is stored and the raw
                        // response body is handed back through the ref parameter in place of a
                        // token.
                        authorizer_access_token = Accountresult;
                    }
                }
            }
        }

        /// <summary>
        /// 获取授权小程序帐号的可选类目
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        public ToResultJson GetWxaCategoryList(int compId, string hostPortUrl)
        {
            // Lists the categories the authorised account may choose, from get_category with the
            // authorizer token. Errcode 0 returns category_list as data. A non-zero errcode or any
            // exception returns 880003, and a non-200 or empty reply returns status 0 with no
            // code.
            ToResultJson result = new ToResultJson(0, "");
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            try
            {
                string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                HttpWebResponse Response = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/get_category?access_token={0}", tokenStr));
                if (Response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string result2 = new StreamReader(Response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(result2))
                    {
                        //成功
                        CategoryMsg returnResult = JsonConvert.DeserializeObject<CategoryMsg>(result2);
                        // Only errcode 0 is treated as success. Any other reply gives code 880003.
                        if (returnResult.errcode == 0)
                        {
                            result.status = 1;
                            List<categoryJosn> category_list = returnResult.category_list;
                            result.data = category_list;
                        }
                        else
                        {
                            result.status = 0;
                            result.code = "880003";
                            result.msg = "获取授权小程序帐号的可选类目失败";
                        }
                    }
                }
            }
            catch
            {
                result.status = 0;
                result.code = "880003";
                result.msg = "获取授权小程序帐号的可选类目失败";
            }
            return result;
        }

        /// <summary>
        /// 获取小程序已设置的所有类目
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param>  
        public ToResultJson GetWxOpenCategoryList(int compId, string hostPortUrl)
        {
            // Follows the same pattern as GetWxaCategoryList but reads the categories already set
            // on the program through getcategory. These are returned from categories, with code
            // 880004 on failure.
            ToResultJson result = new ToResultJson(0, "");
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            try
            {
                string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                HttpWebResponse Response = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/cgi-bin/wxopen/getcategory?access_token={0}", tokenStr));
                if (Response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string result2 = new StreamReader(Response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(result2))
                    {
                        //成功
                        WxOpenCategoryMsg returnResult = JsonConvert.DeserializeObject<WxOpenCategoryMsg>(result2);
                        if (returnResult.errcode == 0)
                        {
                            result.status = 1;
                            List<categoriesJosn> category_list = returnResult.categories;
                            result.data = category_list;
                        }
                        else
                        {
                            result.status = 0;
                            result.code = "880004";
                            result.msg = "获取小程序已设置的所有类目失败";
                        }
                    }
                }
            }
            catch
            {
                result.status = 0;
                result.code = "880004";
                result.msg = "获取小程序已设置的所有类目失败";
            }
            return result;
        }

        /// <summary>
        /// 获取小程序页面配置
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param>  
        public ToResultJson GetPagesList(int compId, string hostPortUrl)
        {
            // Starts from the parameterless ToResultJson and follows the same pattern as the
            // category methods. It calls get_page with the authorizer token, returns page_list as
            // data on errcode 0, and returns code 880005 on a non-zero errcode or an exception.
            ToResultJson result = new ToResultJson();
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            try
            {
                string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                HttpWebResponse Response = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/get_page?access_token={0}", tokenStr));
                if (Response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string result2 = new StreamReader(Response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(result2))
                    {
                        //成功
                        PageList returnResult = JsonConvert.DeserializeObject<PageList>(result2);
                        if (returnResult.errcode == 0)
                        {
                            result.status = 1;
                            result.data = returnResult.page_list;
                        }
                        else
                        {
                            result.status = 0;
                            result.code = "880005";
                            result.msg = "获取小程序页面配置失败";
                        }
                    }
                }
            }
            catch
            {
                result.status = 0;
                result.code = "880005";
                result.msg = "获取小程序页面配置失败";
            }
            return result;
        }

        /// <summary>
        /// 小程序提交审核
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        /// <param name="inputDto"></param> 
        /// <returns></returns>
        public ToResultJson SubmitAudit(int compId, string hostPortUrl, CollectMoneyListInfoInputDto inputDto)
        {
            // Submits the committed code for review with one audit item built from inputDto.
            // Success stores AuditState 1 and the category path. A rejection stores 3, or 1 for
            // 85009, and returns 880006 with a message. Any exception, including one from the
            // category split below, returns 880006 with the generic submit failure text.
            ToResultJson result = new ToResultJson();
            //查询小程序信息
            var filter = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(filter);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            try
            {
                object tempObj = null;
                // A single item is placed in this wrapper's item_list below.
                itemData dataObj = new itemData();

                // Without a category, the audit item carries only address, tag and title.
                if (string.IsNullOrWhiteSpace(inputDto.CategoryId))
                {
                    // address is serialised to a JSON string and placed inside the item, so the
                    // item's address field is text holding JSON. The title is always the same
                    // fixed home-page label.
                    tempObj = new
                    {
                        address = JsonConvert.SerializeObject(inputDto.address),
                        tag = inputDto.tag,
                        title = "首页"
                    };
                }
                else
                {
                    // CategoryName and CategoryId are parallel paths split on '>'. For example,
                    // "A>B>C" with "1>2>3" fills three levels, and "A>B" with "1>2" fills two. A
                    // single-level path throws here and ends in the catch with code 880006.
                    string[] nameList = inputDto.CategoryName.Split('>');
                    string[] categoryList = inputDto.CategoryId.Split('>');
                    // More than two name parts selects three levels, and parts after the third are
                    // dropped, so A>B>C>D sends A, B and C. CategoryId needs at least as many
                    // parts as are read, and fewer parts throws into the catch.
                    if (nameList.Length > 2)
                    {
                        tempObj = new
                        {
                            address = JsonConvert.SerializeObject(inputDto.address),
                            tag = inputDto.tag,
                            first_class = nameList[0],
                            second_class = nameList[1],
                            third_class = nameList[2],
                            first_id = categoryList[0],
                            second_id = categoryList[1],
                            third_id = categoryList[2],
                            title = "首页"
                        };
                    }
                    else
                    {
                        tempObj = new
                        {
                            address = JsonConvert.SerializeObject(inputDto.address),
                            tag = inputDto.tag,
                            first_class = nameList[0],
                            second_class = nameList[1],
                            first_id = categoryList[0],
                            second_id = categoryList[1],
                            title = "首页"
                        };
                    }
                }

                List<object> itemList = new List<object>();
                itemList.Add(tempObj);
                dataObj.item_list = itemList;

                string jsonData = JsonConvert.SerializeObject(dataObj);
                string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                HttpWebResponse Response = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("https://api.weixin.qq.com/wxa/submit_audit?access_token={0}", tokenStr), jsonData);

                if (Response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string result2 = new StreamReader(Response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(result2))
                    {
                        //成功
                        AuditMsg returnResult = JsonConvert.DeserializeObject<AuditMsg>(result2);
                        if (returnResult.errmsg == "ok")
                        {
                            result.status = 1;
                            // AuditState 1 means under review. SmallProgramUnDoCodeAudit and
                            // SamllProgramDelete check for it.
                            collectMoneyInfo.AuditState = 1;
                            // AppletCategory stores the whole CategoryName path, such as A>B>C.
                            // FindAuthorizeRequsetInfo and FindRefreshAuthorizeInfo return it as
                            // AppletCategory.
                            collectMoneyInfo.AppletCategory = inputDto.CategoryName;
                            collectMoneyInfo.AppletAuditID = returnResult.auditid;
                            _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), "AuditState,AppletCategory".Split(','));
                        }
                        else
                        {
                            result.status = 0;
                            result.code = "880006";
                            // A rejected submission marks AuditState 3, except for 85009 below,
                            // which keeps 1 because a review is already running.
                            collectMoneyInfo.AuditState = 3;
                            switch (returnResult.errcode)
                            {
                                case 86000:
                                    result.msg = "不是由第三方代小程序进行调用";
                                    break;
                                case 86001:
                                    result.msg = "不存在第三方的已经提交的代码";
                                    break;
                                case 85006:
                                    result.msg = "标签格式错误";
                                    break;
                                case 85007:
                                    result.msg = "页面路径错误";
                                    break;
                                case 85008:
                                    result.msg = "类目填写错误";
                                    break;
                                case 85009:
                                    collectMoneyInfo.AuditState = 1;
                                    result.msg = "已经有正在审核的版本";
                                    break;
                                case 85010:
                                    result.msg = "item_list有项目为空";
                                    break;
                                case 85011:
                                    result.msg = "标题填写错误";
                                    break;
                                case 85023:
                                    result.msg = "审核列表填写的项目数不在1-5以内";
                                    break;
                                case 85077:
                                    result.msg = "小程序类目信息失效（类目中含有官方下架的类目，请重新选择类目）";
                                    break;
                                case 85085:
                                    result.msg = "小程序审核次数达到上线";
                                    break;
                                case 86002:
                                    result.msg = "小程序还未设置昵称、头像、简介。请先设置完后再重新提交";
                                    break;
                                default:
                                    // Unlisted errcodes carry the raw code and errmsg. For
                                    // example, errcode 1 with errmsg bad gives the fixed failure
                                    // prefix followed by 1;bad.
                                    result.msg = "提交审核失败" + returnResult.errcode + ";" + returnResult.errmsg;
                                    break;
                            }
                            // The new AuditState is saved for every rejection, whichever message
                            // was chosen.
                            _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AuditState" });
                        }
                    }
                }
            }
            catch
            {
                result.status = 0;
                result.code = "880006";
                result.msg = "小程序提交审核失败";
            }
            return result;
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="origin_id"></param>
        /// <param name="url"></param> 
        /// <param name="type"></param> 
        /// <param name="reason"></param> 
        /// <returns></returns>
        public ToResultJson SmallProgramRelease(string origin_id, string url, string type, string reason = "")
        {
            // Handles a review-result event for the program whose original ID is origin_id. A
            // weapp_audit_success event releases the code and stores AuditState 5 and a fresh QR
            // code. Any other type stores AuditState 3 with the reason. If no record matches or
            // its row is missing, nothing changes.
            ToResultJson result = new ToResultJson();
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(url);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            CollectMoneyAuthorizer agentInfo = new CollectMoneyAuthorizer();
            //查询小程序信息
            var filter = string.Format("SELECT * from tbl_v8_single_mp_authorizer where authorizer_origin_id='{0}' ", (origin_id ?? "").Replace("\\", "\\\\").Replace("'", "''"));
            var agentAuthorizerList = _ServerDapperHelper.Instance.Get<CollectMoneyAuthorizer>(filter);
            if (agentAuthorizerList != null && agentAuthorizerList.Any())
            {
                // With more than one match, the first record returned is used.
                agentInfo = agentAuthorizerList.FirstOrDefault();
            }
            if (agentInfo != null && !string.IsNullOrEmpty(agentInfo.ID))
            {
                var collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(string.Format(" SELECT * from tbl_v8_comp_mp_info where Id={0}", agentInfo.CollectMoneyID));
                if (collectMoneyInfo != null && collectMoneyInfo.ID > 0)
                {
                    // Any event type other than weapp_audit_success is recorded as a failed
                    // review, with the given reason.
                    if (type == "weapp_audit_success")
                    {
                        // A success event is skipped when the state is already 2 or 5, so repeated
                        // notices do not release twice. Because 2 is saved before the release
                        // call, a release that fails here is not retried by a later notice.
                        // SamllProgramRelease by company is the path that retries.
                        if (collectMoneyInfo.AuditState != 2 && collectMoneyInfo.AuditState != 5)
                        {
                            collectMoneyInfo.AuditState = 2;
                            collectMoneyInfo.AuditTime = DateTime.Now.ToLongValue();
                            _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), "AuditState,AuditTime".Split(','));
                            //授权小程序公共接口-获取小程序二维码、发布小程序代码
                            string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                            string apiUrl = string.Format("https://api.weixin.qq.com/wxa/release?access_token={0}", tokenStr);
                            // The release call sends an empty JSON object, {}.
                            string jsonData = JsonConvert.SerializeObject(new object());
                            HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(apiUrl, jsonData);
                            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                string result2 = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                                //JSON对象
                                if (!string.IsNullOrEmpty(result2))
                                {
                                    WxJsonResult returnResult = JsonConvert.DeserializeObject<WxJsonResult>(result2);
                                    // Only errmsg ok counts here, while SamllProgramRelease also
                                    // accepts errcode 85052.
                                    if (returnResult.errmsg == "ok")
                                    {
                                        //更新审核状态更新审核时间发布时间  ，生成小程序码临时保存
                                        collectMoneyInfo.AuditState = 5;
                                        collectMoneyInfo.AuditTime = DateTime.Now.ToLongValue();
                                        string QRCodeUrl = "";
                                        try
                                        {
                                            //查询企业信息
                                            CompInfo compInfo = _ServerDapperHelper.Instance.Single<CompInfo>(string.Format(" SELECT * from tbl_complist where ID={0}", collectMoneyInfo.CompID));
                                            //获取二维码
                                            CreateMpCodeInputDto createShopQRCodeInputDto = new CreateMpCodeInputDto();
                                            // A missing company row throws here. The catch
                                            // swallows the exception and QRCodeUrl stays empty.
                                            createShopQRCodeInputDto.CompID = compInfo.ID.ToString();
                                            createShopQRCodeInputDto.scene = compInfo.CompCode;
                                            //共享
                                            if (collectMoneyInfo.IsIndependent == 0 || (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 0))
                                            {
                                                createShopQRCodeInputDto.page = "pages/tabbar/home";
                                            }
                                            else
                                            {
                                                createShopQRCodeInputDto.page = "pages/index/index";
                                            }
                                            createShopQRCodeInputDto.width = 680;
                                            var qrCode = WxCommService.GetWxaCodeUnlimit(createShopQRCodeInputDto, compInfo.AgentTag, url);
                                            if (qrCode.status == 1)
                                            {
                                                QRCodeUrl = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(3, compInfo.ID, "mendian.jpg", (string)qrCode.data);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        // The QR URL is overwritten even when generation failed
                                        // and left it empty. FindAppletBasicsInfo then regenerates
                                        // it on the next read.
                                        collectMoneyInfo.AppletQRCode = QRCodeUrl;
                                        _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), "AuditState,AuditTime,AppletQRCode".Split(','));
                                        result.status = 1;
                                        result.msg = "发布成功";
                                    }
                                    else
                                    {
                                        result.status = 0;
                                        result.code = "880007";
                                        // -1 and 85019 get fixed texts, any other code shows
                                        // errmsg, and the raw reply is logged with the CompID.
                                        // AuditState stays at 2 from the write above.
                                        result.msg = "发布失败：" + ((int)returnResult.errcode == -1 ? "系统繁忙" : (int)returnResult.errcode == 85019 ? "没有审核版本" : returnResult.errmsg);
                                        LoggerHelper.Error(string.Format("小程序发布失败{0}：{1}", collectMoneyInfo.CompID, result2));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The reason from the event is stored so that FindAppletBasicsInfo can
                        // return it as AppletAuditFailReason.
                        collectMoneyInfo.AuditState = 3;
                        collectMoneyInfo.AppletAuditFailReason = reason;
                        _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AuditState", "AppletAuditFailReason" });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        /// <returns></returns>
        public ToResultJson SamllProgramRelease(int compId, string hostPortUrl)
        {
            // Polls the latest review status with the authorizer token instead of waiting for an
            // event, then acts on it. Status 0 releases the code, 1 records the failure reason as
            // AuditState 3, and any other value reports the review as still running. A non-200 or
            // empty status reply returns result with nothing set.
            ToResultJson result = new ToResultJson();
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            //授权小程序公共接口-获取小程序二维码、发布小程序代码
            string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
            // The status query is a GET that carries only the token in the query string.
            string statusUrl = string.Format("https://api.weixin.qq.com/wxa/get_latest_auditstatus?access_token={0}", tokenStr);
            string jsonDataStatus = JsonConvert.SerializeObject(new { });
            HttpWebResponse responseStatus = HttpWebResponseUtility.CreateGetHttpResponse(statusUrl);
            if (responseStatus.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string resultStatus = new StreamReader(responseStatus.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                //JSON对象
                if (!string.IsNullOrEmpty(resultStatus))
                {
                    WxJsonResult returnResult = JsonConvert.DeserializeObject<WxJsonResult>(resultStatus);
                    // This only says that the status query worked. The review outcome is in the
                    // status field.
                    if (returnResult.errmsg == "ok")
                    {
                        //0审核成功1失败2审核中3已撤回4审核延后
                        if (returnResult.status == 0)
                        {
                            // State 2 is written before the release call. A failed release
                            // therefore leaves 2, and the next call tries the release again.
                            if (collectMoneyInfo.AuditState != 2)
                            {
                                collectMoneyInfo.AuditState = 2;
                                collectMoneyInfo.AuditTime = DateTime.Now.ToLongValue();
                                _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), "AuditState,AuditTime".Split(','));
                            }
                            string apiUrl = string.Format("https://api.weixin.qq.com/wxa/release?access_token={0}", tokenStr);
                            jsonDataStatus = JsonConvert.SerializeObject(new { });
                            // The release is attempted on every call while the status query
                            // reports 0, even when AuditState is already 5.
                            HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(apiUrl, jsonDataStatus);
                            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                resultStatus = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                                if (!string.IsNullOrEmpty(resultStatus))
                                {
                                    returnResult = JsonConvert.DeserializeObject<WxJsonResult>(resultStatus);
                                    // errcode 85052 is treated as released as well, so the state
                                    // still moves to 5.
                                    if (returnResult.errmsg == "ok" || (int)returnResult.errcode == 85052)
                                    {
                                        //更新审核状态更新审核时间发布时间  ，生成小程序码临时保存
                                        collectMoneyInfo.AuditState = 5;
                                        collectMoneyInfo.AuditTime = DateTime.Now.ToLongValue();
                                        string QRCodeUrl = "";
                                        try
                                        {
                                            //查询企业信息
                                            CompInfo compInfo = _ServerDapperHelper.Instance.Single<CompInfo>(string.Format(" SELECT * from tbl_complist where ID={0}", collectMoneyInfo.CompID));
                                            //获取二维码
                                            CreateMpCodeInputDto createShopQRCodeInputDto = new CreateMpCodeInputDto();
                                            createShopQRCodeInputDto.CompID = compInfo.ID.ToString();
                                            createShopQRCodeInputDto.scene = compInfo.CompCode;
                                            //共享
                                            if (collectMoneyInfo.IsIndependent == 0 || (collectMoneyInfo.IsIndependent == 1 && collectMoneyInfo.IsNeedAuthorize == 0))
                                            {
                                                createShopQRCodeInputDto.page = "pages/tabbar/home";
                                            }
                                            else
                                            {
                                                createShopQRCodeInputDto.page = "pages/index/index";
                                            }
                                            createShopQRCodeInputDto.width = 680;
                                            var qrCode = WxCommService.GetWxaCodeUnlimit(createShopQRCodeInputDto, compInfo.AgentTag, hostPortUrl);
                                            if (qrCode.status == 1)
                                            {
                                                QRCodeUrl = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(3, compInfo.ID, "mendian.jpg", (string)qrCode.data);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        collectMoneyInfo.AppletQRCode = QRCodeUrl;
                                        _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), "AuditState,AuditTime,AppletQRCode".Split(','));
                                        result.status = 1;
                                        result.msg = "发布成功";
                                    }
                                    else
                                    {
                                        result.code = "880007";
                                        result.status = 0;
                                        result.msg = "发布失败：" + ((int)returnResult.errcode == -1 ? "系统繁忙" : (int)returnResult.errcode == 85019 ? "没有审核版本" : returnResult.errmsg);
                                        LoggerHelper.Error(string.Format("小程序发布失败{0}：{1}", collectMoneyInfo.CompID, resultStatus));
                                    }
                                }
                            }
                        }
                        else if (returnResult.status == 1)
                        {
                            // The failure reason comes from the status reply's reason field.
                            collectMoneyInfo.AuditState = 3;
                            collectMoneyInfo.AppletAuditFailReason = returnResult.reason;
                            _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AuditState", "AppletAuditFailReason" });
                            result.status = 0;
                            result.msg = "审核失败";
                            result.code = "880006";
                        }
                        else
                        {
                            // Status 2, 3, 4 or any other value lands here with 880008.
                            result.status = 0;
                            result.msg = "小程序正在审核中";
                            result.code = "880008";
                        }
                    }
                    else
                    {
                        result.status = 0;
                        result.code = "880009";
                        // errmsg other than ok means the status query itself failed. 86000, 86001
                        // and 85012 get fixed texts, and others show errmsg, all under 880009.
                        result.msg = "查询审核状态错误:" + ((int)returnResult.errcode == 86000 ? "不是由第三方代小程序进行调用" : (int)returnResult.errcode == 86001 ? "不存在第三方的已经提交的代码" : (int)returnResult.errcode == 85012 ? "无效的审核id" : returnResult.errmsg);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 小程序代码版本升级
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        /// <returns></returns>
        public ToResultJson SmallProgramUpdateCode(int compId, string hostPortUrl)
        {
            // Commits the newest template when no version is stored or the newest is newer than
            // the stored one, then stores AuditState 4 so the program is ready for review. No
            // readable template gives 880010, and any exception gives 880011. A failed commit
            // returns the commit's own result.
            ToResultJson result = new ToResultJson();
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            //获取代码模板最新更新记录
            CollectMoneyAuthorizer agentInfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
            // Without an authorizer record nothing happens, and the result is returned as
            // constructed.
            if (agentInfo != null && collectMoneyInfo != null)
            {
                try
                {
                    //获取授权小程序accessToken
                    GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                    string accessToken = GetAccessTokenStr(openConfig);
                    //检查当前小程序所属模板是不是最新的
                    HttpWebResponse responseTemplate = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/gettemplatelist?access_token={0}", accessToken));
                    TemplateInfo templateLastInfo = null;
                    if (responseTemplate.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string resultTemplate = new StreamReader(responseTemplate.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                        if (!string.IsNullOrEmpty(resultTemplate))
                        {
                            //成功
                            GetTemplateListMsg templateMsg = JsonConvert.DeserializeObject<GetTemplateListMsg>(resultTemplate);
                            //获取按时间最新模板信息
                            templateLastInfo = templateMsg.template_list.OrderByDescending(o => o.create_time).FirstOrDefault();
                        }
                    }
                    if (templateLastInfo != null)
                    {
                        if (string.IsNullOrEmpty(agentInfo.user_version))
                        {
                            // SmallProgramCommit loads everything again from compId and saves the
                            // new user_version on success.
                            result = SmallProgramCommit(compId, hostPortUrl);
                            if (result.status == 0)
                            {
                                return result;
                            }
                            // After a fresh commit, AuditState 4 marks the code as uploaded and
                            // waiting to be submitted for review.
                            collectMoneyInfo.AuditState = 4;
                            _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AuditState" });
                        }
                        else
                        {
                            // Same part-by-part comparison as in FindAppletBasicsInfo. "2.1.0"
                            // against "2.0.9" counts as newer. When the stored version is
                            // equal or newer, nothing is committed and result is returned as
                            // constructed.
                            if (AutoUpdateService.CompareVersions(templateLastInfo.user_version, agentInfo.user_version) > 0)
                            {
                                // A newer template triggers the same commit and state change as
                                // the first-commit case above.
                                result = SmallProgramCommit(compId, hostPortUrl);
                                if (result.status == 0)
                                {
                                    return result;
                                }
                                collectMoneyInfo.AuditState = 4;
                                _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AuditState" });
                            }
                        }
                    }
                    else
                    {
                        result.status = 0;
                        result.code = "880010";
                        result.msg = "暂无新版本，无需更新";
                    }
                }
                catch
                {
                    result.status = 0;
                    result.code = "880011";
                    result.msg = "小程序更新版本失败";
                }
            }
            return result;
        }

        /// <summary>
        /// 小程序解除
        /// </summary>
        /// <param name="compId"></param>
        public ToResultJson SamllProgramDelete(int compId)
        {
            // Unlinks the program in the database only, with no platform call. It clears
            // IsAuthorize, AuditState, category and QR code on the company row and deletes the
            // authorizer record in one Execute call.
            List<string> doAminList = new List<string>();
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            // Unlinking is refused while a review is running.
            if (collectMoneyInfo.AuditState == 1)
            {
                return new ToResultJson(0, "009904", "小程序审核中不可取消授权!");
            }
            CollectMoneyAuthorizer agentinfo = _ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID));
            collectMoneyInfo.IsAuthorize = 0;
            collectMoneyInfo.AuditState = 0;
            collectMoneyInfo.AppletCategory = "";
            collectMoneyInfo.AppletQRCode = "";
            // The company row reset and the authorizer deletion go to Execute as one list. Success
            // is judged by the affected-row total being above zero. AppID and AppletName are not
            // cleared.
            doAminList.Add(SqlDbTool.GetUpdateSql<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), "IsAuthorize,AuditState,AppletCategory,AppletQRCode".Split(',')));
            if (agentinfo != null)
            {
                doAminList.Add(string.Format(SqlDbTool.DELETE_TABLE_WHERE, "tbl_v8_single_mp_authorizer", string.Format(" ID='{0}' ", agentinfo.ID)));
            }
            var temp = _ServerWriteDapperHelper.Instance.Execute(doAminList);
            // The row update alone makes the total positive, so success is reported even when
            // there was no authorizer record to delete.
            if ((temp > 0 ? 1 : 0) == 1)
            {
                return new ToResultJson(1, "000000", "取消授权成功!");
            }
            else
            {
                return new ToResultJson(0, "009902", "取消授权失败!");
            }
        }

        /// <summary>
        /// 小程序撤销提审
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="hostPortUrl"></param> 
        public ToResultJson SmallProgramUnDoCodeAudit(int compId, string hostPortUrl)
        {
            // Withdraws a running review through undocodeaudit with the authorizer token. Only
            // AuditState 1 is accepted. Success moves the state to 4, and a failure returns
            // 880012, with a separate message for 87013.
            ToResultJson result = new ToResultJson();
            //查询小程序信息
            var sql = string.Format(" SELECT * from tbl_v8_comp_mp_info where CompID={0}", compId);
            CollectMoneyList collectMoneyInfo = _ServerDapperHelper.Instance.Single<CollectMoneyList>(sql);
            if (collectMoneyInfo == null || collectMoneyInfo.ID < 0)
            {
                return new ToResultJson(0, "009904", "企业小程序信息不存在!");
            }
            // Only a mini program under review can be withdrawn. Success puts it back to 4, ready
            // to submit again.
            if (collectMoneyInfo.AuditState != 1)
            {
                return new ToResultJson(0, "009904", "小程序状态不是审核中,不可撤销!");
            }
            //平台配置信息
            WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(hostPortUrl);
            if (openConfig == null)
            {
                return new ToResultJson(0, "009905", "第三方平台配置不存在!");
            }
            // The authorizer record must exist. Without it nothing is called, and the result is
            // returned as constructed.
            if (_ServerDapperHelper.Instance.Single<CollectMoneyAuthorizer>(string.Format(" SELECT * from tbl_v8_single_mp_authorizer where CollectMoneyID={0}", collectMoneyInfo.ID)) != null && collectMoneyInfo != null)
            {
                try
                {
                    string tokenStr = GetAuthorizerAccessToken(collectMoneyInfo.ID, openConfig);
                    HttpWebResponse Response = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("https://api.weixin.qq.com/wxa/undocodeaudit?access_token={0}", tokenStr));
                    if (Response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string result2 = new StreamReader(Response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                        if (!string.IsNullOrEmpty(result2))
                        {
                            //成功
                            AuditMsg returnResult = JsonConvert.DeserializeObject<AuditMsg>(result2);
                            if (returnResult.errmsg == "ok")
                            {
                                result.status = 1;
                                collectMoneyInfo.AuditState = 4;
                                _ServerWriteDapperHelper.Instance.Update<CollectMoneyList>(collectMoneyInfo, "tbl_v8_comp_mp_info", string.Format(" Id={0}", collectMoneyInfo.ID), new string[] { "AuditState" });
                            }
                            else
                            {
                                result.status = 0;
                                result.code = "880012";
                                // 87013 is the only failure given its own message.
                                if (returnResult.errcode == 87013)
                                {
                                    result.msg = "撤回次数达到上限（每天一次，每个月10次）";
                                }
                                else
                                {
                                    result.msg = "撤回审核失败";
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // An exception sets 880012 but leaves the message unset.
                    result.status = 0;
                    result.code = "880012";
                }
            }
            return result;
        }

        #endregion

    }
}

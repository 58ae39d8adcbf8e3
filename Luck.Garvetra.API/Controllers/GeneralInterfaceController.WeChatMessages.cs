/*
 * Serves POST actions on the partial controller for WeChat group messages, the WeChat image
 * gallery and uploads, an authorization callback, member card and agreement settings, the showroom
 * page and mini-program entry links. Every action first casts Request.Properties["ApiWorkContext"]
 * to a ChainWorkContext, stores it in the shared _WorkContext field and rejects the call if it is
 * null. Most actions then deserialize their JSON arguments from
 * Request.Properties["ApiActionParameters"]. Input checks are done here, and the real work goes to
 * a service built for that call with the same work context. Results come back as ToResultJson,
 * with status 1 for success and 0 for a rejected request.
 */
using log4net;
using log4net.Repository.Hierarchy;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 微信群发消息
        /// <summary>
        /// Despite its name, this looks up by NickName rather than by an open id. It deserializes a
        /// WxGroupSendMsgIsExistFilterDto and passes it unchanged to
        /// WxGroupSendMsgService.IsExistWxNickName, whose result is returned as is.
        /// </summary>
        [HttpPost]
        public ToResultJson GetNameByopenId()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // DeserializeObject returns null when the argument text is the JSON literal null, and
            // the next check handles that case.
            var _Dto = JsonConvert.DeserializeObject<WxGroupSendMsgIsExistFilterDto>(base.Request.Properties["ApiActionParameters"].ToString());

            if (_Dto == null)
                return new ToResultJson { status = 0, msg = I18n.T("服务异常，请刷新后重试！") };

            // A null, empty or whitespace-only NickName is rejected before the service is created.
            if (string.IsNullOrWhiteSpace(_Dto.NickName))
                return new ToResultJson { status = 0, msg = I18n.T("会员卡号不可为空！") };

            return new WxGroupSendMsgService(_WorkContext).IsExistWxNickName(_Dto);
        }

        /// <summary>
        /// 保存群发信息内容
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMessageSending()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The same WxGroupSendMsgInputDto type is also read by SaveMessageSendOut. Here
            // MassTitle is required, while there Id is required.
            var _Dto = JsonConvert.DeserializeObject<WxGroupSendMsgInputDto>(base.Request.Properties["ApiActionParameters"].ToString());

            if (_Dto == null)
                return new ToResultJson { status = 0, msg = I18n.T("服务异常，请刷新后重试！") };

            if (string.IsNullOrWhiteSpace(_Dto.MassTitle))
                return new ToResultJson { status = 0, msg = I18n.T("群发信息标题不可为空！") };

            // Type 1 means the message goes to chosen fans, listed in OpenId as a comma-separated
            // string. Other Type values skip these checks and go straight to the service.
            if (_Dto.Type == 1)
            {
                if (string.IsNullOrWhiteSpace(_Dto.OpenId))
                    return new ToResultJson { status = 0, msg = I18n.T("请选择指定群发粉丝！") };

                // At least two entries must be present after splitting on commas. For example, "a"
                // gives one entry and is rejected, while "a,b" gives two and is accepted.
                if (_Dto.OpenId.Split(',').Length <= 1)
                    return new ToResultJson { status = 0, msg = I18n.T("群发信息请最少选择两位粉丝！") };
            }
            return new WxGroupSendMsgService(_WorkContext).SaveWxGroupSendMsgInfo(_Dto);
        }

        /// <summary>
        /// 获取群发信息列表（带分页）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMessageSendingList()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Page arguments are read as strings and parsed below, so each of them can fail with
            // its own error code.
            var _Params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());//获取传过来的参数信息

            string _Order = string.Empty;
            _Params.TryGetValue("order", out _Order);

            string _CurrentPage = string.Empty, _PageSize = string.Empty;
            int _intCurrentPage = 0, _intPageSize = 0;
            // A missing or empty "page" becomes "1" and a missing or empty "rows" becomes "10".
            // For example, {"page":"3"} asks for page 3 with 10 rows.
            if (!_Params.TryGetValue("page", out _CurrentPage) || string.IsNullOrEmpty(_CurrentPage))
                _CurrentPage = "1";
            if (!_Params.TryGetValue("rows", out _PageSize) || string.IsNullOrEmpty(_PageSize))
                _PageSize = "10";

            // A non-numeric page gives 990001 and a non-numeric size gives 990002. Zero or
            // negative numbers are not checked here and reach the service unchanged.
            if (!int.TryParse(_CurrentPage, out _intCurrentPage))
                return new ToResultJson(0, "990001");

            if (!int.TryParse(_PageSize, out _intPageSize))
                return new ToResultJson(0, "990002");

            int totalRows = 0;
            // The service fills totalRows through the out parameter. The response pairs that count
            // with the page of rows under "totalRows" and "results".
            var _Data = new WxGroupSendMsgService(_WorkContext).NewGetWxGroupSendMsgPage(_intCurrentPage, _intPageSize, out totalRows);
            return new ToResultJson { status = 1, data = new { totalRows, results = _Data } };
        }

        /// <summary>
        /// 保存外发信息（微信站外推广）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMessageSendOut()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var _Dto = JsonConvert.DeserializeObject<WxGroupSendMsgInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
            if (_Dto == null)
                return new ToResultJson { status = 0, msg = I18n.T("服务异常，请刷新后重试！") };

            // This works on a group message that already exists, so an Id is required rather than
            // a title.
            if (string.IsNullOrWhiteSpace(_Dto.Id))
                return new ToResultJson { status = 0, msg = I18n.T("信息异常，请刷新后重试！") };

            return new WxGroupSendMsgService(_WorkContext).SaveWxMessageSendOut(_Dto);
        }

        /// <summary>
        /// 测试群发消息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MassSendMsg()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Sends a test of a saved message. Id picks the stored message and NickName picks the
            // recipient, and both must be non-blank.
            var _Dto = JsonConvert.DeserializeObject<WxGroupSendMsgTestInputDto>(base.Request.Properties["ApiActionParameters"].ToString());

            if (_Dto == null)
                return new ToResultJson { status = 0, msg = I18n.T("服务异常，请刷新后重试！") };

            if (string.IsNullOrWhiteSpace(_Dto.Id))
                return new ToResultJson { status = 0, msg = I18n.T("信息异常，请刷新后重试！") };

            if (string.IsNullOrWhiteSpace(_Dto.NickName))
                return new ToResultJson { status = 0, msg = I18n.T("会员卡号不可为空！") };

            return new WxGroupSendMsgService(_WorkContext).TestWxMassSendMsg(_Dto);
        }

        /// <summary>
        /// 删除群发信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteMessageSending()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var _Params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());//获取传过来的参数信息

            string _Id = string.Empty;
            // The key lookup is case-sensitive, so only "Id" matches. A missing or empty value
            // gives 990003.
            if (!_Params.TryGetValue("Id", out _Id) || string.IsNullOrEmpty(_Id))
                return new ToResultJson(0, "990003");

            // Only whitespace-only ids reach this check, because empty ones were already rejected
            // above.
            if (string.IsNullOrWhiteSpace(_Id))
                return new ToResultJson { status = 0, msg = I18n.T("服务异常，请刷新后重试！") };

            return new WxGroupSendMsgService(_WorkContext).DelWxGroupSendMsgInfo(_Id);
        }
        #endregion

        /// <summary>
        /// 获取系统微信图库列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWeChatIconsList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            //取得OSS中 / 开头的目录
            var folderList = LuckObjectStorage.ObjectStorageInstance.GetFolderOSS("wx/icons");//微信图库公共目录
            // ImageDomain comes from app settings and falls back to an empty string when the key
            // is not set.
            var platform = new
            {
                folderList = folderList,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };
            return new ToResultJson(1, "000000", "操作成功", platform);
        }

        /// <summary>
        /// 上传微信图片
        /// </summary>
        /// <returns></returns>
        [HttpPost, CustomUpload]
        public ToResultJson UploadWeChatImg([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var _Params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            //获取传过来的参数信息  
            string _Type = string.Empty;
            // A missing "Type" key gives 990017. The value must then be exactly one of the strings
            // "1" to "5", so "6" or " 1" is rejected. Because of this list, the int.Parse in the
            // GetFolderUrl call always succeeds.
            if (!_Params.TryGetValue("Type", out _Type))
                return new ToResultJson(0, "990017");
            if (!new[] { "1", "2", "3", "4", "5" }.Contains(_Type))
                return new ToResultJson(0, "009901", "上传图片类型无效");

            string _ImgData = string.Empty;
            // ImgData is required. In the WeChat card branch it is decoded with
            // Convert.FromBase64String, which throws FormatException if the text is not valid
            // base64.
            if (!_Params.TryGetValue("ImgData", out _ImgData) || string.IsNullOrEmpty(_ImgData))
                return new ToResultJson(0, "990022");

            string _FileName = string.Empty;
            if (!_Params.TryGetValue("FileName", out _FileName) || string.IsNullOrEmpty(_FileName))
                return new ToResultJson(0, "990023");

            string _WeChatCard = string.Empty;
            // This key is optional. Only the exact string "1" turns on the extra upload to WeChat.
            _Params.TryGetValue("isWeChatCard", out _WeChatCard);

            // The image is stored under a folder chosen by Type and the company id, and the
            // resulting URL is returned. An empty URL skips the WeChat upload.
            string url = Luck.Garvetra.Core.LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(int.Parse(_Type), _WorkContext.CompID, _FileName, _ImgData);
            string mediaID = "";

            if (!string.IsNullOrEmpty(url) && "1".Equals(_WeChatCard))
            {
                // The WeChat copy gets its own name, built from the time (HHmmss), a new GUID and
                // ".jpg", such as "142305" + GUID + ".jpg". The client's FileName is not used for
                // it.
                string fileName = DateTime.Now.ToString("HHmmss") + Guid.NewGuid().ToString() + ".jpg";//合成图片名称
                // Sends the decoded bytes to WeChat under the context's OriginalAppID and returns
                // the raw JSON reply as text.
                string jsonStr = MultiMediaHelper.UpLoadImg(_WorkContext.OriginalAppID, fileName, Convert.FromBase64String(_ImgData));

                if (!string.IsNullOrEmpty(jsonStr))
                {
                    dynamic data = JsonConvert.DeserializeObject<dynamic>(jsonStr);
                    // A reply without an errcode field counts as success. Any errcode field, even
                    // 0, leaves mediaID empty. On success mediaID holds the reply's url field.
                    if (data.errcode == null)
                    {
                        mediaID = data.url;
                    }
                }
            }
            var platform = new
            {
                url = url,
                mediaID = mediaID,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };

            // The call reports success whenever this point is reached, even if the WeChat upload
            // failed or was skipped, in which case mediaID is an empty string.
            return new ToResultJson(1, "000000", "上传成功", platform);
        }

        /// <summary>
        /// 微信合力推广计划授权回调验证
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson HYJJOAuth([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "00990");

            // Passes the company id, company code and agent tag from the context to
            // CompService.HYJJOAuth. Its result is returned whether or not the follow-up steps
            // succeed.
            var result = new CompService().HYJJOAuth(_WorkContext.CompID, _WorkContext.CompCode, _WorkContext.AgentTag);
            if (result.status == 1)//授权成功
            {
                try
                {
                    // AuthType is set on the shared context before the services below are built
                    // from it. The company info is then refreshed by code, and the register type,
                    // push templates and WeChat card are set up in turn.
                    _WorkContext.AuthType = 1;//系统授权类型
                    new CompService().RefreshCompInfoByCode(_WorkContext.CompCode);


                    new SysArgumentService(_WorkContext).SetRegisterType(0);
                    new WxPushMsgTemplateService(_WorkContext).InitSystemTemplate();
                    new WxPushMsgTemplateService(_WorkContext).EnableAllWxTempMsg(1);
                    new WxCardService(_WorkContext).ResetWxCard();
                }
                catch { }

            }
            return result;
        }

        /// <summary>
        /// 获取系统版本类型
        /// </summary>
        /// <param name="param_style">默认空</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAuthType([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Only the AuthType currently held in the work context is returned, wrapped in an
            // object so the JSON carries it under "AuthType".
            var AuthType = new
            {
                AuthType = _WorkContext.AuthType
            };
            return new ToResultJson(1, "000000", "获取成功", AuthType);

        }

        /// <summary>
        /// 获取门店会员图片
        /// </summary>
        /// <param name="param_style">默认空</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShopMemImg([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var _Params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            //获取传过来的参数信息
            string _ID = string.Empty;
            // The "Id" key must be present, but unlike DeleteMessageSending an empty value is
            // passed on to the service.
            if (!_Params.TryGetValue("Id", out _ID))
                return new ToResultJson(0, "990003");
            return new ShopInfoService(_WorkContext).GetShopMemImg(_ID);
        }
        /// <summary>
        /// 获取微信会员卡信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetwxCardInfo()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            WxMemRegConfigService _WxMemRegConfigService = new WxMemRegConfigService(_WorkContext);
            ToResultJson toResultJson = new ToResultJson();
            // The card model comes from the service's GetModelByRedis and is returned as data with
            // status 1, without further checks.
            var wxcard = new WxCardService(_WorkContext).GetModelByRedis();
            return new ToResultJson { status = 1, code = "000000", data = wxcard };

        }

        /// <summary>
        /// 保存会员协议
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMemAgreement()
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // Values are read as object so IsOpenAgreement can be sent as a number or a string.
            // Each of the three keys must be present, otherwise the call returns 009901.
            var _Params = JsonConvert.DeserializeObject<Dictionary<string, object>>(base.Request.Properties["ApiActionParameters"].ToString());

            //获取传过来的参数信息  
            dynamic _IsOpenAgreement = string.Empty;
            if (!_Params.TryGetValue("IsOpenAgreement", out _IsOpenAgreement))
                return new ToResultJson(0, "009901");


            dynamic _AgreementTitle = string.Empty;
            if (!_Params.TryGetValue("AgreementTitle", out _AgreementTitle))
                return new ToResultJson(0, "009901");

            dynamic _AgreementContent = string.Empty;
            if (!_Params.TryGetValue("AgreementContent", out _AgreementContent))
                return new ToResultJson(0, "009901");

            // Convert.ToInt32 accepts both a JSON number (boxed as long, such as 1) and a numeric
            // string such as "1", but throws on text like "abc". Because the arguments are
            // dynamic, the call is bound at run time.
            return new WxCardService(_WorkContext).SaveMemAgreement(Convert.ToInt32(_IsOpenAgreement), _AgreementTitle, _AgreementContent);
        }
        #region U客展厅
        /// <summary>
        /// 获取U客展厅页面信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindWechartMarketingInfo([FromBody] string param_style)
        {
            // The result starts with status 0 and is switched to 1 only after the service call and
            // data assembly finish.
            ToResultJson result = new ToResultJson(0, "000000", "");
            try
            {
                _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                    return new ToResultJson(0, "009901");

                var platform = new
                {
                    result = new WechartMarketingService(_WorkContext).FindWechartMarketingInfo(),
                    WeChatDomain = _WorkContext.WeChatDomain,
                };

                result.data = platform;
                result.status = 1;
            }
            catch (Exception ex)
            {
                // The message and any inner exception message are logged, then the exception is
                // rethrown. The caller gets the exception, not a ToResultJson.
                LoggerHelper.Error("FindWechartMarketingInfo：" + ex.Message + ex.InnerException?.Message, ex);
                throw;
            }
            return result;

        }

        /// <summary>
        /// 删除商家授权信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteCompAuthorizeInfo([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            // The service result is returned unchanged.
            return new WechartMarketingService(_WorkContext).DeleteCompAuthorizeInfo(false);

        }
        #endregion

        #region 商家小程序信息
        /// <summary>
        /// 获取商家授权小程序信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindCompAppletsInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            #region 调用U客接口获取商家小程序信息
            // Builds the mini-program entry list. With no record, or a record whose ID is 0 or
            // less, AppID stays empty and the list stays empty.
            string AppID = "";
            List<AppletsFunctionLibraryDto> list = new List<AppletsFunctionLibraryDto>();
            //零售版本：小程序有客户列表 的时候 取出小程序的AppID和通用URL
            MPCollectMoneyListInfoDto collectMoneyListInfoDto = new AppletCommService().FindCollectMoneyListInfo(_WorkContext.CompID);//CompID
            // When a record exists, the mall and self-pay entries are always added first. A home
            // entry or further entries then depend on the independence and authorization flags.
            if (collectMoneyListInfoDto != null && collectMoneyListInfoDto.ID > 0)
            {
                AppID = collectMoneyListInfoDto.AppID;
                //1-小程序商城-pages/goo/goo
                AppletsFunctionLibraryDto appletsFunctionLibraryDto = new AppletsFunctionLibraryDto();
                appletsFunctionLibraryDto.title = "小程序商城";
                appletsFunctionLibraryDto.url = "pages/goo/goo";
                list.Add(appletsFunctionLibraryDto);
                //2-自助买单-pages/order/pay
                appletsFunctionLibraryDto = new AppletsFunctionLibraryDto();
                appletsFunctionLibraryDto.title = "自助买单";
                appletsFunctionLibraryDto.url = "pages/order/pay";
                list.Add(appletsFunctionLibraryDto);
                // Adds the tabbar home page when IsIndependent is 0, or when it is 1 and
                // IsNeedAuthorize is 0, for three entries in all.
                if (collectMoneyListInfoDto.IsIndependent == 0 || (collectMoneyListInfoDto.IsIndependent == 1 && collectMoneyListInfoDto.IsNeedAuthorize == 0))
                {
                    //3-小程序首页-pages/tabbar/home
                    appletsFunctionLibraryDto = new AppletsFunctionLibraryDto();
                    appletsFunctionLibraryDto.title = "小程序首页";
                    appletsFunctionLibraryDto.url = "pages/tabbar/home";
                    list.Add(appletsFunctionLibraryDto);
                }
                else if (collectMoneyListInfoDto.IsIndependent == 1 && collectMoneyListInfoDto.IsNeedAuthorize == 1 && collectMoneyListInfoDto.IsAuthorize == 1)
                {
                    //3-小程序首页-pages/index/index
                    appletsFunctionLibraryDto = new AppletsFunctionLibraryDto();
                    appletsFunctionLibraryDto.title = "小程序首页";
                    appletsFunctionLibraryDto.url = "pages/index/index";
                    list.Add(appletsFunctionLibraryDto);

                    //4-礼品商城列表-pages/giftMall/index
                    appletsFunctionLibraryDto = new AppletsFunctionLibraryDto();
                    appletsFunctionLibraryDto.title = "礼品商城";
                    appletsFunctionLibraryDto.url = "pages/giftMall/index";
                    list.Add(appletsFunctionLibraryDto);
                }
                else
                {
                    // Any other flag combination, such as IsIndependent 1 with IsNeedAuthorize 1
                    // and IsAuthorize 0, drops the two entries already added and clears AppID.
                    AppID = "";
                    list = new List<AppletsFunctionLibraryDto>();
                }
            }
            var platform = new
            {
                AppID = AppID,
                list = list,
            };

            #endregion
            // Status 1 is returned even when AppID is empty and the list has no entries.
            return new ToResultJson(1, "000000", "", platform);
        }

        #endregion

    }
}

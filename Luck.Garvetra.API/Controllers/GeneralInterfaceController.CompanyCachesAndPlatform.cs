/*
 * Anonymous endpoints that act on one company named by a code in the request parameters. Most look
 * the company up, refuse it by record, system type, database state or status, and fill the shared
 * _WorkContext through BuildWorkContext before handing it to a service that clears caches, syncs
 * the SMS balance, removes an authorization, deletes cards, switches platform or changes login
 * settings. BuildWorkContext must run before any service is constructed, because each service
 * reads its company, shop, user and connection strings from that context. Two endpoints instead
 * read or upload a per-company template file, and one only checks that its parameters are present.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 全局属性
        /// <summary>
        /// 构造全局对象
        /// </summary>
        /// <param name="compInfo"></param>
        private void BuildWorkContext(Luck.Server.DTO.CompInfo compInfo, string shopId = "")
        {
            // A fresh context replaces whatever _WorkContext held, so nothing from an earlier
            // company carries over into the fields set below.
            _WorkContext = new ChainWorkContext();
            _WorkContext.IsHttpAjax = WebHelper.IsAjax();
            _WorkContext.IP = WebHelper.GetIP();
            _WorkContext.Url = WebHelper.GetUrl();
            _WorkContext.UrlReferrer = WebHelper.GetUrlReferrer();
            _WorkContext.CompID = compInfo.ID;
            _WorkContext.CompCode = compInfo.CompCode;
            _WorkContext.CompName = compInfo.CompName;
            _WorkContext.State = compInfo.State;
            _WorkContext.SystemType = compInfo.SystemType;
            _WorkContext.ExpiryAt = compInfo.ExpiryAt;
            _WorkContext.CustomSkin = compInfo.CustomSkin;
            _WorkContext.VersionType = compInfo.VersionType;
            _WorkContext.AuthType = compInfo.AuthType;
            _WorkContext.AuthorizerAppID = compInfo.AuthorizerAppID;
            _WorkContext.OriginalAppID = compInfo.OriginalAppID;
            _WorkContext.QRCode = compInfo.QRCode;
            _WorkContext.NickName = compInfo.NickName;
            _WorkContext.ServiceType = compInfo.ServiceType;
            _WorkContext.VerifyType = compInfo.VerifyType;
            _WorkContext.IsTest = compInfo.IsTest;
            _WorkContext.CompType = compInfo.CompType;
            _WorkContext.AgentAccount = compInfo.AgentAccount;
            // For AuthType 1 the app ids, QR code, nickname and service and verify types copied
            // just above are overwritten from another company's authorization record, found below.
            if (compInfo.AuthType == 1)
            {
                // The company whose authorization record is used starts as the one
                // GetMemjiujiuCompID maps this company to.
                var compId = new CompService().GetMemjiujiuCompID(_WorkContext.CompID);
                // A company with an agent account may take the agent's company instead, but only
                // when the agent exists and its MemjiujiuCompID is not 0.
                if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
                {
                    var agent = new CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                    if (agent != null && agent.MemjiujiuCompID != 0)
                    {
                        compId = agent.MemjiujiuCompID.ToString();
                    }
                }
                // Convert.ToInt32 throws if the id string is not a number, and that exception
                // leaves this method and the endpoint that called it.
                var compWxAuthInfo = new CompService().GetCompWxAuthInfo(Convert.ToInt32(compId));
                // Only a record with a positive Id counts as found; a missing or zero-id record
                // falls to the else branch, which blanks the authorization fields.
                if (compWxAuthInfo != null && compWxAuthInfo.Id > 0)
                {
                    // When the app id has an underscore, only the part after the first one is
                    // kept: "ab_cd" becomes "cd" and "a_b_c" becomes "b_c". Without one it is kept
                    // whole.
                    if (compWxAuthInfo.AuthorizerAppID.IndexOf("_") == -1)
                    {
                        _WorkContext.AuthorizerAppID = compWxAuthInfo.AuthorizerAppID;
                    }
                    else
                    {
                        _WorkContext.AuthorizerAppID = compWxAuthInfo.AuthorizerAppID.Substring(compWxAuthInfo.AuthorizerAppID.IndexOf("_") + 1);
                    }
                    _WorkContext.OriginalAppID = compWxAuthInfo.OriginalAppID;
                    _WorkContext.QRCode = compWxAuthInfo.QRCode;
                    _WorkContext.NickName = compWxAuthInfo.NickName;
                    _WorkContext.ServiceType = compWxAuthInfo.ServiceType;
                    _WorkContext.VerifyType = compWxAuthInfo.VerifyType;
                }
                else
                {
                    // With no usable authorization record these become empty strings, not the
                    // values copied from compInfo, so DeleteWeChat later refuses such a company
                    // with 150407.
                    _WorkContext.AuthorizerAppID = string.Empty;
                    _WorkContext.OriginalAppID = string.Empty;
                    _WorkContext.QRCode = string.Empty;
                    _WorkContext.NickName = string.Empty;
                    _WorkContext.ServiceType = string.Empty;
                    _WorkContext.VerifyType = string.Empty;
                }
            }
            _WorkContext.CompUserNum = compInfo.UserNum;
            _WorkContext.DBServerID = compInfo.DBServerID;
            _WorkContext.AgentTag = compInfo.AgentTag;
            // Each of the four stored database settings is decrypted and then turned into a MySQL
            // connection string for the company's database server; services built on this context
            // use these strings.
            _WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.DbInfo));
            _WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.ReadDbInfo));
            _WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.LogDbInfo));
            _WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.ReadLogDbInfo));
            // A CompID of 0 or less leaves the shop, role and user fields and User unset, so
            // services get a context with no shop.
            if (_WorkContext.CompID > 0)
            {
                ShopInfoService infoService = new ShopInfoService(_WorkContext);
                MasterService serMaster = new MasterService(_WorkContext);
                // The main shop is read first; MShopID always stays on it, while ShopID may be
                // moved to another shop below.
                ShopInfo shopInfo = infoService.GetCacheMShopByCompID();

                if (shopInfo != null)
                {
                    _WorkContext.MShopID = shopInfo.Id;
                    _WorkContext.ShopID = shopInfo.Id;
                    _WorkContext.ShopName = shopInfo.ShopName;

                    // The super master of the main shop becomes the acting user; if none is found,
                    // RoleID, UID, UserCode and UserName keep their defaults.
                    Master master = serMaster.GetSupperMaster();
                    if (master != null)
                    {
                        _WorkContext.RoleID = master.RoleId;
                        _WorkContext.UID = master.Id;
                        _WorkContext.UserCode = master.UserAccount;
                        _WorkContext.UserName = master.UserName;
                    }
                    // A requested shop id that differs from the main shop moves ShopID, ShopName
                    // and the acting user to that shop. An unknown id leaves the main shop and its
                    // master in place, and a shop without a super master keeps the main shop's
                    // master as the user.
                    if (!string.IsNullOrWhiteSpace(shopId) && shopInfo.Id != shopId)
                    {
                        ShopInfo info = infoService.GetByID(shopId);
                        if (info != null)
                        {
                            _WorkContext.ShopID = info.Id;
                            _WorkContext.ShopName = info.ShopName;
                            Master master1 = serMaster.GetShopSupperMaster(info.Id);
                            if (master1 != null)
                            {
                                _WorkContext.RoleID = master1.RoleId;
                                _WorkContext.UID = master1.Id;
                                _WorkContext.UserCode = master1.UserAccount;
                                _WorkContext.UserName = master1.UserName;
                            }
                        }
                    }

                    // The online user takes whatever UID was settled above, and the "N" format
                    // gives a new 32-digit hex session id without hyphens on every call.
                    OnlineUser user = new OnlineUser()
                    {
                        UID = _WorkContext.UID,
                        CompID = _WorkContext.CompID,
                        GuidSession = Guid.NewGuid().ToString("N"),
                        CreateTime = DateTime.Now
                    };
                    _WorkContext.User = user;
                }
            }
        }
        #endregion

        /// <summary>
        /// 接口-获取企业小程序DIY数据模版
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetMpTemplateData([FromBody] string param_style)
        {
            // The parameters are read from the request properties as a dictionary, not from the
            // body argument.
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            // A missing key and an empty value below give the same code and message, so the caller
            // cannot tell them apart.
            if (!parameters.TryGetValue("CompCode", out compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // The company code is placed into a fixed path with a fixed file name;
            // SaveMpTemplateData uploads under that same file name.
            string templateUrl = string.Format("https://images.template-store.example/templates/{0}/20200503.json", compCode);
            var newmyp1 = new Dictionary<string, string>();
            newmyp1.Add("compCode", compCode);
            HttpWebResponse res = HttpWebResponseUtility.CreateGetHttpResponse(templateUrl);
            // Only a 200 status reads the body; it is decoded as UTF-8 and returned whole as the
            // result data, without being parsed.
            if (res.StatusCode == HttpStatusCode.OK)
            {
                StreamReader outStream = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                var responseText = outStream.ReadToEnd();
                // The reader is closed before returning so the response stream is not left open.
                outStream.Close();
                return new ToResultJson(1, "000000", "成功", responseText);
            }
            else
            {
                // Every status other than OK gets this same answer, whatever the cause.
                return new ToResultJson(0, "009902", "模板文件不存在");
            }

        }

        /// <summary>
        /// 接口-保存企业小程序DIY数据模版
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson SaveMpTemplateData([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            if (!parameters.TryGetValue("CompCode", out compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            string templateContent = string.Empty;
            // The template text is required as well; like the code, a missing key and an empty
            // value give the same code and message.
            if (!parameters.TryGetValue("Template", out templateContent))
            {
                return new ToResultJson(0, "100013", "缺少参数：模板内容");
            }
            if (string.IsNullOrEmpty(templateContent))
            {
                return new ToResultJson(0, "100013", "缺少参数：模板内容");
            }

            // The boolean from the storage call decides the answer; the content is passed on as
            // received, with no check of its form.
            if (Luck.Garvetra.Core.LuckObjectStorage.ObjectStorageInstance.GetMpTemplateUrl(compCode, "20200503.json", templateContent) == true)
            {
                return new ToResultJson(1, "000000", "上传成功");
            }
            else
            {
                return new ToResultJson(0, "999999", "上传失败");
            }
        }

        /// <summary>
        /// 接口-会员营销模块-短信营销-同步短信余额Task定时
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson SubtractSmsNumber([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            // Here TryGetValue's result is ignored; a missing key leaves the variable null, which
            // the empty check below turns into 100013.
            parameters.TryGetValue("CompCode", out compCode);
            string number = "0";
            int newNumber = 0;
            // A missing "Quanity" key sets number to null, and a failed parse sets newNumber to 0,
            // so "12" gives 12 while "abc" or no key gives 0.
            parameters.TryGetValue("Quanity", out number);
            int.TryParse(number, out newNumber);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }


            // The context is built only when none exists yet; when it was already set, the company
            // code is used only for the balance lookup below.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                // Checks run in this order: no record, a system type other than Sass or status 0
                // gives 100001; a nonzero DbState gives 000004; any other status than Enable gives
                // 100002.
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // The balance is looked up by company code, then handed with the parsed quantity to
            // the shop service, whose boolean picks the answer.
            int SmsBalance = SelfRechargeService.Instance().GetSmsBalance(compCode);
            ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
            if (shopInfoService.SynchroMessageNumberByShop(SmsBalance, newNumber))
            {
                return new ToResultJson(1, "000000", "同步成功");
            }
            else
            {
                return new ToResultJson(0, "999999", "同步失败");
            }
        }

        /// <summary>
        /// 清除企业系统缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        [LimitCheck]
        public ToResultJson ClearCompCache([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            // This group of endpoints reads the key as "compCode", while the template and SMS
            // endpoints above read "CompCode"; a dictionary that matches keys by case tells these
            // apart.
            parameters.TryGetValue("compCode", out compCode);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // A context left from earlier is used as it is; otherwise the company goes through the
            // same three checks as SubtractSmsNumber before BuildWorkContext runs.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // Success is returned once RemoveCacheList returns; an exception from it is not caught
            // here.
            new MiniToolsService(_WorkContext).RemoveCacheList();

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 清除企业商品分类表缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearCompGoodsClassCache([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            parameters.TryGetValue("compCode", out compCode);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // Same lookup and checks as ClearCompCache; only the service call below differs.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // Only the goods class cache is cleared here, and the answer is success once the call
            // returns.
            new MiniToolsService(_WorkContext).RemoveGoodsClassCacheList();

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 清除企业商品二级码缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearCompGoodsSecondaryCodeCache([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            parameters.TryGetValue("compCode", out compCode);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // Same lookup and checks as ClearCompCache; only the service call below differs.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // Only the goods secondary code cache is cleared, with success returned once the call
            // returns.
            new MiniToolsService(_WorkContext).RemoveGoodsSecondaryCodeCacheList();

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 清除企业商品规格键缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearCompGoodsSpecsKeyCache([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            parameters.TryGetValue("compCode", out compCode);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // Same lookup and checks as ClearCompCache; only the service call below differs.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // Only the goods specs key cache is cleared, with success returned once the call
            // returns.
            new MiniToolsService(_WorkContext).RemoveGoodsSpecsKeyCacheList();

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 清除企业商品规格值缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearCompGoodsSpecsValueCache([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            parameters.TryGetValue("compCode", out compCode);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // Same lookup and checks as ClearCompCache; only the service call below differs.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // Only the goods specs value cache is cleared, with success returned once the call
            // returns.
            new MiniToolsService(_WorkContext).RemoveGoodsSpecsValueCacheList();

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 清除企业优惠券缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearCompCouponCache([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            parameters.TryGetValue("compCode", out compCode);
            if (string.IsNullOrEmpty(compCode))
            {
                return new ToResultJson(0, "100013", "缺少参数：企业号");
            }
            // Same lookup and checks as ClearCompCache; only the service call below differs.
            if (_WorkContext == null)
            {
                var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
                if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                else if (compInfo.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                else if (compInfo.CompStatus != CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002");
                }
                BuildWorkContext(compInfo);
            }
            // Only the coupon cache is cleared, with success returned once the call returns.
            new MiniToolsService(_WorkContext).ClearCompCouponCache();

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 更新模板消息申请状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson UpdateSmsTemp([FromBody] string param_style)
        {
            // Any exception from reading the parameters or from the update is caught and dropped,
            // so the caller always gets a success result.
            try
            {
                var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
                string id = string.Empty;
                // A missing "Id" key passes null on to UpdateSmsTemp, which is not checked here.
                parameters.TryGetValue("Id", out id);
                new SmsTempApplyService().UpdateSmsTemp(id);
            }
            catch
            {
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 免接入-删除平台取消授权  传compCode
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson DeleteWeChat([FromBody] string param_style)
        {

            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            // Only a missing key is refused here; an empty value gets through to the lookup.
            if (!parameters.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            // Unlike the cache endpoints, the company is looked up and checked before the context
            // test, so the checks run even when a context already exists.
            var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
            {
                return new ToResultJson(0, "100001");
            }
            else if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            else if (compInfo.CompStatus != CompStatus.Enable)
            {
               return new ToResultJson(0, "100002");
            }
            // When a context already exists it is not rebuilt, so the app ids tested below come
            // from it and not from the company just looked up.
            if (_WorkContext == null) BuildWorkContext(compInfo);
            // Both app ids must be set; an AuthType 1 company with no authorization record has
            // both blanked by BuildWorkContext and is refused with 150407.
            if (String.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) || String.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
            {
                return new ToResultJson(0, "150407");
            }
            var result = new WechartMarketingService(_WorkContext).DeleteCompAuthorizeInfo(true);
            // Only a status of 1 counts as success, and its message is passed back; every other
            // status gives 009901 without that message.
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", result.msg);
            }
            return new ToResultJson(0, "009901");
        }

        /// <summary>
        /// 卡券删除 传compCode 
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson WXCardDelete([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            if (!parameters.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            // Same lookup and checks as DeleteWeChat, again before the context is tested.
            var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
            {
                return new ToResultJson(0, "100001");
            }
            else if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            else if (compInfo.CompStatus != CompStatus.Enable)
            {
                return new ToResultJson(0, "100002");
            }
            if (_WorkContext == null) BuildWorkContext(compInfo);
            // The service's result is returned unchanged, with no check of its status here.
            return new WxCardPackageService(_WorkContext).WXCardDelete();
        }

        /// <summary>
        /// 微信发生变化切换平台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson SwitchingPlatform([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            if (!parameters.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            // Same lookup and checks as DeleteWeChat; the service result below is returned
            // unchanged.
            var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
            {
                return new ToResultJson(0, "100001");
            }
            else if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            else if (compInfo.CompStatus != CompStatus.Enable)
            {
                return new ToResultJson(0, "100002");
            }
            if (_WorkContext == null) BuildWorkContext(compInfo);
            return new ShopInfoService(_WorkContext).SwitchingPlatform();
        }

        /// <summary>
        /// 关闭登录手机号验证
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson CloseAlreadyLogin([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            if (!parameters.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            // Same lookup and checks as DeleteWeChat.
            var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            if (compInfo == null || compInfo.SystemType != SystemType.Sass || compInfo.CompStatus == 0)
            {
                return new ToResultJson(0, "100001");
            }
            else if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            else if (compInfo.CompStatus != CompStatus.Enable)
            {
                return new ToResultJson(0, "100002");
            }
            if (_WorkContext == null) BuildWorkContext(compInfo);
            // The company id comes from the looked-up record, not from the context, and only a
            // status of 1 gives success.
            if (new MiniToolsService(_WorkContext).CloseAlreadyLogin(compInfo.ID).status == 1)
            {
                return new ToResultJson(1, "000000", "关闭登录手机号验证：成功！");
            }
            return new ToResultJson(0, "009901", "关闭登录手机号验证：失败！");
        }

        /// <summary>
        /// 集团企业之间搬家
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson SaveMove([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string outCompCode = string.Empty;
            string inCompCode = string.Empty;
            string outAccount = string.Empty;
            string outPassword = string.Empty;
            string inAccount = string.Empty;
            string inPassword = string.Empty;
            string userName = string.Empty;
            // The seven keys are checked in this order and the first missing one decides the
            // message; only presence is tested, so empty values pass.
            if (!parameters.TryGetValue("OutCompCode", out outCompCode))
            {
                return new ToResultJson(0, "100013", "缺少迁出企业号");
            }
            if (!parameters.TryGetValue("InCompCode", out inCompCode))
            {
                return new ToResultJson(0, "100013", "缺少迁入企业号");
            }
            if (!parameters.TryGetValue("OutAccount", out outAccount))
            {
                return new ToResultJson(0, "100013", "缺少迁出管理员账户");
            }
            if (!parameters.TryGetValue("OutPassword", out outPassword))
            {
                return new ToResultJson(0, "100013", "缺少迁出管理员密码");
            }
            if (!parameters.TryGetValue("InAccount", out inAccount))
            {
                return new ToResultJson(0, "100013", "缺少迁入管理员账户");
            }
            if (!parameters.TryGetValue("InPassword", out inPassword))
            {
                return new ToResultJson(0, "100013", "缺少迁入管理员密码");
            }
            if (!parameters.TryGetValue("UserName", out userName))
            {
                return new ToResultJson(0, "100013", "缺少操作员登录账号");
            }


            // Once all keys are present, a result built with the parameterless constructor is
            // returned and no other work is done.
            return new ToResultJson();
        }

        /// <summary>
        /// 同公众号修改企业登录密码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson UpdatePwdForSecurity([FromBody] string param_style)
        {
            var parameters = Request.Properties["ApiActionParameters"] as Dictionary<string, string>;
            string compCode = string.Empty;
            if (!parameters.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            string password = string.Empty;
            // Only the key's presence is checked; an empty password reaches the service.
            if (!parameters.TryGetValue("password", out password))
            {
                return new ToResultJson(0, "100012");
            }
            var compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            // Unlike the other endpoints, a status of 0 alone does not give 100001 here.
            if (compInfo == null || compInfo.SystemType != SystemType.Sass)
            {
                return new ToResultJson(0, "100001");
            }
            else if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            else if (compInfo.CompType != CompType.Join && compInfo.CompStatus != CompStatus.Enable)
            {
                return new ToResultJson(0, "100002");
            }
            if (_WorkContext == null) BuildWorkContext(compInfo);
            // The password is passed on as received, with the id from the looked-up record, and
            // only a status of 1 gives success.
            if (new MiniToolsService(_WorkContext).UpdatePwdForSecurity(compInfo.ID,password).status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009901");
        }
    }
}

/*
 * Serves POST endpoints for a shop home-page template designer and for mini-program setup,
 * publishing and member-level lists. Each action reads the per-request ChainWorkContext from
 * Request.Properties into the shared _WorkContext field, and returns ERROR "009901" when it is
 * null. Arguments come from a JSON string stored under the "ApiActionParameters" request property.
 * Paged queries default to page 1 with 10 rows, designer reads go to MPDesignService or
 * configuration, and template saves write JSON to object storage and then bump a cached version
 * number. Mini-program actions pass company ID and host URL to AppletCommService and turn any
 * exception into a CustomValidException.
 */
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 会员充值会籍查询
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPRechargePage([FromBody]string param_style)
        {
            // The cast from the "ApiWorkContext" property fills the class-wide _WorkContext that
            // every service call below receives, so it must run before anything else in the
            // action.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // Arguments are a JSON object string mapped to string values, so every field is read
            // as text and parsed here rather than bound by Web API.
            var arguments = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string key = string.Empty;
            // TryGetValue leaves key null when it is absent, and that null is passed on to the
            // service as the search filter.
            arguments.TryGetValue("key", out key);
            string page = string.Empty, rows = string.Empty;
            // A missing or empty page or rows falls back to 1 and 10, so {"key":"abc"} asks for
            // the first 10 matching records.
            if (!arguments.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!arguments.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            int pageIndex = 0;
            int pageSize = 0;
            // Non-numeric text such as "x" fails with a separate code for each field, 990001 for
            // page and 990002 for rows, and the values are not range-checked, so 0 or negative
            // numbers reach the service unchanged.
            if (!int.TryParse(page, out pageIndex))
            {
                return new ToResultJson(ResultConstant.ERROR, "990001");
            }
            if (!int.TryParse(rows, out pageSize))
            {
                return new ToResultJson(ResultConstant.ERROR, "990002");
            }
            int totalCount = 0;
            // The service returns one page of rows and reports the full match count through
            // totalCount, which the client needs to work out how many pages exist.
            List<MPRechargeSelectDto> list = new MPDesignService(_WorkContext).GetMPRechargePage(pageIndex, pageSize, out totalCount, key);
            // The response wraps the count and the page in an anonymous object with the fields
            // TotalCount and PageList.
            var pagerdata = new
            {
                TotalCount = totalCount,
                PageList = list
            };
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", pagerdata);
        }

        /// <summary>
        /// 查询系统内置的IcpnList列表
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPIconsList([FromBody]string param_style)
        {
            // Takes no arguments; the icon list comes only from configuration and does not depend
            // on the shop in the context.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            List<string> IconsList = new List<string>();
            // Only entries with isEnable equal to 1 are kept, and only their value strings are
            // returned; a null configured list gives an empty PageList instead of an error.
            var iconList = ConfigureManager.MPDesignIconConfig.IconList;
            if (iconList != null)
            {
                foreach (var icon in iconList.Where(p => p.isEnable == 1))
                {
                    IconsList.Add(icon.value);
                }
            }
            var pagerdata = new
            {
                PageList = IconsList,
                Domain = Configs.AppSettingsValue("ImageDomain", "")
            };
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", pagerdata);
        }

        /// <summary>
        /// 查询链接页面列表
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPLinkList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // The result starts as a fresh object, so when the configuration is null the client
            // still gets an object with the constructor's default groups.
            MPDesignLinkConfig linkConfig = new MPDesignLinkConfig();
            var list = ConfigureManager.MPDesignLinkConfig;
            if (list != null)
            {
                // The goods, member, marketing and other groups are each filtered to entries whose
                // isEnable is 1, and the four groups keep their separate keys in the response.
                linkConfig.goods = list.goods.Where(p => p.isEnable == 1).ToList();
                linkConfig.member = list.member.Where(p => p.isEnable == 1).ToList();
                linkConfig.marketing = list.marketing.Where(p => p.isEnable == 1).ToList();
                linkConfig.other = list.other.Where(p => p.isEnable == 1).ToList();
            }
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", linkConfig);
        }

        /// <summary>
        /// 查询模板分类列表
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPTemplateClassList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // The service receives no arguments, only the work context, and its list is returned
            // unwrapped as the data.
            var pagelist = new MPDesignService(_WorkContext).GetMPTemplateClassList();
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", pagelist);
        }

        /// <summary>
        /// 分页查询模板
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPTemplatePage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // Parsing and defaults match GetMPRechargePage, except that the filter is read from
            // "classId", which is null when absent.
            var arguments = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string classId = string.Empty;
            arguments.TryGetValue("classId", out classId);
            string page = string.Empty, rows = string.Empty;
            if (!arguments.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!arguments.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            int pageIndex = 0;
            int pageSize = 0;
            if (!int.TryParse(page, out pageIndex))
            {
                return new ToResultJson(ResultConstant.ERROR, "990001");
            }
            if (!int.TryParse(rows, out pageSize))
            {
                return new ToResultJson(ResultConstant.ERROR, "990002");
            }
            int totalCount = 0;
            // totalCount is filled through the out parameter, the same way as in the recharge
            // query.
            List<MPTemplateDto> list = new MPDesignService(_WorkContext).GetMPTemplatePage(pageIndex, pageSize, out totalCount, classId);
            // Unlike the recharge query, this page also carries the ImageDomain setting.
            var pagerdata = new
            {
                TotalCount = totalCount,
                PageList = list,
                Domain = Configs.AppSettingsValue("ImageDomain", "")
            };
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", pagerdata);
        }

        /// <summary>
        /// 用当前模板应用的首页
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson UseMPTemplate([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // The template id is read from the key "Id", with a capital I, and a missing key
            // passes null to the service.
            var arguments = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string templateId = string.Empty;
            arguments.TryGetValue("Id", out templateId);

            // The service builds the ToResultJson itself, so success and failure codes for this
            // action come from there.
            return new MPDesignService(_WorkContext).UseMPTemplate(templateId);
        }

        /// <summary>
        /// 自定义装修模块保存
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMPTemplate([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // Values deserialize as object, so a nested JSON value under "Template" stays
            // structured for re-serialization and is not forced into a string.
            var arguments = JsonConvert.DeserializeObject<Dictionary<string, object>>(Request.Properties["ApiActionParameters"].ToString());
            // The string.Empty start value is replaced by TryGetValue, which sets null when the
            // key is missing, so the null check below catches an absent Template.
            dynamic template = string.Empty;
            arguments.TryGetValue("Template", out template);
            if (template == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901", "模板数据不能为空");

            }
            // The template is serialized back to JSON text, which is the form handed to object
            // storage.
            string tmpJson = JsonConvert.SerializeObject(template);
            // The object name is "{CompID}_{MShopID}.json" under the CompCode, e.g. CompID 12 and
            // MShopID 3 give "12_3.json", and the call's boolean decides between the publish
            // success and failure replies.
            if (LuckObjectStorage.ObjectStorageInstance.GetMpTemplateUrl(_WorkContext.CompCode, _WorkContext.CompID + "_" + _WorkContext.MShopID + ".json", tmpJson))
            {
                // The version counter key orders its parts CompID, CompCode, MShopID, unlike the
                // object name; it is read only after storage succeeds.
                var cacheVersion = LuckCache.CacheInstance.StringGet(string.Format("MPHomeTemplate:{0}_{1}_{2}", _WorkContext.CompID, _WorkContext.CompCode, _WorkContext.MShopID));
                if (!string.IsNullOrWhiteSpace(cacheVersion))
                {
                    // An existing version such as "100005" becomes "100006", and each save resets
                    // the key to expire one day from now; Convert.ToInt32 throws if the cached
                    // text is not numeric.
                    var nextTemplateVersion = Convert.ToInt32(cacheVersion) + 1;
                    LuckCache.CacheInstance.StringSet(string.Format("MPHomeTemplate:{0}_{1}_{2}", _WorkContext.CompID, _WorkContext.CompCode, _WorkContext.MShopID), nextTemplateVersion.ToString(), DateTime.Now.AddDays(1));
                }
                else
                {
                    // A missing or blank counter starts at "100001", also with a one-day expiry.
                    LuckCache.CacheInstance.StringSet(string.Format("MPHomeTemplate:{0}_{1}_{2}", _WorkContext.CompID, _WorkContext.CompCode, _WorkContext.MShopID), "100001", DateTime.Now.AddDays(1));
                }
                return new ToResultJson(ResultConstant.SUCCESS, "000000", "发布成功");
            }
            // When storage fails the cached version is left unchanged and the client gets code
            // "999999".
            return new ToResultJson(ResultConstant.ERROR, "999999", "发布失败");
        }

        /// <summary>
        /// 获取自定义装修模块
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindMPTemplateData([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // SiteKey is built as CompID_MShopID, the same stem that SaveMPTemplate uses for the
            // stored file, and SiteName comes from the cached shop record for the company.
            var site = new
            {
                SiteKey = _WorkContext.CompID + "_" + _WorkContext.MShopID,
                SiteID = _WorkContext.MShopID,
                SiteName = new ShopInfoService(_WorkContext).GetCacheMShopByCompID().ShopName,
                SiteCode = _WorkContext.CompCode,
                EmpId = _WorkContext.UID,
            };
            // A null or whitespace template is normalized to an empty string, so the Template
            // field is always a string.
            var template = new MPDesignService(_WorkContext).FindMPTemplateData();
            if (string.IsNullOrWhiteSpace(template))
            {
                template = "";
            }
            var data = new
            {
                Site = site,
                Template = template,
                Domain = Configs.AppSettingsValue("ImageDomain", ""),
            };
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", data);
        }

        /// <summary>
        /// 小程序服务类目和页面
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindCollectMoneyListInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // Any exception from the service is rethrown as CustomValidException with code
            // "009901", carrying the caught exception's InnerException rather than the caught
            // exception itself.
            try
            {
                var data = new AppletCommService().FindCollectMoneyListInfo(_WorkContext.CompID);
                var Domain = Configs.AppSettingsValue("ImageDomain", "");
                // The service data and the ImageDomain setting are returned together under data
                // and Domain.
                var resultData = new { data = data, Domain = Domain };
                return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", resultData);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 小程序基本信息
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindAppletBasicsInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            try
            {
                // The service builds the full reply from the company ID and the context's
                // HostPortUrl.
                return new AppletCommService().FindAppletBasicsInfo(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 小程序授权返回的参数
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindAuthorizeParameterInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            // The token is taken from the first "luck_api_token" header value and stays empty when
            // the header is missing; it is read before the context check.
            string LuckApiToken = string.Empty;
            IEnumerable<string> headerValues;
            Request.Headers.TryGetValues("luck_api_token", out headerValues);
            if (headerValues != null && headerValues.Any())
            {
                LuckApiToken = headerValues.FirstOrDefault();
            }
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            try
            {
                // The header token is passed to the service along with the company ID and host
                // URL.
                return new AppletCommService().FindAuthorizeParameterInfo(_WorkContext.CompID, _WorkContext.HostPortUrl, LuckApiToken);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 授权回调获取授权信息
        /// </summary>
        /// <param name="param_style">格式模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindAuthorizeRequsetInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            // The authorization code is read from "auth_code", and a missing key passes null to
            // the service.
            var arguments = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string code = string.Empty;
            arguments.TryGetValue("auth_code", out code);
            try
            {
                return new AppletCommService().FindAuthorizeRequsetInfo(_WorkContext.CompID, code, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                // This action and the release action log the exception message before wrapping it,
                // since the wrapper keeps only the inner exception.
                LoggerHelper.Error("授权回调获取授权信息" + ex.Message, ex);
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 刷新token和refresh_token
        /// </summary>
        [HttpPost]
        public ToResultJson FindRefreshAuthorizeInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Refreshing uses only the company ID and host URL, so no request arguments are
                // read.
                return new AppletCommService().FindRefreshAuthorizeInfo(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取可选的类目
        /// </summary>
        [HttpPost]
        public ToResultJson GetWxaCategoryList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Returns the categories from the service for this company, with the same
                // exception wrapping as the other mini-program actions.
                return new AppletCommService().GetWxaCategoryList(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取类目列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetWxOpenCategoryList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Same pattern as the selectable-category query, but through the service's
                // GetWxOpenCategoryList.
                return new AppletCommService().GetWxOpenCategoryList(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取页面列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetPagesList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Page list is fetched per company and host URL; no request arguments are read.
                return new AppletCommService().GetPagesList(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 提交代码审核
        /// </summary>
        [HttpPost]
        public ToResultJson SubmitAudit([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // The whole argument JSON is deserialized into CollectMoneyListInfoInputDto inside
                // the try, so malformed input also ends as the "009901" CustomValidException.
                var req = JsonConvert.DeserializeObject<CollectMoneyListInfoInputDto>(Request.Properties["ApiActionParameters"].ToString());
                return new AppletCommService().SubmitAudit(_WorkContext.CompID, _WorkContext.HostPortUrl, req);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 所有信息都已提供，代码已上传，并提交审核成功后进行
        /// 查询当前小程序的审核状态并发布
        /// </summary>
        [HttpPost]
        public ToResultJson SamllProgramRelease([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Per the summary, this step follows a successful audit submission; the service
                // checks status and publishes in one call.
                return new AppletCommService().SamllProgramRelease(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("查询当前小程序的审核状态并发布" + ex.Message, ex);
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 小程序更新代码
        /// </summary>
        [HttpPost]
        public ToResultJson SmallProgramUpdateCode([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Code update takes no request arguments, only company ID and host URL.
                return new AppletCommService().SmallProgramUpdateCode(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 小程序删除线上代码
        /// </summary>
        [HttpPost]
        public ToResultJson SamllProgramDelete([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Deletion is the only mini-program action here that passes just the company ID,
                // without the host URL.
                return new AppletCommService().SamllProgramDelete(_WorkContext.CompID);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 小程序撤销提交的内容
        /// </summary>
        [HttpPost]
        public ToResultJson SmallProgramUnDoCodeAudit([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }

            try
            {
                // Withdrawing a submitted audit uses the company ID and host URL, with the usual
                // exception wrapping.
                return new AppletCommService().SmallProgramUnDoCodeAudit(_WorkContext.CompID, _WorkContext.HostPortUrl);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 绑定会员等级列表
        /// </summary>
        [HttpPost]
        public ToResultJson BindMemLevelList()
        {
            // This action and the next take no body parameter at all and read nothing but the work
            // context.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            // The level list comes from BaseLevelList and is returned as the data with code
            // "000000".
            var rst = new MemberLevelService(_WorkContext).BaseLevelList();
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", rst);
        }

        /// <summary>
        /// 绑定会员注册等级列表
        /// </summary>
        [HttpPost]
        public ToResultJson BindMemRegLevelList()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultConstant.ERROR, "009901");
            }
            var rst = new MemberLevelService(_WorkContext).MemBaseLevelList();
            // Differs from BindMemLevelList only in calling MemBaseLevelList for the
            // registration-level list.
            return new ToResultJson(ResultConstant.SUCCESS, "000000", "操作成功", rst);
        }
    }
}

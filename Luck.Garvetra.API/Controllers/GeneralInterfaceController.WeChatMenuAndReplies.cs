/*
 * Exposes HTTP POST actions of the partial GeneralInterfaceController for WeChat custom menus,
 * auto-reply keywords and rules, reply materials, push message templates and category subscription
 * templates. Every action first takes the ChainWorkContext stored under the ApiWorkContext request
 * property and keeps it in the controller's _WorkContext field. When that context is null, the
 * action answers status 0 with code 009901. Input comes from the JSON string under the
 * ApiActionParameters request property, deserialized either into a string dictionary or into a
 * typed DTO. After validation, each action builds a new service around _WorkContext. It then
 * returns that service's ToResultJson, or wraps the returned data in a ToResultJson with status 1
 * and code 000000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Luck.Common.Pay;
using Luck.Server.Application;
using Newtonsoft.Json;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using QRCoder;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Luck.Garvetra.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Weixin.DTO;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : System.Web.Http.ApiController
    {
        #region 微信菜单

        /// <summary>
        /// 获取微信菜单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxMenuData([FromBody] string param_style)
        {
            // This is a direct cast, so a stored value of another type throws InvalidCastException
            // here. A stored null passes through to the check below.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                // This returns before any input is read, so a null context never reaches a
                // service.
                return new ToResultJson(0, "009901");
            }

            //查询信息
            var mWxCustomMenuDtoList = new WxCustomMenuService(_WorkContext).GetWxCustomMenuList();
            // The service may return null. An empty list is put in its place so callers always
            // receive a list as the data.
            if (mWxCustomMenuDtoList == null)
            {
                mWxCustomMenuDtoList = new List<WxCustomMenuDto>();
            }
            return new ToResultJson(1, "000000", "", mWxCustomMenuDtoList);
        }

        /// <summary>
        /// 查询微信菜单信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindWxMenuInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // ApiActionParameters holds the request parameters as a JSON object string.
            // Deserializing it to Dictionary<string,string> gives lookup by exact, case-sensitive
            // key such as Id.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            // When the key is absent, TryGetValue sets id to null, replacing the empty-string
            // initial value. The check below therefore covers missing, null, empty and whitespace
            // ids alike.
            dic.TryGetValue("Id", out id);
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "菜单ID不能为空");
            }
            // A null result from the service is reported as code 009905 with a not-found message
            // rather than as a success with no data.
            var mWxCustomMenuDto = new WxCustomMenuService(_WorkContext).GetWxCustomMenuInfo(id);
            if (mWxCustomMenuDto == null)
            {
                return new ToResultJson(0, "009905", "菜单信息不存在");
            }
            return new ToResultJson(1, "000000", "", mWxCustomMenuDto);
        }

        /// <summary>
        /// 删除微信菜单信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteWxMenuInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            dic.TryGetValue("Id", out id);
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "菜单ID不能为空");
            }

            // Validation here stops at a non-blank id. Whether the menu exists, and the outcome of
            // the delete, are decided by DelWxCustomMenu, whose ToResultJson is returned
            // unchanged.
            return new WxCustomMenuService(_WorkContext).DelWxCustomMenu(id);
        }
        /// <summary>
        /// 获取关键词
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetKeyWordData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            //查询信息
            var mWxAutoReplyKeyWordsDtoList = new WxAutoReplyService(_WorkContext).GetWxAllAutoReplyKeyWords();
            if (mWxAutoReplyKeyWordsDtoList == null)
            {
                mWxAutoReplyKeyWordsDtoList = new List<WxAutoReplyKeyWordsDto>();
            }
            return new ToResultJson(1, "000000", "", mWxAutoReplyKeyWordsDtoList);
        }

        /// <summary>
        /// 保存微信自定义菜单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveWxMenuInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // This deserializes straight into WxCustomMenuDto. Malformed JSON throws inside
                // this try and ends up as the CustomValidException below. A JSON null literal
                // yields null and is caught by the next check.
                var param = JsonConvert.DeserializeObject<WxCustomMenuDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                if (string.IsNullOrWhiteSpace(param.MenuName))
                {
                    return new ToResultJson(0, "009901", I18n.T("菜单名称不可为空！"));
                }
                // The type checks compare exact, case-sensitive strings. A click menu needs a
                // MenuKey, and a view menu needs a MenuUrl. For example, Type "view" with MenuUrl
                // "  " is rejected. Any other Type, including null or "Click", skips both checks.
                if (param.Type == "click" && string.IsNullOrWhiteSpace(param.MenuKey))
                {
                    return new ToResultJson(0, "009901", I18n.T("请选择关键词！"));
                }
                if (param.Type == "view" && string.IsNullOrWhiteSpace(param.MenuUrl))
                {
                    return new ToResultJson(0, "009901", I18n.T("跳转页面链接不可为空！"));
                }
                // Whether this inserts or updates, and any further checks, are left to
                // SaveWxCustomMenu. Its ToResultJson is returned as is.
                return new WxCustomMenuService(_WorkContext).SaveWxCustomMenu(param);
            }
            catch (Exception ex)
            {
                // Any exception raised in the try, including one from the service, is rethrown as
                // CustomValidException with code 009901. The new exception carries
                // ex.InnerException, so when the caught exception has no inner exception the new
                // one has none either. The caught exception's own message is not included.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 创建微信自定义菜单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CreateWechartTempMenu([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // No input is read beyond the context. Building and submitting the menu is done by
            // CreateWxCustomMenu, whose result is returned unchanged.
            return new WxCustomMenuService(_WorkContext).CreateWxCustomMenu();
        }

        /// <summary>
        /// 获取信息采集地址
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindFunctionUrl([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var mUrl = string.Empty;
            // Both conditions must hold, as exact string matches, to choose the Authorize path.
            // Any other combination, such as ServiceType "2" with VerifyType "1", takes the
            // SubscriptionNumberAuthorize path.
            if (_WorkContext.ServiceType == "2" && _WorkContext.VerifyType == "0")
            {
                // The URL is the WeChatDomain app setting, then the path, then the company id as
                // the WeChatCompID query value. For CompID 42 the query part reads
                // ?WeChatCompID=42&, and the trailing & leaves the string ready for further query
                // parameters to be appended.
                mUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID.ToString() + "&";
            }
            else
            {
                mUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID.ToString() + "&";
            }

            return new ToResultJson(1, "000000", "", mUrl);

        }

        #endregion

        #region 微信图文


        /// <summary>
        /// 获取图文素材信息表格
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxSelReplyMaterialTableData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Key and Type are optional filters. A missing one becomes null through TryGetValue
            // and is passed to the service as is.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var mKey = string.Empty;
            dic.TryGetValue("Key", out mKey);
            var mType = string.Empty;
            dic.TryGetValue("Type", out mType);

            var page = string.Empty;
            var rows = string.Empty;
            var pageLow = 0;
            var rowsLow = 0;
            try
            {
                // A missing or empty page becomes 1, and a missing or empty rows becomes 10, so
                // {"page":"3"} yields page 3 with 10 rows. Whitespace is not treated as empty: " "
                // goes on to int.TryParse and fails there.
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "10";
                }
                // page is parsed before rows, so when both are non-numeric the page code 990001 is
                // returned. No range check follows: "0" or "-2" parse and reach the service
                // unchanged.
                if (!int.TryParse(page, out pageLow))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out rowsLow))
                {
                    return new ToResultJson(0, "990002");
                }

            }
            catch (Exception ex)
            {
                // For a non-null dictionary, the lookups and int.TryParse above do not throw. This
                // catch therefore only reports unexpected failures, returning their message with
                // code 990004.
                return new ToResultJson(0, "990004", ex.Message);
            }

            int recordTotal = 0;
            // recordTotal receives the total number of matching records through the out parameter,
            // separate from the single page of rows returned.
            var mWxReplyMaterialDtoList = new WxReplyMaterialService(_WorkContext).GetWxSelReplyMaterialTableData(mKey, mType, pageLow, rowsLow, out recordTotal);

            // The anonymous object gives the response data the total/rows shape shared by the
            // paged table actions here, except GetCategoryTemplatePage.
            var result = new
            {
                total = recordTotal,
                rows = mWxReplyMaterialDtoList
            };

            return new ToResultJson(1, "000000", Luck.Garvetra.Core.I18n.T("操作成功"), result);

        }

        /// <summary>
        /// 获取图文素材信息表格
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxReplyMaterialTableData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var mKey = string.Empty;
            // Unlike GetWxSelReplyMaterialTableData, only Key filters this table; no Type is read.
            dic.TryGetValue("Key", out mKey);
            var page = string.Empty;
            var rows = string.Empty;
            var pageLow = 0;
            var rowsLow = 0;
            try
            {
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "10";
                }
                if (!int.TryParse(page, out pageLow))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out rowsLow))
                {
                    return new ToResultJson(0, "990002");
                }

            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "990004", ex.Message);
            }

            int recordTotal = 0;
            var mWxReplyMaterialDtoList = new WxReplyMaterialService(_WorkContext).GetWxReplyMaterialTableData(mKey, pageLow, rowsLow, out recordTotal);

            // Besides total and rows, the data carries the context's CompID under the name csind.
            var result = new
            {
                total = recordTotal,
                rows = mWxReplyMaterialDtoList,
                csind = this._WorkContext.CompID
            };

            return new ToResultJson(1, "000000", Luck.Garvetra.Core.I18n.T("操作成功"), result);

        }

        /// <summary>
        /// 查询图文素材详情信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindWxReplyMaterialInfoData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            dic.TryGetValue("Id", out id);
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "图文素材Id不能为空");
            }
            var mWxReplyMaterialInfoDto = new WxReplyMaterialService(_WorkContext).FindWxReplyMaterialInfoData(id);
            // A returned DTO whose Id is blank is treated like null and reported as not found with
            // code 009905.
            if (mWxReplyMaterialInfoDto == null || string.IsNullOrWhiteSpace(mWxReplyMaterialInfoDto.Id))
            {
                return new ToResultJson(0, "009905", "图文素材详情数据不存在");
            }
            return new ToResultJson(1, "000000", "", mWxReplyMaterialInfoDto);
        }

        /// <summary>
        /// 保存图文素材详情信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveWxReplyMaterialInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // This deserializes into WxReplyMaterialSonInfoDto. Only Title is required in this
                // action; the other fields go to the service without being checked here.
                var param = JsonConvert.DeserializeObject<WxReplyMaterialSonInfoDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                if (string.IsNullOrWhiteSpace(param.Title))
                {
                    return new ToResultJson(0, "009901", I18n.T("标题不可为空！"));
                }
                // This initial value is always replaced by one of the two branches below.
                var result = new ToResultJson();

                // A blank Id selects an insert through AddWxReplyMaterialInfo. Any non-blank Id
                // selects UpdateWxReplyMaterialInfo, so an Id that matches no record still takes
                // the update path.
                if (string.IsNullOrWhiteSpace(param.Id))
                {
                    result = new WxReplyMaterialService(_WorkContext).AddWxReplyMaterialInfo(param);
                }
                else
                {
                    result = new WxReplyMaterialService(_WorkContext).UpdateWxReplyMaterialInfo(param);
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 删除图文素材信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteWxReplyMaterialInfoData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            dic.TryGetValue("Id", out id);
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "图文素材Id不能为空");
            }
            // Whether the material exists, and the outcome of the delete, are decided by the
            // service, whose result is returned directly.
            return new WxReplyMaterialService(_WorkContext).DeleteWxReplyMaterialInfoData(id);
        }
        #endregion

        #region 微信自动回复
        /// <summary>
        /// 获取自动回复表格
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxAutoReplyTableData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var mKey = string.Empty;
            // Only Key filters the auto-reply table. The paging block below uses the same defaults
            // and error codes as the material tables.
            dic.TryGetValue("Key", out mKey);
            var page = string.Empty;
            var rows = string.Empty;
            var pageLow = 0;
            var rowsLow = 0;
            try
            {
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "10";
                }
                if (!int.TryParse(page, out pageLow))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out rowsLow))
                {
                    return new ToResultJson(0, "990002");
                }
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "990004", ex.Message);
            }
            int recordTotal = 0;
            var mWxAutoReplyDtoList = new WxAutoReplyService(_WorkContext).GetWxAutoReplyTableData(mKey, pageLow, rowsLow, out recordTotal);

            var result = new
            {
                total = recordTotal,
                rows = mWxAutoReplyDtoList
            };

            return new ToResultJson(1, "000000", Luck.Garvetra.Core.I18n.T("操作成功"), result);

        }
        /// <summary>
        /// 查询自动回复信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindWxAutoReplyInfoData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            dic.TryGetValue("Id", out id);
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "自动回复Id不能为空");
            }

            // Unlike FindWxReplyMaterialInfoData, there is no null or not-found check here. The
            // service builds the whole ToResultJson, including any not-found answer.
            return new WxAutoReplyService(_WorkContext).FindWxAutoReplyInfoData(id);
        }

        /// <summary>
        /// 设置仅关注回复
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SetIsAttention([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            var IsAttention = string.Empty;
            dic.TryGetValue("Id", out id);
            dic.TryGetValue("IsAttention", out IsAttention);

            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "自动回复Id不能为空");
            }
            // A missing, empty or whitespace IsAttention defaults to "0", so only an explicit
            // value sets the flag to anything other than 0.
            if (string.IsNullOrWhiteSpace(IsAttention))
            {
                IsAttention = "0";
            }

            // Convert.ToInt32 parses the string, so "1" gives 1. A non-numeric value such as "yes"
            // throws FormatException, and this action has no try block around the conversion.
            return new WxAutoReplyService(_WorkContext).SetIsAttention(id, Convert.ToInt32(IsAttention));
        }

        /// <summary>
        /// 保存自动回复信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveWxAutoReplyInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // This deserializes into WxAutoReplyInfoDto. The checks below need a non-null
                // object with at least one DetailList entry before the service is called.
                var param = JsonConvert.DeserializeObject<WxAutoReplyInfoDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                // A reply rule must carry at least one detail item. A missing DetailList and an
                // empty one are rejected with the same message.
                if (param.DetailList == null || !param.DetailList.Any())
                {
                    return new ToResultJson(0, "009901", I18n.T("回复内容不可为空！"));
                }
                var result = new ToResultJson();

                // This uses the same add-or-update split as SaveWxReplyMaterialInfo, decided only
                // by whether Id is blank.
                if (string.IsNullOrWhiteSpace(param.Id))
                {
                    result = new WxAutoReplyService(_WorkContext).AddWxAutoReplyInfo(param);
                }
                else
                {
                    result = new WxAutoReplyService(_WorkContext).UpdateWxAutoReplyInfo(param);
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 删除自动回复
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteWxAutoReplyInfoData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var id = string.Empty;
            dic.TryGetValue("Id", out id);
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009901", "图文素材Id不能为空");
            }
            // The service decides whether the record exists and returns its own ToResultJson for
            // the delete.
            return new WxAutoReplyService(_WorkContext).DeleteWxAutoReplyInfoData(id);
        }
        #endregion

        #region 微信模板消息
        /// <summary>
        /// 模板消息表格数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxTemplateMsgList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // No filter key is read for template messages, only page and rows.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var page = string.Empty;
            var rows = string.Empty;
            var pageLow = 0;
            var rowsLow = 0;
            try
            {
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "10";
                }
                if (!int.TryParse(page, out pageLow))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out rowsLow))
                {
                    return new ToResultJson(0, "990002");
                }
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "990004", ex.Message);
            }
            int recordTotal = 0;
            // GetList fills recordTotal with the full count while returning one page of templates.
            // These become total and rows in the response below.
            var calanderList = new WxPushMsgTemplateService(_WorkContext).GetList(pageLow, rowsLow, out recordTotal);

            var result = new
            {
                total = recordTotal,
                rows = calanderList
            };

            return new ToResultJson(1, "000000", Luck.Garvetra.Core.I18n.T("操作成功"), result);

        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson EditWxTempMsgInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // This deserializes into WxPushMsgTemplateInputDto inside the try, so malformed
                // JSON is rethrown as CustomValidException below.
                var param = JsonConvert.DeserializeObject<WxPushMsgTemplateInputDto>(Request.Properties["ApiActionParameters"].ToString());
                // Only the update path exists here. A payload without a non-blank Id is rejected
                // with the generic retry message rather than creating a record.
                if (param == null || string.IsNullOrWhiteSpace(param.Id))
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                return new WxPushMsgTemplateService(_WorkContext).Update(param);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 启用或者关闭消息模板
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson EnableWxTempMsg([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // Here the dictionary is parsed inside the try. Malformed JSON and a non-numeric
                // State therefore both end up as CustomValidException with code 009901.
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var state = string.Empty;
                var id = string.Empty;
                dic.TryGetValue("State", out state);
                dic.TryGetValue("Id", out id);
                if (string.IsNullOrWhiteSpace(id))
                {
                    return new ToResultJson(0, "009901", "数据ID不能为空");
                }
                // State is required rather than defaulted, unlike IsAttention in SetIsAttention.
                // Id is checked first, so a payload missing both gets the Id message.
                if (string.IsNullOrWhiteSpace(state))
                {
                    return new ToResultJson(0, "009901", "操作状态不能为空");
                }
                // Convert.ToInt32 turns "1" into 1 and "0" into 0. The integer is passed to the
                // service without a range check in this action.
                return new WxPushMsgTemplateService(_WorkContext).EnableWxTempMsg(id, Convert.ToInt32(state));
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 启用或者关闭消息模板
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson EnableWxTempMsgNew([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var state = string.Empty;
                var id = string.Empty;
                dic.TryGetValue("State", out state);
                dic.TryGetValue("Id", out id);
                if (string.IsNullOrWhiteSpace(id))
                {
                    return new ToResultJson(0, "009901", "数据ID不能为空");
                }
                if (string.IsNullOrWhiteSpace(state))
                {
                    return new ToResultJson(0, "009901", "操作状态不能为空");
                }
                // Input handling is the same as in EnableWxTempMsg; only the service method called
                // differs.
                return new WxPushMsgTemplateService(_WorkContext).EnableWxTempMsgNew(id, Convert.ToInt32(state));
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 自定义分类订阅消息模板

        /// <summary>
        /// 获取自定义分类订阅消息模板可使用的数据源
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCustomCategoryTemplateFiled()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The category template actions in this region take no body parameter. The context
            // alone drives the service, which returns its ToResultJson directly.
            return new WxPushMsgCategoryTemplateService(_WorkContext).GetCustomCategoryTemplateFiled();
        }

        /// <summary>
        ///同步微信订阅消息分类模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxCategoryTemplate()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The category templates are fetched through the service with no input from this
            // action. The service's result, including any failure it reports, is returned
            // unchanged.
            return new WxPushMsgCategoryTemplateService(_WorkContext).GetWxCategoryTemplate();
        }

        /// <summary>
        /// 获取自定义分类订阅消息模板数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCategoryTemplatePage()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var page = string.Empty;
            var rows = string.Empty;
            var pageLow = 0;
            var rowsLow = 0;
            try
            {
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "10";
                }
                if (!int.TryParse(page, out pageLow))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out rowsLow))
                {
                    return new ToResultJson(0, "990002");
                }
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "990004", ex.Message);
            }
            // Unlike the other paged actions, this returns the service's ToResultJson directly
            // instead of wrapping total and rows. The response shape is therefore set by
            // GetCategoryTemplatePage.
            return new WxPushMsgCategoryTemplateService(_WorkContext).GetCategoryTemplatePage(pageLow, rowsLow);
        }

        #endregion

    }
}

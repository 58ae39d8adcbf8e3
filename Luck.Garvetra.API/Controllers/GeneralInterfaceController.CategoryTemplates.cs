/*
 * Handles two POST actions for category message templates, each reading the work context and JSON
 * action parameters stored in Request.Properties before the action runs, then handing off to
 * WxPushMsgCategoryTemplateService and returning its result unchanged. A missing context or Id
 * produces a ToResultJson with code 009901 instead of an exception. The detail action turns any
 * exception into such a result carrying the exception message, while the save action rethrows as a
 * CustomValidException.
 */
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.SMS;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Statistics;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 获取类目消息模板详情
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCategoryTemplateDetail([FromBody]string param_style)
        {
            // The context is stored in the shared _WorkContext field, and the service below is
            // constructed from it.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Parameters must be a flat JSON object; the default dictionary comparer makes the
                // "Id" lookup case-sensitive, so "id" is not found.
                Dictionary<string, string> parameters =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());
                string id = string.Empty;
                // When the key is absent, id becomes null, which the whitespace check below
                // rejects along with "" and "  ".
                parameters.TryGetValue("Id", out id);

                if (string.IsNullOrWhiteSpace(id))
                {
                    return new ToResultJson(0, "009901", "类目消息模板类Id不可为空");
                }

                return new WxPushMsgCategoryTemplateService(_WorkContext).GetCategoryTemplateDetail(id);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901", ex.Message);
            }
        }

        /// <summary>
        /// 修改类目消息模板信息
        /// </summary>
        /// <param name="param_style">修改类目消息模板信息数据模型</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveCategoryTemplateInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                SaveCategoryTemplateDto dto = JsonConvert.DeserializeObject<SaveCategoryTemplateDto>(this.Request.Properties["ApiActionParameters"].ToString());
                // A parameter text of JSON null deserializes to a null dto, which this check also
                // catches.
                if (null == dto || string.IsNullOrWhiteSpace(dto.Id))
                {
                    // The user-facing message goes through I18n.T with the "zh_CN" locale.
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！", "zh_CN"));
                }

                return new WxPushMsgCategoryTemplateService(_WorkContext).SaveCategoryTemplateInfo(dto);
            }
            catch (Exception ex)
            {
                // Every failure here, including a failing service call and not only a
                // deserialization error, becomes a validation error, with the original exception
                // kept as the cause.
                throw new CustomValidException("提交的数据格式不正确", ex, "009901");
            }
        }
    }
}

/*
 * Exposes HTTP POST endpoints for managing member levels and the referral scheme. Every action
 * reads a ChainWorkContext from Request.Properties["ApiWorkContext"] into the shared _WorkContext
 * field. Actions that take input read a JSON string from
 * Request.Properties["ApiActionParameters"]. Each action validates the fields it needs, then
 * builds a MemberLevelService or SysRefererConfigService from the context and returns that
 * service's result. Results travel as ToResultJson: status 1 with "000000" on success, or status 0
 * with an error code. The [FromBody] param_style argument is never read.
 */
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 等级设置
        /// 获取等级信息
        /// <summary>
        /// 获取等级信息
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemLevelList([FromBody] string param_style)
        {
            // A null context ends the call with 009901 before any parameter is touched.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            string param = Request.Properties["ApiActionParameters"].ToString();
            // Parsing happens outside the try block, so malformed JSON here is not caught by the
            // handler below and does not reach its logging.
            Dictionary<string, string> parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(param);
            try
            {
                string _Page = string.Empty;
                string _Rows = string.Empty;
                int page = 0;
                int rows = 0;
                int total = 0;
                // A missing or empty Page becomes 1 and Rows becomes 20, so {"Page":"3"} requests
                // page 3 with 20 rows. A non-numeric value such as "abc" is rejected with 990001
                // or 990002 rather than defaulted.
                if (!parameters.TryGetValue("Page", out _Page) || string.IsNullOrEmpty(_Page))
                    _Page = "1";
                if (!parameters.TryGetValue("Rows", out _Rows) || string.IsNullOrEmpty(_Rows))
                    _Rows = "20";
                if (!int.TryParse(_Page, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(_Rows, out rows))
                    return new ToResultJson(0, "990002");
                MemberLevelService service = new MemberLevelService(_WorkContext);
                // The service fills total through the out parameter, and the response data pairs
                // it with the page as an anonymous { total, list } object.
                var list = service.ApiPageList(page, rows, out total);
                return new ToResultJson(1, "000000", "操作成功", new { total, list });
            }
            catch (Exception ex)
            {
                // Two entries are logged, first the exception and then the raw parameter string,
                // both tagged with the company code.
                LoggerHelper.Error($"获取等级信息 {_WorkContext.CompCode}：", ex);
                LoggerHelper.Error($"获取等级信息 {_WorkContext.CompCode}：{param}");
            }
            // Reached only after an exception, because the try block returns on every other path.
            return new ToResultJson(0, "009901");
        }

        /// <summary>
        /// 获取等级详情信息
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemLevelByID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            string param = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> paras = JsonConvert.DeserializeObject<Dictionary<string, string>>(param);
            string Id = string.Empty;
            // The dictionary lookup is case-sensitive, so the key must be exactly "Id"; an absent
            // or empty value returns 990003.
            if (!paras.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
                return new ToResultJson(0, "990003");
            MemberLevelService service = new MemberLevelService(_WorkContext);
            MemberLevelDto info = service.GetByID(Id);
            return new ToResultJson(1, "000000", "操作成功", info);
        }

        /// 保存等级信息
        /// <summary>
        /// 保存等级信息
        /// </summary>
        [HttpPost]
        public ToResultJson SaveMemLevel([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                string param = Request.Properties["ApiActionParameters"].ToString();
                MemberLevelApiInputDto dto = JsonConvert.DeserializeObject<MemberLevelApiInputDto>(param);
                MemberLevelInputDto model = new MemberLevelInputDto();
                // InjectFrom copies same-named properties from the API DTO. The two list
                // properties are then stored on the model as JSON strings, and a null list becomes
                // the text "null".
                model.InjectFrom(dto);
                model.ClassDiscountRules = JsonConvert.SerializeObject(dto.ClassDiscountRulesList);
                model.StartCount = JsonConvert.SerializeObject(dto.StartCountList);
                if (model == null)
                    return new ToResultJson(0, "009901");
                // Example: "Gold_1" and a name of Chinese characters match, while "Gold 1" fails
                // on the space and returns 990012.
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$"); // 允许汉字、英文大小写、数字及下划线
                if (string.IsNullOrEmpty(model.LevelName) || !reg.IsMatch(model.LevelName))
                    return new ToResultJson(0, "990012");
                MemberLevelService service = new MemberLevelService(_WorkContext);
                // An empty Id selects creation and any other Id selects an update of that level,
                // and the service's ToResultJson is returned directly.
                if (string.IsNullOrEmpty(model.Id))
                    return service.Create(model, true);
                else
                    return service.Update(model, true);
            }
            catch
            {
                // Any exception, including a failed deserialization or a service error, is
                // reported as 009901 without logging.
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 删除等级信息
        /// </summary>
        [HttpPost]
        public ToResultJson DeleteMemLevel([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            string param = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> paras = JsonConvert.DeserializeObject<Dictionary<string, string>>(param);
            string Id = string.Empty;
            // Uses the same "Id" rule as the detail lookup, and the service's delete result is
            // passed back unchanged.
            if (!paras.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
                return new ToResultJson(0, "990003");
            MemberLevelService service = new MemberLevelService(_WorkContext);
            return service.Delete(Id);
        }

        /// <summary>
        /// 享受会员价功能的开与关的接口
        /// </summary>
        [HttpPost]
        public ToResultJson SetMemLevelByIsEnjoyMemberPrice([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            string param = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> paras = JsonConvert.DeserializeObject<Dictionary<string, string>>(param);
            string levelId = string.Empty, value = string.Empty;
            // This action expects the key "levelId" with a lowercase first letter, unlike the "Id"
            // key used by the other level actions.
            if (!paras.TryGetValue("levelId", out levelId) || string.IsNullOrEmpty(levelId))
                return new ToResultJson(0, "990003");
            if (!paras.TryGetValue("IsEnjoyMemberPrice", out value) || string.IsNullOrEmpty(value))
                return new ToResultJson(0, "009904", "参数不能为空");
            int IsEnjoyMemberPrice = 0;
            // Any integer is accepted and passed on; a non-integer such as "yes" returns 009901.
            if (!int.TryParse(value, out IsEnjoyMemberPrice))
                return new ToResultJson(0, "009901");
            MemberLevelService service = new MemberLevelService(_WorkContext);
            return service.SetMemLevelByIsEnjoyMemberPrice(levelId, IsEnjoyMemberPrice);
        }
        /// <summary>
        /// 批量修改课程折扣
        /// </summary>
        [HttpPost]
        public ToResultJson SaveClassDiscountRulesList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Parsing to object yields a JSON object accessed dynamically, so a missing LevelID or
            // Rules property reads as null rather than throwing.
            dynamic param = JsonConvert.DeserializeObject<object>(Request.Properties["ApiActionParameters"].ToString());

            if (param.LevelID == null || string.IsNullOrEmpty(param.LevelID.ToString()))
                return new ToResultJson(0, "990013");

            // Only the presence of Rules is checked here, and its shape is verified after
            // serialization below.
            if (param.Rules == null)
            {
                return new ToResultJson(0, "990014");
            }

            //序列化
            var dto = new Garvetra.DTO.UpdateClassDiscountRulesInputDto
            {
                LevelID = (string)param.LevelID,
                ClassDiscountRules = (string)JsonConvert.SerializeObject(param.Rules)
            };

            // Re-serializes Rules and deserializes it into a list of ClassDiscountRulesModel only
            // as a shape check; an object like {"a":1} throws and returns 009901. The parsed list
            // is discarded and the service receives the JSON string.
            try
            {
                JsonConvert.DeserializeObject<List<DTO.ClassDiscountRulesModel>>(dto.ClassDiscountRules);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }

            MemberLevelService service = new MemberLevelService(_WorkContext);
            return service.UpdateClassDiscountRules(dto);
        }
        #endregion

        #region 推荐制度
        /// <summary>
        /// 获取缓存的推荐制度
        /// </summary>
        [HttpPost]
        public ToResultJson GetRecommendedSet()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // Takes no request parameters and returns the configuration entity from
            // GetCacheByCompID as the data payload.
            SysRefererConfigService _SysRefererConfigService = new SysRefererConfigService(_WorkContext);
            Domain.Entities.SysRefererConfig sysRefererConfig = _SysRefererConfigService.GetCacheByCompID();
            return new ToResultJson(1, "000000", "操作成功", sysRefererConfig);
        }
        /// <summary>
        /// Saves the referral configuration after range checks. CkLevel and Level1 through Level8
        /// must be non-negative, and Recommendedway must be 0 or 1. For example, Recommendedway 2
        /// returns 990016, and Level3 = -1 returns 009901 with a format message.
        /// </summary>
        [HttpPost]
        public ToResultJson SaveRecommendedSet([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                string param = Request.Properties["ApiActionParameters"].ToString();
                DTO.RefererSetupInputDto inputDto = JsonConvert.DeserializeObject<DTO.RefererSetupInputDto>(param);
                // A JSON body of null deserializes to a null DTO, which is rejected here before
                // any field is read.
                if (inputDto == null)
                    return new ToResultJson(0, "009901");
                if (inputDto.CkLevel < 0)
                    return new ToResultJson(0, "990015");
                if (inputDto.Recommendedway != 0 && inputDto.Recommendedway != 1)
                    return new ToResultJson(0, "990016");
                if (inputDto.Level1 < 0 || inputDto.Level2 < 0 || inputDto.Level3 < 0 || inputDto.Level4 < 0 || inputDto.Level5 < 0 || inputDto.Level6 < 0 || inputDto.Level7 < 0 || inputDto.Level8 < 0)
                    return new ToResultJson(0, "009901", "推荐制度，提交的数据格式不正确");
                SysRefererConfigService _SysRefererConfigService = new SysRefererConfigService(_WorkContext);
                var result = _SysRefererConfigService.SaveSysRefererConfig(inputDto);
                // Whatever SaveSysRefererConfig returns is placed in the data field of a success
                // response.
                return new ToResultJson(1, "000000", "操作成功", result);
            }
            catch
            {
                // Deserialization and service exceptions both collapse to 009901 without logging.
                return new ToResultJson(0, "009901");
            }
        }
        #endregion
    }
}

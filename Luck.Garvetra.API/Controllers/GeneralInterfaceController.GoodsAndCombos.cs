/*
 * These are HTTP POST actions on a partial Web API controller for goods records, combo goods, gift
 * and service goods lists, and spec stock lookups. Each action first stores the ChainWorkContext
 * from Request.Properties in the shared _WorkContext field. It then reads its parameters as a JSON
 * string from another Request.Properties entry; the [FromBody] param_style argument is never read.
 * After validating and defaulting those values, it builds GoodsInfoService, ComboGoodsService,
 * GoodsStockService or another service with the same work context and returns its result. Failures
 * return ToResultJson with status 0 and an error code. Successes use status 1 and code "000000",
 * and list actions wrap their data as { total, rows }.
 */
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using Luck.Garvetra.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using log4net.Layout;
using System.Text.RegularExpressions;
using Luck.Common.Extensions;
namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 一般接口操作,所有Http Action需使用[HttpPost]形式
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region GoodsInfo
        /// <summary>
        /// 保存货品档案
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGoodsData([FromBody] string param_style)
        {
            // The context is read by key from Request.Properties; the null check covers a stored
            // null value, while an absent key makes the dictionary indexer throw instead.
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901", message = "WorkContext为空" }; }

            // Raw JSON text of the action parameters; it is turned into a typed DTO below instead
            // of being bound from the request body.
            string actionParameters = Request.Properties[PropertyConstants.ApiActionParamterKey].ToString();
            GoodsInfoInputDto param;
            try
            {
                // A malformed JSON body is caught here and returned as code 009901, with the
                // serializer's exception message as the message text.
                param = Newtonsoft.Json.JsonConvert.DeserializeObject<GoodsInfoInputDto>(actionParameters);
            }
            catch (Exception ex) { return new ToResultJson() { status = 0, code = "009901", message = ex.Message }; }
            // Dictionary view of the DTO; the required standard fields below are looked up in it
            // by each definition's FieldValue.
            var dicCheck = param.ConvertToDic();
            if (param == null)
            {
                return new ToResultJson() { status = 0, code = "009901", message = "传入参数是空的" };
            }
            CustomFieldsService customFieldsService = new CustomFieldsService(_WorkContext);
            // Returns the field definitions for 货品档案信息 goods records, both standard (IsCustom 0)
            // and custom (IsCustom 1); the list is split by IsCustom for the two validation passes
            // below.
            var customFields = customFieldsService.GetCustomFields(Data.Enums.CustomTypeEnum.货品档案信息, false, true);
            //检查标准属性必填项
            foreach (var item in customFields.Where(x => { return x.IsCustom == 0 && x.IsRequired == 1; }).ToList())
            {
                // A value of only spaces counts as missing, and the first missing required field
                // ends the request with its FieldName in the message.
                if (string.IsNullOrWhiteSpace(dicCheck[item.FieldValue])) { return new ToResultJson() { status = 0, code = "009904", message = $"{item.FieldName} 必须填写" }; }
            }
            //货品编号判断
            Regex regex = new Regex(@"^[a-zA-Z0-9\-]{0,30}$");
            // The code may hold only letters, digits and hyphens, up to 30 of them: "AB-12"
            // passes, "AB_12" fails on the underscore, and a 31-character code fails on length.
            if (!regex.IsMatch(param.GoodsCode))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "商品编码必须是字母,数字组成，输入长度1-30位字符" };
            }
            Regex namecode = new Regex(@"^[a-zA-Z0-9]{0,50}$");
            // NameCode is optional, so null or empty skips the check; when present it allows only
            // letters and digits (no hyphen) up to 50 characters.
            if (!string.IsNullOrEmpty(param.NameCode) && !namecode.IsMatch(param.NameCode))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "商品简码必须是字母,数字组成，输入长度1-50位字符" };
            }
            // Each numeric check from here to Specials rejects only negative values, so 0 is
            // accepted; they run in this order and the first failure is the one reported.
            if (param.Price < 0)
            {
                return new ToResultJson() { status = 0, code = "009904", message = "零售价格不能小于0" };
            }
            if (param.XPrice < 0)
            {
                return new ToResultJson() { status = 0, code = "009904", message = "参考进价不能小于0" };
            }
            if (param.ExchangePoint < 0)
            {
                return new ToResultJson() { status = 0, code = "009904", message = "兑换积分不能小于0" };
            }
            if (param.PointType < 0)
            {
                return new ToResultJson() { status = 0, code = "009904", message = "积分方式不能小于0" };
            }
            if (param.MinDiscount < 0)
            {
                return new ToResultJson() { status = 0, code = "009904", message = "最低折扣不能小于0" };
            }
            if (param.Specials < 0)
            {
                return new ToResultJson() { status = 0, code = "009904", message = "商品特价不能小于0" };
            }
            // A weighable item is forced to GoodsType 1 before any later check or the service sees
            // it, and its opening stock may not be negative.
            if (param.IsWeighable == 1)
            {
                param.GoodsType = 1;
                if (param.StockNum < 0)
                {
                    return new ToResultJson() { status = 0, code = "009904", message = "请检查初始库存，称重销售初始库存为正数" };
                }
            }
            else if (param.GoodsType == 1)
            {
                // Non-weighable GoodsType 1 items get the same non-negative stock rule, with a
                // different message.
                if (param.StockNum < 0)
                {
                    return new ToResultJson() { status = 0, code = "009904", message = "请检查初始库存，普通销售初始库存为正整数" };
                }
            }
            else if (param.GoodsType == 2 || param.GoodsType == 3)
            {
                // For GoodsType 2 or 3 any submitted opening stock is discarded and set to 0;
                // other GoodsType values keep StockNum as sent.
                param.StockNum = 0;
            }

            //自定义字段
            var customFieldsOptional = customFields.Where(x => { return x.IsCustom == 1; }).ToList();
            // Custom field values are checked only when the request sends a CustomFields list; a
            // null list skips every custom check, including the required ones.
            var customFieldValues = param.CustomFields;
            if (customFieldValues != null)
            {
                foreach (var item in customFieldsOptional)
                {
                    // Matches the submitted entry by CustomID; if two entries share the same
                    // CustomID, SingleOrDefault throws InvalidOperationException, and this method
                    // does not catch it.
                    var values = customFieldValues.SingleOrDefault(p => { return p.CustomID == item.Id; });
                    if (values == null)
                    {
                        // A definition with no submitted entry fails only when it is required; an
                        // optional one is skipped, so its Type is never copied.
                        if (item.IsRequired == 1) { return new ToResultJson() { status = 0, code = "009904", message = $"{item.FieldName}，必须填写" }; }
                        else { continue; }
                    }
                    string val = values.ModelValue;
                    //是否验证数据类型
                    if (item.IsRequired == 1)
                    {
                        // Type checks run only for required fields, so an optional field's value
                        // is accepted as sent. A FieldType outside the four cases below passes
                        // without any check.
                        switch (item.FieldType)
                        {
                            case (int)Data.Enums.CustomFieldTypeEnum.文本:
                                if (string.IsNullOrWhiteSpace(val)) { return new ToResultJson() { status = 0, code = "009904", message = $"{item.FieldName}，必须填写" }; }
                                break;
                            case (int)Data.Enums.CustomFieldTypeEnum.数字:
                                decimal d = 0;
                                // Parsing uses the current culture; for example "12.5" passes and
                                // "abc" fails.
                                if (!decimal.TryParse(val, out d)) { return new ToResultJson() { status = 0, code = "009904", message = $"{item.FieldName}，必须是一个数字" }; }
                                break;
                            case (int)Data.Enums.CustomFieldTypeEnum.日期:
                                DateTime dt = DateTime.Now;
                                // Also culture-dependent: "2020-01-31" parses, while free text
                                // fails; the parsed value itself is not stored.
                                if (!DateTime.TryParse(val, out dt)) { return new ToResultJson() { status = 0, code = "009904", message = $"{item.FieldName}，必须是一个日期" }; }
                                break;
                            case (int)Data.Enums.CustomFieldTypeEnum.选择:
                                if (string.IsNullOrWhiteSpace(val)) { return new ToResultJson() { status = 0, code = "009904", message = $"{item.FieldName}，必须选择一项" }; }
                                break;
                        }
                    }
                    // Copies the definition's Type onto the submitted entry so that the service
                    // receives it; Single finds the same entry already matched above.
                    customFieldValues.Single(p => { return p.CustomID == item.Id; }).CustomType = item.Type;
                }
            }
            // Goods with specs keep no stock of their own, so StockNum is zeroed. At least one
            // spec row is required, and only the first row's SpecsKeyID1 is checked for a value.
            if (param.SpecsType == 1)
            {
                param.StockNum = 0;
                if (param.SpecsList == null || param.SpecsList.Count < 1) { return new ToResultJson() { status = 0, code = "009904", message = "最少需要设置一个规格" }; }
                if (string.IsNullOrEmpty(param.SpecsList[0].SpecsKeyID1)) { return new ToResultJson() { status = 0, code = "009904", message = "请设置规格值" }; }

                if (param.StockNum > 0)
                {
                    // The supplier is checked against the first spec row's SupplierId; an unknown
                    // supplier returns code 230101 with no message.
                    SupplierInfoService supplierInfoService = new SupplierInfoService(_WorkContext);
                    if (!supplierInfoService.ExistSupplier(param.SpecsList[0].SupplierId))
                    { return new ToResultJson() { status = 0, code = "230101" }; }
                }
            }
            // An empty Id means a new record and a non-empty Id means an edit; the service's own
            // ToResultJson is returned unchanged.
            if (string.IsNullOrEmpty(param.Id))
            {
                return new GoodsInfoService(_WorkContext).Create(param);
            }
            else
            {
                return new GoodsInfoService(_WorkContext).Update(param);
            }
        }
        /// <summary>
        /// 删除货品档案
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteGoods([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            // Parameters arrive as a flat string-to-string JSON object; this parse is not wrapped
            // in try, so malformed JSON escapes the action as an exception.
            Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
            // A missing or empty Id returns 990003 before any service is created.
            string id = string.Empty; if (!paras.TryGetValue("Id", out id) || string.IsNullOrEmpty(id)) { return new ToResultJson() { status = 0, code = "990003" }; }//传入参数

            return new GoodsInfoService(_WorkContext).Delete(id);
        }

        /// <summary>
        /// 获取货品档案档案数据【门店POS-收银台】
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCashierGoodsListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            try
            {
                Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
                // ConvertToEntity fills the filter's properties from the same dictionary that
                // holds Page and Rows.
                GoodsListFilterDto filter = paras.ConvertToEntity<GoodsListFilterDto>();
                if (filter == null) { return new ToResultJson() { status = 0, code = "009901" }; }
                // With no Type given, the search defaults to the integer value of 商品名称, stored as
                // a string to match the filter's string Type.
                if (string.IsNullOrEmpty(filter.Type)) { filter.Type = ((int)Data.Enums.GeneralQueryConditionEnum.商品名称).ToString(); }
                // A 会员 search needs MemID (990024), and a 自定义 search needs Key (990025); other
                // Type values pass on with no extra checks.
                if (filter.Type == ((int)Data.Enums.GeneralQueryConditionEnum.会员).ToString() && string.IsNullOrEmpty(filter.MemID)) { return new ToResultJson() { status = 0, code = "990024" }; }
                if (filter.Type == ((int)Data.Enums.GeneralQueryConditionEnum.自定义).ToString() && string.IsNullOrEmpty(filter.Key)) { return new ToResultJson() { status = 0, code = "990025" }; }
                string page = string.Empty;
                string rows = string.Empty;
                int _page = 0;
                int _rows = 0;
                // Only a missing or empty value gets the default of page "1" and 20 rows. Text
                // such as "abc" reaches TryParse and fails with 990001 or 990002. No range check
                // is made, so 0 or negative numbers go to the service as given.
                if (!paras.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) { page = "1"; }
                if (!paras.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) { rows = "20"; }
                if (!int.TryParse(page, out _page)) { return new ToResultJson() { status = 0, code = "990001" }; }
                if (!int.TryParse(rows, out _rows)) { return new ToResultJson() { status = 0, code = "990002" }; }

                int totalCount = 0;
                // The service returns one page of rows and reports the total row count through the
                // out parameter; both are returned to the caller.
                var dataList = new GoodsInfoService(_WorkContext).GetGoodsConsumeListPage(_page, _rows, out totalCount, filter);
                return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = new { total = totalCount, rows = dataList } };
            }
            catch { return new ToResultJson() { status = 0, code = "009901" }; }
        }

        /// <summary>
        /// 获取次卡商品分页列表【门店POS-开卡充值】
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRechargeCountGoodsListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null)
            {
                return new ToResultJson
                {
                    status = 0,
                    code = "009901"
                };
            }
            try
            {
                Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
                RechargeCountFilterDto filter = paras.ConvertToEntity<RechargeCountFilterDto>();
                if (filter == null)
                {
                    return new ToResultJson
                    {
                        status = 0,
                        code = "009901"
                    };
                }
                if (string.IsNullOrEmpty(filter.Type))
                {
                    // With no Type given, the filter defaults to "1".
                    filter.Type = 1.ToString();
                }
                // Type "4" requires a Key; otherwise 990025 is returned.
                if (filter.Type == "4" && string.IsNullOrEmpty(filter.Key))
                {
                    return new ToResultJson
                    {
                        status = 0,
                        code = "990025"
                    };
                }
                string page = string.Empty;
                string rows = string.Empty;
                int _page = 0;
                int _rows = 0;
                if (!paras.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                {
                    page = 1.ToString();
                }
                if (!paras.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = 20.ToString();
                }
                if (!int.TryParse(page, out _page))
                {
                    return new ToResultJson
                    {
                        status = 0,
                        code = "990001"
                    };
                }
                if (!int.TryParse(rows, out _rows))
                {
                    return new ToResultJson
                    {
                        status = 0,
                        code = "990002"
                    };
                }
                // IsCombo must be present. This check runs after paging parsing, so a bad Page or
                // Rows value is reported first.
                if (string.IsNullOrEmpty(filter.IsCombo))
                {
                    return new ToResultJson
                    {
                        status = 0,
                        code = "009901",
                        message = "是否套餐参数值无效"
                    };
                }
                int totalCount = 0;
                // The same out-parameter paging pattern: the list holds one page, and totalCount
                // holds the full count.
                List<BaseCountGoodsAPIDto> list = new GoodsInfoService(_WorkContext).GetRechargeCountGoodsListPage(_page, _rows, out totalCount, filter);
                return new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    message = "操作成功",
                    data = new
                    {
                        total = totalCount,
                        rows = list
                    }
                };
            }
            catch
            {
                return new ToResultJson
                {
                    status = 0,
                    code = "009901"
                };
            }
        }
        #endregion

        #region ComboGoodsInfo
        /// <summary>
        /// 获取套餐商品列表
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetComboListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
            string key = string.Empty;
            // The name filter is optional; when ComBoName is absent, TryGetValue sets key to null
            // and the service receives null.
            paras.TryGetValue("ComBoName", out key);
            string page = string.Empty;
            string rows = string.Empty;
            int _page = 0;
            int _rows = 0;
            if (!paras.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) { page = "1"; }
            if (!paras.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) { rows = "20"; }
            // The paging defaults and parse errors match the other list actions, but nothing in
            // this method is inside try, so exceptions propagate.
            if (!int.TryParse(page, out _page)) { return new ToResultJson() { status = 0, code = "990001" }; }
            if (!int.TryParse(rows, out _rows)) { return new ToResultJson() { status = 0, code = "990002" }; }

            int totalCount = 0;
            List<ComboGoodsInfoOutDto> result = new ComboGoodsService(_WorkContext).GetListPage(_page, _rows, key, out totalCount);
            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = new { total = totalCount, rows = result } };
        }
        /// <summary>
        /// 获取套餐商品明细数据
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetComboData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
            string id = string.Empty; if (!paras.TryGetValue("Id", out id) || string.IsNullOrEmpty(id)) { return new ToResultJson() { status = 0, code = "990003" }; }//传入参数
            // The service result becomes data with status 1 as it is; this action adds no
            // not-found check.
            ComboGoodsDetailOutDto info = new ComboGoodsService(_WorkContext).GetDataByID(id);

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = info };
        }

        /// <summary>
        /// 保存套餐商品明细数据
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveComboData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            try
            {
                // The API shape is parsed first and then mapped onto ComboGoodsInfoDto, which is
                // the type the service's Create and Update accept.
                ComboGoodsInfoAPIDto info = Newtonsoft.Json.JsonConvert.DeserializeObject<ComboGoodsInfoAPIDto>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
                ComboGoodsInfoDto param = new ComboGoodsInfoDto();
                // ValueInjecter copies properties whose names and types match from info onto
                // param; the rest keep their defaults.
                Omu.ValueInjecter.StaticValueInjecter.InjectFrom(param, info);
                // The target holds the combo items as a JSON string, so the item list from the
                // request is serialized back to text here.
                param.ComboDetail = Newtonsoft.Json.JsonConvert.SerializeObject(info.ComboDetail);
                if (param == null) { return new ToResultJson() { status = 0, code = "009901" }; }
                // Every combo saved through this action gets ComboType 1, whatever the request
                // sent.
                param.ComboType = 1;
                if (string.IsNullOrEmpty(param.ComboCode)) { return new ToResultJson() { status = 0, code = "009904", message = "套餐编号不能为空" }; }
                // The name must have at least one character, all of them letters, digits,
                // underscores or CJK ideographs in U+4E00–U+9FFF: "午餐_A1" passes and "A B" fails
                // on the space. A null name makes IsMatch throw, and the catch below returns
                // 009901.
                Regex regexp = new Regex(@"^[a-zA-Z0-9_\u4e00-\u9fff]+$");
                if (!regexp.IsMatch(param.ComboName)) { return new ToResultJson() { status = 0, code = "009904", message = "套餐名称必须是字母,数字,汉字,下划线" }; }
                if (param.Price < 0) { return new ToResultJson() { status = 0, code = "009904", message = "套餐单价不能小于0" }; }
                // The item count must be at least 1, so 0 is rejected.
                if (param.Number < 1) { return new ToResultJson() { status = 0, code = "009904", message = "商品数量不能小于0" }; }
                // IsPoint and IsDiscount are flags and accept only 0 or 1; for example, 2 is
                // rejected.
                if (param.IsPoint != 0 && param.IsPoint != 1) { return new ToResultJson() { status = 0, code = "009904", message = "是否积分值无效" }; }
                if (param.PointType < 0) { return new ToResultJson() { status = 0, code = "009904", message = "积分方式不能小于0" }; }
                if (param.IsDiscount != 0 && param.IsDiscount != 1) { return new ToResultJson() { status = 0, code = "009904", message = "是否折扣值无效0" }; }
                if (param.MinDiscount < 0) { return new ToResultJson() { status = 0, code = "009904", message = "最低折扣不能小于0" }; }
                if (string.IsNullOrEmpty(param.ComboDetail)) { return new ToResultJson() { status = 0, code = "009904", message = "商品信息不能为空" }; }

                // As with goods, an empty Id creates a new combo and any other Id updates an
                // existing one.
                if (string.IsNullOrEmpty(param.Id))
                {
                    return new ComboGoodsService(_WorkContext).Create(param);
                }
                else
                {
                    return new ComboGoodsService(_WorkContext).Update(param);
                }
            }
            catch { return new ToResultJson() { status = 0, code = "009901" }; }
        }

        /// <summary>
        /// 删除套餐商品明细数据
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteComboData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
            // A missing or empty Id returns 990003; the delete result comes from ComboGoodsService
            // unchanged.
            string id = string.Empty; if (!paras.TryGetValue("Id", out id) || string.IsNullOrEmpty(id)) { return new ToResultJson() { status = 0, code = "990003" }; }//传入参数

            return new ComboGoodsService(_WorkContext).Delete(id);
        }
        /// <summary>
        /// 获取商品 【门店POS-添加组件】
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetComboGoodsListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null)
            {
                return new ToResultJson
                {
                    status = 0,
                    code = "009901"
                };
            }
            Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
            string key = string.Empty;
            string isShowShelf = string.Empty;
            // Defaults to 1 when IsShowShelf is absent. If it is present but not numeric,
            // int.TryParse sets the value to 0, so "abc" yields 0, not 1.
            int _isShowShelf = 1;
            if (paras.TryGetValue("IsShowShelf", out isShowShelf))
            {
                int.TryParse(isShowShelf, out _isShowShelf);
            }
            string page = string.Empty;
            string rows = string.Empty;
            int _page = 0;
            int _rows = 0;
            if (!paras.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
            {
                page = 1.ToString();
            }
            if (!paras.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = 20.ToString();
            }
            if (!int.TryParse(page, out _page))
            {
                return new ToResultJson
                {
                    status = 0,
                    code = "990001"
                };
            }
            if (!int.TryParse(rows, out _rows))
            {
                return new ToResultJson
                {
                    status = 0,
                    code = "990002"
                };
            }
            // Key is optional and stays null when absent; it is read after paging validation, and
            // the service receives it as a search term.
            paras.TryGetValue("Key", out key);
            int totalCount = 0;
            // The list is paged like the others, with the shelf flag passed as a fourth filter
            // argument.
            List<GoodsInfoAPIDto> list = new GoodsInfoService(_WorkContext).GetComboGoodsListPage(_page, _rows, out totalCount, key, _isShowShelf);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                message = "操作成功",
                data = new
                {
                    total = totalCount,
                    rows = list
                }
            };
        }
        #endregion

        /// <summary>
        /// 自动更新商品库存
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson AutoGoodsNum()
        {
            // No work context or parameters are read. An inner result carries status 1 and the
            // current time, converted by ToLongValue and stored as a string.
            ToResultJson result = new ToResultJson()
            {
                status = 1,
                data = DateTime.Now.ToLongValue().ToString()
            };
            // The inner result is nested as data inside an outer success result, so the time value
            // sits at data.data in the response.
            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = result };
        }


        #region 赠品商品
        /// <summary>
        /// 获取赠品商品列表
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGiftInfoPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            try
            {
                Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
                // The same filter pattern as the cashier list, but with no 会员 check; only a 自定义
                // search needs a Key.
                GiftListFilterDto filter = paras.ConvertToEntity<GiftListFilterDto>();
                if (filter == null) { return new ToResultJson() { status = 0, code = "009901" }; }
                if (string.IsNullOrEmpty(filter.Type)) { filter.Type = ((int)Data.Enums.GeneralQueryConditionEnum.商品名称).ToString(); }
                if (filter.Type == ((int)Data.Enums.GeneralQueryConditionEnum.自定义).ToString() && string.IsNullOrEmpty(filter.Key)) { return new ToResultJson() { status = 0, code = "990025" }; }
                string page = string.Empty;
                string rows = string.Empty;
                int _page = 0;
                int _rows = 0;
                if (!paras.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) { page = "1"; }
                if (!paras.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) { rows = "20"; }
                if (!int.TryParse(page, out _page)) { return new ToResultJson() { status = 0, code = "990001" }; }
                if (!int.TryParse(rows, out _rows)) { return new ToResultJson() { status = 0, code = "990002" }; }

                int totalCount = 0;
                // Gift goods are paged through GoodsInfoService, with the total returned through
                // the out parameter.
                var dataList = new GoodsInfoService(_WorkContext).GetGiftInfoPage(_page, _rows, out totalCount, filter);

                return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = new { total = totalCount, rows = dataList } };
            }
            catch { return new ToResultJson() { status = 0, code = "009901" }; }
        }

        #endregion

        #region 获取服务

        /// <summary>
        /// 获取套服务商品
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetServiceGoods([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }

            // No request parameters are used, and the whole service goods list is returned as data
            // without paging.
            var list = new GoodsInfoService(_WorkContext).POSGetBaseServiceGoods();

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = list };
        }
        #endregion
        #region 查询规格商品存
        /// <summary>
        /// The attribute sits above the XML doc comment here; it still applies to the method.
        /// </summary>
        [HttpPost]
        /// <summary>
        ///  查询规格商品存
        /// </summary>
        /// <param name="param_style">该参数值无用</param>
        /// <returns></returns>
        public ToResultJson CheckGoodsSpecsStock([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[PropertyConstants.ApiWorkContextKey];
            if (_WorkContext == null) { return new ToResultJson() { status = 0, code = "009901" }; }
            Dictionary<string, string> paras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[PropertyConstants.ApiActionParamterKey].ToString());
            // GoodsID, Key and Value are all required and checked in that order; each returns
            // 990003 with its own message.
            string goodsid = string.Empty; if (!paras.TryGetValue("GoodsID", out goodsid) || string.IsNullOrEmpty(goodsid)) { return new ToResultJson() { status = 0, code = "990003", message = "商品ID不能为空" }; }//传入参数
            string key = string.Empty; if (!paras.TryGetValue("Key", out key) || string.IsNullOrEmpty(key)) { return new ToResultJson() { status = 0, code = "990003", message = "商品规格键不能为空" }; }//传入参数
            string value = string.Empty; if (!paras.TryGetValue("Value", out value) || string.IsNullOrEmpty(value)) { return new ToResultJson() { status = 0, code = "990003", message = "商品规格值不能为空" }; }//传入参数
            // The goods ID is passed with one spec key and value pair to the stock service.
            var result = new GoodsStockService(_WorkContext).CheckStock(goodsid, key, value);
            // A status 0 from CheckStock is turned into a success with an empty GoodsStockDto
            // list, so callers see no stock rather than an error. Any other result is returned
            // unchanged.
            if (result.status == 0)
            {

                return new  ToResultJson() { status = 1, code = "000000", data =  new List<GoodsStockDto>() };
            }
            else { return result; }
        }
        #endregion
    }
}

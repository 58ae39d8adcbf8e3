/*
 * Implements three POST endpoints on the partial API controller: a paged member-card search and
 * two member-card saves. Each endpoint reads a ChainWorkContext and a raw JSON string from
 * Request.Properties, under the keys "ApiWorkContext" and "ApiActionParameters", rather than from
 * its param_style argument. It stores the context in the shared _WorkContext field before building
 * services from it. Both saves run ordered checks: configured required base fields, regex formats,
 * non-negative amounts, then typed extension-field values. They return on the first failure and
 * otherwise hand the DTO to MemCardService. SaveMemberManagement relaxes several required checks
 * for records that already carry an Id.
 */
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Luck.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using Luck.Common.Extensions;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口控制器
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {

        /// <summary>
        /// Validates paging and search mode, then delegates the query to
        /// MemCardService.GetQuickMemberListPage and returns that result unchanged.
        /// </summary>
        [HttpPost]
        /// <summary>
        ///  查询会员卡信息列表
        /// </summary>
        /// <param name="param_style">*必填参数类型（InputDto）：MemberQuickInputDto</param>
        /// <returns>会员卡信息列表</returns>
        public ToResultJson SearchMemCardList([FromBody] string param_style)
        {
            // The context is cast straight from the request property bag; a null context ends the
            // call before any parsing.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(false, "009901");
            }
            // An empty parameter string skips all validation and falls through to the "no record
            // found" result at the end.
            string postParams = Request.Properties["ApiActionParameters"].ToString();
            if (!string.IsNullOrEmpty(postParams))
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                MemberQuickInputDto memberQuickInputDto = null;
                try
                {
                    // The same JSON is read twice: as a flat string dictionary so Page and Rows
                    // can be defaulted from their raw text, and as the typed DTO for the search
                    // fields. Either parse throwing yields 009901.
                    keyValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(postParams);
                    memberQuickInputDto = JsonConvert.DeserializeObject<MemberQuickInputDto>(postParams);
                }
                catch
                {
                    return new ToResultJson(false, "009901");
                }
                if (keyValues == null || memberQuickInputDto == null)
                {
                    return new ToResultJson(false, "009901");
                }
                string strPage = string.Empty;
                string strRows = string.Empty;
                int page = 0, rows = 0, totalPage = 0;
                // A missing or empty Page defaults to "1" and Rows to "20". For example,
                // {"Type":1} queries page 1 with 20 rows.
                if (!keyValues.TryGetValue("Page", out strPage) || string.IsNullOrEmpty(strPage))
                {
                    strPage = "1";
                }
                if (!keyValues.TryGetValue("Rows", out strRows) || string.IsNullOrEmpty(strRows))
                {
                    strRows = "20";
                }
                // A non-numeric value fails here, so {"Page":"abc"} returns 990001 and a bad Rows
                // returns 990002. Zero or negative numbers parse and are passed on unchecked.
                if (!int.TryParse(strPage, out page))
                {
                    return new ToResultJson(false, "990001");
                }
                if (!int.TryParse(strRows, out rows))
                {
                    return new ToResultJson(false, "990002");
                }

                // Only modes 0 and 1 are accepted. Mode 0, which the message calls an exact
                // card-number lookup, also needs non-empty SearchCriteria; mode 1 may run with it
                // empty.
                if (memberQuickInputDto.Type != 0 && memberQuickInputDto.Type != 1)
                {
                    return new ToResultJson(false, "009901", "查询模式无效");
                }
                if (memberQuickInputDto.Type == 0 && string.IsNullOrEmpty(memberQuickInputDto.SearchCriteria))
                {
                    return new ToResultJson(false, "009901", "精确查询卡号不能为空");
                }

                return new MemCardService(_WorkContext).GetQuickMemberListPage(memberQuickInputDto, page, rows, out totalPage);
            }
            return new ToResultJson(false, "990037", "未查询到记录");
        }

        /// <summary>
        /// 保存会员数据
        /// </summary>
        /// <param name="param_style">*必填参数类型（InputDto）：MemCardInputDto</param>
        /// <returns>Id</returns>
        [HttpPost]
        public ToResultJson SaveMemberData([FromBody] string param_style)
        {

            // Validates a member card, then saves it through MemCardService.SaveMemCardInfo. Every
            // failure returns 009901 for context or parse problems, or 009904 with a message
            // naming the field.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(false, "009901");
            }
            string postParams = Request.Properties["ApiActionParameters"].ToString();
            MemCardInputDto memCardInputDto = null;
            try
            {
                // Default Newtonsoft settings are used here, so JSON nulls overwrite DTO defaults,
                // unlike in SaveMemberManagement.
                memCardInputDto = JsonConvert.DeserializeObject<MemCardInputDto>(postParams);
            }
            catch
            {
                return new ToResultJson(false, "009901");
            }


            if (memCardInputDto == null)
            {
                return new ToResultJson(false, "009901");
            }
            // The dictionary is keyed by DTO property name, so the configured FieldValue of a base
            // field is used as the key when testing whether it is blank.
            var dics = memCardInputDto.ConvertToDic();
            var customFieldsService = new CustomFieldsService(_WorkContext);
            // Loads the member custom-field configuration once. Its IsCustom == 0 entries describe
            // required base fields; its IsCustom == 1 entries are the extension fields checked
            // further down.
            List<CustomFieldsOutputDto> customFields = customFieldsService.GetCustomFields(CustomTypeEnum.MemberCustom, false, true);
            //扩展字段必填项数据验证
            foreach (var item in customFields.Where(x => x.IsCustom == 0 && x.IsRequired == 1).ToList())
            {
                // Birthday has no single value to test, so its three parts are joined and parsed.
                // For example, year 1990, month 2, day 30 gives "1990-2-30", which fails TryParse
                // and reports the field as required.
                if (item.FieldValue == "Birthday")
                {
                    DateTime Birthday = new DateTime();
                    if (!DateTime.TryParse(string.Format("{0}-{1}-{2}", memCardInputDto.BirthdayYear, memCardInputDto.BirthdayMonth, memCardInputDto.BirthdayDay), out Birthday))
                    {
                        return new ToResultJson(false, "009904", string.Format("{0} ，必须填写", item.FieldName));
                    }
                    continue;
                }
                // The configured field name is RefererCardID, but the DTO value checked is
                // Referer, so it cannot go through the dictionary lookup below.
                if (item.FieldValue == "RefererCardID")
                {
                    if (string.IsNullOrEmpty(memCardInputDto.Referer))
                    {
                        return new ToResultJson(false, "009904", string.Format("{0}， 必须填写", item.FieldName));
                    }
                    continue;
                }
                // Whitespace-only values count as missing. For example, a configured required
                // Mobile of "  " fails here.
                if (string.IsNullOrWhiteSpace(dics[item.FieldValue]))
                {

                    return new ToResultJson(false, "009904", string.Format("{0}， 必须填写", item.FieldName));
                }
            }
            //验证会员卡号只能是字母,数字组成,且输入长度1-20位字符
            Regex regex = new Regex(@"^[0-9a-zA-Z]{1,20}$");
            // The card number is always required, whatever the configuration says: 1 to 20 ASCII
            // letters or digits. "AB12" passes; a 21-character value or one containing "-" fails.
            if (memCardInputDto.CardID == null || !regex.IsMatch(memCardInputDto.CardID))
            {
                return new ToResultJson(false, "009904", "会员卡号必须是字母,数字组成,输入长度1-20位字符");
            }
            //验证会员名称必须是字母,数字,汉字和字符·组成,且输入长度20位以内字符
            Regex regexCardName = new Regex(@"^[a-zA-Z0-9_\u4E00-\u9FFF\·]{1,20}$");
            if (!string.IsNullOrEmpty(memCardInputDto.CardName) && !regexCardName.IsMatch(memCardInputDto.CardName))
            {
                return new ToResultJson(false, "009904", "会员名称必须是字母,数字,汉字和字符·组成,输入长度20位以内字符");
            }

            //验证手机号码
            Regex regexPhoneNum = new Regex(@"^1[3456789]\d{9}$");
            // The mobile format is enforced only when the company setting
            // IsVerifyMobileForRegister is 1 and a number was sent. The pattern needs 11 digits
            // starting 1 then 3 to 9, e.g. "13812345678".
            if (new SysArgumentService(this._WorkContext).GetCacheByCompID(false).IsVerifyMobileForRegister == 1 && !string.IsNullOrEmpty(memCardInputDto.Mobile))
            {
                if (!regexPhoneNum.IsMatch(memCardInputDto.Mobile))
                {
                    return new ToResultJson(false, "009904", "手机号码不正确");
                }
            }


            //验证密码
            Regex regexPassWord = new Regex(@"^[^\u4e00-\u9fa5]{3,20}$");
            if (!string.IsNullOrEmpty(memCardInputDto.PassWord) && !regexPassWord.IsMatch(memCardInputDto.PassWord))
            {
                return new ToResultJson(false, "009904", "输入密码长度3-20位字符，不包含中文");
            }

            //验证身份证格式
            Regex regexIdentityCode = new Regex(@"^[1-9]\d{7}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}$|^[1-9]\d{5}[1-9]\d{3}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}([0-9]|X)$");
            // Accepts either a 15-digit form or an 18-character form whose last character is a
            // digit or X. Each form embeds a month of 00 to 12 and a day pattern.
            if (!string.IsNullOrEmpty(memCardInputDto.IdentityCode) && !regexIdentityCode.IsMatch(memCardInputDto.IdentityCode))
            {
                return new ToResultJson(false, "009904", "身份证号格式错误");
            }
            //验证地址
            Regex regexAddress = new Regex(@"^[a-zA-Z0-9_\u4E00-\u9FA5\-]{0,100}$");
            // Spaces and most punctuation are outside the allowed set. For example, "Room 1" fails
            // because of the space, while "A-1_栋" passes.
            if (!string.IsNullOrEmpty(memCardInputDto.Address) && !regexAddress.IsMatch(memCardInputDto.Address))
            {
                return new ToResultJson(false, "009904", "需要输入0-100个字，包含中文、字母、数字、下划线、-符号");
            }

            //验证售卡工本费不能小于0
            if (memCardInputDto.CardMoney < 0)
            {
                // Only negative values are rejected; zero is a valid fee.
                return new ToResultJson(false, "009904", "售卡工本费不能小于0");
            }
            //验证车牌
            Regex regexPlateNumber = new Regex(@"^\s{0}$|^[京津沪渝冀豫云辽黑湘皖鲁新苏浙赣鄂桂甘晋蒙陕吉闽贵粤青藏川宁琼使领A-Z]{1}[A-Z]{1}([A-Z0-9]{4}|[A-Z0-9]{5})[A-Z0-9挂学警港澳]{1}$");
            // A plate is one leading province character or letter, one letter, 4 or 5 letters or
            // digits, then one final character from the allowed set. That makes 7 or 8 characters,
            // e.g. "京A12345".
            if (!string.IsNullOrEmpty(memCardInputDto.PlateNumber) && !regexPlateNumber.IsMatch(memCardInputDto.PlateNumber))
            {
                return new ToResultJson(false, "009904", "请输入正确车牌号（如：京XXXXXX）");
            }
            //验证卡面号
            Regex regexOutCardID = new Regex(@"^[0-9a-zA-Z]{0,20}$");
            // Unlike CardID, the face number is optional. When present it must be up to 20 ASCII
            // letters or digits.
            if (!string.IsNullOrEmpty(memCardInputDto.OutCardID) && !regexOutCardID.IsMatch(memCardInputDto.OutCardID))
            {
                return new ToResultJson(false, "009904", "卡面号必须是字母,数字");
            }
            //验证账户余额不能小于0
            if (memCardInputDto.Money < 0)
            {
                return new ToResultJson(false, "009904", "账户余额不能小于0");
            }
            // Extension fields are validated only when the request carries a CustomFields list.
            // When the list is null, none of the checks in this block run.
            var customField = customFields.Where(x => x.IsCustom == 1).ToList();//扩展字段信息
            var customFieldValues = memCardInputDto.CustomFields;

            if (customFieldValues != null)
            {
                foreach (var item in customField)
                {
                    // SingleOrDefault throws if two submitted values share a CustomID, so
                    // duplicates surface as an exception rather than a 009904 result.
                    CustomFieldValueInputDto customFieldValue = customFieldValues.SingleOrDefault(p => p.CustomID == item.Id);//扩展字段数据
                    if (customFieldValue == null)
                    {
                        // A configured extension field with no submitted value is rejected only
                        // when it is required, the DTO has a non-empty Id, and its FieldName is
                        // not "PassWord". Otherwise it is skipped.
                        if (item.IsRequired == 1 && !string.IsNullOrWhiteSpace(memCardInputDto.Id) && item.FieldName != "PassWord")

                            return new ToResultJson(false, "009904", string.Format("{0}，必须填写", item.FieldName));
                        continue;
                    }




                    string modelValue = customFieldValue.ModelValue;
                    // Type checks run only for required fields. An optional Number field holding
                    // "abc" is passed through unvalidated.
                    if (item.IsRequired == 1)
                    {
                        switch ((CustomFieldTypeEnum)item.FieldType)
                        {
                            case CustomFieldTypeEnum.Varchar:
                                if (string.IsNullOrWhiteSpace(modelValue))
                                    return new ToResultJson(false, "009904", string.Format("{0}，必须填写", item.FieldName));
                                break;
                            // decimal.TryParse accepts "12.5" but rejects "abc" and an empty
                            // value.
                            case CustomFieldTypeEnum.Number:
                                decimal decimalValue = 0;
                                if (!decimal.TryParse(modelValue, out decimalValue))
                                    return new ToResultJson(false, "009904", string.Format("{0}，必须是一个数字", item.FieldName));
                                break;
                            // Dates are parsed with the current culture's rules, so the accepted
                            // formats depend on the server's culture.
                            case CustomFieldTypeEnum.Date:
                                DateTime dt = DateTime.Now;
                                if (!DateTime.TryParse(modelValue, out dt))
                                    return new ToResultJson(false, "009904", string.Format("{0}，必须是一个日期", item.FieldName));
                                break;
                            case CustomFieldTypeEnum.Option:
                                if (string.IsNullOrWhiteSpace(modelValue))
                                    return new ToResultJson(false, "009904", String.Format("{0}，必须选择一项", item.FieldName));
                                break;

                        }
                    }
                    // Copies the configured Type onto the submitted value before saving. Single
                    // finds the same entry SingleOrDefault returned above.
                    customFieldValues.Single(p => p.CustomID == item.Id).CustomType = item.Type;
                }
            }

            // Runs only after every check above has passed.
            return new MemCardService(_WorkContext).SaveMemCardInfo(memCardInputDto);
        }


        /// <summary>
        /// 保存会员管理数据
        /// </summary>
        /// <param name="param_style">*必填参数类型（InputDto）：MemCardInputDto</param>
        /// <returns>Id</returns>
        [HttpPost]
        public ToResultJson SaveMemberManagement([FromBody] string param_style)
        {

            // Same validation pipeline as SaveMemberManagement's sibling SaveMemberData, ending in
            // MemCardService.SaveMemberManagement. It differs in null handling, edit-time
            // exemptions, the allowed name characters and a payment-code rule.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(false, "009901");
            }
            string postParams = Request.Properties["ApiActionParameters"].ToString();
            MemCardInputDto memCardInputDto = null;
            try
            {
                JsonSerializerSettings setting = new JsonSerializerSettings();
                // With NullValueHandling.Ignore, a JSON null leaves the DTO property at whatever
                // the DTO's constructor or initializer set, instead of assigning null.
                setting.NullValueHandling = NullValueHandling.Ignore;

                memCardInputDto = JsonConvert.DeserializeObject<MemCardInputDto>(postParams, setting);
               
            }
            catch
            {
                return new ToResultJson(false, "009901");
            }


            if (memCardInputDto == null)
            {
                return new ToResultJson(false, "009901");
            }
            var dics = memCardInputDto.ConvertToDic();
            var customFieldsService = new CustomFieldsService(_WorkContext);
            List<CustomFieldsOutputDto> customFields = customFieldsService.GetCustomFields(CustomTypeEnum.MemberCustom, false, true);
            //扩展字段必填项数据验证
            foreach (var item in customFields.Where(x => x.IsCustom == 0 && x.IsRequired == 1).ToList())
            {
                if (item.FieldValue == "Birthday")
                {
                    DateTime Birthday = new DateTime();
                    if (!DateTime.TryParse(string.Format("{0}-{1}-{2}", memCardInputDto.BirthdayYear, memCardInputDto.BirthdayMonth, memCardInputDto.BirthdayDay), out Birthday))
                    {
                        return new ToResultJson(false, "009904", string.Format("{0} ，必须填写", item.FieldName));
                    }
                    continue;
                }
                if (item.FieldValue == "RefererCardID")
                {
                    // Referer, PassWord and Staff are demanded only when Id is empty. A request
                    // that carries an Id may omit them even when they are configured as required.
                    if (string.IsNullOrEmpty(memCardInputDto.Id) && string.IsNullOrEmpty(memCardInputDto.Referer))
                    {
                        return new ToResultJson(false, "009904", string.Format("{0}， 必须填写", item.FieldName));
                    }
                    continue;
                }
                if (item.FieldValue == "PassWord")
                {
                    if (string.IsNullOrEmpty(memCardInputDto.Id) && string.IsNullOrEmpty(memCardInputDto.PassWord))
                    {
                        return new ToResultJson(false, "009904", string.Format("{0}， 必须填写", item.FieldName));
                    }
                    continue;
                }
                if (item.FieldValue == "Staff")
                {
                    if (string.IsNullOrEmpty(memCardInputDto.Id) && string.IsNullOrEmpty(memCardInputDto.Staff))
                    {
                        return new ToResultJson(false, "009904", string.Format("{0}， 必须填写", item.FieldName));
                    }
                    continue;
                }
                // Every other required base field is still checked on every save, whether or not
                // Id is set.
                if (string.IsNullOrWhiteSpace(dics[item.FieldValue]))
                {

                    return new ToResultJson(false, "009904", string.Format("{0}， 必须填写", item.FieldName));
                }
            }
            //验证会员卡号只能是字母,数字组成,且输入长度1-20位字符
            Regex regex = new Regex(@"^[0-9a-zA-Z]{1,20}$");
            if (memCardInputDto.CardID == null || !regex.IsMatch(memCardInputDto.CardID))
            {
                return new ToResultJson(false, "009904", "会员卡号必须是字母,数字组成,输入长度1-20位字符");
            }
            //验证会员名称必须是字母,数字,汉字和字符·组成,且输入长度20位以内字符
            Regex regexCardName = new Regex(@"^[\u4e00-\u9fff\u2400-\u4dff\uf900-\ufaffa-zA-Z0-9_\·]{1,20}$");
            if (!string.IsNullOrEmpty(memCardInputDto.CardName) && !regexCardName.IsMatch(memCardInputDto.CardName))
            {
                return new ToResultJson(false, "009904", "会员名称必须是字母,数字,汉字和字符·组成,输入长度20位以内字符");
            }

            //验证手机号码
            Regex regexPhoneNum = new Regex(@"^1[3456789]\d{9}$");
            // The mobile-format rule is identical to SaveMemberData: it applies only when the
            // company setting is 1 and a mobile number is present.
            if (new SysArgumentService(this._WorkContext).GetCacheByCompID(false).IsVerifyMobileForRegister == 1 && !string.IsNullOrEmpty(memCardInputDto.Mobile))
            {
                if (!regexPhoneNum.IsMatch(memCardInputDto.Mobile))
                {
                    return new ToResultJson(false, "009904", "手机号码不正确");
                }
            }


            //验证密码
            Regex regexPassWord = new Regex(@"^[^\u4e00-\u9fa5]{3,20}$");
            if (!string.IsNullOrEmpty(memCardInputDto.PassWord) && !regexPassWord.IsMatch(memCardInputDto.PassWord))
            {
                return new ToResultJson(false, "009904", "输入密码长度3-20位字符，不包含中文");
            }

            //验证身份证格式
            Regex regexIdentityCode = new Regex(@"^[1-9]\d{7}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}$|^[1-9]\d{5}[1-9]\d{3}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}([0-9]|X)$");
            if (!string.IsNullOrEmpty(memCardInputDto.IdentityCode) && !regexIdentityCode.IsMatch(memCardInputDto.IdentityCode))
            {
                return new ToResultJson(false, "009904", "身份证号格式错误");
            }
            //验证地址
            Regex regexAddress = new Regex(@"^[a-zA-Z0-9_\u4E00-\u9FA5\-]{0,100}$");
            if (!string.IsNullOrEmpty(memCardInputDto.Address) && !regexAddress.IsMatch(memCardInputDto.Address))
            {
                return new ToResultJson(false, "009904", "地址需要输入0-100个字，包含中文、字母、数字、下划线、-符号");
            }

            //验证售卡工本费不能小于0
            if (memCardInputDto.CardMoney < 0)
            {
                return new ToResultJson(false, "009904", "售卡工本费不能小于0");
            }
            //验证车牌
            Regex regexPlateNumber = new Regex(@"^\s{0}$|^[京津沪渝冀豫云辽黑湘皖鲁新苏浙赣鄂桂甘晋蒙陕吉闽贵粤青藏川宁琼使领A-Z]{1}[A-Z]{1}([A-Z0-9]{4}|[A-Z0-9]{5})[A-Z0-9挂学警港澳]{1}$");
            if (!string.IsNullOrEmpty(memCardInputDto.PlateNumber) && !regexPlateNumber.IsMatch(memCardInputDto.PlateNumber))
            {
                return new ToResultJson(false, "009904", "请输入正确车牌号（如：京XXXXXX）");
            }
            //验证卡面号
            Regex regexOutCardID = new Regex(@"^[0-9a-zA-Z]{0,20}$");
            if (!string.IsNullOrEmpty(memCardInputDto.OutCardID) && !regexOutCardID.IsMatch(memCardInputDto.OutCardID))
            {
                return new ToResultJson(false, "009904", "卡面号必须是字母,数字");
            }
            //验证账户余额不能小于0
            if (memCardInputDto.Money < 0)
            {
                return new ToResultJson(false, "009904", "账户余额不能小于0");
            }
            // Extension-field handling matches SaveMemberData: skip when the list is null,
            // type-check only required fields, and stamp each matched value's CustomType.
            var customField = customFields.Where(x => x.IsCustom == 1).ToList();//扩展字段信息
            var customFieldValues = memCardInputDto.CustomFields;

            if (customFieldValues != null)
            {
                foreach (var item in customField)
                {
                    CustomFieldValueInputDto customFieldValue = customFieldValues.SingleOrDefault(p => p.CustomID == item.Id);//扩展字段数据
                    if (customFieldValue == null)
                    {
                        // The missing-value rule is the same as in SaveMemberData: reject only
                        // when the field is required, Id is non-empty and FieldName is not
                        // "PassWord".
                        if (item.IsRequired == 1 && !string.IsNullOrWhiteSpace(memCardInputDto.Id) && item.FieldName != "PassWord")

                            return new ToResultJson(false, "009904", string.Format("{0}，必须填写", item.FieldName));
                        continue;
                    }




                    string modelValue = customFieldValue.ModelValue;
                    if (item.IsRequired == 1)
                    {
                        switch ((CustomFieldTypeEnum)item.FieldType)
                        {
                            case CustomFieldTypeEnum.Varchar:
                                if (string.IsNullOrWhiteSpace(modelValue))
                                    return new ToResultJson(false, "009904", string.Format("{0}，必须填写", item.FieldName));
                                break;
                            case CustomFieldTypeEnum.Number:
                                decimal decimalValue = 0;
                                if (!decimal.TryParse(modelValue, out decimalValue))
                                    return new ToResultJson(false, "009904", string.Format("{0}，必须是一个数字", item.FieldName));
                                break;
                            case CustomFieldTypeEnum.Date:
                                DateTime dt = DateTime.Now;
                                if (!DateTime.TryParse(modelValue, out dt))
                                    return new ToResultJson(false, "009904", string.Format("{0}，必须是一个日期", item.FieldName));
                                break;
                            case CustomFieldTypeEnum.Option:
                                if (string.IsNullOrWhiteSpace(modelValue))
                                    return new ToResultJson(false, "009904", String.Format("{0}，必须选择一项", item.FieldName));
                                break;

                        }
                    }
                    customFieldValues.Single(p => p.CustomID == item.Id).CustomType = item.Type;
                }
            }

            // A positive card fee on a record with no Id needs a payment code. For example,
            // CardMoney 10 with empty PaymentCode and empty Id returns 300058, while the same
            // values with an Id set pass.
            if (memCardInputDto.CardMoney > 0 && string.IsNullOrWhiteSpace(memCardInputDto.PaymentCode) && string.IsNullOrWhiteSpace(memCardInputDto.Id))
            {
                return new ToResultJson(false, "300058");
            }

            // Reached only after all field, extension-field and payment checks have passed.
            return new MemCardService(_WorkContext).SaveMemberManagement(memCardInputDto);
        }
    }
}

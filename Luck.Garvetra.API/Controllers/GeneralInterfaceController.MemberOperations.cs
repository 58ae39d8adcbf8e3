/*
 * These are member-card Web API actions. Each one reads a ChainWorkContext and a JSON parameter
 * string from Request.Properties, then stores the context in the shared _WorkContext field. The
 * order is the same in every action: check the context, parse the parameters, validate them and
 * return a ToResultJson error code on the first failure, and only then create a MemCardService,
 * MemberLevelService or the object-storage helper with that context. That service does the real
 * work, and its ToResultJson is usually returned as is. Member-center actions that change a card
 * also look the card up first and refuse cards in the not-activated state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Garvetra.Data;
using Luck.Garvetra.API.Filters;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Luck.Garvetra.Application;
using System.Text.RegularExpressions;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 会员管理(通用服务)
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 会员通用接口

        /// <summary>
        /// 会员保存【蚂蚁金服】通用
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMemberManagementForAlipay([FromBody]string param_style)
        {
            // The context comes from the request's property bag and must be assigned to
            // _WorkContext before any service is built, because each service constructor below
            // receives it. The null check catches only a stored null value.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The JSON payload is read from the ApiActionParameters property as text and then
            // deserialized into the input DTO.
            string data = Request.Properties["ApiActionParameters"].ToString();
            DTO.MemCardInputDto model = null;
            try
            {
                //忽略JSON NULL 值
                JsonSerializerSettings setting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // NullValueHandling.Ignore skips JSON nulls during deserialization, so those DTO
                // properties keep their initial values instead of being set to null.
                model = JsonConvert.DeserializeObject<DTO.MemCardInputDto>(data, setting);
            }
            catch
            {
                // Any deserialization exception is reported as the generic parameter error 009901.
                return new ToResultJson(0, "009901");
            }
            // parms is used only in the default branch below, where required built-in fields are
            // looked up by their FieldValue name.
            var parms = model.ConvertToDic();
            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }
     
            //判断卡类自定义属性
            CustomFieldsService customservice = new CustomFieldsService(_WorkContext);

            //卡类自定义属性列表
            List<CustomFieldsOutputDto> sourceField = customservice.GetCustomFields(CustomTypeEnum.会员, false, true);
            // Only built-in fields (IsCustom == 0) that the company marks as required are checked
            // here; custom fields are validated later from the same sourceField list.
            foreach (CustomFieldsOutputDto f in sourceField.Where(x => x.IsCustom == 0 && x.IsRequired == 1).ToList())
            {
                switch (f.FieldValue)
                {
                    //出生日期
                    case "Birthday":
                        // Birthday is checked whether or not Id is set. The year, month and day
                        // parts are joined and parsed as one date.
                        DateTime temp_birthday = new DateTime();
                        //检查参数组合出的日期是否正确
                        if (!DateTime.TryParse($"{model.BirthdayYear}-{model.BirthdayMonth}-{model.BirthdayDay}",out temp_birthday))                           
                        {
                            return new ToResultJson(0, "009904", $"{f.FieldName} ，必须填写");
                        }
                        break;
                    //推荐人Id
                    case "RefererCardID":
                        // Referer, PassWord and Staff are enforced only when model.Id is empty, so
                        // a request that carries an Id skips these three checks.
                        if (string.IsNullOrEmpty(model.Id) && string.IsNullOrEmpty(model.Referer))
                        {
                            return new ToResultJson(0, "009904", $"{f.FieldName}， 必须填写");
                        }
                        break;
                    //会员卡密码
                    case "PassWord":
                        if (string.IsNullOrEmpty(model.Id) && string.IsNullOrEmpty(model.PassWord))
                        {
                            return new ToResultJson(0, "009904", $"{f.FieldName}， 必须填写");
                        }
                        break;
                    //营业员
                    case "Staff":
                        if (string.IsNullOrEmpty(model.Id) && string.IsNullOrEmpty(model.Staff))
                        {
                            return new ToResultJson(0, "009904", $"{f.FieldName}， 必须填写");
                        }
                        break;
                    default:
                        // Any other required built-in field is fetched from parms by its
                        // FieldValue; an empty or whitespace-only value counts as missing.
                        if (string.IsNullOrWhiteSpace(parms[f.FieldValue]))
                        {
                            return new ToResultJson(0, "009904", $"{f.FieldName}， 必须填写");
                        }
                        break;
                }
            }

            //check validation
            Regex regx = new Regex(@"^[0-9a-zA-Z]{1,20}$");
            // CardID is always required and must be 1–20 ASCII letters or digits. For example,
            // "A12-3" fails because of the hyphen.
            if (model.CardID == null || !regx.IsMatch(model.CardID))
                return new ToResultJson(0, "009904", "会员卡号必须是字母,数字组成,输入长度1-20位字符");

            //会员名称 
            Regex rex = new Regex(@"^[\u4e00-\u9fff\u2400-\u4dff\uf900-\ufaffa-zA-Z0-9_\·]{1,20}$");
            // CardName is optional. When given, it may hold up to 20 characters from the CJK
            // ranges, ASCII letters, digits, underscore and the middle dot.
            if (!string.IsNullOrEmpty(model.CardName) && !rex.IsMatch(model.CardName))
                return new ToResultJson(0, "009904", "会员名称必须是字母,数字,汉字和字符·组成,输入长度20位以内字符");

            //手机验证
            Regex rexmobile = new Regex(@"^1[3456789]\d{9}$");
            // The mobile check runs only when the company setting IsVerifyMobileForRegister is 1
            // and a mobile was sent. It needs 11 digits, starting with 1 and then 3–9:
            // "13812345678" passes, "12812345678" fails.
            if (new SysArgumentService(_WorkContext).GetCacheByCompID(false).IsVerifyMobileForRegister == 1 && (!string.IsNullOrEmpty(model.Mobile) && !rexmobile.IsMatch(model.Mobile))) return new ToResultJson(0, "009904", "手机号码不正确");
            //密码验证
            Regex rex1 = new Regex(@"^[^\u4e00-\u9fa5]{3,20}$");
            if (!string.IsNullOrEmpty(model.PassWord) && !rex1.IsMatch(model.PassWord))
                return new ToResultJson(0, "009904", "输入密码长度3-20位字符，不包含中文");

            //身份证号码
            Regex regx2 = new Regex(@"^[1-9]\d{7}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}$|^[1-9]\d{5}[1-9]\d{3}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}([0-9]|X)$");
            // An identity code is accepted in either a 15-digit form (1+7+2+2+3 digits) or an
            // 18-digit form (1+5 digits, a four-digit year, month, day, three digits, then a digit
            // or X).
            if (!string.IsNullOrEmpty(model.IdentityCode) && !regx2.IsMatch(model.IdentityCode)) return new ToResultJson(0, "009904", "身份证号格式错误");

            //家庭或工作地址
            Regex addr = new Regex(@"^[a-zA-Z0-9_\u4E00-\u9FA5\-]{0,100}$");
            // A supplied address may contain only letters, digits, underscore, basic CJK
            // characters and hyphens, so an address with spaces is rejected.
            if (!string.IsNullOrEmpty(model.Address) && !addr.IsMatch(model.Address))
                return new ToResultJson(0, "009904", "需要输入0-100个字，包含中文、字母、数字、下划线、-符号");

            //验证售卡工本费
            if (model.CardMoney < 0)
                return new ToResultJson(0, "009904", "售卡工本费不能小于0");
            //验证车牌号
            Regex regPlateNumber = new Regex(@"^\s{0}$|^[京津沪渝冀豫云辽黑湘皖鲁新苏浙赣鄂桂甘晋蒙陕吉闽贵粤青藏川宁琼使领A-Z]{1}[A-Z]{1}([A-Z0-9]{4}|[A-Z0-9]{5})[A-Z0-9挂学警港澳]{1}$");
            // A plate is one province character, one letter, four or five letters/digits, then one
            // letter, digit or special suffix character, giving 7 or 8 characters in total.
            // "京A12345" matches as 京 + A + 1234 + 5.
            if (!string.IsNullOrEmpty(model.PlateNumber) && !regPlateNumber.IsMatch(model.PlateNumber)) return new ToResultJson(0, "009904", "请输入正确车牌号（如：京XXXXXX）");

            //卡面号
            Regex outCardId = new Regex(@"^[0-9a-zA-Z]{0,20}$");
            // A supplied face number must be at most 20 ASCII letters or digits.
            if (!string.IsNullOrEmpty(model.OutCardID) && !outCardId.IsMatch(model.OutCardID))
                return new ToResultJson(0, "009904", "卡面号必须是字母,数字");

            //账户余额
            if (model.Money < 0)
                return new ToResultJson(0, "009904", "账户余额不能小于0");
            #region 校验自定义属性值
            // These are the company's custom fields, taken from the same list fetched for the
            // built-in checks.
            List<CustomFieldsOutputDto> customFields = sourceField.Where(x => x.IsCustom == 1).ToList();

            //自定义属性值列表
            List<CustomFieldValueInputDto> values_custom = model.CustomFields;
            // When the request sends no CustomFields list at all, custom-field validation and type
            // tagging are skipped entirely.
            if (values_custom != null)
            {
                //遍历会员卡组织配置的全部自定义属性，挨个必填检查
                foreach (CustomFieldsOutputDto item in customFields)
                {
                    // Values are matched to configured fields by CustomID. Two submitted entries
                    // with the same CustomID make SingleOrDefault throw, and that exception is not
                    // caught in this method.
                    CustomFieldValueInputDto check = values_custom.SingleOrDefault(p => p.CustomID == item.Id);
                    //如果必填的自定义属性值列表没有传进来，就认为有误
                    if (check == null)
                    {
                        // A required custom field with no submitted value is rejected only when
                        // model.Id is non-empty and the field name is not "PassWord"; otherwise
                        // the field is skipped.
                        if (item.IsRequired == 1 && (!string.IsNullOrWhiteSpace(model.Id) && item.FieldName != "PassWord"))
                        {
                            return new ToResultJson(0, "009904", $"{item.FieldName}，必须填写");
                        }

                        continue;
                    };
                    string tempdata = check.ModelValue;
                    // The type-specific checks apply only to required fields; values of optional
                    // custom fields are accepted unchecked.
                    if (item.IsRequired == 1)
                    {
                        switch ((CustomFieldTypeEnum)item.FieldType)
                        {
                            //文本
                            case CustomFieldTypeEnum._文本:
                                if (string.IsNullOrWhiteSpace(tempdata))
                                {
                                    return new ToResultJson(0, "009904", $"{item.FieldName}，必须填写");
                                }
                                break;
                            //数值
                            case CustomFieldTypeEnum._数值:
                                decimal decimaldata = 0;
                                // The value is parsed with the current culture: "12.5" passes and
                                // "abc" returns the must-be-a-number error.
                                if(!decimal.TryParse(tempdata,out decimaldata))
                                {
                                    return new ToResultJson(0, "009904", $"{item.FieldName}，必须是一个数字");
                                }
                                break;
                            //日期
                            case CustomFieldTypeEnum._日期:
                                DateTime datedata = DateTime.Now;
                                // Any string DateTime.TryParse accepts is valid; the parsed value
                                // is not kept.
                                if (!DateTime.TryParse(tempdata, out datedata))
                                {
                                    return new ToResultJson(0, "009904", $"{item.FieldName}，必须是一个日期");
                                }
                                break;
                            //单选多选
                            case CustomFieldTypeEnum._单选多选:
                                if(string.IsNullOrWhiteSpace(tempdata))
                                {
                                    return new ToResultJson(0, "009904", $"{item.FieldName}，必须选择一项");
                                }
                                break;
                        }
                    }
                    // The configured field Type is copied onto the matching submitted entry (the
                    // same one found above), so the service receives each value tagged with its
                    // field type.
                    model.CustomFields.Single(p => p.CustomID == item.Id).CustomType = item.Type;
                }
            }
            #endregion
            // A positive card fee needs a payment code unless an Id is given. For example,
            // CardMoney 10 with empty PaymentCode and empty Id returns 300058.
            if (model.CardMoney > 0 && string.IsNullOrWhiteSpace(model.PaymentCode) && string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "300058");
            }
            MemCardService service = new MemCardService(_WorkContext);
            ToResultJson result;
            // Saving, and any further business checks, happen in MemCardService with the
            // validated, type-tagged model.
            result = service.SaveMemberManagementForAlipay(model);
            return result;
        }
        /// <summary>
        /// 删除会员
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns> 
        [HttpPost]
        public ToResultJson DeleteMemberData([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }   
            // Parameters here are a flat string-to-string dictionary, so Id is read as text.
            Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>
                (Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // A missing key and an empty Id both return 990003.
            if (!param.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }

            MemCardService service = new MemCardService(_WorkContext);
            ToResultJson result;
          

            // The service's result, success or failure, is returned unchanged.
            result = service.DeleteMemCard(id);

            return result;
        }

        #region 图片上传
        /// <summary>
        /// 图片上传（卡类图片上传、会员图片上传、活动轮播图上传、二维码图片上传、红包水印上传、商品图片上传）
        /// </summary>
        /// <param name="param_style">图片Base64编码</param>
        /// <returns></returns>
        [HttpPost]
        [CustomUpload]
        public ToResultJson UploadImg([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string type = string.Empty;
            string imgdata = string.Empty;
            string filename = string.Empty;

            // The Type key must be present (990017); its value picks the storage folder passed to
            // GetFolderUrl.
            if (!param.TryGetValue("Type", out type))
            {
                return new ToResultJson(0, "990017");
            }
            // Only "1", "2", "3" and "5" are accepted; "4", for instance, returns 009901 with an
            // invalid-type message.
            if (!new[] { "1", "2", "3", "5" }.Contains(type))
            {
                return new ToResultJson(0, "009901", "上传图片类型无效");
            }
            // ImgData carries the image as Base64 text and must be non-empty, otherwise 990022 is
            // returned.
            if (!param.TryGetValue("ImgData", out imgdata) || string.IsNullOrEmpty(imgdata))
            {
                return new ToResultJson(0, "990022");
            }

            if (!param.TryGetValue("FileName", out filename) || string.IsNullOrEmpty(filename))
            {
                return new ToResultJson(0, "990023");
            }
            //处理转换图片

            string url = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(int.Parse(type), _WorkContext.CompID, filename, imgdata);

            // The storage helper signals success by returning a non-empty URL, which is sent back
            // as the result data; an empty URL becomes 999999.
            if (!string.IsNullOrEmpty(url))
            {
                return new ToResultJson(1, "000000", "上传成功", url);
            }
            return new ToResultJson(0, "999999", "上传失败");
        }
        #endregion

        #region 小程序 会员中心
        /// <summary>
        /// 会员变更卡号
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemChangeCardID([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // This DTO is deserialized without the null-ignoring settings used by the save
                // action.
                DTO.MemCardChangeCardInputDto param = JsonConvert.DeserializeObject<DTO.MemCardChangeCardInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                {
                    return new ToResultJson(0, "009901");
                }

                if (string.IsNullOrEmpty(param.Id))
                {
                    return new ToResultJson(0, "990003");
                }
                // The new card number must be non-empty (210014); its format is not checked here.
                if (string.IsNullOrEmpty(param.NewCard))
                {
                    return new ToResultJson(0, "210014");
                }
                if (!string.IsNullOrWhiteSpace(param.Id))
                {
                    // The card is loaded only to check its state. A card that is not found is not
                    // rejected here and is passed on to MemChangeCard.
                    MemCard m = new MemCardService(_WorkContext).GetByID(param.Id);
                    if (m != null && m.State == (int)SaveCardModeEnum._未激活)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                return new MemCardService(_WorkContext).MemChangeCard(param);
            }
            catch (Exception ex)
            {
                // Every exception in this action, including deserialization errors, is reported as
                // 009901.
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 会员修改密码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemUpdatePassword([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                DTO.MemCardUpdatePwdInputDto param = JsonConvert.DeserializeObject<DTO.MemCardUpdatePwdInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                {
                    return new ToResultJson(0, "009901");
                }

                if (string.IsNullOrEmpty(param.Id))
                {
                    return new ToResultJson(0, "990003");
                }

                // Check is a flag for whether the old password must be verified; only 0 and 1 are
                // accepted.
                if (!(param.Check == 0 || param.Check == 1))
                {
                    return new ToResultJson(0, "009904", "参数不符合规范：是否验证原密码");
                }
                // When Check is 1 an old password must be supplied (990009); whether it matches is
                // left to UpdatePwd.
                if (param.Check == 1 && string.IsNullOrEmpty(param.OldPwd))
                {
                    return new ToResultJson(0, "990009");
                }

                Regex regx = new Regex(@"");//密码验证
                // An empty new password is rejected with 990011 before the activation check.
                if (string.IsNullOrEmpty(param.NewPwd) || !regx.IsMatch(param.NewPwd))
                {
                    return new ToResultJson(0, "990011");
                }
                if (!string.IsNullOrWhiteSpace(param.Id))
                {
                    // Not-activated cards are refused before the password service is called; a
                    // missing card falls through to UpdatePwd.
                    MemCard m = new MemCardService(_WorkContext).GetByID(param.Id);
                    if (m != null && m.State == (int)SaveCardModeEnum._未激活)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                return new MemCardService(_WorkContext).UpdatePwd(param);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 会员积分调整
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemPointAdjust([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                DTO.MemCardPointAdjustInputDto param = JsonConvert.DeserializeObject<DTO.MemCardPointAdjustInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                {
                    return new ToResultJson(0, "009901");
                }

                if (string.IsNullOrEmpty(param.Id))
                {
                    return new ToResultJson(0, "990003");
                }
                // Index selects the kind of point adjustment and must be 0, 1 or 2; PointAdjust
                // interprets it.
                if (!(param.Index == 0 || param.Index == 1 || param.Index == 2))
                {
                    return new ToResultJson(0, "009904", "参数不符合规范：会员积分调整类型");
                }
                return new MemCardService(_WorkContext).PointAdjust(param);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 会员锁定
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemLockSet([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;

            if (!param.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            string state = string.Empty;
            // A missing State key is reported with the same code as a missing Id, 990003.
            if (!param.TryGetValue("State", out state))
            {
                return new ToResultJson(0, "990003");
            }

            // State must be exactly "0" or "1" as text, so " 1" or "01" is rejected.
            if (!(state == "0" || state == "1"))
            {
                return new ToResultJson(0, "009904", "参数不符合规范：会员状态");
            }
            else
            {
                // Whichever of 0 or 1 equals the numeric value of SaveCardModeEnum._挂失 locks the
                // card; the other value unlocks it.
                if (int.Parse(state) == (int)SaveCardModeEnum._挂失)
                {
                    return new MemCardService(_WorkContext).MemLock(id);
                }
                return new MemCardService(_WorkContext).MemUnLock(id);
            }
        }
        /// <summary>
        /// 会员延期
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemberDelay([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            DTO.MemCardDelayInputDto model = null;
            string data = Request.Properties["ApiActionParameters"].ToString();
            try
            {
                // If the payload deserializes to null, reading model.Id throws, and the catch
                // below turns that into a CustomValidException.
                model = JsonConvert.DeserializeObject<DTO.MemCardDelayInputDto>(data);
                if (string.IsNullOrEmpty(model.Id))
                {
                    return new ToResultJson(0, "009901");
                }
                // PassDate only has to be non-empty here; parsing it as a date is left to
                // MemberDelay.
                if (string.IsNullOrEmpty(model.PassDate))
                {
                    return new ToResultJson(0, "009901", "延期日期不可为空");
                }
                if (!string.IsNullOrWhiteSpace(model.Id))
                {
                    MemCard m = new MemCardService(_WorkContext).GetByID(model.Id);
                    if (m != null && m.State == (int)SaveCardModeEnum._未激活)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                return new MemCardService(_WorkContext).MemberDelay(model);
            }
            catch (Exception ex)
            {
                // Unlike the actions that return 009901, this one rethrows as CustomValidException
                // with code 009901. The attached inner exception is ex.InnerException, which is
                // null when the caught exception has none.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #region 会员详情
        /// <summary>
        /// Loads a member's details by Id and reports success with whatever GetMemberCardInfo
        /// returns, including a null result.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemDataByID([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            if (!dic.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }


            MemberCardDto dto = new MemCardService(_WorkContext).GetMemberCardInfo(id);

            return new ToResultJson(1, "000000", "操作成功", dto);
        }
        #endregion


        #region 会员等级变更
        /// <summary>
        /// 会员等级变更
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson UpdateMemberLevel([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            DTO.MemberLevelUpdateInputDto model = null;
            string data = Request.Properties["ApiActionParameters"].ToString();
            try
            {
                model = JsonConvert.DeserializeObject<DTO.MemberLevelUpdateInputDto>(data);
                // MemID and LevelID are both required, and either one missing returns the same
                // 009901 code.
                if (string.IsNullOrEmpty(model.MemID))
                {
                    return new ToResultJson(0, "009901");
                }
                if (string.IsNullOrEmpty(model.LevelID))
                {
                    return new ToResultJson(0, "009901");
                }
                if (!string.IsNullOrWhiteSpace(model.MemID))
                {
                    // The activation check uses MemCardService, but the level change itself goes
                    // through MemberLevelService.
                    MemCard m = new MemCardService(_WorkContext).GetByID(model.MemID);
                    if (m != null && m.State == (int)SaveCardModeEnum._未激活)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                return new MemberLevelService(_WorkContext).UpdateMemberLevel(model);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion
        #endregion

        #region 会员充值通用接口

        /// <summary>
        /// 会员充值列表查询
        /// </summary>
        /// <param name="param_style">Page：页数
        /// Rows：数据条数
        /// OrderID：接口充值订单号
        /// OutOrderId：外部交易订单号
        /// CardID：会员卡号
        /// MemberID：会员ID
        /// TopupWay：充值方式（不传则代表查询所有充值方式订单）
        ///            3：支付宝充值接口充值方式订单
        ///            4：翼支付充值接口充值订单
        ///            5：易宝支付充值接口充值方式订单
        ///            6：泛微充值接口充值方式订单（发卡渠道）
        ///            7：传统模式POS机端会员充值
        ///            8：服务端模式POS机端会员充值
        ///            9：广发银行CBS接口充值
        ///            10：微信支付（公众号，小程序，扫码）
        ///            0：门店POS小票模式</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemCardOrderByPaged([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {

                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>
                                  (Request.Properties["ApiActionParameters"].ToString());

                // The filter is built from the same dictionary, so keys such as CardID, OrderID or
                // TopupWay come from the request's top-level parameters.
                MemCardOrderFilterDto filter = dic.ConvertToEntity<MemCardOrderFilterDto>();

                string page = string.Empty;
                string rows = string.Empty;

                int i_page = 0;
                int i_rows = 0;
                int total = 0;

                // Missing or empty Page defaults to 1 and Rows to 20 before parsing.
                if (!dic.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }

                // A non-numeric page returns 990001 and a non-numeric row count returns 990002.
                if (!int.TryParse(page, out i_page))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out i_rows))
                {
                    return new ToResultJson(0, "990002");
                }
                // The total matching count comes back through the out parameter, and rows are
                // sorted on CreateTime.
                List<MemCardOrderDto> temp = new MemCardService(_WorkContext).GetMemCardOrderByPaged(i_page, i_rows, out total, filter, "CreateTime", false);

                // The anonymous object serializes as properties named total and temp, holding the
                // count and the current page of orders.
                return new ToResultJson(1, "000000")
                {
                    data = new { total, temp }
                };
            }
            catch
            {
                // Any exception while parsing, filtering or querying becomes 009901.
                return new ToResultJson(0, "009901");
            }

        }

        /// <summary>
        /// 会员充值详情
        /// </summary>
        /// <param name="param_style">OrderID：门店交易订单号（充值列表接口传回）</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemCardOrderByDetail([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>
                (Request.Properties["ApiActionParameters"].ToString());


            string orderId = string.Empty;

            // A missing OrderID key and an empty value both return 990101.
            if (!dic.TryGetValue("OrderID", out orderId))
            {
                return new ToResultJson(0, "990101");
            }
            if (string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "990101");
            }

            // The detail object is returned with success code 000000 as returned by the service,
            // without checking it for null.
            MemCardOrderDetailDto data = new MemCardService(_WorkContext).GetMemCardOrderByDetail(orderId);

            return new ToResultJson(1, "000000", "操作成功", data);
        }
        #endregion
        #endregion
    }
}

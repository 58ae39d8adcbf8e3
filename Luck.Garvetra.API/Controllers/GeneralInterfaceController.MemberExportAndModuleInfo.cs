/*
 * A partial Web API controller whose POST actions revoke or reprint membership card orders, check
 * member fields for duplicates, queue a filtered member-list export, and return per-member detail
 * panels and paged history lists. Every action first reads a ChainWorkContext from
 * Request.Properties["ApiWorkContext"] and returns code "009901" when it is null. The action then
 * parses the flat JSON string in Request.Properties["ApiActionParameters"] into a string
 * dictionary and hands the checked values to a service built with that context. The [FromBody]
 * parameter is never read. Results come back as ToResultJson: status 1 with "000000" on success,
 * or status 0 with an error code.
 */
using System.Collections.Generic;
using System.Web.Http;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy.Redis;
using System.Linq;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Common.Log4Net;
using System;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Core;
using Luck.Common.Utility;

namespace Luck.Garvetra.API.Controllers {
    public partial class GeneralInterfaceController : ApiController {

        /// <summary>
        /// Requires a non-empty OrderID and returns "990101" otherwise. PaymentCode is copied
        /// whether or not it is present. Remark and RevokePwd are set only when non-empty, so the
        /// dto keeps its own defaults for them otherwise.
        /// </summary>
        [HttpPost]
        public ToResultJson RevokeMemCardOrder([FromBody] string param_style) {
            // The _WorkContext member is reassigned at the start of each call and then passed to
            // every service the action builds. The null check covers a property that is present
            // but holds null.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) {
                return new ToResultJson(0, "009901");
            } else {
                RevokeMemCardOrderDto dto = new RevokeMemCardOrderDto();
                // Parameters are a flat map of string keys to string values, so each value is
                // looked up by its exact key below.
                Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string order_id = string.Empty;
                // A missing key and an empty value both give "990101". For example, {"OrderID":""}
                // passes the TryGetValue check but fails the IsNullOrEmpty check.
                if (!param.TryGetValue("OrderID", out order_id)) {
                    return new ToResultJson(0, "990101");
                }
                if (string.IsNullOrEmpty(order_id)) {
                    return new ToResultJson(0, "990101");
                }
                dto.OrderID = order_id;

                string paycode = string.Empty;
                // When the key is missing, TryGetValue sets paycode to null, replacing
                // string.Empty, so PaymentCode can be null here.
                param.TryGetValue("PaymentCode", out paycode);
                dto.PaymentCode = paycode;

                string remark = string.Empty;
                param.TryGetValue("Remark", out remark);
                if (!string.IsNullOrEmpty(remark)) {
                    dto.Remark = remark;
                }

                string revokePwd = string.Empty;
                param.TryGetValue("RevokePwd", out revokePwd);
                if (!string.IsNullOrEmpty(revokePwd)) {
                    dto.RevokePwd = revokePwd;
                }

                // The service's result is returned unchanged. This action adds no success or error
                // wrapping of its own.
                return new MemCardService(_WorkContext).RevokeMemCardOrder(dto);
            }
        }

        /// <summary>
        /// Applies the same OrderID validation as the revoke action, then asks the service to
        /// reprint that order with its boolean flag set to true.
        /// </summary>
        [HttpPost]
        public ToResultJson MemCardOrderRePrint([FromBody] string param_style) {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) {
                return new ToResultJson(0, "009901");
            } else {
                Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string order_id = string.Empty;
                if (!param.TryGetValue("OrderID", out order_id)) {
                    return new ToResultJson(0, "990101");
                }
                if (string.IsNullOrEmpty(order_id)) {
                    return new ToResultJson(0, "990101");
                }

                return new MemCardService(_WorkContext).MemCardOrderRePrint(order_id, true);
            }
        }

        /// <summary>
        /// Takes no body parameter. All six lookup keys are optional, and any key that is absent
        /// leaves its variable null, which is passed on as null.
        /// </summary>
        [HttpPost]
        public ToResultJson MemberInfoIsExist() {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) {
                return new ToResultJson(0, "009901");
            } else {

                Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // This starting success value is always replaced by one of the two service calls
                // below.
                var res = new ToResultJson(1, "000000");
                string Mem_ID = string.Empty;
                string CardID = string.Empty;
                string MobileNumber = string.Empty;
                string PlateNumber = string.Empty;
                string IdentityCode = string.Empty;
                string OutCardID = string.Empty;
                param.TryGetValue("MemReg_ID", out Mem_ID);
                param.TryGetValue("MemReg_CardID", out CardID);
                param.TryGetValue("MemReg_Mobile", out MobileNumber);
                param.TryGetValue("MemReg_PlateNumber", out PlateNumber);
                param.TryGetValue("MemReg_IdentityCode", out IdentityCode);
                param.TryGetValue("MemReg_OutCardID", out OutCardID);

                var ser = new MemCardService(_WorkContext);
                // A missing or empty MemReg_ID is sent as "" rather than null. For example,
                // {"MemReg_Mobile":"x"} leaves Mem_ID null, so the first branch passes "" as the
                // id.
                if (string.IsNullOrEmpty(Mem_ID))
                {
                    res = ser.MemberInfoIsExist(CardID, MobileNumber, PlateNumber, IdentityCode, OutCardID,"",true);
                }
                else
                {
                    res = ser.MemberInfoIsExist(CardID, MobileNumber, PlateNumber, IdentityCode, OutCardID, Mem_ID, true);
                }
                // Only failures are touched. Codes 210001–210004 and 210006 get a fixed zh_CN
                // message through I18n.T, one per checked field (card number, mobile, plate,
                // identity number, face card number). Any other failure code keeps the message the
                // service set.
                if (res.status != 1) {
                    switch (res.code) {
                        case "210001":
                            res.msg = Luck.Garvetra.Core.I18n.T("此卡号已经在系统中存在，请重新输入卡号，然后重试！", "zh_CN");
                            break;
                        case "210002":
                            res.msg = Luck.Garvetra.Core.I18n.T("此手机号码已经在系统中存在，请重新输入手机号，然后重试！", "zh_CN");
                            break;
                        case "210003":
                            res.msg = Luck.Garvetra.Core.I18n.T("此车牌号已经在系统中存在，请重新输入车牌号，然后重试！", "zh_CN");
                            break;
                        case "210004":
                            res.msg = Luck.Garvetra.Core.I18n.T("此身份证号已经在系统中存在，请重新输入身份证号，然后重试！", "zh_CN");
                            break;
                        case "210006":
                            res.msg = Luck.Garvetra.Core.I18n.T("此卡面号已经在系统中存在，请重新输入卡面号，然后重试！", "zh_CN");
                            break;
                    }
                }
                return res;
            }
        }


        /// <summary>
        /// Queues an export of the member list. It first refuses to start while a pending export
        /// task exists, then builds a search dto and optional custom-field filter fragments, and
        /// passes everything to the service.
        /// </summary>
        [HttpPost]
        public ToResultJson MemberListExport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // When HasTask reports a pending ExportPending task, with 100 as its second
                // argument, the call returns "009901" with an "a task is already in progress"
                // message and queues nothing.
                if (new Luck.Garvetra.Application.DoTaskLogService(_WorkContext).HasTask((int)DoTaskTypeEnum.ExportPending, 100))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                string param = Request.Properties["ApiActionParameters"].ToString();
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                settings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                // Nulls are ignored during deserialization. The Where step then drops every entry
                // whose value is empty once spaces are removed. For example, {"key":"
                // ","type":"1"} keeps only "type".
                var param_Dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(param, settings);
                param_Dic = param_Dic.Where(p => !string.IsNullOrEmpty(p.Value.Replace(" ", ""))).ToDictionary(p => p.Key, p => p.Value);
                //普通搜索
                string key = string.Empty;
                string type = string.Empty;
                string sort = string.Empty;
                string order = string.Empty;//查询条件相关

                // Keys that were missing or dropped above leave these variables null.
                param_Dic.TryGetValue("key", out key);
                param_Dic.TryGetValue("type", out type);
                param_Dic.TryGetValue("sort", out sort);
                param_Dic.TryGetValue("order", out order);

                // The remaining dictionary is mapped onto SearchMemCardDto. A null result is
                // reported as "009901".
                var dto = Luck.Common.Extensions.DictionaryExtension.ConvertToEntity<SearchMemCardDto>(param_Dic);
                if (dto == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string serverpath = string.Concat("会员列表", DateTime.Now.ToString("yyyyMMddhhmmssff"), ".xlsx");
                var service = new MemCardService(_WorkContext);

                // Collects one filter per custom-field condition. Each filter pairs a field Id
                // with a comparison fragment that starts with an operator, and the list goes to
                // the service unchanged.
                List<MemberCustomFieldsFilter> param_Custom = new List<MemberCustomFieldsFilter>();

                // Custom-field filters are built only when the plain search key is blank and at
                // least one parameter survived the filtering above.
                if (string.IsNullOrWhiteSpace(key) && param_Dic != null && param_Dic.Any())
                {
                    var ser = new CustomFieldsService(_WorkContext);
                    var customField = ser.GetCustomFields(CustomTypeEnum.MEMBER_FIELDS, true, true);
                    if (customField.Count > 0)
                    {
                        #region 自定义参数
                        foreach (var item in customField)
                        {
                            string v = "";
                            // The request key for a custom field is FieldName + "_" + Id. For
                            // example, field "Hobby" with Id 12 is read from "Hobby_12". Numeric
                            // and date fields are handled only when this base key is also present
                            // and non-blank, even though their bounds come from other keys.
                            if (param_Dic.TryGetValue(item.FieldName + "_" + item.Id, out v))
                            {
                                // Values are URL-decoded here, after the blank filter. So "%20"
                                // survives the filter, decodes to " ", and the INPUT/SELECT branch
                                // then skips it.
                                v = System.Web.HttpUtility.UrlDecode(v);
                                switch ((CustomFieldTypeEnum)item.FieldType)
                                {
                                    //输入框-模糊
                                    case CustomFieldTypeEnum.INPUT:
                                    // Both input and select fields become a substring match. The
                                    // value is trimmed and single quotes are doubled, so " O'Neil
                                    // " becomes like '%O''Neil%'. The continue moves on to the
                                    // next custom field.
                                    case CustomFieldTypeEnum.SELECT:
                                        if (string.IsNullOrWhiteSpace(v))
                                        {
                                            continue;
                                        }
                                        param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format("like '%{0}%'", v.Trim().Replace("'", "''")) });
                                        break;
                                    // Reads the operator from the "_Opt" key. An unparsable
                                    // operator becomes 0, and an unparsable value becomes 0. For
                                    // example, "Age_5"="30" with an Opt of GREATER_THAN gives " >
                                    // 30 ".
                                    case CustomFieldTypeEnum.NUMBERIC:
                                        string v_Opt = "";
                                        param_Dic.TryGetValue(item.FieldName + "_" + item.Id + "_Opt", out v_Opt);
                                        int OptVal = 0; decimal v_val = 0;
                                        int.TryParse(v_Opt, out OptVal);
                                        decimal.TryParse(v, out v_val);
                                        switch ((Luck.Garvetra.Data.Enums.LogicOperators)OptVal)
                                        {
                                            case Luck.Garvetra.Data.Enums.LogicOperators.GREATER_THAN:
                                                param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" > {0} ", v_val) });
                                                break;
                                            case Luck.Garvetra.Data.Enums.LogicOperators.LESS_THAN:
                                                param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" < {0} ", v_val) });
                                                break;
                                            case Luck.Garvetra.Data.Enums.LogicOperators.EQUAL_TO:
                                                param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" = {0} ", v_val) });
                                                break;
                                            case Luck.Garvetra.Data.Enums.LogicOperators.GREATER_THAN_EQUAL_TO:
                                                param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" >= {0} ", v_val) });
                                                break;
                                            case Luck.Garvetra.Data.Enums.LogicOperators.LESS_THAN_EQUAL_TO:
                                                param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" <= {0} ", v_val) });
                                                break;
                                            // An operator number that matches none of the five
                                            // cases adds no filter for this field.
                                            default:
                                                break;
                                        }
                                        break;
                                    // A begin time is passed through as given, quoted, with single
                                    // quotes doubled. An end day D is parsed, moved to D plus one
                                    // day, and formatted yyyy-MM-dd. The exclusive "<" bound then
                                    // still includes every time on D. An end value that cannot be
                                    // parsed throws and is reported by the catch block below.
                                    case CustomFieldTypeEnum.DATEPICKER:
                                        string v_Begin = "";
                                        param_Dic.TryGetValue(item.FieldName + "_" + item.Id + "_BTime", out v_Begin);
                                        string v_End = "";
                                        param_Dic.TryGetValue(item.FieldName + "_" + item.Id + "_ETime", out v_End);
                                        if (!string.IsNullOrEmpty(v_Begin))
                                        {
                                            param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" >= '{0}' ", v_Begin.Replace("'", "''")) });
                                        }
                                        if (!string.IsNullOrEmpty(v_End))
                                        {
                                            param_Custom.Add(new MemberCustomFieldsFilter { Id = item.Id, Value = string.Format(" < '{0}' ", Convert.ToDateTime(v_End).AddDays(1).ToString("yyyy-MM-dd")) });
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        #endregion
                    }
                }
                #region 发送任务
                // Sort, order, key, type, the mapped dto and the custom filters all go to the
                // service, and its result is returned as the action's response.
                return service.GetExelMemberCardList_Plan(sort, order, key, type, dto, param_Custom);

                #endregion

            }
            catch (Exception exp)
            {
                // Any exception raised in the try block, including one from the service call, is
                // rethrown as CustomValidException with code "009901" and a "parameter format is
                // incorrect" message. The caught exception's InnerException is passed along.
                throw new CustomValidException("参数的数据格式不正确", exp.InnerException, "009901");


            }
        }


        /// <summary>
        /// Builds the member detail panel: the member record, two groups of field definitions, the
        /// member's preview tags, and the first page of a quick search on the member's card number.
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForMemberById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var memberId = string.Empty;
            // Only the presence of the MemberId key is checked. An empty value still reaches
            // GetMemberCardInfo.
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }
            var memSer = new MemCardService(_WorkContext);
            var memberInfo = memSer.GetMemberCardInfo(memberId);
            // Both a null record and a record with a blank Id count as "member not found".
            if (memberInfo == null || string.IsNullOrWhiteSpace(memberInfo.Id))
            {
                return new ToResultJson(0, "990101", "会员信息不存在");
            }

            #region 自定义参数
            var ser = new CustomFieldsService(_WorkContext);
            var customField= ser.GetCustomFields(CustomTypeEnum.MEMBER_FIELDS, false, false);

            // Fields that are neither custom nor used and have Type 1 are projected into
            // SysFieldCode. FieldValue becomes FieldCode. The property name fixedFileds is also
            // the JSON key clients receive.
            var fixedFileds=customField.Where(x => x.IsCustom == (int)CommonEnum.NO &&  x.IsUsed==(int)CommonEnum.NO&&x.Type==1).Select(p => new SysFieldCode
            {
                Id = p.Id,
                FieldCode = p.FieldValue,
                FieldName = p.FieldName
            }).ToList();

            // Custom fields that are in use. This Where is deferred, so it is enumerated only when
            // the response data is serialized.
            var customFields = customField.Where(x => x.IsCustom == (int)CommonEnum.YES && x.IsUsed == (int)CommonEnum.YES);

            // Tags are looked up by the loaded record's Id, not by the raw MemberId string.
            var memListTag = new MarketingMemTagService(_WorkContext).GetMemPreviewTag(memberInfo.Id);

            // Search type 0 with the member's CardID as the criteria, asking for page 1 with 10
            // rows. Only memList.data is returned, under MemberPackage, and the total row count is
            // discarded.
            var memSearch=new MemberQuickInputDto {
                Type=0,
                SearchCriteria=  memberInfo.CardID
            };
            var totalrows = 0;
            var memList=new MemCardService(_WorkContext).GetQuickMemberListPage(memSearch, 1,10,out totalrows);


            // The anonymous object's property names become the JSON keys of data.
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = Luck.Garvetra.Core.I18n.E("000000", "zh_CN"),
                data = new
                {
                    memberInfo,
                    fixedFileds,
                    customFields,
                    memListTag,
                    MemberPackage= memList.data
                }
            };
            #endregion
        }
        /// <summary>
        /// Returns the member's account record. The MemberId key must be present, and a null
        /// account or one with a blank Id gives "990101".
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForAccountById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            var memberId = string.Empty;
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }

            var accountService = new MemberAccountService(_WorkContext);
            var AccountInfo=accountService.GetByMemID(memberId);
            if (AccountInfo == null || string.IsNullOrWhiteSpace(AccountInfo.Id))
            {
                return new ToResultJson(0, "990101", "会员信息不存在");
            }
            // Money is replaced in place with CommonUtil.Precision(Money, 6) before the record is
            // returned.
            AccountInfo.Money = CommonUtil.Precision(AccountInfo.Money, 6);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = I18n.E("000000", "zh_CN"),
                data = AccountInfo                
            };
        }

        /// <summary>
        /// Paged order log for one member. A missing or empty Page defaults to "1" and Rows to
        /// "10". Values that cannot be parsed give "990001" for Page and "990002" for Rows. The
        /// numbers are not range-checked, so Page "0" reaches the service as 0.
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForOrderLogById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string pageIndex = string.Empty;
            string pageRows = string.Empty;
            int index = 0;
            int rows = 0;
            if (!param.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!param.TryGetValue("Rows", out pageRows) || string.IsNullOrEmpty(pageRows))
            {
                pageRows = "10";
            }
            if (!int.TryParse(pageIndex, out index))
            {
                // Page and Rows are checked before MemberId. So {"Page":"abc"} with no MemberId
                // reports "990001", not "990101".
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(pageRows, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            var memberId = string.Empty;
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }
            OrderLogService service =new OrderLogService(_WorkContext);
            int totalrows = 0;
            // The total count comes back through the out parameter and is returned next to the
            // page rows.
            var list = service.GetMemOrderLogPage(index, rows, memberId, out totalrows);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = Luck.Garvetra.Core.I18n.E("000000", "zh_CN"),
                data = new
                {
                    totalrows = totalrows,
                    rows = list
                }
            };
        }

        /// <summary>
        /// Paged top-up orders for one member. It uses the same Page/Rows defaults, the same parse
        /// errors and the same MemberId check as the order-log action.
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForTopUpById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string pageIndex = string.Empty;
            string pageRows = string.Empty;
            int index = 0;
            int rows = 0;
            if (!param.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!param.TryGetValue("Rows", out pageRows) || string.IsNullOrEmpty(pageRows))
            {
                pageRows = "10";
            }
            if (!int.TryParse(pageIndex, out index))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(pageRows, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            var memberId = string.Empty;
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }
            TopUpOrderService service = new TopUpOrderService(_WorkContext);
            int totalrows = 0;
            // The response shape { totalrows, rows } matches the other paged member panels.
            var list = service.GetMemTopUpOrderPage(index, rows, memberId, out totalrows);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = Luck.Garvetra.Core.I18n.E("000000", "zh_CN"),
                data = new
                {
                    totalrows = totalrows,
                    rows = list
                }
            };
        }

        /// <summary>
        /// Paged count-recharge orders for one member. Validation and response shape are identical
        /// to the order-log action.
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForRechargeCountById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string pageIndex = string.Empty;
            string pageRows = string.Empty;
            int index = 0;
            int rows = 0;
            if (!param.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!param.TryGetValue("Rows", out pageRows) || string.IsNullOrEmpty(pageRows))
            {
                pageRows = "10";
            }
            if (!int.TryParse(pageIndex, out index))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(pageRows, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            var memberId = string.Empty;
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }
            RechargeCountOrderService service = new RechargeCountOrderService(_WorkContext);
            int totalrows = 0;
            var list = service.GetMemRechargeCountOrderPage(index, rows, memberId, out totalrows);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = Luck.Garvetra.Core.I18n.E("000000", "zh_CN"),
                data = new
                {
                    totalrows = totalrows,
                    rows = list
                }
            };
        }

        /// <summary>
        /// Paged count cards for one member, with an extra Status filter.
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForMemCountById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string pageIndex = string.Empty;
            string pageRows = string.Empty;
            int index = 0;
            int rows = 0;
            if (!param.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!param.TryGetValue("Rows", out pageRows) || string.IsNullOrEmpty(pageRows))
            {
                pageRows = "10";
            }         
            string status = string.Empty;           
            int statusDto = 0;
            // A missing, empty or unparsable Status silently becomes 0 instead of producing an
            // error code. For example, "Status":"x" is queried as status 0. Status is resolved
            // before Page and Rows are validated.
            if (!param.TryGetValue("Status", out status) || string.IsNullOrEmpty(status))
            {
                status = "0";
            }
            if (!int.TryParse(status, out statusDto))
            {
                statusDto = 0;
            }      
            if (!int.TryParse(pageIndex, out index))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(pageRows, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            var memberId = string.Empty;
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }
            MemberCountCardService service = new MemberCountCardService(_WorkContext);
            int totalrows = 0;
            // statusDto is passed as the last argument, after the out total.
            var list = service.GetMemberCountCardPage(index, rows, memberId, out totalrows, statusDto);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = Luck.Garvetra.Core.I18n.E("000000", "zh_CN"),
                data = new
                {
                    totalrows = totalrows,
                    rows = list
                }
            };
        }

        /// <summary>
        /// Paged coupon send records for one member. It applies the same Page/Rows handling and the
        /// same Status-defaults-to-0 rule as the count-card action, but Status is read here only
        /// after Page and Rows pass validation.
        /// </summary>
        [HttpPost]
        public ToResultJson ModuleInfoForConponById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string pageIndex = string.Empty;
            string pageRows = string.Empty;
            int index = 0;
            int rows = 0;
            if (!param.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!param.TryGetValue("Rows", out pageRows) || string.IsNullOrEmpty(pageRows))
            {
                pageRows = "10";
            }
            if (!int.TryParse(pageIndex, out index))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(pageRows, out rows))
            {
                return new ToResultJson(0, "990002");
            }
            string status = string.Empty;
            int statusDto = 0;
            if (!param.TryGetValue("Status", out status) || string.IsNullOrEmpty(status))
            {
                status = "0";
            }
            if (!int.TryParse(status, out statusDto))
            {
                statusDto = 0;
            }

            var memberId = string.Empty;
            if (!param.TryGetValue("MemberId", out memberId))
            {
                return new ToResultJson(0, "990101", "会员id不能为空");
            }
            ConponSendLogService service = new ConponSendLogService(_WorkContext);
            int totalrows = 0;
            // The status filter is passed last, and the total count comes back through the out
            // parameter.
            var list = service.GetMemConponSendPage(index, rows, memberId, out totalrows, statusDto);
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                msg = Luck.Garvetra.Core.I18n.E("000000", "zh_CN"),
                data = new
                {
                    totalrows = totalrows,
                    rows = list
                }
            };
        }
    }
}

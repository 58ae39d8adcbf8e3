/*
 * Serves the POST actions for reservation orders, mall orders, marketing activities and coupons.
 * Each action reads the work context from the request property "ApiWorkContext" into the shared
 * _WorkContext field, and reads its inputs from the JSON text in "ApiActionParameters". It
 * validates those inputs, then builds a service with that context for the one call and wraps the
 * outcome in a ToResultJson. Success uses status 1, and most successes use errcode "000000". The
 * activity list and save actions turn any exception into errcode "009901"; the other actions let
 * exceptions propagate to the caller.
 */
using log4net;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.WeChat;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    //200000,会员应用服务类
    public partial class GeneralInterfaceController : ApiController
    {
        //200011 创建商品预约单
        [HttpPost]
        public ToResultJson CreatResOrder([FromBody] string param_style)
        {
            // The Properties indexer needs the key to be present; the null check below only covers
            // an entry that is present but null. The field is set on every call, so the services
            // built later in this method see this request's context.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            // Parses the parameter text as a flat JSON object of string values. For a key that is
            // absent, TryGetValue replaces the string.Empty starting value with null, so later
            // code can receive null.
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string CustomerName = string.Empty;
            Parameters.TryGetValue("CustomerName", out CustomerName);
            string Mobile = string.Empty;
            Parameters.TryGetValue("Mobile", out Mobile);
            string ProjectID = string.Empty;
            Parameters.TryGetValue("ProjectID", out ProjectID);
            string Remark = string.Empty;
            Parameters.TryGetValue("Remark", out Remark);
            string ResDate = string.Empty;
            Parameters.TryGetValue("ResDate", out ResDate);
            string ShopID = string.Empty;
            Parameters.TryGetValue("ShopID", out ShopID);
            string TecID = string.Empty;
            Parameters.TryGetValue("TecID", out TecID);
            string TimeSlot = string.Empty;
            Parameters.TryGetValue("TimeSlot", out TimeSlot);

            // Every call ends here with status 0, errcode 009901 and a message pointing the caller
            // to a newer version. No order is created along this path.
            return new ToResultJson() { status = 0, errcode = "009901", errmsg = "预约功能全面升级,如需使用请升级新版本继续使用" };
        }

        //200012 根据订单ID获取订单信息
        [HttpPost]
        public ToResultJson GetOrderInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            // The key is lowercase "id". If it is absent, Id is null and is passed to GetByID
            // unchanged.
            Parameters.TryGetValue("id", out Id);

            // A missing order is the only lookup that fails the request; the item, technician and
            // shop looked up below may be null and are still returned.
            ReservationOrder resorder = new ReservationOrderService(_WorkContext).GetByID(Id);
            if (resorder == null)
            {
                return new ToResultJson() { status = 0, errcode = "250002" };
            }

            ReservationItem item = new ReservationItemService(_WorkContext).GetByID(resorder.ProjectID);
            // Rewrites MemID on the loaded order before it is returned. The order's MemID is used
            // as a card ID; the response gets the card's Id, or "0000" when no card is found or
            // the card's CardID is "0000". Example: if MemID "m1" finds a card whose CardID is
            // "0000", the response shows MemID "0000".
            var memcard = new MemCardService(_WorkContext).GetByID(resorder.MemID);
            if (memcard == null || memcard.CardID == "0000")
            {
                resorder.MemID = "0000";
            }
            else
            {
                resorder.MemID = memcard.Id;
            }
            // These lookups use the order's TecID and ShopID as they were loaded; only MemID was
            // changed above.
            ReservationTechnician tech = new ReservationTechnicianService(_WorkContext).GetByID(resorder.TecID);
            ShopInfo shop = new ShopInfoService(_WorkContext).GetByID(resorder.ShopID);

            // The data is an anonymous object with four members: order, item, tech and shop. Any
            // of the last three can be null.
            return new ToResultJson() { status = 1, errcode = "000000", errmsg = "操作成功", data = new { order = resorder, item = item, tech = tech, shop = shop } };
        }

        //200013 根据订单ID修改订单状态
        [HttpPost]
        public ToResultJson CancelOrder([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            Parameters.TryGetValue("id", out Id);

            // Only Id and a fixed Status of 5 are sent. The current state of the order is not
            // checked here, and the service's ToResultJson is returned as it is.
            ReservationOrderStatus rosDTO = new ReservationOrderStatus();
            rosDTO.Id = Id;
            rosDTO.Status = 5;

            return new ReservationOrderService(_WorkContext).UpdateStatus(rosDTO);

        }

        /// <summary>
        /// 校验权限后获取任务列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OrderVoice([FromBody] string param_style)
        {
            // The work context is loaded first because the permission check below reads its
            // RolePermissions.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            // Without the listed permission the call fails with the same errcode as a missing
            // context, and only the message tells the two apart.
            if (!_WorkContext.RolePermissions.Contains("h5.cashier.order.mall"))
            {
                return new ToResultJson() { status = 0, errcode = "009901", errmsg = "暂无权限" };
            }

            // Success here sets no errcode or errmsg, unlike the other actions, so only status and
            // data are filled.
            return new ToResultJson() { status = 1, data = new DoTaskLogService(_WorkContext).GetTaskList() };
        }

        [HttpPost]

        public ToResultJson OrderTickeyTempalte([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderID = string.Empty;
            // An absent key leaves OrderID null, which the IsNullOrEmpty check also rejects.
            Parameters.TryGetValue("OrderID", out OrderID);
            if (string.IsNullOrEmpty(OrderID))
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }


            // The ticket comes from BusinessService for the given order ID, with the flag argument
            // fixed to true. It is returned as data without further checks.
            var tick = new BusinessService(_WorkContext).CloudTicketById(OrderID, true);
            return new ToResultJson() { status = 1, data = tick };
        }

        [HttpPost]
        public ToResultJson CloseMallOrder([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderID = string.Empty;
            Parameters.TryGetValue("OrderID", out OrderID);
            // A missing or empty OrderID returns the same errcode as a missing context, before any
            // service is built.
            if (string.IsNullOrEmpty(OrderID))
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }

            // The mall order service produces the whole response, success or failure.
            return new WxMallOrderService(_WorkContext).CloseMallOrder(OrderID);
        }

        #region 2021.05.13-新增营销活动模块-API
        /// <summary>
        /// 绑卡页活动接口-查询
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindActivityListSelect([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }

            try
            {
                // The raw text is kept because the ActType 2 branch parses it a second time as a
                // dictionary.
                var strParameters = Request.Properties["ApiActionParameters"].ToString();
                // Deserializes straight into the filter DTO by property name, unlike the list
                // actions below, which use ConvertToEntity on a dictionary.
                ActivityFilterDto filterDto = Newtonsoft.Json.JsonConvert.DeserializeObject<ActivityFilterDto>(strParameters);
                if (filterDto == null)
                {
                    return new ToResultJson { status = 0, errcode = "009901" };
                }
                // ActType 5 requires an OilID other than the literal "0". An absent OilID is null,
                // which is not "0", so it passes this check.
                if (filterDto.ActType == 5 && filterDto.OilID == "0")
                {
                    return new ToResultJson { status = 0, errcode = "990040" };
                }
                // For ActType 2 the incoming AccountType is always overwritten. A missing or blank
                // APIVersionNumber gives 0, and any non-blank value gives -1. Example:
                // {"ActType":2,"APIVersionNumber":"3"} leads to AccountType -1.
                if (filterDto.ActType == 2)
                {
                    // Parsing into Dictionary<string,string> can throw on nested JSON values; the
                    // catch below turns that into 009901.
                    Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(strParameters);
                    string APIVersionNumber = "";
                    Parameters.TryGetValue("APIVersionNumber", out APIVersionNumber);
                    //传了值表示app端点击了会员升级
                    if (string.IsNullOrWhiteSpace(APIVersionNumber))
                    {
                        filterDto.AccountType = 0;
                    }
                    else
                    {
                        filterDto.AccountType = -1;
                    }
                }
                List<ActivityOutputDto> data = new ActivityService(_WorkContext).BindActivityListSelect(filterDto);
                return new ToResultJson { status = 1, errcode = "000000", errmsg = "操作成功", data = data };
            }
            catch
            {
                return new ToResultJson { status = 0, errcode = "009901" };
            }
        }

        /// <summary>
        /// 获取活动列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetActivityListSelect([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            try
            {
                Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // Fills the filter from the same string dictionary that the paging keys are read
                // from below.
                ActivityFilterDto filterDto = DictionaryExtension.ConvertToEntity<ActivityFilterDto>(Parameters);
                if (filterDto == null)
                {
                    return new ToResultJson { status = 0, errcode = "009901" };
                }
                #region 参数验证
                string Page = string.Empty;
                string Rows = string.Empty;
                var PageIndex = 0;
                var PageSize = 0;
                // A missing or empty "Page" defaults to 1 and "Rows" to 20. Text that is not an
                // integer fails with 990001 or 990002. No range check follows, so values such as
                // "0" or "-5" reach the service as they are.
                if (!Parameters.TryGetValue("Page", out Page) || string.IsNullOrEmpty(Page))
                {
                    Page = "1";
                }
                if (!Parameters.TryGetValue("Rows", out Rows) || string.IsNullOrEmpty(Rows))
                {
                    Rows = "20";
                }
                if (!int.TryParse(Page, out PageIndex))
                {
                    return new ToResultJson { status = 0, errcode = "990001" };
                }
                if (!int.TryParse(Rows, out PageSize))
                {
                    return new ToResultJson { status = 0, errcode = "990002" };
                }

                // This action accepts ActType 1 to 4 only, while GetActivityListPage and
                // GetActivityListByPage also accept 5.
                if (!new int[] { 1, 2, 3, 4 }.Contains(filterDto.ActType))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "活动类型数值无效" };
                }
                // IsEnable must be exactly 0 or 1, so a filter without it only passes if the
                // conversion left it at 0.
                if (filterDto.IsEnable != 0 && filterDto.IsEnable != 1)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "是否开启活动数值无效" };
                }
                #endregion
                var total = 0;
                // The service fills total through the out parameter; the response nests it next to
                // the page of rows as data.total and data.data.
                List<ActivityOutputDto> data = new ActivityService(_WorkContext).GetActivityListSelect(PageIndex, PageSize, out total, filterDto);
                return new ToResultJson { status = 1, errcode = "000000", errmsg = "操作成功", data = new { total = total, data = data } };
            }
            catch
            {
                return new ToResultJson { status = 0, errcode = "009901" };
            }

        }

        /// <summary>
        /// 获取活动列表(全量+分页)
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetActivityListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            try
            {
                Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                ActivityFilterDto filterDto = DictionaryExtension.ConvertToEntity<ActivityFilterDto>(Parameters);
                if (filterDto == null)
                {
                    return new ToResultJson { status = 0, errcode = "009901" };
                }

                #region 参数验证
                string Page = string.Empty;
                string Rows = string.Empty;
                var PageIndex = 0;
                var PageSize = 0;
                // The paging rules match GetActivityListSelect: "Page" defaults to 1 and "Rows" to
                // 20, and non-integer text fails with 990001 or 990002.
                if (!Parameters.TryGetValue("Page", out Page) || string.IsNullOrEmpty(Page))
                {
                    Page = "1";
                }
                if (!Parameters.TryGetValue("Rows", out Rows) || string.IsNullOrEmpty(Rows))
                {
                    Rows = "20";
                }
                if (!int.TryParse(Page, out PageIndex))
                {
                    return new ToResultJson { status = 0, errcode = "990001" };
                }
                if (!int.TryParse(Rows, out PageSize))
                {
                    return new ToResultJson { status = 0, errcode = "990002" };
                }

                // ActType 5 is allowed here, unlike GetActivityListSelect.
                if (!new int[] { 1, 2, 3, 4, 5 }.Contains(filterDto.ActType))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "活动类型数值无效" };
                }
                if (filterDto.IsEnable != 0 && filterDto.IsEnable != 1)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "是否开启活动数值无效" };
                }
                #endregion
                var total = 0;
                // GetAllActivityListPage is used instead of GetActivityListSelect; the response
                // shape is the same.
                List<ActivityOutputDto> data = new ActivityService(_WorkContext).GetAllActivityListPage(PageIndex, PageSize, out total, filterDto);
                return new ToResultJson { status = 1, errcode = "000000", errmsg = "操作成功", data = new { total = total, data = data } };
            }
            catch
            {
                return new ToResultJson { status = 0, errcode = "009901" };
            }

        }

        /// <summary>
        /// 分页获取活动列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetActivityListByPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            try
            {
                Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // Uses ActivityListFilterDto, of which only ActType and ActName are passed on
                // below.
                ActivityListFilterDto filterDto = DictionaryExtension.ConvertToEntity<ActivityListFilterDto>(Parameters);
                if (filterDto == null)
                {
                    return new ToResultJson { status = 0, errcode = "009901" };
                }
                #region 参数验证
                string Page = string.Empty;
                string Rows = string.Empty;
                int PageIndex = 0;
                int PageSize = 0;
                // The keys here are lowercase "page" and "rows". The dictionary compares keys
                // case-sensitively, so a request that sends "Page":"3" is served page 1.
                if (!Parameters.TryGetValue("page", out Page) || string.IsNullOrEmpty(Page))
                {
                    Page = "1";
                }
                if (!Parameters.TryGetValue("rows", out Rows) || string.IsNullOrEmpty(Rows))
                {
                    Rows = "20";
                }
                if (!int.TryParse(Page, out PageIndex))
                {
                    return new ToResultJson { status = 0, errcode = "990001" };
                }
                if (!int.TryParse(Rows, out PageSize))
                {
                    return new ToResultJson { status = 0, errcode = "990002" };
                }

                // Only ActType is validated; IsEnable is not checked by this action.
                if (!new int[] { 1, 2, 3, 4, 5 }.Contains(filterDto.ActType))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "活动类型数值无效" };
                }
                #endregion
                int total = 0;
                // Returns Activity entities from GetByPaged, not the ActivityOutputDto used by the
                // other list actions.
                List<Activity> data = new ActivityService(_WorkContext).GetByPaged(PageIndex, PageSize, filterDto.ActType, filterDto.ActName, out total);
                return new ToResultJson { status = 1, errcode = "000000", errmsg = "操作成功", data = new { total = total, data = data } };
            }
            catch
            {
                return new ToResultJson { status = 0, errcode = "009901" };
            }

        }

        /// <summary>
        /// 保存活动
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveActivityData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            try
            {
                var strParameters = Request.Properties["ApiActionParameters"].ToString();
                // The input is read directly from the parameter JSON; the coupon list arrives as
                // GiveConponJson and is converted to text further down.
                ActivityApiInputDto inputDto = Newtonsoft.Json.JsonConvert.DeserializeObject<ActivityApiInputDto>(strParameters);
                if (inputDto == null)
                {
                    return new ToResultJson { status = 0, errcode = "009901" };
                }

                #region 参数验证
                //活动类型1.会员升级2.余额充值
                if (!new int[] { 1, 2 }.Contains(inputDto.ActType))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "活动类型值无效" };
                }
                if (string.IsNullOrEmpty(inputDto.ActName))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "活动名称不能为空" };
                }
                // Zero is rejected as well as negative amounts, so LimitUsedAmount must be
                // strictly positive.
                if (inputDto.LimitUsedAmount <= 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "限制金额不能小于0" };
                }
                // At least one reward flag must be non-zero. The per-flag checks below compare
                // with 1, so a flag of 2 passes this check but skips its own value check.
                if (inputDto.IsGiveConpon == 0 && inputDto.IsGiveMoney == 0 && inputDto.IsGivePoint == 0 && inputDto.IsReduceAmount == 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "必须设置奖励规则" };
                }

                // With the coupon flag set, a null or empty coupon list is rejected;
                // SaveActivityManagement does not apply this rule.
                if (inputDto.IsGiveConpon == 1)
                {
                    if (inputDto.GiveConponJson == null || inputDto.GiveConponJson.Count == 0)
                    {
                        return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下赠送优惠券不能为空" };
                    }
                }
                // The reward values only have to be non-negative, so a flag of 1 with a value of 0
                // is accepted.
                if (inputDto.IsGiveMoney == 1 && inputDto.GiveMoney < 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下赠送余额值无效" };
                }
                if (inputDto.IsGivePoint == 1 && inputDto.GivePoint < 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下赠送积分值无效" };
                }
                if (inputDto.IsReduceAmount == 1 && inputDto.ReduceAmount < 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下满减金额值无效" };
                }

                if (!new int[] { 1, 2, 3, 4 }.Contains(inputDto.ValidType))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "有效期类型值无效，请检查" };
                }
                else
                {
                    switch (inputDto.ValidType)
                    {
                        //1固定日期2限制天数3实时有效4永久有效
                        case 1:
                            // Type 1 needs both bounds non-negative and start no later than end;
                            // equal bounds pass. Example: start 100 with end 50 is rejected.
                            if (inputDto.ValidStartTime < 0 || inputDto.ValidEndTime < 0 || inputDto.ValidStartTime > inputDto.ValidEndTime)
                            {
                                return new ToResultJson { status = 0, errcode = "009904", errmsg = "有效期时间范围设置错误" };
                            }
                            break;
                        case 2:
                        case 3:
                            // Types 2 and 3 need non-blank ValidDays. A null ValidDays throws on
                            // Trim, and the catch returns 009901. Type 4 has no extra check.
                            if (string.IsNullOrEmpty(inputDto.ValidDays.Trim()))
                            {
                                return new ToResultJson { status = 0, errcode = "009904", errmsg = "有效期设置错误" };
                            }
                            break;
                    }
                }
                if (inputDto.IsEnable != 0 && inputDto.IsEnable != 1)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "是否启用活动值无效，请检查" };
                }
                #endregion

                //转化参数
                ActivityInputDto dto = new ActivityInputDto();
                // InjectFrom copies the properties that match by name from the API input into the
                // service DTO; the coupon list is handled by hand below.
                dto.InjectFrom(inputDto);
                if (inputDto.GiveConponJson != null && inputDto.GiveConponJson.Count > 0)
                {
                    // The coupon list is stored as serialized JSON text in GiveConpon. A null or
                    // empty list is stored as an empty string.
                    dto.GiveConpon = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto.GiveConponJson);
                }
                else
                {
                    dto.GiveConpon = string.Empty;
                }

                // The level and shop limit fields are always set to these fixed values, whatever
                // the input carried.
                dto.LimitLevelWay = 1;
                dto.LimitLevel = string.Empty;
                dto.LimitShopWay = 1;
                dto.LimitShop = string.Empty;

                // An empty or missing Id creates a new activity; any other Id updates that
                // activity. Both paths return the service's result as it is.
                if (string.IsNullOrEmpty(inputDto.Id))
                {
                    return new ActivityService(_WorkContext).Create(dto);
                }
                else
                {
                    return new ActivityService(_WorkContext).Update(dto);
                }
            }
            catch
            {
                return new ToResultJson { status = 0, errcode = "009901" };
            }
        }

        /// <summary>
        /// 保存活动-油品专用
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveActivityManagement([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            try
            {
                var strParameters = Request.Properties["ApiActionParameters"].ToString();
                // Uses the oil-specific input type, and, unlike SaveActivityData, applies no
                // ActType check.
                OilActivityInputDto inputDto = Newtonsoft.Json.JsonConvert.DeserializeObject<OilActivityInputDto>(strParameters);
                if (inputDto == null)
                {
                    return new ToResultJson { status = 0, errcode = "009901" };
                }

                #region 参数验证
                if (string.IsNullOrEmpty(inputDto.ActName))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "活动名称不能为空" };
                }
                if (inputDto.LimitUsedAmount <= 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "限制金额不能小于0" };
                }
                // The rules match SaveActivityData except that a coupon flag of 1 does not require
                // a coupon list here.
                if (inputDto.IsGiveConpon == 0 && inputDto.IsGiveMoney == 0 && inputDto.IsGivePoint == 0 && inputDto.IsReduceAmount == 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "必须设置奖励规则" };
                }

                if (inputDto.IsGiveMoney == 1 && inputDto.GiveMoney < 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下赠送余额值无效" };
                }
                if (inputDto.IsGivePoint == 1 && inputDto.GivePoint < 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下赠送积分值无效" };
                }
                if (inputDto.IsReduceAmount == 1 && inputDto.ReduceAmount < 0)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "当前规则下满减金额值无效" };
                }

                if (!new int[] { 1, 2, 3, 4 }.Contains(inputDto.ValidType))
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "有效期类型值无效，请检查" };
                }
                else
                {
                    switch (inputDto.ValidType)
                    {
                        //1固定日期2限制天数3实时有效4永久有效
                        case 1:
                            // The validity rules are the same as in SaveActivityData; a null
                            // ValidDays for types 2 and 3 also ends in the catch with 009901.
                            if (inputDto.ValidStartTime < 0 || inputDto.ValidEndTime < 0 || inputDto.ValidStartTime > inputDto.ValidEndTime)
                            {
                                return new ToResultJson { status = 0, errcode = "009904", errmsg = "有效期时间范围设置错误" };
                            }
                            break;
                        case 2:
                        case 3:
                            if (string.IsNullOrEmpty(inputDto.ValidDays.Trim()))
                            {
                                return new ToResultJson { status = 0, errcode = "009904", errmsg = "有效期设置错误" };
                            }
                            break;
                    }
                }
                if (inputDto.IsEnable != 0 && inputDto.IsEnable != 1)
                {
                    return new ToResultJson { status = 0, errcode = "009904", errmsg = "是否启用活动值无效，请检查" };
                }
                #endregion

                //转化参数
                ActivityInputDto dto = new ActivityInputDto();
                dto.InjectFrom(inputDto);
                // Coupon serialization is the same as in SaveActivityData, but the limit level and
                // shop fields are not forced afterwards, so they keep whatever InjectFrom copied.
                if (inputDto.GiveConponJson != null && inputDto.GiveConponJson.Count > 0)
                {
                    dto.GiveConpon = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto.GiveConponJson);
                }
                else
                {
                    dto.GiveConpon = string.Empty;
                }

                // Create or update is chosen by Id, as in SaveActivityData.
                if (string.IsNullOrEmpty(inputDto.Id))
                {
                    return new ActivityService(_WorkContext).Create(dto);
                }
                else
                {
                    return new ActivityService(_WorkContext).Update(dto);
                }
            }
            catch
            {
                return new ToResultJson { status = 0, errcode = "009901" };
            }
        }

        /// <summary>
        /// 删除活动
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteActivity([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            // This action has no try block, so a parameter text that fails to parse throws out of
            // the action.
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // The key is "Id" with a capital I; an absent or empty value returns 990003 before any
            // service is built.
            if (!Parameters.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson { status = 0, errcode = "990003" };
            }
            return new ActivityService(_WorkContext).Delete(id);
        }

        /// <summary>
        /// 根据活动id获取活动信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetActivityInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            if (!Parameters.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson { status = 0, errcode = "990003" };
            }
            // The activity is returned with status 1 even when GetByID finds nothing and data is
            // null.
            Activity data = new ActivityService(_WorkContext).GetByID(id);

            return new ToResultJson { status = 1, errcode = "000000", errmsg = "操作成功", data = data };
        }

        /// <summary>
        /// 修改活动启用状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson UpdateActivityState([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            if (!Parameters.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson { status = 0, errcode = "990003" };
            }
            string state = string.Empty;
            // State is not validated. Convert.ToInt32(null) returns 0, so a missing State sets
            // IsEnable to 0, while non-numeric text throws a FormatException that is not caught
            // here.
            Parameters.TryGetValue("State", out state);
            ActivityEnableDto input = new ActivityEnableDto() { Id = id, IsEnable = Convert.ToInt32(state) };
            return new ActivityService(_WorkContext).UpdateEnable(input);
        }

        /// <summary>
        /// 获取优惠券列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetConponListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, errcode = "009901" };
            }
            Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            //参数验证
            string Page = string.Empty;
            string Rows = string.Empty;
            var PageIndex = 0;
            var PageSize = 0;
            // The paging defaults and errcodes match the activity list actions, but this action
            // has no try block.
            if (!Parameters.TryGetValue("Page", out Page) || string.IsNullOrEmpty(Page))
            {
                Page = "1";
            }
            if (!Parameters.TryGetValue("Rows", out Rows) || string.IsNullOrEmpty(Rows))
            {
                Rows = "20";
            }

            if (!int.TryParse(Page, out PageIndex))
            {
                return new ToResultJson { status = 0, errcode = "990001" };
            }
            if (!int.TryParse(Rows, out PageSize))
            {
                return new ToResultJson { status = 0, errcode = "990002" };
            }

            var total = 0;
            // The last argument is always an empty string, so callers cannot pass a filter; total
            // comes back through the out parameter.
            List<ConponInputDto> data = new ConponService(_WorkContext).GetByPaged(PageIndex, PageSize, out total, "");

            return new ToResultJson { status = 1, errcode = "000000", errmsg = "操作成功", data = new { total = total, data = data } };
        }
        #endregion
    }

}

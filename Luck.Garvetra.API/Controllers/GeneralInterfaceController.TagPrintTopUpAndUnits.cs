/*
 * Exposes POST actions for SMS product lists, staff QR codes and commission types, commission-plan
 * distribution, company data initialization, tag-print templates, stored-value top-up orders and
 * custom goods units. Each action first reads the per-request work context from
 * Request.Properties["ApiWorkContext"] into the shared _WorkContext field and returns code 009901
 * when it is absent. Most actions then parse Request.Properties["ApiActionParameters"] as JSON,
 * usually into a string dictionary, and check the keys they need. They then pass the values to a
 * service built from that context. The [FromBody] param_style argument is never read; all input
 * comes from the request properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using ValidationCodeModel = Luck.Garvetra.Application.ValidationCodeModel;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.SMS;
using Newtonsoft.Json;
using System.Web.Http;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        [HttpPost]
        public ToResultJson GetSmsProductJson([FromBody]string param_style)
        {

            // _WorkContext is a controller field, so it is set here before any service is built
            // from it; the same pattern opens every action below.
            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The company is looked up by the context's company code, and its agent tag and
                // agent account decide which SMS products are offered.
                CompInfo compInfo = new CompService().GetCompInfoByCode(_WorkContext.CompCode);
                var isall = true;
                // Both agent fields must be non-blank. Only then can a specific lower-cased
                // substring in the agent account turn off the price filter below.
                if (!string.IsNullOrWhiteSpace(compInfo.AgentTag) && !string.IsNullOrWhiteSpace(compInfo.AgentAccount))
                {
                    if (compInfo.AgentAccount.ToLower().Contains("sunmi"))
                    {
                        isall = false;
                    }
                }

                var list = ConfigureManager.SmsProductConfig.List;
                if (isall)
                {
                    // Unless the agent check cleared isall, only products priced at 300 or more
                    // are kept. For example, configured prices "100", "300" and "500" leave the
                    // 300 and 500 items. A price that decimal.Parse rejects throws and lands in
                    // the catch below.
                    list = list.Where(it => decimal.Parse(it.Price) >= 300).ToList();
                }

                return new ToResultJson(1, "000000", "操作成功", list);
            }
            catch (Exception exp)
            {
                // Any failure while looking up the company or filtering products is reported as a
                // parameter-format error with code 009901.
                return new ToResultJson(0, "009901", "参数的数据格式不正确", exp.InnerException);
            }

        }

        #region 守闸监点考核
        [HttpPost]
        public ToResultJson StaffQrCode([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The raw action parameters are a JSON object of string values. Keys are matched
            // exactly, so "Id" and "id" are different keys.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string StaffId = string.Empty;

            // TryGetValue sets StaffId to null when the key is missing. The emptiness check below
            // covers both a missing key and an empty value.
            dic.TryGetValue("Id", out StaffId);

            if (string.IsNullOrEmpty(StaffId))
            {
                return new ToResultJson(0, "990038");
            }

            string url = "";
            // ServiceType "0" sends the QR code to the SubscriptionNumberAuthorize OAuth path, and
            // any other value uses Authorize. Both URLs carry the company ID, the
            // StaffCenter/Index target and the staff ID. An example is
            // {WeChatDomain}/ThirdOAuth2/Authorize?WeChatCompID=5&type=StaffCenter&action=Index&StaffId=42.
            if (_WorkContext.ServiceType == "0")
            {
                url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&type=StaffCenter&action=Index&StaffId=" + StaffId;
            }
            else
            {
                url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&type=StaffCenter&action=Index&StaffId=" + StaffId;
            }


            // The service builds the QR image from the finished URL and returns the response as it
            // is.
            return new StaffInfoService(_WorkContext).CreateStaffQrCode(url, StaffId);
        }

        [HttpPost]
        public ToResultJson GetStaffAutomaticCommissionType([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {

                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string userid = string.Empty;
                string type = string.Empty;
                // These three role keys are optional. Only their presence matters, not their
                // value.
                string IsReg = string.Empty;//是否为开卡员
                string IsPay = string.Empty;//是否为理疗师
                string IsCount = string.Empty;//是否为核销人员
                dic.TryGetValue("userid", out userid);
                dic.TryGetValue("type", out type);
                dic.TryGetValue("IsReg", out IsReg);
                dic.TryGetValue("IsPay", out IsPay);
                dic.TryGetValue("IsCount", out IsCount);

                if (string.IsNullOrEmpty(userid))
                {
                    return new ToResultJson(0, "990038", "操作员不能为空");
                }

                if (string.IsNullOrEmpty(type))
                {
                    return new ToResultJson(0, "990038", "自动提成类型不能为空");
                }

                var IsReglx = 0;
                var IsPaylx = 0;
                var IsCountlx = 0;

                // Any non-empty value turns a flag on. For example, IsReg="0" still gives IsReglx
                // = 1, and only a missing or empty IsReg gives 0.
                if (!string.IsNullOrEmpty(IsReg)) { IsReglx = 1; }
                if (!string.IsNullOrEmpty(IsPay)) { IsPaylx = 1; }
                if (!string.IsNullOrEmpty(IsCount)) { IsCountlx = 1; }
                var dt = new StaffInfoService(_WorkContext).GetStaffAutomaticCommissionType(userid, type,IsReglx,IsPaylx,IsCountlx);

                return new ToResultJson(1, "000000", "操作成功", dt);
            }
            catch
            {

                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        [HttpPost]
        public ToResultJson GoodsConsumeCalculateStaff([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderId = string.Empty;

            // A missing OrderID key and an empty value both return 990101. They are checked
            // separately because TryGetValue leaves orderId null when the key is absent.
            if (!dic.TryGetValue("OrderID", out orderId))
            {
                return new ToResultJson(0, "990101");
            }
            if (string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "990101");
            }

            // The service is called without reading a result. Success is reported once the call
            // returns, and an exception from it is not caught here.
            new OrderTaskQueueService(_WorkContext).GoodsConsumeCalculateStaff(orderId);
            return new ToResultJson(1, "000000", "操作成功");
        }

        [HttpPost]
        public ToResultJson BatchSyncCommissionPlan([FromBody]string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // Only one BatchSyncCommissionPlan task may run at a time. This check comes before
                // any parameter parsing, so a second request is refused even if its input is
                // invalid.
                if (new DoTaskLogService(_WorkContext).HasTaskDoing((int)TaskType.BatchSyncCommissionPlan))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string commissionPlanIds = string.Empty;
                // Plan IDs, shop IDs, sync type and priority are all required. Each is passed on
                // as the raw string the client sent, and any splitting happens in the service.
                if (!dic.TryGetValue("CommissionPlanIds", out commissionPlanIds) || string.IsNullOrEmpty(commissionPlanIds))
                {
                    return new ToResultJson(0, "990003", "请选择下发的套餐提成方案！");
                }
                string shopIds = string.Empty;
                if (!dic.TryGetValue("ShopIds", out shopIds) || string.IsNullOrEmpty(shopIds))
                {
                    return new ToResultJson(0, "990003", "请选择下发的门店！");
                }
                string syncType = string.Empty;
                if (!dic.TryGetValue("SyncType", out syncType) || string.IsNullOrEmpty(syncType))
                {
                    return new ToResultJson(0, "990003", "请选择发布规则！");
                }


                string Priority = string.Empty;
                if (!dic.TryGetValue("Priority", out Priority) || string.IsNullOrEmpty(Priority))
                {
                    return new ToResultJson(0, "990003", "请选择套餐重复时的优先级！");
                }
                // Priority must still be supplied when SyncType is "1", but it is then overridden
                // to "0" before the service sees it.
                if (syncType == "1")
                {
                    Priority = "0";
                }

                return new StaffCommissionPlanService(_WorkContext).BatchSyncCommissionPlan(commissionPlanIds, shopIds, syncType, Priority);
            }
            catch (Exception exp)
            {
                // The exception is logged on the server and only a general message goes back.
                LoggerHelper.Error("批量下发套餐提成方案错误！", exp);
                return new ToResultJson(0, "009901", "操作失败");

            }
        }

        [HttpPost]
        public ToResultJson FindInitializationInfo([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var compInfo = new CompService().GetCompInfoByCode(_WorkContext.CompCode);
            // A null company means the logged-in company code no longer resolves, so the caller is
            // told to log in again with code 009905.
            if (compInfo == null) { return new ToResultJson(0, "009905", "企业信息不存在，请重新登录"); }
            // The InitializationTimeSet setting holds three '|'-separated parts, mapped in order
            // to ComNumberType, StopTime and SubTime. For example, "a|b|c" yields a, b and c. With
            // fewer than three parts, the indexing throws, because this action has no try block.
            var initializationTimeSet = Configs.AppSettingsValue("InitializationTimeSet", "").Split('|');
            var res = new { ComNumberType = initializationTimeSet[0], StopTime = initializationTimeSet[1], SubTime = initializationTimeSet[2], Mobile = compInfo.LinkMobile, CompCode=compInfo.CompCode};
            return new ToResultJson(1, "000000", "", res);
        }

        [HttpPost]
        /// <summary>
        /// 是否存在初始化任务
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson IsInitializationData([FromBody]string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The service returns the full response, and its status is reused by
            // AddInitializationTask below to refuse a new task.
            return new InitializationService(_WorkContext).IsInitializationData();
        }

        [HttpPost]
        /// <summary>
        /// 提交初始化任务
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson AddInitializationTask([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string mobile = string.Empty;
            string vCode = string.Empty;
            string dataType = string.Empty;//初始化数据类型


            // The mobile number must be present and pass IsMobile. It is also the key for the
            // cached verification code, so it has to be valid before the cache lookup.
            if (!dic.TryGetValue("Mobile", out mobile) || string.IsNullOrEmpty(mobile))
            {
                return new ToResultJson(0, "990006");
            }

            if (!string.IsNullOrEmpty(mobile))
            {
                if (!mobile.IsMobile())
                {
                    return new ToResultJson(0, "990007");
                }
            }

            if (!dic.TryGetValue("VCode", out vCode) || string.IsNullOrEmpty(vCode))
            {
                return new ToResultJson(0, "990018");
            }

            // The cached code is stored under "validationcode:" plus the mobile number. No entry
            // and a mismatched code both give 990019.
            var vModel = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", mobile));

            if (vModel == null || vCode != vModel.Code)
            {
                return new ToResultJson(0, "990019");
            }

            if (vModel != null)
            {
                // The code expires when the current ToLongValue timestamp is more than 500 past
                // PreSendTime, in the units that ToLongValue produces.
                if (DateTimeExtension.ToLongValue(DateTime.Now) - vModel.PreSendTime > 500)
                {
                    return new ToResultJson(0, "990020", "验证码已过期，请重新获取");
                }

                if (vModel.State == 1)
                {
                    return new ToResultJson(0, "990020", "验证码已使用，请重新获取");
                }
                // The code is marked used and written back under the same key, so any later
                // request with the same code fails at the State check. This happens before
                // DataType and the running-task checks, so a request rejected by those checks
                // still uses up the code.
                vModel.State = 1;
                LuckCache.CacheInstance.Add<ValidationCodeModel>(string.Format("validationcode:{0}", mobile), vModel);
            }

            if (!dic.TryGetValue("DataType", out dataType) || string.IsNullOrEmpty(dataType))
            {
                return new ToResultJson(0, "009901", "缺少参数：初始化数据类型");
            }

            // If the initialization check reports status 0, its response is returned and no task
            // is queued.
            var r = new InitializationService(_WorkContext).IsInitializationData();
            if (r.status == 0) { return r; }


            // The initialization runs as a queued task log entry. DataType goes into MainCloumns,
            // and the entry starts with TaskState 1 under the Initialization task type.
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog() { MainCloumns = dataType, ChildCloumns = "", TaskType = (int)TaskType.Initialization, TaskState = 1, IsExportDetail = 0, TaskName = "初始化企业数据", ReportType = 0 });

        }
        #region 标签打印
        /// <summary>
        /// 分页获取标签打印商品列表
        /// </summary>
        /// <param name="param_style"></param>
        [HttpPost]
        public ToResultJson GetTagPrintGoodsByPaged([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The whole dictionary is mapped onto the search DTO. Page and Rows are then read
                // again separately for paging.
                var filter = DictionaryExtension.ConvertToEntity<TagPrintSearchGoodsDto>(dic);

                int total = 0;
                string page = string.Empty;
                string rows = string.Empty;
                int pageIndex = 0;
                int rowsCount = 0;

                // Missing or empty paging values default to page 1 with 20 rows. Values that are
                // present but not numeric are rejected with 990001 for Page and 990002 for Rows.
                if (!dic.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!dic.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }

                if (!int.TryParse(page, out pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(rows, out rowsCount))
                {
                    return new ToResultJson(0, "990002");
                }

                // total is filled through out by the service and returned alongside the page of
                // items.
                var list = new GoodsStockService(_WorkContext).GetTagPrintGoodsList(pageIndex, rowsCount, out total, filter);

                // The response wraps both values as { total, list }, so the client gets the full
                // match count next to the current page.
                return new ToResultJson(1, "000000", "操作成功", new { total, list });
            }
            catch
            {

                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 查询标签打印模板列表
        /// </summary>
        /// <param name="param_style"></param>
        [HttpPost]
        public ToResultJson GetTagPrint([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {

                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string ticketType = string.Empty;

            int type = 0;
            // A missing or empty TicketType defaults to "0". The TryParse result is ignored, so a
            // non-numeric value such as "x" also ends up as type 0.
            if (!dic.TryGetValue("TicketType", out ticketType) || string.IsNullOrEmpty(ticketType))
            {
                ticketType = "0";
            }
            int.TryParse(ticketType, out type);
            var result = new TagPrintService(_WorkContext).GetAllTemp(type);
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 根据模板Id获取模板
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTagTemplet([FromBody]string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;

            // Missing and empty Id are both rejected. The service result is returned with status 1
            // even if it is null.
            if (!dic.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "009901", "缺少必要参数");
            }

            var tagPrint = new TagPrintService(_WorkContext).GetTempByID(id);
            return new ToResultJson(1, "000000", "操作成功", tagPrint);

        }

        /// <summary>
        /// 操作人保存个人设置参数
        /// </summary>
        /// <param name="param_style"></param>
        [HttpPost]
        public ToResultJson SaveUserTagPrint([FromBody]string param_style)
        {
            // The try block wraps the context lookup as well, so any failure here is logged with
            // only its message and reported as a save failure.
            try
            {
                _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;


                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // Unlike most actions here, the parameters are deserialized straight into the
                // input DTO. JSON "null" gives a null dto, which is rejected below.
                var dto = JsonConvert.DeserializeObject<UserTagPrintInputDto>(Request.Properties["ApiActionParameters"].ToString());

                if (dto == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("参数不能为空！"));
                }

                return new TagPrintService(_WorkContext).SaveUserTagPrint(dto);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("标签打印模板个人设置保存错误！" + ex.Message);
                return new ToResultJson(0, "009901", "保存模板失败！");
            }
        }
        #endregion 标签打印end

        #region 储值订单


        /// <summary>
        /// OrderCheck runs before this action. TopUp is refused while any DoTaskLog task is
        /// pending, so top-ups are paused during data processing.
        /// </summary>
        [HttpPost]
        [OrderCheck]
        /// <summary>
        /// 储值卡充值
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson TopUp([FromBody]string param_style)
        {


            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var isHandle = new DoTaskLogService(_WorkContext).HasTask();

                if (isHandle) { return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费"); }
                var bill = JsonConvert.DeserializeObject<TopupBillDto>(Request.Properties["ApiActionParameters"].ToString());

                // The activation check runs only when the order names a member, and only a card
                // found in the NotActivated state blocks it. An unknown member ID is passed on to
                // the top-up service.
                if (!string.IsNullOrWhiteSpace(bill.Order.MemID))
                {
                    var memCard = new MemCardService(_WorkContext).GetByID(bill.Order.MemID);
                    if (memCard != null && memCard.State == (int)MemberState.NotActivated)
                    { return new ToResultJson(0, "009001", "会员未激活"); }
                }
                // The top-up result is passed to RefundOrder together with the bill's payments.
                // The top-up response is returned no matter what RefundOrder does, so it must run
                // after the top-up.
                var result = new TopUpOrderService(_WorkContext).TopUp(bill);
                new BusinessService(_WorkContext).RefundOrder(result, bill.Payments);
                return result;
            }
            catch (Exception exp)
            {
                // Failures become a CustomValidException carrying the original exception's inner
                // exception, so callers get an exception rather than a failure response.
                throw new CustomValidException("提交的数据格式不正确", exp.InnerException);
            }




        }

        [HttpPost]
        /// <summary>
        /// 获取所有储值单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson GetTopUpOrderByPaged([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var orderParams = Request.Properties["ApiActionParameters"].ToString();

            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(orderParams);
                var etime = "";

                if (dic.TryGetValue("ETime", out etime))
                {
                    // An ETime equal to the literal "NaNNaNNaNNaNNaNNaN" is replaced with the
                    // current time as a long value. Any other value is kept. The replacement
                    // happens before the filter is built, so the filter sees the new value.
                    dic["ETime"] = (dic["ETime"] == "NaNNaNNaNNaNNaNNaN") ? DateTime.Now.ToLongValue().ToString() : etime;
                }

                var filter = DictionaryExtension.ConvertToEntity<TopUpOrderFilterDto>(dic);


                int total = 0;
                string page = string.Empty;
                string rows = string.Empty;
                int pageIndex = 0;
                int rowsCount = 0;



                if (!dic.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!dic.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }

                if (!int.TryParse(page, out pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(rows, out rowsCount))
                {
                    return new ToResultJson(0, "990002");
                }

                // Paging follows the same defaults and validation as the tag-print list: page 1,
                // 20 rows, and 990001 or 990002 for non-numeric values.
                var list = new TopUpOrderService(_WorkContext).GetTopUpOrderByPaged(pageIndex, rowsCount, out total, filter);

                ToResultJson res = new ToResultJson(1, "000000");

                // data is set after construction, giving the same { total, list } shape as the
                // tag-print list but with an empty message.
                res.data = new { total, list };

                return res;
            }
            catch (Exception exp)
            {
                throw new CustomValidException("提交的数据格式不正确", exp.InnerException);
            }
        }

        [HttpPost]
        public ToResultJson GetTopUpOrderByDetail([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderId = string.Empty;

            if (!dic.TryGetValue("OrderID", out orderId))
            {
                return new ToResultJson(0, "990101");
            }
            if (string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "990101");
            }

            TopUpOrderDetailDto result = new TopUpOrderService(_WorkContext).GetTopUpOrderByDetail(orderId);
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        [HttpPost]
        public ToResultJson RevokeTopUpOrder([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var model = new RevokeTopUpOrderDto();
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderId = string.Empty;

            if (!dic.TryGetValue("OrderID", out orderId))
            {
                return new ToResultJson(0, "990101");
            }
            if (string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "990101");
            }

            model.OrderID = orderId;

            string paymentCode = string.Empty;
            // The PaymentCode key must be present, but its value may be empty, so "" is passed on
            // while a missing key returns 009901.
            if (!dic.TryGetValue("PaymentCode", out paymentCode))
            {
                return new ToResultJson(0, "009901");
            }

            model.PaymentCode = paymentCode;
            string remark = string.Empty;
            dic.TryGetValue("Remark", out remark);

            // Remark and RevokePwd are copied only when non-empty, so an empty value leaves the
            // DTO's default in place.
            if (!string.IsNullOrEmpty(remark))
            {
                model.Remark = remark;
            }

            string pwd = string.Empty;
            dic.TryGetValue("RevokePwd", out pwd);

            if (!string.IsNullOrEmpty(pwd))
            {
                model.RevokePwd = pwd;
            }
            return new TopUpOrderService(_WorkContext).RevokeTopUpOrder(model);
        }

        /// <summary>
        /// 储值订单重打印
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson TopUpOrderRePrint([FromBody]string param_style)
        {

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string token = string.Empty;

            if (!dic.TryGetValue("OrderID", out token))
            {
                return new ToResultJson(0, "990101");
            }
            if (string.IsNullOrEmpty(token))
            {
                return new ToResultJson(0, "990101");
            }

            // The order ID is passed in the variable named token, together with a fixed true flag.
            // The service builds the whole response.
            return new TopUpOrderService(_WorkContext).TopUpOrderRePrint(token, true);

        }
        #endregion

        #region 自定义单位
        /// <summary>
        /// 新增自定义单位
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson AddUnit([FromBody]string param_style)
        {
            string dic = Request.Properties["ApiActionParameters"].ToString();

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // When the company has no custom units yet, the full list of shared goods units is
            // copied in through AddLog before the new unit is added. A company's first AddUnit
            // call therefore starts from the shared unit set.
            if (new VIPGoodsUnitService(_WorkContext).GetListAll().Count==0)
            {
                List<Luck.Server.Domain.Entities.GoodsUnit> cvipunit = new Luck.Server.Application.GoodsUnitService().GetAll(false);
                new VIPGoodsUnitService(_WorkContext).AddLog(cvipunit);
            }
            // The raw parameter JSON is deserialized directly into a unit log entity without field
            // checks here. Any validation is left to the service.
            var vipunit = JsonConvert.DeserializeObject<VIPGoodsUnitLog>(dic);

            return new VIPGoodsUnitService(_WorkContext).AddUnit(vipunit);
        }
        /// <summary>
        /// 编辑自定义单位
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson EditUnit([FromBody]string param_style)
        {
            string dic = Request.Properties["ApiActionParameters"].ToString();

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var vipunit = JsonConvert.DeserializeObject<VIPGoodsUnitLog>(dic);

            return new VIPGoodsUnitService(_WorkContext).EditUnit(vipunit);
        }
        /// <summary>
        /// 多条件批量编辑自定义单位
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson EditUnitList([FromBody]string param_style)
        {
            string dic = Request.Properties["ApiActionParameters"].ToString();

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The batch edit uses its own DTO shape, which is separate from the single-unit entity
            // used by AddUnit, EditUnit and DeleteUnit.
            var vipunit = JsonConvert.DeserializeObject<VIPGoodsUnitLogDTO>(dic);

            return new VIPGoodsUnitService(_WorkContext).EditUnitList(vipunit);
        }
        /// <summary>
        /// 刪除自定义单位
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteUnit([FromBody]string param_style)
        {
            string dic = Request.Properties["ApiActionParameters"].ToString();

            _WorkContext = Request.Properties["ApiWorkContext"] as Luck.Server.Application.ChainWorkContext;

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Deletion takes the same entity shape as add and edit, and the service decides which
            // fields identify the unit.
            var vipunit = JsonConvert.DeserializeObject<VIPGoodsUnitLog>(dic);

            return new VIPGoodsUnitService(_WorkContext).DeleteUnit(vipunit);
        }
        #endregion
    }
}

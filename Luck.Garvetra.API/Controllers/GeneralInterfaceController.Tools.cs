/*
 * These actions back member tools (level shops, batch level changes, balance clearing, swing-card
 * rules and logs, withdrawals and transfers) and a set of anonymous maintenance tools. Each action
 * in the first region copies the work context stored under "ApiWorkContext" into the shared
 * _WorkContext field and returns 009901 when none is there. It then reads its inputs from the
 * "ApiActionParameters" request property and hands them to an application service, which usually
 * builds the response itself. Batch and export actions first ask DoTaskLogService whether a task
 * of the same kind is still running. The company-code tools (InitPwd, GetRevokePwd, ClearAll,
 * ClearMember) look up the company, check its type, database state and status, and build
 * _WorkContext from that record when it is unset.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Web.Http;
namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region  重构后wechat的  通用小工具接口
        /// <summary>
        /// 设置会员等级适用店铺
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SetOpenShops([FromBody]string param_style)
        {
            // The property is cast without a type check, so a missing entry yields null and is
            // caught by the test below, while an entry of another type throws
            // InvalidCastException.
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // Parameters are taken from the request property's string form and parsed as a
                // flat JSON object of string values. A nested object or a non-string value fails
                // here and falls into the catch below.
                Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string Id = string.Empty;
                string shops = string.Empty;

                 // The shops value is optional. When the key is absent, TryGetValue sets shops to
                 // null and that null is passed on unchanged.
                 dic_content.TryGetValue("shops", out shops);

                // A missing id and an empty id both give 990101, so a caller cannot tell the two
                // cases apart from the code.
                if (!dic_content.TryGetValue("id", out Id))
                {
                    return new ToResultJson(0, "990101");
                }
                if (string.IsNullOrEmpty(Id))
                {
                    return new ToResultJson(0, "990101");
                }
                return new MemberLevelService(this._WorkContext).SetOpenShops(Id, shops);
            }
            catch (Exception e)
            {
                // Any failure in the try block, including one thrown by MemberLevelService, is
                // rethrown as a validation error with code 009901. It carries the caught
                // exception's inner exception, which may be null.
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }
        }
        /// <summary>
        /// 小工具-批量调整会员等级
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BatchAdjustmentLevel([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {   //判断是否有正在执行的任务
                DoTaskLogService dtservice = new DoTaskLogService(this._WorkContext);
                // The running-task check comes before any parameter validation, so while a batch
                // level adjustment is in progress even a malformed request gets the "task in
                // progress" message.
                bool hasTask = dtservice.HasTaskDoing((int)TaskTypes.BatchAdjustmentLevel);
                if (hasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string Ids = string.Empty;
                string LevelID = string.Empty;
                string Type = string.Empty;
                int type = 0;
                if (!dic_content.TryGetValue("Ids", out Ids) || string.IsNullOrEmpty(Ids))
                {
                    return new ToResultJson(0, "990024");
                }
                if (!dic_content.TryGetValue("LevelID", out LevelID) || string.IsNullOrEmpty(LevelID))
                {
                    return new ToResultJson(0, "990039");
                }
                // Type is optional and defaults to 0 when it is absent or empty.
                if (!dic_content.TryGetValue("Type", out Type) || string.IsNullOrEmpty(Type))
                {
                    type = 0;
                }
                else
                {
                    // A non-numeric Type such as "a" makes Convert.ToInt32 throw FormatException.
                    // The catch below turns that into 009901 with the exception message.
                    type = Convert.ToInt32(Type);
                }
                return new MemberLevelService(this._WorkContext).BatchAdjustmentLevel(Ids, LevelID, type);
            }
            catch (Exception ex)
            {
                // Unlike SetOpenShops, failures here are returned as a result carrying the
                // exception message and the exception, not rethrown.
                return new ToResultJson(0, "009901", ex.Message, ex);
            }
        }
        /// <summary>
        /// 会员余额清零 小工具
        /// Remark:该接口已Api层级做 TaskType验证
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemberDelayBatch([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {   //判断是否有正在执行的任务
                DoTaskLogService dtservice = new DoTaskLogService(this._WorkContext);
                // Same single-task rule as the batch level adjustment, but keyed on the
                // MemberDelayBatch task type, so the two kinds of tool can run at the same time.
                bool hasTask = dtservice.HasTaskDoing((int)TaskTypes.MemberDelayBatch);
                if (hasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string Ids = string.Empty;
                string DelayTime = string.Empty;
                string Type = string.Empty;
                int type = 0;
                if (!dic_content.TryGetValue("Ids", out Ids) || string.IsNullOrEmpty(Ids))
                {
                    return new ToResultJson(0, "990024");
                }
                // DelayTime is required and passed on as raw text. Its format is left to
                // MemCardService.
                if (!dic_content.TryGetValue("DelayTime", out DelayTime) || string.IsNullOrEmpty(DelayTime))
                {
                    return new ToResultJson(0, "990131");
                }
                if (!dic_content.TryGetValue("Type", out Type) || string.IsNullOrEmpty(Type))
                {
                    type = 0;
                }
                else
                {
                    type = Convert.ToInt32(Type);
                }
                // The service takes the mode before the time, the reverse of the order in which
                // they are read here.
                return new MemCardService(this._WorkContext).MemberDelayBatch(Ids, type, DelayTime);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901", ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取最近20充值记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTop20TopUpList([FromBody]string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // There is no try block here, so a parse failure or a missing parameter property
            // propagates out of the action.
            Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string MemId = string.Empty;
            // MemId is optional. When it is absent, null reaches GetTop20TopUpList.
            dic_content.TryGetValue("MemId", out MemId);
            List<MemTopUpOrderOutputDto> list = new TopUpOrderService(_WorkContext).GetTop20TopUpList(MemId);
            // The list is wrapped as data.rows in a success result, and an empty list is still
            // reported as success.
            return new ToResultJson(1, "000000") { data = new { rows = list } };
        }
        /// <summary>
        /// 获取刷卡配置列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSwingCardSettingList([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string pageStr = string.Empty;
            string rowsStr = string.Empty;
            int page = 0;
            int rows = 0;
            int total = 0;
            // Paging defaults to page 1 with 20 rows when either key is missing or empty. For
            // example, {"Rows":"50"} alone gives page 1 with 50 rows.
            if (!dic_content.TryGetValue("Page", out pageStr) || string.IsNullOrEmpty(pageStr))
            {
                pageStr = "1";
            }
            if (!dic_content.TryGetValue("Rows", out rowsStr) || string.IsNullOrEmpty(rowsStr))
            {
                rowsStr = "20";
            }
            // Text that is present but not an integer, such as "x", fails with 990001 for Page or
            // 990002 for Rows. No range check is applied, so 0 or negative values reach the
            // service.
            if (!Int32.TryParse(pageStr, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!Int32.TryParse(rowsStr, out rows))
            {
                return new ToResultJson(0, "990002");
            }
            // The service builds the whole response. The out total is filled by the service call.
            return new MemCardService(this._WorkContext).GetSwingCardSettingList(page,rows,out total);
        }
        /// <summary>
        /// 获取刷卡配置信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindSwingCardSettingInfo([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // The key is "Id" with a capital I. A request sending "id" is rejected with 990003.
            if (!dic_content.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            return new MemCardService(this._WorkContext).FindSwingCardSettingInfo(id);
        }
        /// <summary>
        /// 删除刷卡配置信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteSwingCardSetting([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // Uses the same 990003 code for a missing Id as the find action.
            if (!dic_content.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            return new MemCardService(this._WorkContext).DeleteSwingCardSetting(id);
        }
        /// <summary>
        /// 保存刷卡配置信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveSwingCardSetting([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            
            try
            {
                // Unlike the other actions, the parameters are bound straight into the DTO. JSON
                // "null" gives a null input, which is handled next.
                MemberSwingCardSettingInputDto input = Newtonsoft.Json.JsonConvert.DeserializeObject<MemberSwingCardSettingInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
                if(input==null)
                    return new ToResultJson(0, "009901");
                if(string.IsNullOrEmpty(input.Title))
                    return new ToResultJson(0, "009904", "规则名称不能为空");
                // ValidType must be 1 or 2. Only type 2 carries a time range, which is checked
                // next.
                if(!(new[] { 1,2}).Contains(input.ValidType))
                    return new ToResultJson(0, "009904", "有效期类型值无效，请检查");
                if (input.ValidType == 2)
                {
                    // Both bounds must be non-negative and the start must not exceed the end. For
                    // example, start 5 and end 3 is rejected, while start 3 and end 3 passes.
                    if(input.ValidStartTime<0|| input.ValidEndTime < 0|| input.ValidStartTime> input.ValidEndTime)
                    {
                        return new ToResultJson(0, "009904", "有效期时间范围设置错误");
                    }
                }
                // LimitLevelWay must be 1 or 2. Value 2 requires a non-empty LimitLevel list.
                if(!(new[] { 1, 2 }).Contains(input.LimitLevelWay))
                    return new ToResultJson(0, "009904", "使用登记类型值无效，请检查");
                if(input.LimitLevelWay==2 && string.IsNullOrEmpty(input.LimitLevel))
                    return new ToResultJson(0, "009904", "适用等级不能为空");

                // The pattern accepts only text made of digits, so a value whose string form has a
                // sign or a decimal point, such as -3 or 1.5, fails.
                Regex regex = new Regex(@"^\d+$"); //正则匹配的规则主要是用在整数
                if(!regex.IsMatch(input.SwingCardPoint.ToString()))
                    return new ToResultJson(0, "009904", "获得积分数必须是正整数或0");
                if (!regex.IsMatch(input.SwingTimes.ToString()) && input.SwingTimes>0)
                    return new ToResultJson(0, "009904", "每天刷卡次数必须是正整数");
                if(!regex.IsMatch(input.IntervalTime.ToString()))
                    return new ToResultJson(0, "009904", "两次刷卡的间隔时间必须是正整数或0");
                // An empty Id means a new rule is created. Any other Id updates the existing rule
                // with that Id.
                if (string.IsNullOrEmpty(input.Id))
                {//添加
                    return new MemCardService(this._WorkContext).CreateSwingCardSetting(input);
                }
                else
                {//编辑
                    return new MemCardService(this._WorkContext).UpdateSwingCardSetting(input);
                }
            }
            catch
            {
                // Every failure, including deserialization errors and exceptions from the service,
                // collapses into a bare 009901 with no message.
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 获取刷卡日志
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSwingCardLogPage([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                // The same dictionary serves twice. It is converted to the search DTO, and its
                // Page and Rows keys are read again below for paging.
                MemberSwingCardLogReportSearchDto input = dic_content.ConvertToEntity<MemberSwingCardLogReportSearchDto>();
                if (input == null)
                    return new ToResultJson(0, "009901");
                string pageStr = string.Empty;
                string rowsStr = string.Empty;
                int page = 0;
                int rows = 0;
                int total = 0;
                if (!dic_content.TryGetValue("Page", out pageStr) || string.IsNullOrEmpty(pageStr))
                {
                    pageStr = "1";
                }
                if (!dic_content.TryGetValue("Rows", out rowsStr) || string.IsNullOrEmpty(rowsStr))
                {
                    rowsStr = "20";
                }
                if (!Int32.TryParse(pageStr, out page))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!Int32.TryParse(rowsStr, out rows))
                {
                    return new ToResultJson(0, "990002");
                }
                // The service fills total with the full match count, while list holds only the
                // requested page.
                List<MemberSwingCardLogReportDto> list = new MemCardService(this._WorkContext).GetSwingCardLogList(page, rows, out total, input);
                // The payload pairs total with content so the caller can compute the page count.
                return new ToResultJson(1, "000000", "操作成功", new { total = total, content = list });
            }
            catch (Exception e)
            {
                // Failures are rethrown as a validation error with code 009901, wrapping the
                // caught exception's inner exception.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
        /// <summary>
        /// 导出刷卡日志
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportSwingCardLog_Plan([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                //判断是否有正在执行的任务
                DoTaskLogService dtservice = new DoTaskLogService(this._WorkContext);
                // Only exports of the swing-card log form are blocked. Exports of other forms do
                // not count as a running task here.
                bool hasTask = dtservice.HasTask((int)TaskTypes.Export, (int)TaskExportFormModels.MemberSwingCardLogList);
                if (hasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // The search DTO is bound directly from the JSON text, so an export uses the same
                // filter fields as the log page.
                MemberSwingCardLogReportSearchDto input = Newtonsoft.Json.JsonConvert.DeserializeObject<MemberSwingCardLogReportSearchDto>(base.Request.Properties["ApiActionParameters"].ToString());
                if (input == null)
                    return new ToResultJson(0, "009901");

                string sSearchText = "";
                // Builds the caption text for the export. With both times set it shows "start -
                // end". With only STime set, for example, it shows just that start date, and
                // likewise for ETime alone.
                if (input.STime > 0 && input.ETime > 0)
                {
                    sSearchText = "时间范围：" + input.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + input.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (input.STime > 0)
                {
                    sSearchText = "时间范围：" + input.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (input.ETime > 0)
                {
                    sSearchText = "时间范围：" + input.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    // When neither time is set, the caption shows the current server date as the
                    // export date.
                    sSearchText = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                // The service receives the filter together with the caption. It returns the
                // response for the export request.
                return new MemCardService(this._WorkContext).ExportSwingCardLog_Plan(input, sSearchText);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        /// <summary>
        /// 会员刷卡
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemberSwingCard([FromBody]string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> dic_content = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string CardID = string.Empty;

            // CardID is required. A missing or empty value gives 990003.
            if (!dic_content.TryGetValue("CardID", out CardID) || string.IsNullOrEmpty(CardID))
            {
                return new ToResultJson(0, "990003");
            }
            string SwingCardTimes = string.Empty;
            // SwingCardTimes defaults to "2" when it is absent or empty.
            if (!dic_content.TryGetValue("SwingCardTimes", out SwingCardTimes) || string.IsNullOrEmpty(SwingCardTimes))
            {
                SwingCardTimes = "2";
            }
            // There is no try block, so a non-numeric SwingCardTimes makes Convert.ToInt32 throw
            // out of the action.
            return new MemCardService(_WorkContext).MemberSwingCard(CardID, Convert.ToInt32(SwingCardTimes));
        }

        /// <summary>
        /// 获取刷卡积分TOP20明细
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemberSwingCardTop20([FromBody]string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Takes no parameters. The ranking comes entirely from the service using the current
            // work context.
            return new MemCardService(_WorkContext).MemberSwingCardTop20();
        }
        /// <summary>
        /// 会员余额提现申请（余额提现）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MemberMoneyWithdrawal([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                WithdrawalOrderInputDto input = Newtonsoft.Json.JsonConvert.DeserializeObject<WithdrawalOrderInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
                // A null body and a blank MemID share the same "refresh and retry" message.
                if (input == null || string.IsNullOrWhiteSpace(input.MemID))
                {
                    return new ToResultJson(0, "009901", "服务异常，请刷新后重试！");
                }
                if (input.WithdrawQuota <= 0)
                {
                    return new ToResultJson(0, "009901", "提现金额需大于0！");
                }
                // System arguments come from the company-scoped cache, so a changed setting
                // applies only once that cache reflects it.
                var SysArg = new SysArgumentService(this._WorkContext).GetCacheByCompID();
                // The password rule is checked before the feature switch. A request without a
                // password while withdrawals are disabled therefore gets the password message
                // first.
                if (SysArg.IsEnableSecurityPwd == 1 && string.IsNullOrWhiteSpace(input.MemPassword))
                {
                    return new ToResultJson(0, "009901", "会员密码不可为空！");
                }
                // Withdrawal requests are refused outright when the company's
                // IsEnableMoneyWithdrawCash setting is 0.
                if (SysArg.IsEnableMoneyWithdrawCash == 0)
                {
                    return new ToResultJson(0, "009901", "系统参数未启用余额提现");
                }

                return new WithdrawalOrderService(this._WorkContext).MemberMoneyWithdrawal(input);
            }
            catch (Exception)
            {
                // Any exception, including one thrown by the service, becomes a bare 009901 result
                // with no message.
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 会员余额转账
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MoneyTransfer([FromBody]string param_style)
        {
            this._WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                MoneyTransferInputDto input = Newtonsoft.Json.JsonConvert.DeserializeObject<MoneyTransferInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
                if (input == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // A blank ZCMemID gets the generic refresh message, while a blank ZRMemID below
                // gets its own message.
                if (input == null || string.IsNullOrWhiteSpace(input.ZCMemID))
                {
                    return new ToResultJson(0, "009901", "服务异常，请刷新后重试！");
                }
                if (string.IsNullOrWhiteSpace(input.ZRMemID))
                {
                    return new ToResultJson(0, "009901", "转入会员信息错误！");
                }
                // The amount must be strictly positive. For example, 0 or -5 is rejected.
                if (input.Money <= 0)
                {
                    return new ToResultJson(0, "009901", "转账金额需大于0！");
                }
                // Only the security-password rule from the system arguments applies here. The
                // withdrawal switch checked in MemberMoneyWithdrawal is not consulted for
                // transfers.
                var SysArg = new SysArgumentService(this._WorkContext).GetCacheByCompID();
                if (SysArg.IsEnableSecurityPwd == 1 && string.IsNullOrWhiteSpace(input.MemPassword))
                {
                    return new ToResultJson(0, "009901", "会员密码不可为空！");
                }
                // The transfer is carried out by the same service as withdrawals.
                return new WithdrawalOrderService(this._WorkContext).MoneyTransfer(input);
               
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion
        #region 零售云小工具（重构）
        /// <summary>
        /// [No Token] 登陆系统,验证用户名
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ToolsLogin([FromBody]string param_style)
        {
            // The anonymous actions cast the stored parameters directly to a dictionary rather
            // than parsing text. The cast throws InvalidCastException if the property holds
            // anything else.
            Dictionary<string, string> dic_content = (Dictionary<string, string>)(base.Request.Properties["ApiActionParameters"]);
            string userName = string.Empty;
            // Only a missing key is rejected. A key that is present but empty is passed on to the
            // user lookup.
            if (!dic_content.TryGetValue("userName", out userName))
            {
                return new ToResultJson(0, "100011");
            }
            string passWord = string.Empty;
            if (!dic_content.TryGetValue("passWord", out passWord))
            {
                return new ToResultJson(0, "100012");
            }
            // The credentials are checked by the server-level user service, which needs no company
            // work context.
            var Entity = new Server.Application.SysUserService().GetUserInfo(userName, passWord);
            if (Entity != null)
            {
                // On success the user record itself is returned as the result data.
                return new ToResultJson(1, "000000", "登录成功", Entity);
            }
            else
            {
                // A null lookup result covers both an unknown user and a wrong password, reported
                // with the same code 100003.
                return new ToResultJson(0, "100003");
            }
        }
        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson FlushSoftModuleCache([FromBody]string param_style)
        {
            // Both keys are required, and a missing key for either one gives the same 009901.
            Dictionary<string, string> dic_content = (Dictionary<string, string>)(base.Request.Properties["ApiActionParameters"]);
            string systemType = string.Empty;
            if (!dic_content.TryGetValue("systemType", out systemType))
            {
                return new ToResultJson(0, "009901");
            }
            string versionId = string.Empty;
            if (!dic_content.TryGetValue("versionId", out versionId))
            {
                return new ToResultJson(0, "009901");
            }
            // Success is reported whenever FlushCache returns without throwing.
            new Server.Application.SoftModuleService().FlushCache(systemType, versionId);
            return new ToResultJson(1, "000000");
        }
        /// <summary>
        /// [No Token]  密码重置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson InitPwd([FromBody]string param_style)
        {
            // This tool is identified only by company code, not by a login.
            Dictionary<string, string> dic_content = (Dictionary<string, string>)(base.Request.Properties["ApiActionParameters"]);
            string compCode = string.Empty;
            if (!dic_content.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }

            // The code is trimmed before lookup, so " ABC " and "ABC" find the same company.
            Server.DTO.CompInfo comInfo = new Server.Application.CompService().RefreshCompInfoByCode(compCode.Trim());
            // Only companies whose system type is Store are accepted. An unknown code and a
            // non-store company give the same code 100001.
            if (comInfo == null || comInfo.SystemType != (int)SystemType.Store)
            {
                return new ToResultJson(0, "100001");
            }
            // The company's database must be in the Normal state before any reset is attempted.
            if (comInfo.DbState != (int)CompDbState.Normal)
            {
                return new ToResultJson(0, "000004");
            }
            // Trial companies are exempt from the status check. For example, a trial with an
            // abnormal status passes, while a non-trial with that status gets 100002.
            if (comInfo.CompType != (int)CompType.Trial && comInfo.CompStatus != (int)CompStats.Normal)
            {
                return new ToResultJson(0, "100002");
            }
            // The work context is built from the company record only when none is set, so later
            // service calls run against that company.
            if (_WorkContext == null)
            {
                BuildWorkContext(comInfo, "");
            }
            // Only the service's status is used. Its message is replaced by a fixed code in either
            // outcome.
            if (new MiniToolsService(_WorkContext).InitPwd(comInfo.ID).status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// [No Token]  撤销密码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetRevokePwd([FromBody]string param_style)
        {
            Dictionary<string, string> dic_content = (Dictionary<string, string>)(base.Request.Properties["ApiActionParameters"]);
            string compCode = string.Empty;
            if (!dic_content.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            Server.DTO.CompInfo comInfo = new Server.Application.CompService().RefreshCompInfoByCode(compCode.Trim());
            // This check is stricter than the one in InitPwd. An UnNormal status is treated as if
            // the company did not exist.
            if (comInfo == null || comInfo.SystemType != (int)SystemType.Store || comInfo.CompStatus == (int)CompStats.UnNormal)
            {
                return new ToResultJson(0, "100001");
            }
            if (comInfo.DbState != (int)CompDbState.Normal)
            {
                return new ToResultJson(0, "000004");
            }
            // No trial exemption applies here, so any status other than Normal gives 100002.
            if (comInfo.CompStatus != (int)CompStats.Normal)
            {
                return new ToResultJson(0, "100002");
            }
            if (_WorkContext == null)
            {
                BuildWorkContext(comInfo, "");
            }
            // The revoke password is produced per company ID by the system-argument service.
            ToResultJson result = new SysArgumentService(_WorkContext).GetRevokePwd(comInfo.ID);
            if (result.status == 1)
            {
                // On success the service's message, which carries the result for the caller, is
                // passed through as msg.
                return new ToResultJson(1, "000000", result.msg);
            }
            else
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 初始化全部数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearAll([FromBody]string param_style)
        {
            Dictionary<string, string> dic_content = (Dictionary<string, string>)(base.Request.Properties["ApiActionParameters"]);

            string compCode = string.Empty;
            if (!dic_content.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            Server.DTO.CompInfo comInfo = new Server.Application.CompService().RefreshCompInfoByCode(compCode.Trim());
            if (comInfo == null || comInfo.SystemType != (int)SystemType.Store || comInfo.CompStatus == (int)CompStats.UnNormal)
            {
                return new ToResultJson(0, "100001");
            }
            if (comInfo.DbState != (int)CompDbState.Normal)
            {
                return new ToResultJson(0, "000004");
            }
            if (comInfo.CompStatus != (int)CompStats.Normal)
            {
                return new ToResultJson(0, "100002");
            }
            if (_WorkContext == null)
            {
                BuildWorkContext(comInfo, "");
            }
            // The task log and the two trailing arguments are null because this call runs directly
            // rather than as a logged task.
            if (new MiniToolsService(_WorkContext).ClearAll(comInfo, (DoTaskLog)null, null, null).status == 1)
            {
                return new ToResultJson(1, "000000", "初始化全部数据：成功！");
            }
            else
            {
                return new ToResultJson(0, "009901", "初始化全部数据：失败！");
            }
        }

        /// <summary>
        /// Resets one category of a company's data, chosen by "type", after the same company checks
        /// used by ClearAll.
        /// </summary>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearMember([FromBody]string param_style)
        {
            Dictionary<string, string> dic_content = (Dictionary<string, string>)(base.Request.Properties["ApiActionParameters"]);

            string compCode = string.Empty;
            if (!dic_content.TryGetValue("compCode", out compCode))
            {
                return new ToResultJson(0, "100013");
            }
            Server.DTO.CompInfo comInfo = new Server.Application.CompService().RefreshCompInfoByCode(compCode.Trim());
            if (comInfo == null || comInfo.SystemType != (int)SystemType.Store || comInfo.CompStatus == (int)CompStats.UnNormal)
            {
                return new ToResultJson(0, "100001");
            }
            if (comInfo.DbState != (int)CompDbState.Normal)
            {
                return new ToResultJson(0, "000004");
            }
            if (comInfo.CompStatus != (int)CompStats.Normal)
            {
                return new ToResultJson(0, "100002");
            }
            string type = string.Empty;
            // The type key is checked only after the company checks, so an invalid company is
            // reported before a missing type.
            if (!dic_content.TryGetValue("type", out type))
            {
                return new ToResultJson(0, "009901");
            }
            if (_WorkContext == null)
            {
                BuildWorkContext(comInfo, "");
            }
            // The service runs before the label is chosen. The label only names the outcome in the
            // reply, and type reaches the service unchanged.
            ToResultJson result = new MiniToolsService(_WorkContext).ClearMember(comInfo.ID, type);
            string msg = "初始化会员营销数据";
            // The label follows the type: "1" names WeChat marketing data, "2" offer activities,
            // "3" coupons, and any other value keeps the member marketing label.
            if (type.Equals("1"))
            {
                msg = "初始化微信营销数据";
            }
            else if (type.Equals("2"))
            {
                msg = "操作优惠活动数据";
            }
            else if (type.Equals("3"))
            {
                msg = "初始化优惠券数据";
            }
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", msg + "：成功！");
            }
            else
            {
                return new ToResultJson(0, "009901", msg + "：失败！");
            }
        }

        #endregion
    }
}

/*
 * Serves HTTP POST report endpoints for stock-check details and for staff commission and
 * achievement data. Every action reads the per-request work context and the JSON action parameters
 * from Request.Properties. It returns a failure result with code 009901 when the context or the
 * parsed parameters are null, and otherwise hands the work to a service built around that context.
 * Paged actions read page and rows from a string map, defaulting to 1 and 20, and return the
 * record count with the page. Export actions first ask DoTaskLogService whether a task is already
 * running, then build a date label and return the service's result unchanged. Any exception thrown
 * inside an action's try block is rethrown as CustomValidException with code 009901.
 */
using System;
using System.Collections.Generic;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using System.Web.Http;
using System.Linq;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Newtonsoft.Json;
using Luck.Server.Application;
/***
 * 统计报表-管理系统
 */
namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 统计报表
    /// </summary>
    public partial class StatisticalReportController : ApiController
    {
        /// <summary>
        /// Holds the work context for the current action. Every action overwrites it from
        /// Request.Properties before using it, and each service below is built with it, so no
        /// action depends on a value left by an earlier call.
        /// </summary>
        private ChainWorkContext _WorkContext;

        #region 盘点详情报表

        /// <summary>
        /// 盘点详情报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStockCheckReportPage([FromBody] string param_style)
        {
            // The context must already be stored under ApiWorkContext when the action runs. A
            // stored value of another type makes this cast throw, and because this line sits
            // outside the try block, that exception is not turned into CustomValidException.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Everything from here on is wrapped, so parsing and service failures all surface as
            // one validation error. The early returns inside still produce ordinary failure
            // results.
            try
            {
                // The parameters are read as a flat string-to-string map so they can feed both
                // ConvertToEntity and the page and rows lookups below. JSON numbers become their
                // text, while a nested object or array value fails here and ends in the catch.
                var postData = (Dictionary<string, string>)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(Dictionary<string, string>));

                // ConvertToEntity maps the string map onto the search DTO. A null result returns
                // code 009901 before any service is created.
                var paramDto = postData.ConvertToEntity<StockInventSearchDto>();
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // A missing or empty page or rows value falls back to 1 or 20, and a present value
                // is used as sent: page=3 with no rows asks for the third page of 20. Any integer
                // the parse accepts, including zero or a negative one, is passed on to the service
                // unchanged.
                string sPageIndex = string.Empty;
                string sPageSize = string.Empty;
                //页码
                if (!postData.TryGetValue("page", out sPageIndex) || string.IsNullOrEmpty(sPageIndex))
                {
                    sPageIndex = "1";
                }
                //每页显示数量
                if (!postData.TryGetValue("rows", out sPageSize) || string.IsNullOrEmpty(sPageSize))
                {
                    sPageSize = "20";
                }
                int iPageIndex = 0;
                // Text that int.TryParse rejects, such as "abc" or "1.5", returns code 990001 for
                // page. Rows uses 990002 below, so the caller can tell which value was bad.
                if (!int.TryParse(sPageIndex, out iPageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                int iPageSize = 0;
                if (!int.TryParse(sPageSize, out iPageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                var recordCount = 0;
                // Two queries run with the same filter. One fetches only the requested page and
                // fills recordCount, and the other fetches every matching row, so the totals below
                // cover the whole result rather than just the visible page.
                InventoryOrderDetailService _InventOrderService = new InventoryOrderDetailService(_WorkContext);
                //列表
                var lstReports = _InventOrderService.GetStockInventReportList(iPageIndex, iPageSize, out recordCount, paramDto);
                //当前条件所有数据
                var lstSummaryReports = _InventOrderService.ExportStockInventReportList(paramDto);
                // Each total filters the full result by an exact ManType match and sums a
                // different field. 报损 rows give sums of NumberX and ProfitLossAmountX, and 报溢 rows
                // give sums of OutNumberX and ProfitLossAmountX. For rows 报损 NumberX 3, 报损 NumberX
                // 2 and 报溢 OutNumberX 5, the first two totals are 5 and 5. Rows with any other
                // ManType count toward none of them, and a sum over no rows is zero.
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    recordCount = recordCount,
                    lstReports = lstReports,
                    //报损统计
                    reportmanTypeForManageSumQuantity =
                        lstSummaryReports.Where(x => x.ManType == "报损").Sum(x => x.NumberX),
                    //报溢统计
                    reportmanTypeForManageSumQuantity2 =
                        lstSummaryReports.Where(x => x.ManType == "报溢").Sum(x => x.OutNumberX),
                    //报溢统计
                    reportmanTypeForManageSumQuantity3 =
                        lstSummaryReports.Where(x => x.ManType == "报溢").Sum(x => x.ProfitLossAmountX),
                    //报损统计
                    reportmanTypeForManageSumQuantity4 =
                        lstSummaryReports.Where(x => x.ManType == "报损").Sum(x => x.ProfitLossAmountX),
                });
            }
            catch (Exception ex)
            {
                // The new exception carries ex.InnerException rather than ex, so the caught
                // exception's own message and stack are not attached, and null is passed when it
                // had no inner exception. Every kind of failure gets the same message and code.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 导出盘点详情报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStockCheckReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //是否有正在执行中的任务
                var _DoTaskLogService = new DoTaskLogService(_WorkContext);
                // The running-task check runs before the parameters are parsed, so a second export
                // request is refused with a message even if its parameters are bad. The arguments
                // (1, 116) are fixed values; the other exports in this file pass 111 or 112.
                bool isHasTask = _DoTaskLogService.HasTask(1, 116);
                if (isHasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                // Unlike the paged actions, the parameters are deserialized straight into the
                // search DTO, with no page or rows handling. DeserializeObject gives null when the
                // JSON text is the literal null, and the next check catches that.
                var paramDto = (StockInventSearchDto)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                typeof(StockInventSearchDto));
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                //导出时间范围
                string sTime = "";
                // The label depends on which bounds are positive. Both give "start - end", only
                // one gives that single date, and neither falls back to today's date under a
                // different heading. For example, STime > 0 with ETime = 0 yields the 时间范围 heading
                // followed by the start date alone.
                if (paramDto.STime > 0 && paramDto.ETime > 0)
                {
                    sTime = "时间范围：" + paramDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + paramDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.STime > 0)
                {
                    sTime = "时间范围：" + paramDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.ETime > 0)
                {
                    sTime = "时间范围：" + paramDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    // DateTime.Now reads the server's local clock, so the date shown is the
                    // server's day, which can differ from the caller's day when the two are in
                    // different time zones.
                    sTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                InventoryOrderDetailService _CApplyService = new InventoryOrderDetailService(_WorkContext);
                // The service result is returned as it is, so the success or failure code of the
                // export comes from ExportStockInventReportList_Plan.
                return _CApplyService.ExportStockInventReportList_Plan(paramDto, sTime);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

        }

        #endregion


        #region 【报表管理】收银员-工作人员分账明细

        /// <summary>
        /// 获取工作人员分账明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStaffCommissionLogReportPage([FromBody] string param_style)
        {
            //员工分账明细报表 
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Parsing follows the same rules as GetStockCheckReportPage: a string map,
                // defaults of 1 and 20, and codes 990001 and 990002 for bad page or rows text.
                var postData = (Dictionary<string, string>)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(Dictionary<string, string>));

                // A null DTO from ConvertToEntity returns code 009901 without querying anything.
                var paramDto = postData.ConvertToEntity<StaffCommissionReportSearchDto>();
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string sPageIndex = string.Empty;
                string sPageSize = string.Empty;
                //页码
                if (!postData.TryGetValue("page", out sPageIndex) || string.IsNullOrEmpty(sPageIndex))
                {
                    sPageIndex = "1";
                }
                //每页显示数量
                if (!postData.TryGetValue("rows", out sPageSize) || string.IsNullOrEmpty(sPageSize))
                {
                    sPageSize = "20";
                }
                int iPageIndex = 0;
                if (!int.TryParse(sPageIndex, out iPageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                int iPageSize = 0;
                if (!int.TryParse(sPageSize, out iPageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                var recordCount = 0;
                // Only one list query runs here; the totals come from a separate call below.
                StaffCommissionLogService _CommService = new StaffCommissionLogService(_WorkContext);
                //取当页数据
                var sales = _CommService.GetStaffCommissionLogReportPage(iPageIndex, iPageSize, out recordCount, paramDto);

                SumOrderGoodsDto sumsale = null;
                // Totals are fetched only for page 1 and only when that page has rows. On any
                // later page, or when nothing matches, sumsale stays null in the response, so a
                // caller showing page 2 must keep the totals it received with page 1.
                if (iPageIndex == 1 && sales != null && sales.Count > 0)
                {
                    sumsale = new SumOrderGoodsDto();
                    //合计全部数据
                    sumsale = _CommService.GetSumStaffCommissionLogInfo(paramDto);
                }
                // The response keys recordCount, sales and sumsale are what the client reads, so
                // renaming these locals' anonymous members changes the response JSON.
                return new ToResultJson(1, "000000", "操作成功", new { recordCount = recordCount, sales = sales, sumsale = sumsale });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 导出工作人员分账明细列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffCommissionLogReport_Plan([FromBody] string param_style)
        {
            //员工分账明细报表 
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //是否有正在执行中的任务
                var _DoTaskLogService = new DoTaskLogService(_WorkContext);
                // This check passes (1, 111), the same arguments as
                // ExportStaffCommissionReport_Plan, so whatever HasTask reports for one of these
                // exports it also reports for the other.
                bool isHasTask = _DoTaskLogService.HasTask(1, 111);
                if (isHasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                var paramDto = (StaffCommissionReportSearchDto)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(StaffCommissionReportSearchDto));
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                //导出时间范围
                string sTime = "";
                // The label rules match ExportStockCheckReport_Plan, using STime and ETime from
                // this DTO.
                if (paramDto.STime > 0 && paramDto.ETime > 0)
                {
                    sTime = "时间范围：" + paramDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + paramDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.STime > 0)
                {
                    sTime = "时间范围：" + paramDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.ETime > 0)
                {
                    sTime = "时间范围：" + paramDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    sTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                StaffCommissionLogService _CommService = new StaffCommissionLogService(_WorkContext);
                // The result of ExportStaffCommissionLogReportList_Plan is returned unchanged.
                return _CommService.ExportStaffCommissionLogReportList_Plan(paramDto, sTime);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

        }

        #endregion

        #region 【报表管理】工作人员分账记录

        /// <summary>
        /// 获取工作人员分账记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStaffCommissionPage([FromBody] string param_style)
        {
            //员工分账明细报表 
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Parsing and paging work as in GetStaffCommissionLogReportPage, but the list
                // comes from GetCommissionReportList and the totals come from GetSumStaffCommInfo.
                var postData = (Dictionary<string, string>)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(Dictionary<string, string>));

                var paramDto = postData.ConvertToEntity<StaffCommissionReportSearchDto>();
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string sPageIndex = string.Empty;
                string sPageSize = string.Empty;
                //页码
                if (!postData.TryGetValue("page", out sPageIndex) || string.IsNullOrEmpty(sPageIndex))
                {
                    sPageIndex = "1";
                }
                //每页显示数量
                if (!postData.TryGetValue("rows", out sPageSize) || string.IsNullOrEmpty(sPageSize))
                {
                    sPageSize = "20";
                }
                int iPageIndex = 0;
                if (!int.TryParse(sPageIndex, out iPageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                int iPageSize = 0;
                if (!int.TryParse(sPageSize, out iPageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                var recordCount = 0;
                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                //取当页数据
                var lstData = _CService.GetCommissionReportList(iPageIndex, iPageSize, out recordCount, paramDto);

                SumOrderGoodsDto sumInfo = null;
                // As in GetStaffCommissionLogReportPage, sumInfo is filled only on page 1 with at
                // least one row and is null otherwise.
                if (iPageIndex == 1 && lstData != null && lstData.Count > 0)
                {
                    sumInfo = new SumOrderGoodsDto();
                    //合计全部数据
                    sumInfo = _CService.GetSumStaffCommInfo(paramDto);
                }
                // The client reads this page under lstData and the totals under sumInfo, keys that
                // differ from the other commission report's sales and sumsale.
                return new ToResultJson(1, "000000", "操作成功", new { recordCount = recordCount, lstData = lstData, sumInfo = sumInfo });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 导出工作人员分账记录列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffCommissionReport_Plan([FromBody] string param_style)
        {
            //员工分账明细报表 
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //是否有正在执行中的任务
                var _DoTaskLogService = new DoTaskLogService(_WorkContext);
                // It shares (1, 111) with ExportStaffCommissionLogReport_Plan, so both exports get
                // the same running-task result.
                bool isHasTask = _DoTaskLogService.HasTask(1, 111);
                if (isHasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                var paramDto = (StaffCommissionReportSearchDto)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(StaffCommissionReportSearchDto));
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                //导出时间范围
                string sTime = "";
                // The same three-way label rule applies here, again based on STime and ETime.
                if (paramDto.STime > 0 && paramDto.ETime > 0)
                {
                    sTime = "时间范围：" + paramDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + paramDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.STime > 0)
                {
                    sTime = "时间范围：" + paramDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.ETime > 0)
                {
                    sTime = "时间范围：" + paramDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    sTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                return _CService.ExportCommissionReportList_Plan(paramDto, sTime);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

        }

        #endregion

        /// <summary>
        /// 获取员工获取销售卡提成列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetTotalStaffCommissionData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // This action takes no page or rows. The parameters go straight into
                // StaffAchievementSearchDto, and the service's totals object becomes the whole
                // response data.
                var paramDto = (StaffAchievementSearchDto)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                  typeof(StaffAchievementSearchDto));
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                StaffCommissionTotalOutParamDto staffachievement=new StaffCommissionLogService(_WorkContext).GetTotalStaffCommissionData(paramDto);
                return new ToResultJson(1, "000000", "操作成功", staffachievement);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取工作人员业绩报表列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetStaffAchievementReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Paging is parsed as in the other paged actions, but no totals are computed here,
                // so the response holds only recordCount and the page.
                var postData = (Dictionary<string, string>)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(Dictionary<string, string>));

                // A null DTO from ConvertToEntity returns code 009901 before the service is built.
                var paramDto = postData.ConvertToEntity<StaffAchievementSearchDto>();
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string sPageIndex = string.Empty;
                string sPageSize = string.Empty;
                //页码
                if (!postData.TryGetValue("page", out sPageIndex) || string.IsNullOrEmpty(sPageIndex))
                {
                    sPageIndex = "1";
                }
                //每页显示数量
                if (!postData.TryGetValue("rows", out sPageSize) || string.IsNullOrEmpty(sPageSize))
                {
                    sPageSize = "20";
                }
                int iPageIndex = 0;
                if (!int.TryParse(sPageIndex, out iPageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                int iPageSize = 0;
                if (!int.TryParse(sPageSize, out iPageSize))
                {
                    return new ToResultJson(0, "990002");
                }

                var recordCount = 0;

                // Watch the argument order: this service method takes the DTO before the out
                // count, unlike GetStaffCommissionLogReportPage and GetCommissionReportList, which
                // take the count first.
                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                //取当页数据
                var staffachievement = _CService.GetStaffCommissionLogPage(iPageIndex, iPageSize, paramDto, out recordCount);

                return new ToResultJson(1, "000000", "操作成功", new { recordCount = recordCount, staffachievement = staffachievement });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取员工提成明细列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetStaffCommissionDetailListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Request handling matches GetStaffAchievementReportPage, with the same DTO type;
                // only the service method differs.
                var postData = (Dictionary<string, string>)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(Dictionary<string, string>));

                var paramDto = postData.ConvertToEntity<StaffAchievementSearchDto>();
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string sPageIndex = string.Empty;
                string sPageSize = string.Empty;
                //页码
                if (!postData.TryGetValue("page", out sPageIndex) || string.IsNullOrEmpty(sPageIndex))
                {
                    sPageIndex = "1";
                }
                //每页显示数量
                if (!postData.TryGetValue("rows", out sPageSize) || string.IsNullOrEmpty(sPageSize))
                {
                    sPageSize = "20";
                }
                int iPageIndex = 0;
                if (!int.TryParse(sPageIndex, out iPageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                int iPageSize = 0;
                if (!int.TryParse(sPageSize, out iPageSize))
                {
                    return new ToResultJson(0, "990002");
                }

                var recordCount = 0;

                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                //取当页数据
                var staffCommissionDetail = _CService.GetStaffCommissionDetailListPage(iPageIndex, iPageSize, paramDto, out recordCount);

                // The page is returned under staffCommissionDetail, the same key
                // GetSalesCardDetailListPage uses, so a client can read both responses alike.
                return new ToResultJson(1, "000000", "操作成功", new { recordCount = recordCount, staffCommissionDetail = staffCommissionDetail });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取销售卡销售提成明细列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetSalesCardDetailListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Parsing and paging match GetStaffCommissionDetailListPage, with the same
                // StaffAchievementSearchDto.
                var postData = (Dictionary<string, string>)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(Dictionary<string, string>));

                var paramDto = postData.ConvertToEntity<StaffAchievementSearchDto>();
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string sPageIndex = string.Empty;
                string sPageSize = string.Empty;
                //页码
                if (!postData.TryGetValue("page", out sPageIndex) || string.IsNullOrEmpty(sPageIndex))
                {
                    sPageIndex = "1";
                }
                //每页显示数量
                if (!postData.TryGetValue("rows", out sPageSize) || string.IsNullOrEmpty(sPageSize))
                {
                    sPageSize = "20";
                }
                int iPageIndex = 0;
                if (!int.TryParse(sPageIndex, out iPageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                int iPageSize = 0;
                if (!int.TryParse(sPageSize, out iPageSize))
                {
                    return new ToResultJson(0, "990002");
                }

                var recordCount = 0;

                // This call also takes the DTO before the out count, like the other
                // achievement-based queries in this file.
                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                //取当页数据
                var staffCommissionDetail = _CService.GetSalesCardDetailListPage(iPageIndex, iPageSize, paramDto, out recordCount);

                return new ToResultJson(1, "000000", "操作成功", new { recordCount = recordCount, staffCommissionDetail = staffCommissionDetail });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 导出工作人员业绩报表列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffAchievementReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //是否有正在执行中的任务
                var _DoTaskLogService = new DoTaskLogService(_WorkContext);
                // It passes (1, 112), shared with ExportStaffCommissionDetail_Plan, so the
                // running-task check treats these two exports alike.
                bool isHasTask = _DoTaskLogService.HasTask(1, 112);
                if (isHasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                var paramDto = (StaffAchievementSearchDto)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(StaffAchievementSearchDto));
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                //导出时间范围
                string sTime = "";
                // This DTO's range fields are StartTime and EndTime, not STime and ETime;
                // otherwise the label rules are the same as in the other exports.
                if (paramDto.StartTime > 0 && paramDto.EndTime > 0)
                {
                    sTime = "时间范围：" + paramDto.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + paramDto.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.StartTime > 0)
                {
                    sTime = "时间范围：" + paramDto.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.EndTime > 0)
                {
                    sTime = "时间范围：" + paramDto.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    sTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                // The result of ExportStaffCommissionLog_Plan is returned unchanged.
                return _CService.ExportStaffCommissionLog_Plan(paramDto, sTime);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

        }

        /// <summary>
        /// 导出员工提成明细导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffCommissionDetail_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //是否有正在执行中的任务
                var _DoTaskLogService = new DoTaskLogService(_WorkContext);
                // This is the same (1, 112) check as ExportStaffAchievementReport_Plan.
                bool isHasTask = _DoTaskLogService.HasTask(1, 112);
                if (isHasTask)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                var paramDto = (StaffAchievementSearchDto)JsonConvert.DeserializeObject(Request.Properties["ApiActionParameters"].ToString(),
                    typeof(StaffAchievementSearchDto));
                if (paramDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                //导出时间范围
                string sTime = "";
                // The label is built from StartTime and EndTime, with the server's current date
                // when neither is positive.
                if (paramDto.StartTime > 0 && paramDto.EndTime > 0)
                {
                    sTime = "时间范围：" + paramDto.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + paramDto.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.StartTime > 0)
                {
                    sTime = "时间范围：" + paramDto.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (paramDto.EndTime > 0)
                {
                    sTime = "时间范围：" + paramDto.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    sTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                StaffCommissionLogService _CService = new StaffCommissionLogService(_WorkContext);
                // The service result is returned unchanged, and any exception thrown before or
                // during this call ends in the catch below.
                return _CService.ExportStaffCommissionDetail_Plan(paramDto, sTime);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
    }
}

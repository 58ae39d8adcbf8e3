/*
 * Serves the statistics report endpoints for fuel-sale records, returns, category sales, payment
 * channels and gifts, plus a lookup of one consumption order's detail. Each action reads the work
 * context and a JSON parameter string from the request properties, turns the JSON into a
 * report-specific search DTO, and passes it to OilsOrderService or OrderLogService built from that
 * context. Page actions also read page and rows from the same JSON as strings, and attach a
 * summary only to a first page that has rows. Export actions first ask DoTaskLogService whether a
 * background report task of the same source is running, then build a date label and return
 * whatever the service's export call returns. Every action assigns the shared _WorkContext field
 * before creating a service, and any exception inside a try block is rethrown as
 * CustomValidException with code 009901.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Newtonsoft.Json;
using log4net;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 统计报表
    /// </summary>
    public partial class StatisticalReportController : ApiController
    {

        /// <summary>
        /// 加油记录报表
        /// 正常交易|加油|返油|撤销
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetOilReportPage([FromBody]string param_style)
        {
            // Each action begins by casting the ApiWorkContext request property and storing it in
            // the shared _WorkContext field. The services created below are built from this field,
            // so this step must come first. A stored null gives status 0 with code 009901.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The search parameters come as a JSON string in the ApiActionParameters request
            // property. The same text is parsed twice: once into the typed search DTO, and once
            // into a string dictionary for the paging values.
            var jsonData = Request.Properties["ApiActionParameters"].ToString();
            var searchDto = JsonConvert.DeserializeObject<OrderOilReportSearchDto>(jsonData);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Page and rows are read as raw strings from the JSON, not from the DTO. These parsing
            // steps come before the try block, so an exception thrown here is not wrapped in
            // CustomValidException.
            var oDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            string page = string.Empty;
            string rows = string.Empty;
            int pageValue = 0;
            int rowValue = 0;
            // A missing or empty page becomes "1" and a missing or empty rows becomes "20". A
            // value that is present but not numeric is rejected below. For example,
            // {"page":"2","rows":"abc"} returns code 990002, and a non-numeric page returns 990001
            // before rows is checked.
            if (!oDictionary.TryGetValue("page", out page) || string.IsNullOrEmpty(page)) page = "1";
            if (!oDictionary.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
            if (!int.TryParse(page, out pageValue))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out rowValue))
            {
                return new ToResultJson(0, "990002");
            }
            try
            {
                // count is set through the out parameter of GetOilsReportList, and PageList holds
                // the rows for the requested page and row count.
                var count = 0;
                var orderService = new OilsOrderService(_WorkContext);
                var PageList = orderService.GetOilsReportList(pageValue, rowValue, out count, searchDto);

                #region 汇总查询 GetSumInfo

                OrderLogSumDto SumDto = null;
                // The summary is built only for page 1, and only when that page has rows. For any
                // later page, or an empty first page, SumData is sent as null, so a client sees
                // totals only in the first-page response.
                if (pageValue == 1)
                {
                    if (PageList != null && PageList.Count > 0)
                    {
                        // All eight totals start at zero. If the summary query returns nothing, a
                        // summary of zeros is still sent instead of null.
                        SumDto = new OrderLogSumDto();
                        SumDto.totalTotalMoney = decimal.Zero;
                        SumDto.totalActivityAmount = decimal.Zero;
                        SumDto.totalSingleAmount = decimal.Zero;
                        SumDto.totalZeroAmount = decimal.Zero;
                        SumDto.totalRebateMoney = decimal.Zero;
                        SumDto.totalPayMoney = decimal.Zero;
                        SumDto.totalCouponAmount = decimal.Zero;
                        SumDto.totalNumber = decimal.Zero;
                        // GetOilsSumInfo receives only the search DTO and no page values, so its
                        // totals are not limited to the rows shown on this page.
                        var GoodsList = orderService.GetOilsSumInfo(searchDto);

                        if (GoodsList != null && GoodsList.Any())
                        {
                            // TotalMoney, RebateMoney, PayMoney and Number are strings in the
                            // summary rows. Each is parsed with decimal.Parse under the current
                            // culture before summing; for example, TotalMoney values "12.50" and
                            // "7.50" give 20.00. A null or non-numeric string throws, and the
                            // catch below turns that into CustomValidException.
                            var totalTotalMoneyArray = Array.ConvertAll(GoodsList.Select(it => it.TotalMoney).ToArray(), it => decimal.Parse(it));
                            var totalRebateMoneyArray = Array.ConvertAll(GoodsList.Select(it => it.RebateMoney).ToArray(), it => decimal.Parse(it));
                            var totalPayMoneyArray = Array.ConvertAll(GoodsList.Select(it => it.PayMoney).ToArray(), it => decimal.Parse(it));
                            var totalNumberArray = Array.ConvertAll(GoodsList.Select(it => it.Number).ToArray(), it => decimal.Parse(it));
                            SumDto.totalTotalMoney = totalTotalMoneyArray.Sum();
                            // ActivityAmount, SingleAmount, ZeroAmount and CouponAmount are summed
                            // as they are, with no string parsing.
                            SumDto.totalActivityAmount = GoodsList.Sum(it => it.ActivityAmount);
                            SumDto.totalSingleAmount = GoodsList.Sum(it => it.SingleAmount);
                            SumDto.totalZeroAmount = GoodsList.Sum(it => it.ZeroAmount);
                            SumDto.totalRebateMoney = totalRebateMoneyArray.Sum();
                            SumDto.totalPayMoney = totalPayMoneyArray.Sum();
                            SumDto.totalCouponAmount = GoodsList.Sum(it => it.CouponAmount);
                            SumDto.totalNumber = totalNumberArray.Sum();
                        }
                    }
                }
                #endregion

                // The paged report responses share one shape: status 1, code 000000, and data
                // holding Count, Page and SumData.
                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        Count = count,
                        Page = PageList,
                        SumData = SumDto,
                    }
                };
            }
            catch (Exception ex)
            {
                // Any exception in the try, including a failed decimal.Parse in the summary, is
                // rethrown as CustomValidException with code 009901. Only the caught exception's
                // InnerException is passed on, so that argument is null when the failure had no
                // inner exception.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 加油记录导出 计划任务
        /// 正常交易|加油|返油|撤销
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportOilRecord_Plan([FromBody]string param_style)
        {
            // This export action only checks for a running task, builds a date label, and returns
            // the result of ExportOilsReportList_Plan unchanged.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            //判断是否已存在导出任务
            var TaskService = new DoTaskLogService(_WorkContext);
            // Only one task per export source may be in progress. If DoTaskLogService reports a
            // 后台报表 task for 加油记录导出, the call fails with code 009901 and a message asking the user
            // to wait. This check runs before the parameters are parsed, so even a malformed
            // request gets the busy response while such a task exists.
            if (TaskService.HasTask((int)DoTaskType.后台报表, (int)DoTaskSource.加油记录导出))
                return new ToResultJson()
                {
                    status = (int)ResultStatus.fail,
                    code = "009901",
                    msg = "已存在进行中的任务，请等待完成"
                };
            // No paging is read here; the whole search DTO goes to the export.
            var jsonData = Request.Properties["ApiActionParameters"].ToString();
            var searchDto = JsonConvert.DeserializeObject<OrderOilReportSearchDto>(jsonData);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                string timeContent = "";
                // The label depends on which bounds are set, where a value of 0 or less counts as
                // unset. Both bounds give "start - end", one bound gives just that date, and
                // neither gives today's date under the export-time prefix. For example, STime set
                // with ETime 0 yields 消费时间： followed by the start date only.
                if (searchDto.STime > 0 && searchDto.ETime > 0)
                {
                    // Both bounds are formatted as yyyy年MM月dd日, so only the day part of each bound
                    // appears in the label.
                    timeContent = "消费时间：" + searchDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.STime > 0)
                {
                    timeContent = "消费时间：" + searchDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.ETime > 0)
                {
                    timeContent = "消费时间：" + searchDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    // With no bounds set, the label uses the server's local date from
                    // DateTime.Now.
                    timeContent = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OilsOrderService orderService = new OilsOrderService(_WorkContext);
                // The service's ToResultJson is returned as it is, so its status and code decide
                // what the client sees.
                return orderService.ExportOilsReportList_Plan(searchDto, timeContent);
            }
            catch (Exception ex)
            {
                // Same wrapping as the page actions: code 009901 with the caught exception's
                // InnerException.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 退货记录报表
        /// 退货
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReturnReportPage([FromBody]string param_style)
        {
            // Same context check, double JSON parse, page defaults of 1 and 20 and 990001/990002
            // codes as the fuel report, but with ReturnReportSearchDto and OrderLogService.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var jsonData = Request.Properties["ApiActionParameters"].ToString();
            var searchDto = JsonConvert.DeserializeObject<ReturnReportSearchDto>(jsonData);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            var oDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            string page = string.Empty;
            string rows = string.Empty;
            int pageValue = 0;
            int rowValue = 0;
            if (!oDictionary.TryGetValue("page", out page) || string.IsNullOrEmpty(page)) page = "1";
            if (!oDictionary.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
            if (!int.TryParse(page, out pageValue))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out rowValue))
            {
                return new ToResultJson(0, "990002");
            }
            try
            {
                var count = 0;
                var orderService = new OrderLogService(_WorkContext);
                // GetReturnReportList sets count through its out parameter and returns the
                // requested page of return rows.
                var PageList = orderService.GetReturnReportList(pageValue, rowValue, out count, searchDto);

                #region 汇总查询 GetSumInfo

                SumOrderGoodsDto SumDto = null;
                // As in the fuel report, totals are fetched only for page 1 when that page has
                // rows; otherwise SumData is null.
                if (pageValue == 1)
                {
                    if (PageList != null && PageList.Count > 0)
                    {
                        SumDto = new SumOrderGoodsDto();
                        SumDto.sumDiscountPrice = "0.00";
                        SumDto.sumNumber = "0.00";
                        SumDto.sumTotalMoney = "0.00";
                        // SumData becomes whatever GetSumReturnInfo returns. It receives only the
                        // search DTO, so its totals do not depend on page or rows.
                        SumDto = orderService.GetSumReturnInfo(searchDto);
                    }
                }
                #endregion

                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        Count = count,
                        Page = PageList,
                        SumData = SumDto,
                    }
                };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 退货记录导出 计划任务 
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportReturnRecord_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            //判断是否已存在导出任务
            var TaskService = new DoTaskLogService(_WorkContext);
            // Busy check for the 退货记录导出 source. As in the fuel export, it runs before the
            // parameters are parsed.
            if (TaskService.HasTask((int)DoTaskType.后台报表, (int)DoTaskSource.退货记录导出))
                return new ToResultJson()
                {
                    status = (int)ResultStatus.fail,
                    code = "009901",
                    msg = "已存在进行中的任务，请等待完成"
                };
            var jsonData = Request.Properties["ApiActionParameters"].ToString();
            var searchDto = JsonConvert.DeserializeObject<ReturnReportSearchDto>(jsonData);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                string timeContent = "";
                // Same label rules as the fuel export, using the 消费时间 prefix for set bounds and
                // the export-time prefix with today's date when neither is set.
                if (searchDto.STime > 0 && searchDto.ETime > 0)
                {
                    timeContent = "消费时间：" + searchDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.STime > 0)
                {
                    timeContent = "消费时间：" + searchDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.ETime > 0)
                {
                    timeContent = "消费时间：" + searchDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    timeContent = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OrderLogService orderService = new OrderLogService(_WorkContext);
                // ExportReturnReportList_Plan receives the DTO and the label, and its result is
                // returned directly.
                return orderService.ExportReturnReportList_Plan(searchDto, timeContent);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 分类销售报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSumGoodsReportPage([FromBody]string param_style)
        {
            // Category sales follow the same pattern as the return report, using
            // SumGoodsReportSearchDto: context check, double JSON parse, and page defaults of 1
            // and 20.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var jsonData = Request.Properties["ApiActionParameters"].ToString();
            var searchDto = JsonConvert.DeserializeObject<SumGoodsReportSearchDto>(jsonData);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            var oDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            string page = string.Empty;
            string rows = string.Empty;
            int pageValue = 0;
            int rowValue = 0;
            if (!oDictionary.TryGetValue("page", out page) || string.IsNullOrEmpty(page)) page = "1";
            if (!oDictionary.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
            if (!int.TryParse(page, out pageValue))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out rowValue))
            {
                return new ToResultJson(0, "990002");
            }
            try
            {
                var count = 0;
                var orderService = new OrderLogService(_WorkContext);
                // GetSumGoodsReportList sets count and returns the requested page of category
                // rows.
                var PageList = orderService.GetSumGoodsReportList(pageValue, rowValue, out count, searchDto);

                #region 汇总查询 GetSumInfo

                SumOrderGoodsDto SumDto = null;
                // Totals are built only for a first page that has rows. Later pages and empty
                // results send SumData as null.
                if (pageValue == 1)
                {
                    if (PageList != null && PageList.Count > 0)
                    {
                        SumDto = new SumOrderGoodsDto();
                        SumDto.sumDiscountPrice = "0.00";
                        SumDto.sumNumber = "0.00";
                        SumDto.sumTotalMoney = "0.00";
                        // GetSumGoodsInfo receives only the search DTO, so its totals cover the
                        // whole search, not just this page.
                        SumDto = orderService.GetSumGoodsInfo(searchDto);
                    }
                }
                #endregion

                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        Count = count,
                        Page = PageList,
                        SumData = SumDto,
                    }
                };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 分类销售报表导出 计划任务 
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportSumGoodsRecord_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            //判断是否已存在导出任务
            var TaskService = new DoTaskLogService(_WorkContext);
            // Busy check for the 分类销售表导出 source, made before any parameter is parsed.
            if (TaskService.HasTask((int)DoTaskType.后台报表, (int)DoTaskSource.分类销售表导出))
                return new ToResultJson()
                {
                    status = (int)ResultStatus.fail,
                    code = "009901",
                    msg = "已存在进行中的任务，请等待完成"
                };
            var jsonData = Request.Properties["ApiActionParameters"].ToString();
            var searchDto = JsonConvert.DeserializeObject<SumGoodsReportSearchDto>(jsonData);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                string timeContent = "";
                // Label rules match the other consumption-time exports: both bounds, one bound, or
                // today's date.
                if (searchDto.STime > 0 && searchDto.ETime > 0)
                {
                    timeContent = "消费时间：" + searchDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.STime > 0)
                {
                    timeContent = "消费时间：" + searchDto.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.ETime > 0)
                {
                    timeContent = "消费时间：" + searchDto.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    timeContent = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OrderLogService orderService = new OrderLogService(_WorkContext);
                // The result of ExportSumGoodsReportList_Plan is returned unchanged.
                return orderService.ExportSumGoodsReportList_Plan(searchDto, timeContent);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// Returns the payment-channel list for a time range, with no paging and no summary. The
        /// JSON must contain both the STime and ETime keys. Only their presence is checked, not
        /// their values, so {"STime":"","ETime":"0"} passes this check and goes on to
        /// ConvertToEntity.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPayTypeList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            try
            {
                var jsonData = Request.Properties["ApiActionParameters"].ToString();
                var resultDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
                // The key lookup uses the dictionary's default string comparison, so keys such as
                // stime or etime count as missing and return 009901 with a missing-parameter
                // message.
                if (!resultDictionary.Keys.Contains("STime") || !resultDictionary.Keys.Contains("ETime"))
                {
                    return new ToResultJson(0, "009901", "缺少必要的参数");
                }
                // The string dictionary is mapped to PayTypeSearchDto by ConvertToEntity, not by a
                // second JSON deserialization as in the other actions.
                var entity = resultDictionary.ConvertToEntity<PayTypeSearchDto>();

                var response = new OrderLogService(_WorkContext).PayTypeList(entity);
                // The service result is sent as data, with status 1, code 000000 and message 操作成功.
                return new ToResultJson(1, "000000", "操作成功", response);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// Schedules the payment-channel export. Here the busy check and the parsing both sit
        /// inside the try block, and a running task is reported through the (status, code, message)
        /// constructor with status 0.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportPayType_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            try
            {
                //判断是否已存在导出任务
                var taskService = new DoTaskLogService(_WorkContext);
                // Busy check for the 支付通道导出 source, made before the JSON is read.
                if (taskService.HasTask((int)DoTaskType.后台报表, (int)DoTaskSource.支付通道导出))
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");

                var jsonData = Request.Properties["ApiActionParameters"].ToString();
                // The DTO is deserialized directly. The label uses the 时间范围 prefix instead of
                // 消费时间, with the same choice between both bounds, one bound, or today's date.
                var entity = JsonConvert.DeserializeObject<PayTypeSearchDto>(jsonData);
                string timeContent = "";
                if (entity.STime > 0 && entity.ETime > 0)
                {
                    timeContent = "时间范围：" + entity.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + entity.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (entity.STime > 0)
                {
                    timeContent = "时间范围：" + entity.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (entity.ETime > 0)
                {
                    timeContent = "时间范围：" + entity.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    timeContent = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OrderLogService orderService = new OrderLogService(_WorkContext);
                // ExportPayTypeList_Plan receives the DTO and label, and its result is returned
                // unchanged.
                return orderService.ExportPayTypeList_Plan(entity, timeContent);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 赠送记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGiftReportList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            // Gift records follow the paged-report pattern, but here all parsing is inside the try
            // block, so JSON errors are also rethrown as CustomValidException with code 009901.
            try
            {
                var jsonData = Request.Properties["ApiActionParameters"].ToString();
                var searchDto = JsonConvert.DeserializeObject<GiftReportSearchDto>(jsonData);
                if (searchDto == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var oDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
                string page = string.Empty;
                string rows = string.Empty;
                int pageValue = 0;
                int rowValue = 0;
                // Same defaults as the other page reports: page "1" and rows "20" when missing or
                // empty.
                if (!oDictionary.TryGetValue("page", out page) || string.IsNullOrEmpty(page)) page = "1";
                if (!oDictionary.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
                if (!int.TryParse(page, out pageValue))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out rowValue))
                {
                    return new ToResultJson(0, "990002");
                }

                var count = 0;
                var orderService = new OrderLogService(_WorkContext);
                // GetGiftReportList sets count and returns the requested page of gift rows.
                var PageList = orderService.GetGiftReportList(pageValue, rowValue, out count, searchDto);

                #region 汇总查询 GetSumInfo

                SumOrderGoodsDto SumDto = null;
                // Totals come only with a first page that has rows. They are taken from
                // GetSumGiftInfo, which receives the search DTO without page values.
                if (pageValue == 1)
                {
                    if (PageList != null && PageList.Count > 0)
                    {
                        SumDto = new SumOrderGoodsDto();
                        SumDto.sumDiscountPrice = "0.00";
                        SumDto.sumNumber = "0.00";
                        SumDto.sumTotalMoney = "0.00";
                        SumDto = orderService.GetSumGiftInfo(searchDto);
                    }
                }
                #endregion

                // The response uses the four-argument constructor with message 操作成功, and data has
                // the same Count, Page and SumData shape as the other page reports.
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    Count = count,
                    Page = PageList,
                    SumData = SumDto,
                });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// Schedules the gift-record export in three steps: a busy check for 赠送记录导出, a null check
        /// on the DTO, and a label with the 时间范围 prefix as in the payment-channel export.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportGiftReport_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            try
            {
                //判断是否已存在导出任务
                var taskService = new DoTaskLogService(_WorkContext);
                if (taskService.HasTask((int)DoTaskType.后台报表, (int)DoTaskSource.赠送记录导出))
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");

                var jsonData = Request.Properties["ApiActionParameters"].ToString();
                var entity = JsonConvert.DeserializeObject<GiftReportSearchDto>(jsonData);
                // A null DTO, such as from JSON text that is just null, returns 009901 before the
                // service is called.
                if (entity == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string timeContent = "";
                if (entity.STime > 0 && entity.ETime > 0)
                {
                    timeContent = "时间范围：" + entity.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + entity.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (entity.STime > 0)
                {
                    timeContent = "时间范围：" + entity.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (entity.ETime > 0)
                {
                    timeContent = "时间范围：" + entity.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    timeContent = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OrderLogService orderService = new OrderLogService(_WorkContext);
                // ExportGiftReportList_Plan receives the DTO and label, and its result is returned
                // unchanged.
                return orderService.ExportGiftReportList_Plan(entity, timeContent);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 消费订单详情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindConsumptionOrderDetail([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            try
            {
                // Only the OrderID key is read from the parameters; any other keys in the JSON are
                // ignored.
                var resultDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string OrderID = string.Empty;
                // TryGetValue leaves OrderID null when the key is missing. The whitespace check
                // below therefore treats a missing, empty or blank ID the same way, each returning
                // 009901 with the missing order ID message.
                resultDictionary.TryGetValue("OrderID", out OrderID);
                if (string.IsNullOrWhiteSpace(OrderID))
                {
                    return new ToResultJson(0, "009901", "缺少必要的参数:订单ID");
                }
                var orderService = new OrderLogService(_WorkContext);
                // The ID is passed on as the string it arrived as, and the detail is returned as
                // data in the form the service gives it.
                var orderDetail = orderService.GetDetail(OrderID);

                return new ToResultJson(1, "000000", "操作成功", orderDetail);
            }
            catch (Exception ex)
            {
                // Failures from parsing or from GetDetail are rethrown as CustomValidException
                // with code 009901.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }



    }
}

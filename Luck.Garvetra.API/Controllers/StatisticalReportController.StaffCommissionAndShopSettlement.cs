/*
 * Serves the staff-commission, sales-detail, recharge-detail, shift-handover and shop-settlement
 * report actions of the statistical report controller. Each action first takes the
 * ChainWorkContext from the request properties and stores it in the controller's _WorkContext
 * field, which every service below receives in its constructor. It then reads its filter JSON from
 * the ApiActionParameters request property, not from the param_style body argument. Paged queries
 * default page to 1 and rows to 20 and wrap the service result with its total. Export actions
 * ending in _Plan refuse to start while DoTaskLogService reports a task of their type, build a
 * Chinese time-range caption, and return the service's own ToResultJson.
 */
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.Statistics;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.DTO.Statistics;
using Luck.Common.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers {
    /// <summary>
    /// 统计报表
    /// </summary>
    public partial class StatisticalReportController : ApiController {

        /// <summary>
        /// Starts the sales-card payment detail export. It stops if an export of the same kind is
        /// already in progress, and otherwise hands the search filter and a caption describing its
        /// time range to StaffCommissionLogService.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportSalesCardDetail_Plan([FromBody]string param_style)
        {
            // The context comes from the request properties. When it is null the action answers
            // Status 0, Code 009901 and never reaches a service.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                var dotaskLog = new DoTaskLogService(_WorkContext);

                // HasTask is asked about the sales-card payment export type. A true result ends
                // the request with 009901 and a "task in progress, please wait" message, so a
                // second export of this type cannot start while one is pending.
                var flag = dotaskLog.HasTask(1, Luck.Garvetra.Domain.PublicAggregate.DoTaskLogEnums.TaskTypes.导出销售卡支付明细);
                if (flag)
                {
                    return new ToResultJson { Status = 0, Code = "009901", Message = "已存在进行中的任务，请等待完成" };
                }


                // Unlike the dictionary-based actions, this one deserializes the parameter JSON
                // straight into StaffAchievementSearchDto. Its StartTime and EndTime fields drive
                // the caption below.
                var searchParams = JsonConvert.DeserializeObject<StaffAchievementSearchDto>(Request.Properties["ApiActionParameters"].ToString());


                // JsonConvert yields null when the parameter text is the JSON literal null, so
                // this check returns 009901 instead of dereferencing the DTO.
                if (searchParams == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }


                // Caption rules. When both times are positive the caption is "时间范围：" followed by
                // both dates formatted as yyyy年MM月dd日 and joined by " - ". When only one time is
                // positive, that single date is shown. When neither is positive, the caption is
                // "导出时间:" with today's date. A zero StartTime and a positive EndTime therefore
                // show only the end date.
                string saleTimeStr = "";
                if (searchParams.StartTime > 0 && searchParams.EndTime > 0)
                {
                    saleTimeStr = "时间范围：" + searchParams.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchParams.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    if (searchParams.StartTime > 0)
                    {
                        saleTimeStr = "时间范围：" + searchParams.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else if (searchParams.EndTime > 0)
                    {
                        saleTimeStr = "时间范围：" + searchParams.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else
                    {
                        saleTimeStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                    }
                }

                // The service builds the whole response, so any status or code it sets reaches the
                // caller unchanged.
                return new StaffCommissionLogService(_WorkContext).ExportSalesCardDetail_Plan(searchParams, saleTimeStr);
            }
            catch (Exception ex)
            {
                // Any failure inside the try is rethrown as CustomValidException with code 009901.
                // Only ex.InnerException is passed on, so an exception that has no inner exception
                // carries null here.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }




        /// <summary>
        /// 查询充值详情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindRechargeCountDetail([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                // Newtonsoft builds the dictionary with the default ordinal comparer, so key
                // lookups are case-sensitive. This action reads "OrderCode", while the detail
                // report below reads "orderCode".
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string orderCode = string.Empty;
                // TryGetValue sets orderCode to null when the key is absent, replacing the
                // string.Empty initializer. The whitespace check below catches both null and blank
                // values.
                parameters.TryGetValue("OrderCode", out orderCode);

                if (string.IsNullOrWhiteSpace(orderCode))
                {
                    // A missing or blank order code returns 009904 rather than the generic 009901
                    // used elsewhere.
                    return new ToResultJson { Status = 0, Code = "009904", Message = "订单ID不能为空" };
                }

                var detail = new RechargeCountOrderService(_WorkContext).GetDetail(orderCode);

                // On success the detail object from RechargeCountOrderService is returned as Data
                // with Status 1 and Code 000000.
                return new ToResultJson() { Status = 1, Code = "000000", Message = "", Data = detail };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 销售明细-会员充值
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStaffGoodsDetailPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The same dictionary feeds both ConvertToEntity, for the filter DTO, and the page
                // and rows lookups below. The paging keys and the filter fields share one JSON
                // object.
                var searchParams = parameters.ConvertToEntity<StaffCommissionReportSearchDto>();

                if (searchParams == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }

                string pageIndex = string.Empty;//当前页码
                string pageSize = string.Empty;//每页数量
                int curIndex = 0;
                int curSize = 0;

                // Paging defaults. A missing or empty "page" becomes "1" and a missing or empty
                // "rows" becomes "20". With {"rows":"50"} the query runs on page 1 with 50 rows. A
                // value such as "0" is kept and passed to the service as 0.
                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                // Non-numeric text fails TryParse. An unparsable page returns 990001 and an
                // unparsable rows value returns 990002, so a caller can tell the two apart.
                if (!int.TryParse(pageIndex, out curIndex))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out curSize))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                int total = 0;
                var service = new StaffCommissionLogService(_WorkContext);

                // The service fills total through the out parameter alongside the returned page.
                // Total is the count that is reported to the caller.
                var list = service.StaffGoodsDetailPageList(curIndex, curSize, out total, searchParams);

               
                 SumOrderGoodsDto info = null;
 
                 // The summary row is fetched only for page 1 with a non-empty list. Later pages
                 // and empty results return info as null, and the query for the sum runs once per
                 // result set.
                 if (curIndex == 1 && list != null && list.Count > 0)
                {
                    info = new SumOrderGoodsDto();
                    // GetSumStaffGoodsDetailInfo receives the full filter without paging, so its
                    // totals cover every matching row, not just this page.
                    info= service.GetSumStaffGoodsDetailInfo(searchParams);
                }

                // The anonymous object serializes as {total, list, info}. Renaming these locals
                // changes the JSON property names clients read.
                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, list,info } };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }



        /// <summary>
        ///  服务提成-销售明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffGoodsDetailList_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                var dotaskLog = new DoTaskLogService(_WorkContext);

                // The in-progress check uses the product sales-detail staff-commission export
                // type. Exports of other types do not block this one.
                var flag = dotaskLog.HasTask(1, Luck.Garvetra.Domain.PublicAggregate.DoTaskLogEnums.TaskTypes.导出销售明细_员工提成_产品);
                if (flag)
                {
                    return new ToResultJson { Status = 0, Code = "009901", Message = "已存在进行中的任务，请等待完成" };
                }

                // This DTO carries its range as STime and ETime rather than StartTime and EndTime.
                // The caption below reads those fields.
                var searchParams = JsonConvert.DeserializeObject<StaffCommissionReportSearchDto>(Request.Properties["ApiActionParameters"].ToString());

                if (searchParams == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }

                string saleTimeStr = "";
                // The caption follows the same rules as the sales-card export: both dates, one
                // date, or today's export date when neither is positive.
                if (searchParams.STime > 0 && searchParams.ETime > 0)
                {
                    saleTimeStr = "时间范围：" + searchParams.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchParams.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    if (searchParams.STime > 0)
                    {
                        saleTimeStr = "时间范围：" + searchParams.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else if (searchParams.ETime > 0)
                    {
                        saleTimeStr = "时间范围：" + searchParams.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else
                    {
                        saleTimeStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                    }
                }


                // Both the filter and the caption go to StaffCommissionLogService, which returns
                // the finished response.
                return new StaffCommissionLogService(_WorkContext).ExportStaffGoodsDetailList_Plan(searchParams, saleTimeStr);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }



        /// <summary>
        ///  销售提成-会员充值
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson StaffCommissionReport([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {

                // The service fills total through its out parameter. The zero here is only the
                // value before that call.
                int total = 0;
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                //门店Id
                string shopId = string.Empty;
                string startCreateTime = string.Empty;
                string endCreateTime = string.Empty;
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int index = 0;
                int size = 0;
                string staffId = string.Empty;
                string staffType = string.Empty;

                // Each absent key leaves its variable null, not string.Empty. Null values are what
                // reach the service when a filter is omitted.
                parameters.TryGetValue("shopId", out shopId);
                parameters.TryGetValue("startCreateTime", out startCreateTime);
                parameters.TryGetValue("endCreateTime", out endCreateTime);
                parameters.TryGetValue("staffId", out staffId);
                parameters.TryGetValue("staffType", out staffType);


                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out index))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out size))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                long STime = 0;
                long ETime = 0;
                // With no start and no end, the query covers today. The yyyyMMdd digits are
                // followed by 000000 and by 235959, giving the first and last second of the
                // current day as yyyyMMddHHmmss numbers.
                if (string.IsNullOrWhiteSpace(startCreateTime) && string.IsNullOrWhiteSpace(endCreateTime))
                {
                    STime = long.Parse(DateTime.Now.ToString("yyyyMMdd") + "000000");
                    ETime = long.Parse(DateTime.Now.ToString("yyyyMMdd") + "235959");
                }
                else
                {
                    // If only one bound is supplied, or either is non-numeric, long.Parse throws.
                    // The catch below then answers 009901, so callers must send both bounds or
                    // neither.
                    STime = long.Parse(startCreateTime);
                    ETime = long.Parse(endCreateTime);
                }

                var staffCommissionStatisticsService = new StaffCommissionStatisticsService(_WorkContext);

                // The shop, staff and staff type strings are passed as read and may be null. Only
                // the times are converted to longs.
                var dic = staffCommissionStatisticsService.StaffCommissionReport(shopId, STime, ETime, staffId, staffType, index, size, out total);
                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, dic } };
            }
            catch (Exception ex)
            {
                // This action and the ones below answer a 009901 result on any exception instead
                // of rethrowing, so the caller gets a normal response with no error detail.
                return new ToResultJson { Status = 0, Code = "009901" };
            }
        }

        /// <summary>
        ///  服务提成-提成明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffWheelPoint_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                int total = 0;
                var dotaskLog = new DoTaskLogService(_WorkContext);

                // The in-progress check uses the service-commission detail export type.
                var flag = dotaskLog.HasTask(1, Luck.Garvetra.Domain.PublicAggregate.DoTaskLogEnums.TaskTypes.服务提成_提成明细);
                if (flag)
                {
                    return new ToResultJson { Status = 0, Code = "009901", Message = "已存在进行中的任务，请等待完成" };
                }

                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                //门店Id
                string shopId = string.Empty;
                string startCreateTime = string.Empty;
                string endCreateTime = string.Empty;
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int index = 0;
                int size = 0;
                string staffId = string.Empty;
                string staffType = string.Empty;

                parameters.TryGetValue("shopId", out shopId);
                parameters.TryGetValue("startCreateTime", out startCreateTime);
                parameters.TryGetValue("endCreateTime", out endCreateTime);
                parameters.TryGetValue("staffId", out staffId);
                parameters.TryGetValue("staffType", out staffType);


                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out index))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out size))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                long STime = 0;
                long ETime = 0;
                // The same today-or-both rule as the report query applies. A single bound throws
                // and ends in the 009901 result from the catch.
                if (string.IsNullOrWhiteSpace(startCreateTime) && string.IsNullOrWhiteSpace(endCreateTime))
                {
                    STime = long.Parse(DateTime.Now.ToString("yyyyMMdd") + "000000");
                    ETime = long.Parse(DateTime.Now.ToString("yyyyMMdd") + "235959");
                }
                else
                {
                    STime = long.Parse(startCreateTime);
                    ETime = long.Parse(endCreateTime);
                }

                // The caption is built from a separate TryParse of the raw strings, not from STime
                // and ETime. With both inputs blank, the query covers today while the caption
                // reads "导出时间:" with today's date instead of a range.
                long startValue = 0;
                long endValue = 0;
                long.TryParse(startCreateTime, out startValue);
                long.TryParse(endCreateTime, out endValue);

                string saleTimeStr = "";
                // Because the query has already required both bounds whenever either is given, the
                // single-date branches below are reached only for values that parse to zero or
                // less.
                if (startValue > 0 && endValue > 0)
                {
                    saleTimeStr = "时间范围：" + startValue.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + endValue.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    if (startValue > 0)
                    {
                        saleTimeStr = "时间范围：" + startValue.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else if (endValue > 0)
                    {
                        saleTimeStr = "时间范围：" + endValue.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else
                    {
                        saleTimeStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                    }
                }



                // The service performs the export with the numeric range and the caption.
                var dto = new StaffCommissionStatisticsService(_WorkContext).ExportStaffCommission_Plan(shopId, STime, ETime, staffId, staffType, saleTimeStr);
                // The service's result is wrapped as dto inside a Status 1 response. The other
                // exports instead return the service's response directly.
                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, dto } };
            }
            catch (Exception ex)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
        }



        /// <summary>
        ///  服务提成-会员充值
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson StaffCommissionDetailReport([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                int total = 0;
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                //门店Id
                string shopId = string.Empty;
                string startCreateTime = string.Empty;
                string endCreateTime = string.Empty;
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int index = 0;
                int size = 0;
                string staffId = string.Empty;
                string staffType = string.Empty;
                string orderCode = string.Empty;

                parameters.TryGetValue("shopId", out shopId);
                parameters.TryGetValue("startCreateTime", out startCreateTime);
                parameters.TryGetValue("endCreateTime", out endCreateTime);
                parameters.TryGetValue("staffId", out staffId);
                // The staff type filter is read from the "assignType" key here, not from
                // "staffType" as in the summary report.
                parameters.TryGetValue("assignType", out staffType);
                parameters.TryGetValue("orderCode", out orderCode);

                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out index))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out size))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                // Start and end times are passed as the raw strings, possibly null. No default to
                // today applies in this action, so any range handling happens in the service.
                var dic = new StaffCommissionStatisticsService(_WorkContext).StaffCommissionDetailReport(shopId, startCreateTime, endCreateTime, staffId, orderCode, staffType, index, size, out total);
                decimal commissionNum = 0;
                // The commission sum is computed only for page 1 with a non-empty list, using the
                // same filters without paging. Otherwise commissionNum stays 0.
                if (index == 1 && dic != null && dic.Count > 0)
                {
                    commissionNum = new StaffCommissionStatisticsService(_WorkContext).SumCommission(shopId, startCreateTime, endCreateTime, staffId, orderCode, staffType);


                }
                // The response serializes as {total, dic, commissionNum}.
                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, dic, commissionNum } };
            }
            catch (Exception ex)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
        }






        /// <summary>
        /// 服务提成-提成明细导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStaffWheelPointDetail_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }

            try
            {
                var dotaskLog = new DoTaskLogService(_WorkContext);

                // This export is gated on its own task type, separate from the service-commission
                // detail export above.
                var flag = dotaskLog.HasTask(1, Luck.Garvetra.Domain.PublicAggregate.DoTaskLogEnums.TaskTypes.服务提成_提成明细明细);
                if (flag)
                {
                    return new ToResultJson { Status = 0, Code = "009901", Message = "已存在进行中的任务，请等待完成" };
                }
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                //门店Id
                string shopId = string.Empty;
                string startCreateTime = string.Empty;
                string endCreateTime = string.Empty;
                string staffId = string.Empty;
                string staffType = string.Empty;
                string orderCode = string.Empty;

                parameters.TryGetValue("shopId", out shopId);
                parameters.TryGetValue("startCreateTime", out startCreateTime);
                parameters.TryGetValue("endCreateTime", out endCreateTime);
                parameters.TryGetValue("staffId", out staffId);
                // As in the detail report, staffType comes from "assignType", and the order code
                // is read with the lower-case key "orderCode".
                parameters.TryGetValue("assignType", out staffType);
                parameters.TryGetValue("orderCode", out orderCode);


                // The date window follows the same rule as the other commission actions. Both
                // bounds blank means today, and one bound alone makes long.Parse throw into the
                // catch.
                long STime = 0;
                long ETime = 0;
                if (string.IsNullOrWhiteSpace(startCreateTime) && string.IsNullOrWhiteSpace(endCreateTime))
                {
                    STime = long.Parse(DateTime.Now.ToString("yyyyMMdd") + "000000");
                    ETime = long.Parse(DateTime.Now.ToString("yyyyMMdd") + "235959");
                }
                else
                {
                    STime = long.Parse(startCreateTime);
                    ETime = long.Parse(endCreateTime);
                }

                // The caption again uses independent TryParse results, so it reflects the raw
                // inputs rather than the defaulted window.
                long startValue = 0;
                long endValue = 0;
                long.TryParse(startCreateTime, out startValue);
                long.TryParse(endCreateTime, out endValue);

                string saleTimeStr = "";
                if (startValue > 0 && endValue > 0)
                {
                    saleTimeStr = "时间范围：" + startValue.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + endValue.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    if (startValue > 0)
                    {
                        saleTimeStr = "时间范围：" + startValue.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else if (endValue > 0)
                    {
                        saleTimeStr = "时间范围：" + endValue.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                    }
                    else
                    {
                        saleTimeStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                    }
                }
                // The service returns the export response directly, including its own status and
                // code.
                return new StaffCommissionStatisticsService(_WorkContext).ExportStaffCommissionDetail_Plan(shopId, STime, ETime, staffId, orderCode, staffType, saleTimeStr);
            }
            catch (Exception ex)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
        }

        /// <summary>
        /// 查询交班报表列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetUserShiftTurnoverStatisticsPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
            try
            {
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The filter DTO and the paging keys are read from the same dictionary, as in the
                // sales-detail page.
                var searchParam = parameters.ConvertToEntity<UserShiftFilterDto>();

                if (searchParam == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }

                string pageIndex = string.Empty;//当前页码
                string pageSize = string.Empty;//每页数量
                int curIndex = 0;
                int curSize = 0;

                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out curIndex))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out curSize))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                int total = 0;

                // This service takes the filter before the out total, unlike
                // StaffGoodsDetailPageList, which takes the out parameter first.
                var list = new UserShiftTurnoverStatisticsService(_WorkContext).GetUserShiftTurnoverStatisticsList(curIndex, curSize, searchParam, out total);

                // The response serializes as {total, list} with Status 1 and Code 000000.
                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, list } };

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }




        /// <summary>
        /// 导出交班报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportUserShiftTurnoverStatistics_Plan([FromBody]string param_style) {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
            try
            {

                var dotaskLog = new DoTaskLogService(_WorkContext);

                // The in-progress check uses the shift-handover report task type.
                var flag = dotaskLog.HasTask(1, Luck.Garvetra.Domain.PublicAggregate.DoTaskLogEnums.TaskTypes.交接班报表);
                if (flag)
                {
                    return new ToResultJson { Status = 0, Code = "009901", Message = "已存在进行中的任务，请等待完成" };
                }

                // The parameters are deserialized directly into UserShiftFilterDto, and a JSON
                // null returns 009901.
                var parameters = JsonConvert.DeserializeObject<UserShiftFilterDto>(Request.Properties["ApiActionParameters"].ToString());

                if (parameters == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }

                string saleTimeStr = "";
                // Only a full range produces a "交班时间：" caption. If either time is missing, the
                // caption falls back to "导出时间:" with today's date, with no single-date form.
                if (parameters.StartTime > 0 && parameters.EndTime > 0)
                {
                    saleTimeStr = "交班时间：" + parameters.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + parameters.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    saleTimeStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The filter and caption go to the export service, whose response is returned as
                // is.
                return new UserShiftTurnoverStatisticsService(_WorkContext).GetUserShiftTurnoverStatisticsByExport_Plan(parameters, saleTimeStr);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 重新打印交接班报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindUserWorkPrintInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
            try
            {
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string Id = string.Empty;

                // The key is the case-sensitive "Id". A missing or blank value returns 009904
                // before the service is called.
                parameters.TryGetValue("Id", out Id);

                if (string.IsNullOrWhiteSpace(Id))
                {
                    return new ToResultJson { Status = 0, Code = "009904", Message = "ID不能为空" };
                }

                // UserShiftRePrint builds the whole response for the given Id.
                return new UserShiftTurnoverStatisticsService(_WorkContext).UserShiftRePrint(Id);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 查询门店结算
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShopSettlementPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
            try
            {
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The settlement filter DTO and the paging keys share one dictionary.
                var searchParam = parameters.ConvertToEntity<ShopSettlementFilterDto>();

                if (searchParam == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }

                string pageIndex = string.Empty;//当前页码
                string pageSize = string.Empty;//每页数量
                int curIndex = 0;
                int curSize = 0;

                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out curIndex))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out curSize))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                int total = 0;

                // The settlement list is paged by ShopSettlementService, which reports the match
                // count through total.
                var list = new ShopSettlementService(_WorkContext).GetShopSettlementList(curIndex, curSize, searchParam, out total);

                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, list } };

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 消费明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShopSettlementConsumeMonePage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson { Status = 0, Code = "009901" };
            }
            try
            {
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The consumption detail reuses ShopSettlementFilterDto, so the same filter fields
                // drive both settlement queries.
                var searchParam = parameters.ConvertToEntity<ShopSettlementFilterDto>();

                if (searchParam == null)
                {
                    return new ToResultJson { Status = 0, Code = "009901" };
                }

                string pageIndex = string.Empty;//当前页码
                string pageSize = string.Empty;//每页数量
                int curIndex = 0;
                int curSize = 0;

                if (!parameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!parameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out curIndex))
                {
                    return new ToResultJson { Status = 0, Code = "990001" };
                }

                if (!int.TryParse(pageSize, out curSize))
                {
                    return new ToResultJson { Status = 0, Code = "990002" };
                }

                int total = 0;

                // GetConsumeMoneByPage follows the same page, size, filter and out-total order as
                // the settlement list, with the same default paging of page 1 and 20 rows.
                var list = new ShopSettlementService(_WorkContext).GetConsumeMoneByPage(curIndex, curSize, searchParam, out total);

                return new ToResultJson() { Status = 1, Code = "000000", Message = "操作成功", Data = new { total, list } };

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

    }
}

/*
 * Web API actions serve paged statistical reports and start export tasks for six report kinds:
 * daughter card detail, oil giveaway log, top-up, recharge count, point change and money change.
 * Every action first reads the ChainWorkContext from Request.Properties into the shared
 * _WorkContext field, and each service is constructed with that field. Paged actions read the
 * action parameters as a string dictionary and map it to a search DTO. They apply page/rows
 * defaults of 1 and 20, call the service and return total plus items; three of them also add a sum
 * on page 1. Export actions refuse when DoTaskLogService reports a task of their report type.
 * Otherwise they deserialize the search DTO directly, build a date label for the export header and
 * return the service's result unchanged.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using ResultCode = Luck.Server.Domain.Enumerations.ResultCode;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class StatisticalReportController : ApiController
    {
        /// <summary>
        /// Returns one page of daughter card detail rows, the overall row count and, on page 1
        /// only, column totals. Inputs are taken from Request.Properties under
        /// API_ACTION_PARAMETERS; the param_style body argument is not read by the code shown.
        /// </summary>
        [HttpPost]
        public ToResultJson GetDaughterCardDetailPage([FromBody] string param_style)
        {
            // The cast and property lookup run before the try block, so a missing key or an entry
            // of another type raises its own exception instead of the CustomValidException below.
            // Only a stored null reaches the check that follows.
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                // A missing context is answered with status 0 and NETWORK_ERROR rather than an
                // exception, and nothing else runs.
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                // The parameters are read as a flat string-to-string map so that page and rows can
                // be looked up by key. A nested object or array value makes this deserialization
                // throw, which ends in the catch below.
                Dictionary<string, string> paramDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                // ConvertToEntity builds the search DTO from the same dictionary, so the filter
                // fields and paging keys share one flat JSON object. A null result is answered
                // with NETWORK_ERROR.
                var searchModel = paramDictionary.ConvertToEntity<DaughterCardDetailReportSearchDto>();
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                // A missing or empty "page" becomes "1" and a missing or empty "rows" becomes
                // "20". For example, {"page":"","rows":"50"} gives page 1 with 50 rows.
                if (!paramDictionary.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!paramDictionary.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0, rows = 0;
                // A non-numeric page such as "abc" returns PARAM_ERROR_D, and a non-numeric rows
                // value returns PARAM_ERROR_R. Zero or negative numbers parse successfully and are
                // passed to the service unchanged.
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_D);
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_R);
                }
                

                int total = 0;
                // The flag is forced to the string "false" on this paged path. The export action
                // below does not set it, so there it keeps whatever the caller's JSON holds.
                searchModel.IsExportDetail = "false";
                OrderLogService orderLogService = new OrderLogService(_WorkContext);
                // The service writes the full match count into total through ref, independent of
                // the page size. The client uses that count to build its pager.
                var list = orderLogService.GetDaughterCardDetailPage(page, rows, ref total, searchModel);
                DaughterCardDetailReportSumDto sum = null;
                // Totals are computed only for the first page and only when that page has rows.
                // Every later page and every empty result returns sum as null, so the client has
                // to keep the totals from page 1.
                if (page == 1)
                {
                    if (list != null&&list.Count>0)
                    {
                        // Every total starts at zero, so a sum query that returns nothing still
                        // yields an object of zeros rather than null.
                        sum=new DaughterCardDetailReportSumDto();
                        sum.totalTotalMoney = 0;
                        sum.totalActivityAmount= 0;
                        sum.totalSingleAmount= 0;
                        sum.totalZeroAmount = 0;
                        sum.totalRebateMoney = 0;
                        sum.totalPayMoney = 0;
                        sum.totalCouponAmount = 0;
                        // The sum query receives only the search model and no page arguments. Its
                        // rows are therefore what the totals are built from, not the single page
                        // held in list.
                        List<DaughterCardDetailReportOutDto> list1 = orderLogService.GetDaughterCardDetailSum(searchModel);
                        if (list1 != null && list1.Any())
                        {
                            // TotalMoney, RebateMoney and PayMoney arrive as strings and are
                            // parsed with decimal.Parse under the current culture before summing.
                            // For example, "12.50" and "7.5" total 20.00. A null or non-numeric
                            // value throws, and the request ends in the catch below.
                            decimal[] totalMoneyArr=Array.ConvertAll(list1.Select(it => it.TotalMoney).ToArray(), it => decimal.Parse(it));
                            decimal[] RebateMoneyArr = Array.ConvertAll(list1.Select(it => it.RebateMoney).ToArray(), it => decimal.Parse(it));
                            decimal[] PayMoneyArr = Array.ConvertAll(list1.Select(it => it.PayMoney).ToArray(), it => decimal.Parse(it));
                            sum.totalTotalMoney = totalMoneyArr.Sum();
                            // ActivityAmount, SingleAmount, ZeroAmount and CouponAmount are summed
                            // directly without parsing, unlike the three string-valued money
                            // columns above.
                            sum.totalActivityAmount = list1.Sum(it => it.ActivityAmount);
                            sum.totalSingleAmount = list1.Sum(it => it.SingleAmount);
                            sum.totalZeroAmount = list1.Sum(it => it.ZeroAmount);
                            sum.totalRebateMoney = RebateMoneyArr.Sum();
                            sum.totalPayMoney = PayMoneyArr.Sum();
                            sum.totalCouponAmount = list1.Sum(it => it.CouponAmount);
                        }

                    }
                }


                // The response shape is lower-case total, items and sum. Pages other than 1 carry
                // sum as null.
                var data = new
                {
                    total = total,
                    items = list,
                    sum=sum
                };
                // A status of 1 with SUCCESS marks a successful query; the failure paths above all
                // return status 0.
                return new ToResultJson(1, ResultCode.SUCCESS, "操作成功", data);
            }
            catch (Exception e)
            {
                // Any exception inside the try, including one thrown by the service, is rethrown
                // as a parameter-format CustomValidException with NETWORK_ERROR. The exception's
                // InnerException is attached, not the exception itself.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Starts a daughter card detail export using the same filters as the paged query. Whatever
        /// the service returns is passed back to the caller as-is.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportDaughterCardDetailReport_Plan([FromBody] string param_style)
        {
            // Same context lookup and null guard as the paged action; it too runs outside the try.
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                // The duplicate-task check runs before the parameters are parsed, so a request is
                // turned away while a DaughterCardDetailReport task is reported as existing,
                // whatever its filters. The refusal uses status 0 with NETWORK_ERROR and a message
                // saying a task is already in progress.
                if (doTaskLogService.HasTask(1, (int)TaskUserTypeEnum.DaughterCardDetailReport))
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR, "已存在进行中的任务，请等待完成");
                }
                // Here the whole JSON is deserialized straight into the DTO instead of going
                // through a string dictionary. JSON value types must therefore fit the DTO's
                // property types, and page and rows play no part.
                var searchModel = JsonConvert.DeserializeObject<DaughterCardDetailReportSearchDto>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }
                string searchTime = "";
                // The header label depends on which bounds are positive: both give "start - end",
                // one alone gives that single date, and neither gives the export date. Each date
                // is formatted with the yyyy年MM月dd日 pattern after conversion by ToDateTimeByLong.
                if (searchModel.STime > 0 && searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.STime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    // With no time filter the label uses DateTime.Now, which is the server's local
                    // date at the moment of the request.
                    searchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OrderLogService orderLogService = new OrderLogService(_WorkContext);
                // The service builds and returns the ToResultJson. Whether a task is actually
                // recorded is decided there, not in this action.
                return orderLogService.ExportDaughterCardDetailReport_Plan(searchModel, searchTime);
            }
            catch (Exception e)
            {
                // Same wrapping as the paged action: any failure, including one inside the export
                // service, is reported as a parameter-format error.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Returns a page of oil giveaway log rows with the total count. It uses the same parameter
        /// parsing and page/rows defaults as the daughter card report but computes no sum.
        /// </summary>
        [HttpPost]
        public ToResultJson GetOilGiveawayLogReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                Dictionary<string, string> paramDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                var searchModel = paramDictionary.ConvertToEntity<OilGiveawayLogSearchDto>();
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramDictionary.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!paramDictionary.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0, rows = 0;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_D);
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_R);
                }

                int total = 0;
                OilsOrderService oilsOrderService = new OilsOrderService(_WorkContext);
                // Unlike the daughter card query, this service reports the count through out
                // rather than ref. The response therefore holds only total and items.
                var list = oilsOrderService.GetOilGiveawayLogReportPageList(page, rows, out total, searchModel);
                var data = new
                {
                    total = total,
                    items = list
                };
                return new ToResultJson(1, ResultCode.SUCCESS, "操作成功", data);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Queues an oil giveaway log export after the same context, duplicate-task and date-label
        /// steps as the daughter card export.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportOilGiveawayLogReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                // The in-progress check uses OilGiveawayLogReport as its task type.
                if (doTaskLogService.HasTask(1, (int)TaskUserTypeEnum.OilGiveawayLogReport))
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR, "已存在进行中的任务，请等待完成");
                }
                var searchModel = JsonConvert.DeserializeObject<OilGiveawayLogSearchDto>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }
                string searchTime = "";
                if (searchModel.STime > 0 && searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.STime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    searchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                OilsOrderService oilsOrderService = new OilsOrderService(_WorkContext);
                // The service's own result is returned, so its status and message reach the caller
                // unchanged.
                return oilsOrderService.ExportOilGiveawayLogReportList_Plan(searchModel, searchTime);
            }
            catch (Exception e)
            {
                // Exceptions from deserialization or from the export service are reported as a
                // parameter-format CustomValidException.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Returns a page of top-up report rows with the total count and, on page 1 only when rows
        /// exist, a summary fetched from the service.
        /// </summary>
        [HttpPost]
        public ToResultJson GetTopupReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                Dictionary<string, string> paramDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                var searchModel = paramDictionary.ConvertToEntity<TopupReportSearchDto>();
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramDictionary.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!paramDictionary.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0, rows = 0;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_D);
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_R);
                }

                int total = 0;
                TopUpOrderService orderLogService = new TopUpOrderService(_WorkContext);
                var list = orderLogService.GetTopupReportList(page, rows, out total, searchModel);
                SumTopupDto sum = null;
                // All three conditions must hold: a non-null list, at least one row, and page 1.
                // Otherwise sum stays null in the response.
                if (list != null && list.Count > 0 && page == 1)
                {
                    sum = new SumTopupDto();
                    // The summary comes from GetSumTopInfo using the same search model and
                    // replaces the freshly created instance. If the service returns null, the
                    // response's sum is null.
                    sum = orderLogService.GetSumTopInfo(searchModel);
                }
                var data = new
                {
                    total = total,
                    items = list,
                    sum = sum
                };
                return new ToResultJson(1, ResultCode.SUCCESS, "操作成功", data);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }

        /// <summary>
        /// Queues a top-up report export. It is blocked while a TopupReport task is reported as
        /// existing.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportTopupReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask(1, (int)TaskUserTypeEnum.TopupReport))
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR, "已存在进行中的任务，请等待完成");
                }
                var searchModel = JsonConvert.DeserializeObject<TopupReportSearchDto>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }
                string searchTime = "";
                if (searchModel.STime > 0 && searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.STime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    searchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                TopUpOrderService topUpOrderService = new TopUpOrderService(_WorkContext);
                // The search model and the computed date label are handed to the service, which
                // produces the response.
                return topUpOrderService.ExportTopupReportList_Plan(searchModel, searchTime);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Returns a page of recharge count rows with the total count, plus a service-computed
        /// summary on a non-empty first page.
        /// </summary>
        [HttpPost]
        public ToResultJson GetRechargeCountReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                Dictionary<string, string> paramDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                var searchModel = paramDictionary.ConvertToEntity<RechargeCountSearchReport>();
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramDictionary.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!paramDictionary.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0, rows = 0;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_D);
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_R);
                }

                int total = 0;
                TopUpOrderService orderLogService = new TopUpOrderService(_WorkContext);
                var list = orderLogService.GetRechargeReportList(page, rows, out total, searchModel);
                // The recharge summary is held in a SumOrderGoodsDto. It is filled only by
                // GetSumRechargeInfo on a non-empty page 1 and is null in every other case.
                SumOrderGoodsDto sum = null;
                if (page == 1)
                {
                    if (list != null && list.Count > 0)
                    {
                        sum = new SumOrderGoodsDto();
                        // The service result overwrites the new instance, so a null return gives a
                        // null sum even on page 1.
                        sum = orderLogService.GetSumRechargeInfo(searchModel);
                    }
                }
                var data = new
                {
                    total = total,
                    items = list,
                    sum = sum
                };
                return new ToResultJson(1, ResultCode.SUCCESS, "操作成功", data);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }

        /// <summary>
        /// Queues a recharge count export, guarded by the RechargeCountReport task type. It uses
        /// the same date-label rules as the other exports.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportRechargeCountReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask(1, (int)TaskUserTypeEnum.RechargeCountReport))
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR, "已存在进行中的任务，请等待完成");
                }
                var searchModel = JsonConvert.DeserializeObject<RechargeCountSearchReport>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }
                string searchTime = "";
                if (searchModel.STime > 0 && searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.STime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    searchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                TopUpOrderService topUpOrderService = new TopUpOrderService(_WorkContext);
                // The recharge export service receives the search model and label and returns the
                // final ToResultJson.
                return topUpOrderService.ExportRechargeReportList_Plan(searchModel, searchTime);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Returns a page of point change rows with the total count. This report has no sum
        /// section.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPointChangePage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                Dictionary<string, string> paramDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                var searchModel = paramDictionary.ConvertToEntity<PointChangeSearchReport>();
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramDictionary.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!paramDictionary.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0, rows = 0;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_D);
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_R);
                }

                int total = 0;
                PointLogService pointLogService = new PointLogService(_WorkContext);
                // PointLogService fills total through out, and the page rows are returned as items
                // without further processing.
                var list = pointLogService.GetPointChangeReportList(page, rows, out total, searchModel);

                var data = new
                {
                    total = total,
                    items = list
                };
                return new ToResultJson(1, ResultCode.SUCCESS, "操作成功", data);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }

        /// <summary>
        /// Queues a point change export. A PointChangeReport task reported as existing causes a
        /// refusal before the parameters are read.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportPointChange_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask(1, (int)TaskUserTypeEnum.PointChangeReport))
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR, "已存在进行中的任务，请等待完成");
                }
                var searchModel = JsonConvert.DeserializeObject<PointChangeSearchReport>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }
                string searchTime = "";
                if (searchModel.STime > 0 && searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.STime > 0)
                {
                    searchTime = "时间范围：" + searchModel.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchModel.ETime > 0)
                {
                    searchTime = "时间范围：" + searchModel.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    searchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                PointLogService pointLogService = new PointLogService(_WorkContext);
                // The point change export result from the service is returned directly to the
                // client.
                return pointLogService.ExportPointChangeReportList_Plan(searchModel, searchTime);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }


        /// <summary>
        /// Returns a page of money change rows with the total count, using the shared page/rows
        /// defaults of 1 and 20. No sum section is built.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMoneyChangePage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[GlobalAStorageData.API_WORKCONTEXT];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, ResultCode.NETWORK_ERROR);
            }
            try
            {
                Dictionary<string, string> paramDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties[GlobalAStorageData.API_ACTION_PARAMETERS].ToString());
                var searchModel = paramDictionary.ConvertToEntity<MoneyLogReportSearchDto>();
                if (searchModel == null)
                {
                    return new ToResultJson(0, ResultCode.NETWORK_ERROR);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramDictionary.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!paramDictionary.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0, rows = 0;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_D);
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, ResultCode.PARAM_ERROR_R);
                }

                int total = 0;
                MoneyLogService moneyLogService = new MoneyLogService(_WorkContext);
                // MoneyLogService supplies both the page rows and, through out, the overall count.
                var list = moneyLogService.GetMoneyReportList(page, rows, out total, searchModel);
                var data = new
                {
                    total = total,
                    items = list
                };
                return new ToResultJson(1, ResultCode.SUCCESS, "操作成功", data);
            }
            catch (Exception e)
            {
                // As in the other actions, every exception in the try is rethrown as a
                // parameter-format CustomValidException with NETWORK_ERROR.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, ResultCode.NETWORK_ERROR);
            }
        }

    }
}

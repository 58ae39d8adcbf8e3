/*
 * Serves the report-centre endpoints: lookup lists for dropdowns, a daily statement summary, and
 * paged queries and exports for order, goods and time-goods reports. Every action first reads the
 * ChainWorkContext stored in Request.Properties and returns code "009901" if it is null; the
 * services it creates all receive that context. Request data is not read from the bound
 * param_style body but from the ApiActionParameters property, which Json.NET turns into a typed
 * search DTO, a string dictionary, or both. Paged actions default page to 1 and rows to 20. Export
 * actions first refuse a second job of the same export type, then build a date caption and hand
 * off to OrderLogService.
 */
using System.Web.Http;
using System.Web.Script.Serialization;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;


namespace Luck.Garvetra.API.Controllers
{
    public partial class StatisticalReportController : ApiController
    {
        /// <summary>
        /// 绑定列表--商品分类
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindSelectOilsClassList([FromBody] string param_style)
        {
            // The context is read from the request properties into the controller field
            // _WorkContext, which later lines pass to each service; this step has to run before
            // any service is created.
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // A null list from the service is replaced below by an empty one, so the client always
            // gets an array in data and never null.
            List<OilsClassSelectDto> result = new OilsClassService(_WorkContext).GetOilsClassSelectList();
            if (result == null)
                result = new List<OilsClassSelectDto>();

            // Built with an object initializer rather than the four-argument constructor used by
            // the other lists, so no msg text is set here.
            return new ToResultJson { status = 1, code = "000000", data = result };
        }

        /// <summary>
        /// 绑定列表--商品列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindSelectOilGoodsList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            // The parameters are parsed as a flat JSON object of string values; only the keys read
            // below matter and any other keys are ignored.
            var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(actionParameters.ToString());

            string OilsClass = string.Empty;

            // If "OilsClass" is missing, TryGetValue sets OilsClass to null, which replaces the
            // string.Empty default, so the service receives null rather than an empty string.
            jsoDict.TryGetValue("OilsClass", out OilsClass);

            List<OilGoodsReportSelectDto> result = new OilsGoodsService(_WorkContext).GetOilGoodsReportSelectList(OilsClass);
            if (result == null)
                result = new List<OilGoodsReportSelectDto>();

            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 绑定列表--枪位列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindSelectOilGunList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(actionParameters.ToString());

            // These defaults do not survive: each TryGetValue below sets its variable to null when
            // its key is absent.
            string GoodID = string.Empty, ShopID = string.Empty,OilsClass= string.Empty;

            jsoDict.TryGetValue("OilsClass", out OilsClass);
            // The request key is "OilGoodID" but the value is held in GoodID; the argument order
            // passed to the service is GoodID, ShopID, OilsClass.
            jsoDict.TryGetValue("OilGoodID", out GoodID);
            jsoDict.TryGetValue("ShopID", out ShopID);

            List<OilGunReportSelectDto> result = new OilsGunService(_WorkContext).GetOilGunReportSelectList(GoodID, ShopID, OilsClass);
            if (result == null)
                result = new List<OilGunReportSelectDto>();

            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 绑定列表--供应商
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindSelectSupplerList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The false argument is passed through to GetAll unchanged, and the null result is
            // normalised to an empty list like the other lookup actions.
            List<SupplierInfo> result = new SupplierInfoService(_WorkContext).GetAll(false);
            if (result == null)
                result = new List<SupplierInfo>();

            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 绑定列表--员工
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindSelectStaffList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            List<StaffInfoBaseDto> result = new StaffInfoService(_WorkContext).BaseList();
            if (result == null)
                result = new List<StaffInfoBaseDto>();

            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 绑定列表--门店类型
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BindSelectGoodsClassList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            GoodsClassService goodsClassService = new GoodsClassService(_WorkContext);
            // An empty list is substituted below when the service returns null, so the serialised
            // text is at least "[]".
            List<GoodsClass> result = goodsClassService.GetAll(false);
            if (result == null)
                result = new List<GoodsClass>();

            // This list is turned into JSON text here, unlike the other lookups, so data carries a
            // string holding JSON rather than the list object. A client has to parse that string a
            // second time.
            string json = new JavaScriptSerializer().Serialize(result);

            return new ToResultJson(1, "000000", "操作成功", json);
        }

        /// <summary>
        /// Returns daily statement statistics for a date range, optionally narrowed by shop and
        /// user, both taken from DailyStatementStatisticsSearchDto.
        /// </summary>
        [HttpPost]
        public ToResultJson GetDailyStatementStatisticsByDate([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var jsonDataStr = Request.Properties[ApiParameters.ApiActionParameters].ToString();

            DailyStatementStatisticsSearchDto searchDto = null;
            ToResultJson resultJson = null;
            try
            {
                // Deserialisation sits inside the try, so malformed JSON is reported through the
                // catch below as CustomValidException with code 009901.
                searchDto = JsonConvert.DeserializeObject<DailyStatementStatisticsSearchDto>(jsonDataStr);

                if (searchDto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // The default range covers the current server day, from midnight to 23:59:59,
                // obtained by adding one day and subtracting one second.
                DateTime startDate = DateTime.Now.Date;
                DateTime endDate = DateTime.Now.Date.AddDays(1).AddSeconds(-1);


                // _SD and _ED are each optional and override only their own bound. DateTime.Parse
                // uses the current culture, and a string it cannot read throws into the catch. A
                // date-only _ED parses to midnight, so it does not reach the end of that day the
                // way the default does.
                if (!string.IsNullOrEmpty(searchDto._SD))
                {
                    startDate = DateTime.Parse(searchDto._SD);
                }
                if (!string.IsNullOrEmpty(searchDto._ED))
                {
                    endDate = DateTime.Parse(searchDto._ED);
                }

                // The shopId sent by the caller is kept only when ShopID equals MShopID. Otherwise
                // it is overwritten with the context's own ShopID.
                if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    searchDto.shopId = _WorkContext.ShopID;
                }

                // oilStatus is 1 when the text of SoftModuleJson contains
                // "oils.manager.oilstation.oilgood" anywhere and 0 otherwise. This is a plain
                // substring search, not a JSON lookup.
                var oilStatus = _WorkContext.SoftModuleJson.IndexOf("oils.manager.oilstation.oilgood") > -1 ? 1 : 0;
                var dataStatisticsService = new DataStatisticsService(_WorkContext);
                //获取日结单数据统计数据
                var dailyStatementStatisticsDto = dataStatisticsService.GetDailyStatementStatisticsByDate(startDate, endDate, searchDto.shopId, searchDto.userId, oilStatus);

                resultJson = new ToResultJson(1, "000000", "", dailyStatementStatisticsDto);
            }
            catch (Exception e)
            {
                // Any exception in the block, from parsing or from the service, is rethrown as
                // CustomValidException with code 009901. Only e.InnerException is attached to it.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }

            return resultJson;
        }

        /// <summary>
        /// 用于查询流水详情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindRecordOrderDetail([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
                var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(actionParameters.ToString());

                string Id = string.Empty;

                // A missing "Id" key leaves Id null, and a blank value counts the same: both
                // return 009904 before any service is created.
                jsoDict.TryGetValue("Id", out Id);
                if (string.IsNullOrWhiteSpace(Id))
                {
                    return new ToResultJson(0, "009904", "订单ID不能为空");
                }

                var OrderLogService = new OrderLogService(_WorkContext);

                // GetDetail's result is returned unchanged as data, whatever it contains.
                var data = OrderLogService.GetDetail(Id);

                return new ToResultJson(1, "000000", "", data);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 用于报表中心查询报表，分页查询
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRecordOrderPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsonDataStr = actionParameters.ToString();

            // The same JSON is parsed twice: once into the typed DTO that carries the filters, and
            // once below into a dictionary that supplies only page and rows.
            OrderLogReportSearchDto searchDto = JsonConvert.DeserializeObject<OrderLogReportSearchDto>(jsonDataStr);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDataStr);

            string NowPage = string.Empty, MaxCount = string.Empty;
            int page = 0, rows = 0;

            // A missing or empty "page" becomes "1" and a missing or empty "rows" becomes "20".
            // For example, {"page":"3"} asks for page 3 with 20 rows.
            if (!jsoDict.TryGetValue("page", out NowPage) || string.IsNullOrEmpty(NowPage))
            {
                NowPage = "1";
            }
            if (!jsoDict.TryGetValue("rows", out MaxCount) || string.IsNullOrEmpty(MaxCount))
            {
                MaxCount = "20";
            }
            // A page value that is not an integer returns 990001, and a bad rows value returns
            // 990002. Zero or negative numbers pass both checks and go to the service as they are.
            if (!int.TryParse(NowPage, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(MaxCount, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            ToResultJson result = null;
            try
            {
                var total = 0;
                var orderLogService = new OrderLogService(_WorkContext);
                // total is passed by ref and filled by the service with the number of matching
                // records, while resultList holds only the requested page.
                var resultList = orderLogService.GetOrderLogReportList(page, rows, ref total, searchDto);

                OrderLogSumDto orderLogSumDto = null;
                
                // Sum totals are built only for page 1. On other pages, or when the list is null,
                // sumModel is sent as null.
                if (page == 1 && resultList != null)
                {
                    // Every total starts at zero, so an empty first page still returns a sum
                    // object of zeros instead of null.
                    orderLogSumDto = new OrderLogSumDto();
                    orderLogSumDto.totalTotalMoney = decimal.Zero;
                    orderLogSumDto.totalActivityAmount = decimal.Zero;
                    orderLogSumDto.totalSingleAmount = decimal.Zero;
                    orderLogSumDto.totalZeroAmount = decimal.Zero;
                    orderLogSumDto.totalRebateMoney = decimal.Zero;
                    orderLogSumDto.totalPayMoney = decimal.Zero;
                    orderLogSumDto.totalCouponAmount = decimal.Zero;

                    if (resultList.Count > 0)
                    {
                        // This GetSumGoodsInfo overload takes the order-log search DTO and returns
                        // rows for every match across all pages. The totals therefore cover the
                        // whole result, not just this page.
                        var allList = orderLogService.GetSumGoodsInfo(searchDto);
                        if (allList != null && allList.Any())
                        {
                            // TotalMoney, RebateMoney and PayMoney arrive as strings and are
                            // converted with decimal.Parse, so one null or non-numeric value
                            // throws into the catch. For example, "12.50" and "7.50" add up to
                            // 20.00.
                            decimal[] totalMoneyStrArr = Array.ConvertAll(allList.Select(it => { return it.TotalMoney; }).ToArray(), it => decimal.Parse(it));
                            decimal[] rebateMoneyStrArr = Array.ConvertAll(allList.Select(it => { return it.RebateMoney; }).ToArray(), it => decimal.Parse(it));
                            decimal[] payMoneyStrArr = Array.ConvertAll(allList.Select(it => { return it.PayMoney; }).ToArray(), it => decimal.Parse(it));

                            orderLogSumDto.totalTotalMoney = totalMoneyStrArr.Sum();
                            // ActivityAmount, SingleAmount, ZeroAmount and CouponAmount are
                            // already numeric and are summed directly.
                            orderLogSumDto.totalActivityAmount = allList.Sum(it => { return it.ActivityAmount; });
                            orderLogSumDto.totalSingleAmount = allList.Sum(it => { return it.SingleAmount; });
                            orderLogSumDto.totalZeroAmount = allList.Sum(it => { return it.ZeroAmount; });
                            orderLogSumDto.totalRebateMoney = rebateMoneyStrArr.Sum();
                            orderLogSumDto.totalPayMoney = payMoneyStrArr.Sum();
                            orderLogSumDto.totalCouponAmount = allList.Sum(it => { return it.CouponAmount; });
                        }
                    }
                }
                // data is an anonymous object with total, rows and sumModel; rows is the page
                // list, or null if the service returned null.
                result = new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        total = total,
                        rows = resultList,
                        sumModel = orderLogSumDto
                    }
                };
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }

            return result;
        }

        /// <summary>
        /// 用于报表中心查询报表，导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportRecordOrder_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            #region 检测同一个任务是否已存在
            // The running-job check happens before the request body is read, so a duplicate
            // request is turned away even when its parameters are invalid.
            var doTaskLogService = new DoTaskLogService(_WorkContext);
            // The first argument 1 and the ExportOrderLog type are passed as given. When a
            // matching job exists, the action returns status 0 with a wait message instead of
            // starting another.
            if (doTaskLogService.HasTask(1, (int)ExportType.ExportOrderLog))
            {
                return new ToResultJson { status = 0, code = "009901", msg = "已存在进行中的任务，请等待完成" };
            }
            #endregion

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsonDataStr = actionParameters.ToString();

            OrderLogReportSearchDto searchDto = JsonConvert.DeserializeObject<OrderLogReportSearchDto>(jsonDataStr);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                string SearchTime = "";
                // Builds the caption for the export. When both bounds are set it shows the
                // consumption-time range; when one is set it shows only that date; when neither is
                // set it shows today's export date. A value of zero or below counts as not set,
                // and ToDateTimeByLong turns each long into a date.
                if (searchDto.STime > 0 && searchDto.ETime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.STime).ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + (searchDto.ETime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.STime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.STime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.ETime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.ETime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    SearchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // Detail is read from the raw dictionary because it is not part of the typed DTO;
                // when the key is absent, null is passed on.
                var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDataStr);
                string Detail = string.Empty;
                jsoDict.TryGetValue("Detail", out Detail);

                var orderLogService = new OrderLogService(_WorkContext);
                // The service's ToResultJson is returned as it is, so the response shape for the
                // export is decided there.
                return orderLogService.ExportReportList_Plan(searchDto, Detail,SearchTime);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 用于报表中心查询报表，分页查询
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsRecordPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsonDataStr = actionParameters.ToString();

            // Page handling matches GetRecordOrderPage: a typed DTO for filters and a dictionary
            // for page and rows, with defaults of 1 and 20 and error codes 990001 and 990002.
            OrderGoodsReportSearchDto searchDto = JsonConvert.DeserializeObject<OrderGoodsReportSearchDto>(jsonDataStr);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDataStr);

            string NowPage = string.Empty, MaxCount = string.Empty;
            int page = 0, rows = 0;

            if (!jsoDict.TryGetValue("page", out NowPage) || string.IsNullOrEmpty(NowPage))
            {
                NowPage = "1";
            }
            if (!jsoDict.TryGetValue("rows", out MaxCount) || string.IsNullOrEmpty(MaxCount))
            {
                MaxCount = "20";
            }
            if (!int.TryParse(NowPage, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(MaxCount, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            ToResultJson result = null;
            try
            {
                var total = 0;
                var orderLogService = new OrderLogService(_WorkContext);
                // GetGoodsReportList fills total by ref with the overall match count, and
                // resultList holds only the requested page.
                var resultList = orderLogService.GetGoodsReportList(page, rows, ref total, searchDto);

                SumOrderGoodsDto orderLogSumDto = null;
                
                if (page == 1 && resultList != null)
                {
                    // Here the zero totals are strings formatted as "0.00", unlike the decimal
                    // totals in the order-log report.
                    orderLogSumDto = new SumOrderGoodsDto();
                    orderLogSumDto.sumDiscountPrice = "0.00";
                    orderLogSumDto.sumNumber = "0.00";
                    orderLogSumDto.sumTotalMoney = "0.00";

                    if (resultList.Count > 0)
                    {
                        // This GetSumGoodsInfo overload takes the goods search DTO and returns a
                        // ready SumOrderGoodsDto, which replaces the zero-filled object
                        // completely.
                        orderLogSumDto = orderLogService.GetSumGoodsInfo(searchDto);
                    }
                }

                // The response has the same total, rows and sumModel shape as the order-log page;
                // sumModel is null on pages after the first.
                result = new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        total = total,
                        rows = resultList,
                        sumModel = orderLogSumDto
                    }
                };
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }

            return result;
        }

        /// <summary>
        /// 用于报表中心查询报表，导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportGoodsRecord_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            #region 检测同一个任务是否已存在
            var doTaskLogService = new DoTaskLogService(_WorkContext);
            // The guard is keyed by ExportOrderGoods, so a running order-log export does not block
            // this one.
            if (doTaskLogService.HasTask(1, (int)ExportType.ExportOrderGoods))
            {
                return new ToResultJson { status = 0, code = "009901", msg = "已存在进行中的任务，请等待完成" };
            }
            #endregion

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsonDataStr = actionParameters.ToString();

            OrderGoodsReportSearchDto searchDto = JsonConvert.DeserializeObject<OrderGoodsReportSearchDto>(jsonDataStr);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                string SearchTime = "";
                // The caption rules match the order-log export: a range when both bounds are
                // positive, a single date when only one is, and otherwise the current date
                // labelled as the export time.
                if (searchDto.STime > 0 && searchDto.ETime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.STime).ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + (searchDto.ETime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.STime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.STime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.ETime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.ETime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    SearchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                var orderLogService = new OrderLogService(_WorkContext);
                // Unlike the order-log export, no Detail value is read or passed here.
                return orderLogService.ExportGoodsReportList_Plan(searchDto, SearchTime);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 用于报表中心查询报表，分页查询
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTimeGoodsReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsonDataStr = actionParameters.ToString();

            // The filters come from the time-goods search DTO, and page and rows come from the
            // dictionary below with the same defaults and error codes as the other paged reports.
            OrderTimeGoodsReportSearchDto searchDto = JsonConvert.DeserializeObject<OrderTimeGoodsReportSearchDto>(jsonDataStr);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            var jsoDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDataStr);

            string NowPage = string.Empty, MaxCount = string.Empty;
            int page = 0, rows = 0;

            if (!jsoDict.TryGetValue("page", out NowPage) || string.IsNullOrEmpty(NowPage))
            {
                NowPage = "1";
            }
            if (!jsoDict.TryGetValue("rows", out MaxCount) || string.IsNullOrEmpty(MaxCount))
            {
                MaxCount = "20";
            }
            if (!int.TryParse(NowPage, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(MaxCount, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            ToResultJson result = null;
            try
            {
                var total = 0;
                var orderLogService = new OrderLogService(_WorkContext);
                // This report has no sum step: the response carries only total, filled by ref, and
                // the page rows.
                var resultList = orderLogService.GetTimeGoodsReportList(page, rows, ref total, searchDto);

                result = new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        total = total,
                        rows = resultList
                    }
                };
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }

            return result;
        }

        /// <summary>
        /// 用于报表中心查询报表，导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportTimeGoodsReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties[ApiParameters.ApiWorkContext];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            #region 检测同一个任务是否已存在
            var doTaskLogService = new DoTaskLogService(_WorkContext);
            // The guard uses the ExportOrderTimeGoods type, so only another time-goods export in
            // progress blocks this request.
            if (doTaskLogService.HasTask(1, (int)ExportType.ExportOrderTimeGoods))
            {
                return new ToResultJson { status = 0, code = "009901", msg = "已存在进行中的任务，请等待完成" };
            }
            #endregion

            var actionParameters = Request.Properties[ApiParameters.ApiActionParameters];
            var jsonDataStr = actionParameters.ToString();

            OrderTimeGoodsReportSearchDto searchDto = JsonConvert.DeserializeObject<OrderTimeGoodsReportSearchDto>(jsonDataStr);
            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                string SearchTime = "";
                // A positive STime and ETime give a date range in the caption; with neither set,
                // the caption falls back to today's export date.
                if (searchDto.STime > 0 && searchDto.ETime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.STime).ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + (searchDto.ETime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.STime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.STime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.ETime > 0)
                {
                    SearchTime = "消费时间：" + (searchDto.ETime).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    SearchTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                var orderLogService = new OrderLogService(_WorkContext);
                // The search DTO and caption are passed to the service, and its ToResultJson
                // becomes the action's response.
                return orderLogService.ExportTimeGoodsReportList_Plan(searchDto, SearchTime);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
    }
}

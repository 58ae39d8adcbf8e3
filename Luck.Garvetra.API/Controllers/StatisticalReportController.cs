/*
 * Serves statistical report queries over HTTP POST: member analysis, goods consumption, the
 * member-card goods summary and consumption analysis, plus two export requests. Every action reads
 * its work context from the request property "ApiWorkContext" and its arguments from the JSON
 * string under "ApiActionParameters", so both must be set on the request before the action runs.
 * Each action stores the context in the shared _WorkContext member and passes it to the services
 * it builds in the same call. It then turns the arguments into a date range and filter values and
 * hands them to DataAnalysisService or MemberCountCardService; the two exports first ask
 * DoTaskLogService whether a matching export is already running. Success replies carry status 1
 * and code "000000"; failures carry status 0 and a code.
 */
namespace Luck.Garvetra.API.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Http;
    using Luck.Server.Application;
    using Luck.Garvetra.API.Filters;
    using Luck.Garvetra.Application;
    using System.Net.Http;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.DTO;
    using Luck.Garvetra.Application.Statistics;
    using Luck.Garvetra.DTO.Statistics;
    using Newtonsoft.Json;
    using System.Net.Http.Headers;
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Common.Log4Net;
    public partial class StatisticalReportController : ApiController
    {
        #region 会员分析报告
        /// <summary>
        /// Returns the member analysis header figures for one date range and shop filter, wrapping
        /// the service's DTO as the data of a success reply. It reads the keys sDate, eDate, shopID
        /// and dataLimitShopIdList, and their case must match exactly.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPCMemAnalysisHeadData([FromBody] string param_style)
        {
            // A direct cast, so a property holding null becomes a null context, while a value of
            // another type throws InvalidCastException instead of reaching the check below.
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            // Returning here, before any argument is read, keeps a missing context away from every
            // service constructor; the code 009901 is the one the inline note marks as a server
            // exception.
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            // Json.NET builds a dictionary with the default comparer, so key lookups below are
            // case-sensitive; the text must be a JSON object whose values can be read as strings.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

            // These empty starting values do not survive the lookups: TryGetValue sets its out
            // variable to null when the key is absent, which is why every later test uses
            // IsNullOrEmpty rather than a plain emptiness check.
            string sDate = string.Empty;
            string eDate = string.Empty;
            string shopID = string.Empty;
            string dataLimitShopIdList = string.Empty;

            dic.TryGetValue("sDate", out sDate);
            dic.TryGetValue("eDate", out eDate);
            dic.TryGetValue("shopID", out shopID);
            dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

            DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

            // Default range when a bound is not supplied: StartTime is midnight seven days before
            // today, and EndTime is today's midnight plus one day minus one second, which is
            // 23:59:59 today. For example, if today is the 10th, the range runs from the 3rd at
            // 00:00:00 to the 10th at 23:59:59, which is eight calendar days including today.
            DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            // DateTime.Parse follows the server's current culture and throws FormatException on
            // text it cannot read; no handler surrounds it in this action, so the exception leaves
            // the action as is. A date-only eDate parses to that day's midnight, not to 23:59:59
            // as the default end does.
            if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
            if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

            AnalysisInputDto analysisInputDto = new AnalysisInputDto();
            analysisInputDto.StartTime = StartTime;
            analysisInputDto.EndTime = EndTime;
            analysisInputDto.ShopId = shopID;
            analysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

            // The service receives the fully built DTO, and its result goes unchanged into the
            // success reply.
            MemAnalysisHeadDataDto memAnalysisHeadDataDto = dataAnalysisService.GetPCMemAnalysisHeadData(analysisInputDto);

            return new ToResultJson(1, "000000", "操作成功", memAnalysisHeadDataDto);
        }

        /// <summary>
        /// Takes the same inputs as the header action, but DataAnalysisService builds the whole
        /// reply, so the status, code and message come from the service and not from this
        /// controller.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPCMemAnalysisChartData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

            string sDate = string.Empty;
            string eDate = string.Empty;
            string shopID = string.Empty;
            string dataLimitShopIdList = string.Empty;

            dic.TryGetValue("sDate", out sDate);
            dic.TryGetValue("eDate", out eDate);
            dic.TryGetValue("shopID", out shopID);
            dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

            DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

            DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
            if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

            AnalysisInputDto analysisInputDto = new AnalysisInputDto();
            analysisInputDto.StartTime = StartTime;
            analysisInputDto.EndTime = EndTime;
            analysisInputDto.ShopId = shopID;
            analysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

            // The service's reply is returned as is, without any wrapping here.
            return dataAnalysisService.GetPCMemAnalysisChartData(analysisInputDto);
        }

        /// <summary>
        /// Returns one page of the member analysis table together with a total count. The optional
        /// field and order values are passed to the service as given, for it to use in sorting.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPCMemAnalysisTableData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());


            string sDate = string.Empty;
            string eDate = string.Empty;
            string shopID = string.Empty;

            string field = string.Empty;
            string order = string.Empty;
            string dataLimitShopIdList = string.Empty;

            dic.TryGetValue("sDate", out sDate);
            dic.TryGetValue("eDate", out eDate);
            dic.TryGetValue("shopID", out shopID);
            dic.TryGetValue("field", out field);
            dic.TryGetValue("order", out order);
            dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);
            string page = string.Empty;
            string rows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // If page is missing or empty it falls back to 1, and rows likewise falls back to 10.
            // A value that is present but not an integer, such as "abc", ends the call with 990001
            // for page or 990002 for rows. Zero and negative numbers parse successfully and reach
            // the service unchanged.
            if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            if (!int.TryParse(page, out iPage))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out iRows))
            {
                return new ToResultJson(0, "990002");
            }
            // Filled by the service through its out parameter; it is the total reported across all
            // pages, not the size of the returned list.
            int total_rows = 0;

            DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

            DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
            if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

            AnalysisInputDto analysisInputDto = new AnalysisInputDto();
            analysisInputDto.StartTime = StartTime;
            analysisInputDto.EndTime = EndTime;
            analysisInputDto.ShopId = shopID;
            analysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

            // The paging values, sort values and filter DTO go to the service in one call, which
            // returns just the requested page.
            List<MemAnalysisTableDataDto> memAnalysisTableDataDtos = dataAnalysisService.GetPCMemAnalysisTableData(analysisInputDto, iPage, iRows, field, order, out total_rows);

            // Serialized as {total, rows}. For example, with rows 10 and 35 matches reported, the
            // second page would carry total 35 and at most 10 rows.
            var MemAnalysisTableDataDtoAll = new
            {
                total = total_rows,
                rows = memAnalysisTableDataDtos
            };

            return new ToResultJson(1, "000000", "操作成功", MemAnalysisTableDataDtoAll);
        }

        /// <summary>
        /// Asks DataAnalysisService to plan an export of the member analysis table. The request is
        /// refused when DoTaskLogService reports an export with the same task name still in
        /// progress. That check runs before any argument is read, so a repeated request is refused
        /// even if its arguments would be invalid.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportPCMemAnalysisTableData_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }
            ToResultJson resultJson;
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                // The task is identified by the export type together with the member analysis
                // report task name; the goods summary export below checks a different task name.
                if (doTaskLogService.HasTask((int)DoTaskService.DoTaskType.export, (int)DoTaskService.TaskName.运维_会员分析报告))
                {
                    // A refusal reuses code 009901, with a message saying a task is already in
                    // progress and to wait for it to finish.
                    resultJson = new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                else
                {
                    // From here on the steps are the same as in the table action, except that page
                    // and rows are neither read nor sent.
                    Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                    string sDate = string.Empty;
                    string eDate = string.Empty;
                    string shopID = string.Empty;

                    string field = string.Empty;
                    string order = string.Empty;
                    string dataLimitShopIdList = string.Empty;

                    dic.TryGetValue("sDate", out sDate);
                    dic.TryGetValue("eDate", out eDate);
                    dic.TryGetValue("shopID", out shopID);
                    dic.TryGetValue("field", out field);
                    dic.TryGetValue("order", out order);
                    dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);
                    DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

                    DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
                    if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

                    AnalysisInputDto analysisInputDto = new AnalysisInputDto();
                    analysisInputDto.StartTime = StartTime;
                    analysisInputDto.EndTime = EndTime;
                    analysisInputDto.ShopId = shopID;
                    analysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

                    // Only the filter DTO and the sort values go to the service, which builds the
                    // reply itself; its result becomes resultJson, so both branches assign it
                    // before the return.
                    resultJson = dataAnalysisService.ExportPCMemAnalysisTableData_Plan(analysisInputDto, field, order);
                }
            }
            catch (Exception exc)
            {
                // Any exception raised in the try block is rethrown as CustomValidException with
                // the parameter-format message and code 009901. This covers a bad date, a JSON
                // error and any exception thrown by a service. The cause passed on is
                // exc.InnerException rather than exc, so when exc has no inner exception the new
                // one carries no cause.
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
            return resultJson;

        }


        /// <summary>
        /// Returns the member sex breakdown for the range and shop filter. The service's DTO is
        /// wrapped as success data.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPCMemSexAnalysisData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

            string sDate = string.Empty;
            string eDate = string.Empty;
            string shopID = string.Empty;
            string dataLimitShopIdList = string.Empty;

            dic.TryGetValue("sDate", out sDate);
            dic.TryGetValue("eDate", out eDate);
            // The key here is "shopId" with a lower-case d, unlike "shopID" in the actions above.
            // Because lookups are case-sensitive, a client that sends shopID to this action leaves
            // the shop value null.
            dic.TryGetValue("shopId", out shopID);
            dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

            DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

            DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
            if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

            AnalysisInputDto analysisInputDto = new AnalysisInputDto();
            analysisInputDto.StartTime = StartTime;
            analysisInputDto.EndTime = EndTime;
            analysisInputDto.ShopId = shopID;
            analysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

            // Uses the same AnalysisInputDto fields as the header action, so the same key
            // spellings decide which filters are set.
            MemSexDataAnalysisShowDto memSexDataAnalysisShowDto = dataAnalysisService.GetMemSexAnalysisData(analysisInputDto);

            return new ToResultJson(1, "000000", "操作成功", memSexDataAnalysisShowDto);
        }

        /// <summary>
        /// Returns the hot-sale analysis for members over the range and shop filter. It reads the
        /// shop key as "shopId", like the sex analysis action.
        /// </summary>
        [HttpPost]
        public ToResultJson GetPCHotSaleAnalysisData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

            string sDate = string.Empty;
            string eDate = string.Empty;
            string shopID = string.Empty;
            string dataLimitShopIdList = string.Empty;

            dic.TryGetValue("sDate", out sDate);
            dic.TryGetValue("eDate", out eDate);
            dic.TryGetValue("shopId", out shopID);
            dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

            DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

            DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
            if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

            AnalysisInputDto analysisInputDto = new AnalysisInputDto();
            analysisInputDto.StartTime = StartTime;
            analysisInputDto.EndTime = EndTime;
            analysisInputDto.ShopId = shopID;
            analysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

            // The service's DTO is wrapped as success data, with no paging involved.
            MemHotSaleDataAnalysisShowDto memHotSaleDataAnalysisShowDto = dataAnalysisService.GetHotSaleAnalysisData(analysisInputDto);

            return new ToResultJson(1, "000000", "操作成功", memHotSaleDataAnalysisShowDto);
        }

        #endregion

        #region 商品消耗分析报告
        /// <summary>
        /// Totals goods consumption over a date range, filtered by goods class, shop and search
        /// text. This action and the next one read their dates from sTime and eTime rather than
        /// sDate and eDate. The whole body sits inside a try block, so a bad date surfaces as
        /// CustomValidException rather than FormatException.
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsDataAnalysisTotal([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());


                string sTime = string.Empty;
                string eTime = string.Empty;
                string goodsClassId = string.Empty;
                string shopId = string.Empty;
                string searchStr = string.Empty;
                string dataLimitShopIdList = string.Empty;

                dic.TryGetValue("sTime", out sTime);
                dic.TryGetValue("eTime", out eTime);
                dic.TryGetValue("goodsClassId", out goodsClassId);
                dic.TryGetValue("shopId", out shopId);
                dic.TryGetValue("searchStr", out searchStr);
                dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

                // Uses the same eight-day default window as the member actions whenever sTime or
                // eTime is missing or empty.
                DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sTime)) { StartTime = System.DateTime.Parse(sTime); }
                if (!string.IsNullOrEmpty(eTime)) { EndTime = System.DateTime.Parse(eTime); }

                // GoodsAnalysisInputDto carries two more filters than AnalysisInputDto: the goods
                // class and the search text, which is stored in Searchstr.
                GoodsAnalysisInputDto goodsAnalysisInputDto = new GoodsAnalysisInputDto();
                goodsAnalysisInputDto.StartTime = StartTime;
                goodsAnalysisInputDto.EndTime = EndTime;
                goodsAnalysisInputDto.GoodsClassId = goodsClassId;
                goodsAnalysisInputDto.ShopId = shopId;
                goodsAnalysisInputDto.Searchstr = searchStr;
                goodsAnalysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

                DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);
                GoodsAnalysisTotalShowDto goodsAnalysisTotalShowDto = dataAnalysisService.GoodsDataAnalysisTotal(goodsAnalysisInputDto);

                return new ToResultJson(1, "000000", "操作成功", goodsAnalysisTotalShowDto);
            }
            catch (Exception exc)
            {
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
        }
        /// <summary>
        /// Pages the goods consumption list with the same filters as the total action and replies
        /// with {total, rows}.
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsDataAnalysisPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                string sTime = string.Empty;
                string eTime = string.Empty;
                string goodsClassId = string.Empty;
                string shopId = string.Empty;
                string searchStr = string.Empty;
                string dataLimitShopIdList = string.Empty;

                dic.TryGetValue("sTime", out sTime);
                dic.TryGetValue("eTime", out eTime);
                dic.TryGetValue("goodsClassId", out goodsClassId);
                dic.TryGetValue("shopId", out shopId);
                dic.TryGetValue("searchStr", out searchStr);
                dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

                DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sTime)) { StartTime = System.DateTime.Parse(sTime); }
                if (!string.IsNullOrEmpty(eTime)) { EndTime = System.DateTime.Parse(eTime); }
                string page = string.Empty;
                string rows = string.Empty;
                int iPage = 0;
                int iRows = 0;
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                // The default page size here is 20, compared with 10 in the member table. A
                // non-numeric page or rows value still returns 990001 or 990002 directly, because
                // those early returns are not exceptions and bypass the catch.
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }

                if (!int.TryParse(page, out iPage))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out iRows))
                {
                    return new ToResultJson(0, "990002");
                }

                GoodsAnalysisInputDto goodsAnalysisInputDto = new GoodsAnalysisInputDto();
                goodsAnalysisInputDto.StartTime = StartTime;
                goodsAnalysisInputDto.EndTime = EndTime;
                goodsAnalysisInputDto.GoodsClassId = goodsClassId;
                goodsAnalysisInputDto.ShopId = shopId;
                goodsAnalysisInputDto.Searchstr = searchStr;
                goodsAnalysisInputDto.dataLimitShopIdList = dataLimitShopIdList;

                int RowCount = 0;

                DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);
                // The page number and size come before the DTO in this signature; RowCount is
                // filled by the service and becomes total in the reply.
                List<GoodsSaleData> goodsSaleDatas = dataAnalysisService.GoodsDataAnalysisListPage(iPage, iRows, goodsAnalysisInputDto, out RowCount);

                var result = new
                {
                    total = RowCount,
                    rows = goodsSaleDatas
                };
                return new ToResultJson(1, "000000", "操作成功", result);
            }
            catch (Exception exc)
            {
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
        }
        /// <summary>
        /// Pages the member-card goods consumption summary through MemberCountCardService. The
        /// filters are passed as separate arguments, not in a DTO. The keys here are "SearchStr"
        /// and "ShopID" with capitals, which differ from "searchStr" and "shopId" in the goods
        /// actions, and case must match.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemberCountGoodsSummaryPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                string SearchStr = string.Empty;
                string ShopID = string.Empty;
                string dataLimitShopIdList = string.Empty;

                string sTime = string.Empty;
                string eTime = string.Empty;

                dic.TryGetValue("SearchStr", out SearchStr);
                dic.TryGetValue("ShopID", out ShopID);
                dic.TryGetValue("sTime", out sTime);
                dic.TryGetValue("eTime", out eTime);
                dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);
                DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sTime)) { StartTime = System.DateTime.Parse(sTime); }
                if (!string.IsNullOrEmpty(eTime)) { EndTime = System.DateTime.Parse(eTime); }
                string page = string.Empty;
                string rows = string.Empty;
                int iPage = 0;
                int iRows = 0;
                if (!dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!dic.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    // The default page size of 20 is the same as in the goods page action.
                    rows = "20";
                }

                if (!int.TryParse(page, out iPage))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out iRows))
                {
                    return new ToResultJson(0, "990002");
                }

                int RowCount = 0;
                // Argument order matters, because the service takes page, rows, search text, shop,
                // start, end and shop limit list positionally, followed by the out count.
                List<MemberCountGoodsSummaryDto> memberCountGoodsSummaryDto = new MemberCountCardService(_WorkContext).GetMemberCountGoodsSummaryPage(iPage, iRows, SearchStr, ShopID, StartTime, EndTime, dataLimitShopIdList, out RowCount);

                var result = new
                {
                    total = RowCount,
                    rows = memberCountGoodsSummaryDto
                };
                return new ToResultJson(1, "000000", "操作成功", result);
            }
            catch (Exception exc)
            {
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
        }
        #endregion

        #region 导出
        /// <summary>
        /// Asks MemberCountCardService to plan an export of the member-card goods summary. As with
        /// the member export, the request is refused while an export with this task name is
        /// reported in progress.
        /// </summary>
        [HttpPost]
        public ToResultJson ExportGetMemberCountGoodsSummaryReport_Plan([FromBody] string param_style)
        {
            ToResultJson resultJson;
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }
            try
            {
                DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
                // The task name checked here belongs to the card goods summary, so a running
                // member analysis export does not match this check.
                if (doTaskLogService.HasTask((int)DoTaskService.DoTaskType.export, (int)DoTaskService.TaskName.会员卡_商品消耗汇总表))
                {
                    resultJson = new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                else
                {
                    Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                    string SearchStr = string.Empty;
                    string ShopID = string.Empty;
                    string sTime = string.Empty;
                    string eTime = string.Empty;
                    string dataLimitShopIdList = string.Empty;

                    dic.TryGetValue("SearchStr", out SearchStr);
                    dic.TryGetValue("ShopID", out ShopID);
                    dic.TryGetValue("sTime", out sTime);
                    dic.TryGetValue("eTime", out eTime);
                    dic.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);
                    DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    if (!string.IsNullOrEmpty(sTime)) { StartTime = System.DateTime.Parse(sTime); }
                    if (!string.IsNullOrEmpty(eTime)) { EndTime = System.DateTime.Parse(eTime); }

                    // Same filters as the paged summary, without page or rows; the service
                    // supplies the whole reply.
                    resultJson = new MemberCountCardService(_WorkContext).ExportGetMemberCountGoodsSummaryReport_Plan(SearchStr, ShopID, StartTime, EndTime, dataLimitShopIdList);
                }
            }
            catch (Exception exc)
            {
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
            // Both branches of the try block assign resultJson, and the catch always throws, so
            // the variable is set whenever this line runs.
            return resultJson;

        }
        #endregion

        #region 消费分析报告

        /// <summary>
        /// Returns the customer consumption analysis for a date range and shop. Only sDate, eDate
        /// and shopId are read here.
        /// </summary>
        [HttpPost]
        public ToResultJson GetCustomerConsumeAnalysisData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                string sDate = string.Empty;
                string eDate = string.Empty;
                string shopId = string.Empty;

                dic.TryGetValue("sDate", out sDate);
                dic.TryGetValue("eDate", out eDate);
                dic.TryGetValue("shopId", out shopId);
                DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
                if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

                // dataLimitShopIdList is neither read nor set in this action, so the DTO keeps
                // that property's default value.
                AnalysisInputDto analysisInputDto = new AnalysisInputDto();
                analysisInputDto.StartTime = StartTime;
                analysisInputDto.EndTime = EndTime;
                analysisInputDto.ShopId = shopId;

                DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

                // Any exception from the service is caught below and reported as a
                // parameter-format error.
                CustomerConsumeShowDto dto = dataAnalysisService.GetCustomerConsumeAnalysisData(analysisInputDto);

                return new ToResultJson(1, "000000", "操作成功", dto);
            }
            catch (Exception exc)
            {
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
        }

        /// <summary>
        /// Returns the goods consumption analysis from the same three inputs as the customer
        /// action. The shop limit list is again left at its default.
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsConsumeAnalysisData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901"); //服务器异常
            }

            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                string sDate = string.Empty;
                string eDate = string.Empty;
                string shopId = string.Empty;

                dic.TryGetValue("sDate", out sDate);
                dic.TryGetValue("eDate", out eDate);
                dic.TryGetValue("shopId", out shopId);

                DateTime StartTime = System.DateTime.Now.Date.AddDays(-7).Date, EndTime = System.DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sDate)) { StartTime = System.DateTime.Parse(sDate); }
                if (!string.IsNullOrEmpty(eDate)) { EndTime = System.DateTime.Parse(eDate); }

                AnalysisInputDto analysisInputDto = new AnalysisInputDto();
                analysisInputDto.StartTime = StartTime;
                analysisInputDto.EndTime = EndTime;
                analysisInputDto.ShopId = shopId;

                DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

                // The result is a GoodsHotSaleDataAnalysisShowDto, wrapped as success data in the
                // same way as the customer analysis.
                GoodsHotSaleDataAnalysisShowDto dto = dataAnalysisService.GetGoodsConsumeAnalysisData(analysisInputDto);

                return new ToResultJson(1, "000000", "操作成功", dto);
            }
            catch (Exception exc)
            {
                // Uses the same wrapping as the other handlers: the inner exception becomes the
                // cause, and the code is 009901.
                throw new CustomValidException("参数的数据格式不正确", exc.InnerException, "009901");
            }
        }

        #endregion
    }
}

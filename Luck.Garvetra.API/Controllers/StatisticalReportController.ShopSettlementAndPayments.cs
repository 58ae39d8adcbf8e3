/*
 * Serves HTTP POST endpoints that return paged shop settlement, stored-value, shop operating,
 * headquarters income and payment transaction data, and that start export jobs for several of
 * these reports. Every action reads a ChainWorkContext and a JSON parameter string from
 * Request.Properties, not from its body argument. It stores the context in _WorkContext before
 * building any service with it. The paged actions turn the JSON into a string dictionary, map it
 * onto a filter DTO, read page and rows with defaults of 1 and 20, and wrap the service's list and
 * total as { total, rows }. The export actions build a date-range title and pass the filter to a
 * service that returns the ToResultJson itself. Any exception inside a try block is rethrown as
 * CustomValidException with code 009901.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.Statistics;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Statistics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 统计报表（包括门店报表、总部财务报表、支付交易记录等一系列归于报表统计的接口）
    /// </summary>
    public partial class StatisticalReportController : ApiController
    {
        /// <summary>
        /// 获取会员储值单数统计分页数据
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：page:页数；rows：行数；items:查询条件.）</param>
        [HttpPost]
        public ToResultJson GetShopSettlementRechargeCountMoneyPage([FromBody] string param_style)
        {
            // The context must already be stored under "ApiWorkContext" when this action runs. If
            // it is absent or of another type, the as-cast yields null and the call ends with
            // status 0 and code 009901 before any service is created.
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                // A missing "ApiActionParameters" key, or JSON whose values are nested objects or
                // arrays, makes this line throw. That exception is turned into the 009901
                // CustomValidException in the catch below.
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // ConvertToEntity maps the dictionary onto the filter DTO. Page and rows are read
                // from the same dictionary further down, so one flat JSON object carries both the
                // filter fields and the paging values.
                var filterRecharge = param.ConvertToEntity<ShopSettlementFilterDto>();
                if (filterRecharge == null)
                    return new ToResultJson(0, "009901");

                string pageText = string.Empty, rowsText = string.Empty;
                int page = 0, rows = 0;
                // A missing or empty "page" falls back to 1, and a missing or empty "rows" falls
                // back to 20. These defaults are kept as text so they go through the same parse
                // below. Example: {"rows":"50"} gives page 1 and rows 50.
                if (!param.TryGetValue("page", out pageText) || string.IsNullOrEmpty(pageText))
                    pageText = "1";
                if (!param.TryGetValue("rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                    rowsText = "20";
                // Only non-integer text is rejected here, with 990001 for page and 990002 for
                // rows. Values such as "0" or "-5" parse and reach the service unchanged.
                if (!int.TryParse(pageText, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(rowsText, out rows))
                    return new ToResultJson(0, "990002");

                var total = 0;
                // A fresh ShopSettlementService is built with the request's context. The out value
                // total is returned to the client beside the page list without change.
                var list = new ShopSettlementService(_WorkContext).GetRechargeCountMoneyByPage(page, rows, filterRecharge, out total);
                return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = list });
            }
            catch (Exception ex)
            {
                // Parsing, mapping and service failures all end with the same message and code
                // 009901. Only ex.InnerException is passed on, not ex itself, so an exception with
                // no inner exception passes null.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取会员储值实充统计分页数据
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：page:页数；rows：行数；items:查询条件.）</param>
        [HttpPost]
        public ToResultJson GetShopSettlementTopUpMoneyPage([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var filterRecharge = param.ConvertToEntity<ShopSettlementFilterDto>();
                if (filterRecharge == null)
                    return new ToResultJson(0, "009901");

                string pageText = string.Empty, rowsText = string.Empty;
                int page = 0, rows = 0;
                if (!param.TryGetValue("page", out pageText) || string.IsNullOrEmpty(pageText))
                    pageText = "1";
                if (!param.TryGetValue("rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                    rowsText = "20";
                if (!int.TryParse(pageText, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(rowsText, out rows))
                    return new ToResultJson(0, "990002");

                var total = 0;
                // Parsing and error codes match GetShopSettlementRechargeCountMoneyPage and only
                // this service call differs, so changes to paging defaults or codes belong in both
                // actions.
                var list = new ShopSettlementService(_WorkContext).GetTopUpMoneyByPage(page, rows, filterRecharge, out total);
                return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = list });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 购导出总部财务报表（自动创建任务）
        /// </summary>
        [HttpPost]
        public ToResultJson ExportShopSettlement_Plan([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                // The pending-task check runs before the parameters are read, so a busy queue
                // answers with 009901 and the wait message even for malformed input. The shop
                // detail, shop report and headquarters financial exports pass the same
                // Export_OrderExcel and Web values, so all four share this one check.
                if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogTaskType.Export_OrderExcel, (int)DoTaskLogTaskSource.Web))
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");

                // Unlike the paged actions, the JSON is deserialized straight into
                // ShopSettlementFilterDto, and keys the DTO does not declare are ignored. A
                // literal JSON null yields null, which returns 009901.
                var param = JsonConvert.DeserializeObject<ShopSettlementFilterDto>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                    return new ToResultJson(0, "009901");

                string title = "";
                // If both bounds are set, the title is "时间范围：start - end". If only one bound is
                // set, the title shows that one date. If neither is set, the title is "导出时间:" plus
                // today's date. A value of 0 or below counts as unset. Each date is converted by
                // ToDateTimeByLong and formatted as yyyy年MM月dd日, so the time of day is dropped.
                if (param.StartTime > 0 && param.EndTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.StartTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.EndTime > 0)
                {
                    title = "时间范围：" + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    // DateTime.Now reads the server's local clock, so the date in the title is the
                    // server's date.
                    title = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The service builds the whole response, including its status and code, and the
                // controller returns it unchanged.
                return new ShopSettlementService(_WorkContext).GetShopSettlements_Plan(param, title);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取门店结算单统计分页数据
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：page:页数；rows：行数；items:查询条件.）</param>
        [HttpPost]
        public ToResultJson GetShopDetailPage([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // SelWhere is the filter type shared by the shop detail, shop report and
                // headquarters financial actions and their exports. Paging is parsed exactly as in
                // the other paged actions.
                var selWhere = param.ConvertToEntity<SelWhere>();
                if (selWhere == null)
                    return new ToResultJson(0, "009901");

                string pageText = string.Empty, rowsText = string.Empty;
                int page = 0, rows = 0;
                if (!param.TryGetValue("page", out pageText) || string.IsNullOrEmpty(pageText))
                    pageText = "1";
                if (!param.TryGetValue("rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                    rowsText = "20";
                if (!int.TryParse(pageText, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(rowsText, out rows))
                    return new ToResultJson(0, "990002");

                var total = 0;
                var list = new ShopSettlementService(_WorkContext).GetShopDetailDto(page, rows, selWhere, out total);
                return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = list });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 门店结算单导出 
        /// </summary>
        [HttpPost]
        public ToResultJson ExportShopDetail([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                // This uses the same shared pending-task check as the other shop and headquarters
                // exports, and it runs before the parameters are read.
                if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogTaskType.Export_OrderExcel, (int)DoTaskLogTaskSource.Web))
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");

                // The JSON is deserialized directly into SelWhere, so the dictionary mapping used
                // by GetShopDetailPage does not apply here.
                var param = JsonConvert.DeserializeObject<SelWhere>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                    return new ToResultJson(0, "009901");

                string title = "";
                if (param.StartTime > 0 && param.EndTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.StartTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.EndTime > 0)
                {
                    title = "时间范围：" + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    title = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The service returns the complete response. Only the filter and the title built
                // above are passed to it.
                return new ShopSettlementService(_WorkContext).ExportShopDetailDto(param, title);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取门店营业明细统计分页数据
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：page:页数；rows：行数；items:查询条件.）</param>
        [HttpPost]
        public ToResultJson GetShopReportPage([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var selWhere = param.ConvertToEntity<SelWhere>();
                if (selWhere == null)
                    return new ToResultJson(0, "009901");

                string pageText = string.Empty, rowsText = string.Empty;
                int page = 0, rows = 0;
                if (!param.TryGetValue("page", out pageText) || string.IsNullOrEmpty(pageText))
                    pageText = "1";
                if (!param.TryGetValue("rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                    rowsText = "20";
                if (!int.TryParse(pageText, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(rowsText, out rows))
                    return new ToResultJson(0, "990002");

                var total = 0;
                // The first call fetches only the requested page and sets total. The discount sum
                // below builds on both values.
                var list = new ShopSettlementService(_WorkContext).GetShopReportDto(page, rows, selWhere, out total);

                // This sums DiscountMoney over the whole filtered set; when the set spans more than
                // the returned page, all matching rows are fetched once as a single page for the sum.
                var allTotal = 0;
                // Example: with 45 matching rows and rows=20, list holds 20, so a second query
                // fetches page 1 with 45 rows. With 15 matching rows, list already holds all 15
                // and is reused without a second query. If page lies past the end, list is empty
                // while total is above 0, so the full set is still fetched.
                var allRows = total > list.Count() ? new ShopSettlementService(_WorkContext).GetShopReportDto(1, total, selWhere, out allTotal) : list;
                // An empty result sums to zero, and that zero is still returned as DiscountMoney.
                var countMoney = allRows.Sum(p => p.DiscountMoney);

                // DiscountMoney is added beside total and rows, so this response has one more
                // field than the other paged actions.
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    total,
                    rows = list,
                    DiscountMoney = countMoney
                });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        ///  导出门店营业报表
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：page:页数；rows：行数；items:查询条件.）</param>
        [HttpPost]
        public ToResultJson ExportShopReport([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                // This is the shared export check, so any pending export of this type and source
                // blocks this request.
                if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogTaskType.Export_OrderExcel, (int)DoTaskLogTaskSource.Web))
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");

                var param = JsonConvert.DeserializeObject<SelWhere>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                    return new ToResultJson(0, "009901");

                string title = "";
                if (param.StartTime > 0 && param.EndTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.StartTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.EndTime > 0)
                {
                    title = "时间范围：" + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    title = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The title follows the same rules as the other exports. The service returns the
                // response as is.
                return new ShopSettlementService(_WorkContext).ExportShopReportDto(param, title);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取总部收入统计分页数据
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：page:页数；rows：行数；items:查询条件.）</param>
        [HttpPost]
        public ToResultJson GetHeadquartersFinancialPage([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var selWhere = param.ConvertToEntity<SelWhere>();
                if (selWhere == null)
                    return new ToResultJson(0, "009901");

                string pageText = string.Empty, rowsText = string.Empty;
                int page = 0, rows = 0;
                if (!param.TryGetValue("page", out pageText) || string.IsNullOrEmpty(pageText))
                    pageText = "1";
                if (!param.TryGetValue("rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                    rowsText = "20";
                if (!int.TryParse(pageText, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(rowsText, out rows))
                    return new ToResultJson(0, "990002");

                var total = 0;
                // Paging and filter parsing match GetShopDetailPage, and no extra totals are added
                // to this response.
                var list = new ShopSettlementService(_WorkContext).GetHeadquartersFinancialDto(page, rows, selWhere, out total);
                return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = list });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        /// <summary>
        /// 总部财务导出
        /// </summary>
        [HttpPost]
        public ToResultJson ExportHeadquartersFinancialReport([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                // This is the same pending-task check as the other shop exports.
                if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogTaskType.Export_OrderExcel, (int)DoTaskLogTaskSource.Web))
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");

                var param = JsonConvert.DeserializeObject<SelWhere>(Request.Properties["ApiActionParameters"].ToString());
                if (param == null)
                    return new ToResultJson(0, "009901");

                string title = "";
                if (param.StartTime > 0 && param.EndTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.StartTime > 0)
                {
                    title = "时间范围：" + param.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (param.EndTime > 0)
                {
                    title = "时间范围：" + param.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    title = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The title rules and the returned response follow the other exports.
                return new ShopSettlementService(_WorkContext).ExportHeadquartersFinancialDto(param, title);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取支付交易记录分页数据
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串.</param>
        [HttpPost]
        public ToResultJson GetPaymentTransactionRecordPage([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var searchDto = param.ConvertToEntity<PaymentTransactionRecordSearchDto>();
                if (searchDto == null)
                    return new ToResultJson(0, "009901");

                string pageText = string.Empty, rowsText = string.Empty;
                int page = 0, rows = 0;
                if (!param.TryGetValue("page", out pageText) || string.IsNullOrEmpty(pageText))
                    pageText = "1";
                if (!param.TryGetValue("rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                    rowsText = "20";
                if (!int.TryParse(pageText, out page))
                    return new ToResultJson(0, "990001");
                if (!int.TryParse(rowsText, out rows))
                    return new ToResultJson(0, "990002");

                var total = 0;
                var paymentTransactionRecordService = new PaymentTransactionRecordService(_WorkContext);
                // searchDto is passed last here. total comes back through the out parameter as in
                // the other paged actions, and the result exposes Count, which is read below.
                var paymentTransactionRecords = paymentTransactionRecordService.GetPaymentTransactionRecordPage(page, rows, out total, searchDto);

                // sum stays null for every page after the first. A client must keep the page-1 sum
                // or call GetSumPaymentTransactionRecord.
                PaymentTransactionRecordSumDto sum = null;
                if (page == 1 && paymentTransactionRecords != null)
                {
                    sum = new PaymentTransactionRecordSumDto();
                    // When page 1 has no records, a placeholder with string totals "0.00" is
                    // returned, so the client still gets a sum object and no second query runs.
                    sum.TotalAmmount = "0.00";
                    sum.TotalPayFee = "0.00";
                    if (paymentTransactionRecords.Count > 0)
                    {
                        // Only a non-empty first page triggers the separate sum query over the
                        // whole searchDto filter. Its result replaces the placeholder object.
                        sum = paymentTransactionRecordService.GetSumPaymentTransactionRecord(searchDto);
                    }
                }

                // This response is built with an object initializer and sets no message, unlike
                // the four-argument constructor used by the settlement actions.
                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = new { total = total, rows = paymentTransactionRecords, sum = sum },
                };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        /// <summary>
        /// Returns only the aggregate for a payment record filter, with no paging. A client on a
        /// later page can get the sum here, since GetPaymentTransactionRecordPage sends sum only
        /// for page 1.
        /// </summary>
        [HttpPost]
        public ToResultJson GetSumPaymentTransactionRecord([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var searchDto = param.ConvertToEntity<PaymentTransactionRecordSearchDto>();
                if (searchDto == null)
                    return new ToResultJson(0, "009901");
                // The service result is sent as data without a null check.
                PaymentTransactionRecordSumDto sum = new PaymentTransactionRecordService(_WorkContext).GetSumPaymentTransactionRecord(searchDto);

                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = sum
                };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 支付交易记录导出
        /// </summary>
        [HttpPost]
        public ToResultJson ExportPaymentTransactionRecord_Plan([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                // This export reads its parameters through a string dictionary and
                // ConvertToEntity, like the paged actions. It makes no pending-task check before
                // calling the service.
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var searchDto = param.ConvertToEntity<PaymentTransactionRecordSearchDto>();
                if (searchDto == null)
                    return new ToResultJson(0, "009901");

                string title = "";
                if (searchDto.StartTime > 0 && searchDto.EndTime > 0)
                {
                    title = "时间范围：" + searchDto.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + searchDto.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.StartTime > 0)
                {
                    title = "时间范围：" + searchDto.StartTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (searchDto.EndTime > 0)
                {
                    title = "时间范围：" + searchDto.EndTime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    title = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The title is built with the same rules as the other exports.
                // PaymentTransactionRecordService returns the complete response.
                return new PaymentTransactionRecordService(_WorkContext).ExportPaymentTransactionRecord_Plan(searchDto, title);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 查找订单详细信息
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串.</param>
        [HttpPost]
        public ToResultJson FindPaymentRecordOrderDetail([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string orderId = string.Empty, orderType = string.Empty;

                // OrderID and OrderType are both required. If either is missing or empty, the
                // action returns 009901 with a message naming it before any service is built.
                if (!param.TryGetValue("OrderID", out orderId) || string.IsNullOrEmpty(orderId))
                    return new ToResultJson(0, "009901", "缺少参数:订单ID");
                if (!param.TryGetValue("OrderType", out orderType) || string.IsNullOrEmpty(orderType))
                    return new ToResultJson(0, "009901", "缺少参数:订单类型");

                var toResultJson = new ToResultJson(1, "000000");
                // orderType is parsed with int.Parse for each comparison, so non-numeric text
                // throws FormatException and ends in the catch as 009901. The branches are tried
                // in the order Recharge, RechargeCount, then 20.
                if (int.Parse(orderType) == (int)OrderTypeEnum.Recharge)
                {
                    toResultJson.data = new TopUpOrderService(_WorkContext).GetTopUpOrderByDetail(orderId);
                }
                else if (int.Parse(orderType) == (int)OrderTypeEnum.RechargeCount)
                {
                    toResultJson.data = new RechargeCountOrderService(_WorkContext).GetRechargeCountOrderByDetail(orderId);
                }
                else if (int.Parse(orderType) == 20)
                {
                    // The literal 20 is compared directly instead of through OrderTypeEnum, and
                    // orders with that type are read from MemCardService.
                    toResultJson.data = new MemCardService(_WorkContext).GetMemCardOrderByDetail(orderId);
                }
                else
                {
                    // Every number not matched above, including values outside OrderTypeEnum, is
                    // looked up as a general order log by the same orderId.
                    toResultJson.data = new OrderLogService(_WorkContext).GetDetail(orderId);
                }

                // Status 1 is returned whatever the lookup produced, since data is not checked for
                // null here.
                return toResultJson;
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 查找支付交易记录详细信息
        /// </summary>
        /// <param name="param_style">请求参数JSON格式字符串（主要参数：QuickPayLogID:支付交易记录ID）.</param>
        [HttpPost]
        public ToResultJson FindPaymentTransactionRecordDetail([FromBody] string param_style)
        {
            _WorkContext = Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string quickPayLogId = string.Empty;

                // QuickPayLogID is the only parameter read, and it is passed to the service as
                // text without parsing.
                if (!param.TryGetValue("QuickPayLogID", out quickPayLogId) || string.IsNullOrEmpty(quickPayLogId))
                    return new ToResultJson(0, "009901", "缺少参数:支付交易记录ID");

                var paymentTransactionRecordDetail = new PaymentTransactionRecordService(_WorkContext).FindPaymentTransactionRecordDetail(quickPayLogId);
                // Unlike FindPaymentRecordOrderDetail, a missing record is reported with status 0
                // and code 009905 instead of an empty success.
                if (paymentTransactionRecordDetail == null)
                    return new ToResultJson(0, "009905", "支付交易记录详情信息不存在");

                return new ToResultJson(1, "000000", "操作成功", paymentTransactionRecordDetail);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

    }
}

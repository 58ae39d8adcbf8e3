/*
 * Serves the money change, member card, inventory and allot report endpoints. Paged list actions
 * return one page of rows with a record count, and on a non-empty first page they also return
 * summary totals. Export actions first check that no task of the same kind is already in progress,
 * then pass the search DTO and a date description line to the report service and return its result
 * unchanged. Every action first stores the chain work context from the request properties in the
 * shared _WorkContext field, and each service it builds is created from that context. Filters are
 * parsed from the JSON string stored under ApiActionParameters, and any exception thrown while
 * handling them becomes a CustomValidException with code 009901.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using Luck.Garvetra.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Server.Application;
using Luck.Garvetra.DTO.Order;
using Newtonsoft.Json;
using Luck.Common.Extensions;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 统计报表
    /// </summary>
    public partial class StatisticalReportController : ApiController
    {
        #region 资金变动报表
        /// <summary>
        /// 导出资金变动报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportMoneyChange_Plan([FromBody] string param_style)
        {
            // Every service used below is built from this context, so a null entry ends the
            // request with code 009901 before any task check or query runs.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Anything thrown inside this block, including JSON parse errors and exceptions from
            // the services, reaches the catch below and is reported as a parameter format error.
            try
            {
                // HasTask reports whether a task of this kind is already in progress. While one
                // is, a second export is refused with a message and is not started. Each export
                // action in this file passes a different second argument (126, 127, 141, 124, 114,
                // 115).
                if (new DoTaskLogService(_WorkContext).HasTask(1, 126))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // The whole parameter JSON is bound directly onto the search DTO. Keys that match
                // no property are ignored under Json.NET's default settings, and a JSON literal
                // null yields null, which the next check turns into code 009901.
                var arg_request = JsonConvert.DeserializeObject<MoneyLogReportSearchDto>(Request.Properties["ApiActionParameters"].ToString());
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // The description handed to the export names the filtered dates. With both STime
                // and ETime above zero it shows 时间范围： followed by the start and end dates joined
                // by " - ". With only one of them set, only that date is shown. With neither set,
                // the current server date follows 导出时间:. A value of zero or below counts as not
                // set.
                var desc = "";
                if (arg_request.STime > 0 && arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.STime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else
                    desc = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                // The service's ToResultJson is returned as is, so its status, code and message
                // reach the client exactly as the export method sets them.
                return new MoneyLogService(_WorkContext).ExportMoneyReportList_Plan(arg_request, desc);
            }
            catch (Exception ex)
            {
                // Only the inner exception of the caught one is attached, so the outer exception's
                // own message and type are not carried on. When there is no inner exception, null
                // is passed.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion 

        #region 会员延时卡统计表
        /// <summary>
        /// 资金变动报表->会员购买延时卡报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemDelayPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The parameters are read as a flat string-to-string dictionary so that the paging
                // keys page and rows can be taken out next to the filter fields. The same
                // dictionary is then given to ConvertToEntity to build the search DTO.
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var arg_request = dic.ConvertToEntity<MemberDelayLogSearchReportDto>();
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int _pageIndex = 0;
                int _pageSize = 0;
                // A missing or empty page falls back to 1, and a missing or empty rows falls back
                // to 20. Neither value is range checked, so a page of 0 or a negative rows count
                // reaches the service as given. For example, page "" with rows "50" asks for page
                // 1 with 50 rows.
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex)) pageIndex = "1";
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize)) pageSize = "20";

                // A value that is present but not an integer stops the request before any query
                // runs. A page of "x" returns 990001; a page of "2" with rows "abc" passes this
                // check and returns 990002 below.
                if (!int.TryParse(pageIndex, out _pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out _pageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                int recordCount = 0;
                MemberDelayLogService delayLogService = new MemberDelayLogService(_WorkContext);
                // recordCount is filled through the out argument and returned as Count beside the
                // rows of the requested page.
                var list_other = delayLogService.GetDelayReportList(_pageIndex, _pageSize, out recordCount, arg_request);
                SumOrderGoodsDto result_stat = null;
                // Totals are queried only for page 1 when it has at least one row, so SumStat is
                // null on later pages and on empty results. A client that shows totals has to keep
                // the ones from the first page. The totals call receives only the search DTO and
                // no paging values.
                if (_pageIndex == 1 && list_other != null && list_other.Count > 0)
                {
                    result_stat = new SumOrderGoodsDto();
                    result_stat = delayLogService.GetSumDelayInfo(arg_request);
                }
                // The payload keys are Count, ItemList and SumStat. The other list actions in this
                // file use the same names and leave out SumStat where no totals are computed.
                var result_dic = new
                {
                    Count = recordCount,
                    ItemList = list_other,
                    SumStat = result_stat
                };
                // Within this action, success is reported with status 1 and code 000000 even when
                // ItemList is empty.
                return new ToResultJson(1, "000000", "操作成功", result_dic);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 资金变动报表-会员延时卡报表-导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportMemDelayChange_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                if (new DoTaskLogService(_WorkContext).HasTask(1, 127))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // Unlike GetMemDelayPage, this export binds the JSON straight onto
                // MemberDelayLogSearchReportDto without the dictionary and ConvertToEntity step,
                // so no page or rows values are read here.
                var arg_request = JsonConvert.DeserializeObject<MemberDelayLogSearchReportDto>(Request.Properties["ApiActionParameters"].ToString());
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var desc = "";
                if (arg_request.STime > 0 && arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.STime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else
                    desc = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

                // ExportDelayReportList_Plan receives the filter type that GetMemDelayPage uses,
                // together with the date line built above.
                return new MemberDelayLogService(_WorkContext).ExportDelayReportList_Plan(arg_request, desc);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 会员闺女卡统计表
        /// <summary>
        /// 资金变动报表->会员闺女卡报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDaughterCardMoneyChangePage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // The parsing matches the delay card list, with MemberDaughterCardSearchReportDto
                // as the target type.
                var arg_request = dic.ConvertToEntity<MemberDaughterCardSearchReportDto>();
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int _pageIndex = 0;
                int _pageSize = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex)) pageIndex = "1";
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize)) pageSize = "20";

                if (!int.TryParse(pageIndex, out _pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out _pageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                int recordCount = 0;
                // A single query runs here. No totals are computed for this report, so the
                // response carries only Count and ItemList.
                var list_other = new MemberDaughterCardService(_WorkContext).GetMemberDaughterReportList(_pageIndex, _pageSize, out recordCount, arg_request);
                var result_dic = new
                {
                    Count = recordCount,
                    ItemList = list_other
                };
                return new ToResultJson(1, "000000", "操作成功", result_dic);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 资金变动报表-会员闺女卡报表-导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportDaughterCardMoneyChange_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                if (new DoTaskLogService(_WorkContext).HasTask(1, 141))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // Bound directly from the JSON, as in the other exports, so fields reach the DTO
                // through Json.NET rather than ConvertToEntity. A filter field added to the DTO
                // has to work on both paths.
                var arg_request = JsonConvert.DeserializeObject<MemberDaughterCardSearchReportDto>(Request.Properties["ApiActionParameters"].ToString());
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var desc = "";
                if (arg_request.STime > 0 && arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.STime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else
                    desc = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

                // The daughter card export gets the same DTO type as
                // GetDaughterCardMoneyChangePage, plus the date line.
                return new MemberDaughterCardService(_WorkContext).ExportMemberDaughterCardReportList_Plan(arg_request, desc);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 会员次卡统计表
        /// <summary>
        /// 资金变动报表->会员次卡报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemCountCardReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // RechargeCountSearchReport is the filter type for the count card report, and the
                // export action below binds the same type.
                var arg_request = dic.ConvertToEntity<RechargeCountSearchReport>();
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int _pageIndex = 0;
                int _pageSize = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex)) pageIndex = "1";
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize)) pageSize = "20";

                if (!int.TryParse(pageIndex, out _pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out _pageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                int recordCount = 0;
                // One TopUpOrderService instance serves both the page query and the totals query
                // in this request.
                TopUpOrderService topUpOrderService = new TopUpOrderService(_WorkContext);
                var list_other = topUpOrderService.GetMemCountCardByPage(_pageIndex, _pageSize, out recordCount, arg_request);
                SumCountCardDto result_stat = null;
                // As in the other list actions, SumCountCardDto totals are fetched only for a
                // non-empty first page.
                if (_pageIndex == 1 && list_other != null && list_other.Count > 0)
                {
                    result_stat = new SumCountCardDto();

                    result_stat = topUpOrderService.GetSumMemCountCard(arg_request);
                }
                var result_dic = new
                {
                    Count = recordCount,
                    ItemList = list_other,
                    SumStat = result_stat
                };
                return new ToResultJson(1, "000000", "操作成功", result_dic);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 会员次卡统计表--导出
        /// <summary>
        /// 会员次卡统计表-导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportMemCountCardList_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                if (new DoTaskLogService(_WorkContext).HasTask(1, 124))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // The STime and ETime used for the description come from this DTO, so the date
                // line follows the same rules as in the other exports.
                var arg_request = JsonConvert.DeserializeObject<RechargeCountSearchReport>(Request.Properties["ApiActionParameters"].ToString());
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var desc = "";
                if (arg_request.STime > 0 && arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.STime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else
                    desc = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

                // The count card export is handed to the same TopUpOrderService class that serves
                // the paged count card query.
                return new TopUpOrderService(_WorkContext).ExportMemCountCardList_Plan(arg_request, desc);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 当前库存
        /// <summary>
        /// 订单统计表->当前库存报表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetInventoryReportPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // InventoryReportSearchDto is built the same way as the other list filters. A null
                // result from ConvertToEntity returns 009901.
                var arg_request = dic.ConvertToEntity<InventoryReportSearchDto>();
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int _pageIndex = 0;
                int _pageSize = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex)) pageIndex = "1";
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize)) pageSize = "20";

                if (!int.TryParse(pageIndex, out _pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out _pageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                int recordCount = 0;
                // One InventoryOrderDetailService instance runs both the page query and the totals
                // query. The same service class also serves the allot reports and the bill detail
                // lookup below.
                InventoryOrderDetailService inventOrder = new InventoryOrderDetailService(_WorkContext);
                var list_other = inventOrder.GetInventoryReportList(_pageIndex, _pageSize, out recordCount, arg_request);
                SumInventOrderDto result_stat = null;
                // Inventory totals use SumInventOrderDto, the same type the allot list below uses
                // for its totals, and are fetched only for a non-empty first page.
                if (_pageIndex == 1 && list_other != null && list_other.Count > 0)
                {
                    result_stat = new SumInventOrderDto();
                    result_stat = inventOrder.GetInventSumInfo(arg_request);
                }
                var result_dic = new
                {
                    Count = recordCount,
                    ItemList = list_other,
                    SumStat = result_stat
                };
                return new ToResultJson(1, "000000", "操作成功", result_dic);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 订单统计表-当前库存报表-导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportInventoryReport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {

                if (new DoTaskLogService(_WorkContext).HasTask(1, 114))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // InventoryReportSearchDto also carries STime and ETime, so the description line
                // follows the same date rules as the other exports.
                var arg_request = JsonConvert.DeserializeObject<InventoryReportSearchDto>(Request.Properties["ApiActionParameters"].ToString());
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var desc = "";
                if (arg_request.STime > 0 && arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.STime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else
                    desc = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

                // The inventory export goes through
                // InventoryOrderDetailService.ExportInventoryReportList_Plan with the bound DTO
                // and the date line.
                return new InventoryOrderDetailService(_WorkContext).ExportInventoryReportList_Plan(arg_request, desc);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion 

        #region 调价统计明细
        /// <summary>
        /// 订单统计表->调价统计表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindStockAllotDetail([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // This detail lookup uses no search DTO. Its only filter is billCode, and when
                // that key is absent TryGetValue leaves billCode null, which is passed to
                // GetDetailListByCode as is.
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string billCode = string.Empty;
                dic.TryGetValue("billCode", out billCode);
               

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int _pageIndex = 0;
                int _pageSize = 0;
                // Paging follows the same rules as the list actions: 1 and 20 when a key is
                // missing or empty, and 990001 or 990002 when a value is not an integer.
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex)) pageIndex = "1";
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize)) pageSize = "20";

                if (!int.TryParse(pageIndex, out _pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out _pageSize))
                {
                    return new ToResultJson(0, "990002");
                }

                int recordCount = 0;
                // The rows are looked up by bill code instead of a search DTO. No totals are
                // computed, so the response has only Count and ItemList.
                var list_other = new InventoryOrderDetailService(_WorkContext).GetDetailListByCode(_pageIndex, _pageSize, out recordCount, billCode);
                var result_dic = new
                {
                    Count = recordCount,
                    ItemList = list_other
                };
                return new ToResultJson(1, "000000", "操作成功", result_dic);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
      /// <summary>
      /// 订单统计表->调价统计表
      /// </summary>
      /// <param name="param_style"></param>
      /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStockAllotPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // AllotReportSearchDto is the filter type for both this list and
                // ExportStockAllot_Plan.
                var arg_request = dic.ConvertToEntity<AllotReportSearchDto>();
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int _pageIndex = 0;
                int _pageSize = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex)) pageIndex = "1";
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize)) pageSize = "20";

                if (!int.TryParse(pageIndex, out _pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out _pageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                int recordCount = 0;
                InventoryOrderDetailService inventOrder = new InventoryOrderDetailService(_WorkContext);
                var list_other = inventOrder.GetAllotReportList(_pageIndex, _pageSize, out recordCount, arg_request);
                SumInventOrderDto result_stat = null;
                // GetAllotSumInfo returns SumInventOrderDto and, as for the inventory report, is
                // called only for a non-empty first page.
                if (_pageIndex == 1 && list_other != null && list_other.Count > 0)
                {
                    result_stat = new SumInventOrderDto();
                    result_stat = inventOrder.GetAllotSumInfo(arg_request);
                }
                var result_dic = new
                {
                    Count = recordCount,
                    ItemList = list_other,
                    SumStat = result_stat
                };
                return new ToResultJson(1, "000000", "操作成功", result_dic);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 订单统计表-调价统计表-导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportStockAllot_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                if (new DoTaskLogService(_WorkContext).HasTask(1, 115))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // The parameter string is read once and parsed twice below: first as a string
                // dictionary to pick out Detail, then as the search DTO.
                var dicJson = Request.Properties["ApiActionParameters"].ToString();
              
             
                Dictionary<string,string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(dicJson);
                string type = string.Empty;
                // Detail is passed to the export as its type argument. When the key is missing,
                // TryGetValue sets type to null and that null is passed on.
                dic.TryGetValue("Detail",out type);

                // The same JSON text is bound onto AllotReportSearchDto. A null result returns
                // 009901 before the description is built.
                var arg_request = JsonConvert.DeserializeObject<AllotReportSearchDto>(dicJson);
                if (arg_request == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var desc = "";
                if (arg_request.STime > 0 && arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.STime > 0)
                    desc = "时间范围：" + arg_request.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else if (arg_request.ETime > 0)
                    desc = "时间范围：" + arg_request.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
                else
                    desc = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

                // Unlike the other exports, this service call takes three values: the search DTO,
                // the Detail value and the date line, in that order.
                return new InventoryOrderDetailService(_WorkContext).ExportAllotReportList_Plan(arg_request, type,desc);

            }
            catch (Exception ex)
            {
                // The Detail lookup, both parses and the export call all sit inside the try, so a
                // failure in any of them is reported with the same 009901 format error.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion
    }
}

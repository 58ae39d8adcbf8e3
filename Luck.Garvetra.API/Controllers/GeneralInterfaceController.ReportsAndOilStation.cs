/*
 * Serves Web API POST actions for reports, fuel-station oil goods and guns, oil discounts and
 * coupons, oil consumption and receipt templates, as one part of a partial controller. Every
 * action first takes the work context stored under Request.Properties["ApiWorkContext"], keeps it
 * in the shared _WorkContext field and answers status 0 with code 009901 when it is null. Actions
 * that need input then deserialize the JSON string under
 * Request.Properties["ApiActionParameters"], into a string dictionary or a DTO. Each action then
 * builds a new application service around the context and calls it. The result is wrapped in a
 * ToResultJson with status 1 and code 000000, or the service's own ToResultJson is returned as is.
 */
using System;
using System.Web;
using Luck.Garvetra.Core;
using Luck.Garvetra.Application;
using Luck.Common.Log4Net;
using Luck.Garvetra.Domain.Enum;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Utils.Printer;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Luck.Common.Pay;
using Luck.Common.Core;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Domain.Entities;
using System.Net.Http.Headers;
using System.Drawing.Imaging;
using Luck.Weixin.Application;
using System.Web.UI;

using Luck.Garvetra.Application.Statistics;
using Luck.Garvetra.DTO.Statistics;
using Luck.Garvetra.Data;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 由于data模块相关内容部分还在Garvetra.Luck项目中。这里存放相关业务接口，暂时由API项目处理
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 报表相关--

        /// <summary>
        /// 获取企业库存信息
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetQyGoodsStockPage([FromBody] string param_style)
        {

            // 获取配置和用户信息
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            // 进行用户验证
            if (_WorkContext == null) //check登录
                return new ToResultJson { status = 0, message_code = "009901" };

            // These starting values do not survive a missing key, because TryGetValue sets its out
            // argument to null when the key is absent. Only rows keeps its value, so the page size
            // is always 20 and cannot be set by the request.
            string ShopId = "";
            string Key = "";
            string page = "1";
            int rows = 20;

            // Dictionary keys are matched case-sensitively, so this action needs "ShopId", "Key"
            // and "Page" spelled exactly so. Other actions in this controller read "shopID" or
            // "ShopID" for a similar value.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            // A missing or empty ShopId is refused with 990003 before any service is built.
            if (!dic.TryGetValue("ShopId", out ShopId) || string.IsNullOrEmpty(ShopId))
                return new ToResultJson { status = 0, message_code = "990003" };

            // Key must be present but, unlike ShopId and Page, may be an empty string; an empty
            // Key still reaches the service.
            if (!dic.TryGetValue("Key", out Key))
                return new ToResultJson { status = 0, message_code = "990003" };

            // Page is only checked for presence and emptiness here; its numeric parse happens
            // later, at the service call.
            if (!dic.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                return new ToResultJson { status = 0, message_code = "990003" };


            // The stock service is created per request with the work context, so it sees the same
            // caller as the login check above.
            Luck.Garvetra.Application.GoodsStockService goodsStock = new GoodsStockService(_WorkContext);
            // Set to zero only so it can be passed by out; the service's value replaces it.
            int total = 0;
            // int.Parse throws on a non-numeric Page, because only presence and emptiness are
            // checked above. total is filled by the service through out and returned beside the
            // rows.
            var data = goodsStock.GoodsStockPage(int.Parse(page), rows, out total, null, ShopId, Key);
            // The payload wraps the rows as Detail beside total, so a client can page through the
            // results with the fixed size of 20.
            return new ToResultJson { status = 1, message_code = "000000", message = "操作成功", data = new { Detail = data, total = total } };

        }

        /// <summary>
        /// 回访记录 -- 企业版
        /// </summary>
        [HttpPost]
        public ToResultJson GetReturnVisitListTop([FromBody] string param_style)
        {
            // This action reads no request parameters, so its list depends only on the work
            // context.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Called without arguments; any filtering or limit on the list comes from the service
            // and the context alone.
            var svr = new Luck.Garvetra.Application.ReturnVisitService(_WorkContext);
            var list = svr.GetReturnVisitListTop();

            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 回访记录 -- 企业版
        /// </summary>
        [HttpPost]
        public ToResultJson GetQyReturnVisitList([FromBody] string param_style)
        {
            // Same login check as the other actions; a null context ends the call with 009901.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson { status = 0, message_code = "009901" };

            // The whole parameter JSON is mapped onto SearchReturnVisitDto by property name, so
            // filters and paging come from the DTO fields rather than from dictionary keys.
            var stockFilterDto = JsonConvert.DeserializeObject<SearchReturnVisitDto>(Request.Properties["ApiActionParameters"].ToString());

            // A null DTO is answered with 009901, the same code used for a missing work context.
            if (stockFilterDto == null)
                return new ToResultJson { status = 0, message_code = "009901" };

            // Filled by the service through out and returned next to the list as total.
            int total = 0;
            var svr = new Luck.Garvetra.Application.ReturnVisitService(_WorkContext);
            // The service takes the whole DTO and reports the overall count separately from the
            // returned page.
            var list = svr.GetQyReturnVisitList(stockFilterDto, out total);

            return new ToResultJson { status = 1, message_code = "000000", message = "操作成功", data = new { Detail = list, total = total } };
        }




        /// <summary>
        /// 获取有序会员相关
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemberStatisticsByShopByDate([FromBody] string param_style)
        {
            // Same login check as the other report actions in this region.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Only the "ShopId" key is read from the parameters; any other keys are ignored.
            Dictionary<string, string> paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string _ShopID = "";
            // ShopId is required; a missing or empty value returns 990003 without calling the
            // statistics service.
            if (!paramDict.TryGetValue("ShopId", out _ShopID) || string.IsNullOrEmpty(_ShopID))
                return new ToResultJson(0, "990003");


            // The caller's UID comes from the work context, not from the request, so a client
            // cannot ask on behalf of another user.
            var list = new DataStatisticsService(_WorkContext).GetMemberStatisticsByShopByDate(_ShopID, _WorkContext.UID);

            return new ToResultJson(1, "000000", "操作成功", list);
        }


        /// <summary>
        /// 充值单列表获取
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTopUpOrderList([FromBody] string param_style)
        {
            // Same login check as the other actions in this file.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson { status = 0, message_code = "009901" };

            // The raw JSON string is kept in a variable so the same text can be deserialized
            // twice, once as a dictionary and once as a DTO.
            var deserializeStr = Request.Properties["ApiActionParameters"].ToString();
            var paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(deserializeStr);
            // Filter fields are bound from the request JSON by property name on
            // TopUpOrderFilterDto.
            var filterDto = JsonConvert.DeserializeObject<TopUpOrderFilterDto>(deserializeStr);

            // The paging values are fixed and not taken from the request, so this call always asks
            // for the first 20 orders. docCount is filled by the service through out but is not
            // returned.
            int pageIndex = 1;
            int pageSize = 20;
            int docCount = 0;
           
            // The service receives the work context, so the orders it returns belong to the
            // caller's context.
            var svr = new TopUpOrderService(_WorkContext);
            // Sorting is by "CreateTime" with IsDesc false; neither value can be changed from the
            // request.
            var Order = "CreateTime";
            var IsDesc = false;
            // docCount is passed by out and receives the service's count.
            var list = svr.GetTopUpOrderByPaged(pageIndex, pageSize, out docCount, filterDto, Order, IsDesc);

            // Unlike the other paged actions, data is the list itself, with no total beside it.
            return new ToResultJson { status = 1, message_code = "000000", message = "操作成功", data = list };
        }


        /// <summary>
        /// 分析报表-客户消费分析
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCustomerConsumeAnalysisData([FromBody] string param_style)
        {
            // Same login check as the other analysis report actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The date keys here are "sDate" and "eDate" and the shop key is "shopID"; all three
            // are optional.
            var paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string startTime = string.Empty;
            string endTime = string.Empty;
            string shopId = string.Empty;

            // A missing key leaves the variable null, which the IsNullOrEmpty tests below treat
            // the same as an empty value.
            paramDict.TryGetValue("sDate", out startTime);
            paramDict.TryGetValue("eDate", out endTime);
            // A missing shopID leaves shopId null, and that null is passed on to the service
            // through the DTO.
            paramDict.TryGetValue("shopID", out shopId);

            // Created with the work context before the dates are worked out; the service is only
            // called once the input DTO is built.
            DataAnalysisService _DataAnalysisService = new DataAnalysisService(_WorkContext);

            // The defaults span eight calendar days: midnight seven days before today up to
            // 23:59:59 today. A call made at 15:30 on day D covers D-7 00:00:00 through D
            // 23:59:59.
            DateTime _sDate = DateTime.Now.Date.AddDays(-7);
            DateTime _eDate = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(startTime))
            {
                // DateTime.Parse uses the server's current culture and throws FormatException on
                // text it cannot read; the exception is not caught here.
                _sDate = DateTime.Parse(startTime);
            }

            if (!string.IsNullOrEmpty(endTime))
            {
                // Adding 23:59:59 makes a date-only eDate cover its whole day. If the text already
                // carries a time, for example 08:00, the end moves to 07:59:59 the next day.
                _eDate = DateTime.Parse(endTime).AddHours(23).AddMinutes(59).AddSeconds(59);
            }

            // The three values are copied into one DTO so the service gets the range and shop
            // together.
            AnalysisInputDto analysisInput = new AnalysisInputDto();

            analysisInput.StartTime = _sDate;
            analysisInput.EndTime = _eDate;
            analysisInput.ShopId = shopId;

            // The service receives the same start/end/shop input that the other analysis actions
            // build.
            CustomerConsumeShowDto list = _DataAnalysisService.GetCustomerConsumeAnalysisData(analysisInput);
            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 分析报表-商品消费分析
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsConsumeAnalysisData([FromBody] string param_style)
        {
            // Same login check and the same parameter handling as the customer analysis action.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The same optional keys are read: "sDate", "eDate" and "shopID".
            var paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string startTime = string.Empty;
            string endTime = string.Empty;
            string shopId = string.Empty;

            paramDict.TryGetValue("sDate", out startTime);
            paramDict.TryGetValue("eDate", out endTime);
            paramDict.TryGetValue("shopID", out shopId);

            // Built before the date handling; it is only used once the input DTO is ready.
            DataAnalysisService _DataAnalysisService = new DataAnalysisService(_WorkContext);

            // Default range: from midnight seven days back to the last second of today.
            DateTime _sDate = DateTime.Now.Date.AddDays(-7);
            DateTime _eDate = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            // A non-empty sDate replaces the default start as parsed, with no time adjustment.
            if (!string.IsNullOrEmpty(startTime))
            {
                _sDate = DateTime.Parse(startTime);
            }

            // A non-empty eDate is moved forward by 23:59:59, so a date-only value includes that
            // whole day.
            if (!string.IsNullOrEmpty(endTime))
            {
                _eDate = DateTime.Parse(endTime).AddHours(23).AddMinutes(59).AddSeconds(59);
            }

            // The range and shop go to the service together in one DTO.
            AnalysisInputDto analysisInput = new AnalysisInputDto();

            analysisInput.StartTime = _sDate;
            analysisInput.EndTime = _eDate;
            analysisInput.ShopId = shopId;

            // Returns the goods-side analysis for the range; the data shape is decided by the
            // service.
            GoodsHotSaleDataAnalysisShowDto list = _DataAnalysisService.GetGoodsConsumeAnalysisData(analysisInput);
            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 分析报表-商品销售排名分析
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetHotSaleAnalysisData([FromBody] string param_style)
        {
            // Same login check and parameter handling as the two analysis actions above.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Reads the same optional keys, "sDate", "eDate" and "shopID", with the same defaults.
            var paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string startTime = string.Empty;
            string endTime = string.Empty;
            string shopId = string.Empty;

            paramDict.TryGetValue("sDate", out startTime);
            paramDict.TryGetValue("eDate", out endTime);
            paramDict.TryGetValue("shopID", out shopId);

            // Constructed with the work context, like the other analysis actions.
            DataAnalysisService _DataAnalysisService = new DataAnalysisService(_WorkContext);

            // Defaults run from seven days back at midnight to today at 23:59:59.
            DateTime _sDate = DateTime.Now.Date.AddDays(-7);
            DateTime _eDate = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(startTime))
            {
                // An unparsable sDate throws FormatException out of the action.
                _sDate = DateTime.Parse(startTime);
            }

            if (!string.IsNullOrEmpty(endTime))
            {
                // The end date is pushed to 23:59:59 of its day when it is given without a time.
                _eDate = DateTime.Parse(endTime).AddHours(23).AddMinutes(59).AddSeconds(59);
            }

            // The same DTO shape as the other analysis actions carries the range and shop.
            AnalysisInputDto analysisInput = new AnalysisInputDto();

            analysisInput.StartTime = _sDate;
            analysisInput.EndTime = _eDate;
            analysisInput.ShopId = shopId;

            // Only this call differs from the two analysis actions above; the input handling is
            // identical.
            MemHotSaleDataAnalysisShowDto list = _DataAnalysisService.GetHotSaleAnalysisData(analysisInput);
            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 获取销售日结表报表数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDailyStatementStatisticsByDate([FromBody] string param_style)
        {
            // Same login check as the other report actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The keys here are "_SD", "_ED", "shopId" and "userId", which differ in spelling from
            // the analysis actions, so clients must match each action's keys.
            Dictionary<string, string> paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string _SD = string.Empty;
            string _ED = string.Empty;
            string shopId = string.Empty;
            string userId = string.Empty;

            paramDict.TryGetValue("_SD", out _SD);
            paramDict.TryGetValue("_ED", out _ED);
            paramDict.TryGetValue("shopId", out shopId);
            // A missing userId leaves the variable null, and it is passed to the service that way.
            paramDict.TryGetValue("userId", out userId);

            // Created before the parameters are checked; it is only called after shopId may have
            // been replaced below.
            DataStatisticsService _DataStatisticsService = new DataStatisticsService(_WorkContext);

            // Default range is today only: from 00:00:00 to 23:59:59.
            DateTime _sDate = DateTime.Now.Date;
            DateTime _eDate = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(_SD))
            {
                // A non-empty _SD is parsed with the current culture; invalid text throws
                // FormatException.
                _sDate = DateTime.Parse(_SD);
            }

            if (!string.IsNullOrEmpty(_ED))
            {
                // Unlike the analysis actions, _ED is used exactly as parsed, so a date-only _ED
                // ends the range at 00:00:00 of that day, not 23:59:59.
                _eDate = DateTime.Parse(_ED);
            }

            // When the context's MShopID and ShopID differ, the request's shopId is ignored and
            // replaced by the context's ShopID. Only when they are equal does the requested shop
            // reach the service.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                shopId = _WorkContext.ShopID;
            }

            //如果选的是特定的员工
            DailyStatementStatisticsDto report = _DataStatisticsService.GetDailyStatementStatisticsByDate(_sDate, _eDate, shopId, userId, 0);

            // The statistics DTO is returned as the data payload.
            return new ToResultJson(1, "000000", "操作成功", report);
        }
        #endregion

        #region 油站相关--

        /// <summary>
        /// 油品编码分类枪编码获取
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetOilsClass([FromBody] string param_style)
        {
            // Same login check as the other oil-station actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)//没验证
                return new ToResultJson(0, "009901");

            // No request parameters are read; the list depends only on the work context.
            OilsClassService _OilsClassService = new OilsClassService(_WorkContext);
            // The service returns the selectable oil classes, which are passed straight through as
            // data.
            List<OilsClassSelectDto> oilsClassSelectDtos = _OilsClassService.GetOilsClassSelectList();
            return new ToResultJson(1, "000000", "操作成功", oilsClassSelectDtos);
        }


        /// <summary>
        /// 油枪管理列表获取
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetOilsGunList([FromBody] string param_style)
        {
            // Same login check as the other oil-station actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)//没验证
                return new ToResultJson { status = 0, message_code = "009901" };

            // "OilsClass", "Page" and "Rows" are read; all of them are optional.
            var paramDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string OilsClass = string.Empty;
            // A missing OilsClass leaves the variable null, and null is passed to the service.
            paramDict.TryGetValue("OilsClass", out OilsClass);

            string page, rows;
            int Page, Rows;
            // Missing or empty paging values fall back to page 1 and 20 rows before they are
            // parsed.
            if (!paramDict.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) { page = "1"; }
            if (!paramDict.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) { rows = "20"; }

            // Non-numeric paging text is refused with 990001 for Page and 990002 for Rows, rather
            // than throwing as GetQyGoodsStockPage does. Zero or negative numbers pass these
            // checks.
            if (!int.TryParse(page, out Page)) { return new ToResultJson { status = 0, message_code = "990001" }; }
            if (!int.TryParse(rows, out Rows)) { return new ToResultJson { status = 0, message_code = "990002" }; }

            // Created only after the paging values have parsed.
            OilsGunService _OilsGunService = new OilsGunService(_WorkContext);
            int total = 0;
            // total is filled by the service through out and returned with the page.
            List<OilsGunOrderList> OilsGunPageList = _OilsGunService.GetOilsGunOrderList(Page, Rows, OilsClass, out total);

            // The page is returned under the key data inside data, not as Detail as in
            // GetQyGoodsStockPage.
            return new ToResultJson { status = 1, message_code = "000000", message = "操作成功", data = new { total = total, data = OilsGunPageList } };
        }


        /// <summary>
        /// 获取 油品报表选择 油品列表
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetOilGoodsReportSelectList([FromBody] string param_style)
        {
            // Same login check as the other select-list actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null) //check登录
                return new ToResultJson(0, "009901"); ;

            // Only the optional "OilsClass" key is read from the parameters.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string OilsClass = string.Empty;

            // When the key is absent, OilsClass becomes null and the service receives null.
            dic.TryGetValue("OilsClass", out OilsClass);

            OilsGoodsService _OilsGoodsService = new OilsGoodsService(_WorkContext);
            // The service builds the oil goods choices for the given class, or with a null class.
            List<OilGoodsReportSelectDto> oilGoodsReport = _OilsGoodsService.GetOilGoodsReportSelectList(OilsClass);

            return new ToResultJson(1, "000000", "操作成功", oilGoodsReport);
        }

        /// <summary>
        /// 获取 油品报表选择 油枪列表
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetOilGunReportSelectList([FromBody] string param_style)
        {
            // Same login check as the other select-list actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null) //check登录
                return new ToResultJson(0, "009901"); ;


            // Three optional filters are read; each one is null when its key is missing.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string OilGoodID = string.Empty;
            string ShopID = string.Empty;
            string OilsClass = string.Empty;

            // Keys are matched case-sensitively, so "OilsClass", "OilGoodID" and "ShopID" must be
            // spelled exactly so.
            dic.TryGetValue("OilsClass", out OilsClass);

            dic.TryGetValue("OilGoodID", out OilGoodID);

            dic.TryGetValue("ShopID", out ShopID);

            OilsGunService _OilsGunService = new OilsGunService(_WorkContext);
            // The arguments go to the service in the order OilGoodID, ShopID, OilsClass, which is
            // not the order in which they are read.
            List<OilGunReportSelectDto> oilGoodsReport = _OilsGunService.GetOilGunReportSelectList(OilGoodID, ShopID, OilsClass);
            return new ToResultJson(1, "000000", "操作成功", oilGoodsReport);


        }


        /// <summary>
        /// 获取 PC端 根据门店获取油枪信息
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson BindOilGunSelectList([FromBody] string param_style)
        {
            // Same login check as the other oil gun actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null) //check登录
                return new ToResultJson(0, "009901"); ;

            // Only "ShopID" is read; no class or goods filter applies here.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string ShopID = string.Empty;

            // A missing ShopID passes null to the service.
            dic.TryGetValue("ShopID", out ShopID);

            OilsGunService _OilsGunService = new OilsGunService(_WorkContext);
            // The gun list for the shop is returned as data without any paging.
            List<OilGunReportSelectDto> oilGoodsReport = _OilsGunService.BindOilGunSelectList(ShopID);

            return new ToResultJson(1, "000000", "操作成功", oilGoodsReport);

        }


        /// <summary>
        /// Looks up a member by plate number and returns the member service's ToResultJson
        /// unchanged, so its status and code come from that service.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemByPlateNumber([FromBody] string param_style)
        {
            // Same login check as the other actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            // Reads the keys "PlateNumber" and "IsSearchDaughterCard".
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            
            string PlateNumber = string.Empty;
            string IsSearchDaughterCard = string.Empty;

            dic.TryGetValue("IsSearchDaughterCard", out IsSearchDaughterCard);
            dic.TryGetValue("PlateNumber", out PlateNumber);            

            // An empty or missing PlateNumber is refused with 990038 before any lookup.
            if (string.IsNullOrEmpty(PlateNumber))
            {
                return new ToResultJson(0, "990038");
            }

            // A missing or blank IsSearchDaughterCard becomes "0".
            if (string.IsNullOrWhiteSpace(IsSearchDaughterCard)) { IsSearchDaughterCard = "0"; }

            // Convert.ToInt32 turns "1" into 1 but throws FormatException on non-numeric text such
            // as "yes"; nothing here catches it.
            return new MemCardService(_WorkContext).GetMemberByPlateNumber(PlateNumber,Convert.ToInt32(IsSearchDaughterCard));
        }

        #endregion



        /// <summary>
        /// 计算折扣详情
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetOilsDiscount([FromBody] string param_style)
        {
            // Same login check as the other discount actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null) //check登录
                return new ToResultJson(0, "009901"); ;

            // "LevelID" and "OilGoodID" are read; LevelID may be left out.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string LevelID = string.Empty;
            string OilGoodID = string.Empty;
            // The guest fallback below runs before OilGoodID is checked, so a request missing both
            // still looks up the guest record before it is refused.
            dic.TryGetValue("LevelID", out LevelID);

            // With no LevelID given, the LevelID of the guest record is used.
            // FindConsumeOilsDiscountInfo uses the guest's LevelID in the same situation.
            if (string.IsNullOrEmpty(LevelID))
                LevelID = new MemCardService(_WorkContext).GetGuest().LevelID;

            // OilGoodID is read only after LevelID has been settled.
            dic.TryGetValue("OilGoodID", out OilGoodID);

            // A missing OilGoodID returns 990040, while FindConsumeOilsDiscountInfo returns 009904
            // with a message for the same case.
            if (string.IsNullOrEmpty(OilGoodID))
            {
                return new ToResultJson(0, "990040");
            }

            // The filter carries either the requested LevelID or the guest's LevelID.
            OilsDiscountFilter filter = new OilsDiscountFilter
            {
                LevelID = LevelID,
                OilGoodID = OilGoodID
            };

            // The order service computes the discount details from the filter.
            OilsDiscountDto dto = new OilsOrderService(_WorkContext).GetOilsDiscountInfo(filter);

            return new ToResultJson(1, "000000", "操作成功", dto);
        }

        /// <summary>
        /// 计算折扣详情
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        public ToResultJson FindConsumeOilsDiscountInfo([FromBody] string param_style)
        {
            // Has no verb attribute; under Web API's naming convention a method whose name does
            // not start with an HTTP verb is served for POST. Its input handling matches
            // GetOilsDiscount, but it returns a different DTO type.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null) //check登录
                return new ToResultJson(0, "009901"); ;

            // Reads the same "LevelID" and "OilGoodID" keys as GetOilsDiscount.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string LevelID = string.Empty;
            string OilGoodID = string.Empty;
            dic.TryGetValue("LevelID", out LevelID);

            // With no LevelID given, the guest's LevelID is used here, as in
            // GetOilsDiscount.
            if (string.IsNullOrEmpty(LevelID))
                LevelID = new MemCardService(_WorkContext).GetGuest().LevelID;

            // As in GetOilsDiscount, OilGoodID is checked only after the guest lookup.
            dic.TryGetValue("OilGoodID", out OilGoodID);

            // A missing OilGoodID returns code 009904 with an explicit message.
            if (string.IsNullOrEmpty(OilGoodID))
            {
                return new ToResultJson(0, "009904", "油品Id不能为空");
            }

            // Same filter shape as GetOilsDiscount.
            OilsDiscountFilter filter = new OilsDiscountFilter
            {
                LevelID = LevelID,
                OilGoodID = OilGoodID
            };

            // The result type here is OilsDiscountOutDto, produced by a different service method
            // than GetOilsDiscount uses.
            OilsDiscountOutDto dto = new OilsOrderService(_WorkContext).FindConsumeOilsDiscountInfo(filter);

            return new ToResultJson(1, "000000", "操作成功", dto);
        }

        #region 折扣、优惠券相关

        /// <summary>
        /// 获取油品优惠券
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemOilsConpon([FromBody] string param_style)
        {
            // Same login check as the other actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            // Only the "MemID" key is read, and it is stored in ConponsStr.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string ConponsStr = string.Empty;
            dic.TryGetValue("MemID", out ConponsStr);
            // A missing or empty MemID is refused with 990024.
            if (string.IsNullOrEmpty(ConponsStr))
            {
                return new ToResultJson(0, "990024");
            }

            // The shop comes from the work context, not from the request, so coupons are looked up
            // for the caller's own ShopID.
            List<MyConponDto> conponServices = new ConponService(_WorkContext).GetMyOilsConpon(ConponsStr, _WorkContext.ShopID);
            return new ToResultJson(1, "000000", "操作成功", conponServices);

        }

        #endregion

        #region 计算优惠券金额(只算金额：不包含服务费和折扣)
        /// <summary>
        /// 计算优惠券金额(只算金额：不包含服务费和折扣)
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson CalculateOilsConponAmount([FromBody] string param_style)
        {
            // Same login check as the other actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) { return new ToResultJson(0, "009901"); }


            // The try block covers both deserialization and the service call, so any exception
            // from either is reported the same way.
            try
            {
                // The whole parameter JSON is bound to CalculateOilsConsumeBillDto by property
                // name.
                CalculateOilsConsumeBillDto calculateOilsConsumeBillDto = JsonConvert.DeserializeObject<CalculateOilsConsumeBillDto>(Request.Properties["ApiActionParameters"].ToString());

                OilsOrderService _OilsOrderService = new OilsOrderService(_WorkContext);

                // The service's ToResultJson is returned unchanged.
                return _OilsOrderService.CalculateOilsConponAmount(calculateOilsConsumeBillDto);

            }
            catch (Exception ex)
            {
                // Any exception becomes a CustomValidException with code 009901 and a message
                // about a data-format problem. It carries ex.InnerException rather than ex, so an
                // exception without an inner exception passes null.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }

        }
        #endregion

        #region 车用零售消费
        /// <summary>
        /// 车用零售消费
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson OilsConsume([FromBody] string param_style)
        {
            // Same login check as the other actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)//没验证
                return new ToResultJson(0, "009901");
            // Everything after the login check runs inside one try, so exceptions from the checks,
            // the deserialization, the limit service or the cast below are all rethrown as
            // CustomValidException.
            try
            {
                #region 检查数据库备份标志是否消失
                // This check runs before the order is read: while HasTask reports true, every
                // consumption is refused with 009901 and a pause message.
                DoTaskLogService _DoTaskLogService = new DoTaskLogService(_WorkContext);
                var hasTask = _DoTaskLogService.HasTask();
                if (hasTask) return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                #endregion

                // The order JSON is bound to OilsOrderDto; the code below expects
                // OilOrderDto.Order to be set, and a null Order throws and is caught below.
                OilsOrderDto OilOrderDto = JsonConvert.DeserializeObject<OilsOrderDto>(Request.Properties["ApiActionParameters"].ToString());

                // The card check only runs when a MemID is present; a blank MemID skips it.
                if (!string.IsNullOrWhiteSpace(OilOrderDto.Order.MemID))
                {
                    var card = new MemCardService(_WorkContext).GetByID(OilOrderDto.Order.MemID);
                    // A found card whose State is 9 is refused with 009001; a card that is not
                    // found passes on to the limit check.
                    if (card != null && card.State == 9)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }

                // The limit service receives the MemID, even when it is blank, together with the
                // whole order and the name "OilsConsume".
                var limitResult = new MemberConsumeLimitService(_WorkContext).MemberConsumeLimit(OilOrderDto.Order.MemID, OilOrderDto, "OilsConsume");

                // The limit result's data field must itself hold a ToResultJson; any other type
                // throws InvalidCastException, which the catch below turns into 009901.
                return (ToResultJson)limitResult.data;
            }
            catch (Exception ex)
            {
                // As in CalculateOilsConponAmount, the caught exception's InnerException is passed
                // on, not the exception itself.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 打印相关

        /// <summary>
        /// 获取门店小票模板信息
        /// </summary>
        /// <param name="param_style">根据【body】接受请求的数据</param>
        /// <returns>返回对应的json格式字符串，常见为Luck.Garvetra.Core.ToResultJson</returns>
        [HttpPost]
        public ToResultJson GetShopTicketTemplateConfig([FromBody] string param_style)
        {
            // Same login check as the other actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null) //check登录
                return new ToResultJson(0, "009901"); ;


            // No parameters are read; the template comes from the work context alone.
            var OilsOrderService = new Luck.Garvetra.Application.OilsOrderService(_WorkContext);
            // The configuration entity is returned as data as loaded, with no mapping to a DTO.
            Luck.Garvetra.Data.TicketTemplateConfig TicketTemplateConfig = OilsOrderService.GetShopTicketTemplateInfo();

            return new ToResultJson(1, "000000", "操作成功", TicketTemplateConfig);
        }

        #endregion
    }
}

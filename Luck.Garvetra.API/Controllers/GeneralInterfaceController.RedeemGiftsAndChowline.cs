/*
 * These are Web API actions for a chain-store back office. They cover gift redemption orders,
 * point-change logs, report-center statistics, and self-service meal pickup (chowline)
 * configuration, categories and orders. Each action reads the ChainWorkContext from
 * Request.Properties["ApiWorkContext"] into the shared _WorkContext field. It then deserializes
 * the JSON text in Request.Properties["ApiActionParameters"] into a string dictionary or a DTO,
 * checks the keys it needs, and hands the work to a service built with that context. Both request
 * properties are read here but never set, so they must be filled before the action runs. Failures
 * return status 0 with a code such as "009901", and successes return status 1 with "000000".
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.AppReport;
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Report;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 通用接口

        #region 兑换礼品单
        /// <summary>
        /// 提交兑换礼品单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson RedeemGift([FromBody]string param_style)
        {
            // Every action starts with this step. The stored context is cast to ChainWorkContext
            // and kept in the controller field, and the services created below all receive it. A
            // stored null reaches the check below and returns "009901" before any parameter is
            // parsed.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Redemption is refused while the task-log service reports a running task. This
                // check comes before the body is parsed, so nothing is deserialized or saved
                // during that time. The message says that data processing is under way and
                // consumption is paused.
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }


                // The whole parameter text becomes one RedeemGiftBillDto. The next line
                // dereferences rgbillDto.Order, so a body of "null" or one without Order throws.
                // The catch below turns that into a CustomValidException.
                RedeemGiftBillDto rgbillDto = JsonConvert.DeserializeObject<RedeemGiftBillDto>(Request.Properties["ApiActionParameters"].ToString());

                // The member check runs only when the order names a member, so orders with a blank
                // MemID go straight to the service. An unknown MemID (GetByID returning null) also
                // passes through. Only a card in State 9 is stopped here, with code "009001" and
                // the message that the member is not activated.
                if (!string.IsNullOrWhiteSpace(rgbillDto.Order.MemID))
                {
                    var memCard = new MemCardService(_WorkContext).GetByID(rgbillDto.Order.MemID);
                    if (memCard != null && memCard.State == 9)
                        return new ToResultJson(0, "009001", "会员未激活");
                }
                // The service's ToResultJson is returned unchanged, so its status and code decide
                // what the client sees.
                return new OrderLogService(_WorkContext).RedeemGift(rgbillDto);
            }
            catch (Exception ex)
            {
                // Any exception inside the try is logged with its message and then rethrown as a
                // CustomValidException with code "009901". This includes exceptions from the
                // member lookup or the redemption service, and all of them carry the "submitted
                // data format is incorrect" text.
                LoggerHelper.Error("会员礼品兑换" + ex.Message, ex);
                throw new CustomValidException("提交的数据格式不正确", ex, "009901");
            }
        }
        #endregion

        #region 根据条件获取礼品兑换单列表
        /// <summary>
        ///根据条件获取礼品兑换单列表
        /// </summary>
        /// <param name="param_style">分页参数</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRedeemOrderByPaged([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The parameters are read as a flat string-to-string dictionary. The same
                // dictionary feeds the filter conversion and the paging keys below.
                var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // Filter fields are mapped from the dictionary by ConvertToEntity. A null result
                // stops the request with "009901" before any paging is parsed.
                RedeemGiftFilterDto filter = pageData.ConvertToEntity<RedeemGiftFilterDto>();
                if (filter == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string page = string.Empty;
                string rows = string.Empty;
                int currentPage = 0;
                int pageSize = 0;
                // A missing or empty "Page" falls back to "1", and a missing or empty "Rows" falls
                // back to "20". For example, {"Page":"3"} gives currentPage 3 and pageSize 20.
                // Keys are matched case-sensitively, so "page" is not seen.
                if (!pageData.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!pageData.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }


                // A page value that is not an integer returns "990001", and a rows value that is
                // not an integer returns "990002". Values such as "0" or "-1" parse and are passed
                // on as they are.
                if (!int.TryParse(page, out currentPage))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out pageSize))
                {
                    return new ToResultJson(0, "990002");
                }




                int totalRecord;
                // The service fills totalRecord through the out parameter along with the page of
                // rows. The client gets both inside an anonymous object with members totalRecord
                // and list.
                List<RedeemGiftOutputDto> logs = new OrderLogService(_WorkContext).GetRedeemOrderByPaged(currentPage, pageSize, out totalRecord, filter);
                return new ToResultJson(1, "000000", "操作成功", new { totalRecord = totalRecord, list = logs });
            }
            catch
            {
                // The bare catch turns any failure, from parsing or from the service, into
                // "009901". Unlike RedeemGift, nothing is logged here.
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region 根据单据ID获取单据详情
        /// <summary>
        ///根据单据ID获取单据详情
        /// </summary>
        /// <param name="param_style">兑换礼品单ID</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRedeemOrderByDetail([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // There is no try block in this action, so an exception from deserialization or from
            // the service leaves the action uncaught.
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string orderId = string.Empty;
            // The key must be spelled "OrderID" exactly. Both a missing key and a blank value
            // return "009901".
            if (!pageData.TryGetValue("OrderID", out orderId))
            {
                return new ToResultJson(0, "009901");
            }

            if (string.IsNullOrWhiteSpace(orderId))
            {
                return new ToResultJson(0, "009901");
            }
            // Status 1 is returned with whatever the service gives back, including null when no
            // order matches.
            RedeemGiftOrderDetailOutputDto orderInfo = new OrderLogService(_WorkContext).GetRedeemOrderByDetail(orderId);
            return new ToResultJson(1, "000000", "操作成功", orderInfo);
        }
        #endregion

        #region 撤销兑换礼品
        /// <summary>
        /// 撤销兑换礼品
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RevokeRedeemOrder([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Deserialization sits outside the try below, so only the entity conversion is
            // guarded.
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            RedeemGiftRevokeDto revokeDto = null;
            try
            {
                revokeDto = pageData.ConvertToEntity<RedeemGiftRevokeDto>();
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (revokeDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            // A blank OrderID gets its own code, "300901", which is distinct from the generic
            // "009901" used for unreadable input.
            if (string.IsNullOrWhiteSpace(revokeDto.OrderID))
            {
                return new ToResultJson(0, "300901");
            }

            // The service result, success or failure, is passed back unchanged.
            return new OrderLogService(_WorkContext).RevokeRedeemOrder(revokeDto);
        }

        #endregion

        #region 兑换礼品重新打印
        /// <summary>
        /// 兑换礼品重新打印
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RedeemOrderRePrint([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            // This uses the same OrderID rules as the detail lookup: the exact key "OrderID" with
            // a non-blank value, otherwise "009901".
            string orderId = string.Empty;
            if (!pageData.TryGetValue("OrderID", out orderId))
            {
                return new ToResultJson(0, "009901");
            }
            if (string.IsNullOrWhiteSpace(orderId))
            {
                return new ToResultJson(0, "009901");
            }
            return new OrderLogService(_WorkContext).RedeemOrderRePrint(orderId);
        }
        #endregion

        #region 积分变动类目 


        #region 得到积分变动类型枚举集
        /// <summary>
        /// 得到积分变动类型枚举集
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetPointChangeType()
        {
            // This action needs no work context and no parameters. The data is the item list that
            // EnumExtension builds from PointChangeTypeEnum, and it is set through the object
            // initializer.
            return new ToResultJson(1, "000000") { data = EnumExtension.GetTypeItemList<PointChangeTypeEnum>() };
        }

        #endregion

        #region 通过条件查询会员积分日志列表
        /// <summary>
        /// 通过条件查询会员积分日志列表
        /// </summary>
        /// <param name="param_style">分页参数</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetPointLogByPaged([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Paging here follows GetRedeemOrderByPaged: Page defaults to 1, Rows to 20, and
                // bad numbers return "990001" or "990002". The difference is that the converted
                // filter is passed on without a null check.
                var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                PointLogFilterDto filter = pageData.ConvertToEntity<PointLogFilterDto>();
                string page = string.Empty;
                string rows = string.Empty;
                int currentPage = 0;
                int pageSize = 0;
                if (!pageData.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!pageData.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }


                if (!int.TryParse(page, out currentPage))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out pageSize))
                {
                    return new ToResultJson(0, "990002");
                }

                int totalRecord;
                // The total count comes back through totalRecord, and the page of logs is wrapped
                // with it in the anonymous result object.
                List<PointLogOutputDto> logs = new PointLogService(_WorkContext).GetPointLogByPaged(currentPage, pageSize, out totalRecord, filter);
                return new ToResultJson(1, "000000", "操作成功", new { totalRecord = totalRecord, list = logs });
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #endregion



        #region 第三方数据接口
        #region 报表中心-销售看板图表数据
        /// <summary>
        /// 报表中心-销售看板图表数据
        /// </summary>
        /// <param name="param_style">参数：开始时间dd/MM/yyyy;结束时间：dd/MM/yyyy;门店ID[可选];用户ID[可选]</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAppReportIndexDailyStatementStatisticsData([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // Report arguments arrive as a string dictionary. Only the presence of the two
                // time keys is checked here, not their values.
                Dictionary<string, string> args = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // When either "StartTime" or "EndTime" is absent, the action answers "009901" with
                // a missing-parameter message before any conversion. The shop and user IDs are
                // optional.
                if (!args.Keys.Contains("StartTime") || !args.Keys.Contains("EndTime"))
                {
                    return new ToResultJson(0, "009901", "缺少必要的参数");
                }
                DateTimeIntervalDto filter = args.ConvertToEntity<DateTimeIntervalDto>();
                // The converted interval and the optional ShopID and UserID go straight to the
                // statistics service. The returned DTO becomes the success data.
                AppReportPerformanceStatisticsBaseDto bd = new DataStatisticsService(_WorkContext).GetAppReportPerformanceStatistic(filter.StartTime, filter.EndTime, filter.ShopID, filter.UserID);
                return new ToResultJson(1, "000000", "操作成功", bd);
            }
            catch (Exception ex)
            {
                // The rethrown CustomValidException wraps ex.InnerException rather than ex, with
                // code "009901".
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region 报表中心-最近七天消费
        /// <summary>
        /// 报表中心-最近七天消费
        /// </summary>
        /// <param name="param_style">参数：门店ID[可选]</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAppNearSevenDaysConsumeStatementStatisticsData()
        {
            // This action declares no body parameter and reads everything from the request
            // properties.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> args = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string shopID = string.Empty;
            // The TryGetValue result is ignored. When "ShopID" is absent, the out parameter is
            // reset to null rather than staying string.Empty, so the service then receives null.
            args.TryGetValue("ShopID", out shopID);
            return new DataStatisticsService(_WorkContext).GetAppNearSevenDaysConsumeStatementStatisticsData(shopID);
        }
        #endregion

        #region GetMemClassList 
        /// <summary>
        /// This action builds a member-class report for a date range, with optional shop and
        /// creator filters, from the lower-case keys sDate, eDate and shopID and the key CreateUid.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemClassList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string sDate = string.Empty;
                string eDate = string.Empty;
                string shopID = string.Empty;
                string CreateUid = string.Empty;
                // Each TryGetValue leaves its variable null when the key is missing. Keys are
                // case-sensitive, so "shopID" here and "ShopID" in other actions are different
                // keys.
                pageData.TryGetValue("sDate", out sDate);
                pageData.TryGetValue("eDate", out eDate);
                pageData.TryGetValue("shopID", out shopID);
                pageData.TryGetValue("CreateUid", out CreateUid);
                // The default start is local midnight of the same calendar day one year ago.
                DateTime sd = DateTime.Now.Date.AddYears(-1).Date;

                // The default end is the last second of today. Midnight of tomorrow minus one
                // second gives 23:59:59 today, so the whole current day is included.
                DateTime ed = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

                if (!String.IsNullOrEmpty(sDate))
                {
                    // A supplied date replaces its default. DateTime.Parse follows the current
                    // culture and throws on text it cannot read, and the catch below handles that.
                    sd = DateTime.Parse(sDate);
                }

                if (!String.IsNullOrEmpty(eDate))
                {
                    ed = DateTime.Parse(eDate);
                }

                // The report input carries the resolved range together with the raw shopID and
                // CreateUid strings, which may be null.
                ReportInputDto report = new ReportInputDto();
                report.StartTime = sd;
                report.EndTime = ed;
                report.ShopId = shopID;
                report.CreateUid = CreateUid;

                // The member-class statistics come from the report service and are returned as the
                // success data.
                MemClassDto dto = new APPReportService(_WorkContext).GetMemClassDto(report);

                return new ToResultJson(1, "000000", "操作成功", dto);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region GetMeteringClassList 
        /// <summary>
        /// This action has the same parameters, defaults and error handling as GetMemClassList, but
        /// it asks the report service for metering-class data.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMeteringClassList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string sDate = string.Empty;
                string eDate = string.Empty;
                string shopID = string.Empty;
                string CreateUid = string.Empty;
                pageData.TryGetValue("sDate", out sDate);
                pageData.TryGetValue("eDate", out eDate);
                pageData.TryGetValue("shopID", out shopID);
                pageData.TryGetValue("CreateUid", out CreateUid);
                // The defaults again run from one year before today up to 23:59:59 today. Supplied
                // sDate and eDate values replace them.
                DateTime sd = DateTime.Now.Date.AddYears(-1).Date;

                DateTime ed = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

                if (!String.IsNullOrEmpty(sDate))
                {
                    sd = DateTime.Parse(sDate);
                }

                if (!String.IsNullOrEmpty(eDate))
                {
                    ed = DateTime.Parse(eDate);
                }

                ReportInputDto report = new ReportInputDto();
                report.StartTime = sd;
                report.EndTime = ed;
                report.ShopId = shopID;
                report.CreateUid = CreateUid;

                // Only this call differs from the member-class action.
                MeteringClassDto dto = new APPReportService(_WorkContext).GetMeteringClassDto(report);

                return new ToResultJson(1, "000000", "操作成功", dto);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region GetGoodClassList
        /// <summary>
        /// This action also follows the GetMemClassList pattern, and the report requested is the
        /// goods-class breakdown.
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodClassList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string sDate = string.Empty;
                string eDate = string.Empty;
                string shopID = string.Empty;
                string CreateUid = string.Empty;
                pageData.TryGetValue("sDate", out sDate);
                pageData.TryGetValue("eDate", out eDate);
                pageData.TryGetValue("shopID", out shopID);
                pageData.TryGetValue("CreateUid", out CreateUid);
                // The default range runs from one year back to the end of today. Unparsable dates
                // throw and are rethrown below with code "009901".
                DateTime sd = DateTime.Now.Date.AddYears(-1).Date;

                DateTime ed = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

                if (!String.IsNullOrEmpty(sDate))
                {
                    sd = DateTime.Parse(sDate);
                }

                if (!String.IsNullOrEmpty(eDate))
                {
                    ed = DateTime.Parse(eDate);
                }

                ReportInputDto report = new ReportInputDto();
                report.StartTime = sd;
                report.EndTime = ed;
                report.ShopId = shopID;
                report.CreateUid = CreateUid;

                // Only this call differs from the other two class reports.
                GoodClassDto dto = new APPReportService(_WorkContext).GetGoodClassDto(report);

                return new ToResultJson(1, "000000", "操作成功", dto);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #endregion


        #region 自助取餐
        /// <summary>
        /// 获取自助取餐配置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetChowlineConfig([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // The configuration lookup takes no request values, and the returned entity is sent
            // back as the success data, null included.
            ChowlineConfig dto = new ChowlineConfigService(_WorkContext).FindChowlineConfigInfo();
            return new ToResultJson(1, "000000", "操作成功", dto);
        }

        /// <summary>
        /// 保存自助取餐配置
        /// </summary>
        /// <param name="param_style">参数：配置</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveChowlineConfig([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The whole body is deserialized as a ChowlineConfigDto. A body of "null" produces a
            // null DTO and returns "009901".
            var configDto = JsonConvert.DeserializeObject<ChowlineConfigDto>(Request.Properties["ApiActionParameters"].ToString());
            if (configDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Saving always goes through Add, and the service's result is returned unchanged.
            return new ChowlineConfigService(_WorkContext).Add(configDto);
        }


        /// <summary>
        /// 获取自助取餐分类
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetChowlineClassifyList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // The full category list is returned as loaded by GetAllList(false), with no paging or
            // filtering in this action.
            List<ChowlineClassify> dto = new ChowlineClassifyService(_WorkContext).GetAllList(false);
            return new ToResultJson(1, "000000", "操作成功", dto);
        }

        /// <summary>
        /// 获取自助取餐分类
        /// </summary>
        /// <param name="param_style">参数：分类ID</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetChowlineClassify([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            // A missing or empty "Id" returns "990003".
            if (!pageData.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            // The category is found by scanning the full list for an exact, case-sensitive Id
            // match. When nothing matches, dto is null and status 1 is still returned.
            ChowlineClassify dto = new ChowlineClassifyService(_WorkContext).GetAllList(false).FirstOrDefault(it => it.Id == id);
            return new ToResultJson(1, "000000", "操作成功", dto);
        }


        /// <summary>
        /// 保存自助取餐分类
        /// </summary>
        /// <param name="param_style">参数：分类</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveChowlineClassify([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var configDto = JsonConvert.DeserializeObject<ChowlineClassifyDto>(Request.Properties["ApiActionParameters"].ToString());
            if (configDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            ChowlineClassifyService _iService = new ChowlineClassifyService(_WorkContext);
            ToResultJson result = new ToResultJson();
            // An empty Id means a new category and goes to Add. Any other Id goes to Update, which
            // receives that Id as sent.
            if (string.IsNullOrEmpty(configDto.Id))
            {
                result = _iService.Add(configDto);
            }
            else
            {
                result = _iService.Update(configDto);
            }
            return result;
        }

        /// <summary>
        /// 删除自助取餐分类
        /// </summary>
        /// <param name="param_style">参数：分类ID</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelChowlineClassify([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // Delete needs a non-empty "Id" and otherwise answers "990003". The service's own
            // result is returned.
            if (!pageData.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            return new ChowlineClassifyService(_WorkContext).Del(id);
        }

        #region 自助取餐单
        /// <summary>
        /// 获取历史自助取餐单
        /// </summary>
        /// <param name="param_style">参数：查询条件</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetHistoryChowlineOrderPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The query DTO is passed to the service without a null check, so a body of "null"
            // reaches the service as null.
            var condition = JsonConvert.DeserializeObject<SearchChowlineOrderDto>(Request.Properties["ApiActionParameters"].ToString());
            return new ChowlineOrderService(_WorkContext).GetHistoryChowlineOrderPage(condition);
        }

        /// <summary>
        /// 获取自助取餐单 叫号用
        /// </summary>
        /// <param name="param_style">参数：查询条件</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetChowlineOrderPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // This is the list used for calling numbers. Its query type,
            // SearchChowlineOrderListDto, is different from the one used by the history page.
            var condition = JsonConvert.DeserializeObject<SearchChowlineOrderListDto>(Request.Properties["ApiActionParameters"].ToString());
            return new ChowlineOrderService(_WorkContext).GetChowlineOrderPage(condition);
        }

        /// <summary>
        /// 自助取餐单状态变更
        /// </summary>
        /// <param name="param_style">参数：单据ID；操作类型</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ChowlineOrderForStatus([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderId = string.Empty;
            // Both "OrderId" and "OptType" must be present and non-empty, and either one missing
            // returns "990003". The key is "OrderId", not the "OrderID" used by the redemption
            // actions.
            if (!pageData.TryGetValue("OrderId", out orderId) || string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "990003");
            }
            string optType = string.Empty;
            if (!pageData.TryGetValue("OptType", out optType) || string.IsNullOrEmpty(optType))
            {
                return new ToResultJson(0, "990003");
            }
            // OptType is passed on as the raw string, and the service decides which status change
            // it means.
            return new ChowlineOrderService(_WorkContext).ChowlineOrderOptStatus(orderId, optType);
        }
        /// <summary>
        /// 全部出品
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ChowlineOrderForOutAll([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // No request values are passed here, so the service alone decides which orders are
            // marked as fully served.
            return new ChowlineOrderService(_WorkContext).ChowlineOrderForOutAll();
        }

        /// <summary>
        /// 自助取餐消费
        /// </summary>
        /// <param name="param_style">参数：取餐单</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ChowlineOrderConsume([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The body is deserialized as a ChowlineOrderSaveDto and goes to the save call as it
            // is.
            var chowlineOrderSaveDto = JsonConvert.DeserializeObject<ChowlineOrderSaveDto>(Request.Properties["ApiActionParameters"].ToString());

            ChowlineOrderService _iChowlineService = new ChowlineOrderService(_WorkContext);
            ToResultJson result = _iChowlineService.ChowlineOrderSave(chowlineOrderSaveDto);
            // A ticket is printed only after a save with status 1, so a failed save never prints.
            // The print call's own result is not returned; the client always gets the save result.
            if (result.status == 1)
            {
                // The as-cast yields null when result.data is not a ChowlineOrderTicketDto, and in
                // that case the print call receives null.
                _iChowlineService.ChowlineOrderPrint(result.data as ChowlineOrderTicketDto);
            }
            return result;
        }


        /// <summary>
        /// 自助取餐叫号
        /// </summary>
        /// <param name="param_style">参数：单据ID</param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ChowlineOrderForCall([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var pageData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderId = string.Empty;
            // A missing or empty "OrderId" returns "990003" with the message that OrderId must not
            // be empty. This is the only chowline action that adds a message to that code.
            if (!pageData.TryGetValue("OrderId", out orderId) || string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "990003", "OrderId不能为空");
            }
            //叫号
            return new ChowlineOrderService(_WorkContext).ChowlineOrderCallNo(orderId);
        }
        #endregion

        #endregion

        #endregion
    }
}

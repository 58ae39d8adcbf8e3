/*
 * Serves paged statistics and report exports over sales, coupon and sign-in records. Each action
 * first reads the ChainWorkContext from Request.Properties["ApiWorkContext"] into the shared
 * _WorkContext field, then reads its filters from the JSON in "ApiActionParameters" rather than
 * from param_style. Page actions default page and rows, hand the filters to a service, and wrap
 * the rows with the total count as { recordCount, rows }. Export actions first ask
 * DoTaskLogService whether a task of the same report type is running and refuse if so; otherwise
 * they start the export. Failures inside the try blocks are rethrown as CustomValidException with
 * code 009901.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Server.Application;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Application.Statistics;
using Luck.Garvetra.DTO.Statistics;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 统计报表
    /// </summary>
    public partial class StatisticalReportController : ApiController
    {
        /// <summary>
        /// 油品销售分析统计
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetOilsDataAnalysisPage([FromBody]string param_style)
        {
            // The context is stored in the shared _WorkContext field, which every service below is
            // built from; a null context ends the action at once with code 009901, before the body
            // is read.
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null) return new ToResultJson(0, "009901");

            try
            {
                // Filters arrive as a flat JSON object of string values; a body that does not
                // deserialize to that shape throws, and the catch below turns that into
                // CustomValidException.
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string sTime = string.Empty;
                string eTime = string.Empty;
                string oilsGoodID = string.Empty;
                string shopId = string.Empty;
                // TryGetValue sets the out variable to null when a key is absent, so the
                // string.Empty starting values do not survive; the IsNullOrEmpty checks below
                // handle both null and empty.
                param.TryGetValue("sTime", out sTime);
                param.TryGetValue("eTime", out eTime);
                param.TryGetValue("oilsGoodID", out oilsGoodID);
                param.TryGetValue("shopId", out shopId);
                // Default window, worked: on day D, beginTime is D-7 at 00:00:00 and endTime is
                // midnight of D+1 minus one second, that is D at 23:59:59, so eight calendar days
                // are covered when no bound is sent.
                DateTime beginTime = DateTime.Now.Date.AddDays(-7).Date;
                DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                // Each bound is replaced on its own, so sending only sTime keeps the default end
                // of today; a whitespace-only value passes this check and DateTime.Parse throws on
                // it, as on any unreadable text, which ends in the catch.
                if (!string.IsNullOrEmpty(sTime))
                {
                    beginTime = DateTime.Parse(sTime);
                }
                if (!string.IsNullOrEmpty(eTime))
                {
                    endTime = DateTime.Parse(eTime);
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int pageIdx = 0;
                int pageS = 0;
                // A missing or empty "page" falls back to 1 and a missing or empty "rows" to 20;
                // there is no range check, so 0 or negative numbers reach the service as parsed.
                if (!param.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!param.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                // Non-numeric text gets a separate code per field, page first: page "abc" gives
                // 990001, rows "abc" with a valid page gives 990002.
                if (!int.TryParse(pageIndex, out pageIdx))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out pageS))
                {
                    return new ToResultJson(0, "990002");
                }

                var search = new OilsAnalysisInputDto();
                search.StartTime = beginTime;
                search.EndTime = endTime;
                search.OilsGoodID = oilsGoodID;
                search.ShopId = shopId;
                var toalCount = 0;

                // The service returns only the requested page and writes the number of all
                // matching records into toalCount, which is returned beside the rows as
                // recordCount.
                var list = new DataAnalysisService(_WorkContext).OilsDataAnalysisListPage(pageIdx, pageS, search, out toalCount);

                // Status 1 with code 000000 marks success; the { recordCount, rows } payload is
                // the shape each paged action in this class returns.
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    recordCount = toalCount,
                    rows = list
                });
            }
            catch (Exception ex)
            {
                // Any failure in the try, from JSON, date parsing or the service, leaves as
                // CustomValidException with code 009901 and a message saying the parameter format
                // is wrong, carrying the caught exception's InnerException.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

        }

        /// <summary>
        /// 导出用气情况分析统计
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportOilsAnalysisRecord_Plan([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null) return new ToResultJson(0, "009901");

            ToResultJson result;
            try
            {
                // The running-task check comes before the body is parsed, so a repeated request
                // for this report type is refused even when its parameters are invalid.
                var HasTask = new DoTaskLogService(_WorkContext).HasTask((int)TrademarkEnum.Type.CHDEV, (int)TaskReportTypeEnum.OilAnalysisReport);

                // The refusal returns code 009901 with a message asking the user to wait for the
                // running task to finish; nothing is exported.
                if (HasTask)
                {
                    result = new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                    return result;
                }

                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string sTime = string.Empty;
                string eTime = string.Empty;
                string oilsGoodID = string.Empty;
                string shopId = string.Empty;
                param.TryGetValue("sTime", out sTime);
                param.TryGetValue("eTime", out eTime);
                param.TryGetValue("oilsGoodID", out oilsGoodID);
                param.TryGetValue("shopId", out shopId);
                // Same default window and parsing as GetOilsDataAnalysisPage; change both together
                // so the export matches the page the user saw.
                DateTime beginTime = DateTime.Now.Date.AddDays(-7).Date;
                DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sTime))
                {
                    beginTime = DateTime.Parse(sTime);
                }
                if (!string.IsNullOrEmpty(eTime))
                {
                    endTime = DateTime.Parse(eTime);
                }

                // The export builds its own search object. It sets the time range, the oil goods
                // and the shop.
                var search = new OilsAnalysisInputDto();
                search.StartTime = beginTime;
                search.EndTime = endTime;
                search.OilsGoodID = oilsGoodID;
                search.ShopId = shopId;

                // The label is built from the raw sTime and eTime strings, not from search, so
                // defaulted bounds never appear in it. Example: only sTime sent gives a label with
                // that one time and no dash, while search still ends at today 23:59:59; neither
                // sent gives a label with the current time as export time.
                string remarkTime = "";
                if (!string.IsNullOrWhiteSpace(sTime) && !string.IsNullOrWhiteSpace(eTime))
                {
                    remarkTime = "时间范围：" + Convert.ToDateTime(sTime).ToString("yyyy年MM月dd日 HH时mm分ss秒") + " - " + Convert.ToDateTime(eTime).ToString("yyyy年MM月dd日 HH时mm分ss秒");
                }
                else if (!string.IsNullOrWhiteSpace(sTime))
                {
                    remarkTime = "时间范围：" + Convert.ToDateTime(sTime).ToString("yyyy年MM月dd日 HH时mm分ss秒");
                }
                else if (!string.IsNullOrWhiteSpace(eTime))
                {
                    remarkTime = "时间范围：" + Convert.ToDateTime(eTime).ToString("yyyy年MM月dd日 HH时mm分ss秒");
                }
                else
                {
                    remarkTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                }
                // Unlike the coupon exports, this action builds no DoTaskLog itself; it passes
                // search and the label to DataAnalysisService and returns the ToResultJson that
                // service produces.
                result = new DataAnalysisService(_WorkContext).ExportOilsAnalysisList_Plan(search, remarkTime);


            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

            // result is assigned on each path that reaches here, since the refusal path returns
            // early and any exception leaves through the catch.
            return result;
        }

        /// <summary>
        /// 统计优惠券领取使用情况
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetConponLogsStatisticsPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The dictionary is mapped onto ConponSendInputDto with ConvertToEntity, so the
                // same dictionary can still supply page and rows below; a null mapping result is
                // answered with 009901.
                ConponSendInputDto conponSendInput = dic.ConvertToEntity<ConponSendInputDto>();
                if (conponSendInput == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // When the context's ShopID differs from its MShopID, the query's MShopID is
                // overwritten with ShopID, replacing any value the client sent; when they are
                // equal the client's value is kept.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    conponSendInput.MShopID = _WorkContext.ShopID;
                }
                // A State the client left out is set to 0, so the service always receives a value.
                if (!conponSendInput.State.HasValue || string.IsNullOrWhiteSpace(conponSendInput.State.ToString()))
                {
                    conponSendInput.State = 0;
                }
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int pageIdx = 0;
                int pageS = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                if (!int.TryParse(pageIndex, out pageIdx))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out pageS))
                {
                    return new ToResultJson(0, "990002");
                }
                var toalCount = 0;

                //获取优惠券列表
                var list = new ConponSendLogService(_WorkContext).NewGetVolumePageList(pageIdx, pageS, out toalCount, conponSendInput);

                return new ToResultJson(1, "000000", "操作成功", new { recordCount = toalCount, rows = list });

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 导出优惠券领取使用情况统计
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportConponLogsStatistics_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            ToResultJson result;
            try
            {
                // Same guard as the oil export, keyed on the ConponLogs report type; it runs
                // before the body is read.
                var HasTask = new DoTaskLogService(_WorkContext).HasTask((int)TrademarkEnum.Type.CHDEV, (int)TaskReportTypeEnum.ConponLogs);
                if (HasTask)
                {
                    result = new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                    return result;
                }

                // This export deserializes straight into ConponSendInputDto instead of going
                // through a string dictionary, and it reads no page or rows; a JSON null body
                // yields null and code 009901.
                ConponSendInputDto conponSendInput = JsonConvert.DeserializeObject<ConponSendInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (conponSendInput == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // The shop restriction and the State default are applied before the input is
                // serialized into the task, so the queued task holds the overwritten MShopID and a
                // State value.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    conponSendInput.MShopID = _WorkContext.ShopID;
                }
                if (!conponSendInput.State.HasValue)
                {
                    conponSendInput.State = 0;
                }
                string remarkTime = "";
                // The first matching case wins, in this order: send range, send start, send end,
                // use range, use start, use end, then the export date. Example: SendBTime and
                // UseBTime both positive give only the send-time label; use times appear only when
                // neither send bound is positive.
                if (conponSendInput.SendBTime > 0 && conponSendInput.SendETime > 0)
                {
                    // Each timestamp goes through its text form into a long, is converted by
                    // ToDateTimeByLong and is printed as a date only, while the oil export's label
                    // also prints hours, minutes and seconds.
                    remarkTime = "发送时间范围：" + long.Parse(conponSendInput.SendBTime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + long.Parse(conponSendInput.SendETime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (conponSendInput.SendBTime > 0)
                {
                    remarkTime = "发送时间范围：" + long.Parse(conponSendInput.SendBTime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (conponSendInput.SendETime > 0)
                {
                    remarkTime = "发送时间范围：" + long.Parse(conponSendInput.SendETime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (conponSendInput.UseBTime > 0 && conponSendInput.UseETime > 0)
                {
                    remarkTime = "使用时间范围：" + long.Parse(conponSendInput.UseBTime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + long.Parse(conponSendInput.UseETime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (conponSendInput.UseBTime > 0)
                {
                    remarkTime = "使用时间范围：" + long.Parse(conponSendInput.UseBTime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (conponSendInput.UseETime > 0)
                {
                    remarkTime = "使用时间范围：" + long.Parse(conponSendInput.UseETime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    remarkTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // The task record holds the whole filter as JSON in OperationScript and the label
                // in ChildCloumns, starts in the Wait state as an Export task, and takes its name
                // from the ConponLogs description plus the word for export; ReportType uses the
                // same enum value passed to HasTask above.
                var Parms = new DoTaskLog
                {
                    OperationScript = conponSendInput.ToJson(),
                    ChildCloumns = remarkTime,
                    TaskType = (int)TaskTypeEnum.Export,
                    TaskState = (int)TaskStateTypeEnum.Wait,
                    TaskName = ((TaskReportTypeEnum)(int)TaskReportTypeEnum.ConponLogs).ConvertToDesc() + "导出",
                    ReportType = (int)TaskReportTypeEnum.ConponLogs
                };
                // The result of Add is returned as it is, so the client receives whatever status
                // the task service reports for the insert.
                result = new DoTaskLogService(_WorkContext).Add(Parms);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
            return result;
        }

        /// <summary>
        /// 优惠券核销情况统计
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWriteOffConponLogsPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // ConvertToEntity maps the dictionary onto WriteOffConponLogDto; unlike the coupon
                // claim page, no shop restriction and no State default are applied before the
                // query.
                WriteOffConponLogDto wiriteOffModel = dic.ConvertToEntity<WriteOffConponLogDto>();
                if (wiriteOffModel == null)
                {
                    return new ToResultJson(0, "009901");
                }
                
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int pageIdx = 0;
                int pageS = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                if (!int.TryParse(pageIndex, out pageIdx))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out pageS))
                {
                    return new ToResultJson(0, "990002");
                }
                var toalCount = 0;

                //获取优惠券列表
                var list = new ConponUseLogService(_WorkContext).GetWriteOffConponPageList(pageIdx, pageS, out toalCount, wiriteOffModel);

                return new ToResultJson(1, "000000", "操作成功", new { recordCount = toalCount, rows = list });

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 导出优惠券核销情况统计
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportWriteOffConponLogs_Plan([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            ToResultJson result;
            try
            {
                // Same guard again, keyed on the WriteOffConponLogs report type, before the body
                // is read.
                var HasTask = new DoTaskLogService(_WorkContext).HasTask((int)TrademarkEnum.Type.CHDEV, (int)TaskReportTypeEnum.WriteOffConponLogs);
                if (HasTask)
                {
                    result = new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                    return result;
                }

                // Deserialized directly as in the coupon export and without any shop restriction,
                // so the queued task holds the filter exactly as the client sent it.
                WriteOffConponLogDto wiriteOffModel = JsonConvert.DeserializeObject<WriteOffConponLogDto>(Request.Properties["ApiActionParameters"].ToString());
                if (wiriteOffModel == null)
                {
                    return new ToResultJson(0, "009901");
                }
                string remarkTime = "";
                // Only the use-time bounds feed this label: both positive give a date range, one
                // positive gives that single date, none gives the current date as the export date.
                if (wiriteOffModel.UseBTime > 0 && wiriteOffModel.UseETime > 0)
                {
                    remarkTime = "使用时间范围：" + long.Parse(wiriteOffModel.UseBTime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " + long.Parse(wiriteOffModel.UseETime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (wiriteOffModel.UseBTime > 0)
                {
                    remarkTime = "使用时间范围：" + long.Parse(wiriteOffModel.UseBTime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else if (wiriteOffModel.UseETime > 0)
                {
                    remarkTime = "使用时间范围：" + long.Parse(wiriteOffModel.UseETime.ToString()).ToDateTimeByLong().ToString("yyyy年MM月dd日");
                }
                else
                {
                    remarkTime = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }

                // Same task record shape as the coupon export, with WriteOffConponLogs as both
                // ReportType and the source of the task name.
                var Parms = new DoTaskLog
                {
                    OperationScript = wiriteOffModel.ToJson(),
                    ChildCloumns = remarkTime,
                    TaskType = (int)TaskTypeEnum.Export,
                    TaskState = (int)TaskStateTypeEnum.Wait,
                    TaskName = ((TaskReportTypeEnum)(int)TaskReportTypeEnum.WriteOffConponLogs).ConvertToDesc() + "导出",
                    ReportType = (int)TaskReportTypeEnum.WriteOffConponLogs
                };
                result = new DoTaskLogService(_WorkContext).Add(Parms);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
            return result;
        }

        /// <summary>
        /// 优惠券转赠记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetConponTransferPage([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null) return new ToResultJson(0, "009901");

            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The dictionary is mapped onto ConponTransferLogDto; no shop restriction or
                // default is added before the transfer query, so the client's filter is used as
                // sent.
                ConponTransferLogDto conponSendInput = dic.ConvertToEntity<ConponTransferLogDto>();
                if (conponSendInput == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int pageIdx = 0;
                int pageS = 0;
                if (!dic.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!dic.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                if (!int.TryParse(pageIndex, out pageIdx))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out pageS))
                {
                    return new ToResultJson(0, "990002");
                }
                var toalCount = 0;

                //获取优惠券转赠记录列表
                var list = new ConponSendLogService(_WorkContext).GetConponTransferPage(pageIdx, pageS, out toalCount, conponSendInput);

                return new ToResultJson(1, "000000", "操作成功", new { recordCount = toalCount, rows = list });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 门店签到记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSignLogPage([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null) return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string Key = string.Empty;
                string sTime = string.Empty;
                string eTime = string.Empty;
                // These keys are "Key", "STime" and "ETime"; the dictionary built by JsonConvert
                // compares keys case-sensitively, so the lowercase "sTime" used by the oil actions
                // would not be found here.
                param.TryGetValue("Key", out Key);
                param.TryGetValue("STime", out sTime);
                param.TryGetValue("ETime", out eTime);
                // An absent or blank bound stays 0; otherwise the text is parsed and converted
                // with ToLongValue, so the service receives numeric times with 0 for a missing
                // bound.
                long beginTime = 0;
                long endTime = 0;
                if (!string.IsNullOrWhiteSpace(sTime))
                {
                    beginTime = Convert.ToDateTime(sTime).ToLongValue();
                }
                if (!string.IsNullOrWhiteSpace(eTime))
                {
                    endTime = Convert.ToDateTime(eTime).ToLongValue();
                }

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int pageIdx = 0;
                int pageS = 0;
                if (!param.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!param.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                if (!int.TryParse(pageIndex, out pageIdx))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out pageS))
                {
                    return new ToResultJson(0, "990002");
                }
                var toalCount = 0;

                // Key and both numeric bounds are passed as they are, with no further checks in
                // this action.
                var list = new MpSignLogService(_WorkContext).GetSignLogListByPage(pageIdx, pageS, out toalCount, Key, beginTime,
                   endTime);

                return new ToResultJson(1, "000000", "操作成功", new { recordCount = toalCount, rows = list });

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 门店签到统计
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSignStatisticalPage([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null) return new ToResultJson(0, "009901");

            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string sTime = string.Empty;
                string eTime = string.Empty;
                // These bounds are handed to the service as raw strings with no parsing here, so
                // this action rejects no date text itself.
                param.TryGetValue("STime", out sTime);
                param.TryGetValue("ETime", out eTime);

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int pageIdx = 0;
                int pageS = 0;
                if (!param.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if (!param.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                if (!int.TryParse(pageIndex, out pageIdx))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out pageS))
                {
                    return new ToResultJson(0, "990002");
                }
                var toalCount = 0;

                var list = new MpSignLogService(_WorkContext).GetSignStatisticalListByPage(pageIdx, pageS, out toalCount, sTime,
                   eTime);
                return new ToResultJson(1, "000000", "操作成功", new { recordCount = toalCount, rows = list });

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 短信记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDxjlCommodityPage([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null) return new ToResultJson(0, "009901");
            
            // Parsing and the paging checks run before the try block, so a malformed body throws
            // without being converted into CustomValidException.
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string sTime = string.Empty;
            string eTime = string.Empty;
            string ShopID = string.Empty;

            // The keys here are "Btime", "Etime" and "ShopID", and all three are passed to the
            // service as raw strings.
            param.TryGetValue("Btime", out sTime);
            param.TryGetValue("Etime", out eTime);
            param.TryGetValue("ShopID", out ShopID);

            string pageIndex = string.Empty;
            string pageSize = string.Empty;
            int pageIdx = 0;
            int pageS = 0;
            if (!param.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!param.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
            {
                pageSize = "20";
            }
            if (!int.TryParse(pageIndex, out pageIdx))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(pageSize, out pageS))
            {
                return new ToResultJson(0, "990002");
            }
            try
            {
                // MShopID stays empty unless the context's ShopID differs from its MShopID, in
                // which case the current ShopID is sent; the client has no way to set it.
                var MShopID = string.Empty;
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    MShopID = _WorkContext.ShopID;
                }
                var toalCount = 0;
                // SmsService is created without the work context, so the company is passed
                // explicitly from _WorkContext.CompID along with the shop filters.
                var logList = new SmsService().GetSummaryPageList(pageIdx, pageS, out toalCount, sTime, eTime, _WorkContext.CompID, ShopID, MShopID);

                // Shop names are filled in only when rows came back; the shop list is loaded once
                // and each row then searches it by uShopID.
                if (logList != null && logList.Any())
				{
					var shopList = new ShopInfoService(_WorkContext).BaseList();
					foreach (var item in logList)
					{
						var shopInfo = shopList.FirstOrDefault(p => p.Id == item.uShopID);
						if (shopInfo != null)
						{
							item.ShopName = shopInfo.ShopName;
						}
						else
						{
							// A row whose uShopID matches no shop in the list is labelled as a
							// store of another enterprise instead of being left without a name.
							item.ShopName = "其它企业门店";
						}
					}
				}

                // This success result is built with an initializer that sets status, code and data
                // but no message text, unlike the other paged actions.
                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        recordCount = toalCount,
                        rows = logList
                    }
                };
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
    }
}

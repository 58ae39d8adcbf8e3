/*
 * Web API actions for the statistics reports. They cover SMS send records and their export,
 * pending and sent SMS lists, the SMS allocation log, per-member histories (orders and order
 * lines, top-ups, recharge-count orders, count cards, coupons sent, marketing tags), and the data
 * for selection boxes. Every action first reads the ChainWorkContext from
 * Request.Properties["ApiWorkContext"] into the shared _WorkContext field, then reads its query as
 * a JSON string-to-string dictionary from "ApiActionParameters". Paged actions turn "page" and
 * "rows" into integers, call a service that reports the total through an out parameter, and reply
 * with an object holding totals and list. Exceptions inside a try block are rethrown as
 * CustomValidException with code 009901, carrying the caught exception's InnerException.
 */
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 统计报表
    /// </summary>
    public partial class StatisticalReportController : ApiController
    {

        /// <summary>
        /// 短信发送列表-子表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDxjlCommodityChildPage([FromBody]string param_style)
        {
            // The context is cast directly, so a value of another type throws InvalidCastException
            // instead of reaching the null check. The field is overwritten on every call, and each
            // method below relies on it having been set at its own start.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // This parse sits outside the try block, so a malformed parameter string surfaces as a
            // plain Json.NET exception, not as CustomValidException. The parameters must be a flat
            // JSON object, because each value is read into a string.
            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString()); ;

            string startTime = string.Empty;
            string endTime = string.Empty;
            string shopId = string.Empty;

            // TryGetValue sets the out variable to null when the key is absent, replacing the
            // string.Empty set above. Btime and Etime may therefore reach the service as null.
            p_Dic.TryGetValue("Btime", out startTime);
            p_Dic.TryGetValue("Etime", out endTime);
            p_Dic.TryGetValue("ShopID", out shopId);

            // This list needs an explicit shop, unlike the export below, which falls back to all
            // shops or to the caller's own shop.
            if (string.IsNullOrWhiteSpace(shopId))
            {
                return new ToResultJson(0, "009904", "查看的门店编号不可为空");
            }

            string page = string.Empty;
            string row = string.Empty;
            int intPage = 0;
            int intRow = 0;

            // A missing or empty "page" becomes "1". A whitespace-only value such as "  " is not
            // empty, so it is kept and then fails int.TryParse, returning 990001.
            if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }

            // A missing or empty "rows" defaults to "20", the page size shared by most grids in
            // this controller. Values such as "0" or "-5" still parse and are passed on unchanged.
            if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
            {
                row = "20";
            }

            if (!int.TryParse(page, out intPage))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(row, out intRow))
            {
                return new ToResultJson(0, "990002");
            }

            try
            {
                int totals = 0;

                // The company comes from the context, not from the request, so results stay within
                // the caller's company. The last argument is passed as null.
                var list = new SmsService().GetChildPageList(intPage, intRow, out totals, startTime, endTime, _WorkContext.CompID, shopId, null);

                //返回类型
                return new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    data = new { totals = totals, list = list },
                };
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                // Only failures inside the try block reach this point. The original exception is
                // not passed on, only its InnerException, which can be null.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 导出短信发送列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportDxjlCommodity_Plan([FromBody]string param_style)
        {
            // Same context read as the list action. The export does not page, so it never looks at
            // "page" or "rows".
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Type 1 and report type 104 are the same values written into the DoTaskLog below. A
            // second export of this report is refused while such a task exists, and none is
            // queued.
            if (new DoTaskLogService(_WorkContext).HasTask(1, 104))
            {
                return new ToResultJson { status = 0, code = "009901", msg = "已存在进行中的任务，请等待完成" };
            }

            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString()); ;

            string startTime = string.Empty;
            string endTime = string.Empty;
            string shopId = string.Empty;

            p_Dic.TryGetValue("Btime", out startTime);
            p_Dic.TryGetValue("Etime", out endTime);
            p_Dic.TryGetValue("ShopID", out shopId);

            try
            {
                // Builds the header text saved as ChildCloumns. Convert.ToDateTime throws
                // FormatException on text it cannot parse, and the catch below turns that into
                // CustomValidException.
                string strInfo = "";
                // Four cases. Both bounds show as "start - end" formatted yyyy年MM月dd日. Only one
                // bound shows that single date. Neither bound falls back to today's date under the
                // "导出时间" label.
                if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(endTime))
                {
                    strInfo = $"时间范围：{Convert.ToDateTime(startTime).ToString("yyyy年MM月dd日")} - {Convert.ToDateTime(endTime).ToString("yyyy年MM月dd日")}";
                }
                else if (!string.IsNullOrWhiteSpace(startTime))
                {
                    strInfo = $"时间范围：{Convert.ToDateTime(startTime).ToString("yyyy年MM月dd日")}";
                }
                else if (!string.IsNullOrWhiteSpace(endTime))
                {
                    strInfo = $"时间范围：{Convert.ToDateTime(endTime).ToString("yyyy年MM月dd日")}";
                }
                else
                {
                    strInfo = $"导出时间:{DateTime.Now.ToString("yyyy年MM月dd日")}";
                }

                string queryShopId = string.Empty;

                // When the caller's shop differs from MShopID, the filter is forced to the
                // caller's own shop and any requested ShopID is ignored. Otherwise the requested
                // shop is used, or an empty string to cover every shop.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    queryShopId = _WorkContext.ShopID;
                }
                else if (!string.IsNullOrWhiteSpace(shopId))
                {
                    queryShopId = shopId;
                }

                // The same shop value is passed for both shop arguments. Nothing is exported here:
                // the returned value is stored as the task's MainCloumns.
                var mainCloumns = new SmsService().GetSmsExportList_Plan(startTime, endTime, _WorkContext.CompID, queryShopId, queryShopId);

                // The response is whatever DoTaskLogService.Add returns. TaskType 1 and ReportType
                // 104 must stay in step with the HasTask check above.
                return new DoTaskLogService(_WorkContext).Add(new DoTaskLog
                {
                    MainCloumns = mainCloumns,
                    ChildCloumns = strInfo,
                    TaskType = 1,
                    TaskState = 1,
                    TaskName = "短信发送记录汇总统计报表导出",
                    ReportType = 104
                });
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 短信列表-待发送-gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSmsSendingPage([FromBody]string param_style)
        {
            // Lists SMS waiting to be sent for the caller's own shop, filtered by optional
            // "mobile" and "state" parameters.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string mobile = string.Empty;
            string state = string.Empty;

            // Either key may be absent, which leaves the variable null. Both filters are optional
            // and are skipped when blank.
            p_Dic.TryGetValue("mobile", out mobile);
            p_Dic.TryGetValue("state", out state);

            string page = string.Empty;
            string row = string.Empty;
            int intPage = 0;
            int intRow = 0;

            if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }

            if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
            {
                row = "20";
            }

            // Page and size are checked before the try block, so bad values return 990001 or
            // 990002 rather than throwing.
            if (!int.TryParse(page, out intPage))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(row, out intRow))
            {
                return new ToResultJson(0, "990002");
            }

            try
            {
                //init querywhere
                var queryWhere = new System.Text.StringBuilder();

                // The WHERE text always starts with the context's company and shop, so the request
                // cannot choose another shop. Optional clauses are appended with " And ".
                queryWhere.AppendFormat(" uCompID = '{0}'", _WorkContext.CompID);
                queryWhere.AppendFormat(" and uShopID = '{0}'", _WorkContext.ShopID);

                if (!string.IsNullOrWhiteSpace(mobile))
                {
                    // One search term is matched as a substring against both Mobile and Content.
                    // Single quotes are doubled first, so o'k is written as o''k inside the
                    // pattern.
                    queryWhere.AppendFormat(" And (Mobile like '%{0}%' or Content like '%{0}%')", mobile.Replace("'", "''"));
                }
                int stateValue;
                // The state filter is added only when the value parses as an integer. A value like
                // "abc" is silently dropped rather than rejected, so the list comes back
                // unfiltered.
                if (!string.IsNullOrWhiteSpace(state) && int.TryParse(state, out stateValue))
                {
                    queryWhere.AppendFormat(" And State={0}", stateValue);
                }

                int totals = 0;

                // The finished WHERE text goes to the service as a single string together with the
                // paging values.
                var list = new SmsService().GetSendingPageList(intPage, intRow, out totals, queryWhere.ToString());


                //返回类型
                return new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    data = new { totals = totals, list = list },
                };
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 短信列表-已发送-gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSmsSendSuccessPage([FromBody]string param_style)
        {
            // Same request handling as GetSmsSendingPage. The only difference is the service call,
            // which reads sent messages through GetSendPageList.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string mobile = string.Empty;
            string state = string.Empty;

            p_Dic.TryGetValue("mobile", out mobile);
            p_Dic.TryGetValue("state", out state);

            string page = string.Empty;
            string row = string.Empty;
            int intPage = 0;
            int intRow = 0;

            if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }

            if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
            {
                row = "20";
            }

            // Page and size are validated outside the try block, exactly as in the pending list.
            if (!int.TryParse(page, out intPage))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(row, out intRow))
            {
                return new ToResultJson(0, "990002");
            }

            try
            {
                //init querywhere
                var queryWhere = new System.Text.StringBuilder();

                // The condition is scoped to company and shop from the context, matching the
                // pending list, so the two grids filter alike.
                queryWhere.AppendFormat(" uCompID = '{0}'", _WorkContext.CompID);
                queryWhere.AppendFormat(" and uShopID = '{0}'", _WorkContext.ShopID);

                if (!string.IsNullOrWhiteSpace(mobile))
                {
                    // Same quote doubling and two-column substring match as the pending list.
                    queryWhere.AppendFormat(" And (Mobile like '%{0}%' or Content like '%{0}%')", mobile.Replace("'", "''"));
                }
                int stateValue;
                // A non-numeric state is ignored here as well.
                if (!string.IsNullOrWhiteSpace(state) && int.TryParse(state, out stateValue))
                {
                    queryWhere.AppendFormat(" And State={0}", stateValue);
                }

                int totals = 0;

                // Same WHERE text format as the pending list, but passed to GetSendPageList.
                var list = new SmsService().GetSendPageList(intPage, intRow, out totals, queryWhere.ToString());


                //返回类型
                return new ToResultJson
                {
                    status = 1,
                    code = "000000",
                    data = new { totals = totals, list = list },
                };
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        #region 短信使用分析

        /// <summary>
        /// 取分配日志
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSmsAllocateLogPage([FromBody]string param_style)
        {
            // This action has no try block, so any exception from parsing or from the service
            // propagates without being wrapped.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The raw JSON is kept because it is parsed twice: once as a dictionary for paging,
            // once as ShopSmsChangeLogSearchDto for the filters.
            string jCriteria = Request.Properties["ApiActionParameters"].ToString();

            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jCriteria);

            // Filter fields come from properties of the search DTO. The paging keys are read from
            // the dictionary instead.
            var queryDto = JsonConvert.DeserializeObject<ShopSmsChangeLogSearchDto>(jCriteria);
            string page = string.Empty;
            string row = string.Empty;
            int intPage = 0;
            int intRow = 0;

            if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }

            // This grid defaults to 10 rows instead of the 20 used elsewhere in this controller.
            if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
            {
                row = "10";
            }

            if (!int.TryParse(page, out intPage))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(row, out intRow))
            {
                return new ToResultJson(0, "990002");
            }

            int totals = 0;

            var service = new ShopSmsChangeLogService(_WorkContext);
            // The service is built with the work context, and it receives the whole DTO together
            // with the parsed paging values.
            var lstMemOrderLog = service.GetSmsAllocateLogPage(intPage, intRow, queryDto, out totals);

            var rt_data = new
            {
                totals = totals,
                list = lstMemOrderLog
            };

            // Uses the four-argument ToResultJson constructor with the message "操作成功". The SMS
            // lists above set status and code directly instead.
            return new ToResultJson(1, "000000", "操作成功", rt_data);
        }
        #endregion


        #region 会员-单据中心
        /// <summary>
        /// 单据列表-gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemOrderLogPage([FromBody]string param_style)
        {
            // The member history actions from here on follow one pattern: require memId, page the
            // results, and call a service built with the work context.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Unlike the SMS lists, the parse is inside the try block, so malformed parameters
                // are rethrown as CustomValidException.
                var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string memId = string.Empty;

                p_Dic.TryGetValue("memId", out memId);

                // memId must be present and not blank, otherwise 009904 is returned. Whitespace
                // counts as blank.
                if (string.IsNullOrWhiteSpace(memId))
                {
                    return new ToResultJson(0, "009904", "会员ID不能为空");
                }

                string page = string.Empty;
                string row = string.Empty;
                int intPage = 0;
                int intRow = 0;

                // Missing or empty paging values default to page 1 and 20 rows, as in the SMS
                // lists.
                if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
                {
                    row = "20";
                }

                if (!int.TryParse(page, out intPage))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(row, out intRow))
                {
                    return new ToResultJson(0, "990002");
                }

                int totals = 0;

                // Only the member ID and paging go to the service; no date or shop filter is
                // passed.
                var lstMemOrderLog = new OrderLogService(_WorkContext).GetMemOrderLogPage(intPage, intRow, memId, out totals);


                var rt_data = new
                {
                    totals = totals,
                    list = lstMemOrderLog
                };

                return new ToResultJson(1, "000000", "操作成功", rt_data);
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                // The same wrapping as the other actions, so a service failure also surfaces as
                // 009901 with a format message.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 取单据明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemOrderDetailList([FromBody]string param_style)
        {
            // Returns every line of one bill, with no paging.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string BillCode = string.Empty;

                // The key is "billCode" in lower camel case. A missing or blank value returns
                // 009904.
                p_Dic.TryGetValue("billCode", out BillCode);

                if (string.IsNullOrWhiteSpace(BillCode))
                {
                    return new ToResultJson(0, "009904", "单据号不能为空");
                }

                int totals = 0;

                // The whole list is loaded in one call. totals is the count of the rows returned,
                // for example 3 lines gives totals 3, so it matches list length.
                var lstMemOrderLog = new OrderDetailService(_WorkContext).GetMemOrderDetailList(BillCode);
                totals = lstMemOrderLog.Count();

                var rt_data = new
                {
                    totals = totals,
                    list = lstMemOrderLog
                };

                //返回类型
                return new ToResultJson(1, "000000", "操作成功", rt_data);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion


        #region 会员-储值记录

        /// <summary>
        /// 会员储值列表-gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemTopUpOrderPage([FromBody]string param_style)
        {
            // Same member-history pattern, reading top-up orders through TopUpOrderService.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string memId = string.Empty;

                p_Dic.TryGetValue("memId", out memId);

                // A blank member ID is rejected before paging is checked, so it is reported first.
                if (string.IsNullOrWhiteSpace(memId))
                {
                    return new ToResultJson(0, "009904", "会员ID不能为空");
                }

                string page = string.Empty;
                string row = string.Empty;
                int intPage = 0;
                int intRow = 0;

                if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
                {
                    row = "20";
                }

                // Non-numeric page or rows return 990001 or 990002 from inside the try block;
                // these are returns, not exceptions, so they are not wrapped.
                if (!int.TryParse(page, out intPage))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(row, out intRow))
                {
                    return new ToResultJson(0, "990002");
                }

                int totals = 0;

                // The service fills totals through its out parameter, and that value is returned
                // next to the page of rows.
                var lstMemOrderLog = new TopUpOrderService(_WorkContext).GetMemTopUpOrderPage(intPage, intRow, memId, out totals);


                var rt_data = new
                {
                    totals = totals,
                    list = lstMemOrderLog
                };

                return new ToResultJson(1, "000000", "操作成功", rt_data);
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region 会员-赠送会员卡

        /// <summary>
        /// 会员赠送会员卡gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemRechargeCountOrderPage([FromBody]string param_style)
        {
            // Same member-history pattern for recharge-count orders.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string memId = string.Empty;

                p_Dic.TryGetValue("memId", out memId);

                // Rejects a missing or blank member ID with 009904.
                if (string.IsNullOrWhiteSpace(memId))
                {
                    return new ToResultJson(0, "009904", "会员ID不能为空");
                }

                string page = string.Empty;
                string row = string.Empty;
                int intPage = 0;
                int intRow = 0;

                if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
                {
                    row = "20";
                }

                if (!int.TryParse(page, out intPage))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(row, out intRow))
                {
                    return new ToResultJson(0, "990002");
                }

                int totals = 0;

                // The result is returned under the generic list key, like the other member grids.
                var lstMemOrderLog = new RechargeCountOrderService(_WorkContext).GetMemRechargeCountOrderPage(intPage, intRow, memId, out totals);


                var rt_data = new
                {
                    totals = totals,
                    list = lstMemOrderLog
                };

                return new ToResultJson(1, "000000", "操作成功", rt_data);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region 会员-开卡记录

        /// <summary>
        /// 会员开卡记录gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemberCountCardPage([FromBody]string param_style)
        {
            // Same member-history pattern for count-card records.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string memId = string.Empty;

                p_Dic.TryGetValue("memId", out memId);

                // Rejects a missing or blank member ID with 009904.
                if (string.IsNullOrWhiteSpace(memId))
                {
                    return new ToResultJson(0, "009904", "会员ID不能为空");
                }

                string page = string.Empty;
                string row = string.Empty;
                int intPage = 0;
                int intRow = 0;

                if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
                {
                    row = "20";
                }

                if (!int.TryParse(page, out intPage))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(row, out intRow))
                {
                    return new ToResultJson(0, "990002");
                }

                int totals = 0;

                // A trailing 0 is passed as the last argument, after the out parameter.
                var lstMemOrderLog = new MemberCountCardService(_WorkContext).GetMemberCountCardPage(intPage, intRow, memId, out totals, 0);


                var rt_data = new
                {
                    totals = totals,
                    list = lstMemOrderLog
                };

                return new ToResultJson(1, "000000", "操作成功", rt_data);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region 会员-发放优惠券
        /// <summary>
        /// 会员发放优惠券列表-gridview
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemConponSendPage([FromBody]string param_style)
        {
            // Same member-history pattern for coupons sent to a member.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string memId = string.Empty;

                p_Dic.TryGetValue("memId", out memId);

                // Rejects a missing or blank member ID with 009904.
                if (string.IsNullOrWhiteSpace(memId))
                {
                    return new ToResultJson(0, "009904", "会员ID不能为空");
                }

                string page = string.Empty;
                string row = string.Empty;
                int intPage = 0;
                int intRow = 0;

                if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
                {
                    page = "1";
                }

                if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
                {
                    row = "20";
                }

                if (!int.TryParse(page, out intPage))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(row, out intRow))
                {
                    return new ToResultJson(0, "990002");
                }

                int totals = 0;

                // Like the count-card call, this passes a trailing 0 after totals.
                var lstMemOrderLog = new ConponSendLogService(_WorkContext).GetMemConponSendPage(intPage, intRow, memId, out totals, 0);


                var rt_data = new
                {
                    totals = totals,
                    list = lstMemOrderLog
                };

                return new ToResultJson(1, "000000", "操作成功", rt_data);
            }
            catch (Exception ex)//此情况只会出现于开发过程中忘记为传送过来需要转换数据进行
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }


        #endregion



        #region 会员-营销记录-发送记录
        /// <summary>
        /// 营销标签-营销记录-发送记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemTagPage([FromBody]string param_style)
        {
            // This action has no try block, so parse or service failures propagate unwrapped.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString()); ;

            string page = string.Empty;
            string row = string.Empty;
            int intPage = 0;
            int intRow = 0;

            if (!p_Dic.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }

            if (!p_Dic.TryGetValue("rows", out row) || string.IsNullOrEmpty(row))
            {
                row = "20";
            }

            // Paging is validated before memId is looked up, so a bad page is reported even when
            // memId is also missing.
            if (!int.TryParse(page, out intPage))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(row, out intRow))
            {
                return new ToResultJson(0, "990002");
            }

            string memId = string.Empty;

            // Only a missing key is rejected, and it returns 009901 rather than 009904. A present
            // but empty memId passes through to the service.
            if (!p_Dic.TryGetValue("memId", out memId))
            {
                return new ToResultJson(0, "009901", "缺少参数：ID");
            }

            int totals = 0;

            // The service fills totals through its out parameter, and that value is returned next
            // to the page of tags.
            var rt_rList = new MarketingMemTagService(_WorkContext).GetMemTagByPaged(intPage, intRow, memId, out totals);

            var rt_data = new
            {
                totals = totals,
                list = rt_rList
            };

            return new ToResultJson(1, "000000", "操作成功", rt_data);
        }
        #endregion



        #region  并选择框获取基础数据

        /// <summary>
        /// Returns the staff accounts for a selection box, scoped by shop the same way the export
        /// scopes its query.
        /// </summary>
        [HttpPost]
        public ToResultJson BindSelectMasterList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            // Only ShopID is read. Paging is not used, and the list is returned whole as data.
            var p_Dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string shopId = string.Empty;
            p_Dic.TryGetValue("ShopID", out shopId);

            List<MasterBaseDto> mList = new List<MasterBaseDto>();

            //非连锁店查询本门店账号
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                // A caller whose shop differs from MShopID always gets its own shop's accounts,
                // whatever ShopID was sent.
                mList = new MasterService(_WorkContext).BaseList(_WorkContext.ShopID);
            }
            else
            {
                // A null or empty ShopID both lead to BaseList(""), meaning no shop is chosen. A
                // whitespace value is not empty and is passed through as is.
                if (!string.IsNullOrEmpty(shopId))
                {
                    mList = new MasterService(_WorkContext).BaseList(shopId);
                }
                else
                {
                    mList = new MasterService(_WorkContext).BaseList("");
                }
            }

            return new ToResultJson(1, "000000", "操作成功", mList);
        }


        /// <summary>
        /// Returns shops for a selection box, but only to a caller whose shop equals MShopID.
        /// </summary>
        [HttpPost]
        public ToResultJson BindSelectShopList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            // Starts empty, so other callers receive an empty list rather than null.
            List<ShopBaseDto> mList = new List<ShopBaseDto>();
            //非连锁店查询门店，连锁店查询所有门店
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                var shopService = new ShopInfoService(_WorkContext);
                mList = shopService.BaseList();
                // A null result from the service is replaced so that data is always a list.
                if (mList == null)
                {
                    mList = new List<ShopBaseDto>();
                }
            }
            // extend tells the client which case applied: 1 when the shop list was loaded (shop
            // equals MShopID) and 0 when it was left empty.
            return new ToResultJson(1, "000000", "", mList)
            {
                extend = (_WorkContext.ShopID == _WorkContext.MShopID ? 1 : 0)
            };
        }

        /// <summary>
        /// Returns all member levels for a selection box, with no request parameters read.
        /// </summary>
        [HttpPost]
        public ToResultJson BindSelectMemLevelList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            MemberLevelService memberLevel = new MemberLevelService(_WorkContext);
            var allmemlevelList = memberLevel.BaseLevelList();
            // A null result becomes an empty list, so the client always receives an array.
            if (allmemlevelList == null)
            {
                allmemlevelList = new List<LevelOptionItem>();
            }
            return new ToResultJson(1, "000000", "", allmemlevelList);
        }

        /// <summary>
        /// Returns the enabled payment types for a selection box.
        /// </summary>
        [HttpPost]
        public ToResultJson BindSelectPayList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The false argument is passed as given. A null result is replaced with an empty list
            // before filtering, so the Where call below never runs on null.
            var payList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(false);
            if (payList == null)
            {
                payList = new List<PaymentTypeDto>();
            }
            // Only entries with IsEnable equal to 1 are kept. totals is counted after filtering,
            // so 5 types with 2 disabled give totals 3.
            payList = payList.Where(p => p.IsEnable == 1).ToList();
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                data = new { totals = payList.Count, list = payList },
            }; ;
        }


        #endregion


    }
}

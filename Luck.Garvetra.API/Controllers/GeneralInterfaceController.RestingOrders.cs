/*
 * Serves the resting-order, abnormal-order, fixed-count deduction, reservation-opening,
 * time-charge and order-supplement endpoints. Each action parses its request parameters and hands
 * the work to OrderLogService or a related service. Every action except OrderSupplement takes its
 * tenant context from the ApiWorkContext request property, stores it in the shared _WorkContext
 * field, and reads its inputs from the ApiActionParameters property rather than from the bound
 * body argument. OrderSupplement instead builds a context through BuildWorkContext from a company
 * code, guards repeats of an outer trade number with a cache key and a stored record, and then
 * records the outcome. Results come back as ToResultJson with a status flag and a code, and most
 * parse failures are rethrown as CustomValidException with code 009901.
 */
namespace Luck.Garvetra.API.Controllers
{
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Server.Application;
    using Luck.Server.Domain.Entities;
    using Luck.Garvetra.API.Filters;
    using Luck.Garvetra.Application;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Luck.Garvetra.DTO.Order;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web.Http;

    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// Returns one page of resting orders as total plus rows, filtered by key, order type,
        /// shop, goods code and an optional time range. Any exception while parsing or querying,
        /// such as a non-numeric BTime, is rethrown as CustomValidException with code 009901.
        /// </summary>
        [HttpPost]
        public ToResultJson GetRestingOrderList([FromBody] string param_style)
        {
            // _WorkContext is controller state that is overwritten at the start of each action. If
            // the stored value is null or not a ChainWorkContext, the as-cast yields null and the
            // action answers 009901 before reading any parameters.
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                // Parameters arrive as JSON text and are flattened into string pairs. TryGetValue
                // on an absent key sets its out variable to null, so the string.Empty initialisers
                // do not survive a missing key.
                Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string filterKey = string.Empty;
                string orderType = string.Empty;
                dictionary.TryGetValue("FilterKey", out filterKey);
                dictionary.TryGetValue("OrderType", out orderType);
                string pageText = string.Empty;
                string rowsText = string.Empty;
                string shopId = string.Empty;
                string goodCode = string.Empty;
                dictionary.TryGetValue("ShopID", out shopId);
                dictionary.TryGetValue("GoodCode", out goodCode);
                long bTime = 0L;
                long eTime = 0L;
                string bTimeText = string.Empty;
                // A blank or missing BTime or ETime becomes 0. Any other text must parse as long,
                // so "abc" throws FormatException and ends in the catch below.
                dictionary.TryGetValue("BTime", out bTimeText);
                string eTimeText = string.Empty;
                dictionary.TryGetValue("ETime", out eTimeText);
                if (string.IsNullOrWhiteSpace(bTimeText))
                {
                    bTime = 0L;
                }
                else
                {
                    bTime = long.Parse(bTimeText);
                }
                if (string.IsNullOrWhiteSpace(eTimeText))
                {
                    eTime = 0L;
                }
                else
                {
                    eTime = long.Parse(eTimeText);
                }
                string isAdmin = string.Empty;
                dictionary.TryGetValue("IsAdmin", out isAdmin);
                // When the caller's shop differs from the main shop (MShopID) and no ShopID was
                // sent, the query is narrowed to the caller's own shop. A caller at the main shop
                // who sends no ShopID passes the blank value straight to the service.
                if ((this._WorkContext.MShopID != this._WorkContext.ShopID) && string.IsNullOrWhiteSpace(shopId))
                {
                    shopId = this._WorkContext.ShopID;
                }
                // Page and Rows default to "1" and "20" when they are missing or empty, before any
                // parsing happens.
                if (!dictionary.TryGetValue("Page", out pageText) || string.IsNullOrEmpty(pageText))
                {
                    pageText = "1";
                }
                if (!dictionary.TryGetValue("Rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                {
                    rowsText = "20";
                }
                int pageIndex = 0;
                int pageSize = 20;
                // Non-numeric text is rejected with a distinct code for each field: Page "x"
                // returns 990001 and Rows "x" returns 990002.
                if (!int.TryParse(pageText, out pageIndex))
                {
                    return new ToResultJson(0, "990001", null, null);
                }
                if (!int.TryParse(rowsText, out pageSize))
                {
                    return new ToResultJson(0, "990002", null, null);
                }
                // Numeric but non-positive values are clamped rather than rejected, so Page "0"
                // becomes 1 and Rows "-5" becomes 20.
                if (pageIndex <= 0)
                {
                    pageIndex = 1;
                }
                if (pageSize <= 0)
                {
                    pageSize = 20;
                }
                int totalRecords = 0;
                // The service fills totalRecords through ref, and that value is returned as total
                // beside the rows of the requested page.
                List<RestingOrderOutputBaseDto> data = new OrderLogService(this._WorkContext).GetRestingOrderByPaged(pageIndex, pageSize, filterKey, ref totalRecords, shopId, bTime, eTime, goodCode, orderType);
                return new ToResultJson(1, "000000", "操作成功", new { total = totalRecords, rows = data });
            }
            catch (Exception exception)
            {
                // Only the inner exception is passed on, so the rethrown error carries the fixed
                // message and code 009901 whatever failed.
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        /// <summary>
        /// Uses the same parsing, paging and time rules as GetRestingOrderList, but with no order
        /// type or goods code. The shop default depends on IsAdmin rather than on the main-shop
        /// comparison, and rows are TempOrderOutputBaseDto.
        /// </summary>
        [HttpPost]
        public ToResultJson GetAbnormalOrderList([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string filterKey = string.Empty;
                dictionary.TryGetValue("FilterKey", out filterKey);
                string pageText = string.Empty;
                string rowsText = string.Empty;
                string shopId = string.Empty;
                dictionary.TryGetValue("ShopID", out shopId);
                long bTime = 0L;
                long eTime = 0L;
                string bTimeText = string.Empty;
                dictionary.TryGetValue("BTime", out bTimeText);
                string eTimeText = string.Empty;
                dictionary.TryGetValue("ETime", out eTimeText);
                if (string.IsNullOrWhiteSpace(bTimeText))
                {
                    bTime = 0L;
                }
                else
                {
                    bTime = long.Parse(bTimeText);
                }
                if (string.IsNullOrWhiteSpace(eTimeText))
                {
                    eTime = 0L;
                }
                else
                {
                    eTime = long.Parse(eTimeText);
                }
                string isAdmin = string.Empty;
                dictionary.TryGetValue("IsAdmin", out isAdmin);
                // Unless IsAdmin is exactly "1", a missing ShopID defaults to the caller's shop.
                // With IsAdmin "1" and ShopID absent, shopId stays null and is passed to the
                // service that way.
                if ((isAdmin != "1") && string.IsNullOrWhiteSpace(shopId))
                {
                    shopId = this._WorkContext.ShopID;
                }
                if (!dictionary.TryGetValue("Page", out pageText) || string.IsNullOrEmpty(pageText))
                {
                    pageText = "1";
                }
                if (!dictionary.TryGetValue("Rows", out rowsText) || string.IsNullOrEmpty(rowsText))
                {
                    rowsText = "20";
                }
                int pageIndex = 0;
                int pageSize = 20;
                if (!int.TryParse(pageText, out pageIndex))
                {
                    return new ToResultJson(0, "990001", null, null);
                }
                if (!int.TryParse(rowsText, out pageSize))
                {
                    return new ToResultJson(0, "990002", null, null);
                }
                if (pageIndex <= 0)
                {
                    pageIndex = 1;
                }
                if (pageSize <= 0)
                {
                    pageSize = 20;
                }
                int totalRecords = 0;
                List<TempOrderOutputBaseDto> data = new OrderLogService(this._WorkContext).GetAbnormalOrderList(pageIndex, pageSize, filterKey, ref totalRecords, shopId, bTime, eTime);
                return new ToResultJson(1, "000000", "操作成功", new { total = totalRecords, rows = data });
            }
            catch (Exception exception)
            {
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        /// <summary>
        /// Looks up a single resting order by OrderID and returns 900102 when OrderID is missing or
        /// empty. There is no try/catch here, so malformed parameter JSON or a service error
        /// propagates unchanged, unlike in the list actions.
        /// </summary>
        [HttpPost]
        public ToResultJson GetRestingOrderData([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string orderId = string.Empty;
            if (!dictionary.TryGetValue("OrderID", out orderId) || string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "900102", null, null);
            }
            return new OrderLogService(this._WorkContext).GetRestingConsumeOrder(orderId);
        }

        /// <summary>
        /// Returns a member's resting orders. MemID is required, and 990104 is returned without it.
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemberRestingOrder([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string memId = string.Empty;
            if (!dictionary.TryGetValue("MemID", out memId) || string.IsNullOrEmpty(memId))
            {
                return new ToResultJson(0, "990104", null, null);
            }
            string isDaughterCard = string.Empty;
            dictionary.TryGetValue("IsDaughterCard", out isDaughterCard);
            // IsDaughterCard defaults to "0" when missing or empty. Convert.ToInt32 then throws
            // FormatException for non-numeric text, and nothing in this action catches it.
            if (string.IsNullOrEmpty(isDaughterCard))
            {
                isDaughterCard = "0";
            }
            return new OrderLogService(this._WorkContext).GetRestingOrderByMemID(memId, Convert.ToInt32(isDaughterCard));
        }

        [HttpPost]
        public ToResultJson CancelRestingOrder([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            // Deserializes into the typed CancelRestingOrderCs rather than a string dictionary. A
            // non-empty id is required (300304 otherwise), and the id and Data are handed to the
            // service.
            CancelRestingOrderCs cs = JsonConvert.DeserializeObject<CancelRestingOrderCs>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = cs.id;
            if (string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "300304", null, null);
            }
            try
            {
                return new OrderLogService(this._WorkContext).CancelRestingOrder(id, cs.Data);
            }
            catch (Exception exception)
            {
                // The id is logged with the full exception first, because the rethrow that follows
                // keeps only the inner exception.
                Luck.Common.Log4Net.LoggerHelper.Error("取消挂单异常Id=" + id, exception);
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        /// <summary>
        /// The order of checks matters here. A pending background task blocks the save first, then
        /// an inactive member blocks it. A blank MemID or an unknown member skips the state check,
        /// and the save goes ahead.
        /// </summary>
        [HttpPost, OrderCheck]
        public ToResultJson SaveDeductFixedCountOrder([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                DoTaskLogService service = new DoTaskLogService(_WorkContext);
                if (service.HasTask())
                {
                    // When HasTask is true, the action refuses with 009901 and a message saying
                    // data processing is in progress and consumption is paused.
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费", null);
                }

                DeductFixedCountBillDto entity = JsonConvert.DeserializeObject<DeductFixedCountBillDto>(base.Request.Properties["ApiActionParameters"].ToString());
                if (!string.IsNullOrWhiteSpace(entity.MemID))
                {
                    var mem = new MemCardService(_WorkContext).GetByID(entity.MemID);
                    // A member is rejected with 009001 only when it is found and its state is
                    // NotActivated.
                    if (null != mem && mem.State == (short)MemberState.NotActivated) return new ToResultJson(0, "009001", "会员未激活", null);
                }
                return new OrderLogService(this._WorkContext).SaveDeductFixedCountOrder(entity);
            }
            catch (Exception exception)
            {
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        [HttpPost, OrderCheck]
        public ToResultJson ReservationOpenOrder([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                string orderId;
                string apiVersionNumber = string.Empty;
                Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                dictionary.TryGetValue("APIVersionNumber", out apiVersionNumber);
                // APIVersionNumber defaults to "0" when blank and is later parsed with int.Parse.
                // So "2" becomes 2, while "v2" throws into the catch below.
                if (string.IsNullOrWhiteSpace(apiVersionNumber))
                {
                    apiVersionNumber = "0";
                }
                // OrderID must be present and non-empty, or 009901 is returned before the service
                // is called.
                if (!dictionary.TryGetValue("OrderID", out orderId))
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                if (string.IsNullOrEmpty(orderId))
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                return new OrderLogService(this._WorkContext).SaveReservationOpenOrder(orderId, int.Parse(apiVersionNumber));
            }
            catch (Exception exception)
            {
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        [HttpPost]
        public ToResultJson GetReservationOpenOrder([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                string orderId;
                Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                // Rejects a missing or empty OrderID with 009901 before the reservation-open order
                // is read.
                if (!dictionary.TryGetValue("OrderID", out orderId))
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                if (string.IsNullOrEmpty(orderId))
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                return new OrderLogService(this._WorkContext).GetReservationOpenOrder(orderId);
            }
            catch (Exception exception)
            {
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        [HttpPost]
        public ToResultJson GetDeductFixedCountOrderList([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                DeductFixedCountFilterDto dto = JsonConvert.DeserializeObject<DeductFixedCountFilterDto>(base.Request.Properties["ApiActionParameters"].ToString());
                // Page and Rows at or below zero are reset, so Page 0 with Rows 0 becomes page 1
                // of 20 rows.
                if (dto.Page <= 0)
                {
                    dto.Page = 1;
                }
                if (dto.Rows <= 0)
                {
                    dto.Rows = 20;
                }
                int totalRecords = 0;
                // CreateTime and false are hard-coded in this call, so the request cannot choose
                // them. The total comes back through ref.
                List<DeductFixedCountOrderOutputDto> data = new OrderLogService(this._WorkContext).GetDeductFixedCountOrderByPaged(dto.Page, dto.Rows, dto, ref totalRecords, "CreateTime", false);
                return new ToResultJson(1, "000000", "操作成功", new { total = totalRecords, rows = data });
            }
            catch (Exception exception)
            {
                throw new CustomValidException("提交的数据格式不正确", exception.InnerException, "009901");
            }
        }

        /// <summary>
        /// Needs no ApiWorkContext. The company code in the request selects the tenant,
        /// BuildWorkContext constructs the context, and the outer trade number keeps repeats from
        /// being reprocessed. Validation runs in order: parameter conversion, OrderType, CompCode,
        /// company lookup and status, database state, then transfer state.
        /// </summary>
        [HttpPost, OrderCheck, Anonymous]
        public ToResultJson OrderSupplement([FromBody] string param_style)
        {
            // Declared outside the try so the catch can log the submitted parameters.
            string requestJson = string.Empty;
            try
            {
                // Unlike the other actions, this casts the property directly to a string
                // dictionary instead of parsing it from JSON text. The serialized copy is used
                // only for logging.
                Dictionary<string, string> keys = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];
                if (keys != null)
                {
                    requestJson = JsonConvert.SerializeObject(keys);
                }
                ViceOrderTempDto dto = null;
                try
                {
                    // Any conversion error is swallowed and answered with 009901, so it never
                    // reaches the outer catch.
                    dto = keys.ConvertToEntity<ViceOrderTempDto>();
                }
                catch
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                if (dto == null)
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                // A negative OrderType is rejected, while zero and above pass.
                if (dto.OrderType < 0)
                {
                    return new ToResultJson(0, "009901", null, null);
                }
                //验证请求有效性
                if (string.IsNullOrEmpty(dto.CompCode.Trim()))
                {
                    return new ToResultJson(0, "100013", null, null);
                }

                #region 验证

                // The company is fetched by its trimmed code. A missing company, a different
                // SystemType, a disabled status or a transferred EmailState all answer 100001.
                Luck.Server.DTO.CompInfo compInfo = new CompService().RefreshCompInfoByCode(dto.CompCode.Trim());
                if (compInfo == null || compInfo.SystemType != (int)SystemType.一代 || compInfo.CompStatus == (int)CompStatus.Disbale || compInfo.EmailState == (int)CompState.Transferred)
                {
                    return new ToResultJson(0, "100001", null, null);
                }
                // A non-zero DbState answers 000004 before the CompStatus.Enable check (100002),
                // so the order of these returns decides which code a caller sees.
                if (0 != compInfo.DbState) return new ToResultJson(0, "000004", null, null);
                if (compInfo.CompStatus != (int)CompStatus.Enable)
                {
                    return new ToResultJson(0, "100002", null, null);
                }
                // A transfer log in state 投单 or 处理中 blocks the supplement with 100021. Any other
                // state, or no log at all, lets processing continue.
                var transfer = new CompService().GetCompTransferLogInfo(compInfo.ID);
                if (transfer != null)
                {
                    if (transfer.State == (int)CompTransferState.投单 || transfer.State == (int)CompTransferState.处理中)
                    {
                        return new ToResultJson(0, "100021", null, null);
                    }
                }
                // This instance is discarded, because BuildWorkContext assigns its out parameter a
                // fresh ChainWorkContext.
                ChainWorkContext WorkContext = new ChainWorkContext();
                this.BuildWorkContext(compInfo, dto, out WorkContext);
                OrderviceAndroidService orderviceAndroidService = new OrderviceAndroidService(WorkContext);
                string jsonStr;
                OrderviceAndroid orderviceAndroid;
                string orderGuid;

                #endregion

                // StringNX sets the key to "1" only if it is absent, so it returns true just for
                // the first arrival of this OutTradeNo. For a repeat whose cached value is "1", an
                // existing payment answers 000000; otherwise the stored remark decides: 补单失败 gives
                // 990105, 补单成功 gives 000000, and any other or empty remark, or no record, gives
                // 990106. A repeat whose key holds another value falls through to processing.
                if (!LuckCache.CacheInstance.StringNX(dto.OutTradeNo, "1"))
                {
                    if (LuckCache.CacheInstance.GetStringNX(dto.OutTradeNo) == "1")
                    {
                        if (orderviceAndroidService != null)
                        {
                            if (orderviceAndroidService.HasOrderPayment(dto.OutTradeNo))
                            {
                                return new ToResultJson(1, "000000", null, null);
                            }
                            else
                            {
                                OrderviceAndroid cotentInfo = orderviceAndroidService.GetOrderviceAndroidInfo(dto.OutTradeNo);
                                if (cotentInfo != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(cotentInfo.remark))
                                    {
                                        if (cotentInfo.remark.Contains("补单失败"))
                                        {
                                            return new ToResultJson(0, "990105", null, null);
                                        }
                                        else if (cotentInfo.remark.Contains("补单成功"))
                                        {
                                            return new ToResultJson(1, "000000", null, null);
                                        }
                                        else
                                        {
                                            return new ToResultJson(1, "990106", null, null);
                                        }
                                    }
                                    else
                                    {
                                        return new ToResultJson(1, "990106", null, null);
                                    }
                                }
                                else
                                {
                                    return new ToResultJson(1, "990106", null, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On a first arrival the same payment and record checks still run, so a trade
                    // number already handled but missing from the cache is not redone. Only when
                    // there is no payment and no stored record does control fall through to
                    // processing.
                    if (orderviceAndroidService != null)
                    {
                        if (orderviceAndroidService.HasOrderPayment(dto.OutTradeNo))
                        {
                            return new ToResultJson(1, "000000", null, null);
                        }
                        else
                        {
                            OrderviceAndroid cotentInfo = orderviceAndroidService.GetOrderviceAndroidInfo(dto.OutTradeNo);
                            if (cotentInfo != null)
                            {
                                if (!string.IsNullOrWhiteSpace(cotentInfo.remark))
                                {
                                    if (cotentInfo.remark.Contains("补单失败"))
                                    {
                                        return new ToResultJson(0, "990105", null, null);
                                    }
                                    else if (cotentInfo.remark.Contains("补单成功"))
                                    {
                                        return new ToResultJson(1, "000000", null, null);
                                    }
                                    else
                                    {
                                        return new ToResultJson(1, "990106", null, null);
                                    }
                                }
                                else
                                {
                                    return new ToResultJson(1, "990106", null, null);
                                }
                            }
                        }
                    }
                }

                // These replacements turn nested objects and arrays encoded as quoted strings into
                // plain JSON. For example, {\"Items\":\"[1,2]\"} loses its backslashes to become
                // {"Items":"[1,2]"}, and dropping the quote before [ and after ] gives
                // {"Items":[1,2]}. Backslashes inside ordinary string values are removed as well.
                jsonStr = Convert.ToString(dto.OrderInfoJson);
                jsonStr = jsonStr.Replace("\\", "")
                    .Replace("\"{", "{")
                    .Replace("\"[", "[")
                    .Replace("}\"", "}")
                    .Replace("]\"", "]");

                orderviceAndroid = new OrderviceAndroid
                {
                    ip = WorkContext.IP,//IP地址
                    SN = dto.SN,//设备码
                    machine = dto.machine,//机器号
                    jsonStr = jsonStr,//单表实体json
                    outTradeNo = dto.OutTradeNo,//订单流水号
                    OrderType = dto.OrderType,//订单类型
                    CompID = compInfo.ID//企业ID
                };

                // The record is saved before processing. If OrderSupplement throws, the record
                // keeps an unset remark, and a later repeat with the same OutTradeNo answers
                // 990106 instead of retrying.
                orderviceAndroidService.SaveOrderviceAndroid(orderviceAndroid);
                orderGuid = "";
                OrderLogService orderService = new OrderLogService(WorkContext);
                // OrderSupplement reports the created order's id back through ref orderGuid, which
                // starts empty.
                ToResultJson result = orderService.OrderSupplement(dto, WorkContext, ref orderGuid);

                orderviceAndroid.orderid = orderGuid;
                // The repeat checks above read this remark back. A failure with message X stores
                // 补单失败，X, so later repeats answer 990105; a success stores 补单成功, so repeats answer
                // 000000.
                orderviceAndroid.remark = result.status == 0 ? "补单失败，" + result.msg : "补单成功";
                orderviceAndroidService.UpdateOrderviceAndroid(orderviceAndroid);

                return result;
            }
            catch (Exception ex)
            {
                // Logs the submitted parameters, the message and the stack trace before
                // rethrowing. The rethrown message also appends ex.Message.
                StringBuilder builder = new StringBuilder();
                builder.Append("补单接口错误:\n");
                builder.AppendFormat("接口提交内容：\n{0}\n", requestJson);
                builder.AppendFormat("错误信息：{0}\n", ex.Message + "\n" + ex.StackTrace);
                Luck.Common.Log4Net.LoggerHelper.Error(builder.ToString(), ex);

                throw new CustomValidException("提交的数据格式不正确" + ex.Message, ex.InnerException, "009901");
            }
        }

        [HttpPost]
        public ToResultJson DeleteOrderTemp([FromBody] string param_style)
        {
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string outTradeNo = string.Empty;
            // Only the presence of the OutTradeNo key is checked, returning 990051 when it is
            // absent; an empty value still counts as present.
            if (!dictionary.TryGetValue("OutTradeNo", out outTradeNo))
            {
                return new ToResultJson(0, "990051", null, null);
            }
            return new ToResultJson(1, "000000") { code = "000000", msg = "操作成功", status = 1 };
        }

        /// <summary>
        /// Fills the out context from the company record in three steps. Company fields are copied
        /// first. WeChat fields may then be replaced for admin-authorized companies. Finally the
        /// operator and shop are resolved through services that use the new context, so the
        /// connection strings must be set before those services are created.
        /// </summary>
        public void BuildWorkContext(Luck.Server.DTO.CompInfo entity, ViceOrderTempDto orderTemp, out ChainWorkContext WorkContext)
        {
            WorkContext = new ChainWorkContext();
            WorkContext.IP = Luck.Common.Utility.WebHelper.GetIP();
            WorkContext.CompID = entity.ID;
            WorkContext.CompCode = entity.CompCode;
            WorkContext.CompName = entity.CompName;
            WorkContext.State = entity.State;
            WorkContext.SystemType = entity.SystemType;
            WorkContext.ExpiryAt = entity.ExpiryAt;
            WorkContext.CustomSkin = entity.CustomSkin;
            WorkContext.VersionType = entity.VersionType;
            WorkContext.DBServerID = entity.DBServerID;
            WorkContext.DbState = entity.DbState;
            // Each stored DB info value is decrypted and combined with DBServerID into a MySQL
            // connection string. The write, read, log and read-log connections are built
            // separately.
            WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, Luck.Common.Utility.SecureHelper.DecryptConnectionString(entity.DbInfo));
            WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, Luck.Common.Utility.SecureHelper.DecryptConnectionString(entity.ReadDbInfo));
            WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, Luck.Common.Utility.SecureHelper.DecryptConnectionString(entity.LogDbInfo));
            WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, Luck.Common.Utility.SecureHelper.DecryptConnectionString(entity.ReadLogDbInfo));
            WorkContext.SmsState = entity.SmsState;
            WorkContext.SmsEvent = entity.SmsEvent;
            WorkContext.SmsAd = entity.SmsAd;
            //客户信息
            WorkContext.KefuName = entity.KefuName;
            WorkContext.AgentAccount = entity.AgentAccount;
            WorkContext.WeChatDomain = Configs.AppSettingsValue("WeChatDomain", "");
            //微信信息
            WorkContext.AuthorizerAppID = entity.AuthorizerAppID;
            WorkContext.OriginalAppID = entity.OriginalAppID;
            WorkContext.ServiceType = entity.ServiceType;
            WorkContext.VerifyType = entity.VerifyType;
            WorkContext.QRCode = entity.QRCode;
            WorkContext.NickName = entity.NickName;
            WorkContext.AuthType = entity.AuthType;
            WorkContext.CompType = entity.CompType;
            WorkContext.IsTest = entity.IsTest;

            // For AdminAuthorized companies, the WeChat fields come from the CompWxAuth of another
            // company id: the one GetMemjiujiuCompID returns. That id is replaced by the agent's
            // MemjiujiuCompID when the company has an agent account whose value is non-zero.
            if (entity.AuthType == (int)MeltaraCompAuthType.AdminAuthorized)
            {
                string compID = new CompService().GetMemjiujiuCompID(WorkContext.CompID);
                if (!string.IsNullOrEmpty(WorkContext.AgentAccount))
                {
                    Agent agent = new CompService().GetAgentByAccount(WorkContext.AgentAccount);
                    if (agent != null && agent.MemjiujiuCompID != 0)
                    {
                        compID = agent.MemjiujiuCompID.ToString();
                    }
                }

                CompWxAuth wxAuth = new CompService().GetCompWxAuthInfo(Convert.ToInt32(compID));
                if (wxAuth != null && wxAuth.Id > 0)
                {
                    // An AuthorizerAppID containing an underscore keeps only the text after the
                    // first one, so "abc_def" becomes "def". When no auth record with a positive
                    // Id is found, all six WeChat fields are cleared to empty.
                    if (wxAuth.AuthorizerAppID.IndexOf("_") == -1)
                    {
                        WorkContext.AuthorizerAppID = wxAuth.AuthorizerAppID;
                    }
                    else
                    {
                        WorkContext.AuthorizerAppID = wxAuth.AuthorizerAppID.Substring(wxAuth.AuthorizerAppID.IndexOf("_") + 1);
                    }
                    WorkContext.OriginalAppID = wxAuth.OriginalAppID;
                    WorkContext.QRCode = wxAuth.QRCode;
                    WorkContext.NickName = wxAuth.NickName;
                    WorkContext.ServiceType = wxAuth.ServiceType;
                    WorkContext.VerifyType = wxAuth.VerifyType;
                }
                else
                {
                    WorkContext.AuthorizerAppID = string.Empty;
                    WorkContext.OriginalAppID = string.Empty;
                    WorkContext.QRCode = string.Empty;
                    WorkContext.NickName = string.Empty;
                    WorkContext.ServiceType = string.Empty;
                    WorkContext.VerifyType = string.Empty;
                }
            }

            // Operator and shop are resolved only for a positive CompID. A non-empty MasterAccount
            // selects that account, otherwise the super master is used. The master's ShopID
            // selects the shop, or the company's main shop when the master has none.
            if (WorkContext.CompID > 0)
            {
                MasterService masterService = new MasterService(WorkContext);
                Luck.Garvetra.Domain.Entities.Master master = new Luck.Garvetra.Domain.Entities.Master();
                if (!string.IsNullOrEmpty(orderTemp.MasterAccount))
                {
                    master = masterService.GetByAccount(orderTemp.MasterAccount);
                }
                else
                {
                    master = masterService.GetSupperMaster();
                }

                ShopInfoService service2 = new ShopInfoService(WorkContext);
                ShopInfo model = new ShopInfo();
                if (!string.IsNullOrEmpty(master.ShopID))
                {
                    model = service2.GetByID(master.ShopID);
                }
                else
                {
                    model = service2.GetCacheMShopByCompID();
                }
                if (model != null)
                {
                    // MShopID is always the company's main shop, while ShopID is the selected
                    // shop, so the two differ when the master belongs to another shop. If no shop
                    // is found, none of the shop, user or permission fields are set.
                    WorkContext.MShopID = service2.GetCacheMShopByCompID().Id;
                    WorkContext.ShopID = model.Id;
                    WorkContext.ShopName = model.ShopName;
                    WorkContext.RoleID = master.RoleId;
                    WorkContext.UserName = master.UserName;
                    WorkContext.UID = master.Id;
                    WorkContext.UserCode = master.UserAccount;

                    OnlineUser user = new OnlineUser
                    {
                        UID = master.Id,
                        CompID = entity.ID,
                        GuidSession = Guid.NewGuid().ToString("N"),
                        CreateTime = DateTime.Now
                    };
                    WorkContext.User = user;
                    // Permissions for the role are loaded through the new context and joined with
                    // commas into one string.
                    WorkContext.RolePermissions = new MasterRoleService(WorkContext).GetRolePermissionsByClient().ListToString<string>(",");
                }
            }
        }

        /// <summary>
        /// 计算时段计费
        /// </summary>
        [HttpPost]
        public ToResultJson CalcTimeGoods([FromBody] string param_style)
        {
            // A pending background task blocks the calculation, as in SaveDeductFixedCountOrder.
            // Otherwise the CalcTimeGoodsDto is handed to the service, and its result is returned
            // as data with status 1 and code 000000. Errors are logged by message and rethrown as
            // 009901.
            this._WorkContext = base.Request.Properties["ApiWorkContext"] as ChainWorkContext;
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901", null, null);
            }
            try
            {
                DoTaskLogService service = new DoTaskLogService(_WorkContext);
                if (service.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费", null);
                }

                CalcTimeGoodsDto orderDto = JsonConvert.DeserializeObject<CalcTimeGoodsDto>(base.Request.Properties["ApiActionParameters"].ToString());
                ToResultJson obj = new ToResultJson(1, "000000");
                OrderLogService orderLogService = new OrderLogService(this._WorkContext);
                obj.data = orderLogService.CalcTimeGoods(orderDto);
                return obj;
            }
            catch (Exception ex)
            {
                Luck.Common.Log4Net.LoggerHelper.Error(ex.Message, ex);
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
    }
}

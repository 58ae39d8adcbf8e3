/*
 * Exposes POST actions that submit member consumption, manage pause records on timed goods, read,
 * revoke, return and refund consumption orders, reprint orders, edit held-order remarks, and read
 * or maintain expense records and categories. Each action takes its ChainWorkContext and its JSON
 * arguments from Request.Properties instead of from the bound param_style string. It stores that
 * context in the shared _WorkContext field and hands it to a new service object, which does the
 * real work. The order-changing actions first ask DoTaskLogService whether a data task is running
 * and refuse while one is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Newtonsoft.Json;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 会员喝果消费提交
        /// </summary>
        [HttpPost]
        [OrderCheck()]
        public ToResultJson RestaurantGoodsConsume([FromBody] string param_style)
        {
            // The pipeline must have stored "ApiWorkContext" and "ApiActionParameters" in
            // Request.Properties before this runs; param_style is never read. A stored null gets
            // the errorCode_009901 reply below. A missing key makes the indexer throw before that
            // check. Every action in this class starts this way.
            _WorkContext =(ChainWorkContext) Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            // Declared before the try so the catch block can still clear the card cache entries
            // that were gathered before a failure.
            var cardIds = new List<string>();
            try
            {
                // Checked before the body is parsed. While DoTaskLogService reports a running
                // task, the submit is refused with errorCode_009901, and nothing is saved or
                // removed from the cache.
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901, "正在进行数据处理，暂停消费");
                }
                var billDto =
                    JsonConvert.DeserializeObject<RestaurantGoodsConsumeBillDto>(
                        Request.Properties["ApiActionParameters"].ToString());
                // The activation check runs only when a member ID is given. A blank ID skips it,
                // and an ID whose card lookup returns null also goes on to the limit check.
                if (!string.IsNullOrWhiteSpace(billDto.Order.MemID))
                {
                    var memCard = new MemCardService(_WorkContext).GetByID(billDto.Order.MemID);
                    if (memCard != null && memCard.State == (int)MemberState.NotActivated)
                    {
                        return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009001, "会员未激活");
                    }
                }
               // The bill and this action's name go to MemberConsumeLimitService. The data member
               // of the returned object becomes the response, and extend must hold a List<string>
               // of card IDs for the cache clean-up below.
               var jsonObject =
                    new MemberConsumeLimitService(_WorkContext).MemberConsumeLimit(billDto.Order.MemID, billDto,  "RestaurantGoodsConsume");

               cardIds = (List<string>)jsonObject.extend;
                var result = jsonObject.data;

                // Each listed card's "MemberCountCardID:{CompCode}:{cardID}" entry is removed, so
                // later reads cannot use the old cached value. For CompCode "C01" and card "88"
                // the key is "MemberCountCardID:C01:88".
                if (cardIds.Any())
                {
                    foreach (var cardID in cardIds)
                    {
                       LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", _WorkContext.CompCode, cardID));
                    }
                }
                // The room entry uses the same "{CompCode}:{RoomID}" layout. It is cleared only on
                // this success path; the catch block leaves it in place.
                if (!string.IsNullOrWhiteSpace(billDto.Order.RoomID))
                {
                    LuckCache.CacheInstance.StringDelete(string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, billDto.Order.RoomID));
                }
                // data must hold a ToResultJson. Otherwise this cast throws and the failure goes
                // through the catch below, which clears the card entries again.
                return (ToResultJson)result;
            }
            catch (Exception ex)
            {
                // The limit call may have returned card IDs before a later step, such as a cache
                // delete or the cast, failed, so their entries are cleared here too. If parsing or
                // the limit call itself throws, cardIds is still the empty list and nothing is
                // deleted.
                if (cardIds.Any())
                {
                    foreach (var cardID in cardIds)
                    {
                        LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", _WorkContext.CompCode, cardID));
                    }
                }

                // Every failure gets the same fixed message and errorCode_009901. The new
                // exception carries the caught exception's InnerException, not the caught
                // exception itself.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 保存计时暂停记录
        /// </summary>
        [HttpPost()]
        public ToResultJson SaveClockStopRecordLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // The DTO fields are checked in order, and the first failing check decides the
                // error code the caller sees.
                var inputDto = JsonConvert.DeserializeObject<SaveClockStopRecordLogInputDto>(Request.Properties["ApiActionParameters"].ToString());
                // A blank or whitespace GoodsTimeDetailID is refused with errorCode_350004. The
                // other pause actions use the same code for a missing ID.
                if (string.IsNullOrWhiteSpace(inputDto.GoodsTimeDetailID))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_350004);
                }

                // Of the pause actions, only this one requires a start time; whitespace counts as
                // missing and returns errorCode_350005. Its format is not checked here.
                if (string.IsNullOrWhiteSpace(inputDto.StartTime))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_350005);
                }
                // A blank duration becomes the string "0" instead of being refused, so
                // OrderLogService always receives a non-empty duration. Whether it is numeric is
                // left to the service.
                if (string.IsNullOrWhiteSpace(inputDto.ClockStopDuration))
                {
                    inputDto.ClockStopDuration = "0";
                }
                // The service builds the full ToResultJson, so both the success and failure codes
                // of this action come from OrderLogService.
                var result =
                    new OrderLogService(_WorkContext).SaveClockStopRecordLog(inputDto);
                return result;
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 顺延计时暂停时间
        /// </summary>
        [HttpPost()]
        public ToResultJson ClockStopDelayed([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Unlike SaveClockStopRecordLog, this action does not require a start time; only
                // the ID is mandatory.
                var inputDto = JsonConvert.DeserializeObject<ClockStopDelayedInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (string.IsNullOrWhiteSpace(inputDto.GoodsTimeDetailID))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_350004);
                }
                // Same default as in SaveClockStopRecordLog: a missing or whitespace duration is
                // sent as "0".
                if (string.IsNullOrWhiteSpace(inputDto.ClockStopDuration))
                {
                    inputDto.ClockStopDuration = "0";
                }

                var result =
                    new OrderLogService(_WorkContext).ClockStopDelayed(inputDto);
                return result;
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 恢复计时暂停
        /// </summary>
        [HttpPost()]
        public ToResultJson RecoveryClockStop([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Arguments are read as a flat string dictionary. Keys must match
                // "GoodsTimeDetailID" and "EndTime" exactly, case included. A nested object or
                // array as a value makes deserialization throw, and that failure reaches the
                // catch.
                Dictionary<string, string> dict =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string goodsTimeDetailID = string.Empty;
                string endTime = string.Empty;

                // When the key is absent, TryGetValue sets goodsTimeDetailID to null, so a missing
                // key and an empty value both give errorCode_350004. A whitespace-only value
                // passes this IsNullOrEmpty test.
                if (!dict.TryGetValue("GoodsTimeDetailID", out goodsTimeDetailID) || string.IsNullOrEmpty(goodsTimeDetailID))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_350004);
                }
                if (!dict.TryGetValue("EndTime", out endTime) || string.IsNullOrEmpty(endTime))
                {
                    // With no EndTime, the server's local time is used with the seconds forced to
                    // zero. A call at 14:37:52 sends a string ending in "14:37:00", in the same
                    // yyyy-MM-dd HH:mm layout the service receives from clients.
                    endTime = (DateTime.Now).ToString("yyyy-MM-dd HH:mm:00");
                }

                // The ID and end time go to the service as strings; parsing and the resume itself
                // happen in OrderLogService, whose response is returned as is.
                var result =
                    new OrderLogService(_WorkContext).RecoveryClockStop(goodsTimeDetailID, endTime);
                return result;
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 获取计时暂停详情
        /// </summary>
        [HttpPost()]
        public ToResultJson GetClockStopRecordLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                Dictionary<string, string> dict =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string goodsTimeDetailID = string.Empty;

                // Same key rule as RecoveryClockStop: an absent or empty "GoodsTimeDetailID"
                // returns errorCode_350004 before the service is called.
                if (!dict.TryGetValue("GoodsTimeDetailID", out goodsTimeDetailID) || string.IsNullOrEmpty(goodsTimeDetailID))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_350004);
                }
                // Here the service returns raw data, and this action wraps it in a success reply.
                // A null result is still reported as success with null data.
                var result = new OrderLogService(_WorkContext).GetClockStopRecordLog(goodsTimeDetailID);
                return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", result);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 获取店铺下拉数据
        /// </summary>
        [HttpPost()]
        public ToResultJson GetShopSelData()
        {
            // Takes no body argument and does not read ApiActionParameters; only the work context
            // selects which shops are returned.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            // BaseList's result is returned in full as the data of a success reply, with no filter
            // or paging. There is no try block, so an exception from the service reaches the
            // caller unwrapped.
            var resp = new ShopInfoService(_WorkContext).BaseList();
            return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", resp);

        }
        /// <summary>
        ///查看消费订单
        /// </summary>
        [HttpPost()]
        public ToResultJson GetConsumeOrderList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                var inputDto = JsonConvert.DeserializeObject<ConsumeOrderFilterDto>(Request.Properties["ApiActionParameters"].ToString());
                // Paging defaults: a Page of zero or less becomes 1, and a Rows value of zero or
                // less becomes 20. A request with Page 0 and Rows -5 asks for page 1 with 20 rows.
                if (inputDto.Page <= 0)
                {
                    inputDto.Page = 1;
                }
                if (inputDto.Rows <= 0)
                {
                    inputDto.Rows = 20;
                }
                // records starts at 0 and is passed by ref so the service can set it. It is
                // returned beside the rows so the client can work out the page count.
                int records = 0;
                var transactionList = new OrderLogService(_WorkContext).GetConsumeOrderByPaged(inputDto.Page, inputDto.Rows, inputDto, ref records, "CreateTime");
                return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", new { records = records, rows = transactionList });

            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }

        }

        /// <summary>
        /// 获取挂单
        /// </summary>
        [HttpPost()]
        public ToResultJson GetConsumeOrderData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            // This action has no try block. Malformed JSON or a missing parameters entry throws as
            // is instead of becoming a CustomValidException.
            Dictionary<string, string> dict =
               JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderID = string.Empty;
            // A missing or empty "OrderID" gives errorCode_900102. The service builds the full
            // reply for a found or unknown order.
            if (!dict.TryGetValue("OrderID", out orderID) || string.IsNullOrEmpty(orderID))
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_900102);
            }
            return new OrderLogService(_WorkContext).GetConsumeOrder(orderID);
        }
        /// <summary>
        ///详情
        /// </summary>
        [HttpPost()]
        public ToResultJson GetOrderGoodsTimePriceTimeLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            Dictionary<string, string> dict =
                JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string goodsTimeDetailID = string.Empty;
            // A missing ID here gives errorCode_900102, not the 350004 used by the pause actions.
            if (!dict.TryGetValue("GoodsTimeDetailID", out goodsTimeDetailID) || string.IsNullOrEmpty(goodsTimeDetailID))
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_900102);
            }


            // long.Parse needs a whole number that fits in a long. Text such as "12a" throws
            // FormatException, and without a try block it is not wrapped. The success reply
            // carries an empty message.
            var resultDespatch = new OrderDetailService(_WorkContext).GetOrderGoodsTimePriceTimeLog(long.Parse(goodsTimeDetailID));
            return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "", resultDespatch);

        }
        /// <summary>
        ///撤销消费订单
        /// </summary>
        [HttpPost()]
        public ToResultJson RevokeConsumeOrder([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Revoking changes stored orders, so it is refused while DoTaskLogService reports
                // a running task, the same as a consumption submit.
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901, "正在进行数据处理，暂停消费");
                }
                // The whole bill goes to the service with no field checks here. Its ToResultJson,
                // success or failure, is returned unchanged.
                var inputDto = JsonConvert.DeserializeObject<RevokeOrderBillDto>(Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).RevokeConsumeOrder(inputDto);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        ///退货付款方式
        /// </summary>
        [HttpPost()]
        public ToResultJson GetReturnGoodsPayments([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // A read-only lookup of the payments a return would use, so it has no running-task
                // check, unlike MemberReturnGoods.
                var inputDto = JsonConvert.DeserializeObject<ReturnGoodsPayMentDto>(Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).GetRefundPayments(inputDto);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 退货
        /// </summary>
        [HttpPost()]
        public ToResultJson MemberReturnGoods([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Returning goods changes stored orders and is refused while a data task runs.
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901, "正在进行数据处理，暂停消费");
                }
                // Validation of the return bill is left entirely to SaveReturnGoodsOrder.
                var inputDto = JsonConvert.DeserializeObject<ReturnGoodsBillDto>(Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).SaveReturnGoodsOrder(inputDto);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        ///退款付款方式
        /// </summary>
        [HttpPost()]
        public ToResultJson GetReturnVenueConsumePayments([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Takes the same VenueRefundBillDto that RefundVenueConsume saves, but only asks
                // for the refund payments, and skips the running-task check.
                var inputDto = JsonConvert.DeserializeObject<VenueRefundBillDto>(Request.Properties["ApiActionParameters"].ToString());
                return new OrderLogService(_WorkContext).GetVenueRefundPayments(inputDto);

            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }

        /// <summary>
        /// 场地服务退款
        /// </summary>
        [HttpPost()]
        public ToResultJson RefundVenueConsume([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Saving a venue refund is refused while a data task runs, like the other
                // order-changing actions.
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901, "正在进行数据处理，暂停消费");
                }
                var inputDto = JsonConvert.DeserializeObject<VenueRefundBillDto>(Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).SaveVenueRefund(inputDto);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 重打订单打印
        /// </summary>
        [HttpPost()]
        public ToResultJson ConsumeOrderRePrint([FromBody] string param_style)
        {
             _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
             if (_WorkContext == null)
             {
                 return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
             }
             try
             {
                 Dictionary<string, string> dict =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                 string orderId = string.Empty;
                 // A missing "OrderID" key and an empty value are checked separately, but both
                 // return errorCode_009901.
                 if (!dict.TryGetValue("OrderID", out orderId))
                 {
                     return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
                 }
                 if (string.IsNullOrEmpty(orderId))
                 {
                     return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
                 }
                 return new OrderLogService(_WorkContext).ConsumeOrderRePrint(orderId);
             }
             catch (Exception ex)
             {
                 // Unlike most actions here, the caught exception's own message is passed on
                 // instead of the fixed malformed-data text.
                 throw new CustomValidException(ex.Message, ex.InnerException, ConstCodeService.errorCode_009901);
             }
        }

        /// <summary>
        /// 修改挂单备注
        /// </summary>
        [HttpPost()]
        public ToResultJson EditRemark([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            try
            {
                Dictionary<string, string> dict =
                   JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string id = string.Empty;
                // Keys are lower case here ("id", "remark", "type"), and the dictionary matches
                // them case-sensitively. Only id must be non-empty.
                if (!dict.TryGetValue("id", out id))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
                }
                if (string.IsNullOrEmpty(id))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
                }
                string remark = string.Empty;
                // remark only has to be present, so an empty string is accepted and forwarded,
                // which lets a client clear the remark.
                if (!dict.TryGetValue("remark", out remark))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
                }

                string type = string.Empty;
                // type must be present but is not checked against any set of values.
                // OrderTempService receives it exactly as sent.
                if (!dict.TryGetValue("type", out type))
                {
                    return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
                }


                // Remarks are updated through OrderTempService, not OrderLogService, and its reply
                // is returned unchanged.
                return new OrderTempService(_WorkContext).UpdateOrderRemark(id, remark, type);

            }
            catch (Exception ex)
            {
                throw new CustomValidException(ex.Message, ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }

        /// <summary>
        ///详情
        /// </summary>
        [HttpPost()]
        public ToResultJson GetClockOrderGoodsTimePriceTimeLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            Dictionary<string, string> dict =
                JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string goodsTimeDetailID = string.Empty;
            // Same checks as GetOrderGoodsTimePriceTimeLog, including errorCode_900102 for a
            // missing ID and an unwrapped FormatException for a non-numeric one.
            if (!dict.TryGetValue("GoodsTimeDetailID", out goodsTimeDetailID) || string.IsNullOrEmpty(goodsTimeDetailID))
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_900102);
            }


            // The only difference from GetOrderGoodsTimePriceTimeLog: the log comes from
            // GetNewOrderGoodsTimePriceTimeLog.
            var resultDespatch = new OrderDetailService(_WorkContext).GetNewOrderGoodsTimePriceTimeLog(long.Parse(goodsTimeDetailID));
            return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "", resultDespatch);

        }

        /// <summary>
        /// 收支记录查询
        /// </summary>
        [HttpPost()]
        public ToResultJson GetOutlayLogPageList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // The search DTO is passed on with no defaults applied, unlike
                // GetConsumeOrderList's paging fixes. Paging values are left to OutlayLogService.
                var dto = JsonConvert.DeserializeObject<SearchOutlayLogPageDto>(Request.Properties["ApiActionParameters"].ToString());
                var result = new OutlayLogService(_WorkContext).GetOutlayLogPageList(dto);
                return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", result);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }
        /// <summary>
        /// 支出分类ICON数据
        /// </summary>
        [HttpPost()]
        public ToResultJson GetOutlayCateIcon([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }

            try
            {
                // Both values come from application settings, and a missing setting reads as "".
                var iconPath = Configs.AppSettingsValue("OutlayIconPath", "");
                // Names are split on commas without trimming. An empty setting gives a list with
                // one empty string, and "a, b" gives "a" and " b".
                var iconNames = Configs.AppSettingsValue("OutlayIconName", "").Split(',').ToList();
                return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", new { iconPath, iconNames });
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, ConstCodeService.errorCode_009901);
            }
        }

        /// <summary>
        /// 下拉支出分类列表查询
        /// </summary>
        [HttpPost()]
        public ToResultJson GetOutLayCateList([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            // No try block here, so a malformed body throws as is.
            var arg = Request.Properties["ApiActionParameters"].ToString();
            var inputDto = JsonConvert.DeserializeObject<OutlayCateDto>(arg);
            // A Default of 0 returns every category from GetAllList(includeDelete: false). Any other
            // value removes the categories with that Default; for example, Default 1 drops every
            // item whose Default is 1.
            var json = new OutlayCateService(_WorkContext).GetAllList(includeDelete: false).Where(it => inputDto.Default == 0 || it.Default != inputDto.Default);
            return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", json);
        }

        /// <summary>
        /// 根据Id获取支出分类
        /// </summary>
        [HttpPost()]
        public ToResultJson GetOutLayCate([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            Dictionary<string, string> dict =
         JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // The key here is "Id" with a capital I, unlike EditRemark's "id". A missing or empty
            // value returns errorCode_990003.
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_990003);
            }
            // The search covers only categories that are not deleted, so a deleted category's Id
            // is not found. Find then returns null, and the reply is still a success carrying null
            // data.
            var json = new OutlayCateService(_WorkContext).GetAllList(includeDelete: false).Find(it => it.Id == id);
            return new ToResultJson(ResultType.success, ConstCodeService.errorCode_0, "操作成功", json);
        }

        /// <summary>
        /// 添加支出分类
        /// </summary>
        [HttpPost()]
        public ToResultJson AddOutLayCate([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            var dto = JsonConvert.DeserializeObject<OutlayCateDto>(Request.Properties["ApiActionParameters"].ToString());
            // A body of JSON null deserializes to null and is refused here. Every other check on
            // the category is left to OutlayCateService.Add.
            if (dto == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            return new OutlayCateService(_WorkContext).Add(dto);
        }

        /// <summary>
        /// 修改支出分类
        /// </summary>
        [HttpPost()]
        public ToResultJson UpdateOutLayCate([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            var dto = JsonConvert.DeserializeObject<OutlayCateDto>(Request.Properties["ApiActionParameters"].ToString());
            // Same null guard as AddOutLayCate. Which category is changed, and whether it exists,
            // is decided inside OutlayCateService.Update.
            if (dto == null)
            {
                return new ToResultJson(ResultType.otherFail, ConstCodeService.errorCode_009901);
            }
            return new OutlayCateService(_WorkContext).Update(dto);
        }
    }
    
}

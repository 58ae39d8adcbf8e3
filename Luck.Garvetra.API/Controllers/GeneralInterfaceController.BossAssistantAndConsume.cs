/*
 * Exposes Web API POST actions for store reporting and for submitting consumption orders. Each
 * action reads a ChainWorkContext and a JSON parameter string that earlier request handling stored
 * in Request.Properties. The reporting actions take ShopID, a time range, paging and search text
 * from a string dictionary, fill an input DTO and hand it to a new BossAssistantInfoService built
 * on that context. The consumption actions deserialize the whole parameter string into a bill DTO,
 * refuse work while DoTaskLogService reports a running task or the member card is not activated,
 * and then delegate to MemberConsumeLimitService, BusinessService or OrderLogService. Each action
 * assigns the shared _WorkContext field first, because every service and log line below it uses
 * that field.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO.Statistics;
using Luck.Garvetra.DTO;
using Luck.Garvetra.WindowsService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Luck.Server.Domain.Entities;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 老板助手列表

        /// <summary>
        /// Builds a GoodsAnalysisInputDto from sTime, eTime and ShopID and returns the service's
        /// customer analysis for that window. The other report actions use
        /// GoodsHotSaleDataAnalysisDto instead.
        /// </summary>
        [HttpPost]
        public ToResultJson GetCustomerAnalysisData([FromBody] string param_style)
        {
            // A null context entry ends the call with status 0 and code 009901 before any
            // parameter is parsed.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            // The stored parameters are JSON text turned into a flat string-to-string dictionary.
            // Numbers and dates therefore arrive as strings, and a missing key leaves its out
            // variable null.
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string sTime;
            dicParams.TryGetValue("sTime", out sTime);


            string eTime;
            dicParams.TryGetValue("eTime", out eTime);

            string ShopID;
            dicParams.TryGetValue("ShopID", out ShopID);

            // The default start is midnight today. With no sTime, the window
            // runs from 00:00:00 to 23:59:59 today.
            DateTime startTime = DateTime.Now.Date;
            DateTime endTime = Convert.ToDateTime(DateTime.Now.Date.AddDays(1).AddSeconds(-1));
            // Each bound is overridden on its own, so passing only sTime keeps the end at 23:59:59
            // today. Convert.ToDateTime parses with the current culture and throws on text it
            // cannot read.
            if (!string.IsNullOrEmpty(sTime))
            {
                startTime = Convert.ToDateTime(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                endTime = Convert.ToDateTime(eTime);
            }
            GoodsAnalysisInputDto param = new GoodsAnalysisInputDto();
            param.StartTime = startTime;
            param.EndTime = endTime;
            // ShopID is passed on unchecked and is null when the key is absent.
            param.ShopId = ShopID;
            var noGroup = new BossAssistantInfoService(_WorkContext).GetCustomerAnalysisData(param);
            // Status 1 with code 000000 and an empty message is the success envelope used
            // throughout, and the service result becomes its data.
            return new ToResultJson(1, "000000", "", noGroup);
        }

        [HttpPost]
        public ToResultJson GetConsumptionData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string ShopID, sTime, eTime;
            dicParams.TryGetValue("ShopID", out  ShopID);
            dicParams.TryGetValue("sTime", out  sTime);
            dicParams.TryGetValue("eTime", out  eTime);


            string Number;
            // Number has no default. int.Parse below needs it present and numeric, otherwise the
            // call throws, and this action has no catch.
            dicParams.TryGetValue("Number", out Number);

            // The default window covers eight calendar days. Called at 15:00 on a Wednesday, it
            // starts at 00:00 on the previous Wednesday and ends at 23:59:59 today.
            DateTime startTime = Convert.ToDateTime(DateTime.Now.Date.AddDays(-7).Date);
            DateTime endTime = Convert.ToDateTime(DateTime.Now.Date.AddDays(1).AddSeconds(-1));
            if (!string.IsNullOrEmpty(sTime))
            {
                startTime = Convert.ToDateTime(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                endTime = Convert.ToDateTime(eTime);
            }
            GoodsHotSaleDataAnalysisDto param = new GoodsHotSaleDataAnalysisDto();
            param.ShopID = ShopID;
            param.StartTime = startTime;
            param.EndTime = endTime;
            // Unlike the other report actions, the service's own ToResultJson is returned directly
            // instead of being wrapped, and the context is passed again as an argument.
            return new BossAssistantInfoService(_WorkContext).GetConsumptionData(_WorkContext, param, int.Parse(Number));
        }

        [HttpPost]
        public ToResultJson GetMemberCardInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string page, rows, TextInput, ShopID;
            dicParams.TryGetValue("ShopID", out ShopID);
            dicParams.TryGetValue("page", out page);
            dicParams.TryGetValue("rows", out rows);
            dicParams.TryGetValue("TextInput", out TextInput);
            // total is set through the service's out parameter and returned next to noGroup.
            int total = 0;
            GoodsHotSaleDataAnalysisDto param = new GoodsHotSaleDataAnalysisDto();
            param.ShopID = ShopID;
            // The search text is carried in GoodsName of the shared goods DTO. No time range is
            // set for this query.
            param.GoodsName = TextInput;
            // page and rows go through int.Parse, so both keys must be integer strings. A missing
            // key passes null and throws.
            var noGroup = new BossAssistantInfoService(_WorkContext).GetMemberCardInfo(_WorkContext, param, int.Parse(page), int.Parse(rows), out total);
            ToResultJson response = new ToResultJson();
            response.status = 1;
            response.data = new
            {
                total = total,
                pageData = noGroup
            };
            // The payload is nested: the outer envelope's data is a ToResultJson with status 1,
            // and that object's data holds total and pageData.
            return new ToResultJson(1, "000000", "", response);
        }

        [HttpPost]
        public ToResultJson GetMemberAnalysisData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string ShopID, sTime, eTime;
            dicParams.TryGetValue("ShopID", out ShopID);
            dicParams.TryGetValue("sTime", out sTime);
            dicParams.TryGetValue("eTime", out eTime);

            // Defaults to the current month through the GetFirstDayOfThisMonth and
            // GetLastDayOfThisMonth extensions, which set the exact times of both bounds.
            DateTime startTime = (DateTime.Now.Date).GetFirstDayOfThisMonth();
            DateTime endTime = (DateTime.Now.Date).GetLastDayOfThisMonth();
            if (!string.IsNullOrEmpty(sTime))
            {
                startTime = Convert.ToDateTime(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                endTime = Convert.ToDateTime(eTime);
            }
            GoodsHotSaleDataAnalysisDto param = new GoodsHotSaleDataAnalysisDto();
            param.ShopID = ShopID;
            param.StartTime = startTime;
            param.EndTime = endTime;
            // As with the other report actions, an explicit sTime or eTime replaces only its own
            // bound.
            var noGroup = new BossAssistantInfoService(_WorkContext).GetMemberAnalysisData(_WorkContext, param);
            return new ToResultJson(1, "000000", "", noGroup);
        }

        [HttpPost]
        public ToResultJson GetMembershipStructureAnalysis([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string ShopID;
            dicParams.TryGetValue("ShopID", out ShopID);
            // Only ShopID is set, since structure analysis takes no time range or paging.
            GoodsHotSaleDataAnalysisDto param = new GoodsHotSaleDataAnalysisDto();
            param.ShopID = ShopID;
            var noGroup = new BossAssistantInfoService(_WorkContext).GetMembershipStructureAnalysis(_WorkContext, param);
            return new ToResultJson(1, "000000", "", noGroup);
        }

        [HttpPost]
        public ToResultJson GetCategoryInventory([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string page, rows, TextInput, ShopID;
            dicParams.TryGetValue("ShopID", out ShopID);
            dicParams.TryGetValue("page", out page);
            dicParams.TryGetValue("rows", out rows);
            dicParams.TryGetValue("TextInput", out TextInput);
            int total = 0;
            GoodsHotSaleDataAnalysisDto param = new GoodsHotSaleDataAnalysisDto();
            param.ShopID = ShopID;
            param.GoodsName = TextInput;
            // Follows the same paging contract as GetMemberCardInfo: page and rows must parse as
            // integers, and total comes back through the out parameter.
            var noGroup = new BossAssistantInfoService(_WorkContext).GetCategoryInventory(_WorkContext, param, int.Parse(page), int.Parse(rows), out total);
            ToResultJson response = new ToResultJson();
            response.status = 1;
            response.data = new
            {
                total = total,
                pageData = noGroup
            };
            return new ToResultJson(1, "000000", "", response);
        }

        [HttpPost]
        public ToResultJson GetInventoryQuery([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string page, rows, TextInput, ShopID, GroupID;
            dicParams.TryGetValue("ShopID", out ShopID);
            dicParams.TryGetValue("page", out page);
            dicParams.TryGetValue("rows", out rows);
            dicParams.TryGetValue("TextInput", out TextInput);
            dicParams.TryGetValue("GroupID", out GroupID);
            int total = 0;
            GoodsHotSaleDataAnalysisDto param = new GoodsHotSaleDataAnalysisDto();
            // A missing or empty GroupID becomes 0 before Convert.ToInt32. A non-numeric value
            // still throws a FormatException.
            if (string.IsNullOrEmpty(GroupID))
            {
                GroupID = "0";
            }
            param.ShopID = ShopID;
            param.GoodsName = TextInput;
            var noGroup = new BossAssistantInfoService(_WorkContext).GetInventoryQuery(_WorkContext, param, Convert.ToInt32(GroupID), int.Parse(page), int.Parse(rows), out total);
            ToResultJson response = new ToResultJson();
            response.status = 1;
            response.data = new
            {
                total = total,
                pageData = noGroup
            };
            return new ToResultJson(1, "000000", "", response);
        }

        [HttpPost]
        public ToResultJson GetInventoryHomePage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string ShopID;
            dicParams.TryGetValue("ShopID", out ShopID);

            // The service returns a typed InventoryHomePag for one shop, which is sent as the data
            // of the success envelope.
            InventoryHomePag result = new BossAssistantInfoService(_WorkContext).GetInventoryHomePage(_WorkContext, ShopID);

            return new ToResultJson(1, "000000", "", result);
        }


        [HttpPost]
        public ToResultJson GetInventoryWarningData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

            string ShopID;
            dicParams.TryGetValue("ShopID", out ShopID);
            // ShopID is the only input; warning data uses no time window or paging.
            var noGroup = new BossAssistantInfoService(_WorkContext).GetInventoryWarningData(_WorkContext, ShopID);
            return new ToResultJson(1, "000000", "", noGroup);
        }
        #endregion

        #region 快速消费

        /// <summary>
        /// 快速消费
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson QuickConsume([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            // The raw JSON string is kept so the catch block can log exactly what was submitted.
            var jsonString = ApiActionParameters.ToString();

            // Everything from here on sits inside the try. Any failure, including one in the task
            // check, is logged and rethrown as CustomValidException.
            try
            {
                #region 是否进行数据处理，暂停消费..
                // While DoTaskLogService reports a running task, the action stops with status 0
                // and code 009901 before the bill is deserialized.
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }
                #endregion

                QuickConsumeBillDto input = JsonConvert.DeserializeObject<QuickConsumeBillDto>(jsonString);

                #region 【判断会员是否激活】
                // The activation check runs only when MemID is non-blank. A card that is not found
                // passes through, and only the NotActivated state returns code 009001.
                if (!string.IsNullOrWhiteSpace(input.Order.MemID))
                {
                    var memCard = new MemCardService(_WorkContext).GetByID(input.Order.MemID);
                    if (memCard != null && memCard.State == (int)MemberState.NotActivated)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                #endregion

                #region 判断会员是否具备快速消费条件限制
                // MemberConsumeLimitService receives the member ID, the full bill and the mode
                // string QuickConsume. Its data must be a ToResultJson, because the cast below
                // turns it into the value this action returns.
                var r = new MemberConsumeLimitService(_WorkContext).MemberConsumeLimit(input.Order.MemID, input, "QuickConsume");
                var result = (ToResultJson)r.data;
                #endregion

                (new BusinessService(_WorkContext)).RefundOrder(result, input.Payments);
                // The result and the bill's payments have already been passed to
                // BusinessService.RefundOrder on every path that reaches this return.
                return result;
            }
            catch (Exception e)
            {
                // Two entries are logged, both tagged with the company code: first the exception
                // with its message, then the raw request JSON.
                LoggerHelper.Error("快速消费、固定消费" +_WorkContext.CompCode + "：" + e.Message, e);
                LoggerHelper.Error("快速消费、固定消费" + _WorkContext.CompCode + "：" + jsonString);
                // The thrown exception carries only the caught exception's InnerException, which
                // is null when the failure had none.
                throw new CustomValidException("提交的数据格式不正确", innerException: e.InnerException);
            }
        }


        /// <summary>
        /// 商品消费、计次消费、套餐消费
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson GoodsConsume([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var ApiActionParameters = Request.Properties["ApiActionParameters"];
            var jsonString = ApiActionParameters.ToString();

            #region 计次会员卡ID
            // Declared outside the try so the catch block can still clear the cache keys of any
            // cards collected before a failure.
            List<string> memberCardIdList = new List<string>();
            #endregion

            try
            {
                #region 是否进行数据处理，暂停消费..
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }
                #endregion

                // A malformed body fails here and goes to the catch, which logs the raw JSON
                // before rethrowing.
                GoodsConsumeBillDto input = JsonConvert.DeserializeObject<GoodsConsumeBillDto>(jsonString);

                #region 【判断会员是否激活】
                if (!string.IsNullOrWhiteSpace(input.Order.MemID))
                {
                    var memCard = new MemCardService(_WorkContext).GetByID(input.Order.MemID);
                    if (memCard != null && memCard.State == (int)MemberState.NotActivated)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                #endregion 

                #region 判断会员是否具备消费条件限制
                // Besides the result in data, the limit service returns a List<string> of card IDs
                // in extend. This action uses those IDs only to build cache keys to delete.
                var r = new MemberConsumeLimitService(_WorkContext).MemberConsumeLimit(input.Order.MemID, input, "GoodsConsume");
                memberCardIdList = (List<string>)r.extend;
                var result = (ToResultJson)r.data;
                #endregion
                // Each card's cache key is deleted once the limit service returns. For company
                // code A01 and card 77, the key is MemberCountCardID:A01:77.
                if (memberCardIdList.Any())
                {
                    foreach (var cardID in memberCardIdList)
                    {
                        LuckCache.CacheInstance.StringDeleteNE($"MemberCountCardID:{this._WorkContext.CompCode}:{cardID}");
                    }
                }

                (new BusinessService(_WorkContext)).RefundOrder(result, input.Payments);

                return result;
            }
            catch (Exception e)
            {
                LoggerHelper.Error("商品消费、计次消费、套餐消费" + _WorkContext.CompCode + "：" + e.Message, e);
                LoggerHelper.Error("商品消费、计次消费、套餐消费" + _WorkContext.CompCode + "：" + jsonString);
                // The catch repeats the deletion so the keys are also cleared when a later step
                // such as RefundOrder fails. If the failure came before extend was read, the list
                // is still empty and nothing is deleted.
                if (memberCardIdList.Any())
                {
                    foreach (var cardID in memberCardIdList)
                    {
                        LuckCache.CacheInstance.StringDeleteNE($"MemberCountCardID:{this._WorkContext.CompCode}:{cardID}");
                    }
                }
                throw new CustomValidException("提交的数据格式不正确", innerException: e.InnerException);
            }
        }


        /// <summary>
        /// 三联单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTriplicateDto([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var ApiActionParameters = Request.Properties["ApiActionParameters"];
                var dicParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(ApiActionParameters.ToString());

                string Id = string.Empty;
                // TryGetValue returns false when there is no Id key, and the action then answers
                // status 0 with code 009901 instead of calling the service.
                if (!dicParams.TryGetValue("Id", out Id))
                {
                    return new ToResultJson(0, "009901");
                }

                var service = new BusinessService(_WorkContext);

                // CreateTriplicate builds the whole response envelope, so it is returned
                // unchanged.
                return service.CreateTriplicate(Id);
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", innerException: e.InnerException);
            }
        }


        /// <summary>
        /// 服务端计算选中优惠券金额
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CalculateConponAmount([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var ApiActionParameters = Request.Properties["ApiActionParameters"];
                var dicParams = ApiActionParameters.ToString();

                // The parameter string is deserialized straight into CalculateConsumeBillDto. This
                // action has no OrderCheck attribute, task check or activation check.
                CalculateConsumeBillDto input = JsonConvert.DeserializeObject<CalculateConsumeBillDto>(dicParams);

                // The amount is computed in OrderLogService.CalculateConponAmountV2, and its
                // envelope is returned as is.
                return new OrderLogService(_WorkContext).CalculateConponAmountV2(input);
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", innerException: e.InnerException);
            }
        }


        /// <summary>
        /// 挂单消费
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson RestingConsume([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                #region 是否进行数据处理，暂停消费..
                if (new DoTaskLogService(_WorkContext).HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }
                #endregion

                // Parameters are read inside the try here, so a failure while reading them is also
                // rethrown as CustomValidException.
                var ApiActionParameters = Request.Properties["ApiActionParameters"];
                var dicParams = ApiActionParameters.ToString();

                RestingConsumeBillDto input = JsonConvert.DeserializeObject<RestingConsumeBillDto>(dicParams);

                #region 【判断会员是否激活】
                if (!string.IsNullOrWhiteSpace(input.Order.MemID))
                {
                    var memCard = new MemCardService(_WorkContext).GetByID(input.Order.MemID);
                    if (memCard != null && memCard.State == (int)MemberState.NotActivated)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                #endregion 

                // Unlike QuickConsume and GoodsConsume, there is no consume-limit check or
                // RefundOrder call. After the activation check the order goes straight to
                // SaveRestingConsumeOrder.
                return new OrderLogService(_WorkContext).SaveRestingConsumeOrder(input);
            }
            catch (Exception e)
            {
                // Nothing is logged on this path; the failure is only rethrown with the caught
                // exception's InnerException.
                throw new CustomValidException("提交的数据格式不正确", innerException: e.InnerException);
            }
        }
        #endregion

    }
}

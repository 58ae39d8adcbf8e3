/*
 * Serves the venue endpoints of the general POST interface: checkout, opening, changing and
 * joining venue tables, resting goods, discount calculation, venue and region lookups, venue
 * settings and venue devices. Each action takes the work context from the request property
 * "ApiWorkContext" and stores it in the controller's _WorkContext field, so it must be set before
 * any service is built. A null context ends the call with status 0 and code 009901. Each action
 * then parses the JSON string under "ApiActionParameters" into a DTO or a string dictionary and
 * hands it to a service built with that context. Order-changing actions first refuse work while
 * DoTaskLogService reports a task, and checkout also holds a per-bill cache key while it runs.
 */
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Venue;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.WindowsService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        //通用接口

        [System.Web.Http.HttpPost]
        public ToResultJson addEdit([FromBody]string param_style)
        {
            // The parameters are read before the work context is checked, so a missing
            // "ApiActionParameters" entry throws from the dictionary indexer before the null check
            // is reached.
            var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
            // The context goes into the controller field so that VIPGoodsUnitService below is
            // built with it.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The whole parameter string is mapped onto VIPGoodsUnitLog, and the service's
            // ToResultJson is returned unchanged.
            var vipGoodsUnitLog=JsonConvert.DeserializeObject<VIPGoodsUnitLog>(paramSendCode);
            return new VIPGoodsUnitService(_WorkContext).addEdit(vipGoodsUnitLog);
        }

        /// <summary>
        /// Returns the "ImageDomain" app setting as the data of a status 1, code 000000 result;
        /// unlike the other actions here it does not read the work context or any parameters.
        /// </summary>
        [System.Web.Http.HttpPost]
        public ToResultJson GetImageDomainS([FromBody]string param_style)
        {
            string ImageDomainS = Configs.AppSettingsValue("ImageDomain", "");
            return new ToResultJson(1, "000000", "操作成功", ImageDomainS);

        }

        /// <summary>
        /// 场地消费
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [OrderCheck]
        public ToResultJson VenueConsume([FromBody]string param_style)
        {
            // The context is read before the try block, so a failed cast here is not turned into
            // the CustomValidException thrown by the catch below.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // lockKey stays null until StringNX has succeeded for this request, and the catch only
            // deletes the key when it is set. A request turned away with 300409 therefore never
            // removes the key held by the request that is still running for the same MainID.
            string lockKey = null;
            try
            {
                // While DoTaskLogService reports a task, checkout is refused with 009901 and a
                // "data is being processed, consumption paused" message. The same gate guards
                // opening, changing and joining venues and saving resting goods.
                var doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                // Parsing happens inside the try, so malformed JSON reaches the catch and comes
                // back as the 009901 CustomValidException.
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();

                VenueConsumeBillDto parameter = JsonConvert.DeserializeObject<VenueConsumeBillDto>(paramSendCode);

                // MainID is checked before the cache key is built from it, so an empty MainID
                // returns 300408 and touches no cache key. If the body deserializes to null,
                // reading MainID throws and the catch rethrows with lockKey still null.
                if (string.IsNullOrEmpty(parameter.MainID))
                {
                    return new ToResultJson(0, "300408");
                }

                // Only one checkout per MainID may run at a time: StringNX succeeds only when the
                // key is not already set, so a second submit of the same bill gets 300409 while
                // the first is still in progress. The key is removed when a card not yet activated
                // is refused, further down, after the save and refund steps return, and in the
                // catch block when a step after taking it throws, so the bill can be submitted
                // again at once.
                if (!LuckCache.CacheInstance.StringNX("VenueConsume:" + parameter.MainID, parameter.MainID))
                {
                    return new ToResultJson(0, "300409");
                }
                // The key name is recorded only after StringNX returned true, which marks this
                // request as its owner.
                lockKey = "VenueConsume:" + parameter.MainID;

                //未激活的会员卡不允许扣费
                if (!string.IsNullOrWhiteSpace(parameter.Order.MemID))
                {
                    var memCardService = new MemCardService(_WorkContext);
                    var memCardModel = memCardService.GetByID(parameter.Order.MemID);
                    // A card that GetByID does not find, with a null result, does not block
                    // checkout. Only a found card whose State equals MemberState.NotActivated is
                    // refused, with 009001.
                    if (memCardModel != null && memCardModel.State == (int)MemberState.NotActivated)
                    {
                        // This early return does not pass through the catch block, so the key has
                        // to be deleted here, or the bill would stay blocked with 300409.
                        LuckCache.CacheInstance.DeleteStringNX("VenueConsume:" + parameter.MainID);
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }

                // The order is saved first and its result is passed to RefundOrder with the
                // payment list, so the refund step can only run after the save. The action returns
                // the save result, not anything produced by the refund call.
                ToResultJson toResultJson = new OrderLogService(_WorkContext).NewSaveVenueConsumeOrder(parameter);
                new BusinessService(_WorkContext).RefundOrder(toResultJson, parameter.Payments);


                // The delete only runs when the key still reads back as a non-blank value, so a
                // key that is already gone is not deleted a second time.
                if (!string.IsNullOrWhiteSpace(LuckCache.CacheInstance.GetStringNX("VenueConsume:" + parameter.MainID)))
                {
                    LuckCache.CacheInstance.DeleteStringNX("VenueConsume:" + parameter.MainID);
                }

                return toResultJson;                
            }
            catch (Exception ex)
            {
                // lockKey is null when the failure came before the key was taken: a parse error,
                // an empty MainID path that threw, or StringNX itself throwing.
                if (lockKey != null)
                {
                    LuckCache.CacheInstance.DeleteStringNX(lockKey);
                }
                // Each failure, whether from parsing, the card lookup, the save or the refund,
                // reaches the caller as the same CustomValidException with code 009901, with the
                // caught exception's InnerException attached.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 场地开台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson OpenVenue([FromBody]string param_style)
        {
            // Opening a venue follows the checkout pattern without a cache key: context check,
            // task gate, parse, then OrderLogService.OpenVenue.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The task gate is inside the try, so an exception from HasTask is also rethrown
                // as the 009901 CustomValidException.
                var doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }


                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                // A body of JSON null gives a null VenueOpenDto, which is passed on to OpenVenue
                // as it is.
                VenueOpenDto parameter = JsonConvert.DeserializeObject<VenueOpenDto>(paramSendCode);
                return new OrderLogService(_WorkContext).OpenVenue(parameter);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 场地换台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson ChangeVenue([FromBody]string param_style)
        {
            // Changing a venue uses the same context check and task gate as opening, then hands
            // the parsed VenueChangeDto to OrderLogService.ChangeVenue.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }


                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                // The service's ToResultJson is returned directly; this action builds no result of
                // its own after parsing.
                VenueChangeDto parameter = JsonConvert.DeserializeObject<VenueChangeDto>(paramSendCode);

                return new OrderLogService(_WorkContext).ChangeVenue(parameter);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 场地联台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson VenueUnionBill([FromBody]string param_style)
        {
            // Joining bills of several venues runs through the same task gate before
            // OrderLogService.VenueUnionBill receives the parsed DTO.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                VenueUnionBillDto parameter = JsonConvert.DeserializeObject<VenueUnionBillDto>(paramSendCode);

                return new OrderLogService(_WorkContext).VenueUnionBill(parameter);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 保存场地商品
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson SaveVenueRestingGoods([FromBody]string param_style)
        {
            // Saving resting goods is also refused while a data-processing task is pending, like
            // the other order-changing actions.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var doTaskLogService = new DoTaskLogService(_WorkContext);
                if (doTaskLogService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                // Any exception from parsing or from SaveVenueRestingGoods becomes the 009901
                // CustomValidException thrown by the catch.
                VenueRestingGoodsDto parameter = JsonConvert.DeserializeObject<VenueRestingGoodsDto>(paramSendCode);

                return new OrderLogService(_WorkContext).SaveVenueRestingGoods(parameter);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 计算结账优惠
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson CalculateVenueConponAmount([FromBody]string param_style)
        {
            // The discount calculation has no DoTaskLogService check, so it still answers while
            // the order-changing actions above are paused.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                CalculateVenueBillDto parameter = JsonConvert.DeserializeObject<CalculateVenueBillDto>(paramSendCode);

                // Parse errors and service errors both end in the catch, which rethrows them as
                // the 009901 CustomValidException.
                return new OrderLogService(_WorkContext).CalculateVenueConponAmount(parameter);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 获取场地区域列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueRegionList([FromBody]string param_style)
        {
            // Reads no parameters; the region list is wrapped with status 1 and code 000000.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var serivce = new VenueRegionService(_WorkContext);
            var list = serivce.GetVenueRegionList();
            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 获取场地信息列表(分页)
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueInfoPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
            // The body must be a flat JSON object of string values, since it is read as
            // Dictionary<string, string>.
            Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);

            string regionID = string.Empty;
            // TryGetValue sets regionID to null when "RegionID" is absent, replacing the
            // empty-string start value, so the filter then carries a null RegionID.
            o.TryGetValue("RegionID", out regionID);

            VenueInfoFilterDto venueInfoFilterDto = new VenueInfoFilterDto();
            venueInfoFilterDto.RegionID = regionID;

            string _page = string.Empty;
            string rows = string.Empty;
            int page = 0;
            int pageSize = 0;
            // Missing or empty "Page" becomes "1" and missing or empty "Rows" becomes "20". For
            // example {"Rows":"50"} gives page 1 and pageSize 50.
            if (!o.TryGetValue("Page", out _page) || string.IsNullOrEmpty(_page))
            {
                _page = "1";
            }
            if (!o.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }
            // A non-numeric "Page" returns 990001 and a non-numeric "Rows" returns 990002. Numbers
            // such as 0 or -5 parse and are passed on unchanged, since no range is checked here.
            if (!Int32.TryParse(_page, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!Int32.TryParse(rows, out pageSize))
            {
                return new ToResultJson(0, "990002");
            }


            var serivce = new VenueInfoService(_WorkContext);

            int total = 0;
            // The service returns one page of rows and reports the full match count through total.
            // The client gets both as {total, rows} inside the result data.
            var list = serivce.POSGetVenueInfoList(page, pageSize, venueInfoFilterDto, out total);

            var result = new
            {
                total = total,
                rows = list,
            };

            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 开启禁用场地
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson ModifyVenueState([FromBody]string param_style)
        {
            // This catch has no exception variable and returns 009901 instead of rethrowing, so
            // every failure after the context check becomes a plain error result.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                ModifyVenueStateDto o = JsonConvert.DeserializeObject<ModifyVenueStateDto>(paramSendCode);
                // A body of the JSON literal null deserializes to null and is answered with 009901
                // before the service is created.
                if (o == null)
                {
                    return new ToResultJson(0, "009901");
                }

                var serivce = new VenueInfoService(_WorkContext);
                var toResultJson = serivce.ModifyVenueState(o);

                return toResultJson;
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// Returns the venue selection list for the filter DTO. A null DTO and any exception both
        /// give status 0 with code 009901.
        /// </summary>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueInfoSelList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                VenueInfoSelFilterDto o = JsonConvert.DeserializeObject<VenueInfoSelFilterDto>(paramSendCode);
                if (o == null)
                {
                    return new ToResultJson(0, "009901");
                }

                var serivce = new VenueInfoService(_WorkContext);
                var list = serivce.GetVenueInfoSelList(o);

                return new ToResultJson(1, "000000", "操作成功", list);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// Looks up member and goods information for one venue through OrderVenueDetailService;
        /// this action has no try block.
        /// </summary>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueMemberAndGoodsInfoByVenueID([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);

            string venueID = string.Empty;
            // A missing key leaves venueID null, and IsNullOrWhiteSpace turns missing, empty and
            // blank values all into 009901.
            o.TryGetValue("VenueID", out venueID);
            if (string.IsNullOrWhiteSpace(venueID))
            {
                return new ToResultJson(0, "009901");
            }

            return new OrderVenueDetailService(_WorkContext).GetVenueMemberAndGoodsInfo(venueID);
        }

        /// <summary>
        /// The same lookup keyed by member goes to OrderLogService instead of
        /// OrderVenueDetailService, and the service result is returned unchanged.
        /// </summary>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueMemberAndGoodsInfoByMemID([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);

            string memID = string.Empty;
            o.TryGetValue("MemID", out memID);
            if (string.IsNullOrWhiteSpace(memID))
            {
                return new ToResultJson(0, "009901");
            }

            return new OrderLogService(_WorkContext).GetVenueMemberAndGoodsInfoByMemID(memID);
        }
        /// <summary>
        /// Fetches the ticket message for a venue; a missing or blank VenueID is refused with
        /// 009901.
        /// </summary>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueCreateTicketMsg([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);

            string venueID = string.Empty;
            o.TryGetValue("VenueID", out venueID);
            if (string.IsNullOrWhiteSpace(venueID))
            {
                return new ToResultJson(0, "009901");
            }

            var result = new OrderLogService(_WorkContext).GetVenueCreateTicketMsg(venueID);
            // Only status and data are set on the result, so its code and message keep whatever
            // the parameterless ToResultJson constructor gives them.
            return new ToResultJson() { status = 1, data = result };
        }
        #region 场馆服务器
        /// <summary>
        /// 获取场地设备状态列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueDeviceStateList([FromBody]string param_style)
        {
            // The context check sits inside the try here, so a failed cast or a missing
            // "ApiWorkContext" entry also ends as the 009901 result instead of an exception.
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var serivce = new VenueDeviceService(_WorkContext);
                var list = serivce.GetVenueDeviceStateList();
                return new ToResultJson(1, "000000", "操作成功", list);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }



        /// <summary>
        ///  获取系统设置列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson FindVenueSettingInfo([FromBody]string param_style)
        {
            try
            {

                // GetOne returns the single venue setting record, wrapped with status 1 and code
                // 000000; any exception gives 009901.
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var service = new VenueSettingService(_WorkContext);
                var SetEntity = service.GetOne();
                return new ToResultJson(1, "000000", "操作成功", SetEntity);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 修改系统设置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson UpdateVenueDeviceSettingInfo([FromBody]string param_style)
        {

            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                UpdateVenueDeviceSettingDto o = JsonConvert.DeserializeObject<UpdateVenueDeviceSettingDto>(paramSendCode);
                // A null DTO gets a translated "service error, please refresh and retry" message
                // through I18n.T.
                if (o == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                // 99999 is accepted and 100000 is refused, which matches the five-digit limit in
                // the message; smaller values, including negatives, are not checked here.
                if (o.CloseDelayTime >= 100000)
                {
                    return new ToResultJson(0, "009901", I18n.T("延时关灯时间过长,最多设置5位数"));
                }
                var service = new VenueSettingService(_WorkContext);
                // The settings service builds the result itself, so its status and code are
                // returned unchanged.
                return service.UpdateVenueDeviceSettingInfo(o);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取设备管理列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson GetVenueDeviceList([FromBody]string param_style)
        {
            try
            {

                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);
                string VenueID = string.Empty;
                o.TryGetValue("VenueID", out VenueID);
                // IsNullOrEmpty lets a VenueID made only of spaces reach GetVenueDeviceList,
                // unlike the whitespace checks in the lookups above.
                if (string.IsNullOrEmpty(VenueID))
                {
                    return new ToResultJson(0, "009901", "场地ID不能为空");
                }
                var service = new VenueDeviceService(_WorkContext);
                var list = service.GetVenueDeviceList(VenueID);
                return new ToResultJson(1, "0000000", "", list);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 刷新设备状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson RefreshVenueDeviceState([FromBody]string param_style)
        {
            try
            {

                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);
                string DeviceIDs = string.Empty;
                // DeviceIDs is passed to the service as one string; this action does not split or
                // validate the list.
                o.TryGetValue("DeviceIDs", out DeviceIDs);
                if (string.IsNullOrEmpty(DeviceIDs))
                {
                    return new ToResultJson(0, "009901", "设备ID不能为空");
                }
                var service = new VenueDeviceService(_WorkContext);
                return service.RefreshVenueDeviceState(DeviceIDs);

            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 新增设备
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson AddVenueDeviceInfo([FromBody]string param_style)
        {

            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                AddVenueDeviceDto o = JsonConvert.DeserializeObject<AddVenueDeviceDto>(paramSendCode);

                // The checks run in order: null body, then VenueID, then DeviceID. The first check
                // that fails decides the translated message returned with 009901.
                if (o == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                if (string.IsNullOrWhiteSpace(o.VenueID))
                {
                    return new ToResultJson(0, "009901", I18n.T("场馆ID不能为空！"));
                }
                if (string.IsNullOrWhiteSpace(o.DeviceID))
                {
                    return new ToResultJson(0, "009901", I18n.T("设备ID不能为空！"));
                }
                var service = new VenueDeviceService(_WorkContext);
                return service.AddVenueDeviceInfo(o);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 管理设备电源（运行）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson GovernVenueDevice([FromBody]string param_style)
        {

            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);
                string ID = string.Empty;
                string GovernType = string.Empty;
                // A missing "GovernType" leaves null, and Convert.ToInt32 on a null string gives
                // 0. A non-numeric value such as "on" throws FormatException, which the catch
                // turns into 009901, while "1" is passed as 1.
                o.TryGetValue("ID", out ID);
                o.TryGetValue("GovernType", out GovernType);
                if (string.IsNullOrEmpty(ID))
                {
                    return new ToResultJson(0, "009901", "记录ID不能为空");
                }
                var service = new VenueDeviceService(_WorkContext);
                // The record ID, not the device ID, selects the row to govern; an empty ID is
                // refused above before the service is built.
                return service.GovernVenueDevice(ID, Convert.ToInt32(GovernType));
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 管理设备电源（批量）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson GovernAllVenueDevice([FromBody]string param_style)
        {

            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);
                string VenueID = string.Empty;
                string GovernType = string.Empty;
                // The batch form applies GovernType to the venue's devices, with the same
                // null-to-0 and FormatException behaviour as the single-device action.
                o.TryGetValue("VenueID", out VenueID);
                o.TryGetValue("GovernType", out GovernType);
                if (string.IsNullOrEmpty(VenueID))
                {
                    return new ToResultJson(0, "009901", "场地ID不能为空");
                }
                var service = new VenueDeviceService(_WorkContext);
                return service.GovernAllVenueDevice(VenueID, Convert.ToInt32(GovernType));
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 刷新场地下所有设备状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ToResultJson RefreshAllVenueDeviceState([FromBody]string param_style)
        {
            try
            {

                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                var paramSendCode = Request.Properties["ApiActionParameters"].ToString();
                Dictionary<string, string> o = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramSendCode);
                string VenueID = string.Empty;
                // Refreshes the state of every device under one venue. An empty VenueID is
                // refused, and any exception, including one from the service, returns 009901.
                o.TryGetValue("VenueID", out VenueID);
                if (string.IsNullOrEmpty(VenueID))
                {
                    return new ToResultJson(0, "009901", "场地ID不能为空");
                }
                var service = new VenueDeviceService(_WorkContext);
                return service.RefreshAllVenueDeviceState(VenueID);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion
    }
}

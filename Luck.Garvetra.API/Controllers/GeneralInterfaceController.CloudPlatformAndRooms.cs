/*
 * Exposes HTTP POST endpoints in two groups: anonymous cloud-platform calls that identify a
 * company by code, and calls that need a work context supplied on the request. The anonymous calls
 * each read an already-built dictionary from the request properties, look up the company, and run
 * the same checks in the same order. Only then do they build the shared _WorkContext field, if it
 * is still null, and hand it to a service. The other calls take _WorkContext from the request
 * properties, parse their JSON parameters, and pass them to order, room, staff or goods-class
 * services, mostly returning that service's result unchanged.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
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
        #region 联盟和云平台

        /// <summary>
        /// 密码重置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ResetMemPwd([FromBody]string param_style)
        {
            // Anonymous endpoints cast this property directly to a dictionary, while the endpoints
            // below parse its string form as JSON, so the property must hold a
            // Dictionary<string,string> here.
            Dictionary<string, string> dic_params = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];

            // A missing key ends the request at once with code 100013, before any company lookup.
            string compCode = string.Empty; if (!dic_params.TryGetValue("compCode", out compCode)) { return new ToResultJson(0, "100013"); }

            // The code is trimmed, so surrounding whitespace in the request does not change which
            // company is found.
            CompInfo compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            #region 企业判断

            // Rejects an unknown code and any company whose SystemType is not 3 with the same code
            // 100001, so the caller cannot tell the two cases apart.
            if (null == compInfo || compInfo.SystemType != 3)
            {
                return new ToResultJson(0, "100001");
            }
            // Any non-zero DbState is rejected; only 0 passes this check.
            if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            // Both conditions must fail to reject, so a company passes if either value is 1; for
            // example, CompType 2 with CompStatus 1 passes, and CompType 2 with CompStatus 0 is
            // rejected.
            if (compInfo.CompType != 1 && compInfo.CompStatus != 1)
            {
                return new ToResultJson(0, "100002");
            }
            #endregion

            // The context is built only when the field is empty, and it must exist before any
            // service is constructed from it below.
            if (null == _WorkContext)
            {
                BuildWorkContext(compInfo);
            }

            MiniToolsService miniToolsService = new MiniToolsService(_WorkContext);

            // Only a service status of exactly 1 counts as success; any other status maps to
            // 009901.
            if (miniToolsService.ResetMemPwd(compInfo.ID).status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 总部获取子门店资料（用于同步门店）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetCompShopListForSync([FromBody]string param_style)
        {
            // Same parameter source and company checks as ResetMemPwd, written on single lines.
            Dictionary<string, string> dic_params = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];
            string compCode = string.Empty; if (!dic_params.TryGetValue("compCode", out compCode)) { return new ToResultJson(0, "100013"); }

            CompInfo compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            #region 企业判断

            if (null == compInfo || compInfo.SystemType != 3) { return new ToResultJson(0, "100001"); }
            if (compInfo.DbState != 0) { return new ToResultJson(0, "000004"); }
            if (compInfo.CompType != 1 && compInfo.CompStatus != 1) { return new ToResultJson(0, "100002"); }

            #endregion

            // Beyond the shared checks, this endpoint accepts only companies whose IsWelrelixOil
            // is 0.
            if (compInfo.IsWelrelixOil != 0) { return new ToResultJson(0, "100002", "企业不属于V8系统！"); }

            if (null == _WorkContext)
            {
                BuildWorkContext(compInfo);
            }

            ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);

            // The shop list from the service is returned as the data payload unchanged, with no
            // filtering here.
            List<ShopBaseDto> list = shopInfoService.BaseList();

            return new ToResultJson(1, "000000", "成功", list);
        }

        /// <summary>
        /// 总部增加门店任务
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson AddTaskInfoForSync([FromBody]string param_style)
        {
            // Every required parameter is checked before the company lookup, and each missing one
            // returns 100013 with its own message.
            Dictionary<string, string> dic_params = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];

            string compCode = string.Empty; if (!dic_params.TryGetValue("compCode", out compCode)) { return new ToResultJson(0, "100013", "缺少参数：企业号"); }
            string shopIds = string.Empty; if (!dic_params.TryGetValue("shopIds", out shopIds)) { return new ToResultJson(0, "100013", "缺少参数：目标门店"); }
            string syncType = string.Empty; if (!dic_params.TryGetValue("syncType", out syncType)) { return new ToResultJson(0, "100013", "缺少参数：发布规则"); }
            string priority = string.Empty; if (!dic_params.TryGetValue("priority", out priority)) { return new ToResultJson(0, "100013", "缺少参数：套餐重复规则"); }

            // syncType and priority accept only the exact strings "0" and "1"; values such as " 1"
            // or "2" are rejected here without touching the company record.
            if (syncType != "0" && syncType != "1") { return new ToResultJson(0, "100013", "发布规则的参数错误"); }
            if (priority != "0" && priority != "1") { return new ToResultJson(0, "100013", "套餐重复规则的参数错误"); }

            // The company lookup runs only after all parameters have passed the checks above.
            CompInfo compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            #region 企业判断

            if (null == compInfo || compInfo.SystemType != 3) { return new ToResultJson(0, "100001"); }
            if (compInfo.DbState != 0) { return new ToResultJson(0, "000004"); }
            if (compInfo.CompType != 1 && compInfo.CompStatus != 1) { return new ToResultJson(0, "100002"); }

            #endregion

            if (null == _WorkContext)
            {
                BuildWorkContext(compInfo);
            }

            ComboGoodsService comboGoodsService = new ComboGoodsService(_WorkContext);
            // The service's ToResultJson is returned as is, so its status and code decide what the
            // caller sees.
            return comboGoodsService.BatchSyncGoodsCombo("0", shopIds, syncType, priority);
        }

        /// <summary>
        /// 总部获取门店任务
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetTaskInfoForSync([FromBody]string param_style)
        {
            Dictionary<string, string> dic_params = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];

            string compCode = string.Empty; if (!dic_params.TryGetValue("compCode", out compCode)) { return new ToResultJson(0, "100013", "缺少参数：企业号"); }
            // taskId is required but not checked for emptiness, so an empty string is passed
            // through to the lookup.
            string taskId = string.Empty; if (!dic_params.TryGetValue("taskId", out taskId)) { return new ToResultJson(0, "100013", "缺少参数：任务ID"); }

            CompInfo compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            #region 企业判断

            if (null == compInfo || compInfo.SystemType != 3) { return new ToResultJson(0, "100001"); }
            if (compInfo.DbState != 0) { return new ToResultJson(0, "000004"); }
            if (compInfo.CompType != 1 && compInfo.CompStatus != 1) { return new ToResultJson(0, "100002"); }

            #endregion

            if (null == _WorkContext)
            {
                BuildWorkContext(compInfo);
            }

            DoTaskLogService doTaskLogService = new DoTaskLogService(_WorkContext);
            // The task record is returned as data with status 1 whatever the lookup yields,
            // including a null result.
            var data = doTaskLogService.GetSingle(taskId);

            return new ToResultJson(1, "000000", "操作成功", data);
        }


         /// <summary>
        /// 获取总部AccessToken或CompToken
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetCompTokenOrAccessToken([FromBody] string param_style)
        {
            Dictionary<string, string> dic_params = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];

            // tokenType is read before compCode, so a request missing both reports the token type
            // first.
            string tokenType = string.Empty; if (!dic_params.TryGetValue("tokenType", out tokenType)) { return new ToResultJson(0, "100013", "缺少参数：Token类型"); }

            string compCode = string.Empty; if (!dic_params.TryGetValue("compCode", out compCode)) { return new ToResultJson(0, "100013"); }
            CompInfo compInfo = new CompService().RefreshCompInfoByCode(compCode.Trim());
            #region 企业判断

            if (null == compInfo || compInfo.SystemType != 3)
            {
                return new ToResultJson(0, "100001");
            }
            if (compInfo.DbState != 0)
            {
                return new ToResultJson(0, "000004");
            }
            if (compInfo.CompType != 1 && compInfo.CompStatus != 1)
            {
                return new ToResultJson(0, "100002");
            }

            // Same restriction as GetCompShopListForSync: only IsWelrelixOil 0 is accepted.
            if (compInfo.IsWelrelixOil != 0)
            {
                return new ToResultJson(0, "100002", "企业不属于V8系统！");
            }

            #endregion

            if (null == _WorkContext)
            {
                BuildWorkContext(compInfo);
            }

            // Stays empty only if the chosen service call returns an empty value; it is sent back
            // as the data payload either way.
            string token = string.Empty;

            //微信公众号AccessToken
            if (tokenType == "0")
            {
                // Only the exact string "0" selects the authorizer access token for this company;
                // every other value, including unknown ones, takes the component-token branch.
                token = WxCommService.GetAuthorizerAccessToken(compInfo);
            }
            //第三方平台ComponentAccessToken
            else {
             
                string component_verify_ticket = string.Empty;
                // The stored ticket is read by a fixed key; if no record exists, an empty ticket
                // is passed on to the token request.
                var ticketInfo = WxCommService.GetInfo("component_verify_ticket");
                if (null != ticketInfo)
                {
                    component_verify_ticket = ticketInfo.AuthorizeInfo;
                }
                // The open-platform AppID and AppSecret are chosen by the host and port of the
                // current request, so the same call made through a different host can use
                // different credentials.
                WxOpenConfig openConfig = WxCommService.GetWxOpenConfigByUrl(WebHelper.GetHostPort());

                token = WxCommService.GetComponentAccessToken(openConfig.AppID, openConfig.AppSecret, component_verify_ticket);

            }

            // Success is reported whenever no exception occurs; the token value itself is not
            // checked.
            return new ToResultJson(1, "000000", "成功", token);
        }

         #endregion


        #region  在线用户
        /// <summary>
        /// 遍历在线用户缓存，检查7天以前登入的用户
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearOnlineUsers([FromBody]string param_style)
        {

            // Reads every cached entry under the online-users key; a null or empty result skips
            // the loop, and the method reports success in every case.
            var all = LuckCache.CacheInstance.GetAllWithKey<OnlineUser>("onlineusers");
            if (all != null && all.Count > 0)
                foreach (var one in all)
                {
                    if (one.Value != null)
                    {
                        if (one.Value.CreateTime <= DateTime.Now.AddDays(-7))
                        {
                        }
                    }
                }

            return new ToResultJson(1, "000000", "成功");
        }

        #endregion



        #region 商品分类下拉框


        /// <summary>
        /// 获取商品分类列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsClass([FromBody]string param_style)
        {
            // From here on the context comes from the request properties and overwrites the shared
            // field; a null context returns 009901 before any parameter is read.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The parameters are parsed from the property's string form as a JSON object of
                // string values.
                Dictionary<string, string> dic_params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                // ParentID is read but not used in the filtering below.
                string ParentID = string.Empty; dic_params.TryGetValue("ParentID", out ParentID);

                // Keeps only classes with IsShelf 1 and IsDelete 0, sorted by Sort descending and
                // then by newest CreateTime; later Where calls keep this order for both parents
                // and children.
                List<Domain.Entities.GoodsClass> goodsClassInfo = new Application.GoodsClassService(_WorkContext).GetAll(false)
                      .Where(x => x.IsShelf == 1 && x.IsDelete == 0)
                      .OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime)
                      .ToList();

                List<GoodsClsDto> lstGoodsClass = new List<GoodsClsDto>();

                if (goodsClassInfo != null && goodsClassInfo.Count > 0)
                {
                    // Top-level classes are those with ParentID "0". Only direct children are
                    // attached, so the result has at most two levels.
                    foreach (var item in goodsClassInfo.Where(x => x.ParentID == "0").ToList())
                    {
                        GoodsClsDto item1 = new GoodsClsDto();
                        item1.Id = item.Id;
                        item1.ClassName = item.ClassName;
                        // Example: A (ParentID "0"), B (ParentID A.Id) and C (ParentID B.Id)
                        // produce A with child B; C is left out because B is not top-level.
                        item1.ChildItem = goodsClassInfo.Where(x => x.ParentID == item.Id).Select(x => new ChildClsDto { Id = x.Id, ClassName = x.ClassName }).ToList();
                        lstGoodsClass.Add(item1);
                    }

                }

                // Checks whether combos exist and returns the answer in extend as 1 or 0, next to
                // the class tree.
                bool isCombo = new ComboGoodsService(_WorkContext).isExist();

                return new ToResultJson(1, "000000", "操作成功", lstGoodsClass) { extend = new { isCombo = isCombo ? 1 : 0 } };

            }
            catch
            {
                // Any exception during parsing, querying or tree building is turned into a plain
                // 009901 failure without logging.
                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        #region 员工下拉框

        /// <summary>
        /// 获取员工信息列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetBaseStaffList([FromBody]string param_style)
        {
            // Same context rule as GetGoodsClass; this endpoint reads no request parameters.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            //赋值实体
            List<StaffInfoBaseDto> listInfo = new Application.StaffInfoService(_WorkContext).GetBaseList();

            // Staff and staff classes come from two separate service calls, and both lists are
            // returned together in one anonymous object.
            List<StaffClassAPIDto> listClass = new Application.StaffClassService(_WorkContext).BaseApiList();

            // The payload properties are named Staff and StaffClass, so callers read the two lists
            // by those names.
            return new ToResultJson(1, "000000", "操作成功", new { Staff = listInfo, StaffClass = listClass });

        }

        #endregion


        #region 开台

        /// <summary>
        /// 获取所有的挂起订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAllResting([FromBody]string param_style)
        {
            // A null context returns 009901 before the parameters are parsed.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The whole parameter string is parsed into the search DTO, and the order service's
            // result is returned unchanged.
            SearchRestingDto searchRestingDto = JsonConvert.DeserializeObject<SearchRestingDto>(base.Request.Properties["ApiActionParameters"].ToString());

            return new OpenOrderService(_WorkContext).GetAllRestingOrder(searchRestingDto);
        }

        /// <summary>
        /// 获取挂单的开台订单数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestingOpenOrderData([FromBody]string param_style)
        {
            // The context is assigned outside the try, but its null check is inside it.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];

            try
            {
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                Dictionary<string, string> dic_params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

                string OrderID = string.Empty;
                string Resting = string.Empty;
                string TakeOrderTime = string.Empty;
                // OrderID and Resting must both be present and non-empty; either failure returns
                // 900102.
                if (!dic_params.TryGetValue("OrderID", out OrderID) || string.IsNullOrEmpty(OrderID)) { return new ToResultJson(0, "900102"); }
                if (!dic_params.TryGetValue("Resting", out Resting) || string.IsNullOrEmpty(Resting)) { return new ToResultJson(0, "900102"); }
                // A missing or empty TakeOrderTime falls back to the current local time, formatted
                // to the minute with the seconds written as a literal "00".
                if (!dic_params.TryGetValue("TakeOrderTime", out TakeOrderTime) || string.IsNullOrEmpty(TakeOrderTime))
                {
                    TakeOrderTime = DateTime.Now.ToString("yyyMMddHHmm00");
                }

                // A non-numeric Resting value throws here and is handled by the catch below.
                var resting = Convert.ToInt32(Resting);

                return new OrderLogService(_WorkContext).GetRestingOpenOrder(OrderID, resting, TakeOrderTime);
            }
            catch (Exception ex)
            {
                // The full exception text is logged before it is wrapped for the caller.
                LoggerHelper.Error("GetRestingOpenOrderData 异常：" + ex.ToString(), ex);
                // The rethrown exception carries the caught exception's InnerException, not the
                // caught exception itself, together with code 009901.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 保存开台方案
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveRestingOrder([FromBody]string param_style)
        {
            // A null context returns 009901 before any parsing is attempted.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The whole parameter string is parsed into the DTO; a JSON error falls to the
                // catch, which logs it and rethrows it with code 009901.
                OpenRestingDto openRestingDto = JsonConvert.DeserializeObject<OpenRestingDto>(base.Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).SaveOpenRestingOrder(openRestingDto);
            }
            catch (Exception ex)
            {
                // Logged under this method's name so that failures can be told apart from those of
                // GetRestingOpenOrderData.
                LoggerHelper.Error("SaveRestingOrder 异常：" + ex.ToString(), ex);
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion


        #region 房台接口

        /// <summary>
        /// 获取区间列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [LimitCheck]
        public ToResultJson GetRoomRegionList([FromBody]string param_style)
        {
            // The context check runs before the try, so only the service call below is covered by
            // the catch.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {

                // Region list is returned as the data payload as is, with no filtering or sorting
                // here.
                List<RoomRegionDto> roomRegionList = new RoomRegionService(_WorkContext).GetRoomRegionList();

                return new ToResultJson(1, "000000", "操作成功", roomRegionList);

            }
            catch
            {
                // Any service exception becomes a plain 009901 failure without logging.
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取所有的挂单订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAllRoomRestingOrderList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The parameters are parsed straight into the search DTO; a JSON body of null produces
            // a null object.
            SearchRoomRestingDto searchRestingDto = JsonConvert.DeserializeObject<SearchRoomRestingDto>(base.Request.Properties["ApiActionParameters"].ToString());

            // A null DTO returns 009901 with a message run through I18n.T rather than a fixed
            // string.
            if (null == searchRestingDto)
            {
                return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
            }

            return new OpenOrderService(_WorkContext).GetAllRoomRestingOrderList(searchRestingDto);
        }

        /// <summary>
        /// 变更房台状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ModifyRoomState([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Same JSON dictionary parsing as the other room endpoints, and both keys checked
            // below are required.
            Dictionary<string, string> dic_params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string RoomID = string.Empty;
            string State = string.Empty;
            // A missing or empty RoomID or State returns 009901, each with its own message.
            if (!dic_params.TryGetValue("RoomID", out RoomID) || string.IsNullOrEmpty(RoomID)) { return new ToResultJson(0, "009901", "房台ID不能为空"); }
            if (!dic_params.TryGetValue("State", out State) || string.IsNullOrEmpty(State)) { return new ToResultJson(0, "009901", "变更状态不能为空"); }


            // State must be an integer string; anything else makes Convert.ToInt32 throw, and this
            // method has no catch.
            return new RoomInfoService(_WorkContext).ModifyRoomState(RoomID, Convert.ToInt32(State));
        }

        /// <summary>
        /// 获取挂单订单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRoomRestingOrderList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Only RoomID is required; an empty or missing RoomID returns 009901.
            Dictionary<string, string> dic_params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string RoomID = string.Empty;
            if (!dic_params.TryGetValue("RoomID", out RoomID) || string.IsNullOrEmpty(RoomID)) { return new ToResultJson(0, "009901", "房台ID不能为空"); }
            string SearchStr = string.Empty;
            // SearchStr is optional; when the key is absent, TryGetValue sets it to null and that
            // null is passed to the service.
            dic_params.TryGetValue("SearchStr", out SearchStr);

            // The order service builds the whole response, including its status and code.
            return new OrderLogService(_WorkContext).GetRoomRestingOrderList(RoomID, SearchStr);
        }

        /// <summary>
        /// 获取房台订单的点单记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRoomRestingOrderDetailList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Only OrderID is read from the parsed parameters.
            Dictionary<string, string> dic_params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string OrderID = string.Empty;

            // A missing or empty OrderID returns 009901; otherwise the detail list comes back as
            // the service's result.
            if (!dic_params.TryGetValue("OrderID", out OrderID) || string.IsNullOrEmpty(OrderID)) { return new ToResultJson(0, "009901", "订单ID不能为空"); }

            return new OrderLogService(_WorkContext).GetRoomRestingOrderDetailList(OrderID);
        }

        /// <summary>
        /// 转房台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SwitchRoom([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Both RoomID and OrderID are required; RoomID is checked first, so a request missing
            // both reports the room.
            Dictionary<string, string> dic_params = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string OrderID = string.Empty;
            string RoomID = string.Empty;
            // Each missing or empty value returns 009901 with its own message.
            if (!dic_params.TryGetValue("RoomID", out RoomID) || string.IsNullOrEmpty(RoomID)) { return new ToResultJson(0, "009901", "房台ID不能为空"); }
            if (!dic_params.TryGetValue("OrderID", out OrderID) || string.IsNullOrEmpty(OrderID)) { return new ToResultJson(0, "009901", "订单ID不能为空"); }

            // Room is passed first and the order second, matching the parameter order of
            // SwitchRoom.
            return new RoomInfoService(_WorkContext).SwitchRoom(RoomID, OrderID);
        }
        #endregion

        #region 餐厅接口

        /// <summary>
        /// 保存餐厅点单方案
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveRestaurantRestingOrder([FromBody]string param_style)
        {
            // A null context returns 009901 before the parameters are parsed.
            _WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The whole parameter string is parsed into the restaurant DTO and passed on to
                // the order service.
                RestaurantRestingOrderDto restaurantRestingOrderDto = JsonConvert.DeserializeObject<RestaurantRestingOrderDto>(base.Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).SaveRestaurantRestingOrder(restaurantRestingOrderDto);
            }
            catch (Exception ex)
            {
                // Unlike SaveRestingOrder, nothing is logged here; the caught exception's
                // InnerException is wrapped and rethrown with code 009901.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion
    }
}

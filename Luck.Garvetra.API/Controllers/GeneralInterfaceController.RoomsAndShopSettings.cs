/*
 * Handles POST actions for restaurant orders, room regions and rooms, staff accounts, receipt
 * print templates, gift account settings, the cashier menu, SMS send logs and the SMS library.
 * Each action first loads a ChainWorkContext from Request.Properties["ApiWorkContext"] into the
 * shared _WorkContext field, and most stop with code 009901 when it is null. The request data is
 * not taken from the body argument but from the JSON string stored under
 * Request.Properties["ApiActionParameters"]. That string is deserialized into a string dictionary
 * or a DTO, and required fields are checked. The work then goes to a service built with the same
 * context, and its ToResultJson is returned as is, or the action wraps the service's data in a
 * success result. Many actions wrap all of this in try/catch, which turns any exception into the
 * generic code 009901.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Linq;
using Newtonsoft.Json;
using Luck.Garvetra.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Luck.Common.Extensions;
using System.Web.Http;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Log4Net;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO.Sys;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// 实现具体的业务逻辑，根据ActionName路由到具体的方法,方法都是Http POST请求
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 餐厅订单相关

        /// <summary>
        /// 订单状态咋修改（催菜、出餐、上菜、退单）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OperateRestaurantOrderStatus([FromBody]string param_style)
        {
            // The context is set up before this action runs and read from the request's property
            // bag; every later service call in this action is built with it, so a null context
            // must end the call here.
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Parameters arrive as one JSON object string and are read into a flat string
            // dictionary, so each field is looked up by its exact, case-sensitive key.
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderID = string.Empty;
            string OperateType = string.Empty;
            // TryGetValue leaves OrderID null when the key is absent, so a missing key and an
            // empty value both take this branch and return 990003.
            if (!param.TryGetValue("OrderID", out OrderID) || string.IsNullOrEmpty(OrderID))
            {
                return new ToResultJson(0, "990003","订单ID不能为空");
            }
            if (!param.TryGetValue("OperateType", out OperateType) || string.IsNullOrEmpty(OperateType))
            {
                return new ToResultJson(0, "990003","操作类型不能为空");
            }
            // OperateType must equal one of the exact strings "1" to "4"; the comparison is on
            // strings, so values like "01" or " 2" are rejected with 009904 even though they look
            // numeric.
            if (!"1,2,3,4".Split(',').Contains(OperateType))
            {
                return new ToResultJson(0, "009904","操作类型错误");
            }
            // All input checks are done at this point; the service carries out the status change
            // and builds the whole response itself.
            return new RestaurantService(_WorkContext).OperateRestaurantOrderStatus(OrderID, OperateType);

        }

        /// <summary>
        /// 订单退菜
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OperateRestaurantOrderRefundGoods([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The same context and parameter pattern as the status action, but here the keys are
            // OrderDetailID and RefundQty.
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderDetailID = string.Empty;
            string RefundQtyStr = string.Empty;
            if (!param.TryGetValue("OrderDetailID", out OrderDetailID) || string.IsNullOrEmpty(OrderDetailID))
            {
                return new ToResultJson(0, "990003", "订单详情ID不能为空");
            }
            if (!param.TryGetValue("RefundQty", out RefundQtyStr) || string.IsNullOrEmpty(RefundQtyStr))
            {
                return new ToResultJson(0, "990003", "退菜数量不能为空");
            }
            int RefundQty = 0;
            // TryParse leaves RefundQty at 0 when the text is not a whole number, so "abc" or
            // "2.5" reach the check below as 0. For example, "3" gives 3 and passes, while "-1",
            // "0" and "abc" are all rejected with 009904.
            int.TryParse(RefundQtyStr, out RefundQty);
            if (RefundQty <= 0)
            {
                return new ToResultJson(0, "009904", "退菜数量需大于0");
            }
            // Only the detail line ID and a positive quantity are passed on; the refund is carried
            // out in RestaurantService.
            return new RestaurantService(_WorkContext).OperateRestaurantOrderRefundGoods(OrderDetailID, RefundQty);

        }

        /// <summary>
        /// 餐厅订单-后厨打印
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OperateRestaurantOrderPrint([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderId = string.Empty;
            string PrintType = string.Empty;
            // The key read is "OrderID" (upper case), even though the local variable is OrderId; a
            // missing or empty value returns 990003 with no message text.
            if (!param.TryGetValue("OrderID", out OrderId) || string.IsNullOrEmpty(OrderId))
            {
                return new ToResultJson(0, "990003");
            }
            // PrintType is optional; a missing, empty or whitespace-only value becomes "0" before
            // the back-kitchen print service is called, so that service always gets a non-empty
            // type.
            param.TryGetValue("PrintType", out PrintType);
            if (string.IsNullOrWhiteSpace(PrintType))
                PrintType = "0";
            return new RestaurantBackKitchenPrintService(_WorkContext).RestaurantBackKitchenPrint(OrderId, PrintType);

        }

        /// <summary>
        /// 立即叫号-订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OperateRestaurantOrderCallNo([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderId = string.Empty;
            if (!param.TryGetValue("OrderID", out OrderId) || string.IsNullOrEmpty(OrderId))
            {
                return new ToResultJson(0, "990003","OrderId不能为空");
            }
            // The call-number step uses MPRestaurantService rather than the RestaurantService used
            // by the other order actions.
            return new MPRestaurantService(_WorkContext).OperateRestaurantOrderCallNo(OrderId);
        }

        #endregion

        #region 房台区域设置
        /// <summary>
        /// 获取房台区域列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCGetRoomRegionList([FromBody]string param_style)
        {
            // The try block covers the context load as well as the service call, so any exception
            // and a null context both return the same code 009901.
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // No request parameters are read; the list comes back scoped by whatever the work
                // context carries into the service.
                List<RoomRegionDto> roomRegionDtos = new RoomRegionService(_WorkContext).GetRoomRegionList();
                // A success result uses status 1 with code "000000", and the region list is sent
                // as the data payload.
                return new ToResultJson(1, "000000", "操作成功", roomRegionDtos);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 保存房台区域
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCSaveRoomRegionInfo([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // The whole parameter string is read as a RoomRegionDto; a JSON literal null gives
                // a null object, which is answered with a localized message from I18n.T for
                // "zh_CN".
                var roomRegion = JsonConvert.DeserializeObject<RoomRegionDto>(Request.Properties["ApiActionParameters"].ToString());
                if (roomRegion == null)
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！", "zh_CN"));
                // The service's ToResultJson is returned unchanged, so its own success or failure
                // codes reach the client directly.
                return new RoomRegionService(_WorkContext).SaveRoomRegionInfo(roomRegion);
            }
            catch(Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 删除房台区域
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCDelRoomRegionInfo([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string ID = string.Empty;
                // The ID key is optional at lookup time; an absent key leaves ID null, and the
                // empty check below then rejects it with 009901 and a message.
                param.TryGetValue("ID", out ID);
                if (string.IsNullOrEmpty(ID))
                {
                    return new ToResultJson(0, "009901", "房台区域ID不能为空");
                }
                return new RoomRegionService(_WorkContext).DelRoomRegionInfo(ID);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        #region 房台设置

        /// <summary>
        /// 房台查询
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCGetRoomInfoList([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string RegionID = string.Empty;
                string RoomName = string.Empty;
                // RegionID and RoomName are both optional; when a key is absent, the variable is
                // null when passed to the service, which applies any filtering.
                param.TryGetValue("RegionID", out RegionID);
                param.TryGetValue("RoomName", out RoomName);
                List<RoomInfoDto> api = new RoomInfoService(_WorkContext).GetRoomInfoList(RegionID, RoomName);
                // Success here carries an empty message string, unlike the region list, which
                // sends a text message.
                return new ToResultJson(1,  "000000","",api);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 保存房台信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCSaveRoomInfo([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // The parameter string is read as a RoomInfoInputDto for a single room; a null
                // result is rejected before the service is called.
                var RoomInfo = JsonConvert.DeserializeObject<RoomInfoInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (RoomInfo == null)
                    return new ToResultJson(0,"009901", I18n.T("服务异常，请刷新后重试！", "zh_CN"));
                return new RoomInfoService(_WorkContext).SaveRoomInfo(RoomInfo);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 保存房台信息-多个
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCSaveRoomInfos([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // The batch form uses RoomInfoInputsDto, which carries a StartNo and EndNo range
                // instead of a single room.
                var RoomInfo = JsonConvert.DeserializeObject<RoomInfoInputsDto>(Request.Properties["ApiActionParameters"].ToString());
                if (RoomInfo == null)
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！", "zh_CN"));

                // The range must not run backwards; StartNo equal to EndNo is allowed.
                if (RoomInfo.StartNo > RoomInfo.EndNo)
                    return new ToResultJson(0, "009901", I18n.T("开始序号不能比结束序号大", "zh_CN"));
                // Only the difference is checked: StartNo 1 with EndNo 1001 gives 1000 and passes,
                // while EndNo 1002 gives 1001 and is rejected.
                if (RoomInfo.EndNo - RoomInfo.StartNo > 1000)
                    return new ToResultJson(0, "009901", I18n.T("单次最大只能添加1000个", "zh_CN"));
                // The range checks guard the service call; building the rooms in the range is left
                // to SaveRoomInfos.
                return new RoomInfoService(_WorkContext).SaveRoomInfos(RoomInfo);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 查询单个房台信息（房台设置页面查看修改时）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCFindRoomInfo([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string ID = string.Empty;
                param.TryGetValue("ID", out ID);
                if (string.IsNullOrEmpty(ID))
                {
                    return new ToResultJson(0, "009901", "房台ID不能为空");
                }
                // The lookup by ID returns the service's result directly, so a room that is not
                // found is reported in whatever form FindRoomInfo chooses.
                return new RoomInfoService(_WorkContext).FindRoomInfo(ID);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 删除房台信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PCDelRoomInfo([FromBody]string param_style)
        {
            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string ID = string.Empty;
                param.TryGetValue("ID", out ID);
                if (string.IsNullOrEmpty(ID))
                {
                    return new ToResultJson(0, "009901", "房台ID不能为空");
                }
                // Deletion follows the same ID check as the lookup above; any failure inside the
                // service is caught and turned into 009901.
                return new RoomInfoService(_WorkContext).DelRoomInfo(ID);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region 员工管理


        /// <summary>
        /// 增加|保存 员工
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [OrderCheck]
        [HttpPost]
        public ToResultJson MasterManagement([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The service is created before the input checks; it is only used at the end, by
            // Create or Update.
            MasterService service = new MasterService(_WorkContext);
            // This placeholder is always replaced by the result of either Create or Update.
            ToResultJson result = new ToResultJson(0, "");
            // The parameter string is read as a MasterInputDto; this action has no try block, so a
            // deserialization exception is not turned into a result code.
            var parameter = JsonConvert.DeserializeObject<MasterInputDto>(Request.Properties["ApiActionParameters"].ToString());
            if (parameter == null)
            {
                return new ToResultJson(0,"009901", I18n.T("服务异常，请刷新后重试！", "zh_CN"));
            }
            // ShopID is filled in only when the request leaves it empty and the context's MShopID
            // differs from its ShopID; when the two IDs are equal, an empty ShopID is passed on as
            // is.
            if ((string.IsNullOrEmpty(parameter.ShopID)) && _WorkContext.MShopID != _WorkContext.ShopID)
            {
                parameter.ShopID = _WorkContext.ShopID;//默认当前门店为所属门店
            }
            #region 基础参数校验
            //账号检验
            if (string.IsNullOrEmpty(parameter.UserAccount))
            {
                // An account is required for both adding and editing, and its absence returns
                // 120103.
                return new ToResultJson(0, "120103");
            }
            //增加员工时：账号只能为数字
            if (string.IsNullOrEmpty(parameter.Id))
            {
                // An empty Id means a new staff member; only then must the account pass the
                // IsAccount extension check, so on an edit the account string is not checked for
                // format.
                if (!parameter.UserAccount.IsAccount())
                {
                    return new ToResultJson(0, "120105");
                }
            }
            //密码检验
            if (string.IsNullOrEmpty(parameter.Id))
            {
                // For a new staff member the password is required (120104) and must pass
                // IsPassword (120106).
                if (string.IsNullOrEmpty(parameter.Password))
                {
                    return new ToResultJson(0, "120104");
                }
                if (!parameter.Password.IsPassword())
                {
                    return new ToResultJson(0, "120106");
                }
            }
            else {
                //编辑时，若密码不为空，则判断其有效性
                if (!string.IsNullOrEmpty(parameter.Password) && !parameter.Password.IsPassword())
                {
                    // When editing, an empty password passes this check, and a non-empty one must
                    // still pass IsPassword.
                    return new ToResultJson(0, "120106");
                }
            }
            #endregion
            // Id decides the path: empty goes to Create, anything else to Update with the same
            // DTO.
            if (string.IsNullOrEmpty(parameter.Id))
            {
                result = service.Create(parameter);
            }
            else
            {
                result = service.Update(parameter);
            }
            return result;
        }

        #endregion

        #region 短信小票模板设置


        /// <summary>
        /// 添加或修改
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [CustomUploadAttribute]          
        [HttpPost]
        public ToResultJson SaveShopPrintTemplate([FromBody]string param_style)
        {

            try
            {
                this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // The parameter string is read as APIShopPrintTemplateInputDto; saving, whether it
                // adds or changes a template, is handled by the service.
                var parameter = JsonConvert.DeserializeObject<APIShopPrintTemplateInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (parameter == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！", "zh_CN"));
                }

                return new ShopPrintTemplateService(_WorkContext).APISaveShopPrintTemplate(parameter);


            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 门店小票自动打印详情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShopPrintTemplateInfo([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
          
            // The shop is taken from the work context, not from the request, so a caller can only
            // read its own shop's template settings; this call is not inside a try block.
            var result = new ShopPrintTemplateService(_WorkContext).APIGetByShopID(_WorkContext.ShopID);


            return new ToResultJson(1, "000000", "操作成功", result);
        }

        #endregion

        #region 会员赠送账户
        /// <summary>
        /// 获取赠送账户集合
        /// </summary> 
        [HttpPost]
        public ToResultJson GetGiveAccountShopSetting([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // No parameters are needed; the service reads the gift account settings for the
                // context's scope.
                var result = new SysArgumentService(_WorkContext).GetGiveAccountShopSetting();
                return new ToResultJson(1, "000000", "操作成功", result);
            }
            catch{
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 添加或修改
        /// </summary> 
        [HttpPost]
        public ToResultJson SaveGiveAccountShopSetting([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
             
            // The parameter string is read before the try block; only the deserialization and the
            // save are covered by the catch.
            var actionParam = Request.Properties["ApiActionParameters"].ToString();
            try
            {
                var parameter = JsonConvert.DeserializeObject<GiveAccountShopSettingDto>(actionParam);
                if (parameter == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // ShopID must have a non-whitespace value; a blank or whitespace-only ID returns
                // 009904 with a message.
                if (string.IsNullOrWhiteSpace(parameter.ShopID))
                {
                    return new ToResultJson(0, "009904", "门店ID不能为空");
                }
                return new SysArgumentService(_WorkContext).SaveGiveAccountShopSetting(parameter);
            }
            catch(Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 删除赠送账户
        /// </summary> 
        [HttpPost]
        public ToResultJson DeleteGiveAccountShopSetting([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // This deserialization sits outside the try block, and the key is "Id" with that exact
            // casing, since the dictionary lookup is case-sensitive.
            Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            param.TryGetValue("Id", out Id);
            // Whitespace-only keys are rejected here, so only a non-blank Id reaches the delete
            // call inside the try block.
            if (string.IsNullOrWhiteSpace(Id))
                return new ToResultJson(0, "009904", "主键不能为空");
            try
            {
                return new SysArgumentService(_WorkContext).DeleteGiveAccountShopSetting(Id);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        #region 收银菜单设置

        /// <summary>
        /// 获取收银菜单
        /// </summary>
        [HttpPost]
        public ToResultJson GetCashierMenuSetting([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                List<VersionMenu> result = new CashierSettingService(_WorkContext).GetCashierMenuSetting();
                // When nothing has been saved for this context (null or an empty list), the
                // default left menu for the context's VersionType is returned, so the client
                // always receives a menu.
                if (result == null || !result.Any())
                {
                    // SoftVersionService is built without the work context; the default menu
                    // depends only on VersionType.
                    var result2 = new SoftVersionService().GetLeftMenu(_WorkContext.VersionType);
                    return new ToResultJson(1, "000000") { data = result2 };
                }
                else
                {
                    // Saved settings take priority over the version default, and both paths use
                    // status 1 with code "000000".
                    return new ToResultJson(1, "000000") { data = result };
                }
            }
            catch{
                return new ToResultJson(0, "009901"); 
            }
            
        }

        /// <summary>
        /// 添加或修改
        /// </summary>
        [HttpPost]
        public ToResultJson SaveCashierMenu([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var actionParam = Request.Properties["ApiActionParameters"].ToString();
            try
            {
                // The body is a JSON array of CashierMenu entries; each entry's MenuName is the
                // key used to match it with a version menu below.
                var parameter = JsonConvert.DeserializeObject<List<CashierMenu>>(actionParam);
                if (parameter == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // This is the full menu catalogue for the context's version, which supplies icons,
                // permissions and URLs for the posted entries.
                List <VersionMenu>  versionmenu =new SoftVersionService().GetLeftMenuListAll(_WorkContext.VersionType);
                // If the catalogue has no "刷卡积分" entry, one is added here with its icons and
                // permission, so a posted entry with that name still finds a match.
                if (versionmenu.Find(p => { return p.MenuName == "刷卡积分"; }) == null)
                {
                    VersionMenu vm = new VersionMenu();
                    vm.MenuName = "刷卡积分";
                    vm.DefaultIcon = "shuakajifen.png";
                    vm.LightIcon = "left-active-24.png";
                    vm.Permissions = "h5.cashier.memswingcard";
                    versionmenu.Add(vm);
                }

                foreach (var menu in parameter)
                {
                    // Matching is by exact MenuName; an entry with no match keeps the values the
                    // client sent for Id, icons, permissions and CompID.
                    var cashm = versionmenu.Find(p => { return p.MenuName == menu.MenuName; });
                    if (cashm != null)
                    {
                        // Every matched entry gets a new Id from IdWorker on each save; the string
                        // ID is parsed to long, so the generator must return digits only.
                        menu.Id = long.Parse(IdWorker.Current.nextId(false,0));
                        menu.DefaultIcon = cashm.DefaultIcon;
                        menu.LightIcon = cashm.LightIcon;
                        menu.IsEnable = 1;
                        menu.Permissions = cashm.Permissions;
                        menu.ActionUrl = cashm.ActionUrl;
                        // CompID comes from the work context, not from the client, for every
                        // matched entry.
                        menu.CompID = _WorkContext.CompID;
                    }
                    // These three fixed URLs are applied after the catalogue copy, so they
                    // override any ActionUrl from the catalogue and also apply to unmatched
                    // entries with these names.
                    if (menu.MenuName == "开卡")
                    {
                        menu.ActionUrl = "/app/other/opencard.html";
                    }
                    if (menu.MenuName == "充值")
                    {
                        menu.ActionUrl = "/app/other/recharge.html";
                    }
                    if (menu.MenuName == "刷卡积分")
                    {
                        // The "刷卡积分" entry added above has no ActionUrl of its own, so this
                        // assignment is where it gets one.
                        menu.ActionUrl = "/app/other/swipecard.html";
                    }
                }



                   

                // The list, now holding catalogue values for the matched entries, is passed as a
                // whole to the save.
                return new CashierSettingService(_WorkContext).SaveCashierMenu(parameter);
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks here, the exception is logged before the generic
                // code is returned.
                LoggerHelper.Error("保存前台收银菜单", ex);
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region 短信群发记录

        /// <summary>
        /// 获取群发记录
        /// </summary> 
        [HttpPost]
        public ToResultJson GetSmsGroupSendingLog([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The service builds the full ToResultJson for the send log, and it is returned
            // unchanged.
            var result = new ShopSmsChangeLogService(_WorkContext).GetSmsGroupSendingLog();
            
            return result;
        }




        #region 获取ToYaJson

        /// <summary>
        /// 获取ToYaJson
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShopSmsChangeLogJson([FromBody]string param_style)
        {

            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Readjson returns a list of ToyaIoTFunctionsInfo, which is wrapped as the data of a
            // success result.
            List<ToyaIoTFunctionsInfo> functionList = new ShopSmsChangeLogService(_WorkContext).Readjson();
            return new ToResultJson(1, "000000", "操作成功", functionList);
        }



        #endregion

        /// <summary>
        /// 修改消息提示状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson UpdateSmsGroupSendingLog([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string IsAlert = string.Empty;
            // IsAlert is read with the exact key "IsAlert" and must be an integer string, because
            // it is converted with int.Parse outside any try block.
            param.TryGetValue("IsAlert", out IsAlert); 
            var result = new ShopSmsChangeLogService(_WorkContext).UpdateSmsGroupSendingLog(int.Parse(IsAlert));

            return result;
        }


   

        /// <summary>
        /// 群发短信发送时间
        /// </summary> 
        [HttpPost]
        public ToResultJson GroupSendingTime()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            // Only the work context is used; no request parameters are read before the service
            // returns its result.
            var result = new ShopSmsChangeLogService(_WorkContext).GroupSendingTime();

            return result;
        }

        #endregion

        #region 短信库

        /// <summary>
        /// 获取短信库
        /// </summary> 
        [HttpPost]
        public ToResultJson GetSmskillripeJson([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            int IsAuthority = 0;
            // The "SMSKillripeAgent" app setting is a comma-separated list of agent accounts; a
            // missing or empty setting gives an empty array instead of one empty entry.
            string[] agentArray = string.IsNullOrEmpty(Configs.AppSettingsValue("SMSKillripeAgent", "")) ? new string[] { } : Configs.AppSettingsValue("SMSKillripeAgent", "").Split(',');


            // The company is looked up by the context's CompCode, with surrounding whitespace
            // trimmed off first.
            var comp = new CompService().GetCompInfoByCode(_WorkContext.CompCode.Trim());
            // IsAuthority becomes 1 when the agent account is empty, equals "official", or appears
            // in the setting list. Matching is exact and Split does not trim: with "a1,b2", "b2"
            // matches, but with "a1, b2" the entry is " b2", so "b2" does not match.
            if (string.IsNullOrEmpty(_WorkContext.AgentAccount) || _WorkContext.AgentAccount== "official" || agentArray.Contains(_WorkContext.AgentAccount))
            {
                IsAuthority = 1;
            }
            // The SMS library is read the same way whatever IsAuthority is; the flag is only sent
            // alongside it.
            List<SmskillripetDto> json = new ShopSmsChangeLogService(_WorkContext).ReadSmskillripejson();
            // The payload is an anonymous object with IsAuthority and json fields, so the client
            // receives both the flag and the library in one result.
            var result = new { IsAuthority = IsAuthority, json = json };
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        #endregion
    }
}

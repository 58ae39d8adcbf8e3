/*
 * Exposes the restaurant features as POST actions on a partial API controller: settling and
 * locking orders, paging and maintaining order QR codes, reading and saving kitchen configuration
 * and print templates, managing equipment, and listing orders. All but GetEquipmentBrandList first
 * read a ChainWorkContext from the request properties into the shared _WorkContext field. They
 * fail early when it is null. They then parse the "ApiActionParameters" text rather than the
 * param_style body value. Most actions build a service around that context and return its
 * ToResultJson unchanged. RestaurantConsume also coordinates an order lock, a save, ticket
 * creation and a cache removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using Luck.Garvetra.Application;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.API.Filters;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 验证餐饮核销
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson RestaurantConsume([FromBody]string param_style)
        {
            // The context is taken from the request property "ApiWorkContext". If that entry holds
            // null, the cast yields null and the action returns a failure result before any
            // service is created. Every action except the anonymous brand list repeats this
            // pattern.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The bill is built from the "ApiActionParameters" text, not from param_style. Its
            // Order supplies the order ID used for locking and ticket creation, and the desk
            // number used for the cache key.
            var orderModel = JsonConvert.DeserializeObject<MPRestaurantConsumeBillDto>(Request.Properties["ApiActionParameters"].ToString());
            MPRestaurantService ms = new MPRestaurantService(_WorkContext);
            // The order is locked before saving, with an empty second argument and 0 as the third.
            // The standalone LockRestaurantAddFoodOrder action passes 1 instead. The returned
            // result is not inspected, so the save runs whatever the lock reports.
            ms.LockRestaurantAddFoodOrder(orderModel.Order.OrderId, "", 0);
            try
            {
                // Only a save status of 1 leads to ticket message creation, and that call's return
                // value replaces the result's data. Any other status is returned exactly as the
                // save produced it.
                ToResultJson saveResult = ms.SaveRestaurantAccountOrderLog(orderModel);
                if (saveResult.status == 1)
                {
                    saveResult.data = new BusinessService(_WorkContext).CreateTicketMsgRestaurant(orderModel.Order.OrderId);
                }
                // The desk cache entry is removed on the success path and again on the exception
                // path, so the two key formats must stay identical. For example, company code C01
                // and desk A3 give the key RestaurantRoomID:C01:A3. An order with a blank desk
                // number skips the removal.
                if (!string.IsNullOrWhiteSpace(orderModel.Order.DeskNo))
                {
                    var key = string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, orderModel.Order.DeskNo);
                    LuckCache.CacheInstance.StringDelete(key);
                }
                return saveResult;
            }
            catch (Exception ex)
            {
                // An exception from the save or the ticket creation still clears the same desk
                // key. The exception's message is then returned with the failure code.
                if (!string.IsNullOrWhiteSpace(orderModel.Order.DeskNo))
                {
                    var key = string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, orderModel.Order.DeskNo);
                    LuckCache.CacheInstance.StringDelete(key);
                }
                return new ToResultJson(0, "009901", ex.Message);
            }
        }

        /// <summary>
        /// 获取直接点菜二维码分页数据
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson GetRestaurantQRCodePage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The parameters are read as a flat string dictionary. A missing SearchKey leaves
            // searchKey null, because TryGetValue sets its out value to the default when the key
            // is absent.
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var searchKey = string.Empty;
            actionParams.TryGetValue("SearchKey", out searchKey);
            string page = string.Empty, rows = string.Empty;
            int intPage = 0, intRows = 0;
            // Page and Rows fall back to "1" and "20" when they are absent or empty. A value that
            // is present but not an integer, such as "abc", is not defaulted. It returns a failure
            // code specific to the page or the rows.
            if (!actionParams.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) page = "1";
            if (!actionParams.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
            if (!int.TryParse(page, out intPage))
                return new ToResultJson(0, "990001");
            if (!int.TryParse(rows, out intRows))
                return new ToResultJson(0, "990002");
            try
            {
                int totalCount = 0;
                // The service fills totalCount through the out parameter, and the count is
                // reported as Total next to the page rows.
                var data = new RestaurantService(_WorkContext).GetRestaurantQRCodePage(intPage, intRows, searchKey, out totalCount);
                // The QR code base defaults to the WeChatDomain setting plus
                // "/mp/restaurant?code=". It is replaced by the agent's SProgramURL plus "?code="
                // only when the company has a non-empty AgentAccount and the agent settings carry
                // a non-empty SProgramURL. For example, an SProgramURL of P yields P?code=.
                var qrCodeUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/mp/restaurant?code=";
                var compInfo = new CompService().FindCompInfoByID(_WorkContext.CompID);
                if (compInfo != null && !string.IsNullOrEmpty(compInfo.AgentAccount))
                {
                    var compFeeSet = new CompService().GetAgentAppIdAndSecret(compInfo.AgentAccount);
                    if (compFeeSet != null && !string.IsNullOrEmpty(compFeeSet.SProgramURL))
                        qrCodeUrl = compFeeSet.SProgramURL + "?code=";
                }

                // The payload also carries the ImageDomain setting beside the rows and the QR
                // base. Any exception inside the try block is reduced to the generic failure code
                // with no message.
                return new ToResultJson(1, "000000", "操作成功", new { Total = totalCount, DataRows = data, ImageServiceUrl = Configs.AppSettingsValue("ImageDomain", ""), QRCodeUrl = qrCodeUrl });
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 保存直接点菜二维码
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson SaveRestaurantQRCode([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var generateType = string.Empty;
            actionParams.TryGetValue("GenerateType", out generateType);
            var qrCodeNumber = string.Empty;
            actionParams.TryGetValue("QRCodeNumber", out qrCodeNumber);
            // GenerateType is always required. A QR code number is required only when GenerateType
            // is "1", so other types may pass a null or blank number on to the service.
            if (string.IsNullOrWhiteSpace(generateType))
            {
                return new ToResultJson(0, "009904", "二维码生成类型不能为空");
            }
            if (generateType == "1" && string.IsNullOrWhiteSpace(qrCodeNumber))
            {
                return new ToResultJson(0, "009904", "二维码编号不能为空");
            }
            return new RestaurantService(_WorkContext).SaveRestaurantQRCode(int.Parse(generateType), qrCodeNumber);
        }

        /// <summary>
        /// 删除直接点菜二维码
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson DeleteRestaurantQRCode([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var qrCodeID = string.Empty;
            actionParams.TryGetValue("QRCodeID", out qrCodeID);
            // Only the presence of QRCodeID is checked here. Whether the code exists and may be
            // deleted is decided by the service, whose result is returned unchanged.
            if (string.IsNullOrWhiteSpace(qrCodeID))
            {
                return new ToResultJson(0, "009904", "二维码ID不能为空");
            }
            return new RestaurantService(_WorkContext).DeleteRestaurantQRCode(qrCodeID);
        }

        /// <summary>
        /// 校验直接点菜二维码编号
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson CheckQRCodeNumber([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var qrCodeNumber = string.Empty;
            actionParams.TryGetValue("QRCodeNumber", out qrCodeNumber);
            // A blank number is rejected before any lookup. The service's check result is then
            // returned as it is.
            if (string.IsNullOrWhiteSpace(qrCodeNumber))
            {
                return new ToResultJson(0, "009904", "二维码编号不能为空");
            }
            return new RestaurantService(_WorkContext).CheckQRCodeNumber(qrCodeNumber);
        }

        /// <summary>
        /// 查询后厨配置
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson FindBackKitchenConfigInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // No parameters are read. The kitchen configuration object is returned as data with
            // status 1 and an empty message.
            var resultData = new RestaurantService(_WorkContext).FindBackKitchenConfigInfo();
            return new ToResultJson(1, "000000", "", resultData);
        }

        /// <summary>
        /// 保存餐饮扫码下单规则设置消息通知
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson SaveRestaurantRule([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The raw text is kept so that deserialization can be guarded. A malformed payload
            // that throws and a payload that deserializes to null, such as the JSON literal null,
            // both return the same failure code.
            var actionParams = Request.Properties["ApiActionParameters"].ToString();
            RestaurantRuleInputDto postData = null;
            try
            {
                postData = JsonConvert.DeserializeObject<RestaurantRuleInputDto>(actionParams);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (postData == null)
                return new ToResultJson(0, "009901");
            return new RestaurantService(_WorkContext).SaveRestaurantRule(postData);
        }

        /// <summary>
        /// 修改后厨配置
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson SaveRestaurantBackKitchenConfig([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = Request.Properties["ApiActionParameters"].ToString();
            RestaurantBackKitchenConfigDto postData = null;
            try
            {
                // Deserialization is guarded the same way as in SaveRestaurantRule. An exception
                // and a null result give one failure code.
                postData = JsonConvert.DeserializeObject<RestaurantBackKitchenConfigDto>(actionParams);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (postData == null)
                return new ToResultJson(0, "009901");
            if (string.IsNullOrWhiteSpace(postData.Id.ToString()))
            {
                return new ToResultJson(0, "009901");
            }
            return new RestaurantService(_WorkContext).SaveRestaurantBackKitchenConfig(postData);
        }

        /// <summary>
        /// 查询后厨打印模板
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson FindBackKitchenPrintTemplate([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The template row is looked up by the shop in the work context. Only its
            // TicketBackKitchenTemplate field is returned, wrapped as TemplateStr.
            var data = new ShopPrintTemplateService(_WorkContext).GetByShopID(_WorkContext.ShopID);
            return new ToResultJson(1, "000000", "操作成功", new { TemplateStr = data.TicketBackKitchenTemplate });
        }

        /// <summary>
        /// 保存后厨打印模板设置
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson SaveBackKitchenPrintTemplate([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The values are deserialized as objects, so TemplateStr may arrive as a nested JSON
            // structure rather than plain text. A missing key leaves templateStr null, which is
            // rejected with a message.
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, object>>(Request.Properties["ApiActionParameters"].ToString());
            dynamic templateStr = string.Empty;
            actionParams.TryGetValue("TemplateStr", out templateStr);
            if (templateStr == null)
                return new ToResultJson(0, "009904", "后厨打印模板设置信息不能为空");

            var ss = new ShopPrintTemplateService(_WorkContext);
            // The template value is serialized back to JSON text before it is stored. A nested
            // object is stored as its JSON form, and a plain string value is stored as a quoted
            // JSON string, such as "abc" with its quotes.
            dynamic r = ss.SaveBackKitchenPrintTemplate(JsonConvert.SerializeObject(templateStr));
            return r;
        }

        /// <summary>
        /// 获取硬件品牌
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetEquipmentBrandList([FromBody]string param_style)
        {
            // This action is marked Anonymous and reads no work context. Each brand list comes
            // from a comma-separated app setting. For example, "A,B" gives two entries, and an
            // empty setting gives one empty entry, because Split returns the whole string as a
            // single element.
            var printBrand = Configs.AppSettingsValue("RestaurantEquipmentBrandForPrint", "").Split(',');
            var callBrand = Configs.AppSettingsValue("RestaurantEquipmentBrandForCall", "").Split(',');
            return new ToResultJson(1, "000000", "操作成功", new { PrintBrand = printBrand, CallBrand = callBrand });
        }

        /// <summary>
        /// 获取硬件分页数据
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson GetEquipmentPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var searchKey = string.Empty;
            actionParams.TryGetValue("SearchKey", out searchKey);
            var isPaging = string.Empty;
            actionParams.TryGetValue("IsPaging", out isPaging);
            string page = string.Empty, rows = string.Empty;
            int intPage = 0, intRows = 0;
            if (!actionParams.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) page = "1";
            if (!actionParams.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
            if (!int.TryParse(page, out intPage))
                return new ToResultJson(0, "990001");
            if (!int.TryParse(rows, out intRows))
                return new ToResultJson(0, "990002");
            try
            {
                // When IsPaging is blank, the paging is forced to page 1 with 100 rows, overriding
                // any Page and Rows that were sent, and the reply omits Total. Any non-blank
                // IsPaging keeps the requested paging and includes Total. Page and Rows are still
                // parse-checked first in both cases.
                if (string.IsNullOrWhiteSpace(isPaging))
                {
                    intPage = 1;
                    intRows = 100;
                }
                int totalCount = 0;
                var pageResult = new RestaurantEquipmentService(_WorkContext).GetEquipmentPage(intPage, intRows, searchKey, out totalCount);
                if (string.IsNullOrWhiteSpace(isPaging))
                {
                    return new ToResultJson(1, "000000", "操作成功", new { DataRows = pageResult });
                }
                return new ToResultJson(1, "000000", "操作成功", new { Total = totalCount, DataRows = pageResult });
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 保存硬件
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson SaveEquipmentInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<RestaurantEquipmentDto>(Request.Properties["ApiActionParameters"].ToString());
            if (actionParams == null)
                return new ToResultJson(0, "009901");
            // For a brand whose name contains the given text, Number must contain a "|" separator,
            // matching the SN|KEY format stated in the returned message. Other brands accept any
            // number.
            if (actionParams.Brand.Contains("飞鹅") && !actionParams.Number.Contains("|"))
            {
                return new ToResultJson(0, "009901", "飞鹅设备格式为SN|KEY");
            }
            // A null or empty Id means a new device and goes to Add. Any other Id is treated as an
            // existing device and goes to Update, which receives the same DTO.
            if (string.IsNullOrEmpty(actionParams.Id))
            {
                return new RestaurantEquipmentService(_WorkContext).Add(actionParams);
            }
            return new RestaurantEquipmentService(_WorkContext).Update(actionParams);
        }

        /// <summary>
        /// 删除硬件
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson DelEquipmentInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // A missing or empty Id returns a code that differs from the page and rows parse
            // failures used by the paged actions.
            if (!actionParams.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003");
            return new RestaurantEquipmentService(_WorkContext).DelEquipmentInfo(id);
        }

        /// <summary>
        /// 绑定选择硬件列表
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson BindSelEquipmentList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var classify = string.Empty;
            actionParams.TryGetValue("Classify", out classify);
            var shopId = string.Empty;
            actionParams.TryGetValue("ShopID", out shopId);
            // Classify defaults to "0" when it is missing or empty. ShopID is passed through as
            // given, so it can be null when absent.
            if (string.IsNullOrEmpty(classify))
            {
                classify = "0";
            }
            var data = new RestaurantEquipmentService(_WorkContext).BindSelEquipmentList(int.Parse(classify), shopId);
            return new ToResultJson(1, "000000", "", data);
        }

        /// <summary>
        /// 锁定餐饮云平台订单（加菜）
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson LockRestaurantAddFoodOrder([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderID = string.Empty;
            if (!actionParams.TryGetValue("OrderID", out orderID) || string.IsNullOrEmpty(orderID))
                return new ToResultJson(0, "990003");
            // This locks with 1 as the third argument. RestaurantConsume calls the same service
            // method with 0 before it saves an order.
            return new MPRestaurantService(_WorkContext).LockRestaurantAddFoodOrder(orderID, "", 1);
        }

        /// <summary>
        /// 解除锁定餐饮云平台订单（加菜）
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson UnLockRestaurantAddFoodOrder([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderID = string.Empty;
            if (!actionParams.TryGetValue("OrderID", out orderID) || string.IsNullOrEmpty(orderID))
                return new ToResultJson(0, "990003");
            // This releases the lock with 1 as the second argument. The result of the service is
            // returned unchanged to the caller.
            return new MPRestaurantService(_WorkContext).UnLockRestaurantAddFoodOrder(orderID, 1);
        }

        /// <summary>
        /// 获取订单分页数据
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson GetRestaurantOrderPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParamsText = Request.Properties["ApiActionParameters"].ToString();
            // The same text is parsed twice. It goes once into the typed search DTO for the
            // filters, and once into a string dictionary for Page and Rows. Those use the same
            // defaults and parse failure codes as the other paged actions.
            var searchData = JsonConvert.DeserializeObject<RestaurantOrderLogSearchDto>(actionParamsText);
            if (searchData == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(actionParamsText);
            string page = string.Empty, rows = string.Empty;
            int intPage = 0, intRows = 0;
            if (!actionParams.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) page = "1";
            if (!actionParams.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";
            if (!int.TryParse(page, out intPage))
                return new ToResultJson(0, "990001");
            if (!int.TryParse(rows, out intRows))
                return new ToResultJson(0, "990002");
            try
            {
                int totalCount = 0;
                var pageResult = new RestaurantService(_WorkContext).GetRestaurantOrderPage(intPage, intRows, searchData, out totalCount);
                // CallNo starts at 1 and is read from the kitchen configuration only when the page
                // has rows. An empty page therefore skips the configuration lookup and reports 1.
                var callNo = 1;
                if (pageResult != null && pageResult.Any())
                {
                    callNo = new RestaurantService(_WorkContext).FindBackKitchenConfigInfo().CallNo;
                }
                return new ToResultJson(1, "000000", "操作成功", new { Total = totalCount, DataRows = pageResult, CallNo = callNo });
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 查询餐饮订单详情
        /// </summary>
        /// <param name="param_style">接口数据</param>
        [HttpPost]
        public ToResultJson FindRestaurantOrderDetailInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var actionParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string orderID = string.Empty;
            // OrderID is the only value checked here. The service builds and returns the detail
            // result itself.
            if (!actionParams.TryGetValue("OrderID", out orderID) || string.IsNullOrEmpty(orderID))
                return new ToResultJson(0, "990003");
            return new RestaurantService(_WorkContext).FindRestaurantOrderDetailInfo(orderID);
        }
    }
}

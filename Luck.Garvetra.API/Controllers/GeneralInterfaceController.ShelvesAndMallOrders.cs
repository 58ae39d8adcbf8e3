/*
 * Serves the store back office's POST endpoints for several areas: shelf status and shop prices of
 * goods, the goods list for reservation items, stock transfers, batch price changes, mini-program
 * mall orders and express tracking, and dropdown data for reservations. Most actions follow the
 * same path. They take the work context and the raw JSON arguments that the request pipeline
 * stored in Request.Properties under ApiWorkContext and ApiActionParameters, and they ignore the
 * param_style body parameter. They check the arguments, build a service around the context and
 * return that service's ToResultJson unchanged. Status 1 with code 000000 marks success, status 0
 * marks a failure, and some actions wrap their work in try/catch so that an exception becomes a
 * status 0 reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using WeChat = Luck.Garvetra.Application.WeChat;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 对外提供的通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 货架商品管理接口

        /// <summary>
        /// 设置货架商品接口
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SetOfflineShelfStatus([FromBody]string param_style)
        {
            // The shared field _WorkContext is set again on every call. A null stored under
            // ApiWorkContext passes the cast and is stopped by the next check, but a missing key
            // would throw from the dictionary indexer before that check runs.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            // ToString on the stored object gives the JSON text of the call's arguments, which is
            // parsed below in place of param_style.
            var paramString = Request.Properties["ApiActionParameters"].ToString();
            List<GoodsShelvesInputDto> goodsList = null;
            // One catch covers both a JSON parse error and any exception from the service, and
            // both give the same 009901 failure, so the caller can't tell them apart.
            try
            {
                goodsList = JsonConvert.DeserializeObject<List<GoodsShelvesInputDto>>(paramString);
                // A null result covers a JSON literal null, and Any rejects an empty array, so the
                // service is never called with an empty list; for example, "[]" returns 009901.
                if (goodsList == null || !goodsList.Any()) return new ToResultJson(0, "009901");
                var service = new GoodsShopSettingService(_WorkContext);
                // The service builds the whole reply, and the controller passes it on unchanged.
                return service.SetOfflineShelfStatus(goodsList);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 设置货架商品接口
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SetOnLineShelfStatus([FromBody]string param_style)
        {
            // This follows the same steps and failure codes as SetOfflineShelfStatus; only the
            // service method called at the end differs.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var paramString = Request.Properties["ApiActionParameters"].ToString();
            List<GoodsShelvesInputDto> goodsList = null;
            try
            {
                goodsList = JsonConvert.DeserializeObject<List<GoodsShelvesInputDto>>(paramString);
                if (goodsList == null || !goodsList.Any()) return new ToResultJson(0, "009901");
                var service = new GoodsShopSettingService(_WorkContext);
                return service.SetOnLineShelfStatus(goodsList);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 商品门店价设置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindGoodsShopSettingInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var paramString = Request.Properties["ApiActionParameters"].ToString();
            // This parse sits outside any try, so malformed JSON throws out of the action instead
            // of returning a status 0 reply.
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramString);
            #region 参数检测
            var goodsId = string.Empty;
            var shopId = string.Empty;
            // When the key is absent, TryGetValue overwrites the string.Empty start value with
            // null. A missing GoodsID and an empty GoodsID therefore both end in 009904.
            if (!param.TryGetValue("GoodsID", out goodsId) || string.IsNullOrEmpty(goodsId))
            {
                return new ToResultJson(0, "009904", "商品Id不能为空");
            }
            // ShopID is optional: when it is absent or empty, the shop of the current work context
            // is used.
            param.TryGetValue("ShopID", out shopId);
            if (string.IsNullOrEmpty(shopId))
            {
                // For example, {"GoodsID":"g1"} with no ShopID looks up g1 in the caller's own
                // shop.
                shopId = _WorkContext.ShopID;
            }
            #endregion 参数检测
            var service = new GoodsShopSettingService(_WorkContext);
            return service.FindGoodsShopSettingInfo(goodsId, shopId);
        }

        /// <summary>
        /// 保存商品门店价设置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGoodsShopSettingInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var paramString = Request.Properties["ApiActionParameters"].ToString();
            GoodsShopPriceSettingDto goodsShopPriceSetting = null;
            try
            {
                goodsShopPriceSetting = JsonConvert.DeserializeObject<GoodsShopPriceSettingDto>(paramString);
                // All three tests are needed: a null DTO, a null GoodsShopPrice list and an empty
                // list each return 009901 before the service is built; for example,
                // {"GoodsShopPrice":[]} is rejected.
                if (goodsShopPriceSetting == null || goodsShopPriceSetting.GoodsShopPrice == null || !goodsShopPriceSetting.GoodsShopPrice.Any()) return new ToResultJson(0, "009901");
                var service = new GoodsShopSettingService(_WorkContext);
                return service.SaveGoodsShopSettingInfo(goodsShopPriceSetting);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 从总部下同步商品的售价到当前门店
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SynchroGoodsShopSellingPrice([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            // Unlike FindGoodsShopSettingInfo, the parse here is inside the try, so malformed JSON
            // gives a 009901 reply instead of an exception.
            try
            {
                var paramString = Request.Properties["ApiActionParameters"].ToString();
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramString);
                #region 参数检测
                var goodsId = string.Empty;
                // Only GoodsID is read; the service takes the prices to copy from the context it
                // is built with.
                if (!param.TryGetValue("GoodsID", out goodsId) || string.IsNullOrEmpty(goodsId))
                {
                    return new ToResultJson(0, "009904", "商品Id不能为空");
                }
                #endregion 参数检测
                var service = new GoodsShopSettingService(_WorkContext);
                return service.SynchroGoodsShopSellingPrice(goodsId);
            }
            catch (Exception e)
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region 商品库存管理接口

        /// <summary>
        /// 获取预约项目选择的时候商品列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReservationItemGoodsPage([FromBody] string param_style)
        {
            try
            {
                // The try starts before the work context is read, so exceptions from reading
                // Request.Properties also end in the catch below.
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null) return new ToResultJson(0, "009901");
                var paramString = Request.Properties["ApiActionParameters"].ToString();
                var paramDto = JsonConvert.DeserializeObject<GetReservationItemGoodsInPutDto>(paramString);
                // A JSON literal null gives a null DTO; the failure message goes through I18n.T
                // for translation.
                if (paramDto == null) return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));


                int total = 0;

                // The out parameter total is filled by the service separately from the page it
                // returns, so the client gets the full count for paging.
                var goodsInfoList = new GoodsInfoService(_WorkContext).GetReservationItemGoodsPage(paramDto, out total);
                // ForEach is a List method, so the service returns a List. The guard skips image
                // rewriting for a null or empty page, which is still returned as data.
                if (goodsInfoList != null && goodsInfoList.Any())
                {
                    goodsInfoList.ForEach(t =>
                    {
                        // Each item's image path is rewritten in place before serialization, so
                        // the client gets a usable address and not a stored relative path.
                        t.ItemImg = ReplaceItemImgHeader(t.ItemImg);
                    });
                }
                // The anonymous object gives the reply data the JSON shape {total, data}.
                var outputDto = new
                {
                    total = total,
                    data = goodsInfoList
                };
                return new ToResultJson(1, "000000", "操作成功", outputDto);
            }
            catch (Exception ex)
            {
                // This is the only catch in the file that logs the exception text before returning
                // the failure reply.
                LoggerHelper.Error(ex.ToString());
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// A reservation item's image as the client shows it: a stored relative path is put
        /// behind the image domain (the ImageDomain setting); a full address stays as it is.
        /// </summary>
        private static string ReplaceItemImgHeader(string itemImg)
        {
            // A null, empty or whitespace-only value is returned as it is. The prefix test is
            // case-sensitive, so an upper-case scheme is not recognised and gets the domain put in
            // front.
            if (string.IsNullOrWhiteSpace(itemImg) || itemImg.StartsWith("http://") || itemImg.StartsWith("https://"))
            {
                return itemImg;
            }
            // Trimming on both sides leaves exactly one slash at the join. For example,
            // ImageDomain "imghost/" and path "/goods/a.jpg" give "imghost/goods/a.jpg"; with an
            // empty setting the result is "/goods/a.jpg".
            return Configs.AppSettingsValue("ImageDomain", "").TrimEnd('/') + "/" + itemImg.TrimStart('/');
        }

        #endregion 商品库存管理接口

        #region 库存调拨

        /// <summary>
        ///  发起调拨
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson StockTransferApi([FromBody] string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null) return new ToResultJson(0, "009901", "缓存的数据不正确");

                var paramString = Request.Properties["ApiActionParameters"].ToString();
                // A JSON literal null gives a null DTO; reading ShopId from it then throws, and
                // the catch turns that into the 程序执行异常 reply.
                var paramDto = JsonConvert.DeserializeObject<StockTransferDto>(paramString);
                #region 参数检测
                var shopId = paramDto.ShopId;
                var remark = paramDto.Remark;
                // GoodsList on the transfer DTO is set to an empty string; the goods themselves go
                // to StockTransfer as a separate argument.
                var Dto = new AppropriationDto(); ;
                Dto.ShopId = shopId;
                Dto.GoodsList = "";
                Dto.Remark = remark;
                // The target shop is checked for presence before it is compared with the current
                // shop, so an empty ShopId always gets 990003 and never the same-shop message.
                if (string.IsNullOrWhiteSpace(Dto.ShopId)) return new ToResultJson(0, "990003", "请选择调入门店");
                // The comparison is an exact, case-sensitive string match against the shop of the
                // work context.
                if (_WorkContext.ShopID == Dto.ShopId) return new ToResultJson(0, "009901", "调入门店和调出门店相同");
                var goodsList = paramDto.GoodsList;
                // Only a null list is rejected here; an empty list passes this check and goes on
                // to the service.
                if (goodsList == null) return new ToResultJson(0, "230201", "你必须选择调拨商品");
                #endregion 参数检测

                return new InventoryService(_WorkContext).StockTransfer(Dto, goodsList);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901", "程序执行异常");
            }
        }

        #endregion

        #region 批量改价
        /// <summary>
        /// 获取需要改价的商品列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson GoodsPageListForUpPrices([FromBody]string param_style)
        {
            // No try/catch wraps this action, so malformed JSON or a null argument object throws
            // out of it.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var paramString = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramString);
            #region 参数判断
            var key = string.Empty;
            // key, classid and ShopID are all optional filters; TryGetValue leaves each one null
            // when its key is missing.
            param.TryGetValue("key", out key);
            var classid = string.Empty;
            param.TryGetValue("classid", out classid);
            var ShopID = string.Empty;
            param.TryGetValue("ShopID", out ShopID);
            // The service checks the filters before any listing is done. A status 0 result is
            // returned to the caller unchanged, and the page query is never run.
            var check = new UpdatePricesOrderService(this._WorkContext).GetCheckGoods(key, classid, ShopID);
            if (check.status == 0) return check;
            var pageIndexstr = string.Empty;
            var pageSizestr = string.Empty;
            param.TryGetValue("page", out pageIndexstr);
            param.TryGetValue("rows", out pageSizestr);
            int pageIndex;
            int pageSize;
            // A missing or non-numeric page or rows value becomes 0; for example, "page":"abc"
            // gives pageIndex 0. How 0 is paged is up to the service.
            if (!int.TryParse(pageIndexstr, out pageIndex)) pageIndex = 0;
            if (!int.TryParse(pageSizestr, out pageSize)) pageSize = 0;

            #endregion
            int total;
            // A second service instance runs the page query with the same filters that were
            // checked above, and total is filled through the out parameter.
            var goodsList = new UpdatePricesOrderService(this._WorkContext).GetGoodsPageListForUpPrices(pageIndex, pageSize, out total, key, classid, ShopID);
            var dataDto = new
            {
                total = total,
                data = goodsList
            };
            return new ToResultJson(1, "000000", "操作成功", dataDto);
        }

        /// <summary>
        /// 批量调价
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson BatchPricesUpdate([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)(Request.Properties["ApiWorkContext"]);
                if (_WorkContext == null) return new ToResultJson(0, "009901", "缓存的数据不正确");
                var paramString = Request.Properties["ApiActionParameters"].ToString();
                // A JSON literal null makes paramDto null; reading GoodsList then throws, and the
                // catch answers with 程序执行异常.
                var paramDto = JsonConvert.DeserializeObject<BatchPricesUpdateDto>(paramString);
                var goodsList = paramDto.GoodsList;
                // Only a null list is rejected; an empty list is passed on to the service.
                if (goodsList == null) return new ToResultJson(0, "230201", "你必须选择需要改价的商品");
                return new UpdatePricesOrderService(this._WorkContext).BatchPricesUpdate(goodsList);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901", "程序执行异常");
            }
        }
        #endregion

        #region 小程序订单相关接口

        /// <summary>
        /// 获取微信小程序订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMallOrderListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var filterParam = Request.Properties["ApiActionParameters"].ToString();
            var filterParamDto = JsonConvert.DeserializeObject<WxMallOrderFilterDto>(filterParam);
            // Page and row values that are missing or not positive are replaced. For example, Page
            // 0 and Rows -5 become page 1 with 20 rows.
            if (filterParamDto.Page <= 0) filterParamDto.Page = 1;
            if (filterParamDto.Rows <= 0) filterParamDto.Rows = 20;
            int total = 0;
            // The whole filter DTO goes to the service along with the corrected page values, and
            // total comes back through the out parameter.
            var orderList = new WeChat.WxMallOrderService(this._WorkContext).GetMallOrderListPage(filterParamDto.Page, filterParamDto.Rows, out total, filterParamDto);
            return new ToResultJson(1, "000000", "操作成功", new { total = total, orderList = orderList });
        }

        /// <summary>
        /// 获取微信小程序订单明细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMallOrderDetail([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var orderId = string.Empty;
            // The default Dictionary comparer matches keys case-sensitively, so this action needs
            // OrderId while the refund and price actions below need OrderID.
            param.TryGetValue("OrderId", out orderId);
            if (string.IsNullOrEmpty(orderId)) return new ToResultJson(0, "009901");
            return new WeChat.WxMallOrderService(this._WorkContext).GetMallOrderDetail(orderId);
        }

        /// <summary>
        /// 获取物流公司列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetExpressList([FromBody] string param_style)
        {
            // This action and GetExpressInfo don't read a work context; they call the static
            // ExpressService directly.
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var expressName = string.Empty;
            param.TryGetValue("ExpressName", out expressName);
            var pageIndexStr = string.Empty;
            var pageSizeStr = string.Empty;
            int pageIndex = 0;
            int pageSize = 0;
            // An absent or empty Page becomes "1" and an absent or empty Rows becomes "20" before
            // parsing.
            if (!param.TryGetValue("Page", out pageIndexStr) || string.IsNullOrEmpty(pageIndexStr)) pageIndexStr = "1";
            if (!param.TryGetValue("Rows", out pageSizeStr) || string.IsNullOrEmpty(pageSizeStr)) pageSizeStr = "20";
            // Only text that is present but not numeric fails. For example, "Page":"x" returns
            // 990001, while "Page":"" lists page 1.
            if (!int.TryParse(pageIndexStr, out pageIndex)) return new ToResultJson(0, "990001");
            if (!int.TryParse(pageSizeStr, out pageSize)) return new ToResultJson(0, "990002");
            int total = 0;
            var list = ExpressService.GetExpressList(pageIndex, pageSize, expressName, out total);
            return new ToResultJson(1, "000000", "操作成功", new { total = total, list = list });
        }

        [HttpPost]
        public ToResultJson GetExpressInfo([FromBody] string param_style)
        {
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var expressNumber = string.Empty;
            var expressType = string.Empty;
            var expressMobile = string.Empty;
            param.TryGetValue("ExpressNumber", out expressNumber);
            param.TryGetValue("ExpressType", out expressType);
            param.TryGetValue("ExpressMobile", out expressMobile);
            // Express number and type are required; the mobile number is optional and may stay
            // null in the DTO.
            if (string.IsNullOrEmpty(expressNumber)) return new ToResultJson(0, "009901");
            if (string.IsNullOrEmpty(expressType)) return new ToResultJson(0, "009901");
            var logisticDto = new LogisticDto()
            {
                ExpressMobile = expressMobile,
                ExpressNumber = expressNumber,
                ExpressType = expressType
            };
            return ExpressService.GetExpressInfo(logisticDto);
        }

        [HttpPost]
        public ToResultJson GetExpressInfos([FromBody] string param_style)
        {
            // Tracking is looked up by a stored record Id through MarketingGiftcardService, not
            // from an express number as in GetExpressInfo.
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var expressId = string.Empty;
            param.TryGetValue("Id", out expressId);
            if (string.IsNullOrEmpty(expressId)) return new ToResultJson(0, "009901");
            return new MarketingGiftcardService(this._WorkContext).GetExpressInfos(expressId);
        }



        /// <summary>
        /// 小程序订单发货
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeliverMallOrder([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            // The parse and the service call are inside the try; any exception from either becomes
            // a 009901 reply.
            try
            {
                var reqParam = Request.Properties["ApiActionParameters"].ToString();
                var dto = JsonConvert.DeserializeObject<MallDeliverOrderDto>(reqParam);
                // A JSON literal null is turned away before the order service is built.
                if (dto == null) return new ToResultJson(0, "009901");
                return new WeChat.WxMallOrderService(this._WorkContext).DeliverMallOrder(dto);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取待核销的订单信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetPreWriteOffOrder([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var code = string.Empty;
            // The Code key is case-sensitive; an absent or empty code returns 009901.
            param.TryGetValue("Code", out code);
            if (string.IsNullOrEmpty(code)) return new ToResultJson(0, "009901");
            return new WeChat.WxMallOrderService(this._WorkContext).GetPreWriteOffOrder(code);
        }

        /// <summary>
        /// 微信小程序订单核销
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson WriteOffMallOrder([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            try
            {
                var reqParam = Request.Properties["ApiActionParameters"].ToString();
                // The same pattern as DeliverMallOrder: a null DTO or any exception ends in
                // 009901.
                var dto = JsonConvert.DeserializeObject<WriteOffMallOrderDto>(reqParam);
                if (dto == null) return new ToResultJson(0, "009901");
                return new WeChat.WxMallOrderService(this._WorkContext).WriteOffMallOrder(dto);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 微信小程序订单拒绝售后
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MallOrderRefuseRefund([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var orderId = string.Empty;
            // OrderID is the only argument; the service is given just the id when it refuses the
            // after-sale request.
            param.TryGetValue("OrderID", out orderId);
            if (string.IsNullOrEmpty(orderId)) return new ToResultJson(0, "009901");
            return new WeChat.WxMallOrderService(this._WorkContext).RefuseRefund(orderId);

        }


        /// <summary>
        /// 微信小程序订单继续退款
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MallOrderContinueRefund([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var orderId = string.Empty;
            // Same argument handling as MallOrderRefuseRefund; only the service method called at
            // the end differs.
            param.TryGetValue("OrderID", out orderId);
            if (string.IsNullOrEmpty(orderId)) return new ToResultJson(0, "009901");
            return new WeChat.WxMallOrderService(this._WorkContext).ContinueRefund(orderId);

        }

        /// <summary>
        /// 小程序订单改价
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MallOrderPriceRevision([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var orderId = string.Empty;
            param.TryGetValue("OrderID", out orderId);
            if (string.IsNullOrEmpty(orderId)) return new ToResultJson(0, "009901");
            var orderPriceStr = string.Empty;
            // A missing OrderPrice key and a value that isn't a number both return 009901.
            if (!param.TryGetValue("OrderPrice", out orderPriceStr)) return new ToResultJson(0, "009901");
            decimal orderPrice;
            // decimal.TryParse uses the current culture; for example, "12.50" gives 12.50m under a
            // culture that uses a dot as the decimal separator.
            if (!decimal.TryParse(orderPriceStr, out orderPrice)) return new ToResultJson(0, "009901");
            var priceRevisionDto = new MpOrderPriceRevisionDto()
            {
                OrderID = orderId,
                OrderPrice = orderPrice
            };
            // Unlike the other mall order actions, the price change goes through
            // MPShoppingMallService and not WxMallOrderService.
            return new MPShoppingMallService(this._WorkContext).MpOrderPriceRevision(priceRevisionDto);
        }

        #endregion

        #region 预约订单相关接口

        /// <summary>
        /// 获取预约订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetResOrderPageList([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var mobile = string.Empty;
            param.TryGetValue("Mobile", out mobile);
            var status = string.Empty;
            param.TryGetValue("Status", out status);
            var shopId = string.Empty;
            param.TryGetValue("ShopId", out shopId);
            var stime = string.Empty;
            param.TryGetValue("STime", out stime);
            var etime = string.Empty;
            param.TryGetValue("ETime", out etime);
            var pageIndexStr = string.Empty;
            var pageSizeStr = string.Empty;
            int pageIndex = 0;
            int pageSize = 0;
            // Missing or empty paging values are replaced with page 1 and 20 rows; non-numeric
            // values return 990001 or 990002.
            if (!param.TryGetValue("Page", out pageIndexStr) || string.IsNullOrEmpty(pageIndexStr)) pageIndexStr = "1";
            if (!param.TryGetValue("Rows", out pageSizeStr) || string.IsNullOrEmpty(pageSizeStr)) pageSizeStr = "20";
            if (!int.TryParse(pageIndexStr, out pageIndex)) return new ToResultJson(0, "990001");
            if (!int.TryParse(pageSizeStr, out pageSize)) return new ToResultJson(0, "990002");

            // Once the checks pass, the reply is always status 0 with code 009901 and a message
            // asking the caller to upgrade.
            return new ToResultJson(0, "009901", "预约功能全面升级,如需使用请升级新版本继续使用");
        }

        #endregion

        #region 获取预约项目相关信息

        /// <summary>
        /// 获取项目下拉数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetItemSelData([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var shopId = string.Empty;
            // The key is lower-case shopId and is case-sensitive; when it is absent, a null shop
            // id is passed to the service.
            param.TryGetValue("shopId", out shopId);
            var list = new ReservationItemService(_WorkContext).BaseList(shopId);
            return new ToResultJson(1, "000000", "操作成功", new { list = list });
        }

        /// <summary>
        /// 获取预约技师下拉数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTecSelData([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var shopId = string.Empty;
            param.TryGetValue("shopId", out shopId);
            var itemId = string.Empty;
            param.TryGetValue("itemId", out itemId);
            // The item id comes first and the shop id second, which is the reverse of the order in
            // which the keys are read.
            var list = new ReservationTechnicianService(this._WorkContext).BaseList(itemId, shopId);
            return new ToResultJson(1, "000000", "操作成功", new { list = list });
        }

        /// <summary>
        /// 获取预约时间下拉数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTimesoftSelData([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            var reqParam = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(reqParam);
            var shopId = string.Empty;
            param.TryGetValue("shopId", out shopId);
            var staffId = string.Empty;
            param.TryGetValue("staffId", out staffId);
            var itemId = string.Empty;
            param.TryGetValue("itemId", out itemId);
            var tecId = string.Empty;
            param.TryGetValue("tecId", out tecId);
            var recdate = string.Empty;
            param.TryGetValue("recdate", out recdate);
            // recdate must be a date string that Convert can parse; text it can't parse throws a
            // FormatException, and no catch here handles it.
            var nowDate = Convert.ToDateTime(recdate);
            // DayOfWeek numbers Sunday as 0, so the array starts with 日. For example, a Wednesday
            // gives index 3 and the weekday label 三.
            var arr = new string[] { "日", "一", "二", "三", "四", "五", "六" };
            var week = arr[Convert.ToInt32(nowDate.DayOfWeek)];

            var longDate = nowDate.ToShortValue();
            // The scheduling query gets the weekday label, the staff, technician and item ids, the
            // formatted date and the shop id, together with a literal 1.
            var list = new ReservationSchedulingShiftService(this._WorkContext).GetBySql(week, staffId, tecId, itemId, longDate, shopId, 1);
            return new ToResultJson(1, "000000", "操作成功", new {list = list});
        }

        #endregion
    }
}

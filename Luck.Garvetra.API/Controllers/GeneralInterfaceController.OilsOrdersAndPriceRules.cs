/*
 * Exposes member fuel-order lookups, a fuel unit-price lookup, and paging, detail, save and delete
 * for fuel price-change rules and their logs as POST actions on the shared controller. Each action
 * reads the work context and the decoded parameter JSON from Request.Properties, not from the
 * param_style body. It stores the context in the shared _WorkContext field and returns 009901 when
 * the context is null. Parameters are read from a string dictionary, or by deserializing the same
 * JSON into a search or info DTO, and then passed to a service built around the context. The paged
 * actions share one rule: Page and Rows default to 1 and 20, must parse as integers, and results
 * come back as { total, rows }.
 */
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 加油订单查询

        /// <summary>
        /// 加油订单查询（会员消费最近一次订单）
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--MemID
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindOilsConsumeOrderInfoByMember([FromBody]string param_style)
        {
            // The context is written to the shared field so that the service constructed below
            // receives this request's context.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            try
            {
                // Every value arrives as a string, and TryGetValue leaves MemID or IsDaughterCard
                // null when the key is absent; the checks below treat null the same as blank.
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string MemID = string.Empty;
                string IsDaughterCard = string.Empty;
                dic.TryGetValue("MemID", out MemID);  //会员ID
                dic.TryGetValue("IsDaughterCard", out IsDaughterCard);  //是否优先子卡查询

                if (string.IsNullOrWhiteSpace(MemID))
                    return new ToResultJson(0, "990001", "会员ID不可为空");

                // A missing or blank IsDaughterCard becomes "0", so the service is never handed an
                // empty flag.
                if (string.IsNullOrWhiteSpace(IsDaughterCard))
                    IsDaughterCard = "0";

                #region 业务处理

                OilsConsumeLatelyOrderInfoDto result = new OrderLogService(_WorkContext).FindOilsConsumeOrderInfoByMember(MemID, IsDaughterCard);

                return new ToResultJson(1, "000000", "操作成功", result);

                #endregion
            }
            catch (Exception e)
            {
                // Any exception in the try block, including one thrown by the service, is rethrown
                // as CustomValidException with code 009901, carrying the caught exception's
                // InnerException rather than the exception itself.
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }

            #endregion
        }
        #endregion

        #region 分页查询加油订单

        /// <summary>
        /// 分页查询加油订单
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--MemID,IsDaughterCard,Page,Rows
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetOilsConsumeOrderInfoPageByMember([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string MemID = string.Empty;
                string IsDaughterCard = string.Empty;
                dic.TryGetValue("MemID", out MemID);  //会员ID
                dic.TryGetValue("IsDaughterCard", out IsDaughterCard);  //是否优先子卡查询


                // The member check comes before paging is parsed, so a request lacking both MemID
                // and a valid Page reports the member error.
                if (string.IsNullOrWhiteSpace(MemID))
                    return new ToResultJson(0, "990001", "会员ID不可为空");

                if (string.IsNullOrWhiteSpace(IsDaughterCard))
                    IsDaughterCard = "0";

                string _page = string.Empty;
                string _rows = string.Empty;
                int page = 0;
                int rows = 0;
                // Absent or empty Page and Rows fall back to 1 and 20. A whitespace value such as
                // " " is not empty, so it reaches int.TryParse, fails there and returns 990001 or
                // 990002.
                if (!dic.TryGetValue("Page", out _page) || string.IsNullOrEmpty(_page))
                {
                    _page = "1";
                }
                if (!dic.TryGetValue("Rows", out _rows) || string.IsNullOrEmpty(_rows))
                {
                    _rows = "20";
                }

                // No range check follows: zero or negative values pass to the service unchanged.
                if (!int.TryParse(_page, out page))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(_rows, out rows))
                {
                    return new ToResultJson(0, "990002");
                }



                #region 业务处理

                int total = 0;
                // total is filled through the out parameter alongside the page of rows, and the
                // response wraps both in an anonymous object.
                List<OilsConsumeOrderInfoDto> result = new OrderLogService(_WorkContext).GetOilsConsumeOrderInfoPageByMember(page, rows, MemID, IsDaughterCard, out total);
                return new ToResultJson(1, "000000", "操作成功", new { total, rows = result });
                #endregion
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }

            #endregion
        }
        #endregion

        #region 加油商品查询
        /// <summary>
        /// 加油商品查询
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--ShopID,OilGoodID
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindOilsGoodsUnitPrice([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            // This action has no try block, so a failure while deserializing the parameters
            // propagates as thrown.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string ShopID = string.Empty;
            string OilGoodID = string.Empty;

            // IsNullOrEmpty lets a whitespace-only ShopID or OilGoodID through to the service.
            if (!dic.TryGetValue("ShopID", out ShopID) || string.IsNullOrEmpty(ShopID))
            {
                return new ToResultJson(0, "009904", "门店Id不能为空");
            }

            if (!dic.TryGetValue("OilGoodID", out OilGoodID) || string.IsNullOrEmpty(OilGoodID))
            {
                return new ToResultJson(0, "009904", "油品不能为空");
            }

            // The service builds the whole ToResultJson, including status and message, and this
            // action returns it unchanged.
            return new OilsGoodsService(_WorkContext).FindOilsGoodsUnitPrice(ShopID, OilGoodID);

            #endregion
        }
        #endregion

        #region 加油改价规则
        /// <summary>
        /// 分页获取加油改价规则
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--ShopID,OilGoodID,ModType,ModNum,StartTime,EndTime,Page,Rows
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetOilsPriceChangeRulesPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            // The same JSON is read twice: as a dictionary for Page and Rows, and as
            // OilsPriceChangeRulesSearchDto for the filters such as ShopID, OilGoodID and ModType.
            string vdata = Request.Properties["ApiActionParameters"].ToString();
            // Only the DTO parse below sits in a try block; an exception at this dictionary parse
            // is not turned into 009901.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(vdata);
            OilsPriceChangeRulesSearchDto param = null;
            try
            {
                param = JsonConvert.DeserializeObject<OilsPriceChangeRulesSearchDto>(vdata);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            // Deserializing the JSON text null yields a null DTO without throwing, hence this
            // separate check.
            if (param == null)
            {
                return new ToResultJson(0, "009901");
            }

            string _page = string.Empty;
            string _rows = string.Empty;
            int page = 0;
            int rows = 0;
            if (!dic.TryGetValue("Page", out _page) || string.IsNullOrEmpty(_page))
            {
                _page = "1";
            }
            if (!dic.TryGetValue("Rows", out _rows) || string.IsNullOrEmpty(_rows))
            {
                _rows = "20";
            }

            if (!int.TryParse(_page, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(_rows, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            #endregion
            OilsPriceChangeRulesService service = new OilsPriceChangeRulesService(_WorkContext);
            int total = 0;
            // The filters travel inside param and the paging values travel as plain integers;
            // total comes back through the out parameter.
            List<OilsPriceChangeRulesListDto> result = service.GetOilsPriceChangeRulesPage(page, rows, param, out total);
            return new ToResultJson(1, "000000", "操作成功", new { total, rows = result });

        }

        /// <summary>
        /// 获取加油改价规则详情
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--Id
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindOilsPriceChangeRulesInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string Id = string.Empty;

            // A missing or empty Id returns 009904 together with a message.
            if (!dic.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "009904", "规则Id不能为空");
            }
            #endregion

            // Id is parsed with long.Parse, so a non-numeric Id throws here instead of returning
            // an error code.
            OilsPriceChangeRulesInfoDto result = new OilsPriceChangeRulesService(_WorkContext).FindOilsPriceChangeRulesInfo(long.Parse(Id));
            return new ToResultJson(1, "000000", "操作成功", result);




        }

        /// <summary>
        /// 保存加油改价规则
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--OilsPriceChangeRulesInfoDto
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveOilsPriceChangeRulesInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            string vdata = Request.Properties["ApiActionParameters"].ToString();
            OilsPriceChangeRulesInfoDto param = null;
            try
            {
                // The whole parameter JSON maps onto OilsPriceChangeRulesInfoDto, so create and
                // update share one payload shape.
                param = JsonConvert.DeserializeObject<OilsPriceChangeRulesInfoDto>(vdata);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (param == null)
            {
                return new ToResultJson(0, "009901");
            }

            #endregion

            // OilGoodID is the only field validated here; every other field reaches the service as
            // received.
            if (string.IsNullOrWhiteSpace(param.OilGoodID))
            {
                return new ToResultJson(0, "009904", "油品必须填写");
            }

            // An empty Id selects creation, and any other Id selects an update of that rule. For
            // example, {"OilGoodID":"G1","Id":""} creates a rule and {"OilGoodID":"G1","Id":"15"}
            // updates rule 15. In both cases the service's ToResultJson is returned as it is.
            if (string.IsNullOrEmpty(param.Id))
            {
                return new OilsPriceChangeRulesService(_WorkContext).CreateOilsPriceChangeRulesInfo(param);
            }

            return new OilsPriceChangeRulesService(_WorkContext).UpdateOilsPriceChangeRulesInfo(param);
        }

        /// <summary>
        /// 删除加油改价规则
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--Id
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteOilsPriceChangeRulesInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string Id = string.Empty;

            // A missing or empty Id returns 990003 with no message text.
            if (!dic.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            }
            #endregion

            // As in the detail action, a non-numeric Id makes long.Parse throw before the service
            // is reached.
            return new OilsPriceChangeRulesService(_WorkContext).DeleteOilsPriceChangeRulesInfo(long.Parse(Id));
        }

        /// <summary>
        /// 分页获取加油改价日志
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// 参数格式--ShopID,OilGoodID,ModType,StartTime,EndTime,Page,Rows
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetOilsPriceChangeLogPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 接收参数

            string vdata = Request.Properties["ApiActionParameters"].ToString();
            // Log paging mirrors rule paging but deserializes into OilsPriceChangeLogSearchDto;
            // the log query also goes through OilsPriceChangeRulesService.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(vdata);
            OilsPriceChangeLogSearchDto param = null;
            try
            {
                param = JsonConvert.DeserializeObject<OilsPriceChangeLogSearchDto>(vdata);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (param == null)
            {
                return new ToResultJson(0, "009901");
            }

            string _page = string.Empty;
            string _rows = string.Empty;
            int page = 0;
            int rows = 0;
            if (!dic.TryGetValue("Page", out _page) || string.IsNullOrEmpty(_page))
            {
                _page = "1";
            }
            if (!dic.TryGetValue("Rows", out _rows) || string.IsNullOrEmpty(_rows))
            {
                _rows = "20";
            }

            if (!int.TryParse(_page, out page))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(_rows, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            #endregion
            OilsPriceChangeRulesService service = new OilsPriceChangeRulesService(_WorkContext);
            int total = 0;
            List<OilsPriceChangeLogListDto> result = service.GetOilsPriceChangeLogPage(page, rows, param, out total);
            return new ToResultJson(1, "000000", "操作成功", new { total, rows = result });

        }

        #endregion
    }
}
